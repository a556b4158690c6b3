// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// Line, Arc, Circle, Ellipse, Spline and DBPoint.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    // Parameter = distance from the start point.
    public partial class Line : Curve
    {
        internal Point3d _start, _end;

        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { _start = pointer1; _end = pointer2; }

        public override Point3d StartPoint { get => _start; set { Touch(); _start = value; } }
        public override Point3d EndPoint { get => _end; set { Touch(); _end = value; } }
        public double Length => _start.DistanceTo(_end);

        internal override List<CurveSeg> Path() => new List<CurveSeg> { CurveSeg.Line(_start, _end) };
        internal override double ToParam(int i, double t) => t * Length;
        internal override void FromParam(double param, int count, out int i, out double t) { i = 0; double l = Length; t = l == 0 ? 0 : param / l; }

        public override void TransformBy(Matrix3d transform) { Touch(); _start = transform * _start; _end = transform * _end; }

        internal override Curve SubCurve(double from, double to)
        {
            var c = (Line)Clone();
            c._start = GetPointAtParameter(from); c._end = GetPointAtParameter(to);
            return c;
        }
    }

    // Parameter = angle in the arc's plane (from StartAngle to EndAngle, counter-clockwise about Normal).
    public partial class Arc : Curve
    {
        internal Point3d _center;
        internal Vector3d _normal = Vector3d.ZAxis;
        internal double _radius, _startAngle, _endAngle;

        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) : this(center, Vector3d.ZAxis, radius, startAngle, endAngle) { }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle)
        {
            _center = center; _normal = normal.GetNormal(); _radius = radius;
            _startAngle = Ocs.Norm2Pi(startAngle); _endAngle = Ocs.Norm2Pi(endAngle);
        }

        public Point3d Center { get => _center; set { Touch(); _center = value; } }
        public Vector3d Normal { get => _normal; set { Touch(); _normal = value.GetNormal(); } }
        public double Radius { get => _radius; set { Touch(); _radius = value; } }
        public double StartAngle { get => _startAngle; set { Touch(); _startAngle = Ocs.Norm2Pi(value); } }
        public double EndAngle { get => _endAngle; set { Touch(); _endAngle = Ocs.Norm2Pi(value); } }
        public double TotalAngle { get { double s = Ocs.Norm2Pi(_endAngle - _startAngle); return s == 0 ? 2 * Math.PI : s; } }
        public double Length => _radius * TotalAngle;

        internal override List<CurveSeg> Path()
            => new List<CurveSeg> { CurveSeg.Arc(_center, _normal, Ocs.VecToWcs(new Vector2d(Math.Cos(_startAngle), Math.Sin(_startAngle)), _normal), _radius, TotalAngle) };
        internal override double ToParam(int i, double t) => _startAngle + t * TotalAngle;
        internal override void FromParam(double param, int count, out int i, out double t) { i = 0; t = (param - _startAngle) / TotalAngle; }

        public override void TransformBy(Matrix3d transform)
        {
            Point3d s = transform * StartPoint, e = transform * EndPoint;
            Touch();
            if (Ocs.Det(transform) < 0) { Point3d x = s; s = e; e = x; }
            _radius *= Ocs.Scale(transform, _normal);
            _normal = (transform * _normal).GetNormal();
            _center = transform * _center;
            _startAngle = Ocs.AngleInOcs(_center.GetVectorTo(s), _normal);
            _endAngle = Ocs.AngleInOcs(_center.GetVectorTo(e), _normal);
        }

        internal override Curve SubCurve(double from, double to)
        {
            var c = (Arc)Clone();
            c._startAngle = Ocs.Norm2Pi(from); c._endAngle = Ocs.Norm2Pi(to);
            return c;
        }
    }

    // Parameter = angle from the plane's X axis, 0 to 2π.
    public partial class Circle : Curve
    {
        internal Point3d _center;
        internal Vector3d _normal = Vector3d.ZAxis;
        internal double _radius;

        public Circle() { }
        public Circle(Point3d center, Vector3d normal, double radius) { _center = center; _normal = normal.GetNormal(); _radius = radius; }

        public Point3d Center { get => _center; set { Touch(); _center = value; } }
        public Vector3d Normal { get => _normal; set { Touch(); _normal = value.GetNormal(); } }
        public double Radius { get => _radius; set { Touch(); _radius = value; } }
        public double Diameter { get => 2 * _radius; set { Touch(); _radius = value / 2; } }
        public override bool Closed { get => true; set => base.Closed = value; }

        internal override List<CurveSeg> Path() => new List<CurveSeg> { CurveSeg.Arc(_center, _normal, Ocs.XAxis(_normal), _radius, 2 * Math.PI) };
        internal override double ToParam(int i, double t) => t * 2 * Math.PI;
        internal override void FromParam(double param, int count, out int i, out double t) { i = 0; t = param / (2 * Math.PI); }

        public override void TransformBy(Matrix3d transform)
        {
            Touch();
            _radius *= Ocs.Scale(transform, _normal);
            _normal = (transform * _normal).GetNormal();
            _center = transform * _center;
        }

        internal override Curve SubCurve(double from, double to)
        {
            var arc = new Arc(_center, _normal, _radius, from, to);
            arc.SetPropertiesFrom(this);
            return arc;
        }
    }

    // Parameter u: Center + MajorAxis cos u + MinorAxis sin u.
    public partial class Ellipse : Curve
    {
        internal Point3d _center;
        internal Vector3d _normal = Vector3d.ZAxis, _major = Vector3d.XAxis;
        internal double _ratio = 1, _startParam, _endParam = 2 * Math.PI;

        public Ellipse() { }
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
            if (!(radiusRatio > 0 && radiusRatio <= 1 + 1e-9) || majorAxis.Length == 0 || unitNormal.Length == 0)
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            _center = center; _normal = unitNormal.GetNormal(); _major = majorAxis; _ratio = Math.Min(1, radiusRatio);
            _startParam = ParamOfAngle(startAngle);
            _endParam = Ocs.Norm2Pi(endAngle - startAngle) == 0 ? _startParam + 2 * Math.PI : ParamOfAngle(endAngle);
            if (_endParam <= _startParam) _endParam += 2 * Math.PI;
        }

        double ParamOfAngle(double a) => Ocs.Norm2Pi(Math.Atan2(Math.Sin(a), _ratio * Math.Cos(a)));

        public Point3d Center { get => _center; set { Touch(); _center = value; } }
        public Vector3d Normal => _normal;
        public Vector3d MajorAxis => _major;
        public Vector3d MinorAxis => _normal.CrossProduct(_major) * _ratio;
        public double RadiusRatio { get => _ratio; set { Touch(); _ratio = value; } }
        public override double StartParam => _startParam;
        public override double EndParam => _endParam;
        public override bool Closed { get => _endParam - _startParam >= 2 * Math.PI - 1e-12; set => base.Closed = value; }

        Point3d At(double u) => _center + _major * Math.Cos(u) + MinorAxis * Math.Sin(u);
        int Pieces => Math.Max(8, (int)Math.Ceiling(64 * (_endParam - _startParam) / (2 * Math.PI)));

        internal override List<CurveSeg> Path()
        {
            int k = Pieces;
            var path = new List<CurveSeg>();
            for (int i = 0; i < k; i++) path.Add(CurveSeg.Line(At(ToParam(i, 0)), At(ToParam(i, 1))));
            return path;
        }
        internal override double ToParam(int i, double t) => _startParam + (i + t) * (_endParam - _startParam) / Pieces;
        internal override void FromParam(double param, int count, out int i, out double t)
        {
            double x = (param - _startParam) / (_endParam - _startParam) * count;
            i = Math.Max(0, Math.Min(count - 1, (int)Math.Floor(x))); t = x - i;
        }

        public override Point3d GetPointAtParameter(double value)
        {
            if (value < _startParam - 1e-9 || value > _endParam + 1e-9) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            return At(value);
        }
        public override Vector3d GetFirstDerivative(double value) => _major * -Math.Sin(value) + MinorAxis * Math.Cos(value);
        public override double Area { get { double du = _endParam - _startParam; return _major.Length * MinorAxis.Length / 2 * (du - Math.Sin(du)); } }

        public override Extents3d GeometricExtents
        {
            get
            {
                var pts = new List<Point3d> { At(_startParam), At(_endParam) };
                Vector3d mj = _major, mn = MinorAxis;
                foreach (Func<Vector3d, double> axis in new Func<Vector3d, double>[] { v => v.X, v => v.Y, v => v.Z })
                    for (int k = -4; k <= 4; k++)
                    {
                        double u = Math.Atan2(axis(mn), axis(mj)) + k * Math.PI;
                        if (u > _startParam && u < _endParam) pts.Add(At(u));
                    }
                return Bounds(pts);
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            Vector3d mn = transform * MinorAxis;
            Touch();
            _center = transform * _center;
            _major = transform * _major;
            _normal = (transform * _normal).GetNormal();
            _ratio = mn.Length / _major.Length;
        }
    }

    // NURBS curve (from Curve.CreateFromGeCurve); parameter = knot value.
    public partial class Spline : Curve
    {
        internal int _degree;
        internal List<double> _knots = new List<double>();
        internal List<Point3d> _points = new List<Point3d>();
        internal List<double> _weights;
        internal bool _periodic;

        public Spline() { }

        public override double StartParam => _knots[_degree];
        public override double EndParam => _knots[_points.Count];
        public override bool Closed { get => _points.Count > 1 && At(StartParam).DistanceTo(At(EndParam)) <= OnTolerance(At(StartParam)); set => base.Closed = value; }

        // de Boor's algorithm in homogeneous coordinates.
        Point3d At(double u)
        {
            int p = _degree, n = _points.Count;
            u = Math.Max(_knots[p], Math.Min(_knots[n], u));
            int s = p;
            while (s < n - 1 && _knots[s + 1] <= u) s++;
            var d = new double[p + 1, 4];
            for (int j = 0; j <= p; j++)
            {
                Point3d c = _points[s - p + j];
                double w = _weights == null ? 1 : _weights[s - p + j];
                d[j, 0] = c.X * w; d[j, 1] = c.Y * w; d[j, 2] = c.Z * w; d[j, 3] = w;
            }
            for (int r = 1; r <= p; r++)
                for (int j = p; j >= r; j--)
                {
                    double k0 = _knots[j + s - p], k1 = _knots[j + 1 + s - r];
                    double a = k1 == k0 ? 0 : (u - k0) / (k1 - k0);
                    for (int c = 0; c < 4; c++) d[j, c] = (1 - a) * d[j - 1, c] + a * d[j, c];
                }
            return new Point3d(d[p, 0] / d[p, 3], d[p, 1] / d[p, 3], d[p, 2] / d[p, 3]);
        }

        List<double> Samples()
        {
            var ps = new List<double> { StartParam };
            for (int j = _degree; j < _points.Count; j++)
            {
                double k0 = _knots[j], k1 = _knots[j + 1];
                if (k1 <= k0) continue;
                int m = _degree <= 1 ? 1 : 32;
                for (int i = 1; i <= m; i++) ps.Add(k0 + (k1 - k0) * i / m);
            }
            return ps;
        }

        internal override List<CurveSeg> Path()
        {
            List<double> ps = Samples();
            var path = new List<CurveSeg>();
            for (int i = 0; i + 1 < ps.Count; i++) path.Add(CurveSeg.Line(At(ps[i]), At(ps[i + 1])));
            return path;
        }
        internal override double ToParam(int i, double t) { List<double> ps = Samples(); return ps[i] + t * (ps[i + 1] - ps[i]); }
        internal override void FromParam(double param, int count, out int i, out double t)
        {
            List<double> ps = Samples();
            i = 0;
            while (i < count - 1 && ps[i + 1] <= param) i++;
            t = (param - ps[i]) / (ps[i + 1] - ps[i]);
        }

        public override Point3d GetPointAtParameter(double value)
        {
            if (value < StartParam - 1e-9 || value > EndParam + 1e-9) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            return At(value);
        }

        public override void TransformBy(Matrix3d transform)
        {
            Touch();
            for (int i = 0; i < _points.Count; i++) _points[i] = transform * _points[i];
        }
    }

    public partial class DBPoint : Entity
    {
        internal Point3d _position;
        internal Vector3d _normal = Vector3d.ZAxis;
        internal double _thickness, _ecsRotation;

        public DBPoint() { }
        public DBPoint(Point3d position) { _position = position; }

        public Point3d Position { get => _position; set { Touch(); _position = value; } }
        public Vector3d Normal { get => _normal; set { Touch(); _normal = value.GetNormal(); } }
        public double Thickness { get => _thickness; set { Touch(); _thickness = value; } }
        public double EcsRotation { get => _ecsRotation; set { Touch(); _ecsRotation = value; } }

        public override Extents3d GeometricExtents => new Extents3d(_position, _position);
        public override void TransformBy(Matrix3d transform)
        {
            Touch();
            _position = transform * _position;
            _normal = (transform * _normal).GetNormal();
        }
    }
}
