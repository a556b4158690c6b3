// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// Old-style polylines (POLYLINE): 2d with bulges and curve fitting, 3d through points; parameter = vertex index + fraction.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum Poly2dType { SimplePoly = 0, FitCurvePoly = 1, QuadSplinePoly = 2, CubicSplinePoly = 3 }

    public partial class Polyline2d : Curve
    {
        internal List<LwVertex> _verts = new List<LwVertex>();
        internal bool _closed, _plinegen;
        internal double _elevation, _thickness;
        internal Vector3d _normal = Vector3d.ZAxis;
        internal Poly2dType _polyType;

        public Polyline2d() { }

        public Poly2dType PolyType => _polyType;
        public override bool Closed { get => _closed; set { Touch(); _closed = value; } }
        public double Elevation { get => _elevation; set { Touch(); _elevation = value; } }
        public Vector3d Normal => _normal;
        public double Length => Path().Sum(s => s.Length);

        internal override List<CurveSeg> Path() => LwMath.Path(_verts, _closed, _elevation, _normal);
        internal override Point3d LonePoint() => _verts.Count > 0 ? Ocs.ToWcs(_verts[0].P, _elevation, _normal) : base.LonePoint();

        public override void TransformBy(Matrix3d transform)
        {
            Touch();
            LwMath.Transform(_verts, ref _elevation, ref _normal, transform);
        }

        public override void Explode(DBObjectCollection entitySet) => LwMath.Explode(Path(), _normal, this, entitySet);

        // Arc fit: between each pair of vertices two tangent arcs (a curve-fit vertex where they meet); the tangent
        // at a vertex is that of the circle through it and its neighbours.
        public void CurveFit()
        {
            List<LwVertex> src = _verts.Where(v => v.Kind == 0).ToList();
            int n = src.Count;
            Touch();
            _polyType = Poly2dType.FitCurvePoly;
            if (n < 2) { _verts = src; return; }
            Point2d P(int i) => src[(i % n + n) % n].P;
            var tan = new Vector2d[n];
            Vector2d Mid(Point2d a, Point2d x, Point2d b)
            {
                Vector2d d1 = a.GetVectorTo(x), d2 = x.GetVectorTo(b);
                if (d1.Length == 0 || d2.Length == 0) return (d1 + d2).GetNormal();
                return (d2 * (d1.Length / d2.Length) + d1 * (d2.Length / d1.Length)).GetNormal();
            }
            for (int i = 0; i < n; i++)
            {
                if (_closed || (i > 0 && i < n - 1)) tan[i] = Mid(P(i - 1), P(i), P(i + 1));
                else if (n == 2) tan[i] = P(0).GetVectorTo(P(1)).GetNormal();
                else
                {
                    // End tangent: the middle tangent mirrored about the chord to the end.
                    bool first = i == 0;
                    Vector2d t = first ? Mid(P(0), P(1), P(2)) : Mid(P(n - 3), P(n - 2), P(n - 1));
                    Vector2d e = (first ? P(0).GetVectorTo(P(1)) : P(n - 2).GetVectorTo(P(n - 1))).GetNormal();
                    tan[i] = e * (2 * t.DotProduct(e)) - t;
                }
            }
            var fitted = new List<LwVertex>();
            for (int i = 0; i < n; i++)
            {
                LwVertex v = src[i];
                if (!_closed && i == n - 1) { fitted.Add(new LwVertex(v.P, 0, v.Sw, v.Ew)); break; }
                Point2d p0 = P(i), p1 = P(i + 1);
                Vector2d t0 = tan[i], t1 = tan[(i + 1) % n], chord = p0.GetVectorTo(p1);
                if (chord.Length == 0) { fitted.Add(new LwVertex(v.P, 0, v.Sw, v.Ew)); continue; }
                Vector2d ts = t0 + t1;
                double vt = chord.DotProduct(ts), den = 2 * (1 - t0.DotProduct(t1)), d;
                if (Math.Abs(den) < 1e-12) d = chord.DotProduct(t1) == 0 ? chord.Length / 4 : chord.DotProduct(chord) / (4 * chord.DotProduct(t1));
                else d = (-vt + Math.Sqrt(vt * vt + den * chord.DotProduct(chord))) / den;
                Point2d j = new Point2d((p0.X + d * t0.X + p1.X - d * t1.X) / 2, (p0.Y + d * t0.Y + p1.Y - d * t1.Y) / 2);
                double b1 = Math.Tan(LwMath.SignedAngle(t0, p0.GetVectorTo(j)) / 2), b2 = Math.Tan(LwMath.SignedAngle(j.GetVectorTo(p1), t1) / 2);
                double wm = (v.Sw + v.Ew) / 2;
                fitted.Add(new LwVertex(p0, j == p0 ? 0 : b1, v.Sw, wm));
                fitted.Add(new LwVertex(j, j == p1 ? 0 : b2, wm, v.Ew) { Kind = 1 });
            }
            _verts = fitted;
        }
    }

    public partial class Polyline3d : Curve
    {
        internal List<Point3d> _points = new List<Point3d>();
        internal bool _closed;

        public Polyline3d() { }

        public void AppendVertex(PolylineVertex3d vertexToAppend)
        {
            Touch();
            // Only the vertex's position is copied, so the vertex object gets no id or owner and
            // later changes to it do not reach the polyline, whereas in AutoCAD the vertex becomes
            // an owned object of a polyline that must already be in a database.
            _points.Add(vertexToAppend._position);
        }

        public override bool Closed { get => _closed; set { Touch(); _closed = value; } }
        public double Length => Path().Sum(s => s.Length);

        internal override List<CurveSeg> Path()
        {
            var path = new List<CurveSeg>();
            int n = _points.Count;
            if (n < 2) return path;
            for (int i = 0; i < (_closed ? n : n - 1); i++) path.Add(CurveSeg.Line(_points[i], _points[(i + 1) % n]));
            return path;
        }
        internal override Point3d LonePoint() => _points.Count > 0 ? _points[0] : base.LonePoint();

        public override void TransformBy(Matrix3d transform)
        {
            Touch();
            for (int i = 0; i < _points.Count; i++) _points[i] = transform * _points[i];
        }

        public override void Explode(DBObjectCollection entitySet) => LwMath.Explode(Path(), Vector3d.ZAxis, this, entitySet);
    }

    public partial class PolylineVertex3d : Entity
    {
        internal Point3d _position;
        public PolylineVertex3d() { }
        public PolylineVertex3d(Point3d point) { _position = point; }
        public Point3d Position { get => _position; set { Touch(); _position = value; } }
        public override Extents3d GeometricExtents => new Extents3d(_position, _position);
        public override void TransformBy(Matrix3d transform) { Touch(); _position = transform * _position; }
    }
}
