// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// Lightweight polyline (LWPOLYLINE): 2d vertices in its plane with bulges and widths; parameter = vertex index + fraction.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum SegmentType { Line = 0, Arc = 1, Coincident = 2, Point = 3, Empty = 4 }

    // A polyline vertex in the plane's coordinates; Kind (old-style 2d polylines): 0 vertex, 1 curve-fit vertex.
    internal struct LwVertex
    {
        internal Point2d P;
        internal double Bulge, Sw, Ew;
        internal int Kind;
        internal LwVertex(Point2d p, double bulge, double sw, double ew) { P = p; Bulge = bulge; Sw = sw; Ew = ew; Kind = 0; }
    }

    // Vertex-list math shared by Polyline and Polyline2d.
    internal static class LwMath
    {
        internal static Point2d Center(Point2d a, Point2d b, double bulge)
        {
            Vector2d chord = a.GetVectorTo(b);
            double c = chord.Length;
            Vector2d left = new Vector2d(-chord.Y, chord.X) / c;
            return new Point2d((a.X + b.X) / 2, (a.Y + b.Y) / 2) + left * (c / 2 * (1 - bulge * bulge) / (2 * bulge));
        }

        // Point at fraction f of the segment a->b (of the sweep for an arc).
        internal static Point2d At(Point2d a, Point2d b, double bulge, double f)
        {
            if (f == 0) return a;
            if (f == 1) return b;
            if (bulge == 0 || a == b) return a + a.GetVectorTo(b) * f;
            Point2d c = Center(a, b, bulge);
            return c + c.GetVectorTo(a).RotateBy(4 * Math.Atan(bulge) * f);
        }

        internal static double Cross(Vector2d u, Vector2d v) => u.X * v.Y - u.Y * v.X;
        internal static double SignedAngle(Vector2d u, Vector2d v) => Math.Atan2(Cross(u, v), u.DotProduct(v));

        internal static CurveSeg Seg(LwVertex v, LwVertex w, double elevation, Vector3d normal)
        {
            Point3d a = Ocs.ToWcs(v.P, elevation, normal), b = Ocs.ToWcs(w.P, elevation, normal);
            if (v.Bulge == 0 || v.P == w.P) return CurveSeg.Line(a, b);
            double theta = 4 * Math.Atan(v.Bulge);
            Point2d c2 = Center(v.P, w.P, v.Bulge);
            Point3d c = Ocs.ToWcs(c2, elevation, normal);
            CurveSeg s = CurveSeg.Arc(c, theta > 0 ? normal : -normal, c.GetVectorTo(a), c2.GetDistanceTo(v.P), Math.Abs(theta));
            s.A = a; s.B = b;
            return s;
        }

        internal static List<CurveSeg> Path(List<LwVertex> verts, bool closed, double elevation, Vector3d normal)
        {
            var path = new List<CurveSeg>();
            int n = verts.Count;
            if (n < 2) return path;
            for (int i = 0; i < (closed ? n : n - 1); i++) path.Add(Seg(verts[i], verts[(i + 1) % n], elevation, normal));
            return path;
        }

        // Moves the vertices with a transform; the plane follows, bulges turn over when the transform mirrors.
        internal static void Transform(List<LwVertex> verts, ref double elevation, ref Vector3d normal, Matrix3d m)
        {
            double e0 = elevation; Vector3d n0 = normal;
            var wcs = verts.Select(v => m * Ocs.ToWcs(v.P, e0, n0)).ToList();
            Point3d onPlane = m * Ocs.ToWcs(Point2d.Origin, elevation, normal);
            double scale = Ocs.Scale(m, normal), sign = Ocs.Det(m) < 0 ? -1 : 1;
            normal = (m * normal).GetNormal();
            elevation = Ocs.ToOcs(onPlane, normal).Z;
            for (int i = 0; i < verts.Count; i++)
            {
                Point3d o = Ocs.ToOcs(wcs[i], normal);
                LwVertex v = verts[i];
                verts[i] = new LwVertex(new Point2d(o.X, o.Y), v.Bulge * sign, v.Sw * scale, v.Ew * scale) { Kind = v.Kind };
            }
        }

        // Lines and arcs of the pieces (arcs counter-clockwise about the polyline's normal), with the entity's properties.
        internal static void Explode(List<CurveSeg> path, Vector3d normal, Entity source, DBObjectCollection entitySet)
        {
            foreach (CurveSeg s in path)
            {
                if (s.Length == 0) continue;
                Curve c;
                if (!s.IsArc) c = new Line(s.A, s.B);
                else
                {
                    bool same = s.N.DotProduct(normal) > 0;
                    double a0 = Ocs.AngleInOcs(s.C.GetVectorTo(s.A), normal), a1 = Ocs.AngleInOcs(s.C.GetVectorTo(s.B), normal);
                    c = same ? new Arc(s.C, normal, s.R, a0, a1) : new Arc(s.C, normal, s.R, a1, a0);
                }
                c.SetPropertiesFrom(source);
                entitySet.Add(c);
            }
        }
    }

    public partial class Polyline : Curve
    {
        internal List<LwVertex> _verts = new List<LwVertex>();
        internal bool _closed, _plinegen;
        internal double _elevation, _thickness;
        internal Vector3d _normal = Vector3d.ZAxis;

        public Polyline() { }

        void Check(int index)
        {
            if (index < 0 || index >= _verts.Count) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidIndex);
        }
        void Set(int index, Func<LwVertex, LwVertex> change)
        {
            Check(index);
            Touch();
            _verts[index] = change(_verts[index]);
        }

        public int NumberOfVertices => _verts.Count;
        public override bool Closed { get => _closed; set { Touch(); _closed = value; } }
        public double Elevation { get => _elevation; set { Touch(); _elevation = value; } }
        public Vector3d Normal { get => _normal; set { Touch(); _normal = value.GetNormal(); } }
        public double Thickness { get => _thickness; set { Touch(); _thickness = value; } }
        public bool Plinegen { get => _plinegen; set { Touch(); _plinegen = value; } }
        public bool HasBulges => _verts.Any(v => v.Bulge != 0);
        public double Length => Path().Sum(s => s.Length);

        public double ConstantWidth
        {
            get
            {
                if (_verts.Count == 0) return 0;
                double w = _verts[0].Sw;
                if (_verts.Take(_closed || _verts.Count == 1 ? _verts.Count : _verts.Count - 1).Any(v => v.Sw != w || v.Ew != w)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
                return w;
            }
            set
            {
                Touch();
                for (int i = 0; i < _verts.Count; i++) { LwVertex v = _verts[i]; v.Sw = v.Ew = value; _verts[i] = v; }
            }
        }

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            if (index < 0 || index > _verts.Count) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidIndex);
            Touch();
            _verts.Insert(index, new LwVertex(pt, bulge, startWidth, endWidth));
        }

        public void RemoveVertexAt(int index)
        {
            Check(index);
            Touch();
            _verts.RemoveAt(index);
        }

        public Point2d GetPoint2dAt(int index) { Check(index); return _verts[index].P; }
        public Point3d GetPoint3dAt(int index) { Check(index); return Ocs.ToWcs(_verts[index].P, _elevation, _normal); }
        public void SetPointAt(int index, Point2d pt) => Set(index, v => { v.P = pt; return v; });
        public double GetBulgeAt(int index) { Check(index); return _verts[index].Bulge; }
        public void SetBulgeAt(int index, double bulge) => Set(index, v => { v.Bulge = bulge; return v; });
        public double GetStartWidthAt(int index) { Check(index); return _verts[index].Sw; }
        public void SetStartWidthAt(int index, double startWidth) => Set(index, v => { v.Sw = startWidth; return v; });
        public double GetEndWidthAt(int index) { Check(index); return _verts[index].Ew; }
        public void SetEndWidthAt(int index, double endWidth) => Set(index, v => { v.Ew = endWidth; return v; });

        public SegmentType GetSegmentType(int index)
        {
            int n = _verts.Count;
            if (n == 0) return SegmentType.Empty;
            if (n == 1) return SegmentType.Point;
            Check(index);
            if (!_closed && index == n - 1) return SegmentType.Point;
            LwVertex v = _verts[index], w = _verts[(index + 1) % n];
            if (v.P.IsEqualTo(w.P)) return SegmentType.Coincident;
            return v.Bulge != 0 ? SegmentType.Arc : SegmentType.Line;
        }

        CurveSeg SegAt(int index, SegmentType wanted)
        {
            SegmentType t = GetSegmentType(index);
            if (t != wanted && !(wanted == SegmentType.Line && t == SegmentType.Coincident))
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
            return LwMath.Seg(_verts[index], _verts[(index + 1) % _verts.Count], _elevation, _normal);
        }

        public LineSegment3d GetLineSegmentAt(int index) { CurveSeg s = SegAt(index, SegmentType.Line); return new LineSegment3d(s.A, s.B); }
        public CircularArc3d GetArcSegmentAt(int index)
        {
            CurveSeg s = SegAt(index, SegmentType.Arc);
            return new CircularArc3d(s.C, s.N, s.U, s.R, 0, s.S);
        }
        public CircularArc2d GetArcSegment2dAt(int index)
        {
            SegAt(index, SegmentType.Arc);
            LwVertex v = _verts[index];
            return new CircularArc2d(v.P, _verts[(index + 1) % _verts.Count].P, v.Bulge, false);
        }

        internal override List<CurveSeg> Path() => LwMath.Path(_verts, _closed, _elevation, _normal);
        internal override Point3d LonePoint() => GetPoint3dAt(0);

        public override void TransformBy(Matrix3d transform)
        {
            Touch();
            LwMath.Transform(_verts, ref _elevation, ref _normal, transform);
            _thickness *= Ocs.Scale(transform, _normal);
        }

        public override void Explode(DBObjectCollection entitySet) => LwMath.Explode(Path(), _normal, this, entitySet);

        // Takes over an old-style 2d polyline (simple or curve-fit): vertices, plane and entity properties.
        public void ConvertFrom(Entity entity, bool transferId)
        {
            // transferId is ignored, so this polyline does not take over the old polyline's object
            // id or handle. AutoCAD hands them over when transferId is true.
            if (!(entity is Polyline2d p)) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput);
            if (p._polyType != Poly2dType.SimplePoly && p._polyType != Poly2dType.FitCurvePoly)
                throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.NotApplicable);
            Touch();
            _verts = p._verts.Select(v => new LwVertex(v.P, v.Bulge, v.Sw, v.Ew)).ToList();
            _closed = p._closed; _elevation = p._elevation; _normal = p._normal; _thickness = p._thickness; _plinegen = p._plinegen;
            SetPropertiesFrom(p);
            if (p._xdata != null) _xdata = p._xdata.ToList();
        }

        public Polyline2d ConvertTo(bool transferId)
        {
            // transferId is ignored here as well, so the returned Polyline2d does not take over
            // this polyline's object id. AutoCAD does when transferId is true.
            var p = new Polyline2d
            {
                _verts = _verts.ToList(), _closed = _closed, _elevation = _elevation, _normal = _normal,
                _thickness = _thickness, _plinegen = _plinegen,
            };
            p.SetPropertiesFrom(this);
            if (_xdata != null) p._xdata = _xdata.ToList();
            return p;
        }

        internal override Curve SubCurve(double from, double to)
        {
            int n = _verts.Count;
            var list = new List<LwVertex>();
            double p = from;
            while (true)
            {
                int i = (int)Math.Floor(p + 1e-12);
                double fa = Math.Max(0, p - i), next = Math.Min(i + 1, to), fb = Math.Min(1, next - i);
                LwVertex s = _verts[i % n], e = _verts[(i + 1) % n];
                double theta = 4 * Math.Atan(s.Bulge);
                list.Add(new LwVertex(LwMath.At(s.P, e.P, s.Bulge, fa), Math.Tan(theta * (fb - fa) / 4),
                    s.Sw + (s.Ew - s.Sw) * fa, s.Sw + (s.Ew - s.Sw) * fb));
                p = next;
                if (p >= to - 1e-12)
                {
                    double w = s.Sw + (s.Ew - s.Sw) * fb;
                    list.Add(new LwVertex(LwMath.At(s.P, e.P, s.Bulge, fb), 0, w, w));
                    break;
                }
            }
            var c = (Polyline)Clone();
            c._verts = list; c._closed = false;
            return c;
        }

        // Vertices of another curve in this polyline's plane (null when it does not lie there or is closed).
        List<LwVertex> VerticesOf(Entity e)
        {
            Func<Point3d, Point2d?> flat = w =>
            {
                Point3d o = Ocs.ToOcs(w, _normal);
                return Math.Abs(o.Z - _elevation) <= OnTolerance(w) * 100 ? new Point2d(o.X, o.Y) : (Point2d?)null;
            };
            var pts = new List<(Point3d p, double bulge, double sw, double ew)>();
            switch (e)
            {
                case Polyline pl when !pl._closed && pl._verts.Count > 1 && pl._normal.IsParallelTo(_normal, new Tolerance(1e-9, 1e-9)):
                    double sign = pl._normal.DotProduct(_normal) > 0 ? 1 : -1;
                    for (int i = 0; i < pl._verts.Count; i++) pts.Add((pl.GetPoint3dAt(i), pl._verts[i].Bulge * sign, pl._verts[i].Sw, pl._verts[i].Ew));
                    break;
                case Line l: pts.Add((l._start, 0, 0, 0)); pts.Add((l._end, 0, 0, 0)); break;
                case Arc a when a._normal.IsParallelTo(_normal, new Tolerance(1e-9, 1e-9)):
                    double b = Math.Tan(a.TotalAngle / 4) * (a._normal.DotProduct(_normal) > 0 ? 1 : -1);
                    pts.Add((a.StartPoint, b, 0, 0)); pts.Add((a.EndPoint, 0, 0, 0)); break;
                default: return null;
            }
            var list = new List<LwVertex>();
            foreach (var q in pts)
            {
                Point2d? p2 = flat(q.p);
                if (p2 == null) return null;
                list.Add(new LwVertex(p2.Value, q.bulge, q.sw, q.ew));
            }
            list[list.Count - 1] = new LwVertex(list[list.Count - 1].P, 0, 0, 0);
            return list;
        }

        static List<LwVertex> Reverse(List<LwVertex> v)
        {
            int n = v.Count;
            var r = new List<LwVertex>();
            for (int k = 0; k < n; k++)
                r.Add(k < n - 1 ? new LwVertex(v[n - 1 - k].P, -v[n - 2 - k].Bulge, v[n - 2 - k].Ew, v[n - 2 - k].Sw) : new LwVertex(v[0].P, 0, 0, 0));
            return r;
        }

        // Joins the curves that meet an end of this open polyline (reversed where needed); returns the indexes joined.
        public int[] JoinEntities(Entity[] otherEntities)
        {
            var joined = new List<int>();
            if (_closed || _verts.Count == 0) return joined.ToArray();
            Touch();
            bool progress = true;
            while (progress)
            {
                progress = false;
                for (int i = 0; i < otherEntities.Length; i++)
                {
                    if (joined.Contains(i)) continue;
                    List<LwVertex> o = VerticesOf(otherEntities[i]);
                    if (o == null) continue;
                    Func<Point2d, Point2d, bool> eq = (p, q) => p.GetDistanceTo(q) <= 1e-6;
                    Point2d s = _verts[0].P, e = _verts[_verts.Count - 1].P;
                    if (eq(e, o[o.Count - 1].P) && !eq(e, o[0].P)) o = Reverse(o);
                    else if (eq(s, o[0].P) && !eq(s, o[o.Count - 1].P)) o = Reverse(o);
                    if (eq(e, o[0].P))
                    {
                        _verts[_verts.Count - 1] = new LwVertex(e, o[0].Bulge, o[0].Sw, o[0].Ew);
                        _verts.AddRange(o.Skip(1));
                    }
                    else if (eq(s, o[o.Count - 1].P)) _verts.InsertRange(0, o.Take(o.Count - 1));
                    else continue;
                    joined.Add(i);
                    progress = true;
                }
            }
            return joined.ToArray();
        }

        // One polyline at the distance to the right of the direction of travel (left when negative):
        // lines shift, arcs keep their centre, and neighbouring pieces are cut or extended to meet.
        public override DBObjectCollection GetOffsetCurves(double offsetDist)
        {
            // Gives at most one polyline and does not cut away loops where the offset crosses
            // itself. AutoCAD can return several curves when an offset polyline falls apart.
            var result = new DBObjectCollection();
            int n = _verts.Count;
            var segs = new List<Off>();
            for (int i = 0; i < (_closed ? n : n - 1); i++)
            {
                LwVertex v = _verts[i], w = _verts[(i + 1) % n];
                if (v.P.IsEqualTo(w.P)) continue;
                var o = new Off { Sw = v.Sw, Ew = v.Ew, Ccw = v.Bulge > 0 };
                if (v.Bulge == 0)
                {
                    Vector2d d = v.P.GetVectorTo(w.P).GetNormal(), right = new Vector2d(d.Y, -d.X) * offsetDist;
                    o.A = v.P + right; o.B = w.P + right;
                }
                else
                {
                    o.IsArc = true;
                    o.C = LwMath.Center(v.P, w.P, v.Bulge);
                    double r = o.C.GetDistanceTo(v.P);
                    o.R = o.Ccw ? r + offsetDist : r - offsetDist;
                    if (o.R <= 1e-12 * Math.Max(1, r)) continue;
                    o.A = o.C + o.C.GetVectorTo(v.P) * (o.R / r);
                    o.B = o.C + o.C.GetVectorTo(w.P) * (o.R / r);
                }
                segs.Add(o);
            }
            if (segs.Count == 0) return result;
            int m = segs.Count;
            var gaps = new bool[m];
            for (int k = 0; k < (_closed ? m : m - 1); k++)
            {
                Off s = segs[k], t = segs[(k + 1) % m];
                if (s.B.IsEqualTo(t.A, new Tolerance(1e-9, 1e-9))) { t.A = s.B; continue; }
                Point2d near = new Point2d((s.B.X + t.A.X) / 2, (s.B.Y + t.A.Y) / 2);
                Point2d? x = Meet(s, t, near);
                if (x.HasValue) { s.B = x.Value; t.A = x.Value; }
                else gaps[k] = true;
            }
            var verts = new List<LwVertex>();
            for (int k = 0; k < m; k++)
            {
                Off s = segs[k];
                double bulge = 0;
                if (s.IsArc)
                {
                    double a0 = Math.Atan2(s.A.Y - s.C.Y, s.A.X - s.C.X), a1 = Math.Atan2(s.B.Y - s.C.Y, s.B.X - s.C.X);
                    double sweep = Ocs.Norm2Pi(s.Ccw ? a1 - a0 : a0 - a1);
                    bulge = Math.Tan(sweep / 4) * (s.Ccw ? 1 : -1);
                }
                verts.Add(new LwVertex(s.A, bulge, s.Sw, s.Ew));
                if (gaps[k]) verts.Add(new LwVertex(s.B, 0, 0, 0));
            }
            if (!_closed) verts.Add(new LwVertex(segs[m - 1].B, 0, 0, 0));
            var c = (Polyline)Clone();
            c._verts = verts;
            result.Add(c);
            return result;
        }

        sealed class Off { internal bool IsArc, Ccw; internal Point2d A, B, C; internal double R, Sw, Ew; }

        // Where two offset pieces (lines without end, whole circles) meet, nearest to a point.
        static Point2d? Meet(Off s, Off t, Point2d near)
        {
            var pts = new List<Point2d>();
            if (!s.IsArc && !t.IsArc)
            {
                Vector2d d1 = s.A.GetVectorTo(s.B), d2 = t.A.GetVectorTo(t.B);
                double den = LwMath.Cross(d1, d2);
                if (Math.Abs(den) <= 1e-12 * d1.Length * d2.Length) return null;
                pts.Add(s.A + d1 * (LwMath.Cross(s.A.GetVectorTo(t.A), d2) / den));
            }
            else if (!s.IsArc || !t.IsArc)
            {
                Off l = s.IsArc ? t : s, c = s.IsArc ? s : t;
                Vector2d d = l.A.GetVectorTo(l.B), f = c.C.GetVectorTo(l.A);
                double qa = d.DotProduct(d), qb = 2 * f.DotProduct(d), qc = f.DotProduct(f) - c.R * c.R, disc = qb * qb - 4 * qa * qc;
                if (disc < 0) return null;
                foreach (double k in new[] { -1.0, 1.0 }) pts.Add(l.A + d * ((-qb + k * Math.Sqrt(disc)) / (2 * qa)));
            }
            else
            {
                Vector2d d = s.C.GetVectorTo(t.C);
                double dist = d.Length;
                if (dist == 0 || dist > s.R + t.R || dist < Math.Abs(s.R - t.R)) return null;
                double a = (s.R * s.R - t.R * t.R + dist * dist) / (2 * dist), h = Math.Sqrt(Math.Max(0, s.R * s.R - a * a));
                Point2d mid = s.C + d * (a / dist);
                Vector2d perp = new Vector2d(-d.Y, d.X) / dist * h;
                pts.Add(mid + perp); pts.Add(mid - perp);
            }
            return pts.OrderBy(p => p.GetDistanceTo(near)).First();
        }
    }
}
