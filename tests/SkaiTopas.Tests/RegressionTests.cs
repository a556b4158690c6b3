/*
 * Each test drives one plug-in command as a user would. Plugin.Start comes first; entities then go
 * into model space through Plugin.Add, whose returned string is queued with ScriptInput.Enqueue as
 * the answer to a selection prompt. The command is called through MyCommands.AppFunctions, and the
 * result is read back from model space, mostly by the layer the command draws on. Queued answers
 * are used one per prompt, in order, so their order must match the prompts the command asks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using WinForms = System.Windows.Forms;

namespace SkaiTopas.Tests
{
    // Faults found in the jobs: each test failed before its fault was mended.
    public class RegressionTests
    {
        static Polyline Pline(params double[] xy)
        {
            var pl = new Polyline();
            // Values are read as x,y pairs with zero bulge and width, so every segment is
            // straight; an odd last value is dropped by the integer division.
            for (int i = 0; i < xy.Length / 2; i++) pl.AddVertexAt(i, new Point2d(xy[2 * i], xy[2 * i + 1]), 0, 0, 0);
            return pl;
        }

        static Hatch Square(double x, double y, double size)
        {
            var h = new Hatch();
            // One external loop of four straight edges: Square(0, 0, 10) covers 0..10 on both axes
            // and Square(5, 5, 10) covers 5..15, so the two overlap in 5..10.
            h.AppendLoop(HatchLoopTypes.External,
                new Point2dCollection { new Point2d(x, y), new Point2d(x + size, y), new Point2d(x + size, y + size), new Point2d(x, y + size) },
                new DoubleCollection { 0, 0, 0, 0 });
            return h;
        }

        // A reference to an empty block definition of the given name.
        static string AddBlockRef(string name, Point3d position)
        {
            ObjectId btrId;
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(Plugin.Db.BlockTableId, OpenMode.ForWrite);
                // A second call with the same name, as in the interpolation test, reuses the
                // definition instead of adding another record.
                if (bt.Has(name)) btrId = bt[name];
                else
                {
                    var btr = new BlockTableRecord { Name = name };
                    btrId = bt.Add(btr);
                    tr.AddNewlyCreatedDBObject(btr, true);
                }
                tr.Commit();
            }
            // The returned string is the reference's handle text, which the orphan test compares
            // with Handle.ToString().
            return Plugin.Add(new BlockReference(position, btrId));
        }

        /// <summary>
        /// Commands draw their results on their own layers, so filtering by type and layer isolates
        /// the output from the input entities.
        /// </summary>
        static T[] OfLayer<T>(string layer) where T : Entity =>
            Plugin.ModelSpace().OfType<T>().Where(e => e.Layer == layer).ToArray();

        static string TempFile(string name)
        {
            // Every call gets its own GUID-named folder, so tests never share a file.
            string dir = Path.Combine(Path.GetTempPath(), "RegressionTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        /// <summary>
        /// Walks the control tree depth-first, but does not look inside a ComboBox for nested
        /// controls.
        /// </summary>
        static IEnumerable<WinForms.ComboBox> ComboBoxes(WinForms.Control c) =>
            c.Controls.Cast<WinForms.Control>().SelectMany(k => k is WinForms.ComboBox box ? new[] { box } : ComboBoxes(k));

        [Fact]
        public void StraightenOut_PolylineRunningNorth_KeepsItsLength()
        {
            Plugin.Start();
            // The handle answers the command's prompt to select a polyline.
            ScriptInput.Enqueue(Plugin.Add(Pline(0, 0, 0, 10, 0, 20)));

            MyCommands.AppFunctions.PolylineStraightenOut();

            // Two collinear segments of 10 each, so the straightened line must be 20 long.
            Assert.Equal(20, OfLayer<Polyline>("_ST_IstiesintaLauzte").Single().Length, 6);

            // Its segments lie on both sides of north, where the values of DKXY wrap around.
            ScriptInput.Enqueue(Plugin.Add(Pline(0, 0, 1, 10, 0, 20)));
            MyCommands.AppFunctions.PolylineStraightenOut();
            // Assert.All also covers the polyline left on the layer by the first run.
            Assert.All(OfLayer<Polyline>("_ST_IstiesintaLauzte"), pl => Assert.Equal(20, pl.Length, 6));
        }

        [Fact]
        public void AreaIntersections_OverlapHatchAndItsAreaAtTheDrawingsScale()
        {
            Plugin.Start();
            string zone = Plugin.Add(Square(0, 0, 10));
            // ZONA is registered before the second hatch's XData names it.
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                var app = new RegAppTableRecord { Name = "ZONA" };
                ((RegAppTable)tr.GetObject(Plugin.Db.RegAppTableId, OpenMode.ForWrite)).Add(app);
                tr.AddNewlyCreatedDBObject(app, true);
                tr.Commit();
            }
            Hatch other = Square(5, 5, 10);
            other.Layer = "Zonos";
            // Code 1001 names the application and 1000 carries the zone value "A", which becomes
            // the CSV row's first column.
            other.XData = new ResultBuffer(new TypedValue(1001, "ZONA"), new TypedValue(1000, "A"));
            // First the zone hatch is selected, then the hatch on layer Zonos.
            ScriptInput.Enqueue(zone, Plugin.Add(other));
            string csv = TempFile("sankirtos.csv");
            // Saves the CSV under csv in the file dialog the command opens.
            void SaveAs(object sender, EventArgs e)
            {
                // The file dialog is taken to be the open form with an AcceptButton; until one
                // exists, the handler returns and runs again on the next Idle.
                WinForms.Form dialog = WinForms.Application.OpenForms.Cast<WinForms.Form>().FirstOrDefault(f => f.AcceptButton != null);
                if (dialog == null) return;
                // Unsubscribed before the click, so the same dialog is not handled a second time.
                WinForms.Application.Idle -= SaveAs;
                // The box already holding the default name starting
                // "Teritoriju_sankirtos_duomenys_" is the file name box.
                ComboBoxes(dialog).First(c => c.Text.StartsWith("Teritoriju_sankirtos_duomenys_")).Text = csv;
                dialog.AcceptButton.PerformClick();
            }
            WinForms.Application.Idle += SaveAs;
            // finally removes the handler even if no dialog opened, so it cannot answer a later
            // test's dialog.
            try { MyCommands.AppFunctions.GetAreaIntersectionsData(); }
            finally { WinForms.Application.Idle -= SaveAs; }

            // The overlap of 0..10 and 5..15 is the square 5..10, whose lower corner is (5, 5).
            Assert.Equal(new Point3d(5, 5, 0), OfLayer<Hatch>("_Teritoriju_sankirtos").Single().GeometricExtents.MinPoint);
            // A header, then the zone value with the overlap area 5 × 5 = 25, written to three
            // decimals.
            Assert.Equal(new[] { "ZONA,SKAITOP2_SANKIRTOS_PLOTAS_m²", "A,25.000" }, File.ReadAllLines(csv));
        }

        // Reference values: the geographic points carried to LKS94 (GRS80, central meridian 24°, scale 0.9998, false
        // easting 500 000) by the Transverse Mercator series in the third flattening n (Krüger, to n^6); on the
        // central meridian the northing equals 0.9998 times the meridian arc integrated numerically.
        [Theory]
        [InlineData(500000.0, 6096010.8669, 55.0, 24.0)]
        [InlineData(583792.7831, 6063397.1921, 54.7, 25.3)]
        [InlineData(317726.7073, 6177738.2445, 55.7, 21.1)]
        public void LKS94ToWGS84_GivesTheLatitudeAndLongitudeOfThePoint(double x, double y, double lat, double lon)
        {
            // Input is easting then northing; the result is latitude then longitude in degrees.
            double[] latLon = new[] { x, y }.ConvertLKS94ToWGS84();

            // Seven decimals of a degree is about a centimetre on the ground.
            Assert.Equal(lat, latLon[0], 7);
            Assert.Equal(lon, latLon[1], 7);
        }

        [Fact]
        public void RenewDrawing_AnswerNe_KeepsTheOrphanIdPoints()
        {
            Plugin.Start();
            // The block "3301" has no other object linked to it; answering "Ne" to the command's
            // question must leave it in the drawing.
            string orphan = AddBlockRef("3301", new Point3d(5, 5, 0));
            ScriptInput.Enqueue("Ne");

            MyCommands.AppFunctions.RenewDrawing();

            Assert.Contains(Plugin.ModelSpace(), e => e.Handle.ToString() == orphan);
        }

        [Fact]
        public void Interpolate025_StartHeightWithLargeFraction_LabelsOnlyInsideTheSegment()
        {
            Plugin.Start();
            // Heights come from Z: 10.8 and 11.3. Quarter steps inside that range are 11.00 and
            // 11.25; 10.75 lies below the start and 11.50 above the end.
            ScriptInput.Enqueue(AddBlockRef("2131", new Point3d(0, 0, 10.8)), AddBlockRef("2131", new Point3d(10, 0, 11.3)));

            MyCommands.AppFunctions.Interpolate025();

            // Sorted, so the order in which the labels were created does not matter.
            Assert.Equal(new[] { "11.00", "11.25" }, OfLayer<DBText>("_interpoliacija").Select(t => t.TextString).OrderBy(s => s));
        }

        [Fact]
        public void RemoveBulges_EscAtTheTolerance_LeavesTheArcs()
        {
            Plugin.Start();
            Polyline arc = Pline(0, 0, 10, 0);
            // A bulge of 0.5 makes the segment an arc, the tangent of a quarter of its included
            // angle.
            arc.SetBulgeAt(0, 0.5);
            // The polyline answers the selection, then "*Cancel*" stands for the Esc at the
            // tolerance prompt.
            ScriptInput.Enqueue(Plugin.Add(arc), "*Cancel*");

            MyCommands.AppFunctions.PolylinesRemoveBulges();

            // The only entity is the original polyline, still an arc.
            Assert.True(((Polyline)Plugin.ModelSpace().Single()).HasBulges);
        }

        [Fact]
        public void SewerLineLabels_EscAtTheStartNumber_DrawsNoLabel()
        {
            Plugin.Start();
            Polyline pipe = Pline(0, 0, 10, 0);
            pipe.Linetype = "3501";
            // After the pipe is selected, "*Cancel*" is the Esc at the start number prompt.
            ScriptInput.Enqueue(Plugin.Add(pipe), "*Cancel*");

            MyCommands.AppFunctions.SKADA_NuotekuTinklo_Duomenys();

            Assert.Empty(Plugin.ModelSpace().OfType<BlockReference>());
        }

        [Fact]
        public void TopologyCheck_MultilineOnAPolygonLayer_DoesNotStopTheCheck()
        {
            Plugin.Start();
            // Layer "2431" feeds the rules' polygon layer, whose object types list only
            // lwpolyline, so the multiline matches by layer but not by type.
            var mline = new Mline { Layer = "2431", Style = Plugin.Db.CmlstyleID };
            mline.AppendSegment(new Point3d(0, 0, 0));
            mline.AppendSegment(new Point3d(10, 0, 0));
            Plugin.Add(mline);
            string rules = TempFile("rules.json");
            // The topologies list is empty, so the check only has to gather the layer's entities.
            File.WriteAllText(rules, "{ \"layers\": [ { \"name\": \"Ribos\", \"sourceLayers\": [ \"2431\" ], \"type\": \"polygon\", " +
                "\"objectTypes\": [ \"lwpolyline\" ] } ], \"topologies\": [] }");
            var group = new TopologiesGroup(rules);

            group.CheckTopologies();

            // This header is only expected when the check ran to its end without errors.
            Assert.Equal("Topologijų klaidų nėra", group.Header);
        }

        [Fact]
        public void TopologyCheck_PointInsideNestedBoundaries_CountsForEachBoundary()
        {
            Plugin.Start();
            Polyline outer = Pline(0, 0, 20, 0, 20, 20, 0, 20);
            Polyline inner = Pline(5, 5, 10, 5, 10, 10, 5, 10);
            // The inner square 5..10 lies inside the outer 0..20, and the point at (7, 7) lies
            // inside both.
            outer.Closed = inner.Closed = true;
            Plugin.Add(outer);
            Plugin.Add(inner);
            AddBlockRef("TASKAS", new Point3d(7, 7, 0));

            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(Plugin.Db.CurrentSpaceId, OpenMode.ForWrite);
                var points = new ObjectIdCollection(Plugin.ModelSpace().OfType<BlockReference>().Select(b => b.ObjectId).ToArray());

                // An empty result means neither boundary is reported as lacking a point, so the
                // one point counts for both.
                Assert.Empty(new ObjectIdCollection(new[] { outer.ObjectId, inner.ObjectId }).Topology_BoundaryMustHaveAtLeast1Point(points, 0.001, tr, ms));
            }
        }
    }
}
