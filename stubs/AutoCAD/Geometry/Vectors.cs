// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): written for the SkaiTopas plug-in.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Vector2d : IEquatable<Vector2d>
    {
        private double _x, _y;

        public Vector2d(double x, double y) { _x = x; _y = y; }

        public static Vector2d XAxis => new Vector2d(1, 0);
        public static Vector2d YAxis => new Vector2d(0, 1);
        public double X => _x;
        public double Y => _y;
        public double Length => Math.Sqrt(_x * _x + _y * _y);
        public double LengthSqrd => _x * _x + _y * _y;
        /// <summary>Direction angle counter-clockwise from +X, in [0, 2π).</summary>
        public double Angle => Geo.Norm2Pi(Math.Atan2(_y, _x));

        public Vector2d Add(Vector2d v) => new Vector2d(_x + v._x, _y + v._y);
        public Vector2d Subtract(Vector2d v) => new Vector2d(_x - v._x, _y - v._y);
        public Vector2d MultiplyBy(double f) => new Vector2d(_x * f, _y * f);
        public Vector2d DivideBy(double f) => new Vector2d(_x / f, _y / f);
        public Vector2d Negate() => new Vector2d(-_x, -_y);
        public Vector2d GetNormal() { double l = Length; return l == 0 ? this : DivideBy(l); }
        public Vector2d GetPerpendicularVector() => new Vector2d(-_y, _x);
        public double DotProduct(Vector2d v) => _x * v._x + _y * v._y;
        public Vector2d RotateBy(double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return new Vector2d(_x * c - _y * s, _x * s + _y * c);
        }
        /// <summary>Unsigned angle to v, in [0, π].</summary>
        public double GetAngleTo(Vector2d v) => Math.Abs(Math.Atan2(_x * v._y - _y * v._x, DotProduct(v)));
        public bool IsZeroLength() => IsZeroLength(Tolerance.Global);
        public bool IsZeroLength(Tolerance tol) => Length <= tol.EqualVector;
        public bool IsParallelTo(Vector2d v) => IsParallelTo(v, Tolerance.Global);
        public bool IsParallelTo(Vector2d v, Tolerance tol)
        {
            double l = Length * v.Length;
            return l > 0 && Math.Abs(_x * v._y - _y * v._x) / l <= tol.EqualVector;
        }
        public bool IsPerpendicularTo(Vector2d v) => IsPerpendicularTo(v, Tolerance.Global);
        public bool IsPerpendicularTo(Vector2d v, Tolerance tol)
        {
            double l = Length * v.Length;
            return l > 0 && Math.Abs(DotProduct(v)) / l <= tol.EqualVector;
        }
        public bool IsEqualTo(Vector2d v) => IsEqualTo(v, Tolerance.Global);
        public bool IsEqualTo(Vector2d v, Tolerance tol) => Subtract(v).Length <= tol.EqualVector;
        public double[] ToArray() => new[] { _x, _y };

        public static Vector2d operator +(Vector2d a, Vector2d b) => a.Add(b);
        public static Vector2d operator -(Vector2d a, Vector2d b) => a.Subtract(b);
        public static Vector2d operator -(Vector2d a) => a.Negate();
        public static Vector2d operator *(Vector2d v, double f) => v.MultiplyBy(f);
        public static Vector2d operator *(double f, Vector2d v) => v.MultiplyBy(f);
        public static Vector2d operator /(Vector2d v, double f) => v.DivideBy(f);
        public static bool operator ==(Vector2d a, Vector2d b) => a._x == b._x && a._y == b._y;
        public static bool operator !=(Vector2d a, Vector2d b) => !(a == b);

        public bool Equals(Vector2d v) => this == v;
        public override bool Equals(object obj) => obj is Vector2d v && this == v;
        public override int GetHashCode() => _x.GetHashCode() ^ (_y.GetHashCode() * 397);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", _x, _y);
    }

    public partial struct Vector3d : IEquatable<Vector3d>
    {
        private double _x, _y, _z;

        public Vector3d(double x, double y, double z) { _x = x; _y = y; _z = z; }
        public Vector3d(double[] xyz) : this(xyz[0], xyz[1], xyz[2]) { }

        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double X => _x;
        public double Y => _y;
        public double Z => _z;
        public double Length => Math.Sqrt(LengthSqrd);
        public double LengthSqrd => _x * _x + _y * _y + _z * _z;

        public Vector3d Add(Vector3d v) => new Vector3d(_x + v._x, _y + v._y, _z + v._z);
        public Vector3d Subtract(Vector3d v) => new Vector3d(_x - v._x, _y - v._y, _z - v._z);
        public Vector3d MultiplyBy(double f) => new Vector3d(_x * f, _y * f, _z * f);
        public Vector3d DivideBy(double f) => new Vector3d(_x / f, _y / f, _z / f);
        public Vector3d Negate() => new Vector3d(-_x, -_y, -_z);
        public Vector3d GetNormal() { double l = Length; return l == 0 ? this : DivideBy(l); }
        public double DotProduct(Vector3d v) => _x * v._x + _y * v._y + _z * v._z;
        public Vector3d CrossProduct(Vector3d v) =>
            new Vector3d(_y * v._z - _z * v._y, _z * v._x - _x * v._z, _x * v._y - _y * v._x);
        /// <summary>Unit vector perpendicular to this one, chosen by the arbitrary axis rule (the OCS X axis).</summary>
        public Vector3d GetPerpendicularVector()
        {
            Vector3d n = GetNormal();
            Vector3d w = Math.Abs(n._x) < 1.0 / 64 && Math.Abs(n._y) < 1.0 / 64 ? YAxis : ZAxis;
            return w.CrossProduct(n).GetNormal();
        }
        /// <summary>Unsigned angle to v, in [0, π].</summary>
        public double GetAngleTo(Vector3d v) => Math.Atan2(CrossProduct(v).Length, DotProduct(v));
        /// <summary>Angle to v counter-clockwise about refVec, in [0, 2π).</summary>
        public double GetAngleTo(Vector3d v, Vector3d refVec)
        {
            double a = GetAngleTo(v);
            return CrossProduct(v).DotProduct(refVec) < 0 ? Geo.Norm2Pi(2 * Math.PI - a) : a;
        }
        /// <summary>Angle of the projection onto the plane, from the plane's X axis about its normal, in [0, 2π).</summary>
        public double AngleOnPlane(Plane plane) =>
            Geo.Norm2Pi(Math.Atan2(DotProduct(plane.VAxis), DotProduct(plane.UAxis)));
        public Vector2d Convert2d(Plane plane) => new Vector2d(DotProduct(plane.UAxis), DotProduct(plane.VAxis));
        public Vector3d TransformBy(Matrix3d m) => m * this;
        public Vector3d RotateBy(double angle, Vector3d axis) => Matrix3d.Rotation(angle, axis, Point3d.Origin) * this;
        public bool IsUnitLength() => IsUnitLength(Tolerance.Global);
        public bool IsUnitLength(Tolerance tol) => Math.Abs(Length - 1) <= tol.EqualVector;
        public bool IsZeroLength() => IsZeroLength(Tolerance.Global);
        public bool IsZeroLength(Tolerance tol) => Length <= tol.EqualVector;
        public bool IsParallelTo(Vector3d v) => IsParallelTo(v, Tolerance.Global);
        public bool IsParallelTo(Vector3d v, Tolerance tol)
        {
            double l = Length * v.Length;
            return l > 0 && CrossProduct(v).Length / l <= tol.EqualVector;
        }
        public bool IsCodirectionalTo(Vector3d v) => IsCodirectionalTo(v, Tolerance.Global);
        public bool IsCodirectionalTo(Vector3d v, Tolerance tol) => IsParallelTo(v, tol) && DotProduct(v) > 0;
        public bool IsPerpendicularTo(Vector3d v) => IsPerpendicularTo(v, Tolerance.Global);
        public bool IsPerpendicularTo(Vector3d v, Tolerance tol)
        {
            double l = Length * v.Length;
            return l > 0 && Math.Abs(DotProduct(v)) / l <= tol.EqualVector;
        }
        public bool IsEqualTo(Vector3d v) => IsEqualTo(v, Tolerance.Global);
        public bool IsEqualTo(Vector3d v, Tolerance tol) => Subtract(v).Length <= tol.EqualVector;
        public double[] ToArray() => new[] { _x, _y, _z };

        public static Vector3d operator +(Vector3d a, Vector3d b) => a.Add(b);
        public static Vector3d operator -(Vector3d a, Vector3d b) => a.Subtract(b);
        public static Vector3d operator -(Vector3d a) => a.Negate();
        public static Vector3d operator *(Vector3d v, double f) => v.MultiplyBy(f);
        public static Vector3d operator *(double f, Vector3d v) => v.MultiplyBy(f);
        public static Vector3d operator /(Vector3d v, double f) => v.DivideBy(f);
        public static bool operator ==(Vector3d a, Vector3d b) => a._x == b._x && a._y == b._y && a._z == b._z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);

        public bool Equals(Vector3d v) => this == v;
        public override bool Equals(object obj) => obj is Vector3d v && this == v;
        public override int GetHashCode() => _x.GetHashCode() ^ (_y.GetHashCode() * 397) ^ (_z.GetHashCode() * 7919);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", _x, _y, _z);
    }

    public partial struct Scale3d : IEquatable<Scale3d>
    {
        private double _x, _y, _z;

        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { _x = x; _y = y; _z = z; }

        public double X => _x;
        public double Y => _y;
        public double Z => _z;
        public bool IsProportional() => _x == _y && _y == _z;
        public Scale3d MultiplyBy(double factor) => new Scale3d(_x * factor, _y * factor, _z * factor);
        public double[] ToArray() => new[] { _x, _y, _z };

        public static bool operator ==(Scale3d a, Scale3d b) => a._x == b._x && a._y == b._y && a._z == b._z;
        public static bool operator !=(Scale3d a, Scale3d b) => !(a == b);

        public bool Equals(Scale3d s) => this == s;
        public override bool Equals(object obj) => obj is Scale3d s && this == s;
        public override int GetHashCode() => _x.GetHashCode() ^ (_y.GetHashCode() * 397) ^ (_z.GetHashCode() * 7919);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", _x, _y, _z);
    }

    internal static class Geo
    {
        internal static double Norm2Pi(double a)
        {
            a %= 2 * Math.PI;
            if (a < 0) a += 2 * Math.PI;
            return a >= 2 * Math.PI ? 0 : a;
        }
    }
}
