// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// A hatch keeps its loops in its own plane (normal + elevation); area and extents come from the loop geometry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum HatchPatternType { UserDefined = 0, PreDefined = 1, CustomDefined = 2 }
    public enum HatchStyle { Normal = 0, Outer = 1, Ignore = 2 }

    [Flags]
    public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Derived = 4, Textbox = 8, Outermost = 16, NotClosed = 32, SelfIntersecting = 64 }

    public partial class BulgeVertex
    {
        internal Point2d _vertex;
        internal double _bulge;
        BulgeVertex() { }
        public BulgeVertex(Point2d vertex, double bulge) { _vertex = vertex; _bulge = bulge; }
        public Point2d Vertex { get => _vertex; set => _vertex = value; }
        public double Bulge { get => _bulge; set => _bulge = value; }
    }

    public partial class BulgeVertexCollection : IEnumerable<BulgeVertex>
    {
        internal List<BulgeVertex> _items = new List<BulgeVertex>();
        public BulgeVertexCollection() { }
        public int Count => _items.Count;
        public BulgeVertex this[int index] { get => _items[index]; set => _items[index] = value; }
        public int Add(BulgeVertex value) { _items.Add(value); return _items.Count - 1; }
        public IEnumerator<BulgeVertex> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    // A boundary: a polyline (vertices with bulges, closed back to the first vertex) or a chain of 2d curves.
    public partial class HatchLoop
    {
        internal HatchLoopTypes _type;
        internal BulgeVertexCollection _polyline = new BulgeVertexCollection();
        internal List<Curve2d> _curves = new List<Curve2d>();

        HatchLoop() { }
        public HatchLoop(HatchLoopTypes loopType) { _type = loopType; }

        public HatchLoopTypes LoopType { get => _type; set => _type = value; }
        public bool IsPolyline => (_type & HatchLoopTypes.Polyline) != 0;
        public BulgeVertexCollection Polyline { get => _polyline; set => _polyline = value ?? new BulgeVertexCollection(); }
        public Curve2dCollection Curves
        {
            get => new Curve2dCollection(_curves.ToArray());
            set => _curves = value == null ? new List<Curve2d>() : value.ToList();
        }

        internal HatchLoop Copy()
        {
            var c = new HatchLoop(_type) { _curves = new List<Curve2d>(_curves) };
            foreach (BulgeVertex v in _polyline._items) c._polyline._items.Add(new BulgeVertex(v._vertex, v._bulge));
            return c;
        }

        // The loop as pieces a->b with a bulge (0 = straight); arcs are cut to at most a half turn.
        internal List<(Point2d a, Point2d b, double bulge)> Pieces()
        {
            var r = new List<(Point2d, Point2d, double)>();
            if (IsPolyline)
            {
                var v = _polyline._items;
                for (int i = 0; i < v.Count; i++)
                {
                    Point2d a = v[i]._vertex, b = v[(i + 1) % v.Count]._vertex;
                    if (a != b) r.Add((a, b, v[i]._bulge));
                }
                return r;
            }
            foreach (Curve2d c in _curves)
            {
                if (c is LineSegment2d l) { r.Add((l.StartPoint, l.EndPoint, 0)); continue; }
                Interval iv = c.GetInterval();
                double s = iv.LowerBound, e = iv.UpperBound;
                if (c is CircularArc2d arc)
                {
                    double sweep = (e - s) * (arc.IsClockWise ? -1 : 1);
                    int k = Math.Max(1, (int)Math.Ceiling(Math.Abs(e - s) / Math.PI - 1e-9));
                    for (int j = 0; j < k; j++)
                        r.Add((arc.EvaluatePoint(s + (e - s) * j / k), arc.EvaluatePoint(s + (e - s) * (j + 1) / k), Math.Tan(sweep / (4 * k))));
                    continue;
                }
                const int n = 64;
                for (int j = 0; j < n; j++) r.Add((c.EvaluatePoint(s + (e - s) * j / n), c.EvaluatePoint(s + (e - s) * (j + 1) / n), 0));
            }
            return r;
        }

        // Signed area (counter-clockwise positive), arc segments included exactly.
        internal double SignedArea()
        {
            var pieces = Pieces();
            if (pieces.Count == 0) return 0;
            Point2d o = pieces[0].a;
            double area = 0;
            foreach (var (a, b, bulge) in pieces)
            {
                double ax = a.X - o.X, ay = a.Y - o.Y, bx = b.X - o.X, by = b.Y - o.Y;
                area += (ax * by - bx * ay) / 2;
                if (bulge != 0)
                {
                    double theta = 4 * Math.Atan(Math.Abs(bulge)), c = a.GetDistanceTo(b);
                    double rad = c / (2 * Math.Sin(theta / 2));
                    area += Math.Sign(bulge) * rad * rad / 2 * (theta - Math.Sin(theta));
                }
            }
            return area;
        }

        // Points along the loop, arcs in short chords.
        internal List<Point2d> Flatten(int arcSteps)
        {
            var pts = new List<Point2d>();
            foreach (var (a, b, bulge) in Pieces())
            {
                pts.Add(a);
                if (bulge == 0) continue;
                var arc = new CircularArc2d(a, b, bulge, false);
                for (int k = 1; k < arcSteps; k++) pts.Add(arc.EvaluatePoint(arc.StartAngle + (arc.EndAngle - arc.StartAngle) * k / arcSteps));
            }
            return pts;
        }
    }

    public partial class Hatch : Entity
    {
        internal HatchPatternType _patternType = HatchPatternType.PreDefined;
        internal string _patternName = "";
        internal double _patternScale = 1, _patternAngle, _patternSpace = 1, _elevation;
        internal bool _patternDouble, _associative;
        internal HatchStyle _hatchStyle = HatchStyle.Normal;
        internal Vector3d _normal = Vector3d.ZAxis;
        internal Point2d _origin;
        internal Color _backgroundColor = Color.FromColorIndex(ColorMethod.None, 257);
        internal List<HatchLoop> _loops = new List<HatchLoop>();

        public Hatch() { }

        static Autodesk.AutoCAD.Runtime.Exception Error(ErrorStatus s) => new Autodesk.AutoCAD.Runtime.Exception(s);

        public void SetHatchPattern(HatchPatternType patType, string patName)
        {
            if (string.IsNullOrEmpty(patName)) throw Error(ErrorStatus.InvalidInput);
            Touch();
            _patternType = patType;
            _patternName = patName;
        }
        public HatchPatternType PatternType => _patternType;
        public string PatternName => _patternName;
        public bool IsSolidFill => string.Equals(_patternName, "SOLID", StringComparison.OrdinalIgnoreCase);
        public double PatternScale
        {
            get => _patternScale;
            set { if (value <= 0) throw Error(ErrorStatus.InvalidInput); Touch(); _patternScale = value; }
        }
        public double PatternAngle { get => _patternAngle; set { Touch(); _patternAngle = value; } }
        public double PatternSpace
        {
            get => _patternSpace;
            set { if (value <= 0) throw Error(ErrorStatus.InvalidInput); Touch(); _patternSpace = value; }
        }
        public bool PatternDouble { get => _patternDouble; set { Touch(); _patternDouble = value; } }
        public bool Associative { get => _associative; set { Touch(); _associative = value; } }
        public HatchStyle HatchStyle { get => _hatchStyle; set { Touch(); _hatchStyle = value; } }
        public Vector3d Normal
        {
            get => _normal;
            set { if (value.IsZeroLength()) throw Error(ErrorStatus.InvalidInput); Touch(); _normal = value.GetNormal(); }
        }
        public double Elevation { get => _elevation; set { Touch(); _elevation = value; } }
        public Point2d Origin { get => _origin; set { Touch(); _origin = value; } }
        public Color BackgroundColor { get => _backgroundColor; set { Touch(); _backgroundColor = value; } }

        public int NumberOfLoops => _loops.Count;

        public HatchLoop GetLoopAt(int loopIndex)
        {
            if (loopIndex < 0 || loopIndex >= _loops.Count) throw Error(ErrorStatus.InvalidIndex);
            return _loops[loopIndex].Copy();
        }

        public void AppendLoop(HatchLoop hatchLoop) => InsertLoopAt(_loops.Count, hatchLoop);

        public void InsertLoopAt(int loopIndex, HatchLoop hatchLoop)
        {
            if (loopIndex < 0 || loopIndex > _loops.Count) throw Error(ErrorStatus.InvalidIndex);
            if (hatchLoop == null) throw Error(ErrorStatus.InvalidInput);
            if (hatchLoop.IsPolyline ? hatchLoop._polyline.Count < 2 : hatchLoop._curves.Count == 0) throw Error(ErrorStatus.HatchLoopTypeInvalid);
            Touch();
            _loops.Insert(loopIndex, hatchLoop.Copy());
        }

        public void AppendLoop(HatchLoopTypes loopType, Point2dCollection vertices, DoubleCollection bulges)
        {
            if (vertices == null || bulges == null || vertices.Count != bulges.Count) throw Error(ErrorStatus.InvalidInput);
            var loop = new HatchLoop(loopType | HatchLoopTypes.Polyline);
            for (int i = 0; i < vertices.Count; i++) loop._polyline.Add(new BulgeVertex(vertices[i], bulges[i]));
            AppendLoop(loop);
        }

        // A loop from boundary curves: one polyline gives a polyline loop, anything else a chain of lines and arcs.
        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            if (dbObjIds == null || dbObjIds.Count == 0) throw Error(ErrorStatus.InvalidInput);
            var curves = dbObjIds.Cast<ObjectId>().Select(id => id.Resolve() as Curve ?? throw Error(ErrorStatus.NotThatKindOfClass)).ToList();
            Matrix3d toPlane = Matrix3d.WorldToPlane(_normal);
            Point2d P(Point3d p) { Point3d q = toPlane * p; return new Point2d(q.X, q.Y); }
            HatchLoop loop;
            if (curves.Count == 1 && curves[0] is Polyline)
            {
                loop = new HatchLoop(loopType | HatchLoopTypes.Polyline);
                foreach (CurveSeg s in curves[0].Path())
                    loop._polyline.Add(new BulgeVertex(P(s.A), s.IsArc ? Math.Tan(s.S / 4) * Math.Sign(s.N.DotProduct(_normal)) : 0));
            }
            else
            {
                loop = new HatchLoop(loopType & ~HatchLoopTypes.Polyline);
                var rest = curves.SelectMany(c => c.Path()).ToList();
                var chain = new List<CurveSeg>();
                while (rest.Count > 0)
                {
                    // Next piece: the one that starts (or, turned round, ends) where the chain ends.
                    int i = chain.Count == 0 ? 0 : rest.FindIndex(p => p.A.IsEqualTo(chain[chain.Count - 1].B));
                    int j = i >= 0 ? -1 : rest.FindIndex(p => p.B.IsEqualTo(chain[chain.Count - 1].B));
                    int k = i >= 0 ? i : j >= 0 ? j : 0;
                    chain.Add(i < 0 && j >= 0 ? rest[k].Reversed() : rest[k]);
                    rest.RemoveAt(k);
                }
                foreach (CurveSeg s in chain)
                {
                    if (!s.IsArc) { loop._curves.Add(new LineSegment2d(P(s.A), P(s.B))); continue; }
                    Point2d c2 = P(s.C);
                    loop._curves.Add(new CircularArc2d(c2, s.R, 0, s.S, c2.GetVectorTo(P(s.A)), s.N.DotProduct(_normal) < 0));
                }
            }
            AppendLoop(loop);
        }

        public void RemoveLoopAt(int loopIndex)
        {
            if (loopIndex < 0 || loopIndex >= _loops.Count) throw Error(ErrorStatus.InvalidIndex);
            Touch();
            _loops.RemoveAt(loopIndex);
        }

        // Checks that every loop encloses an area (the stand-in draws no pattern lines).
        public void EvaluateHatch(bool underEstimateNumLines)
        {
            foreach (HatchLoop loop in _loops)
                if (Math.Abs(loop.SignedArea()) <= 1e-12) throw Error(ErrorStatus.DegenerateGeometry);
        }

        // Filled area: loops nested an even number of times add, odd ones cut islands (as the hatch style allows).
        public double Area
        {
            get
            {
                var flat = _loops.Select(l => l.Flatten(16)).ToList();
                double area = 0;
                for (int i = 0; i < _loops.Count; i++)
                {
                    int depth = Enumerable.Range(0, _loops.Count).Count(j => j != i && Inside(flat[i], flat[j]));
                    if (_hatchStyle == HatchStyle.Ignore && depth > 0 || _hatchStyle == HatchStyle.Outer && depth > 1) continue;
                    area += Math.Abs(_loops[i].SignedArea()) * (depth % 2 == 0 ? 1 : -1);
                }
                return Math.Max(0, area);
            }
        }

        // Whether loop a lies inside loop b: most of a's sampled points are inside b.
        static bool Inside(List<Point2d> a, List<Point2d> b)
        {
            if (a.Count == 0 || b.Count < 3) return false;
            int step = Math.Max(1, a.Count / 16), inside = 0, outside = 0;
            for (int k = 0; k < a.Count; k += step)
            {
                int w = Winding(a[k], b);
                if (w > 0) inside++; else if (w == 0) outside++;
            }
            return inside > outside;
        }

        // 1 inside, 0 outside, -1 on the boundary.
        static int Winding(Point2d p, List<Point2d> poly)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
            {
                Point2d a = poly[j], b = poly[i];
                if (new LineSegment2d(a, b).GetClosestPointTo(p).Point.GetDistanceTo(p) <= 1e-9) return -1;
                if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < a.X + (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y)) inside = !inside;
            }
            return inside ? 1 : 0;
        }

        Point3d ToWcs(Point2d p) => Matrix3d.PlaneToWorld(_normal) * new Point3d(p.X, p.Y, _elevation);

        public override Extents3d GeometricExtents
        {
            get
            {
                var pts = new List<Point3d>();
                foreach (HatchLoop loop in _loops)
                    foreach (var (a, b, bulge) in loop.Pieces())
                    {
                        if (bulge == 0) { pts.Add(ToWcs(a)); pts.Add(ToWcs(b)); continue; }
                        var arc = new CircularArc2d(a, b, bulge, false);
                        Point3d c = ToWcs(arc.Center);
                        CurveSeg.Arc(c, _normal * Math.Sign(bulge), c.GetVectorTo(ToWcs(a)), arc.Radius, 4 * Math.Atan(Math.Abs(bulge))).AddExtremes(pts);
                    }
                if (pts.Count == 0) return base.GeometricExtents;
                var ext = new Extents3d(pts[0], pts[0]);
                foreach (Point3d p in pts) ext.AddPoint(p);
                return ext;
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            Vector3d n = (transform * _normal).GetNormal();
            Matrix3d toPlane = Matrix3d.WorldToPlane(n);
            Point2d Map(Point2d p) { Point3d q = toPlane * (transform * ToWcs(p)); return new Point2d(q.X, q.Y); }
            Vector3d u = Matrix3d.PlaneToWorld(_normal) * Vector3d.XAxis, v = Matrix3d.PlaneToWorld(_normal) * Vector3d.YAxis;
            Vector3d tu = transform * u, tv = transform * v;
            double flip = Math.Sign(tu.CrossProduct(tv).DotProduct(n));
            Touch();
            foreach (HatchLoop loop in _loops)
            {
                foreach (BulgeVertex bv in loop._polyline._items) { bv._vertex = Map(bv._vertex); bv._bulge *= flip; }
                var curves = new List<Curve2d>();
                foreach (Curve2d c in loop._curves)
                {
                    if (c is LineSegment2d l) { curves.Add(new LineSegment2d(Map(l.StartPoint), Map(l.EndPoint))); continue; }
                    Interval iv = c.GetInterval();
                    // Elliptical, spline and other non-circular edges become 64 straight segments
                    // here, and the loop loses its curve there for good; AutoCAD's Hatch keeps
                    // such edges as curves when transformed.
                    if (c is CircularArc2d a && iv.Length >= 2 * Math.PI - 1e-12)
                        curves.Add(new CircularArc2d(Map(a.Center), a.Radius * tu.Length, 0, 2 * Math.PI, Vector2d.XAxis, flip * (a.IsClockWise ? -1 : 1) < 0));
                    else if (c is CircularArc2d)
                        curves.Add(new CircularArc2d(Map(c.StartPoint), Map(c.EvaluatePoint((iv.LowerBound + iv.UpperBound) / 2)), Map(c.EndPoint)));
                    else
                        for (int k = 0; k < 64; k++)
                            curves.Add(new LineSegment2d(Map(c.EvaluatePoint(iv.LowerBound + iv.Length * k / 64)), Map(c.EvaluatePoint(iv.LowerBound + iv.Length * (k + 1) / 64))));
                }
                loop._curves = curves;
            }
            Vector3d tu2 = toPlane * tu;
            _origin = Map(_origin);
            _elevation = (toPlane * (transform * ToWcs(Point2d.Origin))).Z;
            _patternAngle += Math.Atan2(tu2.Y, tu2.X);
            if (!IsSolidFill) _patternScale *= tu.Length;
            _normal = n;
        }
    }
}
