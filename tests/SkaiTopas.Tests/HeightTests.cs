/*
 * The tests check the blocks, texts and points that height commands leave. The Block helper
 * inserts a height point: from the template when it has the name, or from a new definition built
 * from the given tags. The Value helper reads an attribute back by handle. The other helpers come
 * from PolylineTests through the using static directive. Interpolation labels are checked by their
 * text and by a position whose Z equals the height they show.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using static SkaiTopas.Tests.PolylineTests;

namespace SkaiTopas.Tests
{
    // Height point and annotation jobs: each test calls the MyDwgSubroutines method its command calls, with the
    // prompts answered through the script input, and checks the blocks, texts and points it leaves.
    public class HeightTests
    {
        // A block reference with attribute values. The definition comes from the template as the plug-in copies it,
        // or, for a name the template lacks, is made with the given attribute tags.
        internal static string Block(string name, Point3d at, params (string tag, string value)[] attributes)
        {
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(Plugin.Db.BlockTableId, OpenMode.ForRead);
                // The template is tried first. A new definition is built only if the block is
                // still missing.
                if (!bt.Has(name)) Plugin.Db.CopyReplaceBlockFromTemplateDatabase(tr, name);
                if (!bt.Has(name))
                {
                    var def = new BlockTableRecord { Name = name };
                    // The table was opened for read; it is upgraded only on the path that adds a
                    // definition.
                    bt.UpgradeOpen();
                    bt.Add(def);
                    tr.AddNewlyCreatedDBObject(def, true);
                    foreach (var (tag, _) in attributes)
                    {
                        // Each tag gets a definition at the origin with height 1 in the current
                        // text style, in the order given.
                        var ad = new AttributeDefinition(Point3d.Origin, "", tag, tag, Plugin.Db.Textstyle) { Height = 1 };
                        def.AppendEntity(ad);
                        tr.AddNewlyCreatedDBObject(ad, true);
                    }
                }
                var ms = (BlockTableRecord)tr.GetObject(Plugin.Db.CurrentSpaceId, OpenMode.ForWrite);
                var br = new BlockReference(at, bt[name]);
                ms.AppendEntity(br);
                tr.AddNewlyCreatedDBObject(br, true);
                br.NewBlockRefAppendAttribFromBlockDef(tr, (BlockTableRecord)tr.GetObject(bt[name], OpenMode.ForRead));
                // Values are written after the references are created, so every tag given must
                // exist in the definition.
                foreach (var (tag, value) in attributes) br.GetAttributeReference(tr, tag, OpenMode.ForWrite).TextString = value;
                tr.Commit();
                // The handle is returned as a hex string, the form the Answer helper takes as a
                // pick.
                return br.Handle.ToString();
            }
        }

        static AttributeReference Attribute(BlockReference br, string tag)
        {
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
                return br.GetAttributeReference(tr, tag, OpenMode.ForRead);
        }

        static string Value(string handle, string tag) => Attribute(Get<BlockReference>(handle), tag).TextString;

        [Fact]
        public void Z_Altitude_FillsOnlyEmptyAltitudesFromTheInsertionHeight()
        {
            Plugin.Start();
            // The insertion Z of 12.346 is expected back as "12.35", rounded to two decimals.
            string empty = Block("2131", new Point3d(0, 0, 12.346), ("Altitude", ""));
            string filled = Block("2131", new Point3d(5, 0, 3), ("Altitude", "7.00"));
            string other = Block("TASKAS", new Point3d(9, 0, 4), ("NR", "1"));
            StringWriter messages = Messages();
            // The first run is cancelled and must leave the empty Altitude empty. The second run
            // selects all three blocks.
            Answer("*Cancel*", empty + " " + filled + " " + other);
            MyCommands.AppFunctions.Z_Altitude();
            Assert.Contains("Nieko neparinkta!", messages.ToString());
            Assert.Equal("", Value(empty, "Altitude"));

            MyCommands.AppFunctions.Z_Altitude();

            Assert.Equal("12.35", Value(empty, "Altitude"));
            Assert.Equal("7.00", Value(filled, "Altitude"));
            // Of the three blocks selected, only the empty one gets filled; the filled one keeps
            // 7.00 and the TASKAS block is left as it is.
            Assert.Contains("Parinkta blokų – 3 vnt. , iš kurių 1 vnt. užpildyta", messages.ToString());
        }

        static void AssertLabels(params (string text, double x, double y)[] expected)
        {
            DBText[] labels = Of<DBText>("_interpoliacija");
            Assert.Equal(expected.Length, labels.Length);
            foreach (var (text, x, y) in expected)
                Assert.Contains(labels, t => t.TextString == text
                    && t.Position.IsEqualTo(new Point3d(x, y, double.Parse(text, CultureInfo.InvariantCulture))));
        }

        [Fact]
        public void Interpolate05_LabelsEveryHalfMetreFromTheLowerPointUp()
        {
            Plugin.Start();
            string line = Plugin.Add(new Line(Point3d.Origin, new Point3d(1, 1, 0)));
            string b = Block("2131", new Point3d(0, 0, 0), ("Altitude", "10.20"));
            string up = Block("2131", new Point3d(11, 0, 0), ("Altitude", "11.30"));
            string down = Block("2131", new Point3d(0, -12, 0), ("Altitude", "9.00"));
            // b is the base point; the line in the selection gets no labels.
            Answer(b, up + " " + down + " " + line);

            MyCommands.AppFunctions.Interpolate05();

            // Worked example: from 10.20 at (0,0) to 11.30 at (11,0) the height rises 0.1 per
            // unit, so 10.50 is at x = 3 and 11.00 at x = 8. Toward 9.00 at (0,−12), 10.00 falls
            // at y = −2 and 9.50 at y = −7.
            AssertLabels(("10.50", 3, 0), ("11.00", 8, 0), ("9.50", 0, -7), ("10.00", 0, -2));
            // The label height is LTSCALE × 0.5.
            Assert.All(Of<DBText>(), t => Assert.Equal(Plugin.Db.Ltscale * 0.5, t.Height));
        }

        [Fact]
        public void Interpolate025_SkipsTheLevelBelowTheStartHeight()
        {
            Plugin.Start();
            string b = Block("2131", new Point3d(0, 0, 0), ("Altitude", "10.30"));
            string p = Block("2131", new Point3d(10, 0, 0), ("Altitude", "11.30"));
            // The first run is cancelled and draws nothing. The second run takes b and p.
            Answer("*Cancel*", b, p);
            MyCommands.AppFunctions.Interpolate025();
            Assert.Empty(Of<DBText>());

            MyCommands.AppFunctions.Interpolate025();

            // From 10.30 to 11.30 over 10 units (0.1 per unit), the quarter levels are 10.50 at x
            // = 2, 10.75 at 4.5, 11.00 at 7 and 11.25 at 9.5. The level 10.25 lies below the start
            // height and is skipped.
            AssertLabels(("10.50", 2, 0), ("10.75", 4.5, 0), ("11.00", 7, 0), ("11.25", 9.5, 0));
        }

        [Fact]
        public void CreatePoints3d_PutsAPointAtEachHeightPointWithANumericAltitude()
        {
            Plugin.Start();
            string a = Block("2131", new Point3d(1, 2, 0), ("Altitude", "12.50"));
            // An empty Altitude is not numeric, so this block gets no point.
            string b = Block("2131", new Point3d(3, 4, 0), ("Altitude", ""));
            StringWriter messages = Messages();
            Answer(a + " " + b);

            MyCommands.AppFunctions.CreatePoints3d();

            Assert.Equal(new Point3d(1, 2, 12.5), Of<DBPoint>("_ST_Poli3D").Single().Position);
            Assert.Contains("Sukurta 3D taškų: 1.", messages.ToString());
        }

        [Fact]
        public void InterpolateByPath_PlacesHeightPointsInterpolatedAlongThePickedPath()
        {
            Plugin.Start();
            // The Atskaita values "vv" and "va" differ, so the pair is refused and no block is
            // added.
            string vv = Block("3355", new Point3d(0, 10, 0), ("Altitude", "5.00"), ("Atskaita", "vv"));
            string va = Block("3355", new Point3d(30, 10, 0), ("Altitude", "6.00"), ("Atskaita", "va"));
            string first = Block("2131", new Point3d(0, 0, 0), ("Altitude", "10.00"));
            string second = Block("2131", new Point3d(30, 0, 0), ("Altitude", "12.00"));
            StringWriter messages = Messages();
            Answer(vv, va);
            MyCommands.AppFunctions.InterpolateByPath();
            Assert.Contains("Nesutampa altitudės atskaitos!", messages.ToString());
            Assert.Equal(4, Of<BlockReference>().Length);

            // Height goes from 10.00 at x = 0 to 12.00 at x = 30, which is 2/30 per unit. So x =
            // 10 gives 10.667 and x = 20 gives 11.333, written with two decimals.
            Answer(first, second, "10,0", "20,0", "*Cancel*");
            MyCommands.AppFunctions.InterpolateByPath();

            // Skip(4) expects the new blocks to come after the four existing ones in model-space
            // order.
            BlockReference[] added = Of<BlockReference>().Skip(4).ToArray();
            Assert.Equal(new[] { "10.67", "11.33" }, added.Select(br => Attribute(br, "Altitude").TextString));
            Assert.Equal(new[] { 10.0, 20.0 }, added.Select(br => br.Position.X));
            // The Z coordinate keeps the unrounded height 11 + 1/3, not the rounded text.
            Assert.Equal(11 + 1 / 3.0, added[1].Position.Z, 9);
            Assert.All(added, br => Assert.Equal("2131", br.Name));

            // A point snapped onto an object with a height lies above the path.
            Answer(first, second, "15,0,4", "*Cancel*");
            // At x = 15 the path height is 10 + 15·2/30 = 11. The block is placed at Z 11, not at
            // the picked Z of 4.
            MyCommands.AppFunctions.InterpolateByPath();
            Assert.Equal(new Point3d(15, 0, 11), Of<BlockReference>().Last().Position);
        }

        [Fact]
        public void PiketaiAuksciuTaskai_AddsAHeightPointOfTheStakesCodeWithItsHeight()
        {
            Plugin.Start();
            // Each new block takes its name and layer from KODAS and its Altitude from AUKSTIS, at
            // the stake's position.
            string p1 = Block("PIKETAS", new Point3d(5, 5, 0), ("KODAS", "2131"), ("AUKSTIS", "12.34"));
            string p2 = Block("PIKETAS", new Point3d(9, 9, 0), ("KODAS", "2132"), ("AUKSTIS", "1.00"));
            StringWriter messages = Messages();
            Answer(p1 + " " + p2);

            MyCommands.AppFunctions.PiketaiAuksciuTaskai();

            BlockReference added = Of<BlockReference>().Single(br => br.Name == "2131");
            Assert.Equal(new Point3d(5, 5, 0), added.Position);
            Assert.Equal("2131", added.Layer);
            Assert.Equal("12.34", Attribute(added, "Altitude").TextString);
            BlockReference added2132 = Of<BlockReference>().Single(br => br.Name == "2132");
            Assert.Equal(("2132", "1.00"), (added2132.Layer, Attribute(added2132, "Altitude").TextString));
            Assert.Contains("Sukurta aukščio taškų: 2 vnt.", messages.ToString());
        }

        [Fact]
        public void Rotate180_TurnsPickedTextsAndAttributesUntilEnter()
        {
            Plugin.Start();
            string text = Plugin.Add(new DBText { TextString = "A", Rotation = 0.25 });
            string line = Plugin.Add(new Line(Point3d.Origin, new Point3d(1, 0, 0)));
            string block = Block("TASKAS", new Point3d(5, 5, 0), ("NR", "1"));
            string attribute = Attribute(Get<BlockReference>(block), "NR").Handle.ToString();
            StringWriter messages = Messages();
            // Picks in order: the text, the line (not turned and not counted), the attribute, then
            // "" to stop.
            Answer(text, line, attribute, "");

            MyCommands.AppFunctions.Rotate180();

            // A turn adds π to the existing rotation, here 0.25 + π.
            Assert.Equal(0.25 + Math.PI, Of<DBText>().Single().Rotation, 9);
            Assert.Equal(Math.PI, Attribute(Get<BlockReference>(block), "NR").Rotation, 9);
            Assert.Contains("Pasukta objektų: 2.", messages.ToString());
        }

        [Fact]
        public void AttribRefRotation0_SetsThePickedAttributeLevel()
        {
            Plugin.Start();
            string block = Block("TASKAS", new Point3d(5, 5, 0), ("NR", "1"));
            string attribute;
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                var br = (BlockReference)tr.GetObject(Id(block), OpenMode.ForWrite);
                // Rotating the block by 0.5 rad about its insertion point also turns the NR
                // attribute to 0.5.
                br.TransformBy(Matrix3d.Rotation(0.5, Vector3d.ZAxis, br.Position));
                attribute = br.GetAttributeReference(tr, "NR", OpenMode.ForRead).Handle.ToString();
                tr.Commit();
            }
            // Picking the block itself leaves the attribute at 0.5.
            Answer(block);
            MyCommands.AppFunctions.AttribRefRotation0();
            Assert.Equal(0.5, Attribute(Get<BlockReference>(block), "NR").Rotation, 9);

            // Picking the attribute sets its rotation to 0, while the block keeps 0.5.
            Answer(attribute);
            MyCommands.AppFunctions.AttribRefRotation0();

            Assert.Equal(0, Attribute(Get<BlockReference>(block), "NR").Rotation, 9);
            Assert.Equal(0.5, Get<BlockReference>(block).Rotation, 9);
        }
    }
}
