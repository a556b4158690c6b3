using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using ArcShapeFile;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using RenraVo;
using Xunit;
using Forms = System.Windows.Forms;

namespace SkaiTopas.Tests
{
    // KELD road attributes (what RoadData runs on; RoadData, its dialog and KELDX_SHP use WPF) and the
    // shapefile import STK3_SHP_IMPORTAS, whose file dialog is answered through its own controls.
    public class KeldTests
    {
        [Fact]
        public void RoadData_XDataPerField_AndCommonData_RoundTrip()
        {
            Plugin.Start();
            KELDDataSet.FeatureClass feature = RenraVo.DwgSubroutines.DataSet.Features["KELD_Taskai"];
            List<string> names = feature.Fields.Select(f => f.Name).ToList();
            List<string> common = Enumerable.Range(1, 13).Select(i => "v" + i).ToList();
            var point = new DBPoint(new Point3d(5, 5, 0));
            Plugin.Add(point);

            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                var ent = (Entity)tr.GetObject(point.ObjectId, OpenMode.ForWrite);
                // Left from an earlier layer: Plotas is no field of KELD_Taskai.
                ent.AttachXData(tr, new Dictionary<string, string> { { "Plotas", "12.5" }, { "Kiekis", "2" } });
                // As RoadData.SaveData (with RenraVo's own helpers): the entity goes to the feature's layer, the rows
                // to XData.
                KELDExtensions.SetLayer(Plugin.Db, tr, "KELD_Taskai", 7, "Continuous", -3, feature.Description, false);
                ent.Layer = "KELD_Taskai";
                ent.AttachXData(tr, new Dictionary<string, string> { { "KelioNr", "A-1" }, { "Mat_data", "2023-05-01" }, { "Kiekis", "" }, { "Tvarkingas", "T" } }, true);

                // As the RoadData constructor reads them back; an empty value cleared Kiekis.
                Dictionary<string, string> values = ent.GetXDataValues(names.Concat(new[] { "Plotas" }).ToList());
                Assert.Equal(new Dictionary<string, string> { { "KelioNr", "A-1" }, { "Mat_data", "2023-05-01" }, { "Tvarkingas", "T" } }, values);

                // Common data: none yet (FillCommonData then only tells so), then written twice and read back.
                Assert.Empty(KELDExtensions.ReadDataFromNOD(Plugin.Db, tr, RenraVo.Constants.KELDCommDataDictName));
                KELDExtensions.WriteDataToNOD(Plugin.Db, tr, RenraVo.Constants.KELDCommDataDictName, Enumerable.Repeat("", 13).ToList());
                KELDExtensions.WriteDataToNOD(Plugin.Db, tr, RenraVo.Constants.KELDCommDataDictName, common);
                tr.Commit();
            }

            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                List<string> read = KELDExtensions.ReadDataFromNOD(Plugin.Db, tr, RenraVo.Constants.KELDCommDataDictName);
                Assert.Equal(common, read);
                Assert.Equal("v8", read[(int)RenraVo.Controls.RoadAttrLayer.Layer.Verte]);
            }
        }

        [Fact]
        public void ShpImport_ZipOfKeldLayers_DrawsEachShapeWithItsAttributes()
        {
            Plugin.Start();
            string dir = NewFolder();
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // A zip without shapefiles only gets the message "SHP failai nerasti!".
                string empty = Path.Combine(dir, "tuscias.zip");
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "txt")).FullName, "info.txt"), "-");
                ZipFile.CreateFromDirectory(Path.Combine(dir, "txt"), empty);
                AnswerDialogs(("Open", empty), ("OK", null));
                MyCommands.AppFunctions.SHP_Import();
                Assert.Empty(Plugin.ModelSpace());

                // The files of three KELD layers as KELDX_SHP writes them (polygons: outer ring clockwise, hole
                // counter-clockwise), zipped.
                string src = Directory.CreateDirectory(Path.Combine(dir, "src")).FullName;
                var road = ("KelioNr", eFieldType.shpText, (object)"A-1");
                var date = ("Mat_data", eFieldType.shpDate, (object)new DateTime(2023, 5, 1));
                WriteLayer(src, "KELD_Taskai", eShapeType.shpPoint, new[] { new[] { 100.0, 200.0 } }, road, date, ("Kiekis", eFieldType.shpLong, 3));
                WriteLayer(src, "KELD_Linijos", eShapeType.shpPolyLine, new[] { new[] { 0.0, 0, 30, 40, 60, 40 } }, road, date, ("Ilgis", eFieldType.shpDouble, 12.5));
                WriteLayer(src, "KELD_Plotai", eShapeType.shpPolygon, new[] { new[] { 0.0, 0, 0, 10, 10, 10, 10, 0, 0, 0 }, new[] { 2.0, 2, 4, 2, 4, 4, 2, 4, 2, 2 } },
                    road, date, ("Plotas", eFieldType.shpDouble, 96.0));
                string zipFile = Path.Combine(dir, "kelias.zip");
                ZipFile.CreateFromDirectory(src, zipFile);

                AnswerDialogs(("Open", zipFile));
                MyCommands.AppFunctions.SHP_Import();

                Entity[] drawn = Plugin.ModelSpace();
                Assert.Equal(3, drawn.Length);
                var point = (DBPoint)drawn.Single(e => e.Layer == "KELD_Taskai");
                Assert.Equal(new Point3d(100, 200, 0), point.Position);
                Assert.Equal("3", XData(point, "Kiekis"));

                var line = (Polyline)drawn.Single(e => e.Layer == "KELD_Linijos");
                Assert.Equal(new[] { new Point2d(0, 0), new Point2d(30, 40), new Point2d(60, 40) },
                    Enumerable.Range(0, line.NumberOfVertices).Select(line.GetPoint2dAt));
                Assert.Equal("12.5", XData(line, "Ilgis"));

                var area = (Hatch)drawn.Single(e => e.Layer == "KELD_Plotai");
                Assert.Equal(2, area.NumberOfLoops);
                Assert.Equal(96.0, area.Area, 6);
                Assert.Equal("96", XData(area, "Plotas"));

                foreach (Entity e in drawn)
                {
                    Assert.Equal("A-1", XData(e, "KelioNr"));
                    Assert.Equal(new DateTime(2023, 5, 1), DateTime.Parse(XData(e, "Mat_data"), CultureInfo.InvariantCulture));
                }
                // The folder the zip was unpacked to is gone.
                Assert.False(Directory.Exists(Path.Combine(dir, "kelias")));

                // A folder of the archive's name beside it keeps the user's own files.
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "kelias")).FullName, "mano.txt"), "-");
                AnswerDialogs(("Open", zipFile));
                MyCommands.AppFunctions.SHP_Import();
                Assert.Equal(6, Plugin.ModelSpace().Length);
                Assert.True(File.Exists(Path.Combine(dir, "kelias", "mano.txt")));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                Directory.Delete(dir, true);
            }
        }

        static void WriteLayer(string folder, string layer, eShapeType type, double[][] parts, params (string name, eFieldType type, object value)[] fields)
        {
            using (var shp = new ShapeFile())
            {
                shp.Open(Path.Combine(folder, layer + ".shp"), type);
                shp.WriteCodePageFile();
                shp.WriteProjection(eGeocentricDatums.LKS_1994_Lithuania_TM);
                foreach (var f in fields) shp.Fields.Add(f.name, f.type, 10);
                shp.WriteFieldDefs();
                for (int p = 0; p < parts.Length; p++)
                {
                    if (p > 0) shp.Vertices.NewPart();
                    for (int i = 0; i < parts[p].Length; i += 2) shp.Vertices.Add(parts[p][i], parts[p][i + 1]);
                }
                foreach (var f in fields) shp.Fields[f.name].Value = f.value;
                shp.WriteShape();
            }
        }

        static string XData(Entity e, string field)
        {
            ResultBuffer rb = e.GetXDataForApplication("SKAITOP2_" + field);
            return rb?.AsArray().Where(tv => tv.TypeCode == 1000).Select(tv => (string)tv.Value).FirstOrDefault();
        }

        internal static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SkaiTopasTests_" + Guid.NewGuid().ToString("N"))).FullName;
        }

        // Answers the WinForms dialogs the code opens next as the user does: each step types the file name (if
        // given) into the dialog's file name box and presses the named button of the topmost window. A step
        // that finds no such window within 20 s closes the open windows, so the test fails instead of waiting.
        internal static void AnswerDialogs(params (string button, string fileName)[] steps)
        {
            var queue = new Queue<(string button, string fileName)>(steps);
            var timer = new Forms.Timer { Interval = 100 };
            int idle = 0;
            timer.Tick += (sender, e) =>
            {
                Forms.Form top = Forms.Application.OpenForms.Cast<Forms.Form>().LastOrDefault();
                List<Forms.Control> controls = top == null ? new List<Forms.Control>() : AllControls(top).ToList();
                Forms.Button button = queue.Count == 0 ? null : controls.OfType<Forms.Button>()
                    .FirstOrDefault(b => b.Visible && b.Text.Replace("&", "") == queue.Peek().button);
                if (button == null)
                {
                    if (++idle > 200)
                    {
                        timer.Stop();
                        foreach (Forms.Form f in Forms.Application.OpenForms.Cast<Forms.Form>().ToList()) f.Close();
                    }
                    return;
                }
                idle = 0;
                (string _, string fileName) = queue.Dequeue();
                if (queue.Count == 0) timer.Stop();
                if (fileName != null)
                {
                    controls.OfType<Forms.ComboBox>().First(c => c.Visible && c.DropDownStyle == Forms.ComboBoxStyle.DropDown).Text = fileName;
                }
                // Pressed after this tick, so a dialog the button opens still gets the timer's next steps.
                top.BeginInvoke((Action)button.PerformClick);
            };
            timer.Start();
        }

        static IEnumerable<Forms.Control> AllControls(Forms.Control parent)
        {
            foreach (Forms.Control c in parent.Controls)
            {
                yield return c;
                foreach (Forms.Control d in AllControls(c)) yield return d;
            }
        }
    }
}
