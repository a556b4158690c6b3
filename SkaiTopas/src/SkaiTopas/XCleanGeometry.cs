/*
 * Snaps polyline vertices that lie within a user tolerance of each other, closes open polylines
 * whose ends nearly meet, and moves a polyline end that stops just short of another polyline's
 * segment onto that segment, while keeping existing touches and the ranking given by each
 * polyline's level. Clean turns every input vertex into a sample with its own union-find group,
 * records protected contacts and remembered connections, then merges groups level by level, with
 * level 0 handled last as 4, through FindCandidates, MatchesStage, CanJoin and
 * JoinCandidateGroups, and runs HealOneEndpointGap between rounds of merges. Samples and groups
 * share indexes, so both lists must always grow together. BuildResult turns the final groups into
 * output vertices, counts and leftover short segments, and the Validate methods throw a
 * GeometryException rather than return a result that breaks a contact, flips or empties a closed
 * outline, or adds a crossing. All working state lives in lists local to one Clean call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SkaiTopas
{
    internal static class XCleanGeometry
    {
        /// <summary>
        /// Distance at or below which two points count as one point and a segment counts as having
        /// zero length.
        /// </summary>
        internal const double Eps = 1e-09;
        /// <summary>
        /// Distance within which a point counts as lying on a segment; divided by a segment length
        /// it also gives the parameter margin that keeps contacts away from segment ends.
        /// </summary>
        internal const double MatchTolerance = 1e-07;
        /// <summary>
        /// Relative limit on a cross product: two directions count as parallel when the absolute
        /// cross product is at most this value times both lengths.
        /// </summary>
        internal const double ParallelTolerance = 1e-12;
        /// <summary>
        /// Default tolerance for Clean and also the smallest one it accepts; ValidateInput scales
        /// coordinates by it to bound grid cell numbers.
        /// </summary>
        internal const double ShortSegmentTolerance = 0.001;

        internal struct Point
        {
            internal readonly double X;
            internal readonly double Y;

            internal Point(double x, double y) { X = x; Y = y; }
        }

        /// <summary>
        /// Input polyline. Level 1 to 3 ranks it, and a lower number is stronger; level 0 is
        /// treated as 4, the weakest, and gets extra limits on how its points may move.
        /// </summary>
        internal sealed class PolylineData
        {
            internal string Handle;
            internal int Level;
            internal bool Closed;
            internal double Elevation;
            internal readonly List<Point> Vertices = new List<Point>();
        }

        internal sealed class OutputVertex
        {
            /// <summary>
            /// Index of the input vertex this output vertex keeps, or -1 when it comes from an
            /// inserted support vertex.
            /// </summary>
            internal int KeepIndex;
            /// <summary>
            /// Input segment index taken from the last sample of the collapsed run; WidthStart and
            /// WidthEnd are parameters along that input segment.
            /// </summary>
            internal int WidthIndex;
            internal double WidthStart;
            /// <summary>
            /// Parameter on segment WidthIndex where the output segment leaving this vertex ends;
            /// BuildResult takes the next vertex's WidthStart when both share WidthIndex and
            /// otherwise keeps 1.0.
            /// </summary>
            internal double WidthEnd = 1.0;
            internal int SampleId;
            internal Point Position;
            /// <summary>
            /// Group root id of the vertex, used to spot consecutive repeats and to ask CanJoin why
            /// a short segment was left.
            /// </summary>
            internal int Root;
        }

        internal sealed class PolylineResult
        {
            internal int InputIndex;
            internal bool Changed;
            internal bool Closed;
            /// <summary>
            /// Set when the input repeated its first vertex at the end; Vertices then also ends
            /// with a copy of the first vertex.
            /// </summary>
            internal bool ExplicitClosure;
            internal readonly List<OutputVertex> Vertices = new List<OutputVertex>();
        }

        internal sealed class CleanupResult
        {
            internal int ChangedPolylineCount;
            internal int RemovedVertexCount;
            internal int AddedVertexCount;
            internal int MovedVertexCount;
            internal int PassCount;
            internal int RemainingShortSegmentCount
            {
                get { return RemainingShortSegments.Count; }
            }
            internal readonly List<PolylineResult> Polylines = new List<PolylineResult>();
            internal readonly List<ShortSegmentIssue> RemainingShortSegments =
                new List<ShortSegmentIssue>();
        }

        /// <summary>
        /// One vertex of one polyline. A sample id is also the index of the group the sample
        /// started in, because Clean and PrepareSupportVertices append to both lists in step.
        /// </summary>
        private sealed class Sample
        {
            internal int Owner;
            /// <summary>
            /// Position within the owner's Samples list; PrepareSupportVertices renumbers it after
            /// inserting vertices.
            /// </summary>
            internal int Index;
            /// <summary>
            /// Input vertex index, or -1 for a support vertex.
            /// </summary>
            internal int KeepIndex;
            internal int WidthIndex;
            /// <summary>
            /// Parameter along input segment WidthIndex: 0 for input vertices, the projection
            /// parameter for support vertices.
            /// </summary>
            internal double WidthParameter;
            internal Point Original;
            /// <summary>
            /// For a support vertex, the sample id of the open-polyline end it was inserted for,
            /// else -1; CanJoin and ValidateSupportVertices keep the two in one group.
            /// </summary>
            internal int AnchorSampleId = -1;
        }

        /// <summary>
        /// Union-find node keyed by sample id. Code reads Position, Samples, Owners and the flags
        /// only from a root, whose Parent is its own index.
        /// </summary>
        private sealed class Group
        {
            internal int Parent;
            /// <summary>
            /// Strongest level among members, 1 to 4 with lower numbers stronger; level 0 counts as
            /// 4.
            /// </summary>
            internal int Priority;
            internal Point Position;
            /// <summary>
            /// A fixed group keeps its position in later merges except in the single
            /// endpoint-anchor case CanJoin allows.
            /// </summary>
            internal bool Fixed;
            /// <summary>
            /// Set when the group rests on another segment's interior; CanJoin prefers keeping such
            /// a position when merging.
            /// </summary>
            internal bool FixedBySegment;
            /// <summary>
            /// Indexes of polylines whose merges or heals moved this group; null until the first
            /// record and read only for error reports.
            /// </summary>
            internal HashSet<int> ChangeSources;
            /// <summary>
            /// Strongest level at which the group was pinned, either by a finished level pass or by
            /// resting on a stronger segment; 4 means no anchor, and an anchored position wins in
            /// CanJoin.
            /// </summary>
            internal int AnchorLevel = 4;
            internal readonly List<int> Samples = new List<int>();
            /// <summary>
            /// Indexes of every polyline that owns at least one member sample.
            /// </summary>
            internal readonly HashSet<int> Owners = new HashSet<int>();
        }

        private sealed class WorkPolyline
        {
            internal PolylineData Input;
            /// <summary>
            /// Starts as the input flag and turns true once a CloseEnds polyline's first and last
            /// samples share a group.
            /// </summary>
            internal bool Closed;
            /// <summary>
            /// Open polyline with at least four vertices whose first and last vertex lie within the
            /// comparison limit; it gets a remembered closure candidate.
            /// </summary>
            internal bool CloseEnds;
            /// <summary>
            /// Vertex count without a repeated closing vertex; used for wrap-around indexing into
            /// Input.Vertices.
            /// </summary>
            internal int OriginalCount;
            internal bool ExplicitClosure;
            /// <summary>
            /// Sample ids in polyline order, including inserted support vertices.
            /// </summary>
            internal readonly List<int> Samples = new List<int>();
        }

        /// <summary>
        /// State shared by all passes of one Clean call.
        /// </summary>
        private sealed class CleanupSettings
        {
            /// <summary>
            /// Tolerance plus Eps; every within-tolerance test in the passes compares against this
            /// value.
            /// </summary>
            internal double ComparisonLimit;
            /// <summary>
            /// Level is the active level; in the global stage TargetLevel is the level the active
            /// one may join to, and Local limits joins to groups that share a polyline at Level.
            /// </summary>
            internal int Level;
            internal int TargetLevel;
            internal bool Local;
            /// <summary>
            /// Remembered pairs between different polylines plus support-vertex links; every global
            /// sweep retries them even after the groups have drifted out of range.
            /// </summary>
            internal readonly List<Candidate> VertexConnections = new List<Candidate>();
            /// <summary>
            /// One remembered pair per CloseEnds polyline linking its first and last samples; only
            /// local sweeps try them.
            /// </summary>
            internal readonly List<Candidate> ClosureConnections = new List<Candidate>();
            /// <summary>
            /// Contacts that must still hold at the end: a sample lying on the segment between two
            /// other samples.
            /// </summary>
            internal readonly List<SegmentContact> Contacts = new List<SegmentContact>();
        }

        private sealed class Candidate
        {
            internal int A;
            internal int B;
            /// <summary>
            /// True when the two positions were within Eps; such pairs sort first.
            /// </summary>
            internal bool Coincident;
            /// <summary>
            /// Stronger and weaker priority of the pair, used only to order candidates.
            /// </summary>
            internal int FirstPriority;
            internal int SecondPriority;
            internal double Distance;
            /// <summary>
            /// A remembered pair skips CanJoin's distance check, and also the group-diameter check
            /// when more than one polyline is involved and the priorities differ.
            /// </summary>
            internal bool Remembered;
        }

        /// <summary>
        /// All three ids are sample ids, resolved to their group roots whenever the contact is
        /// checked.
        /// </summary>
        private sealed class SegmentContact
        {
            internal int SampleId;
            internal int SegmentStartId;
            internal int SegmentEndId;
        }

        /// <summary>
        /// A planned support vertex on Segment at Parameter, for the open-polyline end EndpointId.
        /// </summary>
        private sealed class SupportVertex
        {
            internal int EndpointId;
            internal Segment Segment;
            internal double Parameter;
        }

        /// <summary>
        /// Connection keyed by endpoint sample id. Applied turns true once the end already touched
        /// the segment or was moved onto it, and only then is Contact added to the checked contact
        /// list.
        /// </summary>
        private sealed class EndpointConnection
        {
            internal SegmentContact Contact;
            internal bool Applied;
        }

        /// <summary>
        /// Inserts a support vertex into a weaker polyline's segment wherever a stronger open
        /// polyline's end stops within the limit of that segment's interior, so the end can later
        /// merge with a real vertex of that line. It runs after contacts and connections exist, so
        /// it must re-point those whose segment it splits.
        /// </summary>
        private static void PrepareSupportVertices(
            List<WorkPolyline> polylines,
            List<Sample> samples,
            List<Group> groups,
            Dictionary<int, EndpointConnection> connections,
            CleanupSettings settings)
        {
            // Pridėk viršūnę į artimiausią kitą polilinijos segmentą. Atranka
            // ribojama tolerancija.
            List<Segment> allSegments = GetSegments(polylines, null, samples);
            // SegmentIndex takes Min over its list, which throws on an empty list.
            if (allSegments.Count == 0) return;
            SegmentIndex index = new SegmentIndex(allSegments);
            List<SupportVertex> supports = new List<SupportVertex>();
            foreach (WorkPolyline line in polylines)
            {
                // Closed polylines have no ends, and level 0 ends never get support.
                if (line.Closed || line.Input.Level == 0) continue;

                foreach (int endpointId in new[] { line.Samples[0], line.Samples[line.Samples.Count - 1] })
                {
                    Sample endpoint = samples[endpointId];
                    Segment best = null;
                    double bestDistance = double.MaxValue;
                    foreach (Segment segment in index.Query(
                        GetBounds(endpoint.Original, endpoint.Original).Expanded(settings.ComparisonLimit)))
                    {
                        PolylineData target = polylines[segment.Owner].Input;
                        // Only other polylines at the same elevation with a larger level number
                        // qualify; since the end's level is at least 1, level 0 targets are
                        // excluded.
                        if (segment.Owner == endpoint.Owner ||
                            target.Level <= line.Input.Level ||
                            Math.Abs(target.Elevation - line.Input.Elevation) > MatchTolerance)
                            continue;
                        // The end's neighbor along its own polyline, giving the direction the
                        // polyline arrives from.
                        Point previous = samples[line.Samples[
                            endpoint.Index == 0 ? 1 : line.Samples.Count - 2]].Original;
                        double cross = ((endpoint.Original.X - previous.X) *
                            (segment.B.Y - segment.A.Y)) - ((endpoint.Original.Y - previous.Y) *
                            (segment.B.X - segment.A.X));
                        // A cross product near zero relative to both lengths means the end runs
                        // along the segment rather than toward it, so that segment is skipped.
                        if (Math.Abs(cross) <= ParallelTolerance *
                            Distance(endpoint.Original, previous) * Distance(segment.A, segment.B))
                            continue;
                        Point closest = ClosestPointOnSegment(endpoint.Original, segment.A, segment.B);
                        double distance = Distance(endpoint.Original, closest);
                        // Keeps the nearest segment within the limit; on a tie the first one found
                        // stays.
                        if (distance > settings.ComparisonLimit || distance >= bestDistance) continue;
                        best = segment;
                        bestDistance = distance;
                    }
                    double parameter = 0.0;
                    // Only a real gap qualifies: the end does not already touch the segment and is
                    // farther than the limit from both segment ends, which ordinary vertex merging
                    // would handle.
                    if (best != null && bestDistance > MatchTolerance &&
                        Distance(endpoint.Original, best.A) > settings.ComparisonLimit &&
                        Distance(endpoint.Original, best.B) > settings.ComparisonLimit)
                    {
                        parameter = ProjectParameter(endpoint.Original, best.A, best.B);
                        // MatchTolerance turned into parameter units; for example a segment of
                        // length 2 gives 5e-8, so a projection within 1e-7 of either end is
                        // skipped.
                        double margin = MatchTolerance / Distance(best.A, best.B);
                        if (parameter <= margin || parameter >= 1.0 - margin) continue;
                        supports.Add(new SupportVertex
                        {
                            EndpointId = endpointId,
                            Segment = best,
                            Parameter = parameter
                        });
                    }
                }
            }

            // For each split segment, keyed by its start and end sample ids, the ids of start,
            // inserted vertices and end in parameter order.
            Dictionary<XGeometry.GridKey, List<int>> inserted = new Dictionary<XGeometry.GridKey, List<int>>();
            // Sorting by polyline, segment and parameter inserts each segment's vertices in
            // increasing order, so every new one can go directly before the segment end.
            foreach (SupportVertex support in supports
                .OrderBy(a => a.Segment.Owner)
                .ThenBy(a => a.Segment.Index)
                .ThenBy(a => a.Parameter))
            {
                Segment segment = support.Segment;
                WorkPolyline polyline = polylines[segment.Owner];
                // The new sample id equals samples.Count, and the group added below takes the same
                // index.
                int sampleId = samples.Count;
                Point point = PointOnSegment(segment.A, segment.B, support.Parameter);
                samples.Add(new Sample
                {
                    Owner = segment.Owner,
                    KeepIndex = -1,
                    WidthIndex = segment.SourceIndex,
                    WidthParameter = support.Parameter,
                    AnchorSampleId = support.EndpointId,
                    Original = point
                });
                // The priority is the raw level of the split polyline, which is at least 2 here
                // because it exceeds the end's level.
                Group group = new Group
                {
                    Parent = sampleId,
                    Priority = polyline.Input.Level,
                    Position = point
                };
                group.Samples.Add(sampleId);
                group.Owners.Add(segment.Owner);
                groups.Add(group);
                // The end sample sits at position 0 only for the closing segment of a closed
                // polyline; the vertex then goes at the end of the list.
                int insertAt = polyline.Samples.IndexOf(segment.EndSampleId);
                if (insertAt == 0) insertAt = polyline.Samples.Count;
                polyline.Samples.Insert(insertAt, sampleId);
                XGeometry.GridKey key = new XGeometry.GridKey(segment.StartSampleId, segment.EndSampleId);
                List<int> support_list;
                if (!inserted.TryGetValue(key, out support_list))
                {
                    support_list = new List<int> { segment.StartSampleId, segment.EndSampleId };
                    inserted.Add(key, support_list);
                }
                // Inserting before the last item keeps the list as start, inserted vertices by
                // parameter, end.
                support_list.Insert(support_list.Count - 1, sampleId);
                // A remembered pair ties the new vertex to its end so a global sweep can merge
                // them; ValidateSupportVertices requires that merge.
                Candidate candidate = new Candidate
                {
                    A = sampleId,
                    B = support.EndpointId,
                    Remembered = true
                };
                settings.VertexConnections.Add(candidate);
            }
            // Nothing was inserted, so indexes and contacts need no update.
            if (supports.Count == 0) return;

            // Other methods find polyline ends and neighbors through Index, so it must match the
            // new positions.
            foreach (WorkPolyline polyline in polylines)
                for (int i = 0; i < polyline.Samples.Count; i++)
                    samples[polyline.Samples[i]].Index = i;

            // Distinct compares references here, so each contact object is re-pointed once even
            // when it is also held by a connection.
            foreach (SegmentContact contact in settings.Contacts
                .Concat(connections.Values.Select(c => c.Contact)).Distinct())
            {
                List<int> support_list;
                if (!inserted.TryGetValue(new XGeometry.GridKey(contact.SegmentStartId, contact.SegmentEndId), out support_list)) continue;
                Point start = samples[support_list[0]].Original;
                Point end = samples[support_list[support_list.Count - 1]].Original;
                // Projects the contact point on the original segment and walks inserted vertices
                // while their parameter is smaller. For example with [s, n1, n2, e], parameters
                // 0.3 and 0.7 and a projection of 0.5, chosen stops at 1 and the contact moves to
                // n1..n2.
                double parameter = ProjectParameter(samples[contact.SampleId].Original, start, end);
                int chosen = 0;
                while (chosen + 2 < support_list.Count && samples[support_list[chosen + 1]].WidthParameter < parameter)
                    chosen++;
                contact.SegmentStartId = support_list[chosen];
                contact.SegmentEndId = support_list[chosen + 1];
            }
        }

        /// <summary>
        /// After all passes every support vertex must share a group with the end it was inserted
        /// for; otherwise Clean throws and returns no result.
        /// </summary>
        private static void ValidateSupportVertices(
            List<WorkPolyline> polylines,
            List<Sample> samples,
            List<Group> groups)
        {
            for (int i = 0; i < samples.Count; i++)
            {
                Sample support = samples[i];
                if (support.AnchorSampleId < 0) continue;
                if (FindRoot(groups, i) != FindRoot(groups, support.AnchorSampleId))
                    throw GeometryError(polylines[support.Owner].Input,
                        "Nepavyko įterpti jungties su stipresne polilinija " +
                        polylines[samples[support.AnchorSampleId].Owner].Input.Handle +
                        ". Brėžinys nepakeistas.",
                        polylines[samples[support.AnchorSampleId].Owner].Input);
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for a bad tolerance, GeometryException for bad input
        /// or a result that fails a check, and InvalidOperationException when the pass limit is
        /// hit.
        /// </summary>
        internal static CleanupResult Clean(List<PolylineData> inputs, double tolerance = ShortSegmentTolerance)
        {
            // NaN is tested first because every comparison with NaN is false and it would pass the
            // range check; the accepted range is 0.001 to 0.01 inclusive.
            if (double.IsNaN(tolerance) || double.IsInfinity(tolerance) ||
                tolerance < ShortSegmentTolerance || tolerance > 0.01)
                throw new ArgumentOutOfRangeException("tolerance",
                    "Leidžiama tolerancija nuo 0.001 iki 0.01 CAD vieneto.");

            CleanupSettings settings = new CleanupSettings
            {
                ComparisonLimit = tolerance + Eps
            };
            List<Sample> samples = new List<Sample>();
            List<Group> groups = new List<Group>();
            List<WorkPolyline> polylines = new List<WorkPolyline>();
            List<SegmentContact> contacts = settings.Contacts;
            Dictionary<int, EndpointConnection> connections =
                new Dictionary<int, EndpointConnection>();
            for (int polylineIndex = 0; polylineIndex < inputs.Count; polylineIndex++)
            {
                PolylineData input = inputs[polylineIndex];
                ValidateInput(input);
                // A closed input whose last vertex repeats the first within Eps gets no sample for
                // the copy; BuildResult adds it back.
                bool explicitClosure = input.Closed && input.Vertices.Count > 1 &&
                    Distance(input.Vertices[0], input.Vertices[input.Vertices.Count - 1]) <= Eps;
                int count = input.Vertices.Count - (explicitClosure ? 1 : 0);
                // Closed polylines need three sample vertices, open ones two.
                if (count < (input.Closed ? 3 : 2)) throw GeometryError(input, "Per mažai viršūnių.");
                // For example an open polyline with five vertices whose ends are 0.0005 apart at
                // tolerance 0.001 gets CloseEnds; with three vertices it would not.
                var work = new WorkPolyline
                {
                    Input = input,
                    Closed = input.Closed,
                    CloseEnds = !input.Closed && count >= 4 && Distance(input.Vertices[0], input.Vertices[count - 1]) <= settings.ComparisonLimit,
                    OriginalCount = count,
                    ExplicitClosure = explicitClosure
                };
                polylines.Add(work);
                for (int index = 0; index < count; index++)
                {
                    // Sample and group ids stay equal because both lists grow together here.
                    int sampleId = samples.Count;
                    samples.Add(new Sample
                    {
                        Owner        = polylineIndex,
                        Index        = index,
                        KeepIndex    = index,
                        WidthIndex   = index,
                        Original     = input.Vertices[index]
                    });
                    // Each sample starts as its own root; level 0 gets priority 4, the weakest.
                    groups.Add(new Group
                    {
                        Parent   = sampleId,
                        Priority = input.Level == 0 ? 4 : input.Level,
                        Position = input.Vertices[index]
                    });
                    groups[sampleId].Samples.Add(sampleId);
                    groups[sampleId].Owners.Add(polylineIndex);
                    work.Samples.Add(sampleId);
                }
            }

            // Contacts are taken from the untouched geometry before anything moves.
            ProtectSegmentContacts(polylines, samples, groups, contacts, connections, settings);
            // Near pairs between different polylines are remembered so global sweeps can still
            // join them after one side has moved out of range.
            settings.VertexConnections.AddRange(FindCandidates(polylines, groups, settings)
                .Where(c => !groups[c.A].Owners.Overlaps(groups[c.B].Owners)));
            foreach (var candidate in settings.VertexConnections)
            {
                candidate.Remembered = true;
                // A coincident pair that involves a level 0 polyline is pinned in place.
                if (candidate.Coincident &&
                    groups[candidate.A].Owners.Concat(groups[candidate.B].Owners)
                        .Any(owner => polylines[owner].Input.Level == 0))
                {
                    groups[candidate.A].Fixed = true;
                    groups[candidate.B].Fixed = true;
                }
            }
            // With a null result it measures against original segment positions, which still equal
            // the group positions here.
            RememberEndpointConnections(polylines, samples, groups, contacts, connections, null, settings);
            // Support vertices come after contacts and connections, since this call re-points them
            // onto the split segments.
            PrepareSupportVertices(polylines, samples, groups, connections, settings);
            foreach (var polyline in polylines.Where(p => p.CloseEnds))
                settings.ClosureConnections.Add(new Candidate
                {
                    A = polyline.Samples[0],
                    B = polyline.Samples[polyline.Samples.Count - 1],
                    Remembered = true
                });

            CleanupResult result = new CleanupResult();
            int passCount = 0;
            // Levels run strongest first; level 0 polylines are worked at 4, and a level without
            // polylines is skipped.
            for (int level = 1; level <= 4; level++)
            {
                if (!polylines.Any(p => WorkLevel(p.Input.Level) == level)) continue;
                settings.Level = level;
                // Local and global stages repeat until a full round changes nothing.
                while (true)
                {
                    bool changed = false;
                    // Local stage: merges inside polylines of the active level, including closure
                    // of CloseEnds polylines.
                    settings.Local = true;
                    settings.TargetLevel = level;
                    while (JoinCandidateGroups(polylines, samples, groups, settings))
                    {
                        changed = true;
                        CountCleanupPass(samples.Count, ref passCount);
                    }
                    // Level 4 gets only the local stage, so level 0 polylines never join other
                    // polylines in a global sweep or get gap healing.
                    if (level != 4)
                    {
                        settings.Local = false;
                        // Globali procedūra imasi visų lygių iki aktyvaus
                        // imtinai.
                        for (int target = 1; target <= level; target++)
                        {
                            settings.TargetLevel = target;
                            while (true)
                            {
                                if (JoinCandidateGroups(polylines, samples, groups, settings))
                                {
                                    changed = true;
                                    CountCleanupPass(samples.Count, ref passCount);
                                    continue;
                                }
                                // When joins run dry, a temporary result exposes current vertex
                                // positions for gap healing; each heal is followed by another
                                // round of joins.
                                CleanupResult current = new CleanupResult();
                                BuildResult(polylines, samples, groups, current, settings);
                                if (!HealOneEndpointGap(polylines, samples, groups, contacts, connections, current, settings)) break;
                                changed = true;
                                CountCleanupPass(samples.Count, ref passCount);
                            }
                        }
                    }
                    if (!changed) break;
                }
                // After a level finishes, every group at that priority or stronger is pinned and
                // records this level as its anchor unless a stronger one is already set.
                foreach (Group group in groups)
                    if (group.Priority <= level) { group.AnchorLevel = Math.Min(group.AnchorLevel, level); group.Fixed = true; }
            }
            result.PassCount = passCount;
            BuildResult(polylines, samples, groups, result, settings);
            // The checks run on the final groups, and any failure throws before the result is
            // returned.
            ValidateSupportVertices(polylines, samples, groups);
            ValidateResult(polylines, samples, result);
            ValidateSegmentContacts(polylines, samples, groups, contacts);
            ValidateEndpointConnections(polylines, samples, groups, connections);
            return result;
        }

        /// <summary>
        /// Maps level 0 to 4 and leaves 1 to 3 unchanged.
        /// </summary>
        private static int WorkLevel(int level)
        {
            return level == 0 ? 4 : level;
        }

        /// <summary>
        /// Counts each successful join sweep or heal and aborts past max(64, 16 × samples), for
        /// example 160 for 10 samples, so a cycle of moves cannot run forever.
        /// </summary>
        private static void CountCleanupPass(int sampleCount, ref int passCount)
        {
            passCount++;
            if (passCount > Math.Max(64, sampleCount * 16))
                throw new InvalidOperationException("Nepavyko stabilizuoti sąsajų. Brėžinys nepakeistas.");
        }

        /// <summary>
        /// Local stage: the groups share a polyline at the active level. Global stage: one group
        /// has a polyline at the active level and the other a different polyline at the target
        /// level, in either order.
        /// </summary>
        private static bool MatchesStage(Group first, Group second,
            List<WorkPolyline> polylines, CleanupSettings settings)
        {
            if (settings.Local)
                return first.Owners.Intersect(second.Owners).Any(owner =>
                    WorkLevel(polylines[owner].Input.Level) == settings.Level);
            return first.Owners.Any(a => WorkLevel(polylines[a].Input.Level) == settings.Level &&
                        second.Owners.Any(b => b != a &&
                            WorkLevel(polylines[b].Input.Level) == settings.TargetLevel)) ||
                   second.Owners.Any(a => WorkLevel(polylines[a].Input.Level) == settings.Level &&
                        first.Owners.Any(b => b != a &&
                            WorkLevel(polylines[b].Input.Level) == settings.TargetLevel));
        }

        /// <summary>
        /// One sweep over fresh candidates plus the stage's remembered pairs, merging every pair
        /// that passes MatchesStage and CanJoin. Roots are looked up again per candidate because
        /// earlier merges in the same sweep change them. Returns whether anything merged; Clean
        /// repeats it until it returns false.
        /// </summary>
        private static bool JoinCandidateGroups(List<WorkPolyline> polylines, List<Sample> samples, List<Group> groups,
            CleanupSettings settings)
        {
            List<Candidate> candidates = FindCandidates(polylines, groups, settings);
            // Atminta susitikimo vietos; būsima linija gali prisegtis iš tolo.
            if (!settings.Local) candidates.AddRange(settings.VertexConnections);
            else candidates.AddRange(settings.ClosureConnections);
            bool changed = false;

            foreach (Candidate candidate in candidates)
            {
                int first = FindRoot(groups, candidate.A);
                int second = FindRoot(groups, candidate.B);
                Point position;
                bool fixedPosition;
                int endpointAnchor;
                JoinBlockReason blockReason;
                if (first != second && MatchesStage(groups[first], groups[second], polylines, settings) &&
                    CanJoin(first, second, polylines, samples, groups, out position,
                        out fixedPosition, out endpointAnchor, out blockReason, settings,
                        candidate.Remembered))
                {
                    // The lower root index survives; the other now points to it and hands over
                    // samples, owners and flags.
                    int keep = Math.Min(first, second);
                    int remove = Math.Max(first, second);
                    Group kept = groups[keep];
                    Group removed = groups[remove];
                    removed.Parent = keep;
                    kept.Samples.AddRange(removed.Samples);
                    kept.Owners.UnionWith(removed.Owners);
                    // Priority and anchor level keep the stronger, smaller value.
                    kept.Priority = Math.Min(kept.Priority, removed.Priority);
                    kept.AnchorLevel = Math.Min(kept.AnchorLevel, removed.AnchorLevel);
                    RecordChangeSources(kept, removed.ChangeSources);
                    // Only a merge that moves either side by more than Eps credits every owner as
                    // a change source.
                    if (Distance(kept.Position, position) > Eps || Distance(removed.Position, position) > Eps)
                        RecordChangeSources(kept, kept.Owners);
                    kept.Position = position;
                    kept.Fixed = fixedPosition;
                    kept.FixedBySegment = kept.FixedBySegment || removed.FixedBySegment || endpointAnchor >= 0;
                    // A CloseEnds polyline whose first and last samples now share a group becomes
                    // closed.
                    foreach (int owner in kept.Owners)
                    {
                        WorkPolyline line = polylines[owner];
                        if (line.CloseEnds && FindRoot(groups, line.Samples[0]) == FindRoot(groups, line.Samples[line.Samples.Count - 1]))
                            line.Closed = true;
                    }
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// Rejects a level outside 0 to 3, a non-finite elevation, and coordinates that are
        /// non-finite or too large once divided by ShortSegmentTolerance; since ComparisonLimit is
        /// never below that tolerance, this bounds the cell numbers FindCandidates casts to long.
        /// </summary>
        private static void ValidateInput(PolylineData input)
        {
            if (input.Level < 0 || input.Level > 3) throw GeometryError(input, "Neteisingas hierarchijos lygis.");
            if (double.IsNaN(input.Elevation) || double.IsInfinity(input.Elevation))
                throw GeometryError(input, "Neteisingas aukštis.");
            foreach (Point point in input.Vertices)
            {
                if (double.IsNaN(point.X) || double.IsNaN(point.Y) ||
                    double.IsInfinity(point.X) || double.IsInfinity(point.Y) ||
                    Math.Abs(point.X / ShortSegmentTolerance) > 9.223372036854776e18 ||
                    Math.Abs(point.Y / ShortSegmentTolerance) > 9.223372036854776e18)
                    throw GeometryError(input, "Neteisingos viršūnės koordinatės.");
            }
        }

        /// <summary>
        /// Finds every pair of root groups within the limit through a hash grid with cells one
        /// limit wide: such a pair always lies in the same or an adjacent cell, so the 3×3 block
        /// around each group suffices. A group enters the grid after it is compared, so each pair
        /// appears once with A the earlier id. The sort puts coincident pairs first, then stronger
        /// priorities, then shorter distances, with ids breaking ties.
        /// </summary>
        private static List<Candidate> FindCandidates(List<WorkPolyline> polylines,
            List<Group> groups, CleanupSettings settings)
        {
            var grid = new Dictionary<XGeometry.GridKey, List<int>>();
            var candidates = new List<Candidate>();
            for (int groupId = 0; groupId < groups.Count; groupId++)
            {
                if (FindRoot(groups, groupId) != groupId) continue;
                Point p = groups[groupId].Position;
                // For example with a limit of 0.001000001, x = 0.0025 falls in cell 2.
                long gx = (long)Math.Floor(p.X / settings.ComparisonLimit);
                long gy = (long)Math.Floor(p.Y / settings.ComparisonLimit);
                for (long x = gx - 1; x <= gx + 1; x++)
                    for (long y = gy - 1; y <= gy + 1; y++)
                    {
                        List<int> bucket;
                        if (!grid.TryGetValue(new XGeometry.GridKey(x, y), out bucket)) continue;
                        foreach (int otherId in bucket)
                        {
                            double distance = Distance(p, groups[otherId].Position);
                            if (distance <= settings.ComparisonLimit)
                                candidates.Add(new Candidate
                                {
                                    A = otherId,
                                    B = groupId,
                                    Coincident = distance <= Eps,
                                    FirstPriority = Math.Min(groups[groupId].Priority, groups[otherId].Priority),
                                    SecondPriority = Math.Max(groups[groupId].Priority, groups[otherId].Priority),
                                    Distance = distance
                                });
                        }
                    }
                var key = new XGeometry.GridKey(gx, gy);
                List<int> cell;
                if (!grid.TryGetValue(key, out cell)) { cell = new List<int>(); grid.Add(key, cell); }
                cell.Add(groupId);
            }
            return candidates
                .OrderBy(c => c.Coincident ? 0 : 1)
                .ThenBy(c => c.FirstPriority).ThenBy(c => c.SecondPriority)
                .ThenBy(c => c.Distance).ThenBy(c => c.A).ThenBy(c => c.B)
                .ToList();
        }

        /// <summary>
        /// Decides whether groups a and b may merge, and where. Checks run in order and the first
        /// failure sets blockReason, which BuildResult reports for short segments left over. The
        /// position starts as the mean of the strongest-level members; anchors, endpoint anchors
        /// and segment-fixed groups can override it, and a fixed group may move only in the
        /// endpoint-anchor case that keeps every contact.
        /// </summary>
        private static bool CanJoin(int a, int b, List<WorkPolyline> polylines, List<Sample> samples,
            List<Group> groups, out Point position, out bool fixedPosition, out int endpointAnchor,
            out JoinBlockReason blockReason, CleanupSettings settings, bool remembered = false)
        {
            Group ga = groups[a], gb = groups[b];
            position = ga.Position;
            fixedPosition = false;
            endpointAnchor = -1;
            blockReason = JoinBlockReason.None;
            // Remembered pairs may be farther apart than the limit.
            if (!remembered && Distance(ga.Position, gb.Position) > settings.ComparisonLimit)
            {
                blockReason = JoinBlockReason.TooFar;
                return false;
            }
            // A support vertex may only join the group of its own end: if its anchor is in neither
            // group, the merge is refused.
            foreach (int id in ga.Samples.Concat(gb.Samples))
            {
                int support = samples[id].AnchorSampleId;
                if (support >= 0 && FindRoot(groups, support) != a && FindRoot(groups, support) != b)
                { blockReason = JoinBlockReason.CandidateNotFound; return false; }
            }

            // Every owner must share one elevation within MatchTolerance.
            int firstOwner = ga.Owners.First();
            double elevation = polylines[firstOwner].Input.Elevation;
            foreach (int owner in ga.Owners.Concat(gb.Owners))
                if (Math.Abs(polylines[owner].Input.Elevation - elevation) > MatchTolerance)
                { blockReason = JoinBlockReason.DifferentElevations; return false; }

            // False only when both groups have a single owner and it is the same polyline, that
            // is, a merge within one polyline.
            bool sharesLine = ga.Owners.Count > 1 || gb.Owners.Count > 1 || firstOwner != gb.Owners.First();
            bool hasUnknown = ga.Owners.Concat(gb.Owners).Any(owner => polylines[owner].Input.Level == 0);
            // A merge that involves a level 0 polyline and more than one polyline is allowed only
            // for points already within Eps, and the result is then fixed.
            bool blockedUnknown = sharesLine && hasUnknown;
            if (blockedUnknown && Distance(ga.Position, gb.Position) > Eps)
            { blockReason = JoinBlockReason.UnknownHierarchy; return false; }

            // For each polyline on both sides the merge must leave enough distinct vertices, and
            // the two groups must be consecutive along it, or be its two ends for a CloseEnds
            // polyline not yet closed.
            foreach (int shared in ga.Owners.Intersect(gb.Owners))
            {
                WorkPolyline polyline = polylines[shared];
                List<int> sequence = polyline.Samples.Select(id => FindRoot(groups, id)).ToList();
                bool openContinuity = polyline.CloseEnds && !polyline.Closed &&
                    ((sequence[0] == a && sequence[sequence.Count - 1] == b) ||
                     (sequence[0] == b && sequence[sequence.Count - 1] == a));
                int required = polyline.Closed || openContinuity ? 3 : 2;
                // Merging removes one distinct root: a closed polyline with 4 distinct roots keeps
                // 3 and passes, a triangle would drop to 2 and is refused.
                if (sequence.Distinct().Count() - 1 < required)
                { blockReason = JoinBlockReason.MinimumVertexCount; return false; }
                bool adjacent = openContinuity;
                int count = polyline.Closed ? sequence.Count : sequence.Count - 1;
                for (int i = 0; i < count; i++)
                {
                    int first = sequence[i], second = sequence[(i + 1) % sequence.Count];
                    if ((first == a && second == b) || (first == b && second == a))
                    { adjacent = true; break; }
                }
                if (!adjacent) { blockReason = JoinBlockReason.NonAdjacentVertices; return false; }
            }

            // Every pair of original positions across the groups must stay within the limit, so a
            // chain of merges cannot creep far; remembered pairs over several polylines with
            // different priorities skip this.
            if (!(remembered && sharesLine && ga.Priority != gb.Priority)) foreach (int x in ga.Samples)
                foreach (int y in gb.Samples)
                    if (Distance(samples[x].Original, samples[y].Original) > settings.ComparisonLimit)
                    { blockReason = JoinBlockReason.GroupDiameter; return false; }

            // Only samples at the strongest level present are averaged, so weaker lines move onto
            // stronger ones; offsets from the first such sample keep the sums small. For example
            // level 1 samples at x 100.000 and 100.002 give x 100.001 whatever a level 2 sample
            // holds.
            int level = Math.Min(ga.Priority, gb.Priority);
            int levelSampleCount = 0;
            Point offsetOrigin = default(Point);
            double sumX = 0.0, sumY = 0.0;
            foreach (int id in ga.Samples.Concat(gb.Samples))
            {
                Sample sample = samples[id];
                int inputLevel = polylines[sample.Owner].Input.Level;
                int ownerLevel = inputLevel == 0 ? 4 : inputLevel;
                if (ownerLevel != level) continue;
                if (levelSampleCount == 0) offsetOrigin = sample.Original;
                sumX += sample.Original.X - offsetOrigin.X;
                sumY += sample.Original.Y - offsetOrigin.Y;
                levelSampleCount++;
            }
            position = new Point(offsetOrigin.X + (sumX / levelSampleCount), offsetOrigin.Y + (sumY / levelSampleCount));
            // An anchored group keeps its position; if both are anchored the stronger anchor wins,
            // and a wins a tie.
            if (ga.AnchorLevel < 4 && ga.AnchorLevel <= gb.AnchorLevel) position = ga.Position;
            else if (gb.AnchorLevel < 4) position = gb.Position;

            // When neither group is anchored, an endpoint anchor pulls the merge onto the anchor
            // group's position.
            endpointAnchor = FindEndpointAnchor(a, b, polylines, samples, groups, settings);
            if (endpointAnchor >= 0 && ga.AnchorLevel == 4 && gb.AnchorLevel == 4)
                position = groups[endpointAnchor].Position;
            // Between different polylines, with no anchor of either kind, a segment-fixed group at
            // the strongest level keeps its position only if every touching contact still holds
            // there; within one polyline it keeps it without that test.
            if (!ga.Owners.Overlaps(gb.Owners))
            {
                if (ga.AnchorLevel == 4 && gb.AnchorLevel == 4 && endpointAnchor < 0)
                {
                    if (ga.FixedBySegment && ga.Priority == level &&
                        MergePreservesContacts(a, b, ga.Position, groups, settings)) position = ga.Position;
                    else if (gb.FixedBySegment && gb.Priority == level &&
                        MergePreservesContacts(a, b, gb.Position, groups, settings)) position = gb.Position;
                }
            }
            else if (ga.FixedBySegment && ga.Priority == level) position = ga.Position;
            else if (gb.FixedBySegment && gb.Priority == level) position = gb.Position;
            // A fixed group may move only when an endpoint anchor exists, the group is
            // segment-fixed and not level-anchored, and every contact still holds at the new
            // position.
            if (ga.Fixed && Distance(position, ga.Position) > Eps)
            {
                if (endpointAnchor < 0 || !ga.FixedBySegment || ga.AnchorLevel != 4 ||
                    !MergePreservesContacts(a, b, position, groups, settings))
                { blockReason = ga.FixedBySegment ? JoinBlockReason.FixedSegmentContact : JoinBlockReason.FixedUnassignedContact; return false; }
            }
            if (gb.Fixed && Distance(position, gb.Position) > Eps)
            {
                if (endpointAnchor < 0 || !gb.FixedBySegment || gb.AnchorLevel != 4 ||
                    !MergePreservesContacts(a, b, position, groups, settings))
                { blockReason = gb.FixedBySegment ? JoinBlockReason.FixedSegmentContact : JoinBlockReason.FixedUnassignedContact; return false; }
            }
            // The merged group stays fixed if either side was fixed, if a level 0 polyline joined
            // across lines, or if an endpoint anchor chose the position.
            fixedPosition = ga.Fixed || gb.Fixed || blockedUnknown || endpointAnchor >= 0;
            return true;
        }

        /// <summary>
        /// Returns the root whose position an endpoint join should take, or -1. A contact whose
        /// point is in one group, and whose segment starts or ends at an end of an open, leveled
        /// polyline inside the other group, returns the point's group, provided the point's
        /// polyline is at least as strong. Otherwise CanExtendToVertex is asked both ways.
        /// </summary>
        private static int FindEndpointAnchor(int a, int b, List<WorkPolyline> polylines,
            List<Sample> samples, List<Group> groups, CleanupSettings settings)
        {
            // Kietos sąsajos su segmentu yra aiškesnis ryšys nei dviejų galų
            // kaimynystė.
            foreach (SegmentContact contact in settings.Contacts)
            {
                int contactRoot = FindRoot(groups, contact.SampleId);
                if (contactRoot != a && contactRoot != b) continue;
                int supportRoot = contactRoot == a ? b : a;
                if (samples[contact.SampleId].Owner == samples[contact.SegmentStartId].Owner) continue;
                WorkPolyline support = polylines[samples[contact.SegmentStartId].Owner];
                if (support.Closed || support.Input.Level == 0 ||
                    polylines[samples[contact.SampleId].Owner].Input.Level > support.Input.Level) continue;
                bool startIsEnd = samples[contact.SegmentStartId].Index == 0 &&
                    FindRoot(groups, contact.SegmentStartId) == supportRoot;
                bool endIsEnd = samples[contact.SegmentEndId].Index == support.Samples.Count - 1 &&
                    FindRoot(groups, contact.SegmentEndId) == supportRoot;
                if (startIsEnd || endIsEnd) return contactRoot;
            }
            // If both directions or neither work, there is no anchor; otherwise the group being
            // extended onto is returned.
            bool aCanExtend = CanExtendToVertex(b, a, polylines, samples, groups);
            bool bCanExtend = CanExtendToVertex(a, b, polylines, samples, groups);
            if (aCanExtend == bCanExtend) return -1;
            return aCanExtend ? a : b;
        }

        /// <summary>
        /// True when an open polyline end in endpointRoot, continued straight past the end, passes
        /// within MatchTolerance of supportRoot's position, and supportRoot is an interior vertex,
        /// or any vertex of a closed polyline, at the same level. Both groups need one priority
        /// below 4 and no shared owner.
        /// </summary>
        private static bool CanExtendToVertex(int endpointRoot, int supportRoot,
            List<WorkPolyline> polylines, List<Sample> samples, List<Group> groups)
        {
            Group endpoint = groups[endpointRoot], support = groups[supportRoot];
            if (endpoint.Priority != support.Priority || endpoint.Priority == 4 ||
                endpoint.Owners.Overlaps(support.Owners)) return false;
            if (!support.Owners.Any(owner => polylines[owner].Input.Level == endpoint.Priority &&
                (polylines[owner].Closed ||
                !(FindRoot(groups, polylines[owner].Samples[0]) == supportRoot ||
                  FindRoot(groups, polylines[owner].Samples[polylines[owner].Samples.Count - 1]) == supportRoot))))
                return false;
            foreach (int endpointSampleId in endpoint.Samples)
            {
                Sample endpointSample = samples[endpointSampleId];
                WorkPolyline polyline = polylines[endpointSample.Owner];
                if (polyline.Closed || polyline.Input.Level != support.Priority) continue;
                int step;
                if (endpointSample.Index == 0) step = 1;
                else if (endpointSample.Index == polyline.Samples.Count - 1) step = -1;
                else continue;
                // Walks inward to the first neighbor in another group and tests only that one; a
                // neighbor on top of the end stops the test.
                for (int next = endpointSample.Index + step;
                     next >= 0 && next < polyline.Samples.Count; next += step)
                {
                    int neighborRoot = FindRoot(groups, polyline.Samples[next]);
                    if (neighborRoot == endpointRoot) continue;
                    Point neighbor = groups[neighborRoot].Position;
                    if (Distance(neighbor, endpoint.Position) <= Eps) break;
                    // A parameter above 1 puts the support beyond the end on the neighbor-to-end
                    // line; for example neighbor (0,0), end (1,0) and support (1.0005,0) give
                    // 1.0005 at distance 0.
                    double parameter = ProjectParameter(support.Position, neighbor, endpoint.Position);
                    if (parameter > 1.0 &&
                        Distance(support.Position, PointOnSegment(neighbor, endpoint.Position, parameter)) <= MatchTolerance)
                        return true;
                    break;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks every contact touching a or b as if both groups sat at position: the contact
        /// point must stay within MatchTolerance of its segment.
        /// </summary>
        private static bool MergePreservesContacts(int a, int b, Point position,
            List<Group> groups, CleanupSettings settings)
        {
            foreach (SegmentContact contact in settings.Contacts)
            {
                int pointRoot = FindRoot(groups, contact.SampleId);
                int startRoot = FindRoot(groups, contact.SegmentStartId);
                int endRoot = FindRoot(groups, contact.SegmentEndId);
                if (pointRoot != a && pointRoot != b && startRoot != a &&
                    startRoot != b && endRoot != a && endRoot != b) continue;
                Point point = pointRoot == a || pointRoot == b ? position : groups[pointRoot].Position;
                Point start = startRoot == a || startRoot == b ? position : groups[startRoot].Position;
                Point end = endRoot == a || endRoot == b ? position : groups[endRoot].Position;
                if (Distance(point, ClosestPointOnSegment(point, start, end)) > MatchTolerance)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Union-find lookup: the first loop finds the root, the second points every node on the
        /// path straight at it so later lookups stay short.
        /// </summary>
        private static int FindRoot(List<Group> groups, int id)
        {
            int root = id;
            while (groups[root].Parent != root) root = groups[root].Parent;
            while (groups[id].Parent != id) { int next = groups[id].Parent; groups[id].Parent = root; id = next; }
            return root;
        }

        /// <summary>
        /// Builds output polylines, change counts and remaining short segments from the current
        /// groups. Clean calls it for the final result and for temporary snapshots used by gap
        /// healing.
        /// </summary>
        private static void BuildResult(List<WorkPolyline> polylines, List<Sample> samples, List<Group> groups,
            CleanupResult result, CleanupSettings settings)
        {
            for (int polylineIndex = 0; polylineIndex < polylines.Count; polylineIndex++)
            {
                WorkPolyline work = polylines[polylineIndex];
                PolylineResult polylineResult = new PolylineResult
                {
                    InputIndex  = polylineIndex,
                    Closed      = work.Closed,
                    ExplicitClosure = work.ExplicitClosure
                };
                for (int i = 0; i < work.Samples.Count; i++)
                {
                    int root = FindRoot(groups, work.Samples[i]);
                    // Consecutive samples in one group collapse into one vertex: a kept input
                    // index replaces -1, and the width data comes from the last sample of the run.
                    if (polylineResult.Vertices.Count > 0 && polylineResult.Vertices[polylineResult.Vertices.Count - 1].Root == root)
                    {
                        if (polylineResult.Vertices[polylineResult.Vertices.Count - 1].KeepIndex < 0 &&
                            samples[work.Samples[i]].KeepIndex >= 0)
                            polylineResult.Vertices[polylineResult.Vertices.Count - 1].KeepIndex = samples[work.Samples[i]].KeepIndex;
                        polylineResult.Vertices[polylineResult.Vertices.Count - 1].WidthIndex = samples[work.Samples[i]].WidthIndex;
                        polylineResult.Vertices[polylineResult.Vertices.Count - 1].WidthStart = samples[work.Samples[i]].WidthParameter;
                    }
                    else
                        polylineResult.Vertices.Add(new OutputVertex
                        {
                            KeepIndex = samples[work.Samples[i]].KeepIndex,
                            WidthIndex = samples[work.Samples[i]].WidthIndex,
                            WidthStart = samples[work.Samples[i]].WidthParameter,
                            SampleId = work.Samples[i], Root = root, Position = groups[root].Position
                        });
                }
                // A closed polyline whose last vertex rejoined the first drops the duplicate.
                if (work.Closed && polylineResult.Vertices.Count > 1 &&
                    polylineResult.Vertices[0].Root == polylineResult.Vertices[polylineResult.Vertices.Count - 1].Root)
                    polylineResult.Vertices.RemoveAt(polylineResult.Vertices.Count - 1);
                // Vertex count before the repeated closing vertex; segments are built over these
                // only.
                int retainedCount = polylineResult.Vertices.Count;
                // Re-adds the repeated closing vertex at the first vertex's position, tied to the
                // last input vertex.
                if (work.ExplicitClosure)
                    polylineResult.Vertices.Add(new OutputVertex
                    {
                        KeepIndex = work.Input.Vertices.Count - 1,
                        WidthIndex = work.Input.Vertices.Count - 1,
                        SampleId = polylineResult.Vertices[0].SampleId, Root = polylineResult.Vertices[0].Root,
                        Position = polylineResult.Vertices[0].Position
                    });
                // Removed counts input vertices not kept; for example 5 input vertices and 4
                // output vertices of which one is inserted give 5 - (4 - 1) = 2.
                int added = polylineResult.Vertices.Count(vertex => vertex.KeepIndex < 0);
                int removed = work.Input.Vertices.Count - (polylineResult.Vertices.Count - added);
                int moved = polylineResult.Vertices.Count(vertex => vertex.KeepIndex >= 0 &&
                    Distance(vertex.Position, work.Input.Vertices[vertex.KeepIndex]) > Eps);
                // Closing an open CloseEnds polyline also counts as a change.
                polylineResult.Changed = removed > 0 || added > 0 || moved > 0 || work.Closed != work.Input.Closed;
                if (polylineResult.Changed) result.ChangedPolylineCount++;
                result.RemovedVertexCount += removed;
                result.AddedVertexCount += added;
                result.MovedVertexCount += moved;
                result.Polylines.Add(polylineResult);
                int segmentCount = work.Closed ? retainedCount : retainedCount - 1;
                for (int i = 0; i < segmentCount; i++)
                {
                    int j = (i + 1) % retainedCount;
                    OutputVertex output = polylineResult.Vertices[i];
                    OutputVertex nextOutput = polylineResult.Vertices[j];
                    // Within one input segment the output segment ends at the next vertex's
                    // parameter; otherwise it runs to the end of its input segment.
                    output.WidthEnd = output.WidthIndex == nextOutput.WidthIndex
                        ? nextOutput.WidthStart : 1.0;
                    Point a = output.Position, b = nextOutput.Position;
                    double length = Distance(a, b);
                    // Only segments no longer than the limit are reported.
                    if (length > settings.ComparisonLimit) continue;
                    Point joinPoint; bool joinFixed; int joinAnchor; JoinBlockReason reason;
                    // When CanJoin would now allow the merge, the segment is reported with
                    // CandidateNotFound instead of a blocking check.
                    if (CanJoin(polylineResult.Vertices[i].Root, polylineResult.Vertices[j].Root,
                        polylines, samples, groups, out joinPoint, out joinFixed, out joinAnchor,
                        out reason, settings))
                        reason = JoinBlockReason.CandidateNotFound;
                    // With an explicit closure, the end index of the closing segment points at the
                    // repeated last vertex rather than 0.
                    result.RemainingShortSegments.Add(new ShortSegmentIssue
                    {
                        InputIndex = polylineIndex,
                        StartVertexIndex = i,
                        EndVertexIndex = work.ExplicitClosure && j == 0 ? retainedCount : j,
                        A = a,
                        B = b,
                        Length = length,
                        Reason = reason
                    });
                }
            }
        }

        /// <summary>
        /// Axis-aligned box; Intersects counts touching edges as overlapping.
        /// </summary>
        private struct Bounds
        {
            internal double MinX, MinY, MaxX, MaxY;
            internal bool Intersects(Bounds other)
            {
                return MinX <= other.MaxX && MaxX >= other.MinX &&
                       MinY <= other.MaxY && MaxY >= other.MinY;
            }
            internal Bounds Expanded(double tolerance)
            {
                return new Bounds
                {
                    MinX = MinX - tolerance, MinY = MinY - tolerance,
                    MaxX = MaxX + tolerance, MaxY = MaxY + tolerance
                };
            }
        }

        /// <summary>
        /// Segment between consecutive vertices of one polyline. Index is the start vertex's
        /// position and can skip numbers where zero-length segments were dropped, while Id is dense
        /// over the list; SourceIndex is the input segment it lies on, and Inserted marks a support
        /// vertex at either end.
        /// </summary>
        private sealed class Segment
        {
            internal int Id;
            internal int Owner, Index, VertexCount, SourceIndex, StartSampleId, EndSampleId;
            internal bool Inserted;
            internal Point A, B;
            internal Bounds Bounds;
        }

        /// <summary>
        /// Bounding-box tree: a node with at most 16 segments is a leaf, larger sets split in half
        /// at the median along the wider side of their box. Query yields each segment whose box
        /// touches the search box and skips subtrees whose box does not.
        /// </summary>
        private sealed class SegmentIndex
        {
            private readonly Bounds bounds;
            private readonly List<Segment> segments;
            private readonly SegmentIndex left, right;

            internal SegmentIndex(List<Segment> source)
            {
                bounds = new Bounds
                {
                    MinX = source.Min(s => s.Bounds.MinX), MinY = source.Min(s => s.Bounds.MinY),
                    MaxX = source.Max(s => s.Bounds.MaxX), MaxY = source.Max(s => s.Bounds.MaxY)
                };
                if (source.Count <= 16) { segments = source; return; }
                bool splitX = bounds.MaxX - bounds.MinX >= bounds.MaxY - bounds.MinY;
                // Sorting by min plus max orders segments by box center.
                var ordered = source.OrderBy(
                    s => splitX ? s.Bounds.MinX + s.Bounds.MaxX : s.Bounds.MinY + s.Bounds.MaxY).ToList();
                int split = ordered.Count / 2;
                left = new SegmentIndex(ordered.GetRange(0, split));
                right = new SegmentIndex(ordered.GetRange(split, ordered.Count - split));
            }

            internal IEnumerable<Segment> Query(Bounds search)
            {
                if (!bounds.Intersects(search)) yield break;
                if (segments != null)
                {
                    foreach (var segment in segments)
                        if (segment.Bounds.Intersects(search)) yield return segment;
                    yield break;
                }
                foreach (var segment in left.Query(search)) yield return segment;
                foreach (var segment in right.Query(search)) yield return segment;
            }
        }

        /// <summary>
        /// Builds segments from original sample positions when result is null, or from a result's
        /// output vertices without the repeated closing vertex; zero-length segments are skipped.
        /// </summary>
        private static List<Segment> GetSegments(List<WorkPolyline> polylines, CleanupResult result,
            List<Sample> samples)
        {
            var segments = new List<Segment>();
            for (int p = 0; p < polylines.Count; p++)
            {
                WorkPolyline work = polylines[p];
                PolylineResult output = result == null ? null : result.Polylines[p];
                int count = output == null ? work.Samples.Count : output.Vertices.Count - (output.ExplicitClosure ? 1 : 0);
                int total = work.Closed ? count : count - 1;
                for (int i = 0; i < total; i++)
                {
                    int j = (i + 1) % count;
                    Point a = output == null ? samples[work.Samples[i]].Original : output.Vertices[i].Position;
                    Point b = output == null ? samples[work.Samples[j]].Original : output.Vertices[j].Position;
                    if (Distance(a, b) <= Eps) continue;
                    segments.Add(new Segment
                    {
                        Id = segments.Count, Owner = p, Index = i, VertexCount = count,
                        SourceIndex = output == null ? samples[work.Samples[i]].WidthIndex : output.Vertices[i].WidthIndex,
                        StartSampleId = output == null ? work.Samples[i] : output.Vertices[i].SampleId,
                        EndSampleId = output == null ? work.Samples[j] : output.Vertices[j].SampleId,
                        Inserted = output != null && (output.Vertices[i].KeepIndex < 0 || output.Vertices[j].KeepIndex < 0),
                        A = a, B = b, Bounds = GetBounds(a, b)
                    });
                }
            }
            return segments;
        }

        /// <summary>
        /// On the original geometry, records each sample that lies within MatchTolerance of another
        /// segment's interior at the same elevation as a contact ValidateSegmentContacts will
        /// require. The sample is fixed when the segment's level is equal or stronger; when
        /// strictly stronger the contact also becomes an applied endpoint connection and anchors
        /// the group at that level.
        /// </summary>
        private static void ProtectSegmentContacts(List<WorkPolyline> polylines, List<Sample> samples,
            List<Group> groups, List<SegmentContact> contacts,
            Dictionary<int, EndpointConnection> connections, CleanupSettings settings)
        {
            List<Segment> originalSegments = GetSegments(polylines, null, samples);
            if (originalSegments.Count == 0) return;
            SegmentIndex index = new SegmentIndex(originalSegments);
            for (int sampleId = 0; sampleId < samples.Count; sampleId++)
            {
                Sample sample = samples[sampleId];
                Bounds bounds = GetBounds(sample.Original, sample.Original).Expanded(MatchTolerance);
                foreach (Segment segment in index.Query(bounds))
                {
                    PolylineData segmentInput = polylines[segment.Owner].Input;
                    if (Math.Abs(polylines[sample.Owner].Input.Elevation - segmentInput.Elevation) > MatchTolerance)
                        continue;
                    double length = Distance(segment.A, segment.B);
                    double parameter = ProjectParameter(sample.Original, segment.A, segment.B);
                    double margin = MatchTolerance / length;
                    // Projections within MatchTolerance of a segment end are left to vertex
                    // merging; this also skips a sample's own two segments, whose ends it is.
                    if (parameter <= margin || parameter >= 1.0 - margin) continue;
                    Point closest = PointOnSegment(segment.A, segment.B, parameter);
                    if (Distance(sample.Original, closest) > MatchTolerance) continue;
                    // A polyline that only folds back along its own segment within tolerance is
                    // not treated as a contact.
                    if (sample.Owner == segment.Owner && IsLocalBacktrackContact(polylines[sample.Owner],
                        sample.Index, segment, settings)) continue;
                    int pointLevel = WorkLevel(polylines[sample.Owner].Input.Level);
                    int segmentLevel = WorkLevel(segmentInput.Level);
                    if (segmentLevel <= pointLevel)
                    {
                        groups[sampleId].Fixed = true;
                        groups[sampleId].FixedBySegment = true;
                    }
                    RecordSegmentContact(polylines, contacts, sampleId, segment);
                    if (segmentLevel < pointLevel && !connections.ContainsKey(sampleId))
                    {
                        groups[sampleId].AnchorLevel = segmentLevel;
                        connections.Add(sampleId, new EndpointConnection
                        {
                            Contact = contacts[contacts.Count - 1], Applied = true
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Appends the contact; callers that need it read the new entry as the last item of
        /// contacts.
        /// </summary>
        private static void RecordSegmentContact(List<WorkPolyline> polylines, List<SegmentContact> contacts,
            int sampleId, Segment segment)
        {
            _ = polylines[segment.Owner];
            contacts.Add(new SegmentContact
            {
                SampleId = sampleId, SegmentStartId = segment.StartSampleId, SegmentEndId = segment.EndSampleId
            });
        }

        /// <summary>
        /// From the vertex, walks its polyline's input vertices in each direction while every step
        /// stays within MatchTolerance of the segment's line and within the limit of every vertex
        /// seen so far. Reaching one of the segment's end vertices that way means the vertex is
        /// only a small fold back along that segment, and it returns true.
        /// </summary>
        private static bool IsLocalBacktrackContact(WorkPolyline polyline, int vertexIndex, Segment segment,
            CleanupSettings settings)
        {
            int count = polyline.Samples.Count;
            double length = Distance(segment.A, segment.B);
            for (int step = -1; step <= 1; step += 2)
            {
                List<Point> history = new List<Point> { polyline.Input.Vertices[vertexIndex] };
                int current = vertexIndex;
                for (int steps = 1; steps < count; steps++)
                {
                    int next = current + step;
                    if (!polyline.Closed && (next < 0 || next >= count)) break;
                    next = (next + count) % count;
                    // Stops before the walk would run along the segment itself.
                    if ((step > 0 ? current : next) == segment.Index) break;
                    Point point = polyline.Input.Vertices[next];
                    // Perpendicular distance from the point to the segment's line.
                    double cross = Math.Abs((point.X - segment.A.X) * (segment.B.Y - segment.A.Y) -
                        (point.Y - segment.A.Y) * (segment.B.X - segment.A.X)) / length;
                    if (cross > MatchTolerance || history.Any(original => Distance(original, point) > settings.ComparisonLimit))
                        break;
                    if (next == segment.Index || next == (segment.Index + 1) % count) return true;
                    history.Add(point);
                    current = next;
                }
            }
            return false;
        }

        /// <summary>
        /// For an end of an open polyline, takes the line from the first neighbor in another group
        /// through the end's group position and returns where it meets segment a-b, clamped onto
        /// the segment. Fails for a non-end sample, a closed polyline, parallel or degenerate
        /// lines, a meeting point at or behind the neighbor, or one off the segment by more than
        /// MatchTolerance.
        /// </summary>
        private static bool TryGetEndpointIntersection(int sampleId, Point a, Point b,
            List<WorkPolyline> polylines, List<Sample> samples, List<Group> groups, out Point position)
        {
            position = default(Point);
            Sample sample = samples[sampleId];
            WorkPolyline owner = polylines[sample.Owner];
            if (owner.Closed) return false;
            int direction;
            if (sample.Index == 0) direction = 1;
            else if (sample.Index == owner.Samples.Count - 1) direction = -1;
            else return false;
            int root = FindRoot(groups, sampleId);
            Point center = groups[root].Position;
            for (int next = sample.Index + direction; next >= 0 && next < owner.Samples.Count; next += direction)
            {
                int neighborRoot = FindRoot(groups, owner.Samples[next]);
                if (neighborRoot == root) continue;
                Point start = groups[neighborRoot].Position;
                double ax = center.X - start.X, ay = center.Y - start.Y;
                double bX = b.X - a.X, bY = b.Y - a.Y;
                double centerDistance = Distance(start, center);
                double targetLength = Distance(a, b);
                // Solves start + s·(center − start) = a + t·(b − a) by Cramer's rule, s being
                // endParameter and t segmentParameter; for example neighbor (0,0), end (1,0) and
                // segment (1.0005,-1)-(1.0005,1) give s 1.0005, t 0.5 and the point (1.0005,0).
                double denominator = ax * bY - ay * bX;
                if (centerDistance <= Eps || targetLength <= Eps ||
                    Math.Abs(denominator) <= ParallelTolerance * centerDistance * targetLength) return false;
                double cX = a.X - start.X, cY = a.Y - start.Y;
                double endParameter = (cX * bY - cY * bX) / denominator;
                double segmentParameter = (cX * ay - cY * ax) / denominator;
                double margin = MatchTolerance / targetLength;
                if (endParameter <= MatchTolerance / centerDistance ||
                    segmentParameter < -margin || segmentParameter > 1.0 + margin) return false;
                position = PointOnSegment(a, b, Math.Max(0.0, Math.Min(1.0, segmentParameter)));
                return true;
            }
            return false;
        }

        /// <summary>
        /// For each unfixed single-owner end of an open leveled polyline without a connection,
        /// finds a segment of an equal or stronger leveled polyline within the limit and remembers
        /// it as an unapplied connection for HealOneEndpointGap. With a current result it also
        /// fixes ends that already touch the interior of such a segment and records those contacts.
        /// </summary>
        private static void RememberEndpointConnections(List<WorkPolyline> polylines, List<Sample> samples,
            List<Group> groups, List<SegmentContact> contacts,
            Dictionary<int, EndpointConnection> connections, CleanupResult current,
            CleanupSettings settings)
        {
            List<Segment> segments = GetSegments(polylines, current, samples);
            if (segments.Count == 0) return;
            SegmentIndex index = new SegmentIndex(segments);
            for (int line = 0; line < polylines.Count; line++)
            {
                WorkPolyline work = polylines[line];
                if (work.Closed || work.Input.Level == 0) continue;
                PolylineResult result = current == null ? null : current.Polylines[line];
                int count = result == null ? work.Samples.Count : result.Vertices.Count;
                for (int end = 0; end < 2; end++)
                {
                    int vertexIndex = end == 0 ? 0 : count - 1;
                    int endpointSample = work.Samples[end == 0 ? 0 : work.Samples.Count - 1];
                    int endpointRoot = FindRoot(groups, endpointSample);
                    Group endpointGroup = groups[endpointRoot];
                    if (endpointGroup.Fixed || endpointGroup.Owners.Count != 1 ||
                        connections.ContainsKey(endpointSample)) continue;
                    Point point = endpointGroup.Position;
                    Bounds bounds = GetBounds(point, point)
                        .Expanded(settings.ComparisonLimit + MatchTolerance);
                    Segment best = null;
                    double bestLength = double.MaxValue;
                    double bestParameter = 0.0;
                    double nearestOtherLength = double.MaxValue;
                    bool hasHigherContact = false;
                    foreach (Segment segment in index.Query(bounds))
                    {
                        WorkPolyline owner = polylines[segment.Owner];
                        if (Math.Abs(owner.Input.Elevation - work.Input.Elevation) > MatchTolerance) continue;
                        // The end's own adjacent segment is never a target.
                        if (segment.Owner == line && (segment.Index == vertexIndex ||
                            segment.Index + 1 == vertexIndex)) continue;
                        Point closest = ClosestPointOnSegment(point, segment.A, segment.B);
                        double distance = Distance(point, closest);
                        if (segment.Owner != line && distance <= MatchTolerance)
                        {
                            double parameter = ProjectParameter(point, segment.A, segment.B);
                            double contactMargin = MatchTolerance /
                                Distance(segment.A, segment.B);
                            if (current != null && parameter > contactMargin &&
                                parameter < 1.0 - contactMargin && owner.Input.Level <= work.Input.Level)
                            {
                                endpointGroup.Fixed = true;
                                endpointGroup.FixedBySegment = true;
                                if (owner.Input.Level < work.Input.Level)
                                    endpointGroup.AnchorLevel = Math.Min(endpointGroup.AnchorLevel,
                                        owner.Input.Level);
                                RecordSegmentContact(polylines, contacts,
                                    endpointSample, segment);
                            }
                            // An end already touching an equal or stronger leveled polyline gets
                            // no gap connection.
                            if (owner.Input.Level > 0 && owner.Input.Level <= work.Input.Level)
                                hasHigherContact = true;
                        }
                        // From here only real gaps between MatchTolerance and the limit count.
                        if (distance <= MatchTolerance || distance > settings.ComparisonLimit)
                            continue;
                        // Own, level 0 and weaker segments are not targets, but the nearest is
                        // tracked: if it is at least as close as the best target, nothing is
                        // remembered.
                        if (segment.Owner == line ||
                            owner.Input.Level == 0 || owner.Input.Level > work.Input.Level)
                        {
                            nearestOtherLength = Math.Min(nearestOtherLength, distance);
                            continue;
                        }
                        // A same-level target also needs the end's straight continuation to meet
                        // it.
                        if (owner.Input.Level == work.Input.Level)
                        {
                            Point currentIntersection;
                            if (!TryGetEndpointIntersection(endpointSample, segment.A,
                                segment.B, polylines, samples, groups, out currentIntersection))
                                continue;
                        }
                        // Prefers the strongest level, then the nearest segment.
                        if (best == null || owner.Input.Level < polylines[best.Owner].Input.Level ||
                            (owner.Input.Level == polylines[best.Owner].Input.Level && distance < bestLength))
                        {
                            best = segment;
                            bestLength = distance;
                            bestParameter = ProjectParameter(point, segment.A, segment.B);
                        }
                    }
                    if (hasHigherContact || best == null) continue;
                    if (nearestOtherLength <= bestLength) continue;
                    PolylineData support = polylines[best.Owner].Input;
                    double margin = MatchTolerance / Distance(best.A, best.B);
                    if (support.Level == 0 || support.Level > work.Input.Level ||
                        bestParameter <= margin || bestParameter >= 1.0 - margin)
                        continue;
                    point = ClosestPointOnSegment(point, best.A, best.B);
                    // Every original position in the end's group must stay within the limit of the
                    // new point.
                    if (groups[endpointRoot].Samples.Any(id =>
                        Distance(samples[id].Original, point) > settings.ComparisonLimit))
                        continue;
                    SegmentContact contact = new SegmentContact
                    {
                        SampleId = endpointSample,
                        SegmentStartId = best.StartSampleId,
                        SegmentEndId = best.EndSampleId
                    };
                    // Not applied yet, so it is not in the checked contact list until
                    // HealOneEndpointGap moves the end.
                    connections.Add(endpointSample, new EndpointConnection { Contact = contact });
                }
            }
        }

        /// <summary>
        /// Refreshes remembered connections on the current result, then moves exactly one end group
        /// onto its segment and returns true, or returns false when none qualifies. Only
        /// connections whose end is at the active level and whose segment is at the target level
        /// are considered.
        /// </summary>
        private static bool HealOneEndpointGap(List<WorkPolyline> polylines, List<Sample> samples,
            List<Group> groups, List<SegmentContact> contacts,
            Dictionary<int, EndpointConnection> connections, CleanupResult current,
            CleanupSettings settings)
        {
            RememberEndpointConnections(polylines, samples, groups, contacts, connections, current, settings);
            EndpointConnection best = null;
            Group endpoint = null;
            Point point = default(Point);
            int bestIntersectionLevel = int.MaxValue;
            double bestGap = double.MaxValue;
            foreach (var pair in connections)
            {
                EndpointConnection connection = pair.Value;
                SegmentContact contact = connection.Contact;
                if (WorkLevel(polylines[samples[contact.SampleId].Owner].Input.Level) != settings.Level ||
                    WorkLevel(polylines[samples[contact.SegmentStartId].Owner].Input.Level) != settings.TargetLevel)
                    continue;
                Group group = groups[FindRoot(groups, contact.SampleId)];
                Point a = groups[FindRoot(groups, contact.SegmentStartId)].Position;
                Point b = groups[FindRoot(groups, contact.SegmentEndId)].Position;
                Point closest = ClosestPointOnSegment(group.Position, a, b);
                double distance = Distance(group.Position, closest);
                // Skips ends already on the segment, groups shared by several polylines, fixed
                // groups unless this connection was already applied, and zero-length segments.
                if (distance <= MatchTolerance || group.Owners.Count != 1 ||
                    (group.Fixed && !connection.Applied) || Distance(a, b) <= Eps) continue;
                Point intersection = closest;
                int intersectionLevel = polylines[samples[contact.SegmentStartId].Owner]
                    .Input.Level;
                // Between equal levels the end moves to where its continuation meets the segment;
                // toward a stronger level it moves to the nearest point.
                if (intersectionLevel == polylines[samples[contact.SampleId].Owner]
                    .Input.Level && !TryGetEndpointIntersection(contact.SampleId, a, b,
                    polylines, samples, groups, out intersection)) continue;
                // Pirmiausia renkamas aukščiausio lygio objekto segmentas,
                // tada artimiausias tarpas.
                if (best == null || intersectionLevel < bestIntersectionLevel ||
                    (intersectionLevel == bestIntersectionLevel &&
                     (group.Priority < endpoint.Priority ||
                      (group.Priority == endpoint.Priority && distance < bestGap))))
                {
                    // On equal segment levels the stronger end group wins before the smaller gap.
                    best = connection; endpoint = group; point = intersection;
                    bestIntersectionLevel = intersectionLevel; bestGap = distance;
                }
            }
            if (best == null) return false;
            int supportStart = FindRoot(groups, best.Contact.SegmentStartId);
            int supportEnd = FindRoot(groups, best.Contact.SegmentEndId);
            // The end credits both segment ends' sources and the segment's polyline for error
            // reports.
            RecordChangeSources(endpoint, groups[supportStart].ChangeSources);
            RecordChangeSources(endpoint, groups[supportEnd].ChangeSources);
            RecordChangeSources(endpoint, new[] {
                samples[best.Contact.SegmentStartId].Owner });
            endpoint.Position = point;
            endpoint.Fixed = true;
            endpoint.FixedBySegment = true;
            // Anchors the end at the segment's level when that is stronger than the active level.
            if (bestIntersectionLevel < settings.Level)
                endpoint.AnchorLevel = Math.Min(endpoint.AnchorLevel, bestIntersectionLevel);
            // The first application adds the contact to the list ValidateSegmentContacts checks.
            if (!best.Applied) contacts.Add(best.Contact);
            best.Applied = true;
            return true;
        }

        /// <summary>
        /// Every remembered connection, applied or not, must end with its point within
        /// MatchTolerance of its segment; otherwise ContactGeometryError builds the exception.
        /// </summary>
        private static void ValidateEndpointConnections(List<WorkPolyline> polylines, List<Sample> samples,
            List<Group> groups, Dictionary<int, EndpointConnection> connections)
        {
            foreach (EndpointConnection connection in connections.Values)
            {
                SegmentContact contact = connection.Contact;
                Point point = groups[FindRoot(groups, contact.SampleId)].Position;
                Point a = groups[FindRoot(groups, contact.SegmentStartId)].Position;
                Point b = groups[FindRoot(groups, contact.SegmentEndId)].Position;
                if (Distance(point, ClosestPointOnSegment(point, a, b)) > MatchTolerance)
                    throw ContactGeometryError(
                        contact,
                        "Nepavyko sutvarkyti įsimintos sąsajos su polilinija " +
                        polylines[samples[contact.SegmentStartId].Owner].Input.Handle +
                        ". Brėžinys nepakeistas.",
                        polylines, samples, groups);
            }
        }

        /// <summary>
        /// Rejects results with too few vertices, closed outlines whose area vanished or changed
        /// sign, and new crossings or overlaps from changed polylines.
        /// </summary>
        private static void ValidateResult(List<WorkPolyline> polylines, List<Sample> samples, CleanupResult result)
        {
            foreach (PolylineResult polyline in result.Polylines)
            {
                WorkPolyline work = polylines[polyline.InputIndex];
                int retained = polyline.Vertices.Count - (polyline.ExplicitClosure ? 1 : 0);
                if (retained < (work.Closed ? 3 : 2))
                    throw GeometryError(work.Input, "Po genėjimo liktų per mažai viršūnių.");
                if (work.Closed && polyline.Changed)
                {
                    double before = SignedArea(work.Input.Vertices.Take(work.Samples.Count).ToList());
                    double after = SignedArea(polyline.Vertices.Take(retained).Select(v => v.Position).ToList());
                    // For example an area of 12 before and -0.5 or 0 after throws; an input whose
                    // area is within Eps of zero is not checked.
                    if (Math.Abs(before) > Eps && (Math.Abs(after) <= Eps || Math.Sign(before) != Math.Sign(after)))
                        throw GeometryError(work.Input, "Genėjimas panaikintų kontūro plotą arba pakeistų jo orientaciją.");
                }
            }

            List<Segment> segments = GetSegments(polylines, result, samples);
            if (segments.Count == 0 || result.ChangedPolylineCount == 0) return;
            SegmentIndex index = new SegmentIndex(segments);
            // Only segments of changed polylines are tested, against every nearby segment; a pair
            // of two changed segments is tested once, from the lower Id.
            foreach (Segment a in segments.Where(s => result.Polylines[s.Owner].Changed))
                foreach (Segment b in index.Query(a.Bounds.Expanded(MatchTolerance)))
                {
                    if (a.Id == b.Id || result.Polylines[b.Owner].Changed && a.Id > b.Id) continue;
                    PolylineData input1 = polylines[a.Owner].Input, input2 = polylines[b.Owner].Input;
                    if (Math.Abs(input1.Elevation - input2.Elevation) > MatchTolerance) continue;
                    // Kind 0 means apart, 1 a crossing, 2 a touch at a point, 3 a collinear
                    // overlap.
                    int kind = IntersectionKind(a.A, a.B, b.A, b.B);
                    if (kind == 0) continue;
                    bool sameOwner = a.Owner == b.Owner;
                    // Neighboring segments of one polyline, including the closing pair of a closed
                    // one, share a vertex anyway, so only an overlap matters there.
                    bool adjacent = sameOwner && (Math.Abs(a.Index - b.Index) == 1 ||
                        (polylines[a.Owner].Closed && Math.Abs(a.Index - b.Index) == a.VertexCount - 1));
                    if (adjacent && kind != 3) continue;
                    // Between different polylines only crossings count, plus overlaps where either
                    // segment has a support vertex.
                    if (!sameOwner && kind != 1 && (kind != 3 || (!a.Inserted && !b.Inserted))) continue;
                    WorkPolyline original1 = polylines[a.Owner];
                    WorkPolyline original2 = polylines[b.Owner];
                    // Compares against the input segments the output ones came from; a relation
                    // those did not already have throws.
                    int originalKind = IntersectionKind(
                        original1.Input.Vertices[a.SourceIndex],
                        original1.Input.Vertices[(a.SourceIndex + 1) % original1.OriginalCount],
                        original2.Input.Vertices[b.SourceIndex],
                        original2.Input.Vertices[(b.SourceIndex + 1) % original2.OriginalCount]);
                    if ((sameOwner && originalKind == 0) ||
                        (!sameOwner && originalKind != kind) ||
                        (adjacent && kind == 3 && originalKind != 3))
                        throw GeometryError(original1.Input, "Taisymas sukurtų naują persikirtimą su polilinija " + original2.Input.Handle + ". Brėžinys nepakeistas.", original2.Input);
                }
        }

        /// <summary>
        /// Every recorded contact, protected at the start or applied by healing, must still hold on
        /// the final positions.
        /// </summary>
        private static void ValidateSegmentContacts(List<WorkPolyline> polylines, List<Sample> samples,
            List<Group> groups, List<SegmentContact> contacts)
        {
            foreach (SegmentContact contact in contacts)
            {
                Point point = groups[FindRoot(groups, contact.SampleId)].Position;
                Point start = groups[FindRoot(groups, contact.SegmentStartId)].Position;
                Point end = groups[FindRoot(groups, contact.SegmentEndId)].Position;
                if (Distance(point, ClosestPointOnSegment(point, start, end)) > MatchTolerance)
                    throw ContactGeometryError(
                        contact,
                        "Taisymas nutrauktų esamą jungtį su polilinija " +
                        polylines[samples[contact.SegmentStartId].Owner].Input.Handle +
                        ". Brėžinys nepakeistas.",
                        polylines, samples, groups);
            }
        }

        /// <summary>
        /// Adds polyline indexes to the group's change sources, creating the set on first use; null
        /// adds nothing.
        /// </summary>
        private static void RecordChangeSources(Group target, IEnumerable<int> sources)
        {
            if (sources == null) return;
            if (target.ChangeSources == null) target.ChangeSources = new HashSet<int>();
            target.ChangeSources.UnionWith(sources);
        }

        /// <summary>
        /// Builds the exception for a broken contact with a role per polyline: sources of the
        /// moves, excluding the three owners; owners whose sample moved; and unmoved owners, marked
        /// as a protected connection when the contact held in the input, else related. Each role
        /// list is sorted by handle ignoring case.
        /// </summary>
        private static GeometryException ContactGeometryError(SegmentContact contact,
            string message, List<WorkPolyline> polylines, List<Sample> samples,
            List<Group> groups)
        {
            int[] sampleIds = { contact.SampleId, contact.SegmentStartId, contact.SegmentEndId };
            HashSet<int> ownerIds = new HashSet<int>(sampleIds.Select(id => samples[id].Owner));
            HashSet<int> changedIds = new HashSet<int>();
            HashSet<int> correctionSources = new HashSet<int>();
            foreach (int id in sampleIds)
            {
                Group group = groups[FindRoot(groups, id)];
                if (Distance(samples[id].Original, group.Position) <= Eps) continue;
                changedIds.Add(samples[id].Owner);
                if (group.ChangeSources != null)
                    correctionSources.UnionWith(group.ChangeSources);
            }
            correctionSources.ExceptWith(ownerIds);
            bool originalContact = Distance(samples[contact.SampleId].Original,
                ClosestPointOnSegment(samples[contact.SampleId].Original,
                    samples[contact.SegmentStartId].Original,
                    samples[contact.SegmentEndId].Original)) <= MatchTolerance;
            List<ConflictObject> objects = new List<ConflictObject>();
            objects.AddRange(correctionSources.OrderBy(owner => polylines[owner].Input.Handle,
                StringComparer.OrdinalIgnoreCase).Select(owner => new ConflictObject
                    { Handle = polylines[owner].Input.Handle, Role = ConflictRole.CorrectionSource }));
            objects.AddRange(changedIds.OrderBy(owner => polylines[owner].Input.Handle,
                StringComparer.OrdinalIgnoreCase).Select(owner => new ConflictObject
                    { Handle = polylines[owner].Input.Handle, Role = ConflictRole.ChangedObject }));
            objects.AddRange(ownerIds.Except(changedIds).OrderBy(
                owner => polylines[owner].Input.Handle, StringComparer.OrdinalIgnoreCase)
                .Select(owner => new ConflictObject
                    { Handle = polylines[owner].Input.Handle,
                      Role = originalContact
                          ? ConflictRole.ProtectedConnection : ConflictRole.Related }));
            return new GeometryException(polylines[samples[contact.SampleId].Owner].Input, message,
                new[] { polylines[samples[contact.SegmentStartId].Owner].Input }, objects);
        }

        /// <summary>
        /// Exception whose message starts with the failing polyline's handle. Objects lists each
        /// handle once, ignoring case and keeping the first role; without explicit objects it lists
        /// the input and related inputs as Related.
        /// </summary>
        internal sealed class GeometryException : InvalidOperationException
        {
            internal readonly IList<string> Handles;
            internal readonly IList<ConflictObject> Objects;
            internal GeometryException(PolylineData input, string message, IEnumerable<PolylineData> relatedInputs)
                : this(input, message, relatedInputs, null) { }
            internal GeometryException(PolylineData input, string message,
                IEnumerable<PolylineData> relatedInputs,
                IEnumerable<ConflictObject> objects)
                : base("Polilinija " + input.Handle + ": " + message)
            {
                IEnumerable<ConflictObject> values = objects ?? new[] { input }.Concat(relatedInputs)
                    .Select(p => new ConflictObject
                    { Handle = p.Handle, Role = ConflictRole.Related });
                Objects = values.GroupBy(p => p.Handle, StringComparer.OrdinalIgnoreCase)
                    .Select(g => g.First()).ToList().AsReadOnly();
                Handles = Objects.Select(p => p.Handle).ToList().AsReadOnly();
            }
        }

        internal enum ConflictRole { Related, CorrectionSource, ChangedObject, ProtectedConnection }
        /// <summary>
        /// First check in CanJoin that refused a merge; None when the merge is allowed.
        /// </summary>
        internal enum JoinBlockReason
        {
            None, TooFar, DifferentElevations, UnknownHierarchy,
            MinimumVertexCount, NonAdjacentVertices, GroupDiameter,
            FixedSegmentContact, FixedUnassignedContact, CandidateNotFound
        }
        internal sealed class ConflictObject
        {
            internal string Handle;
            internal ConflictRole Role;
        }

        /// <summary>
        /// Exposes a point list to XGeometry.SignedArea, converting one point per GetPoint call.
        /// </summary>
        private struct GeometryPointList : XGeometry.IPointList
        {
            private readonly List<Point> points;
            internal GeometryPointList(List<Point> points) { this.points = points; }
            public int Count { get { return points.Count; } }
            public XGeometry.Point GetPoint(int index)
            {
                Point point = points[index];
                return new XGeometry.Point(point.X, point.Y);
            }
        }

        /// <summary>
        /// A segment no longer than the limit left in the output; vertex indexes refer to the
        /// output polyline.
        /// </summary>
        internal sealed class ShortSegmentIssue
        {
            internal int InputIndex;
            internal int StartVertexIndex;
            internal int EndVertexIndex;
            internal Point A;
            internal Point B;
            internal double Length;
            internal JoinBlockReason Reason;
        }

        internal static double Distance(Point a, Point b)
        {
            return XGeometry.Distance(a.X, a.Y, b.X, b.Y);
        }

        private static Bounds GetBounds(Point a, Point b)
        {
            return new Bounds
            {
                MinX = Math.Min(a.X, b.X), MinY = Math.Min(a.Y, b.Y),
                MaxX = Math.Max(a.X, b.X), MaxY = Math.Max(a.Y, b.Y)
            };
        }

        private static double ProjectParameter(Point point, Point a, Point b)
        {
            return XGeometry.ProjectParameter(point.X, point.Y, a.X, a.Y, b.X, b.Y);
        }

        /// <summary>
        /// Clamps the projection parameter to 0..1; a segment of zero length returns a.
        /// </summary>
        private static Point ClosestPointOnSegment(Point point, Point a, Point b)
        {
            if (Distance(a, b) <= Eps) return a;
            double parameter = Math.Max(0.0, Math.Min(1.0, ProjectParameter(point, a, b)));
            return PointOnSegment(a, b, parameter);
        }

        private static Point PointOnSegment(Point a, Point b, double parameter)
        {
            XGeometry.Point point = XGeometry.PointOnSegment(a.X, a.Y, b.X, b.Y, parameter);
            return new Point(point.X, point.Y);
        }

        /// <summary>
        /// Classifies two segments: 0 apart, 1 crossing inside both, 2 meeting within
        /// MatchTolerance of an end of either, 3 overlapping collinearly for more than
        /// MatchTolerance.
        /// </summary>
        private static int IntersectionKind(Point a, Point b, Point c, Point d)
        {
            Bounds ab = GetBounds(a, b);
            ab = ab.Expanded(MatchTolerance);
            if (!ab.Intersects(GetBounds(c, d))) return 0;
            double ax = b.X - a.X, ay = b.Y - a.Y;
            double bx = d.X - c.X, by = d.Y - c.Y;
            double lengthAB = Distance(a, b), lengthCD = Distance(c, d);
            if (lengthAB <= Eps || lengthCD <= Eps) return 0;
            double denominator = ax * by - ay * bx;
            double cx = c.X - a.X, cy = c.Y - a.Y;
            // Parallel case: lines farther apart than MatchTolerance never meet, otherwise the
            // overlap of CD's projection on AB decides; for example AB (0,0)-(10,0) and CD
            // (10,0)-(20,0) give t 1 and 2, overlap 0, kind 2.
            if (Math.Abs(denominator) <= ParallelTolerance * lengthAB * lengthCD)
            {
                if (Math.Abs(cx * ay - cy * ax) / lengthAB > MatchTolerance) return 0;
                double t1 = ProjectParameter(c, a, b), t2 = ProjectParameter(d, a, b);
                double overlap = (Math.Min(1.0, Math.Max(t1, t2)) -
                                  Math.Max(0.0, Math.Min(t1, t2))) * lengthAB;
                return overlap > MatchTolerance ? 3 : overlap >= -MatchTolerance ? 2 : 0;
            }
            // t and u are the crossing's parameters on AB and CD; the margins express
            // MatchTolerance in those parameter units.
            double t = (cx * by - cy * bx) / denominator;
            double u = (cx * ay - cy * ax) / denominator;
            double tMargin = MatchTolerance / lengthAB;
            double uMargin = MatchTolerance / lengthCD;
            if (t < -tMargin || t > 1.0 + tMargin || u < -uMargin || u > 1.0 + uMargin) return 0;
            bool pointTouch = t <= tMargin || t >= 1.0 - tMargin || u <= uMargin || u >= 1.0 - uMargin;
            return pointTouch ? 2 : 1;
        }

        private static double SignedArea(List<Point> points)
        {
            return XGeometry.SignedArea(new GeometryPointList(points));
        }

        private static GeometryException GeometryError(PolylineData input, string message,
            params PolylineData[] relatedInputs)
        {
            return new GeometryException(input, message, relatedInputs);
        }
    }
}
