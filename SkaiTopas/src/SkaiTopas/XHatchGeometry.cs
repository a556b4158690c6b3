/*
 * Turns loose line and arc segments into closed hatch boundaries: an outer loop, its direct holes
 * and a fill origin, together with issues tied to the source segments. Bulged segments are first
 * flattened into chords, but only on the seed-point path. Every segment is then cut at its
 * crossings, endpoints within MatchTolerance are merged into nodes of a shared PlanarGraph, and
 * small gaps are healed. Dangling branches and bridges are pruned, and faces are traced over
 * neighbour lists that must be sorted by angle before any walk. Each chosen face gets holes
 * dissolved from the faces inside it and is checked for self-touching outlines, required linetypes
 * left unused and invalid input. Separately, boundary vertices that lie close to another edge can
 * be reported as risky.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SkaiTopas
{
    internal static class XHatchGeometry
    {
        /// <summary>
        /// Degeneracy threshold for lengths and areas, also added as slack to the short-segment
        /// limit.
        /// </summary>
        internal const double Eps = 1e-9;
        /// <summary>
        /// A boundary edge no longer than this plus Eps counts as short, and a vertex within this
        /// distance of another edge counts as risky.
        /// </summary>
        private const double ShortBoundarySegmentTolerance = 0.01;
        /// <summary>
        /// Largest gap that HealSmallGaps closes. It is also the reach within which segments near
        /// an arc affect how the arc is flattened.
        /// </summary>
        private const double GapTolerance = 0.01;
        /// <summary>
        /// Points closer than this are the same node. It is also the cell size of the endpoint
        /// grid, so matches always sit in adjacent cells.
        /// </summary>
        private const double MatchTolerance = 1e-7;
        /// <summary>
        /// Applied to the cross product of the two direction vectors, which equals L1·L2·sinθ,
        /// after scaling by max(1, L1·L2).
        /// </summary>
        private const double ParallelTolerance = 1e-12;

        /// <summary>
        /// Reason attached to a required-linetype source whose edge was removed by pruning, both in
        /// topology issues and in per-boundary issues.
        /// </summary>
        private const string RequiredBoundaryReason =
            "Šio linijos tipo linijinis EO privalo formuoti ploto ribą, bet jo ruožas yra tiltelis arba atvira šaka ir nesudaro uždaro kontūro.";

        /// <summary>
        /// Linetype names whose segments must end up on a closed contour. BuildHatchTopology
        /// matches them case-insensitively, treating a null name as empty.
        /// </summary>
        private static readonly HashSet<string> RequiredAreaLinetypes = new HashSet<string>(
            new[]
            {
                "2221", "2222", "2223", "2234", "2244", "2310", "2340", "2431", "2432", "2433",
                "2434", "2435", "2436", "2437", "2439", "2440", "2503", "2504", "2631", "2632",
                "2633", "2634", "2636", "2640", "2653", "2724"
            },
            StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Checks the outer loop and each direct hole, including the closing edge from the last
        /// vertex back to the first.
        /// </summary>
        internal static bool HasShortBoundarySegments(HatchBoundaryResult boundary)
        {
            if (HasShortLoopSegment(boundary.Outer))
                return true;
            return boundary.DirectHoles.Any(HasShortLoopSegment);
        }

        /// <summary>
        /// A vertex is risky when either of its own edges is short, or when any other edge of any
        /// loop in this boundary passes within the limit of it. The other-edge test uses a
        /// bounding-box tree instead of comparing every vertex with every segment. Points that fall
        /// into the same MatchTolerance grid cell are reported once, in loop order with the outer
        /// loop first.
        /// </summary>
        internal static List<Autodesk.AutoCAD.Geometry.Point2d> GetBoundaryRiskVertices(HatchBoundaryResult boundary)
        {
            List<LoopInfo> loops = new List<LoopInfo> { boundary.Outer };
            loops.AddRange(boundary.DirectHoles);

            List<RiskSegment> segments = new List<RiskSegment>();
            for (int loopIndex = 0; loopIndex < loops.Count; loopIndex++)
            {
                List<Autodesk.AutoCAD.Geometry.Point2d> vertices = loops[loopIndex].Vertices;
                for (int i = 0; i < vertices.Count; i++)
                {
                    // Each segment remembers its loop and starting vertex, because BuildRiskIndex
                    // reorders the list and the query must still recognise the vertex's own two
                    // edges.
                    segments.Add(new RiskSegment
                    {
                        A = vertices[i],
                        B = vertices[(i + 1) % vertices.Count],
                        LoopIndex = loopIndex,
                        StartIndex = i
                    });
                }
            }

            // BuildRiskIndex sorts the segments list in place, range by range. The tree nodes hold
            // index ranges into that reordered list, so the list must not change after this call.
            RiskSegmentNode index = BuildRiskIndex(segments, 0, segments.Count);
            const double limit = ShortBoundarySegmentTolerance + Eps;
            List<Autodesk.AutoCAD.Geometry.Point2d> result = new List<Autodesk.AutoCAD.Geometry.Point2d>();
            HashSet<XGeometry.GridKey> seen = new HashSet<XGeometry.GridKey>();

            for (int loopIndex = 0; loopIndex < loops.Count; loopIndex++)
            {
                List<Autodesk.AutoCAD.Geometry.Point2d> vertices = loops[loopIndex].Vertices;
                for (int i = 0; i < vertices.Count; i++)
                {
                    Autodesk.AutoCAD.Geometry.Point2d point = vertices[i];
                    // For example, with a limit of 0.010000001, a vertex whose next neighbour is
                    // 0.005 away is risky through the first test. A vertex whose own edges are
                    // long but which lies 0.003 from an edge of a hole is caught only by the tree
                    // query.
                    bool risky = Distance(point, vertices[(i + 1) % vertices.Count]) <= limit
                        || Distance(point, vertices[(i + vertices.Count - 1) % vertices.Count]) <= limit
                        || HasNearbyRiskSegment(index, segments, point, loopIndex, i, vertices.Count, limit);
                    // The grid key is tested before adding, so a second vertex at the same snapped
                    // position is not reported again.
                    if (risky && seen.Add(GetGridKey(point, MatchTolerance)))
                        result.Add(point);
                }
            }
            return result;
        }

        /// <summary>
        /// Collects risky vertices of several boundaries and drops any point whose grid cell was
        /// already reported, whichever boundary it came from.
        /// </summary>
        internal static List<Autodesk.AutoCAD.Geometry.Point2d> GetBoundaryRiskVertices(IEnumerable<HatchBoundaryResult> boundaries)
        {
            List<Autodesk.AutoCAD.Geometry.Point2d> result = new List<Autodesk.AutoCAD.Geometry.Point2d>();
            HashSet<XGeometry.GridKey> seen = new HashSet<XGeometry.GridKey>();
            foreach (HatchBoundaryResult boundary in boundaries)
            {
                foreach (Autodesk.AutoCAD.Geometry.Point2d point in GetBoundaryRiskVertices(boundary))
                {
                    if (seen.Add(GetGridKey(point, MatchTolerance)))
                        result.Add(point);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a binary tree over segments[start, start+count). Each node stores the bounding
        /// box of its range. A range of more than 8 segments is sorted by midpoint along the longer
        /// box side and split in half, so leaves hold at most 8 segments and an inner node always
        /// has two children.
        /// </summary>
        private static RiskSegmentNode BuildRiskIndex(List<RiskSegment> segments, int start, int count)
        {
            if (count == 0)
                return null;

            RiskSegmentNode node = new RiskSegmentNode
            {
                MinX = double.PositiveInfinity,
                MinY = double.PositiveInfinity,
                MaxX = double.NegativeInfinity,
                MaxY = double.NegativeInfinity,
                Start = start,
                Count = count
            };
            for (int i = start; i < start + count; i++)
            {
                RiskSegment segment = segments[i];
                node.MinX = Math.Min(node.MinX, Math.Min(segment.A.X, segment.B.X));
                node.MinY = Math.Min(node.MinY, Math.Min(segment.A.Y, segment.B.Y));
                node.MaxX = Math.Max(node.MaxX, Math.Max(segment.A.X, segment.B.X));
                node.MaxY = Math.Max(node.MaxY, Math.Max(segment.A.Y, segment.B.Y));
            }

            // Half of a range above 8 is at least 4, so neither child is ever null when this
            // branch runs.
            if (count > 8)
            {
                bool byX = node.MaxX - node.MinX >= node.MaxY - node.MinY;
                // Sorting by A+B gives the same order as sorting by midpoints and avoids the
                // halving.
                segments.Sort(start, count, Comparer<RiskSegment>.Create((a, b) =>
                    byX
                        ? (a.A.X + a.B.X).CompareTo(b.A.X + b.B.X)
                        : (a.A.Y + a.B.Y).CompareTo(b.A.Y + b.B.Y)));
                int half = count / 2;
                node.Left = BuildRiskIndex(segments, start, half);
                node.Right = BuildRiskIndex(segments, start + half, count - half);
            }
            return node;
        }

        /// <summary>
        /// Returns true if a segment that does not touch this vertex lies within the limit of the
        /// point. A node whose box, widened by the limit, misses the point is skipped together with
        /// its whole subtree. Only leaves compare actual distances.
        /// </summary>
        private static bool HasNearbyRiskSegment(RiskSegmentNode node, List<RiskSegment> segments,
            Autodesk.AutoCAD.Geometry.Point2d point, int loop, int vertex, int vertexCount, double limit)
        {
            if (node == null
                || point.X < node.MinX - limit || point.X > node.MaxX + limit
                || point.Y < node.MinY - limit || point.Y > node.MaxY + limit)
                return false;

            if (node.Left != null)
            {
                // Inner nodes always have both children, so Right is non-null whenever Left is.
                return HasNearbyRiskSegment(node.Left, segments, point, loop, vertex, vertexCount, limit)
                    || HasNearbyRiskSegment(node.Right, segments, point, loop, vertex, vertexCount, limit);
            }

            for (int i = node.Start; i < node.Start + node.Count; i++)
            {
                RiskSegment segment = segments[i];
                // Within the same loop, the segment starting at this vertex and the one ending at
                // it, (StartIndex+1) % vertexCount, are its own edges. Their zero distance must
                // not count.
                bool adjacent = segment.LoopIndex == loop
                    && (segment.StartIndex == vertex || (segment.StartIndex + 1) % vertexCount == vertex);
                if (adjacent)
                    continue;
                double parameter;
                if (Distance(point, ClosestPointOnSegment(point, segment.A, segment.B, out parameter)) <= limit)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tries the vertex mean of the outer loop first. If that is not strictly inside the fill,
        /// it scans along a horizontal line and then a vertical one, taking the middle of the
        /// widest inside span. It throws when all three fail. Null holes are treated as none.
        /// </summary>
        internal static Autodesk.AutoCAD.Geometry.Point2d GetHatchOrigin(LoopInfo outer, List<LoopInfo> holes = null)
        {
            Autodesk.AutoCAD.Geometry.Point2d mean = GetVertexMean(outer);
            holes = holes ?? new List<LoopInfo>();
            if (IsPointInHatchInterior(mean, outer, holes))
                return mean;

            Autodesk.AutoCAD.Geometry.Point2d point;
            if (TryGetScanlineOrigin(outer, holes, mean, false, out point)
                || TryGetScanlineOrigin(outer, holes, mean, true, out point))
                return point;

            throw new InvalidOperationException("Nepavyko parinkti brūkšniavimo Origin užpildomos srities viduje.");
        }

        /// <summary>
        /// The point must be inside the outer loop, outside every hole and not on any edge of any
        /// loop. PointInPolygon counts points within MatchTolerance of an edge as inside, so the
        /// explicit edge-distance test is needed to reject points sitting on the boundary.
        /// </summary>
        internal static bool IsPointInHatchInterior(Autodesk.AutoCAD.Geometry.Point2d point, LoopInfo outer, List<LoopInfo> holes)
        {
            if (!PointInPolygon(point, outer.Vertices))
                return false;

            // The outer loop is included so that its edges are also checked. Only its containment
            // test is skipped.
            foreach (LoopInfo loop in new[] { outer }.Concat(holes))
            {
                if (loop != outer && PointInPolygon(point, loop.Vertices))
                    return false;

                for (int i = 0; i < loop.Vertices.Count; i++)
                {
                    Autodesk.AutoCAD.Geometry.Point2d a = loop.Vertices[i];
                    Autodesk.AutoCAD.Geometry.Point2d b = loop.Vertices[(i + 1) % loop.Vertices.Count];
                    double dx = b.X - a.X;
                    double dy = b.Y - a.Y;
                    double lengthSquared = dx * dx + dy * dy;
                    // Zero-length edges have no direction to project onto, and their endpoints are
                    // also endpoints of neighbouring edges.
                    if (lengthSquared <= 0.0)
                        continue;

                    double px = point.X - a.X;
                    double py = point.Y - a.Y;
                    double t = (px * dx + py * dy) / lengthSquared;
                    if (t >= 0.0 && t <= 1.0)
                    {
                        double offsetX = px - t * dx;
                        double offsetY = py - t * dy;
                        // A squared offset of 1e-18 is a distance of 1e-9, the same as Eps. This
                        // is much tighter than the MatchTolerance that PointInPolygon uses.
                        if (offsetX * offsetX + offsetY * offsetY <= 1e-18)
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Picks a scan level strictly between two consecutive vertex coordinates, so the scan line
        /// never passes through a vertex, choosing the one nearest the center. It then intersects
        /// every edge of all loops with that line, and uses even-odd pairing of the sorted
        /// crossings to find the inside spans. Example: a 10×10 square with a hole spanning 4..6 in
        /// both axes has its mean (5,5) inside the hole. Levels are 0, 4, 6 and 10, so the scan is
        /// at y = 5. Crossings are x = 0, 4, 6 and 10, giving spans of width 4 each; the first is
        /// kept, so the result is (2,5).
        /// </summary>
        private static bool TryGetScanlineOrigin(LoopInfo outer, List<LoopInfo> holes,
            Autodesk.AutoCAD.Geometry.Point2d center, bool vertical, out Autodesk.AutoCAD.Geometry.Point2d point)
        {
            point = default(Autodesk.AutoCAD.Geometry.Point2d);
            List<LoopInfo> loops = new[] { outer }.Concat(holes).ToList();
            // For a horizontal scan (vertical false) the levels are Y values, and the crossings
            // are measured along X.
            List<double> levels = loops
                .SelectMany(l => l.Vertices)
                .Select(p => vertical ? p.X : p.Y)
                .Distinct()
                .OrderBy(v => v)
                .ToList();

            double centerLevel = vertical ? center.X : center.Y;
            double scanLevel = 0.0;
            double bestOffset = double.PositiveInfinity;
            for (int i = 1; i < levels.Count; i++)
            {
                double middle = levels[i - 1] + (levels[i] - levels[i - 1]) * 0.5;
                // When two levels are adjacent doubles, the midpoint rounds onto one of them and
                // would hit vertices, so that gap is skipped.
                if (middle <= levels[i - 1] || middle >= levels[i])
                    continue;
                double offset = Math.Abs(middle - centerLevel);
                if (offset < bestOffset)
                {
                    bestOffset = offset;
                    scanLevel = middle;
                }
            }
            if (double.IsPositiveInfinity(bestOffset))
                return false;

            // Crossings are stored relative to the smallest coordinate along the scan, which keeps
            // their magnitudes, and the width subtractions, small.
            double baseValue = loops.SelectMany(l => l.Vertices).Min(p => vertical ? p.Y : p.X);
            List<double> crossings = new List<double>();
            foreach (LoopInfo loop in loops)
            {
                for (int i = 0; i < loop.Vertices.Count; i++)
                {
                    Autodesk.AutoCAD.Geometry.Point2d a = loop.Vertices[i];
                    Autodesk.AutoCAD.Geometry.Point2d b = loop.Vertices[(i + 1) % loop.Vertices.Count];
                    double startLevel = vertical ? a.X : a.Y;
                    double endLevel = vertical ? b.X : b.Y;
                    // Relational operators bind tighter than ==, so this reads (start > scan) ==
                    // (end > scan). Edges entirely on one side are skipped. The two levels of a
                    // kept edge always differ, so the division below cannot be by zero.
                    if (startLevel > scanLevel == endLevel > scanLevel)
                        continue;
                    double startValue = vertical ? a.Y : a.X;
                    double endValue = vertical ? b.Y : b.X;
                    crossings.Add(startValue - baseValue
                        + (endValue - startValue) * ((scanLevel - startLevel) / (endLevel - startLevel)));
                }
            }
            crossings.Sort();
            // An odd count means the pairing is not well defined, so this direction gives no
            // origin.
            if (crossings.Count % 2 != 0)
                return false;

            double widest = 0.0;
            double widestMiddle = 0.0;
            for (int i = 0; i + 1 < crossings.Count; i += 2)
            {
                double width = crossings[i + 1] - crossings[i];
                // Strict comparison keeps the first of several equally wide spans.
                if (width > widest)
                {
                    widest = width;
                    widestMiddle = baseValue + crossings[i] + width * 0.5;
                }
            }
            if (widest <= 0.0)
                return false;

            point = vertical
                ? new Autodesk.AutoCAD.Geometry.Point2d(scanLevel, widestMiddle)
                : new Autodesk.AutoCAD.Geometry.Point2d(widestMiddle, scanLevel);
            // The candidate is still checked, because a hole loop can make a span look inside by
            // parity alone.
            return IsPointInHatchInterior(point, outer, holes);
        }

        /// <summary>
        /// Averages the distinct vertices of the outer loop. A last vertex that exactly repeats the
        /// first is dropped, so a closed ring is not weighted twice. An empty or null loop throws
        /// ArgumentException.
        /// </summary>
        private static Autodesk.AutoCAD.Geometry.Point2d GetVertexMean(LoopInfo outer)
        {
            if (outer == null || outer.Vertices == null || outer.Vertices.Count == 0)
                throw new ArgumentException("Kontūras neturi viršūnių.", "outer");

            List<Autodesk.AutoCAD.Geometry.Point2d> vertices = outer.Vertices;
            int count = vertices.Count;
            if (count > 1 && vertices[0].X == vertices[count - 1].X && vertices[0].Y == vertices[count - 1].Y)
                count--;

            double minX = vertices.Min(p => p.X);
            double minY = vertices.Min(p => p.Y);

            // Compensated summation relative to the lower-left corner.
            double sumX = 0.0;
            double sumY = 0.0;
            double compensationX = 0.0;
            double compensationY = 0.0;
            for (int i = 0; i < count; i++)
            {
                // The compensation term holds the low-order bits lost by the previous addition and
                // feeds them into the next one.
                double valueX = vertices[i].X - minX - compensationX;
                double nextX = sumX + valueX;
                compensationX = nextX - sumX - valueX;
                sumX = nextX;

                double valueY = vertices[i].Y - minY - compensationY;
                double nextY = sumY + valueY;
                compensationY = nextY - sumY - valueY;
                sumY = nextY;
            }
            // Example: vertices (100,100), (102,100), (102,104) sum to offsets (4,4) from the
            // corner (100,100), giving a mean of (101.333…, 101.333…).
            return new Autodesk.AutoCAD.Geometry.Point2d(minX + sumX / count, minY + sumY / count);
        }

        /// <summary>
        /// Includes the wrap-around edge. A single-vertex loop compares the vertex with itself and
        /// so reports a short segment.
        /// </summary>
        private static bool HasShortLoopSegment(LoopInfo loop)
        {
            for (int i = 0; i < loop.Vertices.Count; i++)
            {
                if (Distance(loop.Vertices[i], loop.Vertices[(i + 1) % loop.Vertices.Count])
                    <= ShortBoundarySegmentTolerance + Eps)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Flattens bulged segments into straight chords, keeping them true to nearby geometry. If
        /// no segment has a bulge above Eps, the input list itself is returned. Otherwise each arc
        /// collects cuts: at the radial projection of the seed, at radial projections of nearby
        /// segment endpoints, and at intersections. Those intersection cuts are added to the other
        /// segment too. Every segment is then emitted as straight spans between its sorted cuts,
        /// with arcs passed through AppendLocalSpan. The result carries no bulges.
        /// </summary>
        private static List<RawSegment> PrepareLocalInput(List<RawSegment> input, Autodesk.AutoCAD.Geometry.Point2d seed)
        {
            if (!input.Any(s => Math.Abs(s.Bulge) > Eps))
                return input;

            List<LocalInputWork> work = input.Select(s => new LocalInputWork(s)).ToList();
            List<LocalInputWork> byMinX = work.OrderBy(w => w.MinX).ToList();

            // Only arcs scan for neighbours. Intersections between two straight segments are left
            // to SplitAtRealIntersections.
            foreach (LocalInputWork arc in work.Where(w => w.IsArc))
            {
                arc.AddRadialCut(seed);
                foreach (LocalInputWork other in byMinX)
                {
                    // byMinX is sorted by MinX, so once a segment starts beyond the arc's widened
                    // right edge, all later ones do too.
                    if (other.MinX > arc.MaxX + GapTolerance + MatchTolerance)
                        break;
                    if (other == arc || !LocalBoundsOverlap(arc, other, GapTolerance + MatchTolerance))
                        continue;

                    arc.Nearby.Add(other);
                    // Projecting neighbour endpoints onto the arc puts a vertex near each one, so
                    // a nearby end can meet a chord vertex instead of a chord's middle.
                    arc.AddRadialCut(other.Raw.A);
                    arc.AddRadialCut(other.Raw.B);
                    foreach (Autodesk.AutoCAD.Geometry.Point2d intersection in LocalInputIntersections(arc, other))
                    {
                        arc.AddCut(intersection);
                        other.AddCut(intersection);
                    }
                }
            }

            // 64 angle samples cap every arc span at 2π/64. The chord of such a span deviates from
            // the arc by at most r·(1−cos(π/64)), about 0.0012·r, which matches the tolerance used
            // by AddRadialCut.
            const int arcSamples = 64;
            List<RawSegment> result = new List<RawSegment>();
            foreach (LocalInputWork item in work)
            {
                if (item.IsArc)
                {
                    for (int i = 0; i < arcSamples; i++)
                    {
                        double t;
                        if (item.AngleParameter(i * (2.0 * Math.PI / arcSamples), out t))
                            item.AddCut(item.PointAt(t));
                    }
                }

                List<LocalInputCut> cuts = item.Cuts.OrderBy(c => c.T).ToList();
                for (int i = 1; i < cuts.Count; i++)
                {
                    // Cuts closer than MatchTolerance would give near-zero spans. The small gap
                    // left by skipping one is merged again when BuildRealPlanarGraph clusters
                    // endpoints.
                    if (Distance(cuts[i - 1].Point, cuts[i].Point) <= MatchTolerance)
                        continue;
                    AppendLocalSpan(item, cuts[i - 1], cuts[i], 0, result);
                }
            }
            return result;
        }

        /// <summary>
        /// Axis-aligned box test with each box widened by the tolerance.
        /// </summary>
        private static bool LocalBoundsOverlap(LocalInputWork a, LocalInputWork b, double tolerance = MatchTolerance)
        {
            return a.MaxX + tolerance >= b.MinX && b.MaxX + tolerance >= a.MinX
                && a.MaxY + tolerance >= b.MinY && b.MaxY + tolerance >= a.MinY;
        }

        /// <summary>
        /// Returns the points where two work segments meet. Line–line uses the same parameter logic
        /// as the atomic split. Line–arc intersects the circle with the line and keeps only points
        /// inside the arc's sweep. Arc–arc uses circle–circle intersection. Concentric arcs of
        /// equal radius report only their shared endpoints. Results are positions, not parameters.
        /// </summary>
        private static List<Autodesk.AutoCAD.Geometry.Point2d> LocalInputIntersections(LocalInputWork first, LocalInputWork second)
        {
            List<Autodesk.AutoCAD.Geometry.Point2d> result = new List<Autodesk.AutoCAD.Geometry.Point2d>();

            if (!first.IsArc && !second.IsArc)
            {
                // These temporary SegmentWork items start with empty SplitParameters, so every
                // parameter read back is an actual intersection.
                SegmentWork a = new SegmentWork { A = first.Raw.A, B = first.Raw.B };
                SegmentWork b = new SegmentWork { A = second.Raw.A, B = second.Raw.B };
                AddExactIntersectionSplits(a, b);
                foreach (double t in a.SplitParameters)
                    result.Add(PointOnSegment(a.A, a.B, t));
                return result;
            }

            // The arc–line case below assumes first is the arc.
            if (!first.IsArc)
            {
                LocalInputWork swap = first;
                first = second;
                second = swap;
            }

            if (!second.IsArc)
            {
                double dx = second.Raw.B.X - second.Raw.A.X;
                double dy = second.Raw.B.Y - second.Raw.A.Y;
                double length = Math.Sqrt(dx * dx + dy * dy);
                if (length <= Eps)
                    return result;

                // first.Raw.A minus (StartX, StartY) is the arc's center, so relative is the
                // line's start point measured from the center.
                double relativeX = second.Raw.A.X - first.Raw.A.X + first.StartX;
                double relativeY = second.Raw.A.Y - first.Raw.A.Y + first.StartY;
                double lineDistance = Math.Abs((relativeX * dy - relativeY * dx) / length);
                if (lineDistance > first.Radius + MatchTolerance)
                    return result;

                // foot is the line parameter of the center's projection, and halfChord is
                // sqrt(r²−h²) converted to parameter units. Example: r = 5, a line at distance 3
                // and of length 10 gives halfChord = 0.4.
                double foot = -(relativeX * dx + relativeY * dy) / (length * length);
                double halfChord = Math.Sqrt(Math.Max(0.0,
                    (first.Radius - lineDistance) * (first.Radius + lineDistance))) / length;
                double tolerance = MatchTolerance / length;
                foreach (double t in new[] { foot - halfChord, foot + halfChord })
                {
                    if (t < -tolerance || t > 1.0 + tolerance)
                        continue;
                    Autodesk.AutoCAD.Geometry.Point2d point = PointOnSegment(second.Raw.A, second.Raw.B, Clamp01(t));
                    double arcParameter;
                    if (first.Parameter(point, out arcParameter))
                        result.Add(point);
                }
                return result;
            }

            // This is the vector from the first arc's center to the second's.
            double centerDx = second.Raw.A.X - first.Raw.A.X + first.StartX - second.StartX;
            double centerDy = second.Raw.A.Y - first.Raw.A.Y + first.StartY - second.StartY;
            double centerDistance = Math.Sqrt(centerDx * centerDx + centerDy * centerDy);
            if (centerDistance <= MatchTolerance)
            {
                if (Math.Abs(first.Radius - second.Radius) <= MatchTolerance)
                {
                    foreach (Autodesk.AutoCAD.Geometry.Point2d point in new[] { first.Raw.A, first.Raw.B, second.Raw.A, second.Raw.B })
                    {
                        double firstParameter;
                        double secondParameter;
                        if (first.Parameter(point, out firstParameter) && second.Parameter(point, out secondParameter))
                            result.Add(point);
                    }
                }
                return result;
            }

            if (centerDistance > first.Radius + second.Radius + MatchTolerance
                || centerDistance < Math.Abs(first.Radius - second.Radius) - MatchTolerance)
                return result;

            // along is the distance from the first center to the chord of the two circles,
            // (r1²−r2²+d²)/(2d), and offset is the half-chord length. Example: r1 = r2 = 5, d = 6
            // gives along = 3 and offset = 4.
            double along = ((first.Radius - second.Radius) * (first.Radius + second.Radius)
                + centerDistance * centerDistance) / (2.0 * centerDistance);
            double offset = Math.Sqrt(Math.Max(0.0, (first.Radius - along) * (first.Radius + along)));
            double unitX = centerDx / centerDistance;
            double unitY = centerDy / centerDistance;
            // The two sides give the two mirror points across the line of centers. Each is kept
            // only if it lies within both sweeps.
            foreach (double side in new[] { -1.0, 1.0 })
            {
                Autodesk.AutoCAD.Geometry.Point2d point = new Autodesk.AutoCAD.Geometry.Point2d(
                    first.Raw.A.X + (unitX * along - first.StartX) - side * unitY * offset,
                    first.Raw.A.Y + (unitY * along - first.StartY) + side * unitX * offset);
                double firstParameter;
                double secondParameter;
                if (first.Parameter(point, out firstParameter) && second.Parameter(point, out secondParameter))
                    result.Add(point);
            }
            return result;
        }

        /// <summary>
        /// Returns true when a segment endpoint lies within healing range of the chord but not of
        /// the arc it replaces, measured radially inside the sweep or to the nearest arc end
        /// outside it. Keeping such a chord would bring the endpoint within gap-healing distance
        /// where the real arc stays clear.
        /// </summary>
        private static bool LocalSpanCreatesFalseGap(LocalInputWork arc, LocalInputWork chord, Autodesk.AutoCAD.Geometry.Point2d endpoint)
        {
            double t = Clamp01(XGeometry.ProjectParameter(endpoint.X, endpoint.Y,
                chord.Raw.A.X, chord.Raw.A.Y, chord.Raw.B.X, chord.Raw.B.Y));
            if (Distance(endpoint, chord.PointAt(t)) > GapTolerance + MatchTolerance)
                return false;

            double arcDistance;
            if (arc.Parameter(endpoint, out t))
            {
                double x = endpoint.X - arc.Raw.A.X + arc.StartX;
                double y = endpoint.Y - arc.Raw.A.Y + arc.StartY;
                arcDistance = Math.Abs(Math.Sqrt(x * x + y * y) - arc.Radius);
            }
            else
            {
                arcDistance = Math.Min(Distance(endpoint, arc.Raw.A), Distance(endpoint, arc.Raw.B));
            }
            return arcDistance > GapTolerance + MatchTolerance;
        }

        /// <summary>
        /// Emits the span from `from` to `to` as one straight segment. For arcs it first bisects in
        /// parameter while a nearby segment would see a false gap, or would cross the chord at a
        /// point that is not on the arc. Recursion stops at depth 20, or when the chord is no
        /// longer than 2·MatchTolerance. Straight segments are always emitted whole. Each piece
        /// keeps the original source.
        /// </summary>
        private static void AppendLocalSpan(LocalInputWork item, LocalInputCut from, LocalInputCut to, int depth, List<RawSegment> result)
        {
            if (item.IsArc && depth < 20 && Distance(from.Point, to.Point) > 2 * MatchTolerance)
            {
                LocalInputWork chord = new LocalInputWork(new RawSegment { A = from.Point, B = to.Point });
                bool split = false;
                foreach (LocalInputWork other in item.Nearby)
                {
                    if (!LocalBoundsOverlap(chord, other, GapTolerance + MatchTolerance))
                        continue;
                    if (LocalSpanCreatesFalseGap(item, chord, other.Raw.A) || LocalSpanCreatesFalseGap(item, chord, other.Raw.B))
                    {
                        split = true;
                        break;
                    }
                    // Intersections are only searched when the boxes overlap at the tight
                    // tolerance. The wider test above was only needed for gap checks.
                    if (!LocalBoundsOverlap(chord, other, MatchTolerance))
                        continue;

                    foreach (Autodesk.AutoCAD.Geometry.Point2d point in LocalInputIntersections(chord, other))
                    {
                        // Crossings at the span ends are already shared cut points with the arc.
                        if (Distance(point, from.Point) <= MatchTolerance || Distance(point, to.Point) <= MatchTolerance)
                            continue;
                        double t;
                        // The negated <= also treats a NaN distance as a split.
                        if (!item.Parameter(point, out t) || !(Distance(point, item.PointAt(t)) <= MatchTolerance))
                        {
                            split = true;
                            break;
                        }
                    }
                    if (split)
                        break;
                }

                if (split)
                {
                    double middleT = (from.T + to.T) * 0.5;
                    LocalInputCut middle = new LocalInputCut { T = middleT, Point = item.PointAt(middleT) };
                    AppendLocalSpan(item, from, middle, depth + 1, result);
                    AppendLocalSpan(item, middle, to, depth + 1, result);
                    return;
                }
            }
            result.Add(new RawSegment { A = from.Point, B = to.Point, Source = item.Raw.Source });
        }

        /// <summary>
        /// Flattens arcs around the seed, builds the topology, and takes the face of smallest area
        /// that contains the seed, which is the innermost region around it. PointInPolygon counts
        /// edge points as inside, so a seed on an edge can match faces on both sides.
        /// BuildBoundaryForFace then rejects it as PointOutside because it is not strictly
        /// interior.
        /// </summary>
        internal static HatchBoundaryResult BuildHatchBoundary(List<RawSegment> rawSegments, Autodesk.AutoCAD.Geometry.Point2d seedPoint)
        {
            HatchTopologyResult topology = BuildHatchTopology(PrepareLocalInput(rawSegments, seedPoint), true);
            if (topology.Failure != BoundaryFailure.None)
                return new HatchBoundaryResult { Failure = topology.Failure };

            List<FaceInfo> candidates = topology.Faces
                .Where(f => BoundsContainPoint(f.Loop, seedPoint) && PointInPolygon(seedPoint, f.Loop.Vertices))
                .OrderBy(f => f.Loop.AbsArea)
                .ToList();
            if (candidates.Count == 0)
                return new HatchBoundaryResult { Failure = BoundaryFailure.PointOutside };

            return BuildBoundaryForFace(topology, candidates[0], seedPoint);
        }

        /// <summary>
        /// Builds every fillable region of the input without flattening arcs and without a seed, so
        /// each origin comes from GetHatchOrigin. A failed region is counted as unfillable and its
        /// issues are merged without duplicates. A topology failure returns immediately with the
        /// topology's issues and counts.
        /// </summary>
        internal static HatchBoundaryCollection BuildAllHatchBoundaries(List<RawSegment> rawSegments)
        {
            HatchTopologyResult topology = BuildHatchTopology(rawSegments, true);
            HatchBoundaryCollection collection = new HatchBoundaryCollection
            {
                Failure = topology.Failure,
                AtomicSegmentCount = topology.AtomicSegmentCount,
                HealedGapCount = topology.HealedGapCount
            };
            collection.Issues.AddRange(topology.Issues);
            if (topology.Failure != BoundaryFailure.None)
                return collection;

            foreach (FaceInfo face in topology.Faces)
            {
                HatchBoundaryResult boundary = BuildBoundaryForFace(topology, face);
                // Regions whose direct holes consume all of the outer area leave nothing to fill
                // and are skipped, even if they failed.
                if (boundary.Outer.AbsArea - boundary.DirectHoles.Sum(h => h.AbsArea) <= Eps)
                    continue;

                if (boundary.Failure != BoundaryFailure.None)
                {
                    collection.UnfillableRegionCount++;
                    AddIssues(collection.Issues, boundary.Issues);
                }
                else
                {
                    collection.Boundaries.Add(boundary);
                }
            }
            return collection;
        }

        /// <summary>
        /// Runs the pipeline in order: split, cluster, heal, sort, snapshot edges, prune branches
        /// and bridges, then trace faces. Sorting must follow healing, because AddGraphEdge appends
        /// neighbours without keeping angular order. The edge snapshot, taken after healing, lets
        /// edges lost to pruning be found afterwards.
        /// </summary>
        private static HatchTopologyResult BuildHatchTopology(List<RawSegment> rawSegments, bool collectUnfillableRegions = false)
        {
            List<AtomicSegment> atomicSegments = SplitAtRealIntersections(rawSegments);
            if (atomicSegments.Count == 0)
                return new HatchTopologyResult { Failure = BoundaryFailure.NoAtomicSegments };

            PlanarGraph graph = BuildRealPlanarGraph(atomicSegments);
            if (graph == null)
                return new HatchTopologyResult { Failure = BoundaryFailure.InvalidGraph };

            int healedGaps = HealSmallGaps(graph);
            SortGraphNeighbors(graph);
            List<UndirectedEdgeKey> edgesBeforePruning = GetGraphEdges(graph);
            PruneDanglingBranches(graph);
            PruneBridges(graph);

            HatchTopologyResult result = new HatchTopologyResult
            {
                Graph = graph,
                AtomicSegmentCount = atomicSegments.Count,
                HealedGapCount = healedGaps
            };

            // Edges created by healing have no EdgeSources entry, so only pruned input edges are
            // reported here.
            foreach (UndirectedEdgeKey edge in edgesBeforePruning)
            {
                List<SegmentSource> sources;
                if (AreGraphNodesConnected(graph, edge.A, edge.B) || !graph.EdgeSources.TryGetValue(edge, out sources))
                    continue;

                foreach (SegmentSource source in sources.Where(s => RequiredAreaLinetypes.Contains(s.LinetypeName ?? string.Empty)))
                {
                    // The midpoint is kept so that BuildBoundaryForFace can decide which region
                    // the pruned edge lay inside.
                    result.UnusedRequired.Add(new UnusedBoundarySegment
                    {
                        Source = source,
                        Midpoint = PointOnSegment(graph.Nodes[edge.A].Point, graph.Nodes[edge.B].Point, 0.5)
                    });
                    AddIssue(result.Issues, source, RequiredBoundaryReason);
                }
            }

            // A closed face needs at least three edges.
            if (graph.EdgeCount < 3)
            {
                result.Failure = BoundaryFailure.OpenBoundary;
                return result;
            }

            List<FaceInfo> faces = ExtractBoundedFaces(graph, collectUnfillableRegions);
            if (faces.Count == 0)
            {
                result.Failure = BoundaryFailure.NoFaces;
                return result;
            }

            result.Faces = faces;
            return result;
        }

        /// <summary>
        /// Completes one face. The other faces that are smaller, inside its box and whose interior
        /// point lies inside it are dissolved into hole loops. Each hole's depth is one plus the
        /// number of larger holes containing it, and only depth-1 holes are kept. Failures are
        /// checked in sequence and the last one assigned wins, while issues from every check
        /// accumulate. An origin is set only when nothing failed. outer.Depth and hole depths are
        /// written onto the shared LoopInfo objects.
        /// </summary>
        private static HatchBoundaryResult BuildBoundaryForFace(HatchTopologyResult topology, FaceInfo outerFace,
            Autodesk.AutoCAD.Geometry.Point2d? seedPoint = null)
        {
            List<FaceInfo> faces = topology.Faces;
            PlanarGraph graph = topology.Graph;
            LoopInfo outer = outerFace.Loop;
            // This writes Depth onto the face's own loop, which is shared with topology.Faces.
            outer.Depth = 0;

            List<FaceInfo> interiorFaces = faces
                .Where(f => f != outerFace
                    && f.Loop.AbsArea < outer.AbsArea
                    && BoundsInsideBounds(f.Loop, outer)
                    && IsLoopInsideLoop(f.Loop, outer))
                .ToList();
            List<LoopInfo> holes = DissolveInteriorFaces(interiorFaces, graph);

            foreach (LoopInfo hole in holes)
            {
                int depth = 1;
                foreach (LoopInfo other in holes)
                {
                    if (other != hole && other.AbsArea > hole.AbsArea
                        && BoundsInsideBounds(hole, other) && IsLoopInsideLoop(hole, other))
                        depth++;
                }
                hole.Depth = depth;
            }

            // Holes inside other holes are islands of fill and are counted as IgnoredNestedCount
            // instead of being emitted.
            List<LoopInfo> directHoles = holes.Where(l => l.Depth == 1).ToList();
            HatchBoundaryResult result = new HatchBoundaryResult
            {
                Outer = outer,
                DirectHoles = directHoles,
                AtomicSegmentCount = topology.AtomicSegmentCount,
                HealedGapCount = topology.HealedGapCount,
                GraphEdgeCount = topology.Graph.EdgeCount,
                FaceCount = faces.Count,
                InteriorFaceCount = interiorFaces.Count,
                DissolvedHoleCount = holes.Count,
                IgnoredNestedCount = holes.Count - directHoles.Count
            };

            if (!outerFace.CanFill)
            {
                result.Failure = BoundaryFailure.PointOutside;
                // ConflictNodes are the repeated nodes of the self-touching walk. Every edge at
                // those nodes is reported, including edges that belong to neighbouring faces.
                foreach (int node in outerFace.ConflictNodes ?? outerFace.NodeIds)
                {
                    foreach (int neighbor in graph.Nodes[node].Neighbors)
                    {
                        List<SegmentSource> sources;
                        if (!graph.EdgeSources.TryGetValue(new UndirectedEdgeKey(node, neighbor), out sources))
                            continue;
                        foreach (SegmentSource source in sources)
                            AddIssue(result.Issues, source, "Dalyvauja pačios su savimi besiribojančios srities kontūre.");
                    }
                }
            }

            foreach (UnusedBoundarySegment unused in topology.UnusedRequired)
            {
                // A required segment pruned away inside the filled part of this region, outside
                // every direct hole, means the region would fill across where a boundary was
                // expected.
                if (!BoundsContainPoint(outer, unused.Midpoint) || !PointInPolygon(unused.Midpoint, outer.Vertices))
                    continue;
                if (directHoles.Any(h => BoundsContainPoint(h, unused.Midpoint) && PointInPolygon(unused.Midpoint, h.Vertices)))
                    continue;
                result.Failure = BoundaryFailure.RequiredBoundaryMissing;
                AddIssue(result.Issues, unused.Source, RequiredBoundaryReason);
            }

            // Loop sources only hold sources with an InputError, such as the arc marker set when
            // flattening. Distinct compares by reference.
            IEnumerable<SegmentSource> invalidSources = new[] { outer }
                .Concat(directHoles)
                .SelectMany(loop => loop.Sources)
                .Where(s => !string.IsNullOrEmpty(s.InputError))
                .Distinct();
            foreach (SegmentSource source in invalidSources)
            {
                result.Failure = BoundaryFailure.InvalidInput;
                AddIssue(result.Issues, source, source.InputError);
            }

            if (result.Failure == BoundaryFailure.None)
            {
                if (seedPoint.HasValue)
                {
                    // With a seed, the seed itself is the origin, and it must be strictly inside
                    // the fill, not on an edge.
                    if (IsPointInHatchInterior(seedPoint.Value, outer, directHoles))
                        result.Origin = seedPoint.Value;
                    else
                        result.Failure = BoundaryFailure.PointOutside;
                }
                else
                {
                    result.Origin = GetHatchOrigin(outer, directHoles);
                }
            }
            return result;
        }

        /// <summary>
        /// Skips null sources and ignores a repeat with the same handle, linetype name and reason,
        /// even from a different SegmentSource object.
        /// </summary>
        private static void AddIssue(List<BoundaryIssue> issues, SegmentSource source, string reason)
        {
            if (source == null)
                return;
            bool exists = issues.Any(i => i.Source.Handle == source.Handle
                && i.Source.LinetypeName == source.LinetypeName
                && i.Reason == reason);
            if (!exists)
                issues.Add(new BoundaryIssue { Source = source, Reason = reason });
        }

        private static void AddIssues(List<BoundaryIssue> destination, IEnumerable<BoundaryIssue> issues)
        {
            foreach (BoundaryIssue issue in issues)
                AddIssue(destination, issue.Source, issue.Reason);
        }

        /// <summary>
        /// Cuts every raw segment at each point where another one touches or crosses it. Candidate
        /// pairs come from a sweep over segments sorted by MinX that stops once the next MinX
        /// passes the current MaxX, plus a Y-range filter. Parameters are then sorted, clamped and
        /// merged within MatchTolerance measured along the segment. Example: (0,0)–(10,0) crossed
        /// at x = 4 gets parameters 0, 0.4 and 1, and yields the pieces [0,4] and [4,10].
        /// </summary>
        private static List<AtomicSegment> SplitAtRealIntersections(List<RawSegment> source)
        {
            List<SegmentWork> work = new List<SegmentWork>();
            foreach (RawSegment raw in source)
            {
                SegmentWork item = new SegmentWork
                {
                    Source = raw.Source,
                    A = raw.A,
                    B = raw.B,
                    MinX = Math.Min(raw.A.X, raw.B.X),
                    MaxX = Math.Max(raw.A.X, raw.B.X),
                    MinY = Math.Min(raw.A.Y, raw.B.Y),
                    MaxY = Math.Max(raw.A.Y, raw.B.Y)
                };
                item.SplitParameters.Add(0.0);
                item.SplitParameters.Add(1.0);
                work.Add(item);
            }

            List<int> order = Enumerable.Range(0, work.Count).OrderBy(i => work[i].MinX).ToList();
            for (int i = 0; i < order.Count; i++)
            {
                SegmentWork first = work[order[i]];
                double maxX = first.MaxX + MatchTolerance;
                for (int j = i + 1; j < order.Count; j++)
                {
                    SegmentWork second = work[order[j]];
                    if (second.MinX > maxX)
                        break;
                    if (second.MinY > first.MaxY + MatchTolerance || second.MaxY < first.MinY - MatchTolerance)
                        continue;
                    AddExactIntersectionSplits(first, second);
                }
            }

            List<AtomicSegment> result = new List<AtomicSegment>();
            foreach (SegmentWork item in work)
            {
                // Segments of length at most Eps yield nothing.
                double length = Distance(item.A, item.B);
                if (length <= Eps)
                    continue;

                // MatchTolerance expressed in parameter units. Below a length of MatchTolerance
                // the tolerance becomes 1, so the 1 merges into the 0 and the segment yields no
                // piece.
                double tolerance = MatchTolerance / Math.Max(length, MatchTolerance);
                item.SplitParameters.Sort();
                List<double> parameters = new List<double>();
                foreach (double value in item.SplitParameters)
                {
                    double t = Clamp01(value);
                    if (parameters.Count == 0 || Math.Abs(t - parameters[parameters.Count - 1]) > tolerance)
                        parameters.Add(t);
                }

                for (int i = 0; i < parameters.Count - 1; i++)
                {
                    double startT = parameters[i];
                    double endT = parameters[i + 1];
                    if (endT <= startT + tolerance)
                        continue;
                    Autodesk.AutoCAD.Geometry.Point2d a = PointOnSegment(item.A, item.B, startT);
                    Autodesk.AutoCAD.Geometry.Point2d b = PointOnSegment(item.A, item.B, endT);
                    if (Distance(a, b) <= Eps)
                        continue;
                    result.Add(new AtomicSegment { A = a, B = b, Source = item.Source });
                }
            }
            return result;
        }

        /// <summary>
        /// For non-parallel segments, any endpoint lying on the other segment is recorded first.
        /// The four checks use | so all of them run, and then the method returns without computing
        /// a crossing. Otherwise the parametric crossing is taken if both parameters fall within
        /// tolerance of [0,1]. For parallel segments, only collinear ones are split, at each
        /// other's endpoints, which marks the ends of their overlap. Example: (0,0)–(10,0) against
        /// (4,−1)–(4,1) gives a denominator of 20, firstT = 8/20 = 0.4 and secondT = 10/20 = 0.5.
        /// </summary>
        private static void AddExactIntersectionSplits(SegmentWork first, SegmentWork second)
        {
            double firstDx = first.B.X - first.A.X;
            double firstDy = first.B.Y - first.A.Y;
            double secondDx = second.B.X - second.A.X;
            double secondDy = second.B.Y - second.A.Y;
            double firstLength = Math.Sqrt(firstDx * firstDx + firstDy * firstDy);
            double secondLength = Math.Sqrt(secondDx * secondDx + secondDy * secondDy);
            if (firstLength <= Eps || secondLength <= Eps)
                return;

            double denominator = Cross(firstDx, firstDy, secondDx, secondDy);
            double offsetX = second.A.X - first.A.X;
            double offsetY = second.A.Y - first.A.Y;
            double parallelLimit = ParallelTolerance * Math.Max(1.0, firstLength * secondLength);

            if (Math.Abs(denominator) > parallelLimit)
            {
                bool touched = AddProjectedParameterIfReallyOnSegment(second.A, first)
                    | AddProjectedParameterIfReallyOnSegment(second.B, first)
                    | AddProjectedParameterIfReallyOnSegment(first.A, second)
                    | AddProjectedParameterIfReallyOnSegment(first.B, second);
                if (touched)
                    return;

                double firstT = Cross(offsetX, offsetY, secondDx, secondDy) / denominator;
                double secondT = Cross(offsetX, offsetY, firstDx, firstDy) / denominator;
                double firstTolerance = MatchTolerance / firstLength;
                double secondTolerance = MatchTolerance / secondLength;
                if (firstT >= -firstTolerance && firstT <= 1.0 + firstTolerance
                    && secondT >= -secondTolerance && secondT <= 1.0 + secondTolerance)
                {
                    first.SplitParameters.Add(Clamp01(firstT));
                    second.SplitParameters.Add(Clamp01(secondT));
                }
                return;
            }

            // Parallel lines farther apart than MatchTolerance cannot meet.
            if (DistancePointToInfiniteLine(second.A, first.A, first.B) > MatchTolerance)
                return;

            AddProjectedParameterIfReallyOnSegment(second.A, first);
            AddProjectedParameterIfReallyOnSegment(second.B, first);
            AddProjectedParameterIfReallyOnSegment(first.A, second);
            AddProjectedParameterIfReallyOnSegment(first.B, second);
        }

        /// <summary>
        /// Adds the clamped projection parameter of the point to target only when the point lies
        /// within MatchTolerance of the segment. The return value tells the caller whether it did.
        /// </summary>
        private static bool AddProjectedParameterIfReallyOnSegment(Autodesk.AutoCAD.Geometry.Point2d point, SegmentWork target)
        {
            double dx = target.B.X - target.A.X;
            double dy = target.B.Y - target.A.Y;
            double lengthSquared = dx * dx + dy * dy;
            if (lengthSquared <= 1e-18)
                return false;

            double length = Math.Sqrt(lengthSquared);
            double t = ((point.X - target.A.X) * dx + (point.Y - target.A.Y) * dy) / lengthSquared;
            double tolerance = MatchTolerance / length;
            if (t < -tolerance || t > 1.0 + tolerance)
                return false;

            double clamped = Clamp01(t);
            double offsetX = point.X - target.A.X - clamped * dx;
            double offsetY = point.Y - target.A.Y - clamped * dy;
            if (Math.Sqrt(offsetX * offsetX + offsetY * offsetY) > MatchTolerance)
                return false;

            target.SplitParameters.Add(clamped);
            return true;
        }

        /// <summary>
        /// Turns atomic segments into a graph. Endpoint 2i is segment i's A and 2i+1 is its B.
        /// Endpoints within MatchTolerance are united through a grid whose cell equals the
        /// tolerance, so only the 3×3 neighbouring cells need checking. Union is transitive, so a
        /// chain of close points becomes one node placed at its lowest-index endpoint. Segments
        /// whose ends fall into one node are dropped. Null is returned only for empty input.
        /// </summary>
        private static PlanarGraph BuildRealPlanarGraph(List<AtomicSegment> segments)
        {
            if (segments == null || segments.Count == 0)
                return null;

            List<Autodesk.AutoCAD.Geometry.Point2d> endpoints = new List<Autodesk.AutoCAD.Geometry.Point2d>(segments.Count * 2);
            for (int i = 0; i < segments.Count; i++)
            {
                endpoints.Add(segments[i].A);
                endpoints.Add(segments[i].B);
            }

            UnionFind clusters = new UnionFind(endpoints.Count);
            Dictionary<XGeometry.GridKey, List<int>> grid = new Dictionary<XGeometry.GridKey, List<int>>();
            for (int i = 0; i < endpoints.Count; i++)
            {
                Autodesk.AutoCAD.Geometry.Point2d point = endpoints[i];
                XGeometry.GridKey key = GetGridKey(point, MatchTolerance);
                for (long x = key.X - 1L; x <= key.X + 1L; x++)
                {
                    for (long y = key.Y - 1L; y <= key.Y + 1L; y++)
                    {
                        List<int> cell;
                        if (!grid.TryGetValue(new XGeometry.GridKey(x, y), out cell))
                            continue;
                        foreach (int other in cell)
                        {
                            // Only endpoints already in the grid are compared, so each close pair
                            // is tested once.
                            if (Distance(point, endpoints[other]) <= MatchTolerance)
                                clusters.Union(i, other);
                        }
                    }
                }

                List<int> ownCell;
                if (!grid.TryGetValue(key, out ownCell))
                {
                    ownCell = new List<int>();
                    grid.Add(key, ownCell);
                }
                ownCell.Add(i);
            }

            // The lowest index in each cluster becomes its representative.
            Dictionary<int, int> representatives = new Dictionary<int, int>();
            for (int i = 0; i < endpoints.Count; i++)
            {
                int root = clusters.Find(i);
                if (!representatives.ContainsKey(root))
                    representatives.Add(root, i);
            }

            PlanarGraph graph = new PlanarGraph();
            Dictionary<int, int> nodeByRoot = new Dictionary<int, int>();
            foreach (KeyValuePair<int, int> pair in representatives)
            {
                int nodeId = graph.Nodes.Count;
                graph.Nodes.Add(new GraphNode { Point = endpoints[pair.Value] });
                nodeByRoot.Add(pair.Key, nodeId);
            }

            for (int i = 0; i < segments.Count; i++)
            {
                int a = nodeByRoot[clusters.Find(2 * i)];
                int b = nodeByRoot[clusters.Find(2 * i + 1)];
                if (a == b)
                    continue;
                // A repeated node pair is not added twice, but AddEdgeSources still merges its
                // source into the existing edge.
                AddGraphEdge(graph, a, b);
                AddEdgeSources(graph, a, b, new[] { segments[i].Source });
            }

            SortGraphNeighbors(graph);
            return graph;
        }

        /// <summary>
        /// Closes gaps one at a time until no node has degree 1 or no candidate remains. Each round
        /// first prefers joining two open nodes, and otherwise connects an open node to the nearest
        /// edge. The cap of max(100, 4·nodes + 4·edges) rounds bounds the loop. Returns the number
        /// of edges added.
        /// </summary>
        private static int HealSmallGaps(PlanarGraph graph)
        {
            if (graph == null)
                return 0;

            int healed = 0;
            int maxIterations = Math.Max(100, graph.Nodes.Count * 4 + graph.EdgeCount * 4);
            for (int iteration = 0; iteration < maxIterations; iteration++)
            {
                List<int> openNodes = GetOpenNodes(graph);
                if (openNodes.Count == 0)
                    break;

                GapNodeCandidate nodeGap = FindBestOpenNodeGap(graph, openNodes);
                if (nodeGap != null && AddGraphEdge(graph, nodeGap.NodeA, nodeGap.NodeB))
                {
                    healed++;
                    continue;
                }

                GapSegmentCandidate segmentGap = FindBestOpenNodeToSegmentGap(graph, openNodes);
                if (segmentGap == null || !ApplyGapSegmentCandidate(graph, segmentGap))
                    break;
                healed++;
            }
            return healed;
        }

        /// <summary>
        /// Nodes of degree 1 are the loose ends of open chains.
        /// </summary>
        private static List<int> GetOpenNodes(PlanarGraph graph)
        {
            List<int> result = new List<int>();
            for (int i = 0; i < graph.Nodes.Count; i++)
            {
                if (graph.Nodes[i].Neighbors.Count == 1)
                    result.Add(i);
            }
            return result;
        }

        /// <summary>
        /// Picks the closest pair of unconnected open nodes at a distance in (MatchTolerance,
        /// GapTolerance+MatchTolerance].
        /// </summary>
        private static GapNodeCandidate FindBestOpenNodeGap(PlanarGraph graph, List<int> openNodes)
        {
            GapNodeCandidate best = null;
            for (int i = 0; i < openNodes.Count; i++)
            {
                int nodeA = openNodes[i];
                for (int j = i + 1; j < openNodes.Count; j++)
                {
                    int nodeB = openNodes[j];
                    if (AreGraphNodesConnected(graph, nodeA, nodeB))
                        continue;
                    double distance = Distance(graph.Nodes[nodeA].Point, graph.Nodes[nodeB].Point);
                    if (distance > GapTolerance + MatchTolerance || distance <= MatchTolerance)
                        continue;
                    if (best == null || distance < best.Distance)
                        best = new GapNodeCandidate { NodeA = nodeA, NodeB = nodeB, Distance = distance };
                }
            }
            return best;
        }

        /// <summary>
        /// For each open node, finds the closest edge within healing range. Edges touching the node
        /// itself or its single neighbour are skipped, so a loose end never heals onto its own
        /// adjacent edges. A projection within MatchTolerance of an edge end targets that existing
        /// node instead of splitting the edge.
        /// </summary>
        private static GapSegmentCandidate FindBestOpenNodeToSegmentGap(PlanarGraph graph, List<int> openNodes)
        {
            GapSegmentCandidate best = null;
            // The edge list is a snapshot for this search; the graph is not changed here.
            List<UndirectedEdgeKey> edges = GetGraphEdges(graph);
            foreach (int openNode in openNodes)
            {
                GraphNode node = graph.Nodes[openNode];
                if (node.Neighbors.Count != 1)
                    continue;

                int neighbor = node.Neighbors[0];
                Autodesk.AutoCAD.Geometry.Point2d point = node.Point;
                foreach (UndirectedEdgeKey edge in edges)
                {
                    if (edge.A == openNode || edge.B == openNode || edge.A == neighbor || edge.B == neighbor)
                        continue;

                    Autodesk.AutoCAD.Geometry.Point2d a = graph.Nodes[edge.A].Point;
                    Autodesk.AutoCAD.Geometry.Point2d b = graph.Nodes[edge.B].Point;
                    double parameter;
                    Autodesk.AutoCAD.Geometry.Point2d projected = ClosestPointOnSegment(point, a, b, out parameter);
                    double distance = Distance(point, projected);
                    if (distance > GapTolerance + MatchTolerance)
                        continue;

                    int target = -1;
                    if (Distance(projected, a) <= MatchTolerance)
                        target = edge.A;
                    else if (Distance(projected, b) <= MatchTolerance)
                        target = edge.B;
                    if (target >= 0 && AreGraphNodesConnected(graph, openNode, target))
                        continue;

                    if (best == null || distance < best.Distance)
                    {
                        best = new GapSegmentCandidate
                        {
                            OpenNode = openNode,
                            EdgeA = edge.A,
                            EdgeB = edge.B,
                            ProjectedPoint = projected,
                            Parameter = parameter,
                            ExistingTargetNode = target,
                            Distance = distance
                        };
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// Connects the open node to an existing end node, or inserts a node at the projection. The
        /// split edge's two halves inherit its sources, while the new connecting edge has none. If
        /// the edge cannot be removed, the added node is taken back.
        /// </summary>
        private static bool ApplyGapSegmentCandidate(PlanarGraph graph, GapSegmentCandidate candidate)
        {
            if (candidate == null)
                return false;

            int openNode = candidate.OpenNode;
            if (candidate.ExistingTargetNode >= 0)
                return AddGraphEdge(graph, openNode, candidate.ExistingTargetNode);

            int newNode = graph.Nodes.Count;
            graph.Nodes.Add(new GraphNode { Point = candidate.ProjectedPoint });
            List<SegmentSource> sources;
            graph.EdgeSources.TryGetValue(new UndirectedEdgeKey(candidate.EdgeA, candidate.EdgeB), out sources);
            if (!RemoveGraphEdge(graph, candidate.EdgeA, candidate.EdgeB))
            {
                graph.Nodes.RemoveAt(graph.Nodes.Count - 1);
                return false;
            }

            AddGraphEdge(graph, candidate.EdgeA, newNode);
            AddGraphEdge(graph, newNode, candidate.EdgeB);
            AddEdgeSources(graph, candidate.EdgeA, newNode, sources);
            AddEdgeSources(graph, newNode, candidate.EdgeB, sources);
            AddGraphEdge(graph, openNode, newNode);
            return true;
        }

        /// <summary>
        /// Merges sources onto the undirected edge without repeating the same object. It sets
        /// HasInputErrors as soon as any source carries an InputError.
        /// </summary>
        private static void AddEdgeSources(PlanarGraph graph, int a, int b, IEnumerable<SegmentSource> sources)
        {
            if (sources == null || a == b)
                return;

            UndirectedEdgeKey key = new UndirectedEdgeKey(a, b);
            List<SegmentSource> list;
            if (!graph.EdgeSources.TryGetValue(key, out list))
            {
                list = new List<SegmentSource>();
                graph.EdgeSources.Add(key, list);
            }

            foreach (SegmentSource source in sources)
            {
                if (source == null || list.Contains(source))
                    continue;
                list.Add(source);
                if (!string.IsNullOrEmpty(source.InputError))
                    graph.HasInputErrors = true;
            }
        }

        /// <summary>
        /// Refuses self-loops and parallel edges, so the graph stays simple and EdgeCount counts
        /// undirected edges.
        /// </summary>
        private static bool AddGraphEdge(PlanarGraph graph, int a, int b)
        {
            if (a == b)
                return false;
            if (AreGraphNodesConnected(graph, a, b))
                return false;
            graph.Nodes[a].Neighbors.Add(b);
            graph.Nodes[b].Neighbors.Add(a);
            graph.EdgeCount++;
            return true;
        }

        /// <summary>
        /// Removes both directions. If only one was present, it is put back so that adjacency stays
        /// symmetric.
        /// </summary>
        private static bool RemoveGraphEdge(PlanarGraph graph, int a, int b)
        {
            bool removedFromA = graph.Nodes[a].Neighbors.Remove(b);
            bool removedFromB = graph.Nodes[b].Neighbors.Remove(a);
            if (removedFromA && removedFromB)
            {
                graph.EdgeCount--;
                return true;
            }
            if (removedFromA)
                graph.Nodes[a].Neighbors.Add(b);
            if (removedFromB)
                graph.Nodes[b].Neighbors.Add(a);
            return false;
        }

        /// <summary>
        /// Linear in the node's degree.
        /// </summary>
        private static bool AreGraphNodesConnected(PlanarGraph graph, int a, int b)
        {
            return graph.Nodes[a].Neighbors.Contains(b);
        }

        /// <summary>
        /// Lists each undirected edge once, with the smaller node id first.
        /// </summary>
        private static List<UndirectedEdgeKey> GetGraphEdges(PlanarGraph graph)
        {
            List<UndirectedEdgeKey> edges = new List<UndirectedEdgeKey>();
            for (int i = 0; i < graph.Nodes.Count; i++)
            {
                foreach (int neighbor in graph.Nodes[i].Neighbors)
                {
                    if (i < neighbor)
                        edges.Add(new UndirectedEdgeKey(i, neighbor));
                }
            }
            return edges;
        }

        /// <summary>
        /// Repeatedly strips nodes of degree 0 or 1 until none remain. Whole tree branches hanging
        /// off cycles disappear, and cycles stay. Example: a triangle with a two-edge tail loses
        /// the tail's tip, then its middle node, leaving the triangle. Removed nodes keep their
        /// slot but lose all neighbours. EdgeCount is recomputed from the surviving adjacency.
        /// </summary>
        private static void PruneDanglingBranches(PlanarGraph graph)
        {
            if (graph == null)
                return;

            Queue<int> queue = new Queue<int>();
            bool[] removed = new bool[graph.Nodes.Count];
            int[] degree = new int[graph.Nodes.Count];
            for (int i = 0; i < graph.Nodes.Count; i++)
            {
                degree[i] = graph.Nodes[i].Neighbors.Count;
                if (degree[i] <= 1)
                    queue.Enqueue(i);
            }

            while (queue.Count > 0)
            {
                int node = queue.Dequeue();
                // A node can be queued more than once or regain a higher degree in the count; only
                // a live node with degree at most 1 is removed.
                if (removed[node] || degree[node] > 1)
                    continue;
                removed[node] = true;
                foreach (int neighbor in graph.Nodes[node].Neighbors.ToList())
                {
                    if (removed[neighbor])
                        continue;
                    degree[neighbor]--;
                    if (degree[neighbor] == 1)
                        queue.Enqueue(neighbor);
                }
            }

            int neighborCount = 0;
            for (int i = 0; i < graph.Nodes.Count; i++)
            {
                GraphNode node = graph.Nodes[i];
                if (removed[i])
                {
                    node.Neighbors.Clear();
                }
                else
                {
                    node.Neighbors = node.Neighbors.Where(n => !removed[n]).ToList();
                    neighborCount += node.Neighbors.Count;
                }
            }
            graph.EdgeCount = neighborCount / 2;
            SortGraphNeighbors(graph);
        }

        /// <summary>
        /// Finds bridges with an iterative Tarjan search. discovery is 0 for unvisited nodes and
        /// times start at 1, low tracks the earliest reachable discovery time, and nextNeighbor is
        /// each node's cursor. The explicit stack avoids deep recursion on long chains. Removing
        /// the bridges leaves only edges that lie on some cycle.
        /// </summary>
        private static void PruneBridges(PlanarGraph graph)
        {
            int count = graph.Nodes.Count;
            int[] discovery = new int[count];
            int[] low = new int[count];
            int[] parent = Enumerable.Repeat(-1, count).ToArray();
            int[] nextNeighbor = new int[count];
            Stack<int> stack = new Stack<int>();
            HashSet<UndirectedEdgeKey> bridges = new HashSet<UndirectedEdgeKey>();
            int time = 0;

            for (int root = 0; root < count; root++)
            {
                if (discovery[root] != 0 || graph.Nodes[root].Neighbors.Count == 0)
                    continue;

                discovery[root] = low[root] = ++time;
                stack.Push(root);
                while (stack.Count > 0)
                {
                    int node = stack.Peek();
                    List<int> neighbors = graph.Nodes[node].Neighbors;
                    if (nextNeighbor[node] < neighbors.Count)
                    {
                        int neighbor = neighbors[nextNeighbor[node]++];
                        if (discovery[neighbor] == 0)
                        {
                            parent[neighbor] = node;
                            discovery[neighbor] = low[neighbor] = ++time;
                            stack.Push(neighbor);
                        }
                        else if (neighbor != parent[node])
                        {
                            low[node] = Math.Min(low[node], discovery[neighbor]);
                        }
                    }
                    else
                    {
                        stack.Pop();
                        int parentNode = parent[node];
                        if (parentNode >= 0)
                        {
                            // No back edge from the child's subtree reaches the parent or above,
                            // so the tree edge is a bridge.
                            if (low[node] > discovery[parentNode])
                                bridges.Add(new UndirectedEdgeKey(parentNode, node));
                            low[parentNode] = Math.Min(low[parentNode], low[node]);
                        }
                    }
                }
            }

            if (bridges.Count == 0)
                return;

            for (int i = 0; i < count; i++)
            {
                int nodeId = i;
                graph.Nodes[i].Neighbors.RemoveAll(neighbor => bridges.Contains(new UndirectedEdgeKey(nodeId, neighbor)));
            }
            graph.EdgeCount -= bridges.Count;
        }

        /// <summary>
        /// Orders each node's neighbours counterclockwise by atan2 angle, from −π to π.
        /// ExtractBoundedFaces and the walks rely on this order.
        /// </summary>
        private static void SortGraphNeighbors(PlanarGraph graph)
        {
            for (int i = 0; i < graph.Nodes.Count; i++)
            {
                GraphNode node = graph.Nodes[i];
                node.Neighbors = node.Neighbors
                    .OrderBy(neighbour => Math.Atan2(
                        graph.Nodes[neighbour].Point.Y - node.Point.Y,
                        graph.Nodes[neighbour].Point.X - node.Point.X))
                    .ToList();
            }
        }

        /// <summary>
        /// Traces faces by walking each directed edge once. On arriving at a node, the walk leaves
        /// by the neighbour just before the incoming one in angular order. Example: square 0(0,0),
        /// 1(1,0), 2(1,1), 3(0,1) walks 0→1→2→3, counterclockwise. The walk around the outside of a
        /// component runs the opposite way, gets the opposite sign, and is dropped by the area test
        /// in AddBoundedFace.
        /// </summary>
        private static List<FaceInfo> ExtractBoundedFaces(PlanarGraph graph, bool collectUnfillableRegions = false)
        {
            List<FaceInfo> faces = new List<FaceInfo>();
            HashSet<DirectedEdgeKey> visited = new HashSet<DirectedEdgeKey>();
            // Bounds each walk in case the turn rule never returns to the starting edge.
            int maxSteps = Math.Max(100, graph.EdgeCount * 2 + 10);

            for (int start = 0; start < graph.Nodes.Count; start++)
            {
                foreach (int firstNext in graph.Nodes[start].Neighbors)
                {
                    if (visited.Contains(new DirectedEdgeKey(start, firstNext)))
                        continue;

                    List<int> walk = new List<int>();
                    int from = start;
                    int to = firstNext;
                    bool closed = false;
                    for (int step = 0; step < maxSteps; step++)
                    {
                        DirectedEdgeKey edge = new DirectedEdgeKey(from, to);
                        if (visited.Contains(edge))
                        {
                            closed = from == start && to == firstNext;
                            break;
                        }
                        visited.Add(edge);
                        walk.Add(from);

                        List<int> neighbors = graph.Nodes[to].Neighbors;
                        int index = neighbors.IndexOf(from);
                        if (index < 0 || neighbors.Count == 0)
                            break;
                        int previous = index - 1;
                        if (previous < 0)
                            previous = neighbors.Count - 1;
                        int next = neighbors[previous];
                        from = to;
                        to = next;
                        if (from == start && to == firstNext)
                        {
                            closed = true;
                            break;
                        }
                    }

                    if (!closed || walk.Count < 3)
                        continue;

                    HashSet<int> distinctNodes = new HashSet<int>(walk);
                    // A walk that never repeats a node is a simple fillable face.
                    if (distinctNodes.Count == walk.Count)
                    {
                        AddBoundedFace(graph, walk, faces, true, null);
                        continue;
                    }
                    if (!collectUnfillableRegions)
                        continue;

                    // A repeated node means the region touches itself. It is split into simple
                    // cycles marked unfillable, and the touching nodes are kept for issue
                    // reporting.
                    List<int> conflictNodes = walk
                        .GroupBy(id => id)
                        .Where(group => group.Count() > 1)
                        .Select(group => group.Key)
                        .ToList();
                    foreach (List<int> part in SplitFaceWalk(walk))
                        AddBoundedFace(graph, part, faces, false, conflictNodes);
                }
            }
            return faces;
        }

        /// <summary>
        /// Splits a closed walk at repeated nodes. The walk is followed back to its start while a
        /// path is kept; each revisit cuts off the cycle since that node's earlier position, if it
        /// has at least 3 nodes. Example: walk [0,1,2,3,1,4] gives [1,2,3], then [0,1,4].
        /// </summary>
        private static List<List<int>> SplitFaceWalk(List<int> walk)
        {
            List<List<int>> parts = new List<List<int>>();
            List<int> path = new List<int>();
            Dictionary<int, int> positions = new Dictionary<int, int>();
            foreach (int node in walk.Concat(new[] { walk[0] }))
            {
                int position;
                if (positions.TryGetValue(node, out position))
                {
                    if (path.Count - position >= 3)
                        parts.Add(path.GetRange(position, path.Count - position));
                    for (int i = path.Count - 1; i > position; i--)
                    {
                        positions.Remove(path[i]);
                        path.RemoveAt(i);
                    }
                }
                else
                {
                    positions.Add(node, path.Count);
                    path.Add(node);
                }
            }
            return parts;
        }

        /// <summary>
        /// Drops vertices within MatchTolerance of their predecessor and keeps the face only if it
        /// still has 3 vertices and a signed area above Eps. NodeIds is copied in full, because
        /// source lookup walks node pairs, not the cleaned vertices.
        /// </summary>
        private static void AddBoundedFace(PlanarGraph graph, List<int> nodeIds, List<FaceInfo> result,
            bool canFill = true, List<int> conflictNodes = null)
        {
            List<Autodesk.AutoCAD.Geometry.Point2d> vertices = nodeIds.Select(id => graph.Nodes[id].Point).ToList();
            RemoveConsecutiveDuplicateVertices(vertices);
            if (vertices.Count < 3)
                return;

            double area = SignedArea(vertices);
            if (area <= Eps)
                return;

            result.Add(new FaceInfo
            {
                NodeIds = new List<int>(nodeIds),
                Loop = CreateSourceLoop(vertices, area, nodeIds, graph),
                CanFill = canFill,
                ConflictNodes = conflictNodes
            });
        }

        /// <summary>
        /// Groups interior faces that share an edge, using union-find, and turns each group into
        /// one hole outline. Edges used by exactly one face of a group form the outline, because
        /// shared inner edges are counted twice. The largest loop traced from that outline becomes
        /// the hole. Example: two squares sharing a side give a six-edge outline and one rectangle.
        /// Faces touching only at a vertex stay in separate groups.
        /// </summary>
        private static List<LoopInfo> DissolveInteriorFaces(List<FaceInfo> faces, PlanarGraph graph)
        {
            List<LoopInfo> loops = new List<LoopInfo>();
            if (faces == null || faces.Count == 0)
                return loops;

            Dictionary<UndirectedEdgeKey, List<int>> edgeFaces = new Dictionary<UndirectedEdgeKey, List<int>>();
            for (int faceIndex = 0; faceIndex < faces.Count; faceIndex++)
            {
                List<int> nodeIds = faces[faceIndex].NodeIds;
                for (int i = 0; i < nodeIds.Count; i++)
                {
                    int a = nodeIds[i];
                    int b = nodeIds[(i + 1) % nodeIds.Count];
                    if (a == b)
                        continue;
                    UndirectedEdgeKey key = new UndirectedEdgeKey(a, b);
                    List<int> owners;
                    if (!edgeFaces.TryGetValue(key, out owners))
                    {
                        owners = new List<int>();
                        edgeFaces.Add(key, owners);
                    }
                    owners.Add(faceIndex);
                }
            }

            UnionFind groups = new UnionFind(faces.Count);
            foreach (KeyValuePair<UndirectedEdgeKey, List<int>> pair in edgeFaces)
            {
                List<int> owners = pair.Value;
                // An edge owned by one face links nothing.
                if (owners.Count < 2)
                    continue;
                for (int i = 1; i < owners.Count; i++)
                    groups.Union(owners[0], owners[i]);
            }

            Dictionary<int, List<int>> members = new Dictionary<int, List<int>>();
            for (int faceIndex = 0; faceIndex < faces.Count; faceIndex++)
            {
                int root = groups.Find(faceIndex);
                List<int> list;
                if (!members.TryGetValue(root, out list))
                {
                    list = new List<int>();
                    members.Add(root, list);
                }
                list.Add(faceIndex);
            }

            foreach (KeyValuePair<int, List<int>> group in members)
            {
                Dictionary<UndirectedEdgeKey, int> edgeUse = new Dictionary<UndirectedEdgeKey, int>();
                foreach (int faceIndex in group.Value)
                {
                    List<int> nodeIds = faces[faceIndex].NodeIds;
                    for (int i = 0; i < nodeIds.Count; i++)
                    {
                        int a = nodeIds[i];
                        int b = nodeIds[(i + 1) % nodeIds.Count];
                        if (a == b)
                            continue;
                        UndirectedEdgeKey key = new UndirectedEdgeKey(a, b);
                        int uses;
                        edgeUse.TryGetValue(key, out uses);
                        edgeUse[key] = uses + 1;
                    }
                }

                HashSet<UndirectedEdgeKey> outline = new HashSet<UndirectedEdgeKey>(
                    edgeUse.Where(p => p.Value == 1).Select(p => p.Key));
                // Fewer than three outline edges cannot enclose an area.
                if (outline.Count < 3)
                    continue;

                List<LoopInfo> candidates = ExtractLoopsFromEdgeSet(outline, graph);
                if (candidates.Count == 0)
                    continue;
                loops.Add(candidates.OrderByDescending(l => l.AbsArea).First());
            }
            return loops;
        }

        /// <summary>
        /// Traces simple closed loops from an undirected edge set, using its own angle-sorted
        /// adjacency and the same turn rule as ExtractBoundedFaces. Each edge is tried in both
        /// directions, with a shared visited set so no directed edge is walked twice.
        /// </summary>
        private static List<LoopInfo> ExtractLoopsFromEdgeSet(HashSet<UndirectedEdgeKey> edges, PlanarGraph graph)
        {
            List<LoopInfo> loops = new List<LoopInfo>();
            if (edges == null || edges.Count < 3)
                return loops;

            Dictionary<int, List<int>> adjacency = new Dictionary<int, List<int>>();
            foreach (UndirectedEdgeKey edge in edges)
            {
                AddBoundaryNeighbour(adjacency, edge.A, edge.B);
                AddBoundaryNeighbour(adjacency, edge.B, edge.A);
            }

            foreach (KeyValuePair<int, List<int>> pair in adjacency)
            {
                GraphNode node = graph.Nodes[pair.Key];
                pair.Value.Sort((a, b) =>
                {
                    double angleA = Math.Atan2(graph.Nodes[a].Point.Y - node.Point.Y, graph.Nodes[a].Point.X - node.Point.X);
                    double angleB = Math.Atan2(graph.Nodes[b].Point.Y - node.Point.Y, graph.Nodes[b].Point.X - node.Point.X);
                    return angleA.CompareTo(angleB);
                });
            }

            HashSet<DirectedEdgeKey> visited = new HashSet<DirectedEdgeKey>();
            int maxSteps = Math.Max(100, edges.Count * 2 + 10);
            foreach (UndirectedEdgeKey edge in edges)
            {
                WalkBoundaryDirection(edge.A, edge.B, adjacency, graph, visited, maxSteps, loops);
                WalkBoundaryDirection(edge.B, edge.A, adjacency, graph, visited, maxSteps, loops);
            }
            return loops;
        }

        /// <summary>
        /// Follows the turn rule from one directed edge. The loop is kept only if it closes on its
        /// starting edge, never repeats a node, and has at least 3 distinct vertices and a signed
        /// area above Eps.
        /// </summary>
        private static void WalkBoundaryDirection(int startU, int startV, Dictionary<int, List<int>> adjacency,
            PlanarGraph graph, HashSet<DirectedEdgeKey> visited, int maxSteps, List<LoopInfo> result)
        {
            if (visited.Contains(new DirectedEdgeKey(startU, startV)))
                return;

            List<int> walk = new List<int>();
            int from = startU;
            int to = startV;
            bool closed = false;
            for (int step = 0; step < maxSteps; step++)
            {
                DirectedEdgeKey edge = new DirectedEdgeKey(from, to);
                if (visited.Contains(edge))
                {
                    closed = from == startU && to == startV;
                    break;
                }
                visited.Add(edge);
                walk.Add(from);

                List<int> neighbors;
                if (!adjacency.TryGetValue(to, out neighbors) || neighbors.Count == 0)
                    break;
                int index = neighbors.IndexOf(from);
                if (index < 0)
                    break;
                int previous = index - 1;
                if (previous < 0)
                    previous = neighbors.Count - 1;
                int next = neighbors[previous];
                from = to;
                to = next;
                if (from == startU && to == startV)
                {
                    closed = true;
                    break;
                }
            }

            if (!closed || walk.Count < 3)
                return;
            if (new HashSet<int>(walk).Count != walk.Count)
                return;

            List<Autodesk.AutoCAD.Geometry.Point2d> vertices = walk.Select(id => graph.Nodes[id].Point).ToList();
            RemoveConsecutiveDuplicateVertices(vertices);
            if (vertices.Count < 3)
                return;

            double area = SignedArea(vertices);
            if (area <= Eps)
                return;

            result.Add(CreateSourceLoop(vertices, area, walk, graph));
        }

        /// <summary>
        /// Wraps the vertices as a loop. If the graph saw input errors, it also attaches each
        /// erroneous source found on the loop's consecutive node pairs, including the closing pair.
        /// </summary>
        private static LoopInfo CreateSourceLoop(List<Autodesk.AutoCAD.Geometry.Point2d> vertices, double area,
            List<int> nodeIds, PlanarGraph graph)
        {
            LoopInfo loop = CreateLoopInfo(vertices, area);
            if (!graph.HasInputErrors)
                return loop;

            for (int i = 0; i < nodeIds.Count; i++)
            {
                List<SegmentSource> sources;
                if (!graph.EdgeSources.TryGetValue(new UndirectedEdgeKey(nodeIds[i], nodeIds[(i + 1) % nodeIds.Count]), out sources))
                    continue;
                foreach (SegmentSource source in sources)
                {
                    if (source != null && !string.IsNullOrEmpty(source.InputError) && !loop.Sources.Contains(source))
                        loop.Sources.Add(source);
                }
            }
            return loop;
        }

        private static void AddBoundaryNeighbour(Dictionary<int, List<int>> adjacency, int node, int neighbour)
        {
            List<int> neighbours;
            if (!adjacency.TryGetValue(node, out neighbours))
            {
                neighbours = new List<int>();
                adjacency.Add(node, neighbours);
            }
            if (!neighbours.Contains(neighbour))
                neighbours.Add(neighbour);
        }

        /// <summary>
        /// Depth starts at -1 until BuildBoundaryForFace assigns it. The bounds feed the quick box
        /// tests.
        /// </summary>
        private static LoopInfo CreateLoopInfo(List<Autodesk.AutoCAD.Geometry.Point2d> vertices, double signedArea)
        {
            return new LoopInfo
            {
                Vertices = vertices,
                SignedArea = signedArea,
                AbsArea = Math.Abs(signedArea),
                Depth = -1,
                MinX = vertices.Min(p => p.X),
                MaxX = vertices.Max(p => p.X),
                MinY = vertices.Min(p => p.Y),
                MaxY = vertices.Max(p => p.Y)
            };
        }

        /// <summary>
        /// Box test widened by MatchTolerance, used as a cheap filter before PointInPolygon.
        /// </summary>
        private static bool BoundsContainPoint(LoopInfo loop, Autodesk.AutoCAD.Geometry.Point2d point)
        {
            return point.X >= loop.MinX - MatchTolerance && point.X <= loop.MaxX + MatchTolerance
                && point.Y >= loop.MinY - MatchTolerance && point.Y <= loop.MaxY + MatchTolerance;
        }

        /// <summary>
        /// Box containment widened by MatchTolerance.
        /// </summary>
        private static bool BoundsInsideBounds(LoopInfo inner, LoopInfo outer)
        {
            return inner.MinX >= outer.MinX - MatchTolerance && inner.MaxX <= outer.MaxX + MatchTolerance
                && inner.MinY >= outer.MinY - MatchTolerance && inner.MaxY <= outer.MaxY + MatchTolerance;
        }

        /// <summary>
        /// A loop with area at least the other's cannot be inside it. Otherwise one interior point
        /// of inner decides.
        /// </summary>
        private static bool IsLoopInsideLoop(LoopInfo inner, LoopInfo outer)
        {
            if (inner.AbsArea >= outer.AbsArea)
                return false;
            return PointInPolygon(GetInteriorPoint(inner.Vertices), outer.Vertices);
        }

        /// <summary>
        /// Uses the area centroid when it falls inside. Otherwise it tries each edge midpoint
        /// nudged inward along the edge normal, on the side chosen by the loop's orientation. The
        /// nudge is the larger of 1e-7 of the bounding diagonal and 1e-6. It throws if no candidate
        /// lands inside.
        /// </summary>
        private static Autodesk.AutoCAD.Geometry.Point2d GetInteriorPoint(List<Autodesk.AutoCAD.Geometry.Point2d> polygon)
        {
            Autodesk.AutoCAD.Geometry.Point2d centroid = PolygonCentroid(polygon);
            if (PointInPolygon(centroid, polygon))
                return centroid;

            bool counterClockwise = SignedArea(polygon) > 0.0;
            double offset = Math.Max(BoundingDiagonal(polygon) * MatchTolerance, 1e-6);
            for (int i = 0; i < polygon.Count; i++)
            {
                Autodesk.AutoCAD.Geometry.Point2d a = polygon[i];
                Autodesk.AutoCAD.Geometry.Point2d b = polygon[(i + 1) % polygon.Count];
                double dx = b.X - a.X;
                double dy = b.Y - a.Y;
                double length = Math.Sqrt(dx * dx + dy * dy);
                if (length < Eps)
                    continue;

                Autodesk.AutoCAD.Geometry.Point2d middle = new Autodesk.AutoCAD.Geometry.Point2d((a.X + b.X) * 0.5, (a.Y + b.Y) * 0.5);
                double normalX;
                double normalY;
                if (counterClockwise)
                {
                    normalX = -dy / length;
                    normalY = dx / length;
                }
                else
                {
                    normalX = dy / length;
                    normalY = -dx / length;
                }

                Autodesk.AutoCAD.Geometry.Point2d candidate = new Autodesk.AutoCAD.Geometry.Point2d(
                    middle.X + normalX * offset, middle.Y + normalY * offset);
                if (PointInPolygon(candidate, polygon))
                    return candidate;
            }
            throw new InvalidOperationException("Nepavyko rasti kontūro vidinio taško.");
        }

        /// <summary>
        /// Even-odd ray casting toward +X. A point within MatchTolerance of any edge returns true
        /// immediately, so edge points count as inside.
        /// </summary>
        internal static bool PointInPolygon(Autodesk.AutoCAD.Geometry.Point2d point, List<Autodesk.AutoCAD.Geometry.Point2d> polygon)
        {
            bool inside = false;
            int count = polygon.Count;
            for (int i = 0, j = count - 1; i < count; j = i++)
            {
                Autodesk.AutoCAD.Geometry.Point2d current = polygon[i];
                Autodesk.AutoCAD.Geometry.Point2d previous = polygon[j];
                if (IsPointOnSegment(point, previous, current))
                    return true;
                if (current.Y > point.Y == previous.Y > point.Y)
                    continue;
                // The straddle test above ensures previous.Y ≠ current.Y, so this division is
                // defined.
                double crossingX = (previous.X - current.X) * (point.Y - current.Y) / (previous.Y - current.Y) + current.X;
                if (point.X < crossingX)
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>
        /// A degenerate segment falls back to distance from a. Otherwise the projection must fall
        /// within tolerance of [0,1], and the clamped closest point must lie within MatchTolerance.
        /// </summary>
        internal static bool IsPointOnSegment(Autodesk.AutoCAD.Geometry.Point2d point,
            Autodesk.AutoCAD.Geometry.Point2d a, Autodesk.AutoCAD.Geometry.Point2d b)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            double lengthSquared = dx * dx + dy * dy;
            if (lengthSquared <= 1e-18)
                return Distance(point, a) <= MatchTolerance;

            double length = Math.Sqrt(lengthSquared);
            double t = ((point.X - a.X) * dx + (point.Y - a.Y) * dy) / lengthSquared;
            double tolerance = MatchTolerance / length;
            if (t < -tolerance || t > 1.0 + tolerance)
                return false;

            Autodesk.AutoCAD.Geometry.Point2d closest = PointOnSegment(a, b, Clamp01(t));
            return Distance(point, closest) <= MatchTolerance;
        }

        /// <summary>
        /// Returns 0 for null or fewer than 3 points, and otherwise wraps the list for XGeometry.
        /// </summary>
        internal static double SignedArea(List<Autodesk.AutoCAD.Geometry.Point2d> polygon)
        {
            if (polygon == null || polygon.Count < 3)
                return 0.0;
            return XGeometry.SignedArea(new GeometryPointList(polygon));
        }

        /// <summary>
        /// Area centroid by the shoelace formula, computed relative to the first vertex to keep
        /// products small. When |2A| is below Eps, the plain vertex mean is returned instead.
        /// </summary>
        private static Autodesk.AutoCAD.Geometry.Point2d PolygonCentroid(List<Autodesk.AutoCAD.Geometry.Point2d> polygon)
        {
            Autodesk.AutoCAD.Geometry.Point2d origin = polygon[0];
            double doubleArea = 0.0;
            double sumX = 0.0;
            double sumY = 0.0;
            for (int i = 0; i < polygon.Count; i++)
            {
                Autodesk.AutoCAD.Geometry.Point2d a = polygon[i];
                Autodesk.AutoCAD.Geometry.Point2d b = polygon[(i + 1) % polygon.Count];
                double ax = a.X - origin.X;
                double ay = a.Y - origin.Y;
                double bx = b.X - origin.X;
                double by = b.Y - origin.Y;
                double cross = ax * by - bx * ay;
                doubleArea += cross;
                sumX += (ax + bx) * cross;
                sumY += (ay + by) * cross;
            }

            if (Math.Abs(doubleArea) < Eps)
            {
                double meanX = 0.0;
                double meanY = 0.0;
                foreach (Autodesk.AutoCAD.Geometry.Point2d point in polygon)
                {
                    meanX += point.X;
                    meanY += point.Y;
                }
                return new Autodesk.AutoCAD.Geometry.Point2d(meanX / polygon.Count, meanY / polygon.Count);
            }

            sumX = origin.X + sumX / (3.0 * doubleArea);
            sumY = origin.Y + sumY / (3.0 * doubleArea);
            return new Autodesk.AutoCAD.Geometry.Point2d(sumX, sumY);
        }

        private static double BoundingDiagonal(List<Autodesk.AutoCAD.Geometry.Point2d> polygon)
        {
            double minX = polygon.Min(p => p.X);
            double maxX = polygon.Max(p => p.X);
            double minY = polygon.Min(p => p.Y);
            double maxY = polygon.Max(p => p.Y);
            double width = maxX - minX;
            double height = maxY - minY;
            return Math.Sqrt(width * width + height * height);
        }

        /// <summary>
        /// Scans backwards so that removals do not shift unvisited entries, then drops a last
        /// vertex that repeats the first.
        /// </summary>
        private static void RemoveConsecutiveDuplicateVertices(List<Autodesk.AutoCAD.Geometry.Point2d> vertices)
        {
            if (vertices == null || vertices.Count < 2)
                return;

            for (int i = vertices.Count - 1; i > 0; i--)
            {
                if (Distance(vertices[i], vertices[i - 1]) <= MatchTolerance)
                    vertices.RemoveAt(i);
            }
            if (vertices.Count > 1 && Distance(vertices[0], vertices[vertices.Count - 1]) <= MatchTolerance)
                vertices.RemoveAt(vertices.Count - 1);
        }

        /// <summary>
        /// Thin adapter from Point2d to the coordinate-based XGeometry helper.
        /// </summary>
        internal static double Distance(Autodesk.AutoCAD.Geometry.Point2d a, Autodesk.AutoCAD.Geometry.Point2d b)
        {
            return XGeometry.Distance(a.X, a.Y, b.X, b.Y);
        }

        private static double Cross(double ax, double ay, double bx, double by)
        {
            return XGeometry.Cross(ax, ay, bx, by);
        }

        private static double Clamp01(double value)
        {
            return XGeometry.Clamp01(value);
        }

        private static Autodesk.AutoCAD.Geometry.Point2d PointOnSegment(Autodesk.AutoCAD.Geometry.Point2d a,
            Autodesk.AutoCAD.Geometry.Point2d b, double parameter)
        {
            XGeometry.Point point = XGeometry.PointOnSegment(a.X, a.Y, b.X, b.Y, parameter);
            return new Autodesk.AutoCAD.Geometry.Point2d(point.X, point.Y);
        }

        /// <summary>
        /// Returns the closest point with the parameter clamped to [0,1]. A degenerate segment
        /// returns a with parameter 0.
        /// </summary>
        private static Autodesk.AutoCAD.Geometry.Point2d ClosestPointOnSegment(Autodesk.AutoCAD.Geometry.Point2d point,
            Autodesk.AutoCAD.Geometry.Point2d a, Autodesk.AutoCAD.Geometry.Point2d b, out double parameter)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            if (dx * dx + dy * dy <= 1e-18)
            {
                parameter = 0.0;
                return a;
            }
            parameter = XGeometry.ProjectParameter(point.X, point.Y, a.X, a.Y, b.X, b.Y);
            parameter = Clamp01(parameter);
            return PointOnSegment(a, b, parameter);
        }

        /// <summary>
        /// Perpendicular distance from the cross product divided by length. A degenerate line falls
        /// back to distance from a.
        /// </summary>
        private static double DistancePointToInfiniteLine(Autodesk.AutoCAD.Geometry.Point2d point,
            Autodesk.AutoCAD.Geometry.Point2d a, Autodesk.AutoCAD.Geometry.Point2d b)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            double length = Math.Sqrt(dx * dx + dy * dy);
            if (length <= Eps)
                return Distance(point, a);
            return Math.Abs((point.X - a.X) * dy - (point.Y - a.Y) * dx) / length;
        }

        /// <summary>
        /// Floors coordinates into cells of the given size. With MatchTolerance as the size, two
        /// points within tolerance lie in the same or adjacent cells.
        /// </summary>
        private static XGeometry.GridKey GetGridKey(Autodesk.AutoCAD.Geometry.Point2d point, double cellSize)
        {
            long x = (long)Math.Floor(point.X / cellSize);
            long y = (long)Math.Floor(point.Y / cellSize);
            return new XGeometry.GridKey(x, y);
        }

        /// <summary>
        /// InputError is non-empty for sources that make a region invalid. Handle and LinetypeName
        /// identify the source in issue deduplication.
        /// </summary>
        internal sealed class SegmentSource
        {
            public string Handle;
            public string LinetypeName;
            internal string InputError;
        }

        /// <summary>
        /// One problem to report against a source.
        /// </summary>
        internal sealed class BoundaryIssue
        {
            public SegmentSource Source;
            public string Reason;
        }

        /// <summary>
        /// A required-linetype edge removed by pruning, with its midpoint kept for the region test.
        /// </summary>
        private sealed class UnusedBoundarySegment
        {
            internal Autodesk.AutoCAD.Geometry.Point2d Midpoint;
            internal SegmentSource Source;
        }

        /// <summary>
        /// Failure is None only when the boundary can be filled. Origin is set only in that case.
        /// The counts are diagnostics of the pipeline.
        /// </summary>
        internal sealed class HatchBoundaryResult
        {
            internal BoundaryFailure Failure;
            internal LoopInfo Outer;
            internal List<LoopInfo> DirectHoles;
            internal Autodesk.AutoCAD.Geometry.Point2d Origin;
            internal int AtomicSegmentCount;
            internal int HealedGapCount;
            internal int GraphEdgeCount;
            internal int FaceCount;
            internal int InteriorFaceCount;
            internal int DissolvedHoleCount;
            internal int IgnoredNestedCount;
            internal readonly List<BoundaryIssue> Issues = new List<BoundaryIssue>();
        }

        /// <summary>
        /// Boundary edge from A to B, where A is vertex StartIndex of loop LoopIndex in the
        /// outer-then-holes order.
        /// </summary>
        private sealed class RiskSegment
        {
            internal Autodesk.AutoCAD.Geometry.Point2d A;
            internal Autodesk.AutoCAD.Geometry.Point2d B;
            internal int LoopIndex;
            internal int StartIndex;
        }

        /// <summary>
        /// Tree node covering segments[Start, Start+Count) of the reordered list. Leaves have null
        /// children.
        /// </summary>
        private sealed class RiskSegmentNode
        {
            internal double MinX;
            internal double MinY;
            internal double MaxX;
            internal double MaxY;
            internal int Start;
            internal int Count;
            internal RiskSegmentNode Left;
            internal RiskSegmentNode Right;
        }

        /// <summary>
        /// A cut point on a work segment together with its parameter, used to order the spans.
        /// </summary>
        private sealed class LocalInputCut
        {
            internal double T;
            internal Autodesk.AutoCAD.Geometry.Point2d Point;
        }

        /// <summary>
        /// Work state for one segment during flattening. For arcs, (StartX, StartY) is the vector
        /// from the center to Raw.A, Sweep is the signed angle and StartAngle is A's angle about
        /// the center. The bounds cover the whole arc. Nearby is filled only for arcs.
        /// </summary>
        private sealed class LocalInputWork
        {
            internal RawSegment Raw;
            internal bool IsArc;
            internal double Radius;
            internal double StartX;
            internal double StartY;
            internal double Sweep;
            internal double StartAngle;
            internal double MinX;
            internal double MinY;
            internal double MaxX;
            internal double MaxY;
            internal readonly List<LocalInputCut> Cuts = new List<LocalInputCut>();
            internal readonly List<LocalInputWork> Nearby = new List<LocalInputWork>();

            internal LocalInputWork(RawSegment raw)
            {
                Raw = raw;
                MinX = Math.Min(raw.A.X, raw.B.X);
                MaxX = Math.Max(raw.A.X, raw.B.X);
                MinY = Math.Min(raw.A.Y, raw.B.Y);
                MaxY = Math.Max(raw.A.Y, raw.B.Y);

                double dx = raw.B.X - raw.A.X;
                double dy = raw.B.Y - raw.A.Y;
                double chord = Math.Sqrt(dx * dx + dy * dy);
                double bulge = raw.Bulge;
                // Any bulged segment marks its source with InputError, creating a source if there
                // is none. This changes the caller's RawSegment, and it applies even when the
                // bulge is too flat to be treated as an arc.
                IsArc = Math.Abs(bulge) > Eps && chord > Eps;
                if (IsArc)
                {
                    if (raw.Source == null)
                        raw.Source = new SegmentSource();
                    raw.Source.InputError = "Kontūrą formuojanti polilinija turi lankinių segmentų.";
                    // bulge·chord/2 is the sagitta, so arcs bulging no more than 2.5e-8 are
                    // handled as straight.
                    IsArc = !double.IsInfinity(bulge) && Math.Abs(bulge) * chord > 5e-8;
                }
                if (IsArc)
                {
                    // For bulge b = tan(θ/4), the center lies on the chord's perpendicular
                    // bisector. Example: b = 1 and chord 2 give centerProjection 0, radius
                    // 2·(1+1)/4 = 1 and a sweep of π, a semicircle centered on the chord's
                    // midpoint.
                    double centerProjection = (1.0 / bulge - bulge) / 4.0;
                    StartX = -dx * 0.5 + dy * centerProjection;
                    StartY = -dy * 0.5 - dx * centerProjection;
                    Radius = chord * (Math.Abs(bulge) + 1.0 / Math.Abs(bulge)) / 4.0;
                    Sweep = 4.0 * Math.Atan(bulge);
                    StartAngle = Math.Atan2(StartY, StartX);

                    // Circle extrema occur only at cardinal angles.
                    for (int i = 0; i < 4; i++)
                    {
                        double t;
                        if (!AngleParameter(i * Math.PI * 0.5, out t))
                            continue;
                        // Only the cardinal angles that fall within the sweep can extend the
                        // endpoint box.
                        Autodesk.AutoCAD.Geometry.Point2d p = PointAt(t);
                        MinX = Math.Min(MinX, p.X);
                        MinY = Math.Min(MinY, p.Y);
                        MaxX = Math.Max(MaxX, p.X);
                        MaxY = Math.Max(MaxY, p.Y);
                    }
                }
                Cuts.Add(new LocalInputCut { T = 0, Point = raw.A });
                Cuts.Add(new LocalInputCut { T = 1, Point = raw.B });
            }

            /// <summary>
            /// Maps an angle about the center to the arc parameter. The C# remainder keeps the
            /// dividend's sign and is then shifted to match the sweep direction. Example:
            /// StartAngle 0, Sweep π/2 and angle −3π/2 give −3π/2 + 2π = π/2, so t = 1.
            /// </summary>
            internal bool AngleParameter(double angle, out double t)
            {
                double value = (angle - StartAngle) % (Math.PI * 2.0);
                if (Sweep > 0.0 && value < 0.0)
                    value += Math.PI * 2.0;
                if (Sweep < 0.0 && value > 0.0)
                    value -= Math.PI * 2.0;
                t = value / Sweep;
                return t >= 0.0 && t <= 1.0;
            }

            /// <summary>
            /// Points within MatchTolerance of an end snap to 0 or 1. Arcs are matched by angle
            /// alone, ignoring the radius. Lines check only the projected parameter, not the
            /// distance from the line.
            /// </summary>
            internal bool Parameter(Autodesk.AutoCAD.Geometry.Point2d point, out double t)
            {
                if (Distance(point, Raw.A) <= MatchTolerance)
                {
                    t = 0;
                    return true;
                }
                if (Distance(point, Raw.B) <= MatchTolerance)
                {
                    t = 1;
                    return true;
                }
                if (IsArc)
                {
                    return AngleParameter(Math.Atan2(point.Y - Raw.A.Y + StartY,
                        point.X - Raw.A.X + StartX), out t);
                }
                t = XGeometry.ProjectParameter(point.X, point.Y, Raw.A.X, Raw.A.Y, Raw.B.X, Raw.B.Y);
                double tolerance = MatchTolerance / Math.Max(Eps, Distance(Raw.A, Raw.B));
                return t >= -tolerance && t <= 1.0 + tolerance;
            }

            /// <summary>
            /// Records the cut only if the point falls within the segment's parameter range.
            /// </summary>
            internal void AddCut(Autodesk.AutoCAD.Geometry.Point2d point)
            {
                double t;
                if (Parameter(point, out t))
                    Cuts.Add(new LocalInputCut { T = Clamp01(t), Point = point });
            }

            /// <summary>
            /// Projects the point radially onto the arc when its distance from the circle is within
            /// the larger of GapTolerance and the 64-sided chord sagitta, plus MatchTolerance.
            /// </summary>
            internal void AddRadialCut(Autodesk.AutoCAD.Geometry.Point2d point)
            {
                const int polygonSides = 64;
                double x = point.X - Raw.A.X + StartX;
                double y = point.Y - Raw.A.Y + StartY;
                double tolerance = Math.Max(GapTolerance,
                    Radius * (1.0 - Math.Cos(Math.PI / polygonSides))) + MatchTolerance;
                if (Math.Abs(Math.Sqrt(x * x + y * y) - Radius) > tolerance)
                    return;
                double t;
                if (AngleParameter(Math.Atan2(y, x), out t))
                    AddCut(PointAt(t));
            }

            /// <summary>
            /// Parameters outside (0,1) return the exact endpoints, so spans join without drift.
            /// </summary>
            internal Autodesk.AutoCAD.Geometry.Point2d PointAt(double t)
            {
                if (t <= 0.0)
                    return Raw.A;
                if (t >= 1.0)
                    return Raw.B;
                if (!IsArc)
                    return PointOnSegment(Raw.A, Raw.B, t);

                double partial = Sweep * t;
                double sin = Math.Sin(partial);
                // cos(x) − 1 written as −2·sin²(x/2) stays accurate for small angles. The result
                // rotates the start vector about the center.
                double coefficient = -2.0 * Math.Pow(Math.Sin(partial * 0.5), 2.0);
                return new Autodesk.AutoCAD.Geometry.Point2d(Raw.A.X + StartX * coefficient - StartY * sin,
                    Raw.A.Y + StartY * coefficient + StartX * sin);
            }
        }

        /// <summary>
        /// Ordered roughly by pipeline stage. For a single boundary, the last check that fails
        /// decides the value.
        /// </summary>
        internal enum BoundaryFailure
        {
            None,
            NoAtomicSegments,
            InvalidGraph,
            OpenBoundary,
            NoFaces,
            PointOutside,
            RequiredBoundaryMissing,
            InvalidInput
        }

        /// <summary>
        /// Result of BuildAllHatchBoundaries. Boundaries holds only fillable regions, and failed
        /// regions add to UnfillableRegionCount and Issues.
        /// </summary>
        internal sealed class HatchBoundaryCollection
        {
            internal BoundaryFailure Failure;
            internal int AtomicSegmentCount;
            internal int HealedGapCount;
            internal int UnfillableRegionCount;
            internal readonly List<BoundaryIssue> Issues = new List<BoundaryIssue>();
            internal readonly List<HatchBoundaryResult> Boundaries =
                new List<HatchBoundaryResult>();
        }

        /// <summary>
        /// Shared output of BuildHatchTopology. Graph and Faces are set only when the earlier
        /// stages succeed.
        /// </summary>
        private sealed class HatchTopologyResult
        {
            internal BoundaryFailure Failure;
            internal PlanarGraph Graph;
            internal List<FaceInfo> Faces;
            internal int AtomicSegmentCount;
            internal int HealedGapCount;
            internal readonly List<UnusedBoundarySegment> UnusedRequired =
                new List<UnusedBoundarySegment>();
            internal readonly List<BoundaryIssue> Issues = new List<BoundaryIssue>();
        }

        /// <summary>
        /// Input edge from A to B. A Bulge of 0 means a straight segment, and non-zero values are
        /// flattened by PrepareLocalInput.
        /// </summary>
        internal sealed class RawSegment
        {
            public SegmentSource Source;
            public Autodesk.AutoCAD.Geometry.Point2d A;
            public Autodesk.AutoCAD.Geometry.Point2d B;
            public double Bulge { get; set; }
        }

        /// <summary>
        /// A piece of a raw segment with no interior crossing, ready to become a graph edge.
        /// </summary>
        private sealed class AtomicSegment
        {
            public SegmentSource Source;
            public Autodesk.AutoCAD.Geometry.Point2d A;
            public Autodesk.AutoCAD.Geometry.Point2d B;
        }

        /// <summary>
        /// Segment being split. SplitParameters collects parameters in [0,1], seeded with 0 and 1
        /// by SplitAtRealIntersections.
        /// </summary>
        private sealed class SegmentWork
        {
            public SegmentSource Source;
            public Autodesk.AutoCAD.Geometry.Point2d A;
            public Autodesk.AutoCAD.Geometry.Point2d B;
            public double MinX;
            public double MaxX;
            public double MinY;
            public double MaxY;
            public List<double> SplitParameters = new List<double>();
        }

        /// <summary>
        /// Neighbors holds node ids and is kept in angular order by SortGraphNeighbors.
        /// </summary>
        private sealed class GraphNode
        {
            public Autodesk.AutoCAD.Geometry.Point2d Point;
            public List<int> Neighbors = new List<int>();
        }

        /// <summary>
        /// Undirected simple graph. Adjacency is stored on both nodes, EdgeCount counts undirected
        /// edges, and EdgeSources maps edges to their input sources.
        /// </summary>
        private sealed class PlanarGraph
        {
            public List<GraphNode> Nodes = new List<GraphNode>();
            public int EdgeCount;
            internal bool HasInputErrors;
            public readonly Dictionary<UndirectedEdgeKey, List<SegmentSource>> EdgeSources =
                new Dictionary<UndirectedEdgeKey, List<SegmentSource>>();
        }

        /// <summary>
        /// NodeIds is the walk order. CanFill is false for pieces split from a self-touching walk,
        /// whose repeated nodes are in ConflictNodes.
        /// </summary>
        private sealed class FaceInfo
        {
            public List<int> NodeIds;
            public LoopInfo Loop;
            public bool CanFill = true;
            public List<int> ConflictNodes;
        }

        /// <summary>
        /// Depth is 0 for an outer loop, 1 for a direct hole, more than 1 for nested loops and -1
        /// before assignment.
        /// </summary>
        internal sealed class LoopInfo
        {
            public List<Autodesk.AutoCAD.Geometry.Point2d> Vertices;
            public double SignedArea;
            public double AbsArea;
            public int Depth;
            public double MinX;
            public double MaxX;
            public double MinY;
            public double MaxY;
            internal readonly List<SegmentSource> Sources = new List<SegmentSource>();
        }

        /// <summary>
        /// Candidate edge between two open nodes.
        /// </summary>
        private sealed class GapNodeCandidate
        {
            public int NodeA;
            public int NodeB;
            public double Distance;
        }

        /// <summary>
        /// Candidate join from an open node to an edge. ExistingTargetNode is -1 when the edge must
        /// be split at ProjectedPoint.
        /// </summary>
        private sealed class GapSegmentCandidate
        {
            public int OpenNode;
            public int EdgeA;
            public int EdgeB;
            public Autodesk.AutoCAD.Geometry.Point2d ProjectedPoint;
            public double Parameter;
            public int ExistingTargetNode;
            public double Distance;
        }

        /// <summary>
        /// Disjoint sets with recursive path compression and union by rank.
        /// </summary>
        private sealed class UnionFind
        {
            private readonly int[] parent;
            private readonly byte[] rank;

            public UnionFind(int count)
            {
                parent = new int[count];
                rank = new byte[count];
                for (int i = 0; i < count; i++)
                    parent[i] = i;
            }

            public int Find(int value)
            {
                if (parent[value] != value)
                    parent[value] = Find(parent[value]);
                return parent[value];
            }

            public void Union(int a, int b)
            {
                int rootA = Find(a);
                int rootB = Find(b);
                if (rootA == rootB)
                {
                    return;
                }

                if (rank[rootA] < rank[rootB])
                {
                    parent[rootA] = rootB;
                }
                else if (rank[rootA] > rank[rootB])
                {
                    parent[rootB] = rootA;
                }
                else
                {
                    parent[rootB] = rootA;
                    rank[rootA]++;
                }
            }
        }

        /// <summary>
        /// Lets XGeometry read a Point2d list without copying it.
        /// </summary>
        private struct GeometryPointList : XGeometry.IPointList
        {
            private readonly List<Autodesk.AutoCAD.Geometry.Point2d> points;

            internal GeometryPointList(List<Autodesk.AutoCAD.Geometry.Point2d> points)
            {
                this.points = points;
            }

            public int Count { get { return points.Count; } }

            public XGeometry.Point GetPoint(int index)
            {
                Autodesk.AutoCAD.Geometry.Point2d point = points[index];
                return new XGeometry.Point(point.X, point.Y);
            }
        }

        /// <summary>
        /// Stores the smaller id first, so (a,b) and (b,a) are the same key.
        /// </summary>
        private struct UndirectedEdgeKey : IEquatable<UndirectedEdgeKey>
        {
            public readonly int A;
            public readonly int B;

            public UndirectedEdgeKey(int a, int b)
            {
                if (a < b)
                {
                    A = a;
                    B = b;
                }
                else
                {
                    A = b;
                    B = a;
                }
            }

            public bool Equals(UndirectedEdgeKey other)
            {
                return A == other.A && B == other.B;
            }

            public override bool Equals(object obj)
            {
                return obj is UndirectedEdgeKey && Equals((UndirectedEdgeKey)obj);
            }

            public override int GetHashCode()
            {
                return A * 397 ^ B;
            }
        }

        /// <summary>
        /// Order matters: each face walk marks directions separately.
        /// </summary>
        private struct DirectedEdgeKey : IEquatable<DirectedEdgeKey>
        {
            public readonly int From;
            public readonly int To;

            public DirectedEdgeKey(int from, int to)
            {
                From = from;
                To = to;
            }

            public bool Equals(DirectedEdgeKey other)
            {
                return From == other.From && To == other.To;
            }

            public override bool Equals(object obj)
            {
                return obj is DirectedEdgeKey && Equals((DirectedEdgeKey)obj);
            }

            public override int GetHashCode()
            {
                return From * 397 ^ To;
            }
        }
    }
}
