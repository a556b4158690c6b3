/*
 * Each test starts a fresh drawing through Plugin.Start. It then does one of two things: it calls
 * the LISP-facing STLF3_* methods on a new MyCommands with a ResultBuffer argument, or it runs an
 * AppFunctions command after setting the static HatchCode that the command reads. Messages are
 * captured by pointing ScriptInput.Output at a StringWriter, and typed answers come from the
 * strings given to Plugin.Start.
 */
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace SkaiTopas.Tests
{
    // The STLF3_* LISP functions and the two commands built on them that Draw_TIO_entity queues
    // (STK3_HATCH for area codes, STK3_DTEXT for text codes).
    public class LispTests
    {
        /// <summary>
        /// Builds a two-vertex horizontal polyline from (0,y) to (10,y); the visible flag lets a
        /// test place a candidate that the selection must skip.
        /// </summary>
        static Polyline Line(string layer, double y, bool visible = true)
        {
            var pl = new Polyline { Layer = layer, Visible = visible };
            pl.AddVertexAt(0, new Point2d(0, y), 0, 0, 0);
            pl.AddVertexAt(1, new Point2d(10, y), 0, 0, 0);
            return pl;
        }

        /// <summary>
        /// Wraps the code as the single text argument that a LISP call passes, using type code
        /// 5005.
        /// </summary>
        static ResultBuffer Code(string code) => new ResultBuffer(new TypedValue(5005, code));

        [Fact]
        public void GetHatchBoundarySelectionSet_GivesTheVisiblePolylinesOnTheCodesBoundaryLayers()
        {
            Plugin.Start();
            string boundary = Plugin.Add(Line("2431", 0));
            Plugin.Add(Line("2431", 5, visible: false));
            Plugin.Add(Line("3301", 10));
            Plugin.Add(new Circle(new Point3d(5, 5, 0), Vector3d.ZAxis, 1) { Layer = "2431" });
            var commands = new MyCommands();

            SelectionSet set = commands.STLF3_GetHatchBoundarySelectionSet(Code("2424"));

            // Only the visible polyline on layer 2431 is expected for code 2424; the hidden one
            // and the circle on that layer stay out, and so does the line on 3301.
            Assert.Equal(new[] { boundary }, set.GetObjectIds().Select(id => id.Handle.ToString()));
            // An unknown code gives null, and so does 3301, even though a polyline lies on its own
            // layer.
            Assert.Null(commands.STLF3_GetHatchBoundarySelectionSet(Code("9999")));
            Assert.Null(commands.STLF3_GetHatchBoundarySelectionSet(Code("3301")));
        }

        [Fact]
        public void HatchCodeTextStyleAndHeight_AnswerForTheQueuedCommands()
        {
            Plugin.Start();
            Plugin.Db.Ltscale = 500;
            MyCommands.AppFunctions.HatchCode = "2424";
            var commands = new MyCommands();

            Assert.Equal("2424", commands.STLF3_GetHatchCode(null));
            Assert.Equal("Times New Roman", commands.STLF3_TextStyleName(null));
            // The expected height, 1000, is twice the Ltscale of 500 set above.
            Assert.Equal(1000.0, commands.STLF3_TextHeight(null));
        }

        // STK3_HATCH: its fill (XHatchCommands.XHatch) can't run on Mono; the code's own refusal can.
        [Fact]
        public void HatchByCode_CodeWithoutBoundaryLines_IsRefusedAndDrawsNothing()
        {
            Plugin.Start();
            var output = new StringWriter();
            ScriptInput.Output = output;
            MyCommands.AppFunctions.HatchCode = "3301";

            // HatchCode 3301 has no boundary layers, as the selection test shows, so the command
            // stops with its message before any fill.
            MyCommands.AppFunctions.HatchByCode();

            Assert.Contains("nenurodytos jį ribojančios linijos", output.ToString());
            Assert.Empty(Plugin.ModelSpace());
        }

        // STK3_DTEXT after Draw_TIO_entity("2801"): its SetEnvironment has made the text style and
        // the code's layer current.
        [Fact]
        public void TextByCode_PlacesTheTypedTextInTheStyleAndHeightTheLispFunctionsGive()
        {
            // The second call below pairs the point 30,40 with an empty text, and the
            // single-entity check expects that call to add nothing.
            Plugin.Start("10,20", "Šulinys Nr. 1", "30,40", "");
            Database db = Plugin.Db;
            db.Ltscale = 500;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                db.CreateTextStyle_TimesNewRoman(tr);
                db.SetLayer(tr, "2801", 7, "Continuous", -3, "Tekstas", true);
                tr.Commit();
            }
            var commands = new MyCommands();

            MyCommands.AppFunctions.TextByCode(commands.STLF3_TextStyleName(null), commands.STLF3_TextHeight(null));
            MyCommands.AppFunctions.TextByCode(commands.STLF3_TextStyleName(null), commands.STLF3_TextHeight(null));

            DBText text = Assert.IsType<DBText>(Assert.Single(Plugin.ModelSpace()));
            Assert.Equal("Šulinys Nr. 1", text.TextString);
            Assert.Equal(new Point3d(10, 20, 0), text.Position);
            Assert.Equal(1000.0, text.Height);
            Assert.Equal("Times New Roman", text.TextStyleName);
            Assert.Equal("2801", text.Layer);
        }
    }
}
