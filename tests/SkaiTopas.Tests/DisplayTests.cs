/*
 * Calls the AppFunctions jobs directly with scripted answers and checks what they leave: in the
 * drawing, in system variables and settings, in the implied selection, on the clipboard and in the
 * captured messages. Helpers build the inputs: square hatches with a chosen pattern, layers, and
 * block references with attributes. Each helper returns the entity's handle as a hex string, which
 * Read turns back into an object. Plugin.Start opens a fresh drawing with optional queued answers,
 * and ScriptInput.Enqueue adds more. The hatch background test puts both the variable and its
 * saved setting back in finally.
 */
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SkaiTopas.Tests
{
    // Jobs that show, hide, select, report or annotate, behind the licence check, called as their commands call them.
    public class DisplayTests
    {
        /// <summary>
        /// Sets a new writer as the message sink, so the returned text holds only what is written
        /// after this call.
        /// </summary>
        static StringWriter Messages()
        {
            var output = new StringWriter();
            ScriptInput.Output = output;
            return output;
        }

        /// <summary>
        /// SOLID is set as a predefined pattern and any other name as custom-defined, which is how
        /// the coded squares in the show/hide test are made.
        /// </summary>
        static Hatch Square(double x, double y, string pattern)
        {
            var hatch = new Hatch();
            hatch.SetHatchPattern(pattern == "SOLID" ? HatchPatternType.PreDefined : HatchPatternType.CustomDefined, pattern);
            // One external polyline loop of a 10 by 10 square, closed by repeating its first
            // point, with a zero bulge for each of its five points.
            hatch.AppendLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline,
                new Point2dCollection { new Point2d(x, y), new Point2d(x + 10, y), new Point2d(x + 10, y + 10), new Point2d(x, y + 10), new Point2d(x, y) },
                new DoubleCollection { 0, 0, 0, 0, 0 });
            return hatch;
        }

        static void Layers(params string[] names)
        {
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                // Each name is made a layer with color 3 and the Continuous linetype; the other
                // arguments are passed as they stand.
                foreach (string name in names) Plugin.Db.SetLayer(tr, name, 3, "Continuous", -3, "", false);
                tr.Commit();
            }
        }

        // A block reference of a block made here with the given attributes (tag, value pairs).
        static string Block(string name, Point3d at, string layer = "0", params string[] tagValues)
        {
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(Plugin.Db.BlockTableId, OpenMode.ForWrite);
                // The definition is made only the first time a name is used, so later calls with
                // that name reuse its attributes and their tagValues only set values.
                if (!bt.Has(name))
                {
                    var def = new BlockTableRecord { Name = name };
                    bt.Add(def);
                    tr.AddNewlyCreatedDBObject(def, true);
                    def.AppendEntity(new Circle(Point3d.Origin, Vector3d.ZAxis, 1));
                    // tagValues alternates tag and value, so i steps by 2 over the tags; each
                    // definition is placed at y = -i, for example 0 and -2 for two pairs, with the
                    // tag also used as its prompt.
                    for (int i = 0; i < tagValues.Length; i += 2)
                        def.AppendEntity(new AttributeDefinition(new Point3d(0, -i, 0), "", tagValues[i], tagValues[i], ObjectId.Null) { Height = 1 });
                }
                var br = new BlockReference(at, bt[name]) { Layer = layer };
                var ms = (BlockTableRecord)tr.GetObject(Plugin.Db.CurrentSpaceId, OpenMode.ForWrite);
                ms.AppendEntity(br);
                tr.AddNewlyCreatedDBObject(br, true);
                // Attribute references are added from the definition first, because the values are
                // filled into those references afterwards.
                br.NewBlockRefAppendAttribFromBlockDef(tr, (BlockTableRecord)tr.GetObject(bt[name], OpenMode.ForRead));
                var values = new System.Collections.Generic.Dictionary<string, string>();
                // A tag given twice keeps its last value, since later pairs overwrite earlier ones
                // in the dictionary.
                for (int i = 0; i < tagValues.Length; i += 2) values[tagValues[i]] = tagValues[i + 1];
                br.FillAttribRefValues2020(tr, values);
                tr.Commit();
                // The handle's text is hexadecimal, and Read parses it back with base 16.
                return br.Handle.ToString();
            }
        }

        static T Read<T>(string handle) where T : DBObject
        {
            // The last argument true lets GetObject open the object even if it has been erased.
            Plugin.Db.TryGetObjectId(new Handle(System.Convert.ToInt64(handle, 16)), out ObjectId id);
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
                return (T)tr.GetObject(id, OpenMode.ForRead, true);
        }

        static bool IsOff(string layer)
        {
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                var lt = (LayerTable)tr.GetObject(Plugin.Db.LayerTableId, OpenMode.ForRead);
                // lt[layer] needs the layer to exist; both layers read here are made first by
                // Layers.
                return ((LayerTableRecord)tr.GetObject(lt[layer], OpenMode.ForRead)).IsOff;
            }
        }

        [Fact]
        public void HatchBackgroundColor_SetsTheVariableAndKeepsTheChoice()
        {
            // The system variable and the saved setting are both global, so they are recorded here
            // and restored in finally, with a Save of the settings.
            object variable = Application.GetSystemVariable("HPBACKGROUNDCOLOR");
            string setting = Properties.Settings.Default.SavedHpBackgroundColor;
            try
            {
                // A number out of 1–255 is refused.
                Plugin.Start("300");
                // With 300 the job changes nothing, so the variable must still equal its value
                // from before the test.
                MyCommands.AppFunctions.HatchBackgroundColor();
                Assert.Equal(variable, Application.GetSystemVariable("HPBACKGROUNDCOLOR"));

                Plugin.Start("5");
                MyCommands.AppFunctions.HatchBackgroundColor();
                // The variable is compared with the string 5, and the same text is stored in the
                // setting, which the next step reuses.
                Assert.Equal("5", Application.GetSystemVariable("HPBACKGROUNDCOLOR"));
                Assert.Equal("5", Properties.Settings.Default.SavedHpBackgroundColor);

                // Enter takes the saved choice.
                Application.SetSystemVariable("HPBACKGROUNDCOLOR", ".");
                // The variable was first set to another value, so only the empty answer can bring
                // back 5 from the setting.
                Plugin.Start("");
                MyCommands.AppFunctions.HatchBackgroundColor();
                Assert.Equal("5", Application.GetSystemVariable("HPBACKGROUNDCOLOR"));
            }
            finally
            {
                Application.SetSystemVariable("HPBACKGROUNDCOLOR", variable);
                Properties.Settings.Default.SavedHpBackgroundColor = setting;
                Properties.Settings.Default.Save();
            }
        }

        [Fact]
        public void ShowHideHatch_TogglesCodedHatchesOnly()
        {
            Plugin.Start();
            string coded = Plugin.Add(Square(0, 0, "2424"));
            string plain = Plugin.Add(Square(20, 0, "SOLID"));
            // Cancelling the action prompt leaves the coded hatch as it was.
            ScriptInput.Enqueue("*Cancel*");
            MyCommands.AppFunctions.ShowHideHatch();
            Assert.True(Read<Hatch>(coded).Visible);

            ScriptInput.Enqueue("Slėpti");
            MyCommands.AppFunctions.ShowHideHatch();
            Assert.False(Read<Hatch>(coded).Visible);
            // The SOLID square stays visible, because hiding acts only on the coded hatch.
            Assert.True(Read<Hatch>(plain).Visible);

            ScriptInput.Enqueue("Rodyti");
            MyCommands.AppFunctions.ShowHideHatch();
            Assert.True(Read<Hatch>(coded).Visible);
        }

        [Fact]
        public void UdergroundObjectsActions_SelectsNetworkObjectsAndSwitchesTheirLayers()
        {
            Plugin.Start();
            // The pipe and both connectors go on these layers, while the loose line gets no layer
            // set here.
            Layers("3301", "3356");
            var pipe = new Polyline { Layer = "3301" };
            pipe.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            pipe.AddVertexAt(1, new Point2d(100, 0), 0, 0, 0);
            string p = Plugin.Add(pipe);
            // Both connectors share a layer, but one sits on the pipe's midpoint and the other 20
            // off it; only the first is selected, so its place on the pipe decides, not the layer
            // alone.
            string onPipe = Block("Jungtis", new Point3d(50, 0, 0), "3356");
            string offPipe = Block("Jungtis", new Point3d(50, 20, 0), "3356");
            Plugin.Add(new Line(new Point3d(0, 0, 0), new Point3d(0, 50, 0)));
            // Text that starts with no action's letter does nothing.
            ScriptInput.Enqueue("x");
            MyCommands.AppFunctions.UdergroundObjectsActions();
            // The ignored answer leaves no implied selection, so SelectImplied reports Error.
            Assert.Equal(PromptStatus.Error, Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied().Status);

            ScriptInput.Enqueue("Parinkti");
            MyCommands.AppFunctions.UdergroundObjectsActions();
            string[] selected = Application.DocumentManager.MdiActiveDocument.Editor.SelectImplied().Value.GetObjectIds()
                .Select(id => id.Handle.ToString()).OrderBy(h => h).ToArray();
            Assert.Equal(new[] { p, onPipe }.OrderBy(h => h), selected);

            ScriptInput.Enqueue("Išjungti sluoksnius");
            MyCommands.AppFunctions.UdergroundObjectsActions();
            // Both coded layers are switched off by one action and back on by the next.
            Assert.True(IsOff("3301") && IsOff("3356"));
            ScriptInput.Enqueue("Įjungti sluoksnius");
            MyCommands.AppFunctions.UdergroundObjectsActions();
            Assert.False(IsOff("3301") || IsOff("3356"));
        }

        [Fact]
        public void DrawingStructure_WritesTheTablesAtThePoint()
        {
            Plugin.Start("*Cancel*");
            MyCommands.AppFunctions.DrawingStructure();
            Assert.Empty(Plugin.ModelSpace());

            // The answered point is where the Layers heading goes; Linetypes starts 80 to the
            // right, and entries sit 5 right and 5 below their heading, as layer 0 at 105,195
            // shows.
            Plugin.Start("100,200");
            MyCommands.AppFunctions.DrawingStructure();

            DBText[] texts = Plugin.ModelSpace().OfType<DBText>().ToArray();
            Assert.Contains(texts, t => t.TextString == "Layers:" && t.Position == new Point3d(100, 200, 0));
            Assert.Contains(texts, t => t.TextString == "Linetypes:" && t.Position == new Point3d(180, 200, 0));
            Assert.Contains(texts, t => t.TextString == "0" && t.Position == new Point3d(105, 195, 0));
            Assert.Contains(texts, t => t.TextString == "Continuous");
            // A line drawn with the Continuous linetype is written as well as the names.
            Assert.Contains(Plugin.ModelSpace().OfType<Line>(), l => l.Linetype == "Continuous");
        }

        [Fact]
        public void SendImagesBack_MovesImagesToTheBottom()
        {
            Plugin.Start();
            StringWriter output = Messages();
            // On a drawing with no images, the job only writes its message.
            MyCommands.AppFunctions.SendImagesBack();
            Assert.Contains("nėra paveikslėlių", output.ToString());

            string line = Plugin.Add(new Line(new Point3d(0, 0, 0), new Point3d(10, 10, 0)));
            // The image is added after the line, so before the job it lies above it in the draw
            // order.
            string image = Plugin.Add(new RasterImage { Orientation = new CoordinateSystem3d(Point3d.Origin, new Vector3d(10, 0, 0), new Vector3d(0, 10, 0)) });
            MyCommands.AppFunctions.SendImagesBack();

            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(Plugin.Db.CurrentSpaceId, OpenMode.ForRead);
                var order = (DrawOrderTable)tr.GetObject(ms.DrawOrderTableId, OpenMode.ForRead);
                // GetFullDrawOrder(0) lists every entity from the bottom up, so the image must
                // come first.
                Assert.Equal(new[] { image, line }, order.GetFullDrawOrder(0).Cast<ObjectId>().Select(id => id.Handle.ToString()));
            }
        }

        [Fact]
        public void Xdata_MText_LabelsObjectsWithTheirXData()
        {
            Plugin.Start();
            var pl = new Polyline();
            pl.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            pl.AddVertexAt(1, new Point2d(20, 0), 0, 0, 0);
            string p = Plugin.Add(pl);
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                var e = (Entity)tr.GetObject(pl.ObjectId, OpenMode.ForWrite);
                // Two XData values that the label later shows with the SKAITOP2_ prefix before
                // their names.
                e.AttachXDataGKTR2020(tr, new System.Collections.Generic.Dictionary<string, string> { ["Medziaga"] = "pl", ["Kiekis"] = "2" });
                tr.Commit();
            }
            // A point without XData gets no label.
            string point = Plugin.Add(new DBPoint(new Point3d(50, 50, 0)));
            // Both handles go in one answer, separated by a space, and the empty answer then ends
            // the input.
            ScriptInput.Enqueue(p + " " + point, "");
            MyCommands.AppFunctions.Xdata_MText();

            MText label = Plugin.ModelSpace().OfType<MText>().Single();
            // The label joins the name=value pairs with the MText paragraph break \P, in the order
            // they were attached.
            Assert.Equal("SKAITOP2_Medziaga=pl\\PSKAITOP2_Kiekis=2", label.Contents);
            // The label sits at 10,0, the middle of the 20-long polyline.
            Assert.Equal(new Point3d(10, 0, 0), label.Location);
        }

        [Fact]
        public void CreateText_ElektroninioDokumentoNuorasas_PlacesTheText()
        {
            Plugin.Start("*Cancel*");
            MyCommands.AppFunctions.CreateText_ElektroninioDokumentoNuorasas();
            Assert.Empty(Plugin.ModelSpace());

            // The point answer becomes the text's insertion point.
            Plugin.Start("3,4");
            MyCommands.AppFunctions.CreateText_ElektroninioDokumentoNuorasas();

            DBText text = Plugin.ModelSpace().OfType<DBText>().Single();
            Assert.Equal("Elektroninio dokumento nuorašas", text.TextString);
            Assert.Equal(new Point3d(3, 4, 0), text.Position);
            Assert.Equal(3, text.Height);
            Assert.Equal("0", text.Layer);
        }

        [Fact]
        public void LayoutFromTemplate_QueuesLayoutFromTemplate()
        {
            // The job queues the layout command with the t option on the document instead of
            // running it, and the test reads that from PendingCommands.
            var doc = Plugin.Start();
            MyCommands.AppFunctions.LayoutFromTemplate();
            Assert.Equal(new[] { "_.layout", "t" }, doc.PendingCommands);
        }

        [Fact]
        public void MeasurePointDateTimeReport_ReportsFirstAndLastTimeOfEachDay()
        {
            Plugin.Start();
            StringWriter output = Messages();
            // DATA holds the date and LAIKAS the time; the bad block has text that is not a date
            // and an empty time.
            string bad = Block("Kitas", new Point3d(0, 10, 0), "0", "DATA", "bloga", "LAIKAS", "");
            string first = Block("Matavimas", new Point3d(0, 0, 0), "0", "DATA", "2020-01-02", "LAIKAS", "09:30");
            Block("Matavimas", new Point3d(5, 0, 0), "0", "DATA", "2020-01-02", "LAIKAS", "08:15");
            Block("Matavimas", new Point3d(10, 0, 0), "0", "DATA", "2020-01-03", "LAIKAS", "10:00");
            // A block without a readable date gives no report.
            ScriptInput.Enqueue(bad, "ALL");
            MyCommands.AppFunctions.MeasurePointDateTimeReport();
            Assert.Contains("Ataskaita nesukurta", output.ToString());

            // Only blocks of the picked block's name are taken, whatever the selection holds.
            ScriptInput.Enqueue(first, "ALL");
            MyCommands.AppFunctions.MeasurePointDateTimeReport();

            // Each day reports its earliest and latest time: 08:15 comes first although its block
            // was added later, and a day with one block gives 10:00–10:00.
            const string report = "2020-01-02, 08:15–09:30; 2020-01-03, 10:00–10:00";
            Assert.Contains(report, output.ToString());
            // The same report text is also put on the clipboard.
            Assert.Equal(report, System.Windows.Forms.Clipboard.GetText());
        }
    }
}
