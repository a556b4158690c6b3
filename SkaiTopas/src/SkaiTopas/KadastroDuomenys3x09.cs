/*
 * Turns the attribute values of one card block reference into a fixed set of text fields: code,
 * name, material, size, depth, quantity and coordinates. The constructor reads every attribute
 * once through GetAllAttribRefValues inside the caller's transaction and fills read-only
 * properties, using an empty string where an attribute is absent. Depth is derived from the
 * altitude and the lowest recorded height. ToDataList joins the fields into one AutoCAD MText
 * string, and ToDataDictionary returns the same values keyed by property name through reflection.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SkaiTopas
{
    /// <summary>
    /// Immutable once built: all properties are get-only and set in the constructor.
    /// </summary>
    public class KadastroDuomenys3x09
    {
        public string Zymejimas { get; }
        public string Pavadinimas { get; }
        public string Medziaga { get; }
        public string Ilgis { get; }
        public string Plotis { get; }
        public string Gylis { get; }
        public string Skersmuo { get; }
        public string Kiekis { get; }
        public string KoordinateX { get; }
        public string KoordinateY { get; }

        /// <summary>
        /// Requires an open transaction that stays valid while the block's attributes are read.
        /// </summary>
        public KadastroDuomenys3x09(BlockReference kortBlkRef, Transaction acTrans)
        {
            var attribValues = kortBlkRef.GetAllAttribRefValues(acTrans);

            // Both attributes are needed; with only one present the code is left empty rather than
            // half-built.
            if (attribValues.ContainsKey("Nom_nr") && attribValues.ContainsKey("Kort_nr"))
            {
                Zymejimas = attribValues["Nom_nr"] + "_" + attribValues["Kort_nr"];
            }
            else
            {
                Zymejimas = "";
            }

            if (attribValues.ContainsKey("Ireng_pav"))
            {
                Pavadinimas = attribValues["Ireng_pav"];
                // Strips the 18-character "Lietaus nuotakyno " prefix and capitalises what
                // remains, e.g. "Lietaus nuotakyno šulinys" becomes "Šulinys".
                if (Pavadinimas.StartsWith("Lietaus nuotakyno "))
                {
                    Pavadinimas = Pavadinimas.Substring(18);
                    var firstChar = char.ToUpper(Pavadinimas[0]); //Sistemos pavadinime visada turi buti simboliu
                    Pavadinimas = firstChar + Pavadinimas.Substring(1);
                }

            }
            else
            {
                Pavadinimas = "";
            }

            if (attribValues.ContainsKey("Medziaga"))
            {
                Medziaga = attribValues["Medziaga"];
            }
            else
            {
                Medziaga = "";
            }

            // Only one branch fills Skersmuo, and only the others fill Ilgis and Plotis, so the
            // fields left unset stay null, which both output methods show as empty text.
            if (attribValues.ContainsKey("Matm_dug"))
            {
                var formsSize = attribValues["Matm_dug"];
                // A plain number is read as a diameter and normalised through
                // NumberAsStringFormString.
                if (formsSize.IsNumeric())
                {
                    Skersmuo = formsSize.NumberAsStringFormString();
                }
                else if (formsSize.Contains("x"))
                {
                    // "200x300" gives Ilgis "200" and Plotis "300"; with more parts such as
                    // "200x300x400", only the first two are used.
                    var sizes = formsSize.Split('x');
                    if (sizes.Length == 1)
                    {
                        Ilgis = sizes[0];
                        Plotis = "";
                    }
                    else
                    {
                        Ilgis = sizes[0];
                        Plotis = sizes[1];
                    }
                }
                else
                {
                    Ilgis = "";
                    Plotis = "";
                }
            }
            else
            {
                Skersmuo = "";
                Ilgis = "";
                Plotis = "";
            }

            // The card always stands for a single item.
            Kiekis = "1";

            var pos = kortBlkRef.Position;
            // X is taken from the block's Y position and Y from its X position.
            KoordinateX = pos.Y.AsString();
            KoordinateY = pos.X.AsString();

            // Depth is computed only when both the altitude and H_apacia parse as numbers; the
            // success flags from ToMyDouble are not checked after that because IsNumeric already
            // passed.
            if (attribValues.ContainsKey("Altitude") && attribValues["Altitude"].IsNumeric()
                && attribValues.ContainsKey("H_apacia") && attribValues["H_apacia"].IsNumeric())
            {
                double gylis = 0;

                var altitude = attribValues["Altitude"].ToMyDouble(out bool isSucces);
                var zemiausiasAukstis = attribValues["H_apacia"].ToMyDouble(out isSucces);
                // Scans H_va1..H_va12 and H_vv1..H_vv12, keeping the lowest numeric height; keys
                // that are missing or not numeric are skipped.
                for (int i = 1; i <= 12; i++)
                {
                    var vaRaktas = "H_va" + i;
                    var vvRaktas = "H_vv" + i;
                    if (attribValues.ContainsKey(vaRaktas) && attribValues[vaRaktas].IsNumeric())
                    {
                        var aukstis = attribValues[vaRaktas].ToMyDouble(out isSucces);
                        if (aukstis < zemiausiasAukstis)
                            zemiausiasAukstis = aukstis;
                    }
                    if (attribValues.ContainsKey(vvRaktas) && attribValues[vvRaktas].IsNumeric())
                    {
                        var aukstis = attribValues[vvRaktas].ToMyDouble(out isSucces);
                        if (aukstis < zemiausiasAukstis)
                            zemiausiasAukstis = aukstis;
                    }
                }
                // Example: Altitude 100.50, H_apacia 98.00 and H_va1 97.20 give a lowest height of
                // 97.20 and a depth of 3.30.
                gylis = altitude - zemiausiasAukstis;

                Gylis = gylis.AsString();
            }
            else
            {
                Gylis = "";
            }
        }

        /// <summary>
        /// "\\P" puts a literal \P into the string, which AutoCAD MText reads as a paragraph break,
        /// giving one labelled field per line.
        /// </summary>
        public string ToDataList()
        {
            return "Žymėjimas: " + Zymejimas + "\\P"
                + "Pavadinimas: " + Pavadinimas + "\\P"
                + "Medžiaga: " + Medziaga + "\\P"
                + "Ilgis: " + Ilgis + "\\P"
                + "Plotis: " + Plotis + "\\P"
                + "Gylis: " + Gylis + "\\P"
                + "Skersmuo: " + Skersmuo + "\\P"
                + "Kiekis: " + Kiekis + "\\P"
                + "KoordinateX: " + KoordinateX + "\\P"
                + "KoordinateY: " + KoordinateY;
        }

        /// <summary>
        /// Reflection covers every public property, so a new public property is added to the result
        /// without other changes.
        /// </summary>
        public Dictionary<string, string> ToDataDictionary()
        {
            Dictionary<string, string> propertiesAsStrings = new Dictionary<string, string>();
            System.Reflection.PropertyInfo[] properties = GetType().GetProperties();

            foreach (var prop in properties)
            {
                var obj = prop.GetValue(this);
                string objStr = "";

                if (obj != null)
                {
                    objStr = obj.ToString();
                }

                // Keys are property names in the order reflection returns them, and null values
                // become empty strings.
                propertiesAsStrings.Add(prop.Name, objStr);
            }

            return propertiesAsStrings;
        }
    }
}
