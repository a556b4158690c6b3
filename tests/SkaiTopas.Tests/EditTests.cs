/*
 * Tests for the editing commands. Before each call the test queues prompt answers on ScriptInput,
 * which the command takes in order: a handle string picks that object, handles joined by spaces
 * form a selection, "" ends a repeating prompt, and "*Cancel*" acts as Esc. Several tests run a
 * command twice: first with a refused pick or Esc, to show nothing changed, then with valid
 * answers. The helpers build square hatches, insert template blocks with filled attributes, and
 * reopen objects by handle, including erased ones, so the results can be checked. The settings
 * test puts the persisted setting and the static flag back in finally.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace SkaiTopas.Tests
{
    // Editing jobs behind the licence check, called as their commands call them.
    public class EditTests
    {
        /// <summary>
        /// The hatch is a closed square loop: five points, the first repeated at the end, with five
        /// zero bulges. A size of 10 gives an area of 100.
        /// </summary>
        static Hatch Square(double x, double y, double size, string pattern)
        {
            var hatch = new Hatch();
            // Only SOLID is a predefined pattern; any other name, such as the coded 2424, is set
            // as a custom pattern.
            hatch.SetHatchPattern(pattern == "SOLID" ? HatchPatternType.PreDefined : HatchPatternType.CustomDefined, pattern);
            hatch.AppendLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline,
                new Point2dCollection { new Point2d(x, y), new Point2d(x + size, y), new Point2d(x + size, y + size), new Point2d(x, y + size), new Point2d(x, y) },
                new DoubleCollection { 0, 0, 0, 0, 0 });
            return hatch;
        }

        // A block of the template (by code) at the point, its attributes filled as given.
        static BlockReference Insert(string name, Point3d at, Dictionary<string, string> values = null)
        {
            Database db = Plugin.Db;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                // The definition is copied from the template only when the drawing lacks it, so
                // later inserts of the same name reuse it.
                if (!bt.Has(name)) db.CopyReplaceBlockFromTemplateDatabase(tr, name);
                var br = new BlockReference(at, bt[name]);
                var ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                ms.AppendEntity(br);
                tr.AddNewlyCreatedDBObject(br, true);
                // Attribute references are made from the definition after the reference is
                // appended and registered with the transaction.
                br.NewBlockRefAppendAttribFromBlockDef(tr, (BlockTableRecord)tr.GetObject(bt[name], OpenMode.ForRead));
                // Values are filled only when a dictionary is given; otherwise the attributes keep
                // their defaults.
                if (values != null) br.FillAttribRefValues2020(tr, values);
                tr.Commit();
                // Callers use the returned reference only for its handle, or in a new transaction
                // to read attributes.
                return br;
            }
        }

        static T Read<T>(string handle) where T : DBObject
        {
            // Handle strings are hexadecimal, so for example "2A" is parsed with base 16 to 42.
            Plugin.Db.TryGetObjectId(new Handle(System.Convert.ToInt64(handle, 16)), out ObjectId id);
            // The third argument (openErased true) lets a test open an erased object and read
            // IsErased.
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
                return (T)tr.GetObject(id, OpenMode.ForRead, true);
        }

        static AttributeReference Attribute(BlockReference br, string tag)
        {
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
                return br.GetAttributeReference(tr, tag, OpenMode.ForRead);
        }

        [Fact]
        public void JoinHatch_JoinsTouchingHatchesOnly()
        {
            Plugin.Start();
            // Square a covers x 0–10 and b covers x 10–20, so they share the edge at x = 10.
            // Square far starts at x = 50 and touches neither.
            string a = Plugin.Add(Square(0, 0, 10, "SOLID"));
            string b = Plugin.Add(Square(10, 0, 10, "SOLID"));
            string far = Plugin.Add(Square(50, 0, 10, "SOLID"));
            // A hatch that does not touch is refused and nothing changes; then the touching one is joined.
            ScriptInput.Enqueue(a, far, "");
            // First run: target a, then far as the selection, which is refused, then "" to finish.
            MyCommands.AppFunctions.JoinHatch();
            // Second run: target a with a selection of a and b; the selection includes the target
            // itself.
            ScriptInput.Enqueue(a, a + " " + b, "");
            MyCommands.AppFunctions.JoinHatch();

            // The joined hatch covers both 10×10 squares, so its area is 200. b is erased, while
            // far stays at 100.
            Assert.Equal(200, Read<Hatch>(a).Area, 3);
            Assert.True(Read<Hatch>(b).IsErased);
            Assert.False(Read<Hatch>(far).IsErased);
            Assert.Equal(100, Read<Hatch>(far).Area, 3);
        }

        [Fact]
        public void CopyBlockAttributes_CopiesValueHeightAndVisibilityByTag()
        {
            Plugin.Start();
            BlockReference source = Insert("3321", new Point3d(0, 0, 0), new Dictionary<string, string> { ["Altitude"] = "12.50" });
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                // Height 1.5 and invisibility are set on the source so the check can show that
                // they were copied as well as the value.
                AttributeReference att = source.GetAttributeReference(tr, "Altitude", OpenMode.ForWrite);
                att.Height = 1.5;
                att.Invisible = true;
                tr.Commit();
            }
            // The target also has Imones_nr = 7, and the check expects that value to stay.
            BlockReference target = Insert("3355", new Point3d(10, 0, 0), new Dictionary<string, string> { ["Altitude"] = "1", ["Imones_nr"] = "7" });
            string line = Plugin.Add(new Line(new Point3d(0, 5, 0), new Point3d(5, 5, 0)));
            // A line is not a block: the pick is refused and asked again.
            ScriptInput.Enqueue(line, source.Handle.ToString(), target.Handle.ToString(), "");
            // Answers in order: the line (refused, so the pick is asked again), the source, the
            // target, then "" to stop.
            MyCommands.AppFunctions.CopyBlockAttributes();

            AttributeReference copied = Attribute(target, "Altitude");
            Assert.Equal("12.50", copied.TextString);
            Assert.Equal(1.5, copied.Height, 6);
            Assert.True(copied.Invisible);
            Assert.Equal("7", Attribute(target, "Imones_nr").TextString);
        }

        [Fact]
        public void CopyProperties_CopiesCommonPropertiesToSelectedObjects()
        {
            Plugin.Start();
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                // Layer 3301 is created in its own transaction so the polyline can be put on it.
                Plugin.Db.SetLayer(tr, "3301", 3, "Continuous", 25, "", false);
                tr.Commit();
            }
            var source = new Polyline();
            source.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            source.AddVertexAt(1, new Point2d(10, 0), 0, 0, 0);
            source.Layer = "3301";
            source.ColorIndex = 5;
            source.LineWeight = LineWeight.LineWeight050;
            source.Elevation = 4;
            string s = Plugin.Add(source);
            var target = new Polyline();
            target.AddVertexAt(0, new Point2d(0, 5), 0, 0, 0);
            target.AddVertexAt(1, new Point2d(10, 5), 0, 0, 0);
            string t = Plugin.Add(target);
            string circle = Plugin.Add(new Circle(new Point3d(20, 0, 0), Vector3d.ZAxis, 2));
            // Esc at the selection changes nothing.
            ScriptInput.Enqueue(s, "*Cancel*");
            // The source is picked, then Esc at the selection.
            MyCommands.AppFunctions.CopyProperties();
            // The target is still on layer "0", where a new entity is placed by default.
            Assert.Equal("0", Read<Polyline>(t).Layer);

            // The selection includes the source itself and a circle, so properties go to objects
            // of another type too.
            ScriptInput.Enqueue(s, s + " " + t + " " + circle, "");
            MyCommands.AppFunctions.CopyProperties();

            var pl = Read<Polyline>(t);
            Assert.Equal("3301", pl.Layer);
            Assert.Equal(5, pl.ColorIndex);
            Assert.Equal(LineWeight.LineWeight050, pl.LineWeight);
            Assert.Equal(4, pl.Elevation, 6);
            // The circle takes the layer but keeps its centre: the copy changes properties, not
            // position.
            Assert.Equal("3301", Read<Circle>(circle).Layer);
            Assert.Equal(new Point3d(20, 0, 0), Read<Circle>(circle).Center);
        }

        [Fact]
        public void SetDrawingScale_RescalesCodedObjectsOnly()
        {
            Plugin.Start();
            // LTSCALE starts at 1.0 so the change to 0.5 shows.
            Plugin.Db.Ltscale = 1.0;
            BlockReference coded = Insert("3321", new Point3d(10, 10, 0));
            // The hatch has the coded custom pattern 2424, so it is expected to be rescaled.
            string hatch = Plugin.Add(Square(0, 0, 10, "2424"));
            BlockReference plain;
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                // Kitas has no code, and its reference must keep scale 1.
                var btr = new BlockTableRecord { Name = "Kitas" };
                var bt = (BlockTable)tr.GetObject(Plugin.Db.BlockTableId, OpenMode.ForWrite);
                plain = new BlockReference(new Point3d(30, 0, 0), bt.Add(btr));
                tr.AddNewlyCreatedDBObject(btr, true);
                tr.Commit();
            }
            // plain was made in the transaction above but not appended there; Plugin.Add puts it
            // in model space.
            Plugin.Add(plain);
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                // Layer 2801 is created first so the text below can be placed on it.
                Plugin.Db.SetLayer(tr, "2801", 7, "Continuous", -3, "", false);
                tr.Commit();
            }
            string text = Plugin.Add(new DBText { TextString = "Tekstas", Height = 2, Layer = "2801" });
            // A scale not in the list leaves LTSCALE and the objects as they are.
            ScriptInput.Enqueue("300");
            // 300 is not an accepted scale, so LTSCALE stays 1.0.
            MyCommands.AppFunctions.SetDrawingScale();
            Assert.Equal(1.0, Plugin.Db.Ltscale);

            // With scale 500 and Taip, LTSCALE becomes 0.5. The coded block's X scale and the
            // hatch pattern scale also become 0.5, and the text height goes from 2 to 1.
            ScriptInput.Enqueue("500", "Taip");
            MyCommands.AppFunctions.SetDrawingScale();

            Assert.Equal(0.5, Plugin.Db.Ltscale);
            BlockReference scaled = Read<BlockReference>(coded.Handle.ToString());
            Assert.Equal(0.5, scaled.ScaleFactors.X, 6);
            // The block scales about its insertion point, so its position stays (10,10,0).
            Assert.Equal(new Point3d(10, 10, 0), scaled.Position);
            Assert.Equal(0.5, Read<Hatch>(hatch).PatternScale, 6);
            Assert.Equal(1.0, Read<DBText>(text).Height, 6);
            Assert.Equal(1.0, Read<BlockReference>(plain.Handle.ToString()).ScaleFactors.X, 6);
        }

        [Fact]
        public void RenewDrawing_FixesOldBlocksAndErasesOrphanIdPoints()
        {
            Plugin.Start();
            ObjectId oldArrow;
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(Plugin.Db.BlockTableId, OpenMode.ForWrite);
                // 0001_10 is an empty block definition under an old name. It is referenced below
                // with an explicit Continuous line type so that the change to ByLayer shows.
                var arrow = new BlockTableRecord { Name = "0001_10" };
                oldArrow = bt.Add(arrow);
                tr.AddNewlyCreatedDBObject(arrow, true);
                var voltage = new BlockTableRecord { Name = "3101" };
                bt.Add(voltage);
                tr.AddNewlyCreatedDBObject(voltage, true);
                // The 3101 definition holds a single text "V", which the renew run changes to
                // "kV".
                var v = new DBText { TextString = "V", Height = 1 };
                voltage.AppendEntity(v);
                tr.AddNewlyCreatedDBObject(v, true);
                tr.Commit();
            }
            var arrowRef = new BlockReference(new Point3d(0, 0, 0), oldArrow) { Layer = "0", Linetype = "Continuous" };
            Plugin.Add(arrowRef);
            // An ID point of a line object whose line is gone.
            BlockReference orphan = Insert("3301", new Point3d(5, 5, 0));
            // Esc at the question keeps the ID points.
            ScriptInput.Enqueue("*Cancel*");
            // The first run gets Esc, so the orphan ID point stays.
            MyCommands.AppFunctions.RenewDrawing();
            Assert.False(Read<BlockReference>(orphan.Handle.ToString()).IsErased);

            ScriptInput.Enqueue("Taip");
            // The Taip run erases the orphan, points the arrow reference at Siaures_rodykle with
            // line type ByLayer, changes the text in 3101 and adds an ESRI_PRJ entry to the named
            // objects dictionary.
            MyCommands.AppFunctions.RenewDrawing();

            Assert.True(Read<BlockReference>(orphan.Handle.ToString()).IsErased);
            Assert.Equal("Siaures_rodykle", Read<BlockReference>(arrowRef.Handle.ToString()).Name);
            Assert.Equal("ByLayer", Read<BlockReference>(arrowRef.Handle.ToString()).Linetype);
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(Plugin.Db.BlockTableId, OpenMode.ForRead);
                var voltage = (BlockTableRecord)tr.GetObject(bt["3101"], OpenMode.ForRead);
                // Single also checks that the 3101 definition still holds exactly one entity.
                Assert.Equal("kV", voltage.Cast<ObjectId>().Select(id => (DBText)tr.GetObject(id, OpenMode.ForRead)).Single().TextString);
                var nod = (DBDictionary)tr.GetObject(Plugin.Db.NamedObjectsDictionaryId, OpenMode.ForRead);
                Assert.True(nod.Contains("ESRI_PRJ"));
            }
        }

        [Fact]
        public void SetNetworksLineWeight_SavesTheAnswer()
        {
            // This is a persisted user setting, so its value is saved first and written back in
            // finally.
            bool saved = Properties.Settings.Default.NetworksLineWeightBold;
            try
            {
                // Each Plugin.Start gets the answer for one run: *Cancel* leaves the flag false.
                Plugin.Start("*Cancel*");
                MyCommands.NetworksLineWeightBold = false;
                MyCommands.AppFunctions.SetNetworksLineWeight();
                Assert.False(MyCommands.NetworksLineWeightBold);

                Plugin.Start("Taip");
                // The Taip answer sets both the static flag and the saved setting to true.
                MyCommands.AppFunctions.SetNetworksLineWeight();
                Assert.True(MyCommands.NetworksLineWeightBold);
                Assert.True(Properties.Settings.Default.NetworksLineWeightBold);
            }
            finally
            {
                Properties.Settings.Default.NetworksLineWeightBold = saved;
                Properties.Settings.Default.Save();
                // The static flag is restored as well, because it outlives this test.
                MyCommands.NetworksLineWeightBold = saved;
            }
        }
    }
}
