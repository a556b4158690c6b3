/*
 * Tests XHatchGeometry.BuildHatchBoundary on loose line segments: it should find the closed face
 * around a picked point and refuse a point outside every face. The fixture builds two squares that
 * share one edge, which is stored only once.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using SkaiTopas;
using Xunit;

namespace SkaiTopas.Tests
{
    public class XHatchGeometryTests
    {
        // Two rectangles 0..10 and 10..20 by 0..10 sharing the edge x = 10, as separate segments.
        static List<XHatchGeometry.RawSegment> TwoTouchingRectangles()
        {
            // The shared edge x = 10 is stored once, as (10,0)–(10,10), so the right square closes
            // only by reusing the left square's edge.
            var points = new[]
            {
                (0, 0, 10, 0), (10, 0, 10, 10), (10, 10, 0, 10), (0, 10, 0, 0),
                (10, 0, 20, 0), (20, 0, 20, 10), (20, 10, 10, 10)
            };
            return points.Select((p, i) => new XHatchGeometry.RawSegment
            {
                A = new Point2d(p.Item1, p.Item2),
                B = new Point2d(p.Item3, p.Item4),
                Source = new XHatchGeometry.SegmentSource { Handle = (i + 1).ToString("X"), LinetypeName = "Continuous" }
            }).ToList();
        }

        [Fact]
        public void BuildHatchBoundary_FindsTheFaceAroundThePoint()
        {
            XHatchGeometry.HatchBoundaryResult result = XHatchGeometry.BuildHatchBoundary(TwoTouchingRectangles(), new Point2d(15, 5));

            Assert.Equal(XHatchGeometry.BoundaryFailure.None, result.Failure);
            // The point (15,5) lies in the right square: its face is 10 by 10, area 100, and its x
            // range must stay within 10..20.
            Assert.Equal(100.0, result.Outer.AbsArea, 6);
            Assert.True(result.Outer.MinX >= 10 - 1e-9 && result.Outer.MaxX <= 20 + 1e-9);
            Assert.Empty(result.DirectHoles);
        }

        [Fact]
        public void BuildHatchBoundary_PointOutsideAllFaces_IsRefused()
        {
            // The point (30,5) lies to the right of both squares.
            XHatchGeometry.HatchBoundaryResult result = XHatchGeometry.BuildHatchBoundary(TwoTouchingRectangles(), new Point2d(30, 5));

            Assert.Equal(XHatchGeometry.BoundaryFailure.PointOutside, result.Failure);
        }
    }
}
