/*
 * Provides helpers for a drawing program: direction angles, checks on card property strings,
 * conversion of pipe diameter and altitude strings, height shifts, and a simple IN filter. It also
 * holds an in-memory model of a geodatabase schema and a jig for dragging a block reference. Most
 * helpers are static and stateless, and they pass values along as strings. ChangeTIOentityH
 * formats its result with DigitsAfterDecimal, PipeBottomAltitude and ReversePipeAltitudeReading
 * reduce the pipe diameters in the same way, and CardDiameter and PipeDiameterQuantity undo each
 * other. The model classes are plain nested containers whose constructors create empty lists.
 * BlockMovingJig keeps the picked point between its Sampler and Update overrides, and its static
 * Jig method runs one drag through the editor.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SkaiTopas
{
    /// <summary>
    /// Static helpers with no shared state; apart from the height-shift methods, which write into
    /// the TIOentity they are given, each result depends only on the arguments.
    /// </summary>
    class Functions
    {
        #region KampoSkaiciavimas

        /// <summary>
        /// Gives the direction from (X0, Y0) to (X, Y), measured from the X axis toward the Y axis;
        /// for example, from (0, 0) to (1, 1) the result is π/4.
        /// </summary>
        public static double DKXY(double X0, double Y0, double X, double Y)
        {
            double dX = X - X0;

            // Only the differences matter, so shifting both points by the same offset leaves the
            // result unchanged.
            return Atan(Y - Y0, dX);
        }

        /// <summary>
        /// Four-quadrant arctangent whose results lie in (-3π/2, π/2] rather than (-π, π]. For x =
        /// -1 and y = 1, Math.Atan(-1) = -π/4 minus π gives -5π/4, the same direction as 3π/4. A
        /// zero vector returns 0.
        /// </summary>
        private static double Atan(double y, double x)
        {
            if (x > 0.0)
            {
                return Math.Atan(y / x);
            }
            else if (x < 0.0)
            {
                // Subtracting π moves the principal value into the left half-plane, so quadrant II
                // comes out below -π and quadrant III between -3π/2 and -π.
                return Math.Atan(y / x) - Math.PI;
            }
            else if (y > 0.0)
            {
                return Math.PI / 2;
            }
            else if (y < 0.0)
            {
                return -Math.PI / 2;
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Compute angle of UCS relative to X axis.
        /// </summary>
        /// <param name="startPoint">Segment starting point.</param>
        /// <param name="endPoint">Segment end point.</param>
        /// <param name="xdir">UCS X-axis direction.</param>
        /// <param name="ucs">Current UCS definition.</param>
        /// <returns>Angle value in radians.</returns>
        public static double ComputeAngle(Point3d startPoint, Point3d endPoint, Vector3d xdir, Matrix3d ucs)
        {
            // Halving both components leaves the ratio that Atan uses unchanged, so the half
            // vector gives the same angle as the full segment.
            Vector3d textDirVec = new Vector3d((endPoint.X - startPoint.X) / 2, (endPoint.Y - startPoint.Y) / 2, (endPoint.Z - startPoint.Z) / 2);
            // Component of the segment along the given X direction, which Atan uses as its x
            // argument.
            double dots = textDirVec.DotProduct(xdir);

            var normalAxis = Vector3d.ZAxis.TransformBy(ucs); //(0, 0, 1) should be z-axis in UCS 
            // Projects the segment onto normal × xdir, the in-plane direction at a right angle to
            // xdir, so the angle is measured within the UCS plane and a Z difference has no
            // effect.
            double crosss = textDirVec.DotProduct(normalAxis.CrossProduct(xdir));

            return Atan(crosss, dots);
        }

        #endregion

        #region Kortelė

        /// <summary>
        /// The dictionary it returns is the argument itself, because korLData is reassigned to
        /// kortData; the caller's dictionary therefore gains the added keys.
        /// </summary>
        public static Dictionary<string, string> GetKorteleLayoutData(Dictionary<string, string> kortData)
        {
            Dictionary<string, string> korLData = new Dictionary<string, string>();
            korLData = kortData;

            // pridedam šiam dictionary reikalingus objektų kortelių savybių padavimui
            // į SVGLayout arba / ir DocBlock objektų LayoutData.txt failus
            if (!korLData.ContainsKey("S_zem"))
            {
                korLData.Add("S_zem", "");
                korLData.Add("S_lub", "");
                korLData.Add("S_dug", "");

                // šuliniuose veleniniai gręžiniai, kad
                // galėtų būti atvaizduojami įrengtų vamzdžių blokuose kortelėje

                // 12 kintamųjų reikšmes parašyti matuojant
                // nuo paviršiaus į gelmę –
                // vv – vamzdžio viršuje, va – vamzdžio apačioje
                korLData.Add("S_vv1", "");
                korLData.Add("S_vv2", "");
                korLData.Add("S_vv3", "");
                korLData.Add("S_vv4", "");
                korLData.Add("S_vv5", "");
                korLData.Add("S_vv6", "");
                korLData.Add("S_vv7", "");
                korLData.Add("S_vv8", "");
                korLData.Add("S_vv9", "");
                korLData.Add("S_vv10", "");
                korLData.Add("S_vv11", "");
                korLData.Add("S_vv12", "");

                korLData.Add("S_va1", "");
                korLData.Add("S_va2", "");
                korLData.Add("S_va3", "");
                korLData.Add("S_va4", "");
                korLData.Add("S_va5", "");
                korLData.Add("S_va6", "");
                korLData.Add("S_va7", "");
                korLData.Add("S_va8", "");
                korLData.Add("S_va9", "");
                korLData.Add("S_va10", "");
                korLData.Add("S_va11", "");
                korLData.Add("S_va12", "");
            }

            return korLData;
        }


        /// <summary>
        /// Check if property value corresponds to property type
        /// </summary>
        /// <param name="PropertyName"></param>
        /// <param name="PropertyValue"></param>
        /// <param name="ValueType"></param>
        /// <param name="ErrorMessage"></param>
        /// <returns></returns>
        public static bool ValueIsValid(string PropertyName, string PropertyValue, SkaiTopasDataSet.SavybesTipas ValueType, out string ErrorMessage)
        {
            ErrorMessage = null;
            if (PropertyValue.Length > 0)
            {
                switch (ValueType)
                {
                    case SkaiTopasDataSet.SavybesTipas.RealusisSkaicius:
                        // A comma is treated as the decimal separator, so "12,5" is checked as
                        // "12.5".
                        PropertyValue = PropertyValue.Replace(',', '.');
                        double d;
                        // With only AllowDecimalPoint and AllowLeadingSign, whitespace, thousands
                        // separators and exponents make the parse fail.
                        bool blOK = double.TryParse(PropertyValue, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out d);
                        if (blOK)
                        {
                            // After a successful parse the fraction must have 1 to 3 digits:
                            // "12.5" passes, "12." reports no decimal digits, and "12.3456"
                            // reports more than three.
                            string[] stringParts = PropertyValue.Split('.');
                            if (stringParts.Length == 2)
                            {
                                if (stringParts[1].Length == 0)
                                {
                                    ErrorMessage = $"savybės „{PropertyName}“ reikšmėje nėra dešimtainės dalies skaitmenų";
                                }
                                else if (stringParts[1].Length > 3)
                                {
                                    ErrorMessage = $"savybės „{PropertyName}“ reikšmėje yra daugiau kaip 3 dešimtainės dalies skaitmenys";
                                }
                            }
                            else if (!PropertyName.StartsWith("Ita"))
                            {
                                ErrorMessage = $"savybės „{PropertyName}“ reikšmėje nėra dešimtainės dalies skyriklio";
                            }
                        }
                        else
                        {
                            ErrorMessage = $"savybės „{PropertyName}“ reikšmė nėra realusis skaičius";
                        }
                        break;
                    case SkaiTopasDataSet.SavybesTipas.SveikasisSkaicius:
                        int i;
                        // NumberStyles.None allows digits only, so "-3", "+3", " 3" and values
                        // above int.MaxValue all fail.
                        bool blOK2 = int.TryParse(PropertyValue, NumberStyles.None, CultureInfo.InvariantCulture, out i);
                        if (!blOK2)
                        {
                            ErrorMessage = $"savybės „{PropertyName}“ reikšmė nėra sveikasis skaičius arba sveikasis skaičius yra neigiamas";
                        }
                        break;
                    case SkaiTopasDataSet.SavybesTipas.KvalPazNr:
                        // Requires "1GKV-" followed by 1 to 4 digits; "1GKV-222" passes and
                        // "1GKV-12345" fails.
                        Match m = Regex.Match(PropertyValue, @"^$|^1GKV-\d{1,4}$");
                        if (!m.Success)
                        {
                            ErrorMessage = $"savybės „{PropertyName}“ reikšmė neatitinka geodezininko kvalifikacijos pažymėjimo šablono (pvz.: 1GKV-222)";
                        }
                        break;
                    case SkaiTopasDataSet.SavybesTipas.TrumpojiData:
                        DateTime dt;
                        // DateTime.TryParse uses the current culture, so this first check depends
                        // on the machine settings.
                        bool blOK3 = DateTime.TryParse(PropertyValue, out dt);
                        if (!blOK3)
                        {
                            ErrorMessage = $"savybės „{PropertyName}“ reikšmė nėra data";
                        }
                        else
                        {
                            // The pattern is anchored only at the start, so a yyyy-mm-dd value
                            // followed by a time also passes once the parse succeeds.
                            m = Regex.Match(PropertyValue, @"^\d{4}-\d{2}-\d{2}");
                            if (!m.Success)
                            {
                                ErrorMessage = $"savybės „{PropertyName}“ reikšmė neatitinka trumposios datos formato (pvz.: 2021-02-28)";
                            }
                        }
                        break;
                    case SkaiTopasDataSet.SavybesTipas.MatmuoKorteleje:
                        // Each number needs at least two digits with no leading zero: "500" and
                        // "500x400" pass, while "5" and "050" fail.
                        m = Regex.Match(PropertyValue, @"^$|^[1-9]{1}\d+$|^[1-9]{1}\d+x[1-9]{1}\d+$");
                        if (!m.Success)
                        {
                            ErrorMessage = $"savybės „{PropertyName}“ reikšmė neatitinka matmens šablono (pvz.: 500 arba 500x400)";
                        }
                        break;
                    case SkaiTopasDataSet.SavybesTipas.SkersmuoKorteleje:
                        // Takes a single number of any length with no leading zero, or a count of
                        // 1 to 2 digits, "x", and a diameter: "6x100" and "12x100" pass, "123x100"
                        // fails.
                        m = Regex.Match(PropertyValue, @"^$|^[1-9]{1}\d*$|^[1-9]{1}\d{0,1}x[1-9]{1}\d*$");
                        if (!m.Success)
                        {
                            ErrorMessage = $"savybės „{PropertyName}“ reikšmė neatitinka skersmens šablono (pvz.: 100 arba 6x100)";
                        }
                        break;
                    default:
                        break;
                }
            }

            if (ErrorMessage != null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the card form "QuantityxDiameter", for example ("110", "4") gives "4x110". A
        /// quantity of "1", or an empty quantity or diameter, returns Diameter unchanged.
        /// </summary>
        public static string CardDiameter(string Diameter, string Quantity)
        {
            if (Quantity.Length > 0 && Diameter.Length > 0)
            {
                if (Quantity == "1")
                {
                    return Diameter;
                }
                else
                {
                    return Quantity + "x" + Diameter;
                }
            }
            else
            {
                return Diameter;
            }
        }

        /// <summary>
        /// Inverse of CardDiameter: "4x110" gives quantity "4" and diameter "110", and "110" gives
        /// quantity "1". An empty quantity does not survive the round trip, because "110" comes
        /// back with quantity "1".
        /// </summary>
        public static void PipeDiameterQuantity(string CardDiameter, out string Diameter, out string Quantity)
        {
            if (CardDiameter.Length > 0)
            {
                string[] par = CardDiameter.Split('x');
                // With more than one "x" only the first two parts are used, so "2x3x4" gives
                // quantity "2" and diameter "3".
                if (par.Length > 1)
                {
                    Quantity = par[0];
                    Diameter = par[1];
                }
                else
                {
                    Quantity = "1";
                    Diameter = CardDiameter;
                }
            }
            else
            {
                Diameter = "";
                Quantity = "";
            }
        }

        /// <summary>
        /// Returns only 2 or 3: a fraction of up to two digits gives 2 ("12.5"), three or more give
        /// 3 ("12.3456"), and a value with no separator or with several separators gives 2.
        /// </summary>
        public static int DigitsAfterDecimal(string NumberAsString)
        {
            int intReturn = 2;
            NumberAsString = NumberAsString.Replace(',','.');
            string[] stringParts = NumberAsString.Split('.');
            if (stringParts.Length == 2)
            {
                intReturn = stringParts[1].Length;
                if (intReturn >=0 && intReturn <= 2)
                {
                    intReturn = 2;
                }
                else
                {
                    intReturn = 3;
                }
            }
            else
            {
                intReturn = 2;
            }
            return intReturn;
        }

        /// <summary>
        /// The counters are only incremented here, never reset, so they add up across calls and the
        /// caller must set their starting values. Nothing happens unless the row exists and has an
        /// altitude.
        /// </summary>
        public static void TIOentity_DH(TIOentity TIO, double dh, ref int countOK, ref int countErr, ref int countErrIfEmpty)
        {
            if (TIO.TIOrow != null && TIO.TIOrow.HasAltitude)
            {
                string FieldName = "Altitude";
                ChangeTIOentityH(ref TIO, FieldName, dh, ref countOK, ref countErr, ref countErrIfEmpty);
                if (TIO.TIOrow.IsKortele)
                {
                    // On card rows, each property in the list whose name starts with "H" is
                    // shifted by the same dh as the altitude.
                    foreach (string sav in TIO.TIOrow.SavybiuSarasas)
                    {
                        if (sav.StartsWith("H"))
                        {
                            ChangeTIOentityH(ref TIO, sav, dh, ref countOK, ref countErr, ref countErrIfEmpty);
                        }
                    }
                }
                // Called once after all fields have been changed.
                TIO.Renew(false, false);
            }
        }

        /// <summary>
        /// Parses the stored string, adds dh, and writes the result back with the digit count
        /// chosen by DigitsAfterDecimal from the old text. For example, "101.5" plus 0.25 is stored
        /// with 2 digits. A value that does not parse is left as it is.
        /// </summary>
        private static void ChangeTIOentityH(ref TIOentity TIO, string FieldName, double dh, ref int countOK, ref int countErr, ref int countErrIfEmpty)
        {
            string fieldStringValue = TIO.XDATAValueCollection[FieldName];
            double d = fieldStringValue.ToMyDouble(out bool BlOk);
            if (BlOk)
            {
                countOK += 1;
                d += dh;
                int digitsAfterDecimal = DigitsAfterDecimal(fieldStringValue);
                TIO.XDATAValueCollection[FieldName] = d.AsString(digitsAfterDecimal);
            }
            else
            {
                // Empty fields are counted apart from values that are present but do not parse.
                if (fieldStringValue.Length == 0)
                {
                    countErrIfEmpty += 1;
                }
                else
                {
                    countErr += 1;
                }
            }
        }

        /// <summary>
        /// Reads an angle written as degrees, then two minute digits, then seconds digits after the
        /// point, and returns decimal degrees. For 12.3030 the fraction becomes "0.303000", minutes
        /// = 0.30 / 0.6 = 0.5, seconds = (0.303 - 0.30) / 0.36 ≈ 0.008333, and the result is ≈
        /// 12.508333.
        /// </summary>
        public static double KeistMinutesSekundes_Desimtainiu(double kampas)
        {
            double dTrLaipsniais = kampas.Fix();
            double dBCMinutesSekundem = kampas - dTrLaipsniais;
            string St = dBCMinutesSekundem.AsString(6);
            double dPMinutesSekundem;
            double dMinutes;
            if (dBCMinutesSekundem < 0)
            {
                // The substring lengths assume the fraction is written as "0." plus six digits,
                // with one extra character for a minus sign: 8 or 9 characters for minutes and
                // seconds, 4 or 5 for minutes only.
                dPMinutesSekundem = St.Substring(0, 9).ToMyDouble(out _);
                dMinutes = St.Substring(0, 5).ToMyDouble(out _);
            }
            else
            {
                dPMinutesSekundem = St.Substring(0, 8).ToMyDouble(out _);
                dMinutes = St.Substring(0, 4).ToMyDouble(out _);
            }
            // Because the fraction holds minutes as hundredths and seconds as ten-thousandths,
            // dividing by 0.6 and 0.36 gives the same as dividing the minutes by 60 and the
            // seconds by 3600.
            double sekundziuLaipsniais = (dPMinutesSekundem - dMinutes) / 0.36;
            double minuciuLaipsniais = dMinutes / 0.6;
            return dTrLaipsniais + minuciuLaipsniais + sekundziuLaipsniais;
        }

        /// <summary>
        /// Removes the suffix if present, then returns the KodoReiksme of the first entry, in
        /// dictionary order, whose value alone or value plus description equals the rest. If
        /// nothing matches, the stripped input comes back as it is, and an empty input gives "".
        /// </summary>
        public static string KodasIsPilnoKodo(string PilnasKodas, string KodoGaluneBeH, Dictionary<string, Kodas> KoduSarasas)
        {
            string Kodas = "";
            if (PilnasKodas.Length > 0)
            {
                if (PilnasKodas.EndsWith(KodoGaluneBeH))
                {
                    PilnasKodas = PilnasKodas.Substring(0,PilnasKodas.Length - KodoGaluneBeH.Length);
                }
                foreach (Kodas code in KoduSarasas.Values)
                {
                    if (code.KodoReiksme + code.KodoAprasymas == PilnasKodas || code.KodoReiksme == PilnasKodas)
                    {
                        Kodas = code.KodoReiksme;
                        break;
                    }
                }
            }
            if (Kodas.Length == 0)
            {
                Kodas = PilnasKodas;
            }
            return Kodas;
        }


        /// <summary>
        /// Gives the pipe-bottom altitude. A "va" reading returns the parsed altitude as valid, and
        /// a "vv" reading subtracts diameter / 1000. Any other reading, or a "vv" reading with no
        /// usable diameter, still returns the parsed altitude, but IsValidResult stays false.
        /// </summary>
        public static double PipeBottomAltitude(string PipeAltitude, string Reading, string PipeOutsideDiameter, string PipeInsideDiameter, out bool IsValidResult)
        {
            IsValidResult = false;
            double Altitude = PipeAltitude.ToMyDouble(out bool ok1);
            if (ok1)
            {
                if (Reading == "va")
                {
                    IsValidResult = true;
                }
                else if (Reading == "vv")
                {
                    bool ok2 = PipeOutsideDiameter.IsNumeric();
                    bool ok3 = PipeInsideDiameter.IsNumeric();
                    int outsideDiameter = 0;
                    int insideDiameter = 0;
                    double wallThickness = 0;
                    double diameter = 0;
                    if (ok2)
                    {
                        outsideDiameter = PipeOutsideDiameter.ToMyInteger(out _);
                    }
                    if (ok3)
                    {
                        insideDiameter = PipeInsideDiameter.ToMyInteger(out _);
                    }
                    // With both diameters, outside minus half the wall thickness equals their
                    // mean: 110 and 100 give a wall of 5 and a diameter of 105, so 0.105 is
                    // subtracted.
                    if (ok2 && ok3)
                    {
                        wallThickness = (outsideDiameter - insideDiameter) / 2.0;
                        diameter = outsideDiameter - wallThickness;
                    }
                    else if (ok2)
                    {
                        diameter = outsideDiameter;
                    }
                    else if (ok3)
                    {
                        diameter = insideDiameter;
                    }
                    if (diameter > 0)
                    {
                        double dAltitude = diameter / 1000;
                        Altitude = Altitude - dAltitude;
                        IsValidResult = true;
                    }
                }
            }
            return Altitude;
        }

        /// <summary>
        /// Switches the reading between "va" and "vv", or between "ava" and "avv", and moves the
        /// altitude by diameter / 1000 to match: "12.345" with "va", 110 and 100 gives 12.450 with
        /// "vv". Reading changes only when IsValidResult becomes true.
        /// </summary>
        public static double ReversePipeAltitudeReading(string PipeAltitude, ref string Reading, string PipeOutsideDiameter, string PipeInsideDiameter, out bool IsValidResult)
        {
            IsValidResult = false;
            double Altitude = PipeAltitude.ToMyDouble(out bool ok1);
            if (ok1)
            {
                bool ok2 = PipeOutsideDiameter.IsNumeric();
                bool ok3 = PipeInsideDiameter.IsNumeric();
                int outsideDiameter = 0;
                int insideDiameter = 0;
                double wallThickness = 0;
                double diameter = 0;
                if (ok2)
                {
                    outsideDiameter = PipeOutsideDiameter.ToMyInteger(out _);
                }
                if (ok3)
                {
                    insideDiameter = PipeInsideDiameter.ToMyInteger(out _);
                }
                if (ok2 && ok3)
                {
                    wallThickness = (outsideDiameter - insideDiameter) / 2.0;
                    diameter = outsideDiameter - wallThickness;
                }
                else if (ok2)
                {
                    diameter = outsideDiameter;
                }
                else if (ok3)
                {
                    diameter = insideDiameter;
                }
                // Without a positive diameter, neither the reading nor the altitude changes.
                if (diameter > 0)
                {
                    double dAltitude = diameter / 1000;
                    if (Reading == "va" || Reading == "ava")
                    {
                        Altitude = Altitude + dAltitude;
                        if (Reading == "va")
                        {
                            Reading = "vv";
                        }
                        else
                        {
                            Reading = "avv";
                        }
                        IsValidResult = true;
                    }
                    else if (Reading == "vv" || Reading == "avv")
                    {
                        Altitude = Altitude - dAltitude;
                        if (Reading == "vv")
                        {
                            Reading = "va";
                        }
                        else
                        {
                            Reading = "ava";
                        }
                        IsValidResult = true;
                    }
                }
            }
            return Altitude;
        }

        /// <summary>
        /// Evaluates a filter of the form "Prop" IN ('a', 'b') and returns true if data[Prop]
        /// equals one of the listed values exactly. An empty filter, a missing key, or a split that
        /// does not give exactly two parts returns false.
        /// </summary>
        public static bool AttribRefValuesMeetsFilter(string filterString, Dictionary<string, string> data)
        {
            if (filterString.Length > 0)
            {
                // The separator " IN " is matched with its spaces and is case-sensitive.
                string[] terms = filterString.Split(new string[] { " IN " }, StringSplitOptions.RemoveEmptyEntries);
                if (terms.Length == 2)
                {
                    string prop = terms[0].Replace("\"", "");
                    if (data.ContainsKey(prop))
                    {
                        // Values are split on comma plus space after the parentheses are removed,
                        // so a value cannot itself contain ", " or parentheses.
                        string[] values = terms[1].Replace("(", "").Replace(")", "").Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string value in values)
                        {
                            string v = value.Replace("'", "");
                            if (data[prop] == v)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        #endregion
    }

    /// <summary>
    /// This is a class definition for reading an ESRI ArcGIS GeoDatabase schema from XML export at Features and Subtypes level.
    /// It is created for SkaiTopas specific use of ArcMap Geodatabase design and does not support other XML features like Relationships, Indexes, etc..
    /// </summary>
    public class GeoDatabaseXMLWorkspaceSchemaReader
    {
        public GeoDatabaseXMLWorkspaceSchemaReader()
        {
        }

        /// <summary>
        /// Root of the schema model: domains, and feature datasets that each hold feature classes.
        /// </summary>
        public class WorkSpaceDefinition
        {
            public List<Domain> Domains { get; set; }

            /// <summary>
            /// One or more FeatureDatasets can be defined in a workspace. Each FeatureDataset contains one or more FeatureClasses.
            /// Use foreach loop to loop through all the FeatureClass defintions.
            /// </summary>
            public List<FeatureDataSet> DatasetDefinitions { get; set; }

            public WorkSpaceDefinition()
            {
                Domains = new List<Domain>();
                DatasetDefinitions = new List<FeatureDataSet>();
            }

            /// <summary>
            /// Sukuria sąrašą iš tipų kodų su jiems priskirtais featureclass vardais
            /// </summary>
            /// <returns></returns>
            public Dictionary<int, string> GetSubtypeCodeToFeatureClassNameCollection()
            {
                //raktas - subtype kodas
                //reikšmė - featureclass vadinimas
                Dictionary<int, string> kol = new Dictionary<int, string>();

                // When two feature classes use the same subtype code, the first one found across
                // the datasets keeps it.
                foreach (FeatureDataSet ffd in DatasetDefinitions)
                {
                    foreach (FeatureClass fFeatureClass in ffd.Features)
                    {
                        string fcName = fFeatureClass.Name;
                        foreach (Subtype fSubtype in fFeatureClass.Subtypes)
                        {
                            int subtypeCode = fSubtype.SubtypeCode;
                            if(!kol.ContainsKey(subtypeCode))
                            {
                                kol.Add(subtypeCode, fcName);
                            }
                        }
                    }
                }

                return kol;
            }

            public class CodedValue
            {
                public string Name { get; set; }
                public string Code { get; set; }
                public CodedValue()
                {
                }
            }

            public class Domain
            {
                /// <summary>
                /// Name of the Domain
                /// </summary>
                public string DomainName { get; set; }

                /// <summary>
                /// Field Type can be esriFieldTypeDouble, esriFieldTypeInteger fro LookupTable domains
                /// and esriFieldTypeString for CodedValue Domains.
                /// </summary>
                public ArcShapeFile.eFieldType FieldType { get; set; }

                /// <summary>
                /// Description of the domain.
                /// </summary>
                public string Description { get; set; }

                /// <summary>
                /// Used only if the Domain is Coded Value Domain Type.
                /// </summary>
                public List<CodedValue> CodedValues { get; set; }

                /// <summary>
                /// Used if the Domain is of Range Domain Type
                /// </summary>
                public object MinValue { get; set; }

                /// <summary>
                /// Used if the Domain is of Range Domain Type
                /// </summary>
                public object MaxValue { get; set; }

                public Domain()
                {
                    CodedValues = new List<CodedValue>();
                }
            }

            public class Field
            {
                /// <summary>
                /// Field name
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Description of the field.
                /// </summary>
                public string Description { get; set; }

                /// <summary>
                /// Field Type.
                /// </summary>
                public ArcShapeFile.eFieldType Type { get; set; }

                /// <summary>
                /// Is the field nullable?
                /// </summary>
                public bool IsNullable { get; set; }

                /// <summary>
                /// Length of the field. Applicable for String type fields only.
                /// </summary>
                public int Length { get; set; }

                /// <summary>
                /// Precision of the field. Applicable for Double and Integer type fields only.
                /// </summary>
                public int Precision { get; set; }

                /// <summary>
                /// Domain name of the field
                /// </summary>
                public string DomainName { get; set; }

                /// <summary>
                /// Default value of the field.
                /// </summary>
                public object DefaultValue { get; set; }

                public Field()
                {
                }
            }

            /// <summary>
            /// Per-subtype override of a field's domain and default value, keyed by field name.
            /// </summary>
            public class SubtypeFieldInfo
            {
                public string FieldName { get; set; }

                /// <summary>
                /// Domain name of the field
                /// </summary>
                public string DomainName { get; set; }

                /// <summary>
                /// Default value of the field.
                /// </summary>
                public object DefaultValue { get; set; }

                public SubtypeFieldInfo()
                {
                }
            }

            /// <summary>
            /// One subtype of a feature class, identified by its code, with its field overrides.
            /// </summary>
            public class Subtype
            {
                public int SubtypeCode { get; set; }
                public List<SubtypeFieldInfo> FieldInfos { get; set; }

                public Subtype()
                {
                    FieldInfos = new List<SubtypeFieldInfo>();
                }
            }

            public class FeatureClass
            {
                /// <summary>
                /// Name of the feature class.
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Shape type. Point,Line or Polygon.
                /// </summary>
                public ArcShapeFile.eShapeType ShapeType { get; set; }

                /// <summary>
                /// Fields definitions of the feature class
                /// </summary>
                public List<Field> Fields { get; set; }

                /// <summary>
                /// Containes Subtypes and their related Domains for editing attributes on a fly.
                /// </summary>
                public List<Subtype> Subtypes { get; set; }

                /// <summary>
                /// Containes atleast one Field which contains domain values defining FeatureClass subtipe.
                /// </summary>
                public string SubtypeFieldName { get; set; }

                /// <summary>
                /// Download Features of this object type from DWG file and write their attribute data to corresponding
                /// Feature classes by determining Subtype Field value.
                /// Sample: "SKAITOPAS_D.IUsk", "SKAITOPAS_D.IRS"
                /// </summary>
                public List<string> ChooseByDwgLayerLintypeBlockNames { get; set; }


                public FeatureClass()
                {
                    Fields = new List<Field>();
                    Subtypes = new List<Subtype>();
                    ChooseByDwgLayerLintypeBlockNames = new List<string>();
                }
            }


            /// <summary>
            /// This type of Dataset contain FeatureClasses
            /// </summary>
            public class FeatureDataSet
            {
                /// <summary>
                /// Name of the feature dataset.
                /// </summary>
                public string Name { get; set; }

                public List<FeatureClass> Features { get; set; }

                public FeatureDataSet()
                {
                    Features = new List<FeatureClass>();
                }
            }
        }
    }

    /// <summary>
    /// Drags a block reference with the cursor. Sampler stores the picked point in mPosition and
    /// Update copies it to the block's Position. Both act only while mCurJigFactorNumber is 1.
    /// </summary>
    public class BlockMovingJig : EntityJig
    {
        #region Variables

        /// <summary>
        /// Starts at the default point (the origin) and is replaced by each new point picked during
        /// the drag.
        /// </summary>
        private Point3d mPosition;
        string mPrompt;
        /// <summary>
        /// Jig increments it after a drag that has not been cancelled, which ends the loop there.
        /// Any value other than 1 makes Update return false and Sampler return OK without
        /// prompting.
        /// </summary>
        public int mCurJigFactorNumber = 1;

        #endregion Variables

        #region Constructor

        public BlockMovingJig(Entity ent, string prompt)
            : base(ent)
        {
            this.mPrompt = prompt;
        }

        #endregion

        #region Methods

        protected override bool Update()
        {
            // The as-cast assumes the entity is a BlockReference, which is what Jig passes in.
            if (mCurJigFactorNumber == 1)
            {
                (base.Entity as BlockReference).Position = this.mPosition;
            }
            else
            {
                return false;
            }

            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            if (mCurJigFactorNumber == 1)
            {
                JigPromptPointOptions prOptions = new JigPromptPointOptions(mPrompt);
                prOptions.UserInputControls = (UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted);

                PromptPointResult prPointResult = prompts.AcquirePoint(prOptions);

                // Enter is accepted as input (NullResponseAccepted), and like Esc it cancels the
                // drag instead of returning a point.
                if (prPointResult.Status == PromptStatus.Cancel || prPointResult.Status == PromptStatus.None)
                {
                    return SamplerStatus.Cancel;
                }
                // Returning NoChange for a point equal to the last one skips a redundant Update
                // and redraw.
                if (prPointResult.Value.Equals(this.mPosition))
                {
                    return SamplerStatus.NoChange;
                }

                this.mPosition = prPointResult.Value;
                return SamplerStatus.OK;
            }
            else
            {
                return SamplerStatus.OK;
            }
        }

        /// <summary>
        /// Moving insert with the JIG
        /// Return false if Esc pressed
        /// </summary>
        /// <param name="ent"></param>
        /// <param name="prompt"></param>
        public static bool Jig(BlockReference ent, string prompt)
        {
            // Any exception during the drag gives false, as Esc does.
            try
            {
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                BlockMovingJig ent_jig = new BlockMovingJig(ent, prompt);
                PromptResult prResult;
                do
                {
                    prResult = ed.Drag(ent_jig);
                    // Cancel, Error and Keyword end the loop without advancing the factor, so the
                    // returned status is that result.
                    if (prResult.Status == PromptStatus.Cancel || prResult.Status == PromptStatus.Error || prResult.Status == PromptStatus.Keyword)
                    {
                        break;
                    }
                    ent_jig.mCurJigFactorNumber++;
                }
                while (ent_jig.mCurJigFactorNumber <= 1);

                PromptStatus pStatus = prResult.Status;
                return pStatus == PromptStatus.OK;
            }
            catch
            {
                return false;
            }

        }

        #endregion
    }
}
