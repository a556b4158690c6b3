using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Clipper2Lib;

namespace SkaiTopas
{
#if false // left out: copy of KadastroDuomenys3x09.cs
    /// <summary>
    /// Builds one structure's data text from its block attributes. Every value is a string; a
    /// missing or unusable attribute gives "", except the size fields noted below.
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

        public KadastroDuomenys3x09(BlockReference kortBlkRef, Transaction acTrans)
        {
            var atriblist = kortBlkRef.GetAllAttribRefValues(acTrans);

            // Žymėjimas
            if (atriblist.ContainsKey("Nom_nr") && atriblist.ContainsKey("Kort_nr"))
                Zymejimas = atriblist["Nom_nr"] + "_" + atriblist["Kort_nr"];
            else
                Zymejimas = "";

            // Pavadinimas
            if (atriblist.ContainsKey("Ireng_pav"))
            {
                Pavadinimas = atriblist["Ireng_pav"];
                if (Pavadinimas.StartsWith("Lietaus nuotakyno "))
                {
                    // 18 is the length of "Lietaus nuotakyno ", so only the rest is kept and its
                    // first letter is upper-cased, e.g. "Lietaus nuotakyno šulinys" becomes
                    // "Šulinys".
                    Pavadinimas = Pavadinimas.Substring(18); // Remove "Lietaus nuotakyno "
                    Pavadinimas = char.ToUpper(Pavadinimas[0]) + Pavadinimas.Substring(1);
                }
            }
            else
                Pavadinimas = "";

            // Medžiaga
            if (atriblist.ContainsKey("Medziaga"))
                Medziaga = atriblist["Medziaga"];
            else
                Medziaga = "";

            // Ilgis/Plotis & Skersmuo
            string _l = null; string _p = null; string _s = null;
            // A numeric Matm_dug is a diameter and leaves Ilgis and Plotis null. A value with "x"
            // is length x width and leaves Skersmuo null. Both outputs turn null into "".
            if (atriblist.ContainsKey("Matm_dug"))
            {
                var _m = atriblist["Matm_dug"];
                if (MyExtensions.IsNumeric(_m))
                {
                    _s = MyExtensions.NumberAsStringFormString(_m, 0);
                }
                else if (_m.Contains("x"))
                {
                    // The split is on lower-case 'x' only, so "X" or "×" fall into the empty
                    // branch. Parts after the second are dropped: "600x400x200" gives Ilgis 600
                    // and Plotis 400.
                    var _tarp = _m.Split('x');
                    if (_tarp.Length == 1)
                    {
                        _l = _tarp[0];
                        _p = "";
                    }
                    else
                    {
                        _l = _tarp[0];
                        _p = _tarp[1];
                    }
                }
                else
                {
                    _l = "";
                    _p = "";
                }
            }
            else
            {
                _s = "";
                _l = "";
                _p = "";
            }
            Skersmuo = _s;
            Ilgis = _l;
            Plotis = _p;

            // Kiekis
            Kiekis = "1";

            // Koordinates
            Point3d bp = kortBlkRef.Position;
            // The axes cross here: KoordinateY takes the drawing X and KoordinateX the drawing Y,
            // and the output labels carry that crossing.
            KoordinateY = MyExtensions.AsString(bp.X, 2);
            KoordinateX = MyExtensions.AsString(bp.Y, 2);

            // Gylis
            if (atriblist.ContainsKey("Altitude") && MyExtensions.IsNumeric(atriblist["Altitude"]) && atriblist.ContainsKey("H_apacia") && MyExtensions.IsNumeric(atriblist["H_apacia"]))
            {
                double _gylis = 0;
                var _magistr = MyExtensions.ToMyDouble(atriblist["Altitude"], out _);
                var _h_apacia = MyExtensions.ToMyDouble(atriblist["H_apacia"], out _);
                // Only indexes 1 to 12 are read. Non-numeric level attributes are skipped rather
                // than failing.
                for (var _i = 1; _i <= 12; _i++)
                {
                    var _fielname1 = "H_va" + _i.ToString();
                    var _fielname2 = "H_vv" + _i.ToString();
                    if (atriblist.ContainsKey(_fielname1) && MyExtensions.IsNumeric(atriblist[_fielname1]))
                    {
                        var _h_1 = MyExtensions.ToMyDouble(atriblist[_fielname1], out _);
                        if (_h_1 < _h_apacia) _h_apacia = _h_1;
                    }
                    if (atriblist.ContainsKey(_fielname2) && MyExtensions.IsNumeric(atriblist[_fielname2]))
                    {
                        var _h_2 = MyExtensions.ToMyDouble(atriblist[_fielname2], out _);
                        if (_h_2 < _h_apacia) _h_apacia = _h_2;
                    }
                }
                _gylis = _magistr - _h_apacia;
                Gylis = MyExtensions.AsString(_gylis, 2);
            }
            else
            {
                Gylis = "";
            }
        }

        /// <summary>
        /// Reikšmės sudėtos į vieną stringą atskirtas "\P"
        /// </summary>
        public string ToDataList()
        {
            // The verbatim strings keep "\P" literal, which MText reads as a paragraph break. The
            // line order is the display order.
            return "Žymėjimas: " + Zymejimas +
                   @"\PPavadinimas: " + Pavadinimas +
                   @"\PMedžiaga: " + Medziaga +
                   @"\PIlgis: " + Ilgis +
                   @"\PPlotis: " + Plotis +
                   @"\PGylis: " + Gylis +
                   @"\PSkersmuo: " + Skersmuo +
                   @"\PKiekis: " + Kiekis +
                   @"\PKoordinateX: " + KoordinateX +
                   @"\PKoordinateY: " + KoordinateY;
        }

        /// <summary>
        /// Keys are the public property names, so adding a property adds a key. Null values map to
        /// "". Reflection does not promise property order.
        /// </summary>
        public Dictionary<string, string> ToDataDictionary()
        {
            var result = new Dictionary<string, string>();
            var propiList = GetType().GetProperties();
            foreach (var propi in propiList)
            {
                var value = propi.GetValue(this);
                string svalue = "";
                if (value != null) svalue = value.ToString();
                result.Add(propi.Name, svalue);
            }

            return result;
        }

    }
#endif
    public class XCleanCommands
    {
        private const string CadPlatformName = "AutoCAD";

        /// <summary>
        /// The order matters. Old diagnostics are removed, then lines are checked, and any faulty
        /// line stops the run before the tolerance prompt. Changes are applied only after the whole
        /// cleanup plan succeeded.
        /// </summary>
        public static void XClean(
            IEnumerable<string> Level1Linetypes,
            IEnumerable<string> Level2Linetypes,
            IEnumerable<string> Level3Linetypes)
        {
            Dictionary<string, int> hierarchy = BuildHierarchy(
                Level1Linetypes,
                Level2Linetypes,
                Level3Linetypes);

            var document = Application.DocumentManager.MdiActiveDocument;
            if (document == null)
                return;

            Database database = document.Database;
            Editor ed = document.Editor;

            try
            {
                int diagnosticsRemoved = XCleanCadGeometry.RemoveLegacyDiagnostics(database);
                if (diagnosticsRemoved > 0)
                    ed.Regen();

                List<XCleanCadGeometry.IncorrectObjectInfo> incorrectObjects;
                List<XCleanCadGeometry.CadPolylineInfo> polylines =
                    XCleanCadGeometry.CollectAllowedPolylines(database, hierarchy, out incorrectObjects);

                // This is called even with an empty list, so an already open window switches to
                // its all-clear text.
                XCleanDiagnosticsWindow.Update(document, incorrectObjects);
                if (incorrectObjects.Count > 0)
                    return;

                if (polylines.Count == 0)
                {
                    ed.WriteMessage("\nModel space nerasta linijinių EO. ");
                    return;
                }

                double tolerance;
                if (!TryGetCleanupTolerance(ed, out tolerance))
                    return;

                XCleanGeometry.CleanupResult result;
                try
                {
                    result = XCleanGeometry.Clean(
                        polylines.Select(p => p.Geometry).ToList(),
                        tolerance);
                }
                catch (XCleanGeometry.GeometryException geometryException)
                {
                    // A rejected plan returns before ApplyCleanupPlan, so the drawing stays as it
                    // was and the window lists the objects in the conflict.
                    XCleanDiagnosticsWindow.Update(
                        document,
                        XCleanCadGeometry.CollectGeometryErrorObjects(
                            database, polylines, geometryException),
                        geometryConflict: true);
                    return;
                }

                XCleanCadGeometry.ApplyCleanupPlan(database, polylines, result);

                if (result.ChangedPolylineCount > 0)
                    ed.Regen();

                ed.WriteMessage(
                    "\nPatikrinta polilinijų {0}; pakeista {1}; pašalinta viršūnių {2}; perkelta likusių viršūnių {3}; įterpta viršūnių {4}. ",
                    polylines.Count,
                    result.ChangedPolylineCount,
                    result.RemovedVertexCount,
                    result.MovedVertexCount,
                    result.AddedVertexCount);

                if (result.RemainingShortSegmentCount > 0)
                    WriteRemainingShortSegments(ed, polylines, result);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                ed.WriteMessage("\n{0} API klaida: {1}", CadPlatformName, ex.Message);
            }
            catch (Exception ex)
            {
                // The message is reworded so it refers to the original line objects.
                ed.WriteMessage("\nKlaida: {0}", ex.Message.Replace("Brėžinys nepakeistas.", "Originalūs linijiniai EO nepakeisti."));
            }
        }

        /// <summary>
        /// The prompt asks for 1 to 10 mm and returns a value divided by 1000, e.g. 2.5 mm gives
        /// 0.0025. Enter returns 0.001, the same as the 1 mm default. Cancel returns false.
        /// Out-of-range input prompts again.
        /// </summary>
        private static bool TryGetCleanupTolerance(Editor ed, out double tolerance)
        {
            tolerance = 0.001;
            PromptDoubleResult result;

            while (true)
            {
                var options = new PromptDoubleOptions("\nNurodyk tolerancijos reikšmę milimetrais (nuo 1 iki 10): ");
                options.AllowNegative = false;
                options.AllowZero = false;
                options.AllowNone = true;
                options.UseDefaultValue = true;
                options.DefaultValue = 1.0;

                result = ed.GetDouble(options);
                if (result.Status == PromptStatus.None)
                    return true;

                if (result.Status != PromptStatus.OK)
                    return false;

                if (!double.IsNaN(result.Value) &&
                    !double.IsInfinity(result.Value) &&
                    result.Value >= 1.0 &&
                    result.Value <= 10.0)
                {
                    break;
                }

                ed.WriteMessage("\nLeidžiama tolerancija nuo 1 iki 10 mm. ");
            }

            tolerance = result.Value / 1000.0;
            return true;
        }

        private static void WriteRemainingShortSegments(
            Editor ed,
            List<XCleanCadGeometry.CadPolylineInfo> polylines,
            XCleanGeometry.CleanupResult result)
        {
            ed.WriteMessage(
                "\nLiko {0} trumpų segmentų. Viršūnių indeksai po tvarkymo, nuo 0. ",
                result.RemainingShortSegmentCount);

            foreach (var issue in result.RemainingShortSegments)
            {
                // InputIndex indexes this list because Clean received the geometries in the same
                // order.
                var polyline = polylines[issue.InputIndex];
                ed.WriteMessage(
                    string.Format(
                        System.Globalization.CultureInfo.InvariantCulture,
                        "\n  Handle {0}; linijos tipas {1}; viršūnės {2} -> {3}; L={4:G17}.\n    A=({5:F9}; {6:F9}); B=({7:F9}; {8:F9}).\n    Priežastis: {9}",
                        polyline.Geometry.Handle,
                        polyline.LinetypeName,
                        issue.StartVertexIndex,
                        issue.EndVertexIndex,
                        issue.Length,
                        issue.A.X, issue.A.Y,
                        issue.B.X, issue.B.Y,
                        GetJoinBlockReasonText(issue.Reason)));
            }
        }

        private static string GetJoinBlockReasonText(
            XCleanGeometry.JoinBlockReason reason)
        {
            switch (reason)
            {
                case XCleanGeometry.JoinBlockReason.TooFar:
                    return "Grupių taškai nutolę daugiau nei pasirinkta tolerancija.";
                case XCleanGeometry.JoinBlockReason.DifferentElevations:
                    return "Susietos polilinijos yra skirtinguose aukščiuose.";
                case XCleanGeometry.JoinBlockReason.UnknownHierarchy:
                    return "Jungtyje dalyvauja hierarchijai nepriskirtas linijos tipas.";
                case XCleanGeometry.JoinBlockReason.MinimumVertexCount:
                    return "Liktų per mažai viršūnių: atvirai polilinijai reikia 2, uždarai 3.";
                case XCleanGeometry.JoinBlockReason.NonAdjacentVertices:
                    return "Sujungimas sulietų negretimas tos pačios polilinijos viršūnes.";
                case XCleanGeometry.JoinBlockReason.GroupDiameter:
                    return "Bent dviejų pirminių grupės taškų atstumas viršija pasirinktą toleranciją.";
                case XCleanGeometry.JoinBlockReason.FixedSegmentContact:
                    return "Sujungimas perkeltų saugomą esamą jungtį segmento viduryje.";
                case XCleanGeometry.JoinBlockReason.FixedUnassignedContact:
                    return "Sujungimas perkeltų bendrą jungtį su hierarchijai nepriskirtu objektu.";
                default:
                    return "Artimos grupės liko nesujungtos; reikia papildomos geometrijos analizės.";
            }
        }

        /// <summary>
        /// Names are trimmed and compared case-insensitively, and blanks are skipped. A name
        /// repeated within one level is accepted, but a name in two levels throws, as does a null
        /// level. Levels are numbered 1 to 3.
        /// </summary>
        private static Dictionary<string, int> BuildHierarchy(
            IEnumerable<string> level1,
            IEnumerable<string> level2,
            IEnumerable<string> level3)
        {
            var hierarchy = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            IEnumerable<string>[] levels =
            {
                level1, level2, level3
            };

            for (int levelIndex = 0; levelIndex < levels.Length; levelIndex++)
            {
                if (levels[levelIndex] == null)
                    throw new ArgumentNullException("Level" + (levelIndex + 1));

                foreach (string value in levels[levelIndex])
                {
                    if (string.IsNullOrWhiteSpace(value))
                        continue;

                    string name = value.Trim();
                    int existingLevel;
                    if (hierarchy.TryGetValue(name, out existingLevel))
                    {
                        if (existingLevel != levelIndex + 1)
                        {
                            throw new ArgumentException(
                                "Linijos tipas priskirtas keliems lygiams: " + name);
                        }
                    }
                    else
                    {
                        hierarchy.Add(name, levelIndex + 1);
                    }
                }
            }

            return hierarchy;
        }
    }
}
