/*
 * Tests for the drawing commands of MyCommands.AppFunctions, each run against a fresh drawing from
 * Plugin.Start and checked through layer names, line types, ACI colours and the implied selection.
 * The helpers build a 10-unit polyline, add or look up a layer record in its own transaction, and
 * find a model-space entity by the handle string Plugin.Add returns. Plugin.Start is given the
 * prompt answers a test needs, in the order the command asks for them. DrawingMode is static state
 * shared by all tests, so the test that switches it sets it back to true in finally.
 */
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace SkaiTopas.Tests
{
    // Drawing by code (Draw_TIO_entity) and the commands around it: drawing modes, boundary
    // selection, layers by code and by group.
    public class DrawTests
    {
        /// <summary>
        /// The polyline runs from (0,0) to (10,0) with zero bulge and width; its line type defaults
        /// to Continuous, so a call without a line type gives an object with no code.
        /// </summary>
        static Polyline Line(string layer, string linetype = "Continuous")
        {
            var pl = new Polyline { Layer = layer, Linetype = linetype };
            pl.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            pl.AddVertexAt(1, new Point2d(10, 0), 0, 0, 0);
            return pl;
        }

        static void AddLayer(string name, short color)
        {
            Database db = Plugin.Db;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The table is opened for write to add a record. The name must not already be in
                // it, so each test adds its layers right after Plugin.Start.
                var table = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
                // The colour is an ACI index; for example, 1 here is what the first check of the
                // 3301 layer in the Taip test reads back.
                var layer = new LayerTableRecord { Name = name, Color = Color.FromColorIndex(ColorMethod.ByAci, color) };
                table.Add(layer);
                tr.AddNewlyCreatedDBObject(layer, true);
                tr.Commit();
            }
        }

        static LayerTableRecord Layer(string name)
        {
            Database db = Plugin.Db;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var table = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                // Returns null when the name is absent, which is how the tests check that a layer
                // was removed. Nothing is written, so the transaction is not committed.
                return table.Has(name) ? (LayerTableRecord)tr.GetObject(table[name], OpenMode.ForRead) : null;
            }
        }

        // A polyline on layer "Senas" with line type 3301 (its code) and one with no code on "Kita".
        static (string coded, string plain) CodedAndPlainLines()
        {
            AddLayer("Senas", 1);
            AddLayer("Kita", 2);
            // The 3301 line type is loaded from skaitopas3.lin before the polyline that uses it is
            // added.
            Plugin.Db.LoadLineTypeFile("3301", "skaitopas3.lin");
            // Both handles are strings from Plugin.Add, later passed to Get.
            return (Plugin.Add(Line("Senas", "3301")), Plugin.Add(Line("Kita")));
        }

        /// <summary>
        /// Single throws unless exactly one entity has this handle.
        /// </summary>
        static Entity Get(string handle) => Plugin.ModelSpace().Single(e => e.Handle.ToString() == handle);

        // Every known code goes through SetEnvironment, which reads Constants (WPF brushes): only
        // the rejected code runs on Mono.
        [Fact]
        public void DrawTIOEntity_UnknownCode_DoesNothing()
        {
            Document doc = Plugin.Start();

            // An unknown code must draw nothing and queue no command.
            MyCommands.AppFunctions.Draw_TIO_entity("9999");

            Assert.Empty(Plugin.ModelSpace());
            Assert.Empty(doc.PendingCommands);
        }

        [Fact]
        public void DrawingModes_SwitchBetweenDrawingAndChanging()
        {
            Plugin.Start();
            try
            {
                // DrawingMode_Change turns the flag off and DrawingMode_Draw turns it back on; the
                // flag is checked after each call.
                MyCommands.AppFunctions.DrawingMode_Change();
                Assert.False(MyCommands.DrawingMode);
                MyCommands.AppFunctions.DrawingMode_Draw();
                Assert.True(MyCommands.DrawingMode);
            }
            finally { MyCommands.DrawingMode = true; }
        }

        [Fact]
        public void SelectBoundaryObjects_PicksEveryObjectOnTheBoundaryLayers()
        {
            Document doc = Plugin.Start();
            // A line on layer 3301 alone leaves the implied selection empty (status Error), so
            // 3301 does not count as a boundary layer.
            Plugin.Add(Line("3301"));

            MyCommands.AppFunctions.SelectBoundaryObjects();
            Assert.Equal(PromptStatus.Error, doc.Editor.SelectImplied().Status);

            string line = Plugin.Add(Line("2431"));
            string circle = Plugin.Add(new Circle(new Point3d(5, 5, 0), Vector3d.ZAxis, 1) { Layer = "2810" });
            MyCommands.AppFunctions.SelectBoundaryObjects();

            PromptSelectionResult picked = doc.Editor.SelectImplied();
            // Line is added before circle, so its handle sorts first and matches the order of the
            // expected array.
            Assert.Equal(new[] { line, circle }, picked.Value.GetObjectIds().Select(id => id.Handle.ToString()).OrderBy(h => h));
        }

        [Fact]
        public void AssignLayerAndLinetypeByCode_MovesCodedObjectsToTheCodeLayer_ResettingItOnlyOnTaip()
        {
            // The first run uses *Cancel* and the second uses Taip, so the layer colour is kept on
            // the first run and reset on the second.
            Plugin.Start("*Cancel*", "Taip");
            // A 3301 layer already exists with colour 1, so the test can see whether the command
            // resets it.
            AddLayer("3301", 1);
            var (coded, plain) = CodedAndPlainLines();

            MyCommands.AppFunctions.AssignLayerAndLinetypeByCode();

            Assert.Equal("3301", Get(coded).Layer);
            Assert.Equal("3301", Get(coded).Linetype);
            Assert.Equal("Kita", Get(plain).Layer);
            // After its only object moves away, layer Senas is gone.
            Assert.Null(Layer("Senas"));
            Assert.Equal(1, Layer("3301").Color.ColorIndex);

            MyCommands.AppFunctions.AssignLayerAndLinetypeByCode();

            // The second run, answered Taip, sets the 3301 layer to colour 3.
            Assert.Equal(3, Layer("3301").Color.ColorIndex);
        }

        [Fact]
        public void AssignLayerByGroupAndLinetypeByCode_MovesCodedObjectsToTheGroupLayer()
        {
            Plugin.Start();
            var (coded, plain) = CodedAndPlainLines();

            MyCommands.AppFunctions.AssignLayerByGroupAndLinetypeByCode();

            // The coded object moves to its group's layer but keeps the 3301 line type; the plain
            // object stays on Kita.
            Assert.Equal("Inžineriniai tinklai", Get(coded).Layer);
            Assert.Equal("3301", Get(coded).Linetype);
            Assert.Equal(3, Layer("Inžineriniai tinklai").Color.ColorIndex);
            Assert.Equal("Kita", Get(plain).Layer);
            Assert.Null(Layer("Senas"));
        }
    }
}
