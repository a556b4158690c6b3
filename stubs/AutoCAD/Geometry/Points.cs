// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): written for the SkaiTopas plug-in.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Point2d : IEquatable<Point2d>
    {
        private double _x, _y;

        public Point2d(double x, double y) { _x = x; _y = y; }
        public Point2d(double[] xy) : this(xy[0], xy[1]) { }

        public static Point2d Origin => new Point2d(0, 0);
        public double X => _x;
        public double Y => _y;

        public Point2d Add(Vector2d v) => new Point2d(_x + v.X, _y + v.Y);
        public Point2d Subtract(Vector2d v) => new Point2d(_x - v.X, _y - v.Y);
        public Point2d MultiplyBy(double f) => new Point2d(_x * f, _y * f);
        public Point2d DivideBy(double f) => new Point2d(_x / f, _y / f);
        public Vector2d GetVectorTo(Point2d p) => new Vector2d(p._x - _x, p._y - _y);
        public Vector2d GetAsVector() => new Vector2d(_x, _y);
        public double GetDistanceTo(Point2d p) => GetVectorTo(p).Length;
        public Point2d RotateBy(double angle, Point2d center) => center + center.GetVectorTo(this).RotateBy(angle);
        public Point2d ScaleBy(double f, Point2d center) => center + center.GetVectorTo(this) * f;
        public Point3d Convert3d(Plane plane) => plane.PointOnPlane + plane.UAxis * _x + plane.VAxis * _y;
        public bool IsEqualTo(Point2d p) => IsEqualTo(p, Tolerance.Global);
        public bool IsEqualTo(Point2d p, Tolerance tol) => GetDistanceTo(p) <= tol.EqualPoint;
        public double[] ToArray() => new[] { _x, _y };

        public static Point2d operator +(Point2d p, Vector2d v) => p.Add(v);
        public static Point2d operator -(Point2d p, Vector2d v) => p.Subtract(v);
        public static Vector2d operator -(Point2d a, Point2d b) => b.GetVectorTo(a);
        public static Point2d operator *(Point2d p, double f) => p.MultiplyBy(f);
        public static Point2d operator *(double f, Point2d p) => p.MultiplyBy(f);
        public static Point2d operator /(Point2d p, double f) => p.DivideBy(f);
        public static bool operator ==(Point2d a, Point2d b) => a._x == b._x && a._y == b._y;
        public static bool operator !=(Point2d a, Point2d b) => !(a == b);

        public bool Equals(Point2d p) => this == p;
        public override bool Equals(object obj) => obj is Point2d p && this == p;
        public override int GetHashCode() => _x.GetHashCode() ^ (_y.GetHashCode() * 397);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", _x, _y);
    }

    public partial struct Point3d : IEquatable<Point3d>
    {
        private double _x, _y, _z;

        public Point3d(double x, double y, double z) { _x = x; _y = y; _z = z; }
        public Point3d(double[] xyz) : this(xyz[0], xyz[1], xyz[2]) { }

        public static Point3d Origin => new Point3d(0, 0, 0);
        public double X => _x;
        public double Y => _y;
        public double Z => _z;

        public Point3d Add(Vector3d v) => new Point3d(_x + v.X, _y + v.Y, _z + v.Z);
        public Point3d Subtract(Vector3d v) => new Point3d(_x - v.X, _y - v.Y, _z - v.Z);
        public Point3d MultiplyBy(double f) => new Point3d(_x * f, _y * f, _z * f);
        public Point3d DivideBy(double f) => new Point3d(_x / f, _y / f, _z / f);
        public Vector3d GetVectorTo(Point3d p) => new Vector3d(p._x - _x, p._y - _y, p._z - _z);
        public Vector3d GetAsVector() => new Vector3d(_x, _y, _z);
        public double DistanceTo(Point3d p) => GetVectorTo(p).Length;
        public Point2d Convert2d(Plane plane)
        {
            Vector3d d = plane.PointOnPlane.GetVectorTo(this);
            return new Point2d(d.DotProduct(plane.UAxis), d.DotProduct(plane.VAxis));
        }
        public Point3d TransformBy(Matrix3d m) => m * this;
        public Point3d RotateBy(double angle, Vector3d axis, Point3d center) => Matrix3d.Rotation(angle, axis, center) * this;
        public Point3d ScaleBy(double f, Point3d center) => center + center.GetVectorTo(this) * f;
        public bool IsEqualTo(Point3d p) => IsEqualTo(p, Tolerance.Global);
        public bool IsEqualTo(Point3d p, Tolerance tol) => DistanceTo(p) <= tol.EqualPoint;
        public double[] ToArray() => new[] { _x, _y, _z };

        public static Point3d operator +(Point3d p, Vector3d v) => p.Add(v);
        public static Point3d operator -(Point3d p, Vector3d v) => p.Subtract(v);
        public static Vector3d operator -(Point3d a, Point3d b) => b.GetVectorTo(a);
        public static Point3d operator *(Point3d p, double f) => p.MultiplyBy(f);
        public static Point3d operator *(double f, Point3d p) => p.MultiplyBy(f);
        public static Point3d operator /(Point3d p, double f) => p.DivideBy(f);
        public static bool operator ==(Point3d a, Point3d b) => a._x == b._x && a._y == b._y && a._z == b._z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);

        public bool Equals(Point3d p) => this == p;
        public override bool Equals(object obj) => obj is Point3d p && this == p;
        public override int GetHashCode() => _x.GetHashCode() ^ (_y.GetHashCode() * 397) ^ (_z.GetHashCode() * 7919);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", _x, _y, _z);
    }
}
