// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices, Extents3d): written for the SkaiTopas plug-in.
using System;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Axis-aligned box; the constructor sorts the corners' coordinates.</summary>
    public partial struct Extents3d : IEquatable<Extents3d>
    {
        private Point3d _min, _max;

        public Extents3d(Point3d min, Point3d max)
        {
            _min = new Point3d(Math.Min(min.X, max.X), Math.Min(min.Y, max.Y), Math.Min(min.Z, max.Z));
            _max = new Point3d(Math.Max(min.X, max.X), Math.Max(min.Y, max.Y), Math.Max(min.Z, max.Z));
        }

        public Point3d MinPoint => _min;
        public Point3d MaxPoint => _max;

        public void AddPoint(Point3d point)
        {
            _min = new Point3d(Math.Min(_min.X, point.X), Math.Min(_min.Y, point.Y), Math.Min(_min.Z, point.Z));
            _max = new Point3d(Math.Max(_max.X, point.X), Math.Max(_max.Y, point.Y), Math.Max(_max.Z, point.Z));
        }

        public void AddExtents(Extents3d extents)
        {
            AddPoint(extents._min);
            AddPoint(extents._max);
        }

        /// <summary>Becomes the box around the eight transformed corners.</summary>
        public void TransformBy(Matrix3d m)
        {
            Point3d a = _min, b = _max;
            bool first = true;
            for (int i = 0; i < 8; i++)
            {
                Point3d p = m * new Point3d((i & 1) == 0 ? a.X : b.X, (i & 2) == 0 ? a.Y : b.Y, (i & 4) == 0 ? a.Z : b.Z);
                if (first) { _min = _max = p; first = false; }
                else AddPoint(p);
            }
        }

        public bool IsEqualTo(Extents3d other) => IsEqualTo(other, Tolerance.Global);
        public bool IsEqualTo(Extents3d other, Tolerance tol) => _min.IsEqualTo(other._min, tol) && _max.IsEqualTo(other._max, tol);

        public static bool operator ==(Extents3d a, Extents3d b) => a._min == b._min && a._max == b._max;
        public static bool operator !=(Extents3d a, Extents3d b) => !(a == b);
        public bool Equals(Extents3d other) => this == other;
        public override bool Equals(object obj) => obj is Extents3d e && this == e;
        public override int GetHashCode() => _min.GetHashCode() ^ (_max.GetHashCode() * 397);
        public override string ToString() => "(" + _min + "," + _max + ")";
    }
}
