// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): written for the SkaiTopas plug-in.
using System;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    /// <summary>4x4 homogeneous transform, row-major, applied to column vectors (p' = M·p).</summary>
    public partial struct Matrix3d : IEquatable<Matrix3d>
    {
        private double _m00, _m01, _m02, _m03, _m10, _m11, _m12, _m13, _m20, _m21, _m22, _m23, _m30, _m31, _m32, _m33;

        public Matrix3d(double[] data)
        {
            if (data == null || data.Length != 16) throw new ArgumentException("Matrix3d needs 16 values.");
            _m00 = data[0]; _m01 = data[1]; _m02 = data[2]; _m03 = data[3];
            _m10 = data[4]; _m11 = data[5]; _m12 = data[6]; _m13 = data[7];
            _m20 = data[8]; _m21 = data[9]; _m22 = data[10]; _m23 = data[11];
            _m30 = data[12]; _m31 = data[13]; _m32 = data[14]; _m33 = data[15];
        }

        public double[] ToArray() => new[] { _m00, _m01, _m02, _m03, _m10, _m11, _m12, _m13,
                                             _m20, _m21, _m22, _m23, _m30, _m31, _m32, _m33 };
        public double this[int row, int column] => ToArray()[row * 4 + column];

        public static Matrix3d Identity => new Matrix3d(new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
        public Vector3d Translation => new Vector3d(_m03, _m13, _m23);

        public static Matrix3d Displacement(Vector3d v) =>
            new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });

        /// <summary>Right-handed rotation by angle (radians) about axis through center.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            Vector3d u = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c;
            double x = u.X, y = u.Y, z = u.Z;
            var r = new Matrix3d(new double[] {
                t * x * x + c,     t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c,     t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c,     0,
                0, 0, 0, 1 });
            return Displacement(center.GetAsVector()) * r * Displacement(center.GetAsVector().Negate());
        }

        public static Matrix3d Scaling(double factor, Point3d center) =>
            new Matrix3d(new double[] { factor, 0, 0, center.X * (1 - factor), 0, factor, 0, center.Y * (1 - factor),
                                        0, 0, factor, center.Z * (1 - factor), 0, 0, 0, 1 });

        /// <summary>Maps the system (fromOrigin, fromX, fromY, fromZ) onto (toOrigin, toX, toY, toZ).</summary>
        public static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
                                                     Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis) =>
            Frame(toOrigin, toXAxis, toYAxis, toZAxis) * Frame(fromOrigin, fromXAxis, fromYAxis, fromZAxis).Inverse();

        public static Matrix3d PlaneToWorld(Vector3d normal) => PlaneToWorld(new Plane(Point3d.Origin, normal));
        public static Matrix3d PlaneToWorld(Plane plane) => Frame(plane.PointOnPlane, plane.UAxis, plane.VAxis, plane.Normal);
        public static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();
        public static Matrix3d WorldToPlane(Plane plane) => PlaneToWorld(plane).Inverse();

        private static Matrix3d Frame(Point3d o, Vector3d x, Vector3d y, Vector3d z) =>
            new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });

        public Matrix3d PreMultiplyBy(Matrix3d left) => left * this;
        public Matrix3d PostMultiplyBy(Matrix3d right) => this * right;

        public Matrix3d Inverse()
        {
            double[] a = ToArray(), r = Identity.ToArray();
            for (int col = 0; col < 4; col++)
            {
                int pivot = col;
                for (int i = col + 1; i < 4; i++)
                    if (Math.Abs(a[i * 4 + col]) > Math.Abs(a[pivot * 4 + col])) pivot = i;
                if (Math.Abs(a[pivot * 4 + col]) < 1e-300) throw new InvalidOperationException("Matrix3d is singular.");
                if (pivot != col)
                    for (int j = 0; j < 4; j++)
                    {
                        double t = a[col * 4 + j]; a[col * 4 + j] = a[pivot * 4 + j]; a[pivot * 4 + j] = t;
                        t = r[col * 4 + j]; r[col * 4 + j] = r[pivot * 4 + j]; r[pivot * 4 + j] = t;
                    }
                double d = a[col * 4 + col];
                for (int j = 0; j < 4; j++) { a[col * 4 + j] /= d; r[col * 4 + j] /= d; }
                for (int i = 0; i < 4; i++)
                {
                    if (i == col) continue;
                    double f = a[i * 4 + col];
                    if (f == 0) continue;
                    for (int j = 0; j < 4; j++) { a[i * 4 + j] -= f * a[col * 4 + j]; r[i * 4 + j] -= f * r[col * 4 + j]; }
                }
            }
            return new Matrix3d(r);
        }

        public double Determinant
        {
            get
            {
                double[] a = ToArray();
                double det = 1;
                for (int col = 0; col < 4; col++)
                {
                    int pivot = col;
                    for (int i = col + 1; i < 4; i++)
                        if (Math.Abs(a[i * 4 + col]) > Math.Abs(a[pivot * 4 + col])) pivot = i;
                    if (a[pivot * 4 + col] == 0) return 0;
                    if (pivot != col)
                    {
                        det = -det;
                        for (int j = 0; j < 4; j++) { double t = a[col * 4 + j]; a[col * 4 + j] = a[pivot * 4 + j]; a[pivot * 4 + j] = t; }
                    }
                    det *= a[col * 4 + col];
                    for (int i = col + 1; i < 4; i++)
                    {
                        double f = a[i * 4 + col] / a[col * 4 + col];
                        for (int j = col; j < 4; j++) a[i * 4 + j] -= f * a[col * 4 + j];
                    }
                }
                return det;
            }
        }

        public static Matrix3d operator *(Matrix3d left, Matrix3d right)
        {
            double[] a = left.ToArray(), b = right.ToArray(), r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i * 4 + j] = a[i * 4] * b[j] + a[i * 4 + 1] * b[4 + j] + a[i * 4 + 2] * b[8 + j] + a[i * 4 + 3] * b[12 + j];
            return new Matrix3d(r);
        }

        public static Point3d operator *(Matrix3d m, Point3d p)
        {
            double x = m._m00 * p.X + m._m01 * p.Y + m._m02 * p.Z + m._m03;
            double y = m._m10 * p.X + m._m11 * p.Y + m._m12 * p.Z + m._m13;
            double z = m._m20 * p.X + m._m21 * p.Y + m._m22 * p.Z + m._m23;
            double w = m._m30 * p.X + m._m31 * p.Y + m._m32 * p.Z + m._m33;
            return w == 1 || w == 0 ? new Point3d(x, y, z) : new Point3d(x / w, y / w, z / w);
        }

        public static Vector3d operator *(Matrix3d m, Vector3d v) => new Vector3d(
            m._m00 * v.X + m._m01 * v.Y + m._m02 * v.Z,
            m._m10 * v.X + m._m11 * v.Y + m._m12 * v.Z,
            m._m20 * v.X + m._m21 * v.Y + m._m22 * v.Z);

        public static bool operator ==(Matrix3d a, Matrix3d b) => a.Equals(b);
        public static bool operator !=(Matrix3d a, Matrix3d b) => !a.Equals(b);
        public bool IsEqualTo(Matrix3d m) => IsEqualTo(m, Tolerance.Global);
        public bool IsEqualTo(Matrix3d m, Tolerance tol)
        {
            double[] a = ToArray(), b = m.ToArray();
            for (int i = 0; i < 16; i++)
                if (Math.Abs(a[i] - b[i]) > tol.EqualVector) return false;
            return true;
        }

        public bool Equals(Matrix3d m)
        {
            double[] a = ToArray(), b = m.ToArray();
            for (int i = 0; i < 16; i++)
                if (a[i] != b[i]) return false;
            return true;
        }
        public override bool Equals(object obj) => obj is Matrix3d m && Equals(m);
        public override int GetHashCode()
        {
            int h = 17;
            foreach (double d in ToArray()) h = h * 31 + d.GetHashCode();
            return h;
        }
        public override string ToString()
        {
            double[] a = ToArray();
            var rows = new string[4];
            for (int i = 0; i < 4; i++)
                rows[i] = string.Format(CultureInfo.InvariantCulture, "({0},{1},{2},{3})", a[i * 4], a[i * 4 + 1], a[i * 4 + 2], a[i * 4 + 3]);
            return "(" + string.Join(",", rows) + ")";
        }
    }

    /// <summary>Plane through a point with a normal; its X axis follows the arbitrary axis rule (as the OCS).</summary>
    public partial class Plane : Entity3d
    {
        private Point3d _origin;
        private Vector3d _normal = Vector3d.ZAxis;

        public Plane() { }
        public Plane(Point3d origin, Vector3d normal)
        {
            if (normal.IsZeroLength()) throw new ArgumentException("Plane normal is zero.");
            _origin = origin;
            _normal = normal.GetNormal();
        }

        public Point3d PointOnPlane => _origin;
        public Vector3d Normal => _normal;
        internal Vector3d UAxis => _normal.GetPerpendicularVector();
        internal Vector3d VAxis => _normal.CrossProduct(UAxis);
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct CoordinateSystem3d
    {
        Point3d _origin;
        Vector3d _xAxis, _yAxis;
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis) { _origin = origin; _xAxis = xAxis; _yAxis = yAxis; }
        public Point3d Origin => _origin;
        public Vector3d Xaxis => _xAxis;
        public Vector3d Yaxis => _yAxis;
        public Vector3d Zaxis => _xAxis.CrossProduct(_yAxis).GetNormal();
    }
}
