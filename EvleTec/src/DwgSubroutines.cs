/*
 * Holds the AutoCAD commands of the coordinate extractor: they place point blocks, number
 * road-axis vertexes and export the points. The constructor sets a static Enabled flag and loads
 * the static CoordExSettings, which every command reads. Each command returns without doing
 * anything while the flag is false. Because CoordExSettings is set only in the constructor, an
 * instance must be built before any command runs. The placing commands write ID, code, station and
 * type attribute values through the CoordEx extension helpers. CEX3_EXTRACT reads the block
 * references back into CoordExPoint_StringNumber items and passes them to the table builder or to
 * the text or GSI-16 writer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace EvleTec
{
    // Coordinate extractor commands
    public class DwgSubroutines
    {
        // coordinates precision in tables and in text files
        private const int TableCoordinatesPrecision = 2;
        /// <summary>
        /// Also passed to ToGSI16format, so the GSI coordinate words are built with the same number
        /// of decimals as the text file.
        /// </summary>
        private const int FileCoordinatesPrecision = 3;

        // Current settings, read by the CoordExExtensions helpers
        public static CoordExSettingsData CoordExSettings { get; private set; }

        // Static, so the value set by the last constructed instance gates every command
        private static bool Enabled;

        public DwgSubroutines(bool enabled)
        {
            // The flag is stored before the settings load, so it already holds the new value if
            // that load throws.
            Enabled = enabled;

            // The default settings file sits next to this assembly; the last saved settings file is
            // opened, or the default file when that one is missing
            CoordExSettings = new CoordExSettingsData(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
            CoordExSettings.Open(Properties.Settings.Default.CoordEx_CurrentSettingsFile);
        }

        // Edit, open and save the settings
        public static void CEX3_SETTINGS()
        {
            if (Enabled)
            {
                // The form edits CoordExSettings in place, so later commands use the edited values
                // even if they were never saved to a file. The dialog result is not checked.
                using (CoordExSettingsForm form = new CoordExSettingsForm(CoordExSettings))
                {
                    form.ShowDialog();
                }
                // Save and Save as remember the settings file in the user settings
                Properties.Settings.Default.Save();
            }
        }

        // Place numbered points
        public static void CEX3_COORDINATE_POINT()
        {
            if (Enabled)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;

                // first ID, e.g. "P12a"; the number in it grows by one for every next point
                PromptStringOptions pso = new PromptStringOptions("\nFirst point ID: ");
                pso.DefaultValue = "1";
                // Pressing Enter alone accepts the default "1".
                pso.UseDefaultValue = true;
                PromptResult psr = ed.GetString(pso);
                if (psr.Status != PromptStatus.OK) return;
                string prefix, sufix;
                // The prefix and sufix are put back around the counter when each ID is built in
                // the loop below.
                int number = psr.StringResult.GetStartNumbering(out prefix, out sufix);

                // code of the points
                PromptStringOptions pco = new PromptStringOptions("\nPoints code: ");
                // With AllowSpaces, a space becomes part of the code instead of ending the input.
                pco.AllowSpaces = true;
                PromptResult pcr = ed.GetString(pco);
                if (pcr.Status != PromptStatus.OK) return;

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    db.CoordEx_SetEnvironment(acTrans);
                    // This step is committed before the point loop, so what it does stays in the
                    // drawing even if the user cancels at the first point.
                    acTrans.Commit();
                }

                PromptPointOptions ppo = new PromptPointOptions("");
                // AllowNone makes Enter return PromptStatus.None, which ends the loop just as Esc
                // does.
                ppo.AllowNone = true;
                // Enter or Esc ends; every point is committed on its own
                while (true)
                {
                    // For example, prefix "P", number 12 and sufix "a" give "P12a", and the next
                    // point gets "P13a".
                    string id = prefix + number.ToString() + sufix;
                    ppo.Message = "\nPoint " + id + ": ";
                    PromptPointResult ppr = ed.GetPoint(ppo);
                    if (ppr.Status != PromptStatus.OK) break;
                    // GetPoint returns UCS coordinates, and the transform turns them into the
                    // world coordinates that block positions use.
                    Point3d position = ppr.Value.TransformBy(ed.CurrentUserCoordinateSystem);

                    // Each point is committed in its own transaction, so the points placed before
                    // a later Esc are kept.
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        BlockTable pBltbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                        BlockTableRecord blockDef = (BlockTableRecord)acTrans.GetObject(pBltbl[CoordExSettings.BlockName], OpenMode.ForRead);
                        BlockTableRecord curSpace = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                        // Points placed here get the type "POINT" and an empty station.
                        // CEX3_COORDINATE_POLYLINE uses "AXIS" instead.
                        db.CoordEx_InsertBlockReference(acTrans, curSpace, blockDef, position, id, pcr.StringResult, "", "POINT");
                        acTrans.Commit();
                    }
                    // The counter grows only after a point is committed, so cancelling a prompt
                    // does not use up an ID.
                    number++;
                }
            }
        }

        // Place or update points at the vertexes of a polyline (road axis); the ID is the
        // stationing (StationingStyle, IDOnAxisPrecision), the station attribute the distance
        // times StationOnAxisMultiplier
        public static void CEX3_COORDINATE_POLYLINE()
        {
            if (Enabled)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;

                PromptEntityOptions peo = new PromptEntityOptions("\nSelect polyline: ");
                peo.SetRejectMessage("\nOnly a polyline can be selected.");
                peo.AddAllowedClass(typeof(Polyline), true);
                PromptEntityResult per = ed.GetEntity(peo);
                if (per.Status != PromptStatus.OK) return;

                // "0+00" splits hundreds, "0+000" thousands
                string style = CoordExSettings.StationingStyle ?? "";
                // "0+000" has the '+' at index 1, so 5 - 1 - 1 gives 3 digits after the '+'.
                // "0+00" gives 2. A style without '+', including a null style, also gives 2.
                int baseLength = style.Contains("+") ? style.Length - style.IndexOf('+') - 1 : 2;

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    db.CoordEx_SetEnvironment(acTrans);

                    Polyline pline = (Polyline)acTrans.GetObject(per.ObjectId, OpenMode.ForRead);
                    BlockTable pBltbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord blockDef = (BlockTableRecord)acTrans.GetObject(pBltbl[CoordExSettings.BlockName], OpenMode.ForRead);
                    // new points go to the space that holds the polyline
                    BlockTableRecord curSpace = (BlockTableRecord)acTrans.GetObject(pline.OwnerId, OpenMode.ForWrite);

                    Dictionary<ObjectId, Point3d> existing = pline.CoordEx_GetBlkRefIDsPositionsOnPolyline(acTrans);
                    // distances[i] is paired with vertex i, which is read by GetPoint3dAt in the
                    // loop.
                    List<double> distances = pline.GetDistancesAtVertexes();
                    int inserted = 0, updated = 0;
                    for (int i = 0; i < distances.Count; i++)
                    {
                        Point3d vertex = pline.GetPoint3dAt(i);
                        string id = distances[i].GetStationNumber(CoordExSettings.IDOnAxisPrecision, baseLength);
                        // The multiplier is applied before formatting. For example, a multiplier
                        // of 0.001 turns a distance of 1250 into 1.25, which is then written with
                        // StationOnAxisPrecision.
                        string station = (distances[i] * CoordExSettings.StationOnAxisMultiplier).AsString(CoordExSettings.StationOnAxisPrecision);

                        // The first existing point within 0.0001 of the vertex is taken. When none
                        // matches, the default pair yields ObjectId.Null and a new point is
                        // inserted, so running the command again updates points instead of
                        // duplicating them.
                        ObjectId pointId = existing.FirstOrDefault(kvp => kvp.Value.DistanceTo(vertex) <= 0.0001).Key;
                        if (pointId.IsNull)
                        {
                            db.CoordEx_InsertBlockReference(acTrans, curSpace, blockDef, vertex, id, "", station, "AXIS");
                            inserted++;
                        }
                        else
                        {
                            // an existing point keeps its code and type
                            BlockReference br = (BlockReference)acTrans.GetObject(pointId, OpenMode.ForRead);
                            Dictionary<string, string> values = br.GetAllAttribRefValues(acTrans);
                            string code, type;
                            values.TryGetValue(CoordExSettings.CodeTag, out code);
                            values.TryGetValue("TYPE", out type);
                            // A missing code or TYPE attribute leaves null, which is written back
                            // as an empty string.
                            br.CoordEx_SetBlockRefAttribRefsValues(acTrans, id, code ?? "", station, type ?? "");
                            updated++;
                        }
                    }
                    acTrans.Commit();
                    // The counts are reported only after the commit, so they describe points that
                    // are already in the drawing.
                    ed.WriteMessage("\nPoints inserted: {0}, updated: {1}.", inserted, updated);
                }
            }
        }

        // Extract the points of the current space to a table, a text file or a GSI-16 file
        public static void CEX3_EXTRACT()
        {
            if (Enabled)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;

                PromptKeywordOptions pko = new PromptKeywordOptions("\nExtract points to");
                pko.Keywords.Add("Table");
                pko.Keywords.Add("File");
                pko.Keywords.Add("Gsi");
                // Pressing Enter alone picks Table.
                pko.Keywords.Default = "Table";
                PromptResult pkr = ed.GetKeywords(pko);
                if (pkr.Status != PromptStatus.OK) return;

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    BlockTableRecord curSpace = db.GetCurrentSpace(acTrans, OpenMode.ForRead);
                    List<CoordExPoint_StringNumber> points = new List<CoordExPoint_StringNumber>();
                    // The points keep the order in which CoordEx_GetBlkRefIDs yields them, and the
                    // GSI block numbers follow that order.
                    foreach (ObjectId id in curSpace.CoordEx_GetBlkRefIDs(acTrans))
                    {
                        BlockReference br = (BlockReference)acTrans.GetObject(id, OpenMode.ForRead);
                        Dictionary<string, string> values = br.GetAllAttribRefValues(acTrans);
                        string number, code, type, station;
                        values.TryGetValue(CoordExSettings.IDTag, out number);
                        values.TryGetValue(CoordExSettings.CodeTag, out code);
                        values.TryGetValue("TYPE", out type);
                        values.TryGetValue(CoordExSettings.StationOnAxisTag, out station);
                        // Any attribute the block lacks becomes an empty string, so later
                        // formatting never works on null.
                        points.Add(new CoordExPoint_StringNumber(number ?? "", br.Position, code ?? "", type ?? "", station ?? ""));
                    }

                    // With no points, only a message is written, and the commit below changes
                    // nothing.
                    if (points.Count == 0)
                    {
                        ed.WriteMessage("\nNo Coordinate Extractor points found.");
                    }
                    else if (pkr.StringResult == "Table")
                    {
                        ExtractToTable(db, acTrans, ed, points);
                    }
                    else
                    {
                        // Any keyword other than Table is File or Gsi, and only Gsi selects the
                        // GSI-16 writer.
                        ExtractToFile(points, pkr.StringResult == "Gsi");
                    }
                    // The commit keeps the table appended by ExtractToTable. For a file export,
                    // the transaction holds no changes.
                    acTrans.Commit();
                }
            }
        }

        private static void ExtractToTable(Database db, Transaction acTrans, Editor ed, List<CoordExPoint_StringNumber> points)
        {
            // columns, e.g. "ID_8/S_8/Y_18/X_18/Z_11/C_9": type and width
            string[] columns = CoordExSettings.TableColumnsOrderHeight.Split('/');
            string[] types = new string[columns.Length];
            int[] widths = new int[columns.Length];
            for (int c = 0; c < columns.Length; c++)
            {
                string[] typeWidth = columns[c].Split('_');
                bool succeded = typeWidth.Length == 2;
                types[c] = typeWidth[0];
                // "ID_8" splits into type "ID" and width 8. "ID8" yields one part, so succeded is
                // false and the width is set to 0 without parsing.
                widths[c] = succeded ? typeWidth[1].ToMyInteger(out succeded) : 0;
                if (!succeded)
                {
                    ed.WriteMessage("\nWrong table columns setting: " + CoordExSettings.TableColumnsOrderHeight);
                    // A bad column entry ends the export before any prompt, and no table is
                    // created.
                    return;
                }
            }

            // long lists are split into several column groups side by side
            PromptIntegerOptions pio = new PromptIntegerOptions("\nRows in one column group: ");
            pio.DefaultValue = points.Count;
            pio.UseDefaultValue = true;
            pio.LowerLimit = 1;
            PromptIntegerResult pir = ed.GetInteger(pio);
            if (pir.Status != PromptStatus.OK) return;
            int rows = pir.Value;
            // This rounds up. For example, 25 points with 10 rows give (25 + 9) / 10 = 3 groups,
            // and the last group holds 5 points.
            int groups = (points.Count + rows - 1) / rows;

            PromptPointResult ppr = ed.GetPoint("\nTable insertion point: ");
            if (ppr.Status != PromptStatus.OK) return;
            Point3d position = ppr.Value.TransformBy(ed.CurrentUserCoordinateSystem);

            Table tbl = new Table();
            tbl.SetDatabaseDefaults();
            tbl.TableStyle = db.CoordEx_SetTableStyle(acTrans);
            tbl.Position = position;
            // A new table has one row and one column; rows: title, header, column headers and the
            // points (each row grows to fit its text)
            tbl.InsertRows(1, 1, 2 + rows);
            if (types.Length * groups > 1)
            {
                // 6 column types in 3 groups need 18 columns, so 17 are added after the existing
                // one. When a single column is needed, nothing is inserted.
                tbl.InsertColumns(1, 1, types.Length * groups - 1);
            }
            tbl.CoordEx_SetTableHeaderColumns(types, widths);
            tbl.Cells[0, 0].TextString = CoordExSettings.TableTitle;
            tbl.CoordEx_FillTable(points, types, TableCoordinatesPrecision);
            if (CoordExSettings.TableScale != 1.0)
            {
                // Scaling about the insertion point keeps the table anchored where the user
                // picked.
                tbl.TransformBy(Matrix3d.Scaling(CoordExSettings.TableScale, position));
            }

            BlockTableRecord curSpace = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);
            // The table is added to the drawing only after it has been filled and scaled. It
            // becomes permanent when CEX3_EXTRACT commits.
            curSpace.AppendEntity(tbl);
            acTrans.AddNewlyCreatedDBObject(tbl, true);
        }

        private static void ExtractToFile(List<CoordExPoint_StringNumber> points, bool gsi)
        {
            System.Windows.Forms.SaveFileDialog Dialog = new System.Windows.Forms.SaveFileDialog();
            Dialog.Filter = gsi ? "GSI-16 file|*.gsi" : "Text file|*.txt";
            Dialog.Title = "Export Coordinate Extractor points";
            // Cancelling the dialog writes no file.
            if (Dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;

            List<string> lines = new List<string>();
            for (int i = 0; i < points.Count; i++)
            {
                // GSI block numbers count from 1 in list order.
                lines.Add(gsi ? ToGSI16Line(points[i], i + 1) : ToTextLine(points[i]));
            }
            // The text is written as UTF-8 without a byte order mark, and an existing file of the
            // same name is overwritten.
            File.WriteAllLines(Dialog.FileName, lines, new System.Text.UTF8Encoding(false));
        }

        // columns as TextFileColumnsOrder gives them, e.g. "ID/Y/X/Z/C"
        private static string ToTextLine(CoordExPoint_StringNumber pnt)
        {
            string decimalSymbol = CoordExSettings.TextFileDecimalSymbol;
            List<string> values = new List<string>();
            // Any column name not listed below falls to the default branch and adds neither a
            // value nor a delimiter.
            foreach (string column in CoordExSettings.TextFileColumnsOrder.Split('/'))
            {
                switch (column)
                {
                    case "ID":
                        values.Add(pnt.Number);
                        break;
                    case "X":
                        // Any "." in the formatted text is replaced by the decimal symbol. For
                        // example, "12.345" becomes "12,345" when the symbol is ",".
                        values.Add(pnt.Position.X.AsString(FileCoordinatesPrecision).Replace(".", decimalSymbol));
                        break;
                    case "Y":
                        values.Add(pnt.Position.Y.AsString(FileCoordinatesPrecision).Replace(".", decimalSymbol));
                        break;
                    case "Z":
                        values.Add(pnt.Position.Z.AsString(FileCoordinatesPrecision).Replace(".", decimalSymbol));
                        break;
                    case "C":
                        values.Add(pnt.Code);
                        break;
                    case "S":
                        // The station text comes straight from the attribute and gets only the
                        // same "." replacement.
                        values.Add(pnt.Station.Replace(".", decimalSymbol));
                        break;
                    case "T":
                        values.Add(pnt.Type);
                        break;
                    default:
                        break;
                }
            }
            // Only the values collected above are joined, so the delimiter count follows the
            // number of known columns.
            return string.Join(CoordExSettings.TextFileDelimiter, values);
        }

        // Leica GSI-16 block: point number (11), easting (81), northing (82), height (83) in
        // millimetres and the code (71); GSI16swapXY swaps 81 and 82
        private static string ToGSI16Line(CoordExPoint_StringNumber pnt, int block)
        {
            double e = CoordExSettings.GSI16swapXY ? pnt.Position.Y : pnt.Position.X;
            double n = CoordExSettings.GSI16swapXY ? pnt.Position.X : pnt.Position.Y;
            // The block number is taken modulo 10000 and written with four digits. For example, 12
            // gives "0012" and 10001 gives "0001".
            string line = "*11" + (block % 10000).ToString("0000") + "+" + pnt.Number.ToGSI16format() + " "
                + ToGSI16Word("81..00", e) + ToGSI16Word("82..00", n) + ToGSI16Word("83..00", pnt.Position.Z);
            // A point with an empty code gets no 71 word.
            if (pnt.Code.Length > 0)
            {
                line = line + "71....+" + pnt.Code.ToGSI16format() + " ";
            }
            return line;
        }

        private static string ToGSI16Word(string wordInfo, double value)
        {
            // The sign is written on its own and only the absolute value is formatted, so -5.25
            // gives "-" followed by the formatted 5.25.
            return wordInfo + (value < 0 ? "-" : "+") + System.Math.Abs(value).ToGSI16format(FileCoordinatesPrecision) + " ";
        }
    }
}
