/*
 * Each test starts a fresh drawing and adds polylines built from flat coordinate lists. It then
 * queues the answers the command's prompts read (handle strings as selections, option letters,
 * numbers), runs the command and inspects model space by entity type and layer. Messages are
 * checked by redirecting ScriptInput.Output through Messages, which lasts until the next
 * Plugin.Start. A few steps reach non-public members by reflection: DrawContour on
 * MyDwgSubroutines and the _polyType field of Polyline2d.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace SkaiTopas.Tests
{
    // Polyline jobs: each test calls the MyDwgSubroutines method its command calls, with the prompts answered
    // through the script input, and checks the drawing it leaves.
    public class PolylineTests
    {
        /// <summary>
        /// Reads x,y pairs in order with zero bulge and width, so Pl(0,0,10,0) gives two vertices;
        /// an odd trailing value is dropped by the integer division.
        /// </summary>
        internal static Polyline Pl(params double[] xy)
        {
            var pl = new Polyline();
            for (int i = 0; i < xy.Length / 2; i++) pl.AddVertexAt(i, new Point2d(xy[2 * i], xy[2 * i + 1]), 0, 0, 0);
            return pl;
        }

        /// <summary>
        /// A null layer matches every layer, and the order follows model space.
        /// </summary>
        internal static T[] Of<T>(string layer = null) where T : Entity
            => Plugin.ModelSpace().OfType<T>().Where(e => layer == null || e.Layer == layer).ToArray();

        internal static StringWriter Messages()
        {
            var w = new StringWriter();
            ScriptInput.Output = w;
            return w;
        }

        /// <summary>
        /// Each string answers one prompt, and handles joined by spaces make a single multi-entity
        /// selection.
        /// </summary>
        internal static void Answer(params string[] answers) => ScriptInput.Enqueue(answers);

        /// <summary>
        /// Parses the hexadecimal handle that Plugin.Add returns; the TryGetObjectId result is
        /// ignored, so an unknown handle gives the default, null id.
        /// </summary>
        internal static ObjectId Id(string handle)
        {
            Plugin.Db.TryGetObjectId(new Handle(Convert.ToInt64(handle, 16)), out ObjectId id);
            return id;
        }

        /// <summary>
        /// Single throws unless exactly one model space entity has that handle, so an erased entity
        /// fails here.
        /// </summary>
        internal static T Get<T>(string handle) where T : Entity => (T)Plugin.ModelSpace().Single(e => e.Handle.ToString() == handle);

        // Makes the layers the way the plug-in makes its own.
        internal static void Layers(params string[] names)
        {
            using (Transaction tr = Plugin.Db.TransactionManager.StartTransaction())
            {
                foreach (string name in names) Plugin.Db.SetLayer(tr, name, 7, "Continuous", -3, "", false);
                tr.Commit();
            }
        }

        static Point2d[] Vertices(Polyline pl) => Enumerable.Range(0, pl.NumberOfVertices).Select(pl.GetPoint2dAt).ToArray();

        [Fact]
        public void PolylineTo3Dpolyline_GivesInnerVerticesHeightsByDistanceBetweenSurveyPoints()
        {
            Plugin.Start();
            string line = Plugin.Add(Pl(0, 0, 10, 0, 20, 0, 30, 0));
            string loose = Plugin.Add(Pl(0, 5, 30, 5));
            Polyline ring = Pl(0, 20, 10, 20, 10, 30, 0, 30);
            ring.Closed = true;
            string closed = Plugin.Add(ring);
            StringWriter messages = Messages();
            Answer(line);
            MyCommands.AppFunctions.PolylineTo3Dpolyline();
            Assert.Contains("nėra TAŠKŲ (POINT)! Naudok komandą „STK3_TASKAI3D“", messages.ToString());
            Assert.Empty(Of<Polyline3d>());

            // Survey points sit at the line's ends, (0,0) and (30,0.04), and at two ring corners,
            // (10,20) and (0,30); the loose line at y=5 gets none.
            Plugin.Add(new DBPoint(new Point3d(0, 0, 10)));
            Plugin.Add(new DBPoint(new Point3d(30, 0.04, 13)));
            Plugin.Add(new DBPoint(new Point3d(10, 20, 5)));
            Plugin.Add(new DBPoint(new Point3d(0, 30, 7)));
            Answer(line + " " + loose + " " + closed);
            MyCommands.AppFunctions.PolylineTo3Dpolyline();

            Polyline3d[] made = Of<Polyline3d>("_ST_Poli3D");
            Point3d[] v = Enumerable.Range(0, 4).Select(i => made[0].GetPointAtParameter(i)).ToArray();
            // Inner heights follow distance along the line, from 10 at x=0 to 13 at x=30: x=10
            // gives 10+3·10/30=11 and x=20 gives 12, while the end vertex takes the point's Y of
            // 0.04.
            Assert.Equal(new[] { 10.0, 11.0, 12.0, 13.0 }, v.Select(p => Math.Round(p.Z, 3)));
            Assert.Equal(0.04, v[3].Y, 6);
            // The closed outline starts at its first surveyed vertex.
            Assert.True(made[1].Closed);
            // Each unsurveyed corner of the ring lies 10 along the outline from both surveyed
            // ones, so it gets the mean of 5 and 7, which is 6.
            Assert.Equal(new[] { new Point3d(10, 20, 5), new Point3d(10, 30, 6), new Point3d(0, 30, 7), new Point3d(0, 20, 6) },
                Enumerable.Range(0, 4).Select(i => made[1].GetPointAtParameter(i)));
            // The loose line has no point on it, so three polylines are picked and two are made.
            Assert.Contains("Parinkta polilinijų – 3 vnt. Sukurta 3D polilinijų – 2 vnt.", messages.ToString());
        }

        [Fact]
        public void PolylineStraightenOut_DrawsTheMeanLineThroughTheVertices()
        {
            Plugin.Start();
            string single = Plugin.Add(Pl(0, 0, 20, 0));
            // A two-vertex polyline draws no mean line. For (0,0), (10,2), (20,0) the mean of y is
            // 2/3 and the points are symmetric about x=10, so the expected line runs level at
            // y=2/3 from x=20 back to x=0.
            string zigzag = Plugin.Add(Pl(0, 0, 10, 2, 20, 0));
            Answer(single);
            MyCommands.AppFunctions.PolylineStraightenOut();
            Assert.Empty(Of<Polyline>("_ST_IstiesintaLauzte"));

            Answer(zigzag);
            MyCommands.AppFunctions.PolylineStraightenOut();

            Point2d[] v = Vertices(Of<Polyline>("_ST_IstiesintaLauzte").Single());
            Assert.Equal(2, v.Length);
            Assert.True(v[0].IsEqualTo(new Point2d(20, 2.0 / 3)) && v[1].IsEqualTo(new Point2d(0, 2.0 / 3)), string.Join(" ", v));
        }

        [Fact]
        public void FitPolyline_ReplacesThePolylineByArcsThroughItsVertices()
        {
            Plugin.Start();
            string pl = Plugin.Add(Pl(0, 0, 10, 10, 20, 0));
            StringWriter messages = Messages();
            // A cancelled selection leaves the polyline as it was.
            Answer("*Cancel*");
            MyCommands.AppFunctions.FitPolyline();
            Assert.False(Of<Polyline>().Single().HasBulges);

            Answer(pl);
            MyCommands.AppFunctions.FitPolyline();

            Polyline fitted = Of<Polyline>().Single();
            // The fitted polyline has a new handle and is the only one left, so the original is
            // replaced rather than edited.
            Assert.NotEqual(pl, fitted.Handle.ToString());
            Assert.True(fitted.HasBulges);
            Point2d[] v = Vertices(fitted);
            foreach (var p in new[] { new Point2d(0, 0), new Point2d(10, 10), new Point2d(20, 0) }) Assert.Contains(p, v);
            Assert.Contains("nugludintos lankais: 1 vnt.", messages.ToString());

            // Smoothing contours (DrawContour, "Gludinti") fits the same way, then turns the arcs into chords.
            Polyline contour = Pl(0, 0, 10, 10, 20, 0);
            contour.Linetype = "2121";
            Answer("G", Plugin.Add(contour));
            // DrawContour is private, so it is invoked by reflection; G chooses smoothing and the
            // handle selects the contour.
            typeof(MyDwgSubroutines).GetMethod("DrawContour", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MyCommands.AppFunctions, null);
            Polyline smoothed = Of<Polyline>().Last();
            Assert.False(smoothed.HasBulges);
            Assert.True(smoothed.NumberOfVertices > 3);
        }

        [Fact]
        public void PolylinesRemoveBulges_TurnsArcsIntoChordsWithinTheTolerance_OnlyGktrObjectsWhenAsked()
        {
            Plugin.Start();
            Layers("3301");
            Polyline plain = Pl(0, 0, 20, 0), gktr = Pl(0, 30, 20, 30);
            // Bulge 1 makes the segment a half circle, which on the 20-long chord means radius 10
            // about the chord's middle: (10,30) for the upper one.
            plain.SetBulgeAt(0, 1);
            gktr.SetBulgeAt(0, 1);
            gktr.Layer = "3301";
            string a = Plugin.Add(plain), b = Plugin.Add(gktr);
            StringWriter messages = Messages();
            // The answers are T, the selection, then 0 and the 0.02 tolerance; only the polyline
            // on layer 3301 is expected to change, while the other keeps its arc.
            Answer("T", a + " " + b, "0", "0.02");

            MyCommands.AppFunctions.PolylinesRemoveBulges();

            Assert.True(Get<Polyline>(a).HasBulges);
            Assert.False(Get<Polyline>(b).HasBulges);
            Point2d center = new Point2d(10, 30);
            Point2d[] v = Vertices(Get<Polyline>(b));
            Assert.True(v.Length > 3);
            Assert.All(v, p => Assert.Equal(10, p.GetDistanceTo(center), 9));
            for (int i = 1; i < v.Length; i++)
                Assert.True(10 - Math.Sqrt(100 - Math.Pow(v[i].GetDistanceTo(v[i - 1]) / 2, 2)) <= 0.02 + 1e-9);
            Assert.Contains("lankai pakeisti į laužtes: 1 vnt.", messages.ToString());
        }

        [Fact]
        public void Polyline2dToPolyline_ConvertsOld2dPolylinesAndLeaves3dOnes()
        {
            Plugin.Start();
            Polyline2d old = Pl(0, 0, 10, 0, 10, 10).ConvertTo(false);
            // A spline-fit one is rebuilt from its exploded lines, and counted too.
            Polyline2d splineFit = Pl(0, 30, 10, 30, 10, 40).ConvertTo(false);
            // The spline-fit type is set by reflection through the private _polyType field of
            // Polyline2d.
            typeof(Polyline2d).GetField("_polyType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(splineFit, Poly2dType.CubicSplinePoly);
            var p3d = new Polyline3d();
            p3d.AppendVertex(new PolylineVertex3d(new Point3d(0, 20, 1)));
            p3d.AppendVertex(new PolylineVertex3d(new Point3d(10, 20, 2)));
            string a = Plugin.Add(old), b = Plugin.Add(p3d), c = Plugin.Add(splineFit);
            StringWriter messages = Messages();
            Answer(a + " " + b + " " + c);

            MyCommands.AppFunctions.Polyline2dToPolyline();

            // Both 2D polylines are gone and the 3D one is untouched.
            Assert.Empty(Of<Polyline2d>());
            Assert.Single(Of<Polyline3d>());
            Assert.Equal(new[] { new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10) }, Vertices(Of<Polyline>()[0]));
            Assert.Equal(new[] { new Point2d(0, 30), new Point2d(10, 30), new Point2d(10, 40) }, Vertices(Of<Polyline>()[1]));
            Assert.Contains("pakeistos į polilinijas: 2 vnt.", messages.ToString());
        }

        [Fact]
        public void DrawDistAnnotationsAlongPoyline_WritesEachSegmentLengthAtItsMiddleReadableFromBelow()
        {
            Plugin.Start();
            Polyline pl = Pl(0, 0, 30, 0, 30, 20, 0, 20);
            // Bulge 1 on the second segment makes a half circle from (30,0) to (30,20) bulging out
            // to x=40, with length 10π≈31.42 and its middle at (40,10).
            pl.SetBulgeAt(1, 1);
            string line = Plugin.Add(new Line(new Point3d(0, -5, 0), new Point3d(10, -5, 0)));
            string h = Plugin.Add(pl);
            Answer(line, h);

            MyCommands.AppFunctions.DrawDistAnnotationsAlongPoyline();

            DBText[] texts = Of<DBText>();
            Assert.Equal(new[] { "30.00", "31.42", "30.00" }, texts.Select(t => t.TextString));
            Assert.True(texts[1].AlignmentPoint.IsEqualTo(new Point3d(40, 10, 0)), texts[1].AlignmentPoint.ToString());
            // The third segment runs right to left, yet its text keeps rotation 0 so it reads from
            // below.
            Assert.True(texts[2].AlignmentPoint.IsEqualTo(new Point3d(15, 20, 0)));
            Assert.Equal(new[] { 0, Math.Round(Math.PI / 2, 9), 0 }, texts.Select(t => Math.Round(t.Rotation, 9)));
        }

        [Fact]
        public void DrawPolylineByBlockRefPositions_JoinsTheNumberedBlocksOfTheSameCodeInNumberOrder()
        {
            Plugin.Start();
            string b1 = HeightTests.Block("TASKAS", new Point3d(0, 0, 0), ("NR", "1"), ("KODAS", "a"));
            HeightTests.Block("TASKAS", new Point3d(20, 0, 0), ("NR", "3"), ("KODAS", "a"));
            HeightTests.Block("TASKAS", new Point3d(10, 5, 0), ("NR", "2"), ("KODAS", "a"));
            HeightTests.Block("TASKAS", new Point3d(20, 10, 0), ("NR", "3"), ("KODAS", "b"));
            HeightTests.Block("TASKAS", new Point3d(50, 0, 0), ("NR", "5"), ("KODAS", "a"));
            string b4 = HeightTests.Block("TASKAS", new Point3d(30, 0, 0), ("NR", "4"), ("KODAS", "a"));
            // Inserted without its attributes, so it has no number.
            Plugin.Add(new BlockReference(new Point3d(25, 5, 0), Get<BlockReference>(b4).BlockTableRecord));
            StringWriter messages = Messages();
            // Picking the same block twice gives equal numbers, so nothing is drawn.
            Answer(b1, b1);
            MyCommands.AppFunctions.DrawPolylineByBlockRefPositions();
            Assert.Contains("numeriai yra lygūs", messages.ToString());
            Assert.Empty(Of<Polyline>());

            Answer(b4, b1);
            MyCommands.AppFunctions.DrawPolylineByBlockRefPositions();

            // Picking block 4 then block 1 still yields 1, 2, 3, 4 in number order; block 5 at
            // x=50, the code b block and the unnumbered one are left out.
            Assert.Equal(new[] { new Point2d(0, 0), new Point2d(10, 5), new Point2d(20, 0), new Point2d(30, 0) },
                Vertices(Of<Polyline>().Single()));
        }

        [Fact]
        public void InflatePolylines_DrawsTheOutlineOfTheUnitedBandsAroundThePolylines()
        {
            Plugin.Start();
            string a = Plugin.Add(Pl(0, 0, 10, 0)), b = Plugin.Add(Pl(8, 0, 14, 0)), c = Plugin.Add(Pl(0, 10, 10, 10));
            // Polylines a (0–10) and b (8–14) overlap on y=0 and merge into one band, while c at
            // y=10 makes its own outline.
            Answer(a + " " + b + " " + c, "0", "1");

            MyCommands.AppFunctions.InflatePolylines();

            Polyline[] outlines = Of<Polyline>().Where(p => p.Closed).OrderBy(p => p.GeometricExtents.MinPoint.Y).ToArray();
            Assert.Equal(2, outlines.Length);
            // A band of half width 1 around the merged 14-long segment is a 14×2 rectangle plus
            // two half-circle caps of radius 1, giving 28+π and spanning (-1,-1) to (15,1).
            Assert.Equal(28 + Math.PI, outlines[0].Area, 1);
            Extents3d x = outlines[0].GeometricExtents;
            Assert.True(x.MinPoint.IsEqualTo(new Point3d(-1, -1, 0), new Tolerance(0.01, 0.01)) && x.MaxPoint.IsEqualTo(new Point3d(15, 1, 0), new Tolerance(0.01, 0.01)), x.ToString());
        }

        // Hatch with one outer polyline loop, as the plug-in's fills are.
        static Hatch Fill(string layer, params double[] xy)
        {
            // Uses the SOLID pattern with one external polyline loop whose vertices all have zero
            // bulge.
            var loop = new HatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline);
            for (int i = 0; i < xy.Length; i += 2) loop.Polyline.Add(new BulgeVertex(new Point2d(xy[i], xy[i + 1]), 0));
            var h = new Hatch();
            h.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            h.AppendLoop(loop);
            h.Layer = layer;
            return h;
        }

        [Fact]
        public void DangosLietui_ClipsEachCoveringGroupToThePlotLessInnerPlotsAndTabulatesHectares()
        {
            Plugin.Start();
            Layers("0000_8", "2601", "2424");
            // The plot is 100×100 = 1 ha, with a 10×10 inner plot in its corner; the open polyline
            // on the same layer is selected too.
            Polyline plot = Pl(0, 0, 100, 0, 100, 100, 0, 100), inner = Pl(80, 80, 90, 80, 90, 90, 80, 90), open = Pl(0, 0, 100, 0, 100, 100);
            plot.Closed = inner.Closed = true;
            plot.Layer = inner.Layer = open.Layer = "0000_8";
            string p = Plugin.Add(plot), o = Plugin.Add(open);
            Plugin.Add(inner);
            Plugin.Add(Fill("2601", 10, 10, 30, 10, 30, 30, 10, 30));
            Plugin.Add(Fill("2424", 80, 0, 120, 0, 120, 90, 80, 90));
            Answer(o + " " + p, "150,0");

            MyCommands.AppFunctions.DangosLietui();

            // The 2601 fill, 20×20 = 400 m², lies inside the plot. The 2424 fill is cut to x
            // 80–100 (20×90 = 1800) and loses the 100 m² inner plot, leaving 1700.
            Assert.Equal(400, Of<Hatch>("_DP01 Stogų dangos").Single().Area, 6);
            Assert.Equal(1700, Of<Hatch>("_DP02 Kietos dangos").Single().Area, 6);
            Table table = Of<Table>().Single();
            // Hectares are shown to four places: 0.04 and 0.17, their sum 0.21, and the plot less
            // the inner plot, 9900 m² = 0.99.
            Assert.Equal("0.0400", table.Cells[2, 2].TextString);
            Assert.Equal("0.1700", table.Cells[3, 2].TextString);
            Assert.Equal("0.2100", table.Cells[8, 2].TextString);
            Assert.Equal("0.9900", table.Cells[9, 2].TextString);
        }
    }
}
