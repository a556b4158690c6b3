// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): written for the SkaiTopas plug-in.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public abstract partial class Entity3d : IDisposable
    {
        /// <summary>
        /// Dispose does nothing in this stub, unlike AutoCAD, where it releases the native geometry
        /// object behind the managed wrapper; so these objects hold no unmanaged state, and a
        /// disposed one can still be used here.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>Parametric 3d curve: every curve maps its interval [start, end] to points.</summary>
    public abstract partial class Curve3d : Entity3d
    {
        internal abstract double StartParam { get; }
        internal abstract double EndParam { get; }

        public abstract Point3d EvaluatePoint(double param);
        public Point3d StartPoint => EvaluatePoint(StartParam);
        public Point3d EndPoint => EvaluatePoint(EndParam);
        public Interval GetInterval() => new Interval(StartParam, EndParam, Tolerance.Global.EqualPoint);

        /// <summary>numSample points evenly spaced in parameter, both ends included.</summary>
        public Point3d[] GetSamplePoints(int numSample)
        {
            if (numSample <= 1) return new[] { StartPoint };
            var result = new Point3d[numSample];
            for (int i = 0; i < numSample; i++)
                result[i] = EvaluatePoint(i == numSample - 1 ? EndParam : StartParam + (EndParam - StartParam) * i / (numSample - 1));
            return result;
        }

        public virtual PointOnCurve3d GetClosestPointTo(Point3d point)
        {
            double t = Numeric.ClosestParam(StartParam, EndParam, u => EvaluatePoint(u).ToArray(), point.ToArray());
            return new PointOnCurve3d(this, t, EvaluatePoint(t));
        }

        public virtual double GetParameterOf(Point3d point) => GetClosestPointTo(point).Parameter;
        public bool IsOn(Point3d point) => IsOn(point, Tolerance.Global);
        public bool IsOn(Point3d point, Tolerance tol) => GetClosestPointTo(point).Point.DistanceTo(point) <= tol.EqualPoint;
        public virtual double GetLength(double fromParameter, double toParameter) =>
            Numeric.Length(fromParameter, toParameter, (a, b) => EvaluatePoint(a).DistanceTo(EvaluatePoint(b)));

        /// <summary>Tangent line at the curve point nearest to point; Direction is the unit tangent in the curve's direction.</summary>
        public Line3d GetTangent(Point3d point)
        {
            double t = GetParameterOf(point), h = Math.Max(1e-7, Math.Abs(EndParam - StartParam) * 1e-7);
            double a = Math.Max(StartParam, t - h), b = Math.Min(EndParam, t + h);
            return new Line3d(EvaluatePoint(t), EvaluatePoint(a).GetVectorTo(EvaluatePoint(b)));
        }
    }

    public partial class PointOnCurve3d
    {
        private Curve3d _curve;
        private double _parameter;
        private Point3d _point;

        internal PointOnCurve3d(Curve3d curve, double parameter, Point3d point)
        {
            _curve = curve; _parameter = parameter; _point = point;
        }

        public Curve3d Curve => _curve;
        public double Parameter => _parameter;
        public Point3d Point => _point;
    }

    public partial class Interval
    {
        private double _lower, _upper, _tolerance;

        public Interval() { }
        public Interval(double lowerBound, double upperBound, double tolerance)
        {
            _lower = lowerBound; _upper = upperBound; _tolerance = tolerance;
        }

        public double LowerBound => _lower;
        public double UpperBound => _upper;
        public double Length => _upper - _lower;
    }

    /// <summary>Unbounded line through PointOnLine along Direction (unit).</summary>
    public partial class Line3d : Entity3d
    {
        private Point3d _point;
        private Vector3d _direction = Vector3d.XAxis;

        public Line3d() { }
        public Line3d(Point3d point, Vector3d vector) { _point = point; _direction = vector.GetNormal(); }

        public Point3d PointOnLine => _point;
        public Vector3d Direction => _direction;
    }

    /// <summary>Segment from StartPoint (parameter 0) to EndPoint (parameter 1).</summary>
    public partial class LineSegment3d : Curve3d
    {
        private Point3d _start, _end;

        public LineSegment3d() : this(Point3d.Origin, new Point3d(1, 0, 0)) { }
        public LineSegment3d(Point3d point1, Point3d point2) { _start = point1; _end = point2; }
        public LineSegment3d(Point3d point, Vector3d vector) : this(point, point + vector) { }

        internal override double StartParam => 0;
        internal override double EndParam => 1;
        public Point3d MidPoint => new Point3d((_start.X + _end.X) / 2, (_start.Y + _end.Y) / 2, (_start.Z + _end.Z) / 2);
        public double Length => _start.DistanceTo(_end);
        public Vector3d Direction => _start.GetVectorTo(_end).GetNormal();

        public override Point3d EvaluatePoint(double param) => _start + _start.GetVectorTo(_end) * param;

        public override double GetParameterOf(Point3d point)
        {
            Vector3d d = _start.GetVectorTo(_end);
            double l2 = d.LengthSqrd;
            return l2 == 0 ? 0 : _start.GetVectorTo(point).DotProduct(d) / l2;
        }

        public override PointOnCurve3d GetClosestPointTo(Point3d point)
        {
            double t = Math.Max(0, Math.Min(1, GetParameterOf(point)));
            return new PointOnCurve3d(this, t, EvaluatePoint(t));
        }

        public override double GetLength(double fromParameter, double toParameter) => Math.Abs(toParameter - fromParameter) * Length;

        public LineSegment3d TransformBy(Matrix3d m)
        {
            _start = m * _start;
            _end = m * _end;
            return this;
        }
    }

    /// <summary>
    /// Circular arc in the plane through Center with Normal: the point at angle a is
    /// Center + Radius·(cos a·ReferenceVector + sin a·(Normal × ReferenceVector)), a from StartAngle to EndAngle.
    /// </summary>
    public partial class CircularArc3d : Curve3d
    {
        private Point3d _center;
        private Vector3d _normal = Vector3d.ZAxis, _refVec = Vector3d.XAxis;
        private double _radius = 1, _startAngle, _endAngle = 2 * Math.PI;

        public CircularArc3d() { }
        public CircularArc3d(Point3d center, Vector3d normal, double radius)
            : this(center, normal, normal.GetPerpendicularVector(), radius, 0, 2 * Math.PI) { }
        public CircularArc3d(Point3d center, Vector3d normal, Vector3d referenceVector, double radius, double startAngle, double endAngle)
        {
            _center = center;
            _normal = normal.GetNormal();
            _refVec = (referenceVector - _normal * referenceVector.DotProduct(_normal)).GetNormal();
            _radius = radius; _startAngle = startAngle; _endAngle = endAngle;
        }

        /// <summary>Arc through three points: starts at startPoint (angle 0), normal by the turn of the points.</summary>
        public CircularArc3d(Point3d startPoint, Point3d point, Point3d endPoint)
        {
            Vector3d a = point.GetVectorTo(startPoint), b = point.GetVectorTo(endPoint);
            Vector3d axb = a.CrossProduct(b);
            double den = 2 * axb.LengthSqrd;
            if (den == 0) throw new ArgumentException("CircularArc3d points are collinear.");
            _center = point + (b * a.LengthSqrd - a * b.LengthSqrd).CrossProduct(axb) / den;
            _normal = startPoint.GetVectorTo(point).CrossProduct(point.GetVectorTo(endPoint)).GetNormal();
            Vector3d s = _center.GetVectorTo(startPoint);
            _radius = s.Length;
            _refVec = s.GetNormal();
            _startAngle = 0;
            _endAngle = AngleOf(endPoint);
            if (_endAngle == 0) _endAngle = 2 * Math.PI;
        }

        private double AngleOf(Point3d point)
        {
            Vector3d v = _center.GetVectorTo(point);
            return Geo.Norm2Pi(Math.Atan2(v.DotProduct(_normal.CrossProduct(_refVec)), v.DotProduct(_refVec)));
        }

        internal override double StartParam => _startAngle;
        internal override double EndParam => _endAngle;
        public Point3d Center => _center;
        public Vector3d Normal => _normal;
        public Vector3d ReferenceVector => _refVec;
        public double Radius => _radius;
        public double StartAngle => _startAngle;
        public double EndAngle => _endAngle;

        public override Point3d EvaluatePoint(double param) =>
            _center + (_refVec * Math.Cos(param) + _normal.CrossProduct(_refVec) * Math.Sin(param)) * _radius;

        /// <summary>Angle of the point's projection about Normal, in [StartAngle, StartAngle + 2π).</summary>
        public override double GetParameterOf(Point3d point) => _startAngle + Geo.Norm2Pi(AngleOf(point) - _startAngle);

        public override PointOnCurve3d GetClosestPointTo(Point3d point)
        {
            Vector3d v = _center.GetVectorTo(point);
            double t = _startAngle;
            if (!(v - _normal * v.DotProduct(_normal)).IsZeroLength())
            {
                t = GetParameterOf(point);
                if (t > _endAngle)
                    t = EvaluatePoint(_startAngle).DistanceTo(point) <= EvaluatePoint(_endAngle).DistanceTo(point) ? _startAngle : _endAngle;
            }
            return new PointOnCurve3d(this, t, EvaluatePoint(t));
        }

        public override double GetLength(double fromParameter, double toParameter) => Math.Abs(toParameter - fromParameter) * _radius;

        /// <summary>Applies a similarity transform (move, rotate, uniform scale, mirror) to the arc.</summary>
        public CircularArc3d TransformBy(Matrix3d m)
        {
            Vector3d u = m * _refVec, v = m * _normal.CrossProduct(_refVec);
            _center = m * _center;
            _radius *= u.Length;
            _refVec = u.GetNormal();
            _normal = _refVec.CrossProduct(v.GetNormal()).GetNormal();
            return this;
        }
    }

    /// <summary>Non-uniform rational B-spline in space.</summary>
    public partial class NurbCurve3d : Curve3d
    {
        private int _degree;
        private double[] _knots;
        private Point3d[] _points;
        private double[] _weights;
        private bool _periodic;

        public NurbCurve3d() { }
        public NurbCurve3d(int degree, KnotCollection knots, Point3dCollection controlPoints, bool isPeriodic)
            : this(degree, knots, controlPoints, null, isPeriodic) { }
        public NurbCurve3d(int degree, KnotCollection knots, Point3dCollection controlPoints, DoubleCollection weights, bool isPeriodic)
        {
            _degree = degree;
            _knots = new List<double>(knots).ToArray();
            _points = new List<Point3d>(controlPoints).ToArray();
            _weights = weights == null || weights.Count == 0 ? null : new List<double>(weights).ToArray();
            _periodic = isPeriodic;
            if (_knots.Length != _points.Length + degree + 1)
                throw new ArgumentException("NurbCurve3d needs control points + degree + 1 knots.");
        }

        internal override double StartParam => _knots[_degree];
        internal override double EndParam => _knots[_knots.Length - _degree - 1];
        public int Degree => _degree;
        public KnotCollection Knots => new KnotCollection(_knots);
        public int NumControlPoints => _points.Length;
        public Point3d GetControlPointAt(int index) => _points[index];
        public int NumWeights => _weights == null ? 0 : _weights.Length;
        public double GetWeightAt(int index) => _weights[index];
        public bool IsRational => _weights != null;
        public bool IsPeriodic(out double period)
        {
            period = _periodic ? EndParam - StartParam : 0;
            return _periodic;
        }

        public override Point3d EvaluatePoint(double param)
        {
            double[] p = Numeric.DeBoor(_degree, _knots, _weights, _points.Length,
                                        i => new[] { _points[i].X, _points[i].Y, _points[i].Z }, param);
            return new Point3d(p[0], p[1], p[2]);
        }
    }

    internal static class Numeric
    {
        /// <summary>
        /// Parameter in [start, end] of the curve point nearest to target: coarse sampling, then bisection on
        /// (C(t) - target)·C'(t) where it changes sign, else golden-section search on the distance.
        /// </summary>
        internal static double ClosestParam(double start, double end, Func<double, double[]> curve, double[] target)
        {
            Func<double, double> dist = t =>
            {
                double[] c = curve(t);
                double sum = 0;
                for (int k = 0; k < c.Length; k++) sum += (c[k] - target[k]) * (c[k] - target[k]);
                return sum;
            };
            const int n = 256;
            int best = 0;
            double bestD = double.MaxValue;
            for (int i = 0; i <= n; i++)
            {
                double d = dist(start + (end - start) * i / n);
                if (d < bestD) { bestD = d; best = i; }
            }
            double a = start + (end - start) * Math.Max(0, best - 1) / n, b = start + (end - start) * Math.Min(n, best + 1) / n;
            double h = Math.Abs(end - start) * 1e-7;
            Func<double, double> slope = t =>
            {
                double[] c = curve(t), p = curve(Math.Min(end, t + h)), m = curve(Math.Max(start, t - h));
                double sum = 0;
                for (int k = 0; k < c.Length; k++) sum += (c[k] - target[k]) * (p[k] - m[k]);
                return sum;
            };
            double ga = slope(a), gb = slope(b);
            if (ga < 0 && gb > 0)
            {
                for (int k = 0; k < 200 && b - a > 0; k++)
                {
                    double mid = (a + b) / 2;
                    if (mid <= a || mid >= b) break;
                    if (slope(mid) < 0) a = mid; else b = mid;
                }
                return dist(a) <= dist(b) ? a : b;
            }
            double g = (Math.Sqrt(5) - 1) / 2;
            for (int k = 0; k < 200 && b - a > 1e-15 * Math.Max(1, Math.Abs(a)); k++)
            {
                double c = b - g * (b - a), e = a + g * (b - a);
                if (dist(c) <= dist(e)) b = e; else a = c;
            }
            double t0 = (a + b) / 2;
            return dist(start) < dist(t0) ? start : dist(end) < dist(t0) ? end : t0;
        }

        /// <summary>Arc length between two parameters: chord sums over 512 and 1024 pieces, Richardson-extrapolated.</summary>
        internal static double Length(double from, double to, Func<double, double, double> chord)
        {
            double coarse = 0, fine = 0;
            for (int i = 0; i < 1024; i++)
            {
                fine += chord(from + (to - from) * i / 1024, from + (to - from) * (i + 1) / 1024);
                if (i % 2 == 0) coarse += chord(from + (to - from) * i / 1024, from + (to - from) * (i + 2) / 1024);
            }
            return (4 * fine - coarse) / 3;
        }

        /// <summary>De Boor evaluation of a (rational) B-spline; the parameter is clamped to the knot domain.</summary>
        internal static double[] DeBoor(int p, double[] knots, double[] weights, int count, Func<int, double[]> point, double t)
        {
            double lo = knots[p], hi = knots[count];
            t = Math.Max(lo, Math.Min(hi, t));
            int span = p;
            while (span < count - 1 && t >= knots[span + 1]) span++;
            int dim = point(0).Length;
            var d = new double[p + 1][];
            for (int j = 0; j <= p; j++)
            {
                int i = span - p + j;
                double w = weights == null ? 1 : weights[i];
                double[] c = point(i);
                d[j] = new double[dim + 1];
                for (int k = 0; k < dim; k++) d[j][k] = c[k] * w;
                d[j][dim] = w;
            }
            for (int r = 1; r <= p; r++)
                for (int j = p; j >= r; j--)
                {
                    int i = span - p + j;
                    double den = knots[i + p - r + 1] - knots[i];
                    double alpha = den == 0 ? 0 : (t - knots[i]) / den;
                    for (int k = 0; k <= dim; k++) d[j][k] = (1 - alpha) * d[j - 1][k] + alpha * d[j][k];
                }
            var result = new double[dim];
            for (int k = 0; k < dim; k++) result[k] = d[p][k] / d[p][dim];
            return result;
        }
    }
}
