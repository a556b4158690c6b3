using System;
using System.Collections.Generic;
using System.Linq;

namespace Clipper2Lib
{
    /// <summary>
    /// Clipper2 helpers for the topology checks, the hatch split and the area tools. Paths are in
    /// Clipper's integer space and every tolerance comes in already scaled. A line path is read as
    /// an open polyline; a closed polyline repeats its first point at the end.
    /// </summary>
    public static class DravirioExtension
    {
        #region Points and polygons

        /// <summary>
        /// True when inner lies inside outer: no vertex of inner is outside outer and at least one
        /// vertex (or, when all vertices are on its edge, an edge midpoint) is strictly inside.
        /// </summary>
        public static bool IsInPolygon(this Path64 inner, Path64 outer)
        {
            if (inner.Count == 0 || outer.Count < 3) return false;
            bool inside = false;
            foreach (Point64 pt in inner)
            {
                PointInPolygonResult res = Clipper.PointInPolygon(pt, outer);
                if (res == PointInPolygonResult.IsOutside) return false;
                if (res == PointInPolygonResult.IsInside) inside = true;
            }
            if (inside) return true;
            for (int i = 0; i < inner.Count; i++)
            {
                PointInPolygonResult res = Clipper.PointInPolygon(Clipper.MidPoint(inner[i], inner[(i + 1) % inner.Count]), outer);
                if (res == PointInPolygonResult.IsInside) return true;
                if (res == PointInPolygonResult.IsOutside) return false;
            }
            return false;
        }

        /// <summary>
        /// True when the point is in the filled area of the tree (edges count): inside an outer
        /// polygon and not strictly inside one of its holes, unless it is in an island there.
        /// </summary>
        public static bool IsInPolyTree64(this Point64 pt, PolyTree64 polyTree)
        {
            foreach (PolyPath64 outer in polyTree)
            {
                if (IsInOuter(pt, outer)) return true;
            }
            return false;
        }

        private static bool IsInOuter(Point64 pt, PolyPath64 outer)
        {
            if (Clipper.PointInPolygon(pt, outer.Polygon) == PointInPolygonResult.IsOutside) return false;
            foreach (PolyPath64 hole in outer)
            {
                if (Clipper.PointInPolygon(pt, hole.Polygon) == PointInPolygonResult.IsInside)
                {
                    foreach (PolyPath64 island in hole)
                    {
                        if (IsInOuter(pt, island)) return true;
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when the point is inside the closed path or within tol of its outline.
        /// </summary>
        public static bool IsInBoundary(this Point64 pt, Path64 closedPath, double tol)
        {
            if (closedPath.Count == 0) return false;
            if (closedPath.Count > 2 && Clipper.PointInPolygon(pt, closedPath) != PointInPolygonResult.IsOutside) return true;
            double tolSqr = tol * tol;
            for (int i = 0; i < closedPath.Count; i++)
            {
                if (SegDistSqr(pt, closedPath[i], closedPath[(i + 1) % closedPath.Count]) <= tolSqr) return true;
            }
            return false;
        }

        /// <summary>
        /// True when the point is within tol of the line; isStartOrEnd tells that it is within tol
        /// of the first or the last vertex.
        /// </summary>
        public static bool IsOn(this Point64 pt, Path64 path, double tol, out bool isStartOrEnd)
        {
            isStartOrEnd = false;
            if (path.Count == 0) return false;
            double tolSqr = tol * tol;
            if (DistSqr(pt, path, 0, path.Count - 1) > tolSqr) return false;
            isStartOrEnd = Clipper.DistanceSqr(pt, path[0]) <= tolSqr || Clipper.DistanceSqr(pt, path[path.Count - 1]) <= tolSqr;
            return true;
        }

        #endregion

        #region Overlaps

        /// <summary>
        /// Stretches where the line runs over itself again (within tol), each reported once.
        /// Neighbouring segments count only when the line turns back on itself.
        /// </summary>
        public static Paths64 GetSelfOverlap(this Path64 path, double tol)
        {
            double tolSqr = tol * tol;
            double[] cum = Cumulative(path);
            bool Hit(int k, Point64 p)
            {
                for (int j = k + 1; j < path.Count - 1; j++)
                {
                    if (!FarAlong(path, cum, k, j, tol) && !TurnsBack(path, k, j)) continue;
                    if (SegDistSqr(p, path[j], path[j + 1]) <= tolSqr) return true;
                }
                return false;
            }
            return Longer(Stretches(path, tol, path, Hit, true), tol);
        }

        /// <summary>
        /// Stretches of path that run along other (within tol).
        /// </summary>
        public static Paths64 GetOverlap(this Path64 path, Path64 other, double tol)
        {
            double tolSqr = tol * tol;
            return Longer(Stretches(path, tol, other, (k, p) => DistSqr(p, other, 0, other.Count - 1) <= tolSqr, true), tol);
        }

        /// <summary>
        /// Stretches of path that no cover path runs along (within tol).
        /// </summary>
        public static Paths64 GetMustOverlap(this Path64 path, Paths64 cover, double tol)
        {
            double tolSqr = tol * tol;
            Rect64 area = Around(path, tol);
            List<Path64> near = cover.Where(c => c.Count > 0 && area.Intersects(Clipper.GetBounds(c))).ToList();
            List<Point64> cuts = near.SelectMany(c => c).ToList();
            return Stretches(path, tol, cuts, (k, p) => near.Any(c => DistSqr(p, c, 0, c.Count - 1) <= tolSqr), false);
        }

        /// <summary>
        /// Stretches of the line that do not lie on the common edge of two hatches of the same
        /// layer, i.e. where the line does not divide an area of one code. hatches and layers are
        /// parallel lists; hatch loops are closed paths.
        /// </summary>
        public static Paths64 GetMustSplitSameLayerPolygons(this Path64 path, List<Paths64> hatches, List<string> layers, double tol)
        {
            double tolSqr = tol * tol;
            Rect64 area = Around(path, tol);
            List<int> near = Enumerable.Range(0, hatches.Count).Where(h => area.Intersects(Clipper.GetBounds(hatches[h]))).ToList();
            List<Point64> cuts = near.SelectMany(h => hatches[h].SelectMany(l => l)).ToList();
            bool NearHatch(int h, Point64 p) => hatches[h].Any(l => l.Count > 0 && DistSqr(p, l, 0, l.Count - 1) <= tolSqr);
            return Stretches(path, tol, cuts, null, false, (p0, p1, mid) =>
            {
                HashSet<string> seen = new HashSet<string>();
                foreach (int h in near)
                {
                    if (NearHatch(h, p0) && NearHatch(h, p1) && NearHatch(h, mid) && !seen.Add(layers[h])) return true;
                }
                return false;
            });
        }

        #endregion

        #region Intersections and free ends

        /// <summary>
        /// Points where the two lines cross or touch (within tol), merged within tol. Contacts at
        /// an end point of an open line (joined ends, a line ending on the other) are not counted.
        /// </summary>
        public static List<Point64> GetIntersections(this Path64 path, Path64 other, double tol)
        {
            double tolSqr = tol * tol;
            List<Point64> contacts = new List<Point64>();
            for (int i = 0; i < path.Count - 1; i++)
            {
                for (int j = 0; j < other.Count - 1; j++)
                {
                    Contacts(path[i], path[i + 1], other[j], other[j + 1], tolSqr, contacts);
                }
            }
            return contacts.Where(p => !AtOpenEnd(p, path, tolSqr) && !AtOpenEnd(p, other, tolSqr)).ToList();
        }

        /// <summary>
        /// Points where the line crosses or touches itself (within tol), merged within tol.
        /// Segments joined by less than twice tol of line are not compared, and contacts at the
        /// end points of an open line are not counted.
        /// </summary>
        public static List<Point64> GetSelfIntersections(this Path64 path, double tol)
        {
            double tolSqr = tol * tol;
            double[] cum = Cumulative(path);
            List<Point64> contacts = new List<Point64>();
            for (int i = 0; i < path.Count - 1; i++)
            {
                for (int j = i + 1; j < path.Count - 1; j++)
                {
                    if (FarAlong(path, cum, i, j, tol))
                        Contacts(path[i], path[i + 1], path[j], path[j + 1], tolSqr, contacts);
                }
            }
            return contacts.Where(p => !AtOpenEnd(p, path, tolSqr)).ToList();
        }

        /// <summary>
        /// End points of the line touching (within tol) no other path of all and no farther part
        /// of the line itself. all[ownIndex] is the line. A closed line has no free ends.
        /// </summary>
        public static List<Point64> GetFreeEnds(this Path64 path, int ownIndex, Paths64 all, double tol)
        {
            List<Point64> freeEnds = new List<Point64>();
            if (path.Count < 2) return freeEnds;
            double tolSqr = tol * tol;
            double[] cum = Cumulative(path);
            double length = cum[cum.Length - 1];
            for (int e = 0; e < 2; e++)
            {
                Point64 end = e == 0 ? path[0] : path[path.Count - 1];
                bool touches = false;
                for (int n = 0; n < all.Count && !touches; n++)
                {
                    if (n != ownIndex && all[n].Count > 0 && DistSqr(end, all[n], 0, all[n].Count - 1) <= tolSqr) touches = true;
                }
                for (int j = 0; j < path.Count - 1 && !touches; j++)
                {
                    Point64 q = InternalClipper.GetClosestPtOnSegment(end, path[j], path[j + 1]);
                    double along = cum[j] + Math.Sqrt(Clipper.DistanceSqr(path[j], q));
                    if (e == 1) along = length - along;
                    if (along > 2 * tol && Clipper.DistanceSqr(end, q) <= tolSqr) touches = true;
                }
                if (!touches) freeEnds.Add(end);
            }
            return freeEnds;
        }

        #endregion

        #region Hatch geometry

        /// <summary>
        /// Checks the loops of one hatch. isIncorrect: a loop with fewer than three distinct
        /// vertices or no area. Otherwise defects gets the defect points: vertices that coincide
        /// (within tol), vertices on another segment, and crossings of the loop edges.
        /// </summary>
        public static bool IsGeometricalyCorrect(this Paths64 paths, double tol, out List<Point64> defects, out bool isIncorrect)
        {
            defects = new List<Point64>();
            isIncorrect = false;
            double tolSqr = tol * tol;
            List<Path64> rings = new List<Path64>();
            foreach (Path64 p in paths)
            {
                Path64 ring = new Path64(p);
                if (ring.Count > 1 && ring[0] == ring[ring.Count - 1]) ring.RemoveAt(ring.Count - 1);
                if (Clipper.StripDuplicates(ring, true).Count < 3 || Clipper.Union(new Paths64 { ring }, FillRule.EvenOdd).Count == 0) isIncorrect = true;
                rings.Add(ring);
            }
            if (isIncorrect) return false;

            // every edge as (ring, index of its first vertex)
            List<(int r, int i)> edges = new List<(int, int)>();
            for (int r = 0; r < rings.Count; r++)
                for (int i = 0; i < rings[r].Count; i++) edges.Add((r, i));
            Point64 A((int r, int i) e) => rings[e.r][e.i];
            Point64 B((int r, int i) e) => rings[e.r][(e.i + 1) % rings[e.r].Count];

            for (int a = 0; a < edges.Count; a++)
            {
                for (int b = a + 1; b < edges.Count; b++)
                {
                    var ea = edges[a];
                    var eb = edges[b];
                    if (Clipper.DistanceSqr(A(ea), A(eb)) <= tolSqr) AddUnique(defects, A(ea), tolSqr);
                    bool adjacent = ea.r == eb.r && (eb.i == ea.i + 1 || (ea.i == 0 && eb.i == rings[ea.r].Count - 1));
                    if (adjacent) continue;
                    List<Point64> contacts = new List<Point64>();
                    Contacts(A(ea), B(ea), A(eb), B(eb), tolSqr, contacts);
                    foreach (Point64 c in contacts) AddUnique(defects, c, tolSqr);
                }
            }
            return defects.Count == 0;
        }

        /// <summary>
        /// Drops, in place, the top-level polygons (with their holes and islands) that are nowhere
        /// wider than minWidth: they vanish when shrunk by half of it.
        /// </summary>
        public static void RemovePolygonsByMinWidth(this PolyTree64 polyTree, double minWidth)
        {
            List<PolyPath64> keep = new List<PolyPath64>();
            foreach (PolyPath64 outer in polyTree)
            {
                if (Clipper.InflatePaths(SubtreePaths(outer), -minWidth / 2, JoinType.Round, EndType.Polygon).Count > 0) keep.Add(outer);
            }
            if (keep.Count == polyTree.Count) return;
            polyTree.Clear();
            foreach (PolyPath64 outer in keep) CopyInto(polyTree, outer);
        }

        /// <summary>
        /// Offsets the polygon (with its holes and islands) in place; holes shrink as the outline
        /// grows. When the offset parts it, the node keeps the largest part.
        /// </summary>
        public static void Inflate(this PolyPath64 polyPath, double delta, JoinType joinType, EndType endType, double miterLimit)
        {
            ClipperOffset offset = new ClipperOffset(miterLimit);
            offset.AddPaths(SubtreePaths(polyPath), joinType, endType);
            PolyTree64 result = new PolyTree64();
            offset.Execute(delta, result);

            if (polyPath.Polygon == null)
            {
                polyPath.Clear();
                foreach (PolyPath64 child in result) CopyInto(polyPath, child);
                return;
            }
            PolyPath64 largest = null;
            foreach (PolyPath64 child in result)
            {
                if (largest == null || Math.Abs(Clipper.Area(child.Polygon)) > Math.Abs(Clipper.Area(largest.Polygon))) largest = child;
            }
            polyPath.Polygon.Clear();
            polyPath.Clear();
            if (largest == null) return;
            polyPath.Polygon.AddRange(largest.Polygon);
            foreach (PolyPath64 child in largest) CopyInto(polyPath, child);
        }

        /// <summary>
        /// Simplifies every polygon of the node and its children in place (Clipper.SimplifyPath,
        /// closed).
        /// </summary>
        public static void Simplify(this PolyPath64 polyPath, double epsilon)
        {
            if (polyPath.Polygon != null)
            {
                Path64 simple = Clipper.SimplifyPath(polyPath.Polygon, epsilon, true);
                polyPath.Polygon.Clear();
                polyPath.Polygon.AddRange(simple);
            }
            foreach (PolyPath64 child in polyPath) child.Simplify(epsilon);
        }

        /// <summary>
        /// True when a hole of the tree holds an island.
        /// </summary>
        public static bool ContainsHoleWithNestedPolygon(this PolyTree64 polyTree)
        {
            return HasIslandInHole(polyTree);
        }

        private static bool HasIslandInHole(PolyPath64 node)
        {
            foreach (PolyPath64 child in node)
            {
                if ((child.IsHole && child.Count > 0) || HasIslandInHole(child)) return true;
            }
            return false;
        }

        /// <summary>
        /// Splits the node into single areas: each outline with its own holes (outline positive,
        /// holes negative), then the same for every island in those holes.
        /// </summary>
        public static List<Paths64> ToSinglePaths64List(this PolyPath64 polyPath)
        {
            List<Paths64> list = new List<Paths64>();
            AddSingleAreas(polyPath, list);
            return list;
        }

        private static void AddSingleAreas(PolyPath64 outer, List<Paths64> list)
        {
            if (outer.Polygon == null)
            {
                foreach (PolyPath64 child in outer) AddSingleAreas(child, list);
                return;
            }
            Paths64 area = new Paths64 { Oriented(outer.Polygon, true) };
            list.Add(area);
            foreach (PolyPath64 hole in outer)
            {
                area.Add(Oriented(hole.Polygon, false));
                foreach (PolyPath64 island in hole) AddSingleAreas(island, list);
            }
        }

        #endregion

        #region Private helpers

        private static Path64 Oriented(Path64 path, bool positive)
        {
            return Clipper.IsPositive(path) == positive ? new Path64(path) : Clipper.ReversePath(path);
        }

        private static Rect64 Around(Path64 path, double tol)
        {
            Rect64 r = Clipper.GetBounds(path);
            long d = (long)Math.Ceiling(tol);
            return new Rect64(r.left - d, r.top - d, r.right + d, r.bottom + d);
        }

        private static Paths64 SubtreePaths(PolyPath64 node)
        {
            Paths64 paths = new Paths64();
            if (node.Polygon != null) paths.Add(node.Polygon);
            foreach (PolyPath64 child in node) paths.AddRange(SubtreePaths(child));
            return paths;
        }

        private static void CopyInto(PolyPath64 parent, PolyPath64 source)
        {
            PolyPath64 copy = (PolyPath64)parent.AddChild(source.Polygon);
            foreach (PolyPath64 child in source) CopyInto(copy, child);
        }

        private static double SegDistSqr(Point64 pt, Point64 a, Point64 b)
        {
            return Clipper.DistanceSqr(pt, InternalClipper.GetClosestPtOnSegment(pt, a, b));
        }

        /// <summary>
        /// Squared distance from pt to the segments first..last of path (a single point when the
        /// path has one).
        /// </summary>
        private static double DistSqr(Point64 pt, Path64 path, int first, int last)
        {
            if (path.Count == 1) return Clipper.DistanceSqr(pt, path[0]);
            double best = double.MaxValue;
            for (int i = first; i < last; i++) best = Math.Min(best, SegDistSqr(pt, path[i], path[i + 1]));
            return best;
        }

        private static double[] Cumulative(Path64 path)
        {
            double[] cum = new double[Math.Max(path.Count, 1)];
            for (int i = 1; i < path.Count; i++) cum[i] = cum[i - 1] + Math.Sqrt(Clipper.DistanceSqr(path[i - 1], path[i]));
            return cum;
        }

        private static bool IsClosed(Path64 path) => path.Count > 2 && path[0] == path[path.Count - 1];

        /// <summary>
        /// True when segments k &lt; j are joined by more than twice tol of line between them (both
        /// ways round for a closed line).
        /// </summary>
        private static bool FarAlong(Path64 path, double[] cum, int k, int j, double tol)
        {
            double between = cum[j] - cum[k + 1];
            if (IsClosed(path)) between = Math.Min(between, cum[cum.Length - 1] - cum[j + 1] + cum[k]);
            return between > 2 * tol;
        }

        private static bool TurnsBack(Path64 path, int k, int j)
        {
            double dot = (double)(path[k + 1].X - path[k].X) * (path[j + 1].X - path[j].X)
                + (double)(path[k + 1].Y - path[k].Y) * (path[j + 1].Y - path[j].Y);
            return dot < 0;
        }

        private static bool AtOpenEnd(Point64 pt, Path64 path, double tolSqr)
        {
            return path.Count > 0 && !IsClosed(path)
                && (Clipper.DistanceSqr(pt, path[0]) <= tolSqr || Clipper.DistanceSqr(pt, path[path.Count - 1]) <= tolSqr);
        }

        private static void AddUnique(List<Point64> points, Point64 pt, double tolSqr)
        {
            if (!points.Any(p => Clipper.DistanceSqr(p, pt) <= tolSqr)) points.Add(pt);
        }

        /// <summary>
        /// Adds the proper crossing point of segments a and b, and every end point of one lying
        /// within tol of the other.
        /// </summary>
        private static void Contacts(Point64 a1, Point64 a2, Point64 b1, Point64 b2, double tolSqr, List<Point64> into)
        {
            if (InternalClipper.CrossProductSign(b1, b2, a1) * InternalClipper.CrossProductSign(b1, b2, a2) < 0
                && InternalClipper.CrossProductSign(a1, a2, b1) * InternalClipper.CrossProductSign(a1, a2, b2) < 0
                && InternalClipper.GetLineIntersectPt(a1, a2, b1, b2, out Point64 ip))
            {
                AddUnique(into, ip, tolSqr);
            }
            if (SegDistSqr(a1, b1, b2) <= tolSqr) AddUnique(into, a1, tolSqr);
            if (SegDistSqr(a2, b1, b2) <= tolSqr) AddUnique(into, a2, tolSqr);
            if (SegDistSqr(b1, a1, a2) <= tolSqr) AddUnique(into, b1, tolSqr);
            if (SegDistSqr(b2, a1, a2) <= tolSqr) AddUnique(into, b2, tolSqr);
        }

        /// <summary>
        /// Cuts each segment of path where a cut vertex lies within tol of it and joins the pieces
        /// whose hit test equals wanted into stretches. A piece is hit when its two ends and its
        /// middle are hit (or when pieceHit says so).
        /// </summary>
        private static Paths64 Stretches(Path64 path, double tol, IEnumerable<Point64> cutVertices,
            Func<int, Point64, bool> hit, bool wanted, Func<Point64, Point64, Point64, bool> pieceHit = null)
        {
            Paths64 result = new Paths64();
            Path64 current = new Path64();
            void Flush()
            {
                if (current.Count > 1) result.Add(current);
                current = new Path64();
            }
            double tolSqr = tol * tol;
            for (int k = 0; k < path.Count - 1; k++)
            {
                Point64 a = path[k], b = path[k + 1];
                double dx = b.X - a.X, dy = b.Y - a.Y, lenSqr = dx * dx + dy * dy;
                if (lenSqr == 0) continue;
                List<double> ts = new List<double> { 0, 1 };
                foreach (Point64 v in cutVertices)
                {
                    double t = ((v.X - a.X) * dx + (v.Y - a.Y) * dy) / lenSqr;
                    if (t > 0 && t < 1 && SegDistSqr(v, a, b) <= tolSqr) ts.Add(t);
                }
                ts.Sort();
                Point64 At(double t) => t == 0 ? a : t == 1 ? b : new Point64(a.X + t * dx, a.Y + t * dy);
                for (int n = 0; n < ts.Count - 1; n++)
                {
                    Point64 p0 = At(ts[n]), p1 = At(ts[n + 1]);
                    if (p0 == p1) continue;
                    Point64 mid = At((ts[n] + ts[n + 1]) / 2);
                    bool isHit = pieceHit != null ? pieceHit(p0, p1, mid) : hit(k, p0) && hit(k, p1) && hit(k, mid);
                    if (isHit == wanted)
                    {
                        if (current.Count == 0) current.Add(p0);
                        else if (current[current.Count - 1] != p0) { Flush(); current.Add(p0); }
                        current.Add(p1);
                    }
                    else Flush();
                }
            }
            Flush();
            return result;
        }

        private static Paths64 Longer(Paths64 stretches, double tol)
        {
            Paths64 result = new Paths64();
            foreach (Path64 s in stretches)
            {
                double length = 0;
                for (int i = 1; i < s.Count; i++) length += Math.Sqrt(Clipper.DistanceSqr(s[i - 1], s[i]));
                if (length > tol) result.Add(s);
            }
            return result;
        }

        #endregion
    }
}
