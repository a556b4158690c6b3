// Stand-in for AutoCAD's managed API (Autodesk.AutoCAD.DatabaseServices): written for the SkaiTopas plug-in.
// A region is a set of polygon rings in its plane (outer rings counter-clockwise, holes clockwise); arcs are
// flattened into short chords and the Boolean operations are handed on to Clipper2.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Clipper2Lib;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum BooleanOperationType { BoolUnite = 0, BoolIntersect = 1, BoolSubtract = 2 }

    public partial class Region : Entity
    {
        internal List<List<Point2d>> _rings = new List<List<Point2d>>();
        internal Vector3d _normal = Vector3d.ZAxis;
        internal double _elevation;

        // Clipper works in integers: drawing units times Scale.
        const double Scale = 1e6, ChordHeight = 1e-5, JoinTolerance = 1e-6;

        public Region() { }

        static Autodesk.AutoCAD.Runtime.Exception Error(ErrorStatus s) => new Autodesk.AutoCAD.Runtime.Exception(s);

        public bool IsNull => _rings.Count == 0;

        public double Area
        {
            get
            {
                // The sum runs over the chord polygons, so a region with curved edges reports an
                // area slightly different from AutoCAD's, whose regions keep arcs exactly.
                double sum = 0;
                foreach (List<Point2d> ring in _rings)
                    for (int i = 0; i < ring.Count; i++)
                    {
                        Point2d o = ring[0], a = ring[i], b = ring[(i + 1) % ring.Count];
                        sum += ((a.X - o.X) * (b.Y - o.Y) - (b.X - o.X) * (a.Y - o.Y)) / 2;
                    }
                return Math.Abs(sum);
            }
        }

        // One region for every closed loop the curves make (a closed curve alone, or curves joined end to end).
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curveSegments)
        {
            var open = new List<List<Point3d>>();
            var closed = new List<List<Point3d>>();
            foreach (DBObject o in curveSegments)
            {
                List<Point3d> pts = Flatten((o as Curve ?? throw Error(ErrorStatus.NotThatKindOfClass)).Path());
                if (pts.Count < 2) continue;
                (Near(pts[0], pts[pts.Count - 1]) ? closed : open).Add(pts);
            }
            while (open.Count > 0)
            {
                var chain = new List<Point3d>(open[0]);
                open.RemoveAt(0);
                for (bool grown = true; grown && !Near(chain[0], chain[chain.Count - 1]);)
                {
                    grown = false;
                    for (int i = 0; i < open.Count && !grown; i++)
                    {
                        List<Point3d> p = open[i];
                        if (Near(chain[chain.Count - 1], p[p.Count - 1])) p = Enumerable.Reverse(p).ToList();
                        else if (!Near(chain[chain.Count - 1], p[0])) continue;
                        chain.AddRange(p.Skip(1));
                        open.RemoveAt(i);
                        grown = true;
                    }
                }
                if (Near(chain[0], chain[chain.Count - 1])) closed.Add(chain);
            }
            var result = new DBObjectCollection();
            foreach (List<Point3d> ring in closed)
            {
                Region r = FromRing(ring);
                if (r != null && !r.IsNull) result.Add(r);
            }
            if (result.Count == 0) throw Error(ErrorStatus.InvalidInput);
            return result;
        }

        static bool Near(Point3d a, Point3d b) => a.DistanceTo(b) <= JoinTolerance;

        // Points along WCS pieces; an arc gets chords within ChordHeight, at most 1024 per turn.
        static List<Point3d> Flatten(List<CurveSeg> path)
        {
            var pts = new List<Point3d>();
            foreach (CurveSeg s in path)
            {
                if (pts.Count == 0) pts.Add(s.A);
                int n = 1;
                if (s.IsArc)
                {
                    double step = s.R > ChordHeight ? 2 * Math.Acos(1 - ChordHeight / s.R) : Math.PI;
                    n = Math.Max(1, Math.Min((int)Math.Ceiling(s.S / step), (int)Math.Ceiling(s.S / (2 * Math.PI) * 1024)));
                }
                for (int k = 1; k <= n; k++) pts.Add(s.At((double)k / n));
            }
            return pts;
        }

        static Region FromRing(List<Point3d> ring)
        {
            Vector3d n = new Vector3d(0, 0, 0);
            for (int i = 0; i < ring.Count; i++)
            {
                Point3d a = ring[i], b = ring[(i + 1) % ring.Count];
                n += new Vector3d((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
            }
            if (n.Length <= 1e-12) return null;
            if (n.Z < 0 || n.Z == 0 && (n.Y < 0 || n.Y == 0 && n.X < 0)) n = -n;
            var region = new Region { _normal = n.GetNormal() };
            Matrix3d toPlane = Matrix3d.WorldToPlane(region._normal);
            var pts = ring.Select(p => toPlane * p).ToList();
            region._elevation = pts[0].Z;
            region._rings = FromPaths(Clipper.Union(new Paths64 { ToPath(pts.Select(p => new Point2d(p.X, p.Y))) }, FillRule.NonZero));
            return region;
        }

        static Path64 ToPath(IEnumerable<Point2d> ring)
        {
            var path = new Path64(ring.Select(p => new Point64((long)Math.Round(p.X * Scale), (long)Math.Round(p.Y * Scale))));
            if (Clipper.Area(path) < 0) path.Reverse();
            return path;
        }

        static Paths64 ToPaths(List<List<Point2d>> rings)
            => new Paths64(rings.Select(r => new Path64(r.Select(p => new Point64((long)Math.Round(p.X * Scale), (long)Math.Round(p.Y * Scale))))));

        static List<List<Point2d>> FromPaths(Paths64 paths)
            => paths.Where(p => p.Count >= 3).Select(p => p.Select(q => new Point2d(q.X / Scale, q.Y / Scale)).ToList()).ToList();

        public void BooleanOperation(BooleanOperationType operation, Region otherRegion)
        {
            if (otherRegion == null || otherRegion == this) throw Error(ErrorStatus.InvalidInput);
            if (!IsNull && !otherRegion.IsNull && (!_normal.IsEqualTo(otherRegion._normal) || Math.Abs(_elevation - otherRegion._elevation) > 1e-9))
                throw Error(ErrorStatus.NotApplicable);
            if (IsNull) { _normal = otherRegion._normal; _elevation = otherRegion._elevation; }
            ClipType type = operation == BooleanOperationType.BoolUnite ? ClipType.Union
                : operation == BooleanOperationType.BoolIntersect ? ClipType.Intersection : ClipType.Difference;
            var clipper = new Clipper64();
            clipper.AddSubject(ToPaths(_rings));
            clipper.AddClip(ToPaths(otherRegion._rings));
            var solution = new Paths64();
            clipper.Execute(type, FillRule.NonZero, solution);
            Touch();
            otherRegion.Touch();
            _rings = FromPaths(solution);
            otherRegion._rings = new List<List<Point2d>>();
        }

        Point3d ToWcs(Point2d p) => Matrix3d.PlaneToWorld(_normal) * new Point3d(p.X, p.Y, _elevation);

        public override Extents3d GeometricExtents
        {
            get
            {
                if (IsNull) return base.GeometricExtents;
                var ext = new Extents3d(ToWcs(_rings[0][0]), ToWcs(_rings[0][0]));
                foreach (Point2d p in _rings.SelectMany(r => r)) ext.AddPoint(ToWcs(p));
                return ext;
            }
        }

        public override void TransformBy(Matrix3d transform)
        {
            if (IsNull) return;
            Vector3d n = (transform * _normal).GetNormal();
            Matrix3d toPlane = Matrix3d.WorldToPlane(n);
            var rings = _rings.Select(r => r.Select(p => toPlane * (transform * ToWcs(p))).ToList()).ToList();
            Touch();
            _elevation = rings[0][0].Z;
            _normal = n;
            _rings = rings.Select(r => r.Select(p => new Point2d(p.X, p.Y)).ToList()).ToList();
            double sum = _rings.Sum(r => Clipper.Area(new PathD(r.Select(p => new PointD(p.X, p.Y)))));
            if (sum < 0) foreach (List<Point2d> r in _rings) r.Reverse();
        }

        // The boundary as lines (arcs were flattened when the region was made).
        public override void Explode(DBObjectCollection entitySet)
        {
            // Only straight lines come out, one per chord edge, so a circle's region explodes into
            // many short lines; AutoCAD's Region explodes into the boundary's own curves, arcs and
            // circles included.
            foreach (List<Point2d> ring in _rings)
                for (int i = 0; i < ring.Count; i++)
                {
                    var line = new Line(ToWcs(ring[i]), ToWcs(ring[(i + 1) % ring.Count]));
                    line.SetPropertiesFrom(this);
                    entitySet.Add(line);
                }
        }
    }
}
