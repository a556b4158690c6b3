/*
 * Geometry helpers for the hatch conversion: an area test that treats the first loop as the outer
 * boundary and later loops as holes, and a point index sorted by X for rectangle queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    internal static class XHatchGGktrGeometry
    {
        /// <summary>
        /// Used by the caller as the tolerance for the hatch normal and for detecting a closing
        /// vertex.
        /// </summary>
        internal const double MatchTolerance = .0000001;

        /// <summary>XYPlane ploto kontūras: kraštinėje arba skylėje atmetama.</summary>
        internal static bool Contains(List<List<Point2d>> loops, Point2d point)
        {
            // A point on any edge of any loop is rejected before the inside test runs.
            foreach (var loop in loops)
                for (int i = 0; i < loop.Count; i++)
                    if (XHatchGeometry.IsPointOnSegment(point, loop[i], loop[(i + 1) % loop.Count])) return false;
            // Empty loops give false. Otherwise the point must be inside the outer loop and
            // outside every hole.
            return loops.Count > 0 && XHatchGeometry.PointInPolygon(point, loops[0])
                && !loops.Skip(1).Any(loop => XHatchGeometry.PointInPolygon(point, loop));
        }

        internal sealed class PointIndex
        {
            readonly Entry[] entries;
            internal PointIndex(IList<Point2d> points)
            {
                entries = Enumerable.Range(0, points.Count)
                    .Select(i => new Entry { Index = i, Point = points[i] }).OrderBy(e => e.Point.X).ToArray();
            }

            /// <summary>
            /// Bounds are inclusive. A binary search finds the first X greater than or equal to
            /// minX, then the scan stops at the first X greater than maxX. For example, with sorted
            /// X values 1, 3 and 5 and minX 2, the scan starts at position 1.
            /// </summary>
            internal IEnumerable<int> Query(double minX, double minY, double maxX, double maxY)
            {
                int beginning = 0, end = entries.Length;
                while (beginning < end)
                {
                    int middle = beginning + (end - beginning) / 2;
                    if (entries[middle].Point.X < minX) beginning = middle + 1; else end = middle;
                }
                for (int i = beginning; i < entries.Length && entries[i].Point.X <= maxX; i++)
                    if (entries[i].Point.Y >= minY && entries[i].Point.Y <= maxY) yield return entries[i].Index;
            }

            sealed class Entry { internal int Index; internal Point2d Point; }
        }
    }
}
