// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.Geometry): written for the SkaiTopas plug-in.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Geometry
{
    public abstract partial class Entity2d : IDisposable
    {
        /// <summary>
        /// Dispose is empty here, unlike AutoCAD, where Entity2d wraps a native geometry object
        /// that Dispose releases; this stub holds no unmanaged state.
        /// </summary>
        public void Dispose() { }
    }

    /// <summary>Parametric 2d curve: every curve maps its interval [start, end] to points.</summary>
    public abstract partial class Curve2d : Entity2d
    {
        internal abstract double StartParam { get; }
        internal abstract double EndParam { get; }

        public abstract Point2d EvaluatePoint(double param);
        public Point2d StartPoint => EvaluatePoint(StartParam);
        public Point2d EndPoint => EvaluatePoint(EndParam);
        public Interval GetInterval() => new Interval(StartParam, EndParam, Tolerance.Global.EqualPoint);

        /// <summary>numSample points evenly spaced in parameter, both ends included.</summary>
        public Point2d[] GetSamplePoints(int numSample)
        {
            if (numSample <= 1) return new[] { StartPoint };
            var result = new Point2d[numSample];
            for (int i = 0; i < numSample; i++)
                result[i] = EvaluatePoint(i == numSample - 1 ? EndParam : StartParam + (EndParam - StartParam) * i / (numSample - 1));
            return result;
        }

        public virtual PointOnCurve2d GetClosestPointTo(Point2d point)
        {
            double t = Numeric.ClosestParam(StartParam, EndParam, u => EvaluatePoint(u).ToArray(), point.ToArray());
            return new PointOnCurve2d(this, t, EvaluatePoint(t));
        }

        public virtual double GetParameterOf(Point2d point) => GetClosestPointTo(point).Parameter;
        public bool IsOn(Point2d point) => IsOn(point, Tolerance.Global);
        public bool IsOn(Point2d point, Tolerance tol) => GetClosestPointTo(point).Point.GetDistanceTo(point) <= tol.EqualPoint;
        public virtual double GetLength(double fromParameter, double toParameter) =>
            Numeric.Length(fromParameter, toParameter, (a, b) => EvaluatePoint(a).GetDistanceTo(EvaluatePoint(b)));
    }

    public partial class PointOnCurve2d
    {
        private Curve2d _curve;
        private double _parameter;
        private Point2d _point;

        internal PointOnCurve2d(Curve2d curve, double parameter, Point2d point)
        {
            _curve = curve; _parameter = parameter; _point = point;
        }

        public Curve2d Curve => _curve;
        public double Parameter => _parameter;
        public Point2d Point => _point;
    }

    /// <summary>Segment from StartPoint (parameter 0) to EndPoint (parameter 1).</summary>
    public partial class LineSegment2d : Curve2d
    {
        private Point2d _start, _end;

        public LineSegment2d() : this(Point2d.Origin, new Point2d(1, 0)) { }
        public LineSegment2d(Point2d point1, Point2d point2) { _start = point1; _end = point2; }
        public LineSegment2d(Point2d point, Vector2d vector) : this(point, point + vector) { }

        internal override double StartParam => 0;
        internal override double EndParam => 1;
        public Point2d MidPoint => new Point2d((_start.X + _end.X) / 2, (_start.Y + _end.Y) / 2);
        public double Length => _start.GetDistanceTo(_end);
        public Vector2d Direction => _start.GetVectorTo(_end).GetNormal();

        public override Point2d EvaluatePoint(double param) => _start + _start.GetVectorTo(_end) * param;

        public override double GetParameterOf(Point2d point)
        {
            Vector2d d = _start.GetVectorTo(_end);
            double l2 = d.LengthSqrd;
            return l2 == 0 ? 0 : _start.GetVectorTo(point).DotProduct(d) / l2;
        }

        public override PointOnCurve2d GetClosestPointTo(Point2d point)
        {
            double t = Math.Max(0, Math.Min(1, GetParameterOf(point)));
            return new PointOnCurve2d(this, t, EvaluatePoint(t));
        }

        public override double GetLength(double fromParameter, double toParameter) => Math.Abs(toParameter - fromParameter) * Length;

        public Point2d[] IntersectWith(LineSegment2d line) => IntersectWith(line, Tolerance.Global);

        /// <summary>The crossing point of two segments, or null when they miss, are parallel or overlap.</summary>
        public Point2d[] IntersectWith(LineSegment2d line, Tolerance tol)
        {
            Vector2d d1 = _start.GetVectorTo(_end), d2 = line._start.GetVectorTo(line._end);
            double den = d1.X * d2.Y - d1.Y * d2.X;
            if (d1.Length == 0 || d2.Length == 0 || Math.Abs(den) <= tol.EqualVector * d1.Length * d2.Length) return null;
            Vector2d w = _start.GetVectorTo(line._start);
            double t = (w.X * d2.Y - w.Y * d2.X) / den;
            double u = (w.X * d1.Y - w.Y * d1.X) / den;
            double e1 = tol.EqualPoint / d1.Length, e2 = tol.EqualPoint / d2.Length;
            if (t < -e1 || t > 1 + e1 || u < -e2 || u > 1 + e2) return null;
            return new[] { EvaluatePoint(t) };
        }
    }

    /// <summary>
    /// Circular arc: the point at parameter a is Center + Radius·(ReferenceVector turned by a),
    /// counter-clockwise, or clockwise when IsClockWise; a runs from StartAngle to EndAngle.
    /// </summary>
    public partial class CircularArc2d : Curve2d
    {
        private Point2d _center;
        private double _radius = 1, _startAngle, _endAngle = 2 * Math.PI;
        private Vector2d _refVec = Vector2d.XAxis;
        private bool _isClockWise;

        public CircularArc2d() { }
        public CircularArc2d(Point2d center, double radius) { _center = center; _radius = radius; }
        public CircularArc2d(Point2d center, double radius, double startAngle, double endAngle, Vector2d referenceVector, bool isClockWise)
        {
            _center = center; _radius = radius; _startAngle = startAngle; _endAngle = endAngle;
            _refVec = referenceVector.GetNormal(); _isClockWise = isClockWise;
        }

        /// <summary>Arc through three points: starts at startPoint (angle 0) and ends at endPoint.</summary>
        public CircularArc2d(Point2d startPoint, Point2d point, Point2d endPoint)
        {
            double ax = startPoint.X, ay = startPoint.Y, bx = point.X, by = point.Y, cx = endPoint.X, cy = endPoint.Y;
            double d = 2 * (ax * (by - cy) + bx * (cy - ay) + cx * (ay - by));
            if (d == 0) throw new ArgumentException("CircularArc2d points are collinear.");
            double a2 = ax * ax + ay * ay, b2 = bx * bx + by * by, c2 = cx * cx + cy * cy;
            _center = new Point2d((a2 * (by - cy) + b2 * (cy - ay) + c2 * (ay - by)) / d,
                                  (a2 * (cx - bx) + b2 * (ax - cx) + c2 * (bx - ax)) / d);
            _isClockWise = d < 0;
            SetFromStart(startPoint, endPoint);
        }

        /// <summary>
        /// Arc from startPoint to endPoint. bulgeFlag false: bulge = tan(sweep/4); true: bulge is the
        /// arc height over the chord. A positive bulge runs counter-clockwise.
        /// </summary>
        public CircularArc2d(Point2d startPoint, Point2d endPoint, double bulge, bool bulgeFlag)
        {
            Vector2d chord = startPoint.GetVectorTo(endPoint);
            double c = chord.Length;
            if (bulge == 0 || c == 0) throw new ArgumentException("CircularArc2d needs a non-zero bulge and chord.");
            double b = bulgeFlag ? 2 * bulge / c : bulge;
            Vector2d left = new Vector2d(-chord.Y, chord.X) / c;
            Point2d mid = new Point2d((startPoint.X + endPoint.X) / 2, (startPoint.Y + endPoint.Y) / 2);
            _center = mid + left * (c / 2 * (1 - b * b) / (2 * b));
            _isClockWise = b < 0;
            SetFromStart(startPoint, endPoint);
        }

        private void SetFromStart(Point2d startPoint, Point2d endPoint)
        {
            Vector2d s = _center.GetVectorTo(startPoint);
            _radius = s.Length;
            _refVec = s.GetNormal();
            _startAngle = 0;
            _endAngle = SweepTo(endPoint);
            if (_endAngle == 0) _endAngle = 2 * Math.PI;
        }

        /// <summary>Angle from the reference vector to the point, measured in the arc's direction, in [0, 2π).</summary>
        private double SweepTo(Point2d point)
        {
            Vector2d v = _center.GetVectorTo(point);
            double a = Math.Atan2(_refVec.X * v.Y - _refVec.Y * v.X, _refVec.DotProduct(v));
            return Geo.Norm2Pi(_isClockWise ? -a : a);
        }

        internal override double StartParam => _startAngle;
        internal override double EndParam => _endAngle;
        public Point2d Center => _center;
        public double Radius => _radius;
        public double StartAngle => _startAngle;
        public double EndAngle => _endAngle;
        public Vector2d ReferenceVector => _refVec;
        public bool IsClockWise => _isClockWise;

        public override Point2d EvaluatePoint(double param) => _center + _refVec.RotateBy(_isClockWise ? -param : param) * _radius;

        /// <summary>Angle parameter of the point's direction from the center, in [StartAngle, StartAngle + 2π).</summary>
        public override double GetParameterOf(Point2d point) => _startAngle + Geo.Norm2Pi(SweepTo(point) - _startAngle);

        public override PointOnCurve2d GetClosestPointTo(Point2d point)
        {
            double t = _startAngle;
            if (point != _center)
            {
                t = GetParameterOf(point);
                if (t > _endAngle)
                    t = EvaluatePoint(_startAngle).GetDistanceTo(point) <= EvaluatePoint(_endAngle).GetDistanceTo(point) ? _startAngle : _endAngle;
            }
            return new PointOnCurve2d(this, t, EvaluatePoint(t));
        }

        public override double GetLength(double fromParameter, double toParameter) => Math.Abs(toParameter - fromParameter) * _radius;

        internal bool ContainsAngleOf(Point2d point, Tolerance tol)
        {
            double t = GetParameterOf(point), eps = _radius > 0 ? tol.EqualPoint / _radius : 0;
            return t <= _endAngle + eps || t >= _startAngle + 2 * Math.PI - eps;
        }

        public Point2d[] IntersectWith(LineSegment2d line) => IntersectWith(line, Tolerance.Global);

        /// <summary>Points where the segment meets the arc (a tangent touch counts once), or null.</summary>
        public Point2d[] IntersectWith(LineSegment2d line, Tolerance tol)
        {
            Point2d a = line.StartPoint;
            Vector2d d = a.GetVectorTo(line.EndPoint);
            double len = d.Length;
            if (len == 0) return null;
            Vector2d u = d / len;
            double along = a.GetVectorTo(_center).DotProduct(u);
            Point2d foot = a + u * along;
            double h = foot.GetDistanceTo(_center);
            if (h > _radius + tol.EqualPoint) return null;
            double half = h >= _radius ? 0 : Math.Sqrt(_radius * _radius - h * h);
            var result = new List<Point2d>();
            foreach (double s in half <= tol.EqualPoint ? new[] { 0.0 } : new[] { -half, half })
            {
                double t = (along + s) / len, e = tol.EqualPoint / len;
                Point2d p = foot + u * s;
                if (t >= -e && t <= 1 + e && ContainsAngleOf(p, tol)) result.Add(p);
            }
            return result.Count == 0 ? null : result.ToArray();
        }

        public Point2d[] IntersectWith(CircularArc2d arc) => IntersectWith(arc, Tolerance.Global);

        /// <summary>Points where two arcs meet (a tangent touch counts once), or null; coincident circles give null.</summary>
        public Point2d[] IntersectWith(CircularArc2d arc, Tolerance tol)
        {
            Vector2d cc = _center.GetVectorTo(arc._center);
            double d = cc.Length, r1 = _radius, r2 = arc._radius;
            if (d <= tol.EqualPoint || d > r1 + r2 + tol.EqualPoint || d < Math.Abs(r1 - r2) - tol.EqualPoint) return null;
            double along = (d * d + r1 * r1 - r2 * r2) / (2 * d);
            double h2 = r1 * r1 - along * along, h = h2 > 0 ? Math.Sqrt(h2) : 0;
            Vector2d u = cc / d, n = new Vector2d(-u.Y, u.X);
            Point2d foot = _center + u * along;
            var result = new List<Point2d>();
            foreach (double s in h <= tol.EqualPoint ? new[] { 0.0 } : new[] { -h, h })
            {
                Point2d p = foot + n * s;
                if (ContainsAngleOf(p, tol) && arc.ContainsAngleOf(p, tol)) result.Add(p);
            }
            return result.Count == 0 ? null : result.ToArray();
        }
    }

    /// <summary>Elliptical arc: Center + MajorRadius·cos(a)·MajorAxis + MinorRadius·sin(a)·MinorAxis, a from StartAngle to EndAngle.</summary>
    public partial class EllipticalArc2d : Curve2d
    {
        private Point2d _center;
        private Vector2d _majorAxis = Vector2d.XAxis, _minorAxis = Vector2d.YAxis;
        private double _majorRadius = 1, _minorRadius = 1, _startAngle, _endAngle = 2 * Math.PI;

        public EllipticalArc2d() { }
        public EllipticalArc2d(Point2d center, Vector2d majorAxis, Vector2d minorAxis, double majorRadius, double minorRadius,
                               double startAngle, double endAngle)
        {
            _center = center; _majorAxis = majorAxis.GetNormal(); _minorAxis = minorAxis.GetNormal();
            _majorRadius = majorRadius; _minorRadius = minorRadius; _startAngle = startAngle; _endAngle = endAngle;
        }

        public EllipticalArc2d(CircularArc2d arc)
            : this(arc.Center, arc.ReferenceVector,
                   arc.IsClockWise ? arc.ReferenceVector.RotateBy(-Math.PI / 2) : arc.ReferenceVector.RotateBy(Math.PI / 2),
                   arc.Radius, arc.Radius, arc.StartAngle, arc.EndAngle) { }

        internal override double StartParam => _startAngle;
        internal override double EndParam => _endAngle;
        public Point2d Center => _center;
        public Vector2d MajorAxis => _majorAxis;
        public Vector2d MinorAxis => _minorAxis;
        public double MajorRadius => _majorRadius;
        public double MinorRadius => _minorRadius;
        public double StartAngle => _startAngle;
        public double EndAngle => _endAngle;

        public override Point2d EvaluatePoint(double param) =>
            _center + _majorAxis * (_majorRadius * Math.Cos(param)) + _minorAxis * (_minorRadius * Math.Sin(param));
    }

    /// <summary>Non-uniform rational B-spline in the plane.</summary>
    public partial class NurbCurve2d : Curve2d
    {
        private int _degree;
        private double[] _knots;
        private Point2d[] _points;
        private double[] _weights;
        private bool _periodic;

        public NurbCurve2d() { }
        public NurbCurve2d(int degree, KnotCollection knots, Point2dCollection controlPoints, DoubleCollection weights, bool isPeriodic)
        {
            _degree = degree;
            _knots = new List<double>(knots).ToArray();
            _points = new List<Point2d>(controlPoints).ToArray();
            _weights = weights == null || weights.Count == 0 ? null : new List<double>(weights).ToArray();
            _periodic = isPeriodic;
        }

        /// <summary>Exact rational quadratic form of the elliptical arc, one span per quarter turn at most.</summary>
        public NurbCurve2d(EllipticalArc2d ellipse)
        {
            double a0 = ellipse.StartAngle, sweep = ellipse.EndAngle - a0;
            int spans = Math.Max(1, (int)Math.Ceiling(Math.Abs(sweep) / (Math.PI / 2) - 1e-9));
            double step = sweep / spans, w = Math.Cos(step / 2);
            _degree = 2;
            _points = new Point2d[2 * spans + 1];
            _weights = new double[2 * spans + 1];
            var knots = new List<double> { a0, a0, a0 };
            Point2d c = ellipse.Center;
            for (int i = 0; i < spans; i++)
            {
                double s = a0 + step * i, m = s + step / 2;
                _points[2 * i] = ellipse.EvaluatePoint(s);
                _weights[2 * i] = 1;
                _points[2 * i + 1] = c + ellipse.MajorAxis * (ellipse.MajorRadius * Math.Cos(m) / w)
                                       + ellipse.MinorAxis * (ellipse.MinorRadius * Math.Sin(m) / w);
                _weights[2 * i + 1] = w;
                double k = i == spans - 1 ? ellipse.EndAngle : s + step;
                knots.Add(k);
                knots.Add(k);
            }
            _points[2 * spans] = ellipse.EvaluatePoint(ellipse.EndAngle);
            _weights[2 * spans] = 1;
            knots.Add(ellipse.EndAngle);
            _knots = knots.ToArray();
        }

        internal override double StartParam => _knots[_degree];
        internal override double EndParam => _knots[_knots.Length - _degree - 1];
        public int Degree => _degree;
        public KnotCollection Knots => new KnotCollection(_knots);
        public int NumControlPoints => _points.Length;
        public Point2d GetControlPointAt(int index) => _points[index];
        public int NumWeights => _weights == null ? 0 : _weights.Length;
        public double GetWeightAt(int index) => _weights[index];
        public bool IsRational => _weights != null;
        public bool IsPeriodic(out double period)
        {
            period = _periodic ? EndParam - StartParam : 0;
            return _periodic;
        }

        public override Point2d EvaluatePoint(double param)
        {
            double[] p = Numeric.DeBoor(_degree, _knots, _weights, _points.Length, i => new[] { _points[i].X, _points[i].Y }, param);
            return new Point2d(p[0], p[1]);
        }
    }
}
