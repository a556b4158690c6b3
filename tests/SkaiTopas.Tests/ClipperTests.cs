using System.Collections.Generic;
using System.Linq;
using Clipper2Lib;
using Xunit;

namespace SkaiTopas.Tests
{
    // Clipper2Lib.DravirioExtension, the helpers of the topology checks, hatch split/join and the area tools,
    // on shapes in Clipper's integer space with tolerances already scaled, as their callers pass them.
    public class ClipperTests
    {
        static Path64 Rect(long left, long bottom, long right, long top) => Clipper.MakePath(new[] { left, bottom, right, bottom, right, top, left, top });
        static Path64 Line(params long[] xy) => Clipper.MakePath(xy);
        // A hatch loop as the topology checks read it: closed by repeating its first point.
        static Path64 Loop(long left, long bottom, long right, long top) => Line(left, bottom, right, bottom, right, top, left, top, left, bottom);
        static Point64 P(long x, long y) => new Point64(x, y);

        // Square 0..100 with the hole 30..70 holding the island 45..55.
        static PolyTree64 SquareWithHoleAndIsland()
        {
            var tree = new PolyTree64();
            Clipper.BooleanOp(ClipType.Union, new Paths64 { Rect(0, 0, 100, 100), Rect(30, 30, 70, 70), Rect(45, 45, 55, 55) }, null, tree, FillRule.EvenOdd);
            return tree;
        }

        [Fact]
        public void Points_InsideOutsideOrOnPolygonsWithHoles()
        {
            PolyTree64 tree = SquareWithHoleAndIsland();
            // Edges count as inside; a hole is outside unless the point is in its island.
            Assert.Equal(new[] { true, true, true, false, true, false },
                new[] { P(10, 10), P(0, 50), P(30, 50), P(35, 50), P(50, 50), P(150, 50) }.Select(p => p.IsInPolyTree64(tree)));

            Assert.True(P(105, 50).IsInBoundary(Rect(0, 0, 100, 100), 10));
            Assert.False(P(105, 50).IsInBoundary(Rect(0, 0, 100, 100), 2));

            Assert.True(Rect(0, 0, 10, 10).IsInPolygon(Rect(0, 0, 100, 100)));
            Assert.False(Rect(90, 90, 110, 110).IsInPolygon(Rect(0, 0, 100, 100)));

            Assert.True(P(50, 1).IsOn(Line(0, 0, 100, 0), 2, out bool atEnd) && !atEnd);
            Assert.True(P(99, 0).IsOn(Line(0, 0, 100, 0), 2, out atEnd) && atEnd);
            Assert.False(P(50, 5).IsOn(Line(0, 0, 100, 0), 2, out atEnd));
        }

        [Fact]
        public void Overlaps_OfALineWithItselfOthersAndHatchEdges()
        {
            // Turning back over itself from 100 to 50; a straight line through a vertex is no overlap.
            Assert.Equal(new[] { Line(50, 0, 100, 0) }, Line(0, 0, 100, 0, 50, 0).GetSelfOverlap(1));
            Assert.Empty(Line(0, 0, 50, 0, 100, 0).GetSelfOverlap(1));

            Assert.Equal(new[] { Line(50, 0, 100, 0) }, Line(0, 0, 100, 0).GetOverlap(Line(50, 0, 150, 0), 1));

            // The part of the line that runs along no hatch edge.
            Assert.Equal(new[] { Line(60, 0, 100, 0) }, Line(0, 0, 100, 0).GetMustOverlap(new Paths64 { Loop(0, -10, 60, 0) }, 1));

            // Along the common edge of two areas of one layer the line splits them; past it, or between layers,
            // it does not.
            var hatches = new List<Paths64> { new Paths64 { Loop(0, 0, 10, 10) }, new Paths64 { Loop(10, 0, 20, 10) } };
            Assert.Equal(new[] { Line(10, 10, 10, 15) }, Line(10, 0, 10, 15).GetMustSplitSameLayerPolygons(hatches, new List<string> { "A", "A" }, 0.5));
            Assert.Equal(new[] { Line(10, 0, 10, 10, 10, 15) }, Line(10, 0, 10, 15).GetMustSplitSameLayerPolygons(hatches, new List<string> { "A", "B" }, 0.5));
        }

        [Fact]
        public void Intersections_AndFreeEnds()
        {
            Assert.Equal(new[] { P(50, 50) }, Line(0, 0, 100, 100).GetIntersections(Line(0, 100, 100, 0), 1));
            // Lines joined at their ends do not intersect.
            Assert.Empty(Line(0, 0, 100, 100).GetIntersections(Line(100, 100, 200, 100), 1));

            Assert.Equal(new[] { P(50, 50) }, Line(0, 0, 100, 100, 100, 0, 0, 100).GetSelfIntersections(1));

            var all = new Paths64 { Line(0, 0, 100, 0), Line(100, 0, 100, 100), Line(0, 0, 10, 0, 10, 10, 0, 0) };
            Assert.Equal(new[] { P(0, 0) }, all[0].GetFreeEnds(0, new Paths64 { all[0], all[1] }, 1));
            Assert.Equal(new[] { P(100, 100) }, all[1].GetFreeEnds(1, new Paths64 { all[0], all[1] }, 1));
            Assert.Empty(all[2].GetFreeEnds(0, new Paths64 { all[2] }, 1));
        }

        [Fact]
        public void HatchGeometry_CheckedCleanedOffsetAndSplit()
        {
            Assert.True(new Paths64 { Rect(0, 0, 100, 100), Rect(30, 30, 70, 70) }.IsGeometricalyCorrect(1, out List<Point64> defects, out bool incorrect));
            // A bow tie crosses itself at its middle; a loop without area is incorrect.
            Assert.False(new Paths64 { Line(0, 0, 100, 100, 100, 0, 0, 100) }.IsGeometricalyCorrect(1, out defects, out incorrect));
            Assert.Equal(new[] { P(50, 50) }, defects);
            Assert.False(incorrect);
            new Paths64 { Line(0, 0, 10, 0, 20, 0) }.IsGeometricalyCorrect(1, out defects, out incorrect);
            Assert.True(incorrect);

            // A strip 2 wide goes below the minimum width 5.
            var tree = new PolyTree64();
            Clipper.BooleanOp(ClipType.Union, new Paths64 { Rect(0, 0, 100, 100), Rect(200, 0, 300, 2) }, null, tree, FillRule.NonZero);
            tree.RemovePolygonsByMinWidth(5);
            Assert.Equal(new Rect64(0, 0, 100, 100), Clipper.GetBounds(tree[0].Polygon));
            Assert.Equal(1, tree.Count);

            // Growing by 5 shrinks the hole by 5.
            tree = SquareWithHoleAndIsland();
            var outer = (PolyPath64)tree[0];
            Assert.True(tree.ContainsHoleWithNestedPolygon());
            List<Paths64> areas = outer.ToSinglePaths64List();
            Assert.Equal(new[] { 10000.0 - 1600, 100 }, areas.Select(a => Clipper.Area(a)));
            outer.Inflate(5, JoinType.Miter, EndType.Polygon, 2);
            Assert.Equal(new Rect64(-5, -5, 105, 105), Clipper.GetBounds(outer.Polygon));
            Assert.Equal(new Rect64(35, 35, 65, 65), Clipper.GetBounds(outer[0].Polygon));

            var plain = new PolyTree64();
            var node = (PolyPath64)plain.AddChild(Line(0, 0, 50, 1, 100, 0, 100, 100, 0, 100));
            Assert.False(plain.ContainsHoleWithNestedPolygon());
            node.Simplify(2);
            Assert.Equal(4, node.Polygon.Count);
        }
    }
}
