/*
 * Holds small planar helpers in doubles: a point, a read-only point-list interface, an integer
 * grid-cell key, and functions for distance, cross product, projection onto a segment and polygon
 * area. SignedArea takes a struct constrained by IPointList, so the list is read through the
 * struct without boxing.
 */
using System;

namespace SkaiTopas
{
    internal static class XGeometry
    {
        internal struct Point
        {
            internal readonly double X;
            internal readonly double Y;

            internal Point(double x, double y)
            {
                X = x;
                Y = y;
            }
        }

        internal interface IPointList
        {
            int Count { get; }
            Point GetPoint(int index);
        }

        /// <summary>
        /// Value equality on two longs so a cell can key a dictionary or hash set; the hash
        /// multiplies X by 397 and xors Y, wrapping on overflow.
        /// </summary>
        internal struct GridKey : IEquatable<GridKey>
        {
            internal readonly long X;
            internal readonly long Y;

            internal GridKey(long x, long y)
            {
                X = x;
                Y = y;
            }

            public bool Equals(GridKey other)
            {
                return X == other.X && Y == other.Y;
            }

            public override bool Equals(object obj)
            {
                // Any other type or null gives no value and compares unequal.
                var other = obj as GridKey?;
                return other.HasValue && Equals(other.Value);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return (X.GetHashCode() * 397) ^ Y.GetHashCode();
                }
            }
        }

        internal static double Distance(double ax, double ay, double bx, double by)
        {
            double dx = bx - ax;
            double dy = by - ay;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Z part of the 2D cross product: positive when b turns counter-clockwise from a, e.g.
        /// (1,0) and (0,1) give 1.
        /// </summary>
        internal static double Cross(double ax, double ay, double bx, double by)
        {
            return ax * by - ay * bx;
        }

        internal static double Clamp01(double value)
        {
            if (value < 0.0)
                return 0.0;
            if (value > 1.0)
                return 1.0;
            return value;
        }

        /// <summary>
        /// Returns t for the foot of the perpendicular from P on line AB, 0 at A and 1 at B, below
        /// 0 or above 1 outside the segment; e.g. A(0,0), B(2,0), P(1,5) give 0.5.
        /// </summary>
        internal static double ProjectParameter(
            double px, double py, double ax, double ay, double bx, double by)
        {
            double dx = bx - ax;
            double dy = by - ay;
            return ((px - ax) * dx + (py - ay) * dy) / (dx * dx + dy * dy);
        }

        internal static Point PointOnSegment(
            double ax, double ay, double bx, double by, double parameter)
        {
            return new Point(ax + (bx - ax) * parameter, ay + (by - ay) * parameter);
        }

        /// <summary>
        /// Sums triangles fanned from the first point, so counter-clockwise order is positive; unit
        /// square (0,0),(1,0),(1,1),(0,1) gives crosses 1 and 1, area 2/2 = 1. A repeated closing
        /// point adds zero, and one or two points give 0.
        /// </summary>
        internal static double SignedArea<TPoints>(TPoints points)
            where TPoints : struct, IPointList
        {
            Point first = points.GetPoint(0);
            double area = 0.0;
            for (int i = 1; i < points.Count - 1; i++)
            {
                Point current = points.GetPoint(i);
                Point next = points.GetPoint(i + 1);
                area += Cross(
                    current.X - first.X, current.Y - first.Y,
                    next.X - first.X, next.Y - first.Y);
            }
            return area / 2.0;
        }
    }
}
