/*
 * Drives the CoordEx point, polyline, extract and settings entry points with scripted prompt
 * answers, then checks the drawing, the command-line messages and the files they leave.
 * Plugin.Start opens a fresh drawing and queues answers, ScriptInput.Enqueue adds more within a
 * test, and ScriptInput.Output captures the messages. Markers reads the attributes of the
 * CoordExPos blocks on _CoordExLayer, which is how the point and polyline tests see the IDs,
 * codes, stations and types written. Tests that touch files work in a new folder from
 * KeldTests.NewFolder and delete it in finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using EvleTec;
using Xunit;

namespace SkaiTopas.Tests
{
    // The four CoordEx commands (STK3_COORDEX*), through the EvleTec.DwgSubroutines targets their wrappers call.
    public class CoordExTests
    {
        [Fact]
        public void CoordinatePoint_PlacesNumberedMarkersWithTheCode()
        {
            // Esc at the first prompt ends the first run; the second numbers on from P12a.
            Plugin.Start("*Cancel*", "P12a", "Šulinys 1", "10,20", "30,40", "");
            // Only the cancel answer is used here; the rest stay queued for the second call, which
            // takes the start number, the code, two points and an empty answer that ends the loop.
            DwgSubroutines.CEX3_COORDINATE_POINT();
            Assert.Empty(Plugin.ModelSpace());

            DwgSubroutines.CEX3_COORDINATE_POINT();

            List<Dictionary<string, string>> markers = Markers();
            Assert.Equal(new[] { new Point3d(10, 20, 0), new Point3d(30, 40, 0) }, Plugin.ModelSpace().Cast<BlockReference>().Select(b => b.Position));
            // The numeric part of P12a is counted up while its letter suffix stays, giving P13a
            // for the second point.
            Assert.Equal(new[] { "P12a", "P13a" }, markers.Select(m => m["ID"]));
            Assert.All(markers, m => Assert.Equal(("Šulinys 1", "POINT"), (m["CODE"], m["TYPE"])));
        }

        [Fact]
        public void CoordinatePolyline_MarksEveryVertexByStation_AndUpdatesThemOnARerun()
        {
            var line = new Line(new Point3d(0, 0, 0), new Point3d(5, 5, 0));
            var axis = new Polyline();
            // The axis runs 150 along x and then 1000 up, so its vertices lie at stations 0, 150
            // and 1150.
            foreach (Point2d p in new[] { new Point2d(0, 0), new Point2d(150, 0), new Point2d(150, 1000) }) axis.AddVertexAt(axis.NumberOfVertices, p, 0, 0, 0);
            Plugin.Start();
            string lineHandle = Plugin.Add(line), axisHandle = Plugin.Add(axis);
            // A line is refused at the prompt, the polyline is taken.
            ScriptInput.Enqueue(lineHandle, axisHandle);
            DwgSubroutines.CEX3_COORDINATE_POLYLINE();

            Dictionary<string, string> second = Markers()[1];
            // Station 150 is written as 1+50 in hundreds plus the rest and as 0.150 in kilometres;
            // the third vertex at 1150 gives 11+50 and 1.150.
            Assert.Equal(("1+50", "0.150", "AXIS"), (second["ID"], second["KM"], second["TYPE"]));
            Assert.Equal(("11+50", "1.150"), (Markers()[2]["ID"], Markers()[2]["KM"]));

            var output = new StringWriter();
            ScriptInput.Output = output;
            ScriptInput.Enqueue(axisHandle);
            // A second run on the same axis finds the three markers it made and updates them
            // instead of adding new ones.
            DwgSubroutines.CEX3_COORDINATE_POLYLINE();

            Assert.Contains("Points inserted: 0, updated: 3.", output.ToString());
            // Five entities: the line, the axis and the three vertex markers, none of them added
            // by the rerun.
            Assert.Equal(5, Plugin.ModelSpace().Length);
        }

        [Fact]
        public void Extract_ToTable_ListsTheMarkers()
        {
            // With no markers there is only a message.
            Plugin.Start("Table");
            var output = new StringWriter();
            ScriptInput.Output = output;
            DwgSubroutines.CEX3_EXTRACT();
            Assert.Contains("No Coordinate Extractor points found.", output.ToString());

            // Point answers: number 1, code K, two points and Enter to stop; then Table, an empty
            // answer and the point 100,100 where the table is placed for the extract.
            ScriptInput.Enqueue("1", "K", "10,20", "30,40.5", "", "Table", "", "100,100");
            DwgSubroutines.CEX3_COORDINATE_POINT();
            DwgSubroutines.CEX3_EXTRACT();

            Table table = Plugin.ModelSpace().OfType<Table>().Single();
            Assert.Equal(new Point3d(100, 100, 0), table.Position);
            // Columns ID/S/Y/X/Z/C under the title, the header and the column names; numbers with ",".
            Assert.Equal(new[] { "List of coordinates", "Road axis", "No." }, new[] { 0, 1, 2 }.Select(r => table.Cells[r, 0].TextString));
            // Row 4 is the second point, numbered 2 after the title, header, column names and
            // first point; 40.5 shows as 40,50 in the Y column and 30 as 30,00 in X, with two
            // decimals and no station.
            Assert.Equal(new[] { "2", "", "40,50", "30,00", "0,00", "K" }, Enumerable.Range(0, 6).Select(c => table.Cells[4, c].TextString));
        }

        [Fact]
        public void Extract_ToTextAndGsiFiles_WritesOneLinePerMarker()
        {
            string dir = KeldTests.NewFolder();
            try
            {
                Plugin.Start("1", "K", "1234.5,-20", "", "File", "Gsi");
                DwgSubroutines.CEX3_COORDINATE_POINT();
                string txt = Path.Combine(dir, "taskai.txt"), gsi = Path.Combine(dir, "taskai.gsi");

                // Each extract opens a Save dialog, and the queued answer names the file it
                // writes.
                KeldTests.AnswerDialogs(("Save", txt));
                // The text file puts y before x, as -20.000 ahead of 1234.500 shows, with three
                // decimals and points as separators, unlike the table's commas.
                DwgSubroutines.CEX3_EXTRACT();
                KeldTests.AnswerDialogs(("Save", gsi));
                DwgSubroutines.CEX3_EXTRACT();

                // ID/Y/X/Z/C; GSI-16: point number, easting, northing, height in mm and the code.
                Assert.Equal(new[] { "1,-20.000,1234.500,0.000,K" }, File.ReadAllLines(txt));
                Assert.Equal(new[] { "*110001+0000000000000001 81..00+0000000001234500 82..00-0000000000020000 83..00+0000000000000000 71....+000000000000000K " },
                    File.ReadAllLines(gsi));
                // Both start with their first record, with no byte-order mark.
                Assert.Equal(((byte)'1', (byte)'*'), (File.ReadAllBytes(txt)[0], File.ReadAllBytes(gsi)[0]));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Settings_OpenedThroughTheForm_SavedAndOpenedAgain()
        {
            Plugin.Start();
            string dir = KeldTests.NewFolder();
            string file = Path.Combine(dir, "nustatymai.json"), defaults = Path.Combine(dir, "numatyti.json");
            // The file holds only two keys, so opening it must keep the other values, as the
            // BlockName assert below shows.
            File.WriteAllText(file, "{\"TableTitle\":\"Koordinatės\",\"BlockRefScale\":1.0}");
            File.WriteAllText(defaults, "{}");
            // This is the settings object shared through DwgSubroutines, so changes made here
            // outlive the test; finally opens the empty defaults file on it.
            CoordExSettingsData settings = DwgSubroutines.CoordExSettings;
            try
            {
                // Answers for the settings form, in order: press Open..., pick the file in the
                // Open dialog, then Close.
                KeldTests.AnswerDialogs(("Open...", null), ("Open", file), ("Close", null));
                DwgSubroutines.CEX3_SETTINGS();

                // Keys missing from the file keep their defaults.
                Assert.Equal(("Koordinatės", 1.0, "CoordExPos"), (settings.TableTitle, settings.BlockRefScale, settings.BlockName));
                Assert.Equal("nustatymai.json", settings.GetFileName());

                settings.TableHeader = "Kelio ašis";
                // Save writes to the file last opened, nustatymai.json, as the separately opened
                // copy below shows.
                settings.Save();
                // A new instance made for the folder sees only what Save wrote, not the shared
                // object's values in memory.
                var reopened = new CoordExSettingsData(dir);
                reopened.Open(file);
                Assert.Equal(("Koordinatės", "Kelio ašis"), (reopened.TableTitle, reopened.TableHeader));

                // A missing file leaves the values; the current file becomes the default one.
                reopened.Open(Path.Combine(dir, "nera.json"));
                Assert.Equal(("Kelio ašis", "CoordExDefaultSettings.json"), (reopened.TableHeader, reopened.GetFileName()));
            }
            finally
            {
                settings.Open(defaults);
                Directory.Delete(dir, true);
            }
        }

        // Attribute values of the CoordEx markers in model space, in drawing order.
        static List<Dictionary<string, string>> Markers()
        {
            // The transaction is only read from and is never committed.
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                // Filtering on both the block name and the layer leaves out any other block
                // references in model space.
                return Plugin.ModelSpace().OfType<BlockReference>().Where(b => b.Name == "CoordExPos" && b.Layer == "_CoordExLayer")
                    .Select(b => b.GetAllAttribRefValues(tr)).ToList();
            }
        }
    }
}
