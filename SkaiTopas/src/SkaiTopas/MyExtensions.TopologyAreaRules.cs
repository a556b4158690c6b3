/*
 * Checks drawing objects against topology rules and returns one TopologyRuleError per violation
 * found, holding the offending object ids and the marker entities drawn for it. Each check follows
 * the same path. It reads the AutoCAD entities inside the caller's transaction into integer
 * Clipper2 paths and scales the tolerance by Constants.DefaulDoubleToLongMultiplier into the same
 * units. It then runs a Clipper boolean or offset operation and passes the leftover geometry to
 * DrawTopologyErrorMarker, which draws markers into CurSpace. The working-area rules read neither
 * boundary nor geometry themselves: they take the precomputed WorkingArea_Paths64 and multi-part
 * flag from the caller, and use the polyline ids only to name the bad objects.
 */
using System.Collections.Generic;
using Clipper2Lib;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Vrací objekty, které poruší zadané pravidlo
        /// </summary>
        /// <param name="M_PolylineObjects">Polyliny bez zaškrtnutého příznaku uzavření - zaškrtnutí se kontrouluje před vstupem</param>
        /// <param name="G_HatchObjects">Objekty pro kontrolu</param>
        /// <param name="Tolerance">Povolený překryv v milimetrech</param>
        public static HashSet<TopologyRuleError> Topology_PolylineMustBeOnHatch(this ObjectIdCollection M_PolylineObjects, ObjectIdCollection G_HatchObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            // An empty result set means every polyline passed. The whole check is skipped only
            // when there are no polylines, so the case of polylines present but no hatches is
            // handled inside the loop instead.
            HashSet<TopologyRuleError> errorResult = new HashSet<TopologyRuleError>();
            if (M_PolylineObjects.Count > 0)
            {
                // The tolerance is scaled by the same multiplier that ToPath64 uses when
                // converting drawing coordinates into Paths64 integers, so tolerance and paths
                // share one unit: with multiplier m, a tolerance t becomes t·m.
                double Tol = Tolerance * Constants.DefaulDoubleToLongMultiplier;
                List<TopologyPolyline2d> topologyPolylines = new List<TopologyPolyline2d>();
                foreach (ObjectId oid in M_PolylineObjects) topologyPolylines.Add(new TopologyPolyline2d(oid, acTrans));
                Paths64 AllClips = new Paths64();
                // All paths of every hatch are pooled into one clip set, so a polyline that runs
                // across several adjacent hatches still passes as long as each stretch lies on
                // some hatch.
                foreach (ObjectId oid in G_HatchObjects) AllClips.AddRange(new TopologyHatch2d(oid, acTrans, true).Paths64);
                // Growing the pooled hatch areas outward by Tol with round joins lets polyline
                // parts that stray up to Tol outside a hatch count as lying on it.
                AllClips = Clipper.InflatePaths(AllClips, Tol, JoinType.Round, EndType.Polygon, 2);
                // One clipper is reused for every polyline; the Clear call before each run stops
                // the previous polyline's subject and clips from carrying over into the next
                // result.
                Clipper64 cly = new Clipper64();
                foreach (TopologyPolyline2d tpl in topologyPolylines)
                {
                    // With no hatch paths at all, nothing can cover the polyline, so its whole
                    // path is marked and the polyline is recorded.
                    if (AllClips.Count == 0)
                    {
                        ObjectIdCollection EMarkers = DrawTopologyErrorMarker(tpl.Path64, TopologyRules.PolylineMustBeOnHatch, acTrans, CurSpace);
                        TopologyRuleError tRuleError = new TopologyRuleError();
                        foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                        tRuleError.BadObjects.Add(tpl.ObjectId);
                        errorResult.Add(tRuleError);
                    }
                    else
                    {
                        Paths64 openPaths = new Paths64();
                        Paths64 closedPaths = new Paths64();
                        cly.Clear();
                        cly.AddOpenSubject(tpl.Path64);
                        cly.AddClip(AllClips);
                        // Subtracting the grown hatch areas from the polyline, added as an open
                        // subject, leaves only the pieces of the line lying off every hatch; any
                        // such piece is a violation.
                        cly.Execute(ClipType.Difference, FillRule.NonZero, openPaths, closedPaths);
                        // Each of the two result lists that is non-empty yields its own error
                        // record for the same polyline, with markers drawn from that list's
                        // pieces.
                        if (openPaths.Count > 0)
                        {
                            ObjectIdCollection EMarkers = DrawTopologyErrorMarker(openPaths, TopologyRules.PolylineMustBeOnHatch, acTrans, CurSpace);
                            TopologyRuleError tRuleError = new TopologyRuleError();
                            foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                            tRuleError.BadObjects.Add(tpl.ObjectId);
                            errorResult.Add(tRuleError);
                        }
                        if (closedPaths.Count > 0)
                        {
                            ObjectIdCollection EMarkers = DrawTopologyErrorMarker(closedPaths, TopologyRules.PolylineMustBeOnHatch, acTrans, CurSpace);
                            TopologyRuleError tRuleError = new TopologyRuleError();
                            foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                            tRuleError.BadObjects.Add(tpl.ObjectId);
                            errorResult.Add(tRuleError);
                        }
                    }

                }
            }
            return errorResult;
        }
        /// <summary>
        /// Vrací objekty, které poruší zadané pravidlo
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustHaveBoundaryPolylines(this ObjectIdCollection M_HatchObjects, ObjectIdCollection G_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> errorResult = new HashSet<TopologyRuleError>();
            if (M_HatchObjects.Count > 0)
            {
                double Tol = Tolerance * Constants.DefaulDoubleToLongMultiplier;
                List<TopologyHatch2d> Hatches = new List<TopologyHatch2d>();
                foreach (ObjectId oid in M_HatchObjects) Hatches.Add(new TopologyHatch2d(oid, acTrans, true));
                Paths64 Subjects = new Paths64();
                // Every polyline becomes one subject path, and all of them are tested together
                // against each hatch loop.
                foreach (ObjectId oid in G_PolylineObjects) Subjects.Add(new TopologyPolyline2d(oid, acTrans).Path64);
                foreach (TopologyHatch2d TopHatch in Hatches)
                {
                    // Loops are checked one by one, so a hatch with three failing loops produces
                    // three separate error records naming that hatch.
                    foreach (Path64 p in TopHatch.Paths64)
                    {
                        // GetMustOverlap receives one loop, all polyline paths and the scaled
                        // tolerance; a non-empty result is what gets marked as the part of the
                        // loop failing the rule.
                        Paths64 resultPath = DravirioExtension.GetMustOverlap(p, Subjects, Tol);
                        if (resultPath.Count > 0)
                        {
                            ObjectIdCollection EMarkers = DrawTopologyErrorMarker(resultPath, TopologyRules.HathesMustHaveBoundaryPolylines, acTrans, CurSpace);
                            TopologyRuleError tRuleError = new TopologyRuleError();
                            foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                            tRuleError.BadObjects.Add(TopHatch.ObjectId);
                            errorResult.Add(tRuleError);
                        }
                    }
                }
            }

            return errorResult;
        }
        /// <summary>
        /// Vrací objekty, které poruší zadané pravidlo
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustBeSingleLoop(this ObjectIdCollection M_HatchObjects, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> errorResult = new HashSet<TopologyRuleError>();
            if (M_HatchObjects.Count > 0)
            {
                foreach (ObjectId oid in M_HatchObjects)
                {
                    Hatch hatch = (Hatch)acTrans.GetObject(oid, OpenMode.ForRead);
                    List<int> atskiruDaliuKilpos = new List<int>();
                    bool rastaNeisorineKilpa = false; //bude se kontrolovat jestli smyčky nejsou uvnitř ale napřed venku

                    // Hatches with zero or one loop are never flagged; for the others, loop 0
                    // serves as the reference outline when it is external.
                    if (hatch.NumberOfLoops > 1)
                    {
                        Path64 firstLoop = new Path64();
                        for (int i = 0; i <= hatch.NumberOfLoops - 1; i++)
                        {
                            HatchLoop hsl = hatch.GetLoopAt(i);
                            // Example: loops external 0, external 1 lying outside loop 0, a
                            // non-external loop 2 and external 3 give flags for 1 (not inside loop
                            // 0) and 3 (found after a non-external loop), so two markers for this
                            // hatch.
                            if (IsExternal(hsl))
                            {
                                if (i == 0)
                                {
                                    // Only an external loop at index 0 sets firstLoop; the
                                    // continue skips the rest of the body so loop 0 is never
                                    // compared with itself.
                                    firstLoop = ToPath64(hsl, Constants.DefaulDoubleToLongMultiplier, false);
                                    continue;
                                }
                                else
                                {
                                    if (!rastaNeisorineKilpa) //kontrolovat pouze pokud jsou smyčky venejsi
                                    {
                                        // An external loop inside the first one is accepted; one
                                        // outside it counts as a separate part of the fill and its
                                        // index is kept.
                                        if (!DravirioExtension.IsInPolygon(ToPath64(hsl, Constants.DefaulDoubleToLongMultiplier, false), firstLoop))
                                            atskiruDaliuKilpos.Add(i);
                                    }
                                    else
                                        atskiruDaliuKilpos.Add(i);
                                }
                            }
                            else
                               if (!rastaNeisorineKilpa) rastaNeisorineKilpa = true;
                        }
                    }

                    if (atskiruDaliuKilpos.Count > 0)
                    {
                        foreach (int i in atskiruDaliuKilpos)
                        {
                            // Markers are drawn from the hatch loop itself rather than a converted
                            // path, and each recorded loop gets its own error naming the same
                            // hatch id.
                            ObjectIdCollection EMarkers = DrawTopologyErrorMarker(hatch.GetLoopAt(i), TopologyRules.HathesMustBeSingleLoop, acTrans, CurSpace);
                            TopologyRuleError tRuleError = new TopologyRuleError();
                            foreach (ObjectId oid1 in EMarkers) tRuleError.ErrorMarker.Add(oid1);
                            tRuleError.BadObjects.Add(oid);
                            errorResult.Add(tRuleError);
                        }
                    }
                }


            }
            return errorResult;
        }
        /// <summary>
        /// Vrací objekty, které poruší zadané pravidlo
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustNoOverlap(this ObjectIdCollection M_HatchObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> errorResult = new HashSet<TopologyRuleError>();
            int Count = M_HatchObjects.Count;
            // At least two hatches are needed for any pair to exist; with one or none an empty set
            // is returned.
            if (Count > 1)
            {
                double Tol = Tolerance * Constants.DefaulDoubleToLongMultiplier;
                List<TopologyHatch2d> Hatches = new List<TopologyHatch2d>();
                // Hatches are converted once up front, so the nested pair loops reuse the same
                // paths instead of reading each entity repeatedly.
                foreach (ObjectId oid in M_HatchObjects) Hatches.Add(new TopologyHatch2d(oid, acTrans, false));
                // Each unordered pair is compared once because i2 always starts after i1: four
                // hatches give the pairs 0-1, 0-2, 0-3, 1-2, 1-3 and 2-3, six intersections in
                // all.
                for (int i1 = 0; i1 <= Count - 2; i1++)
                {
                    for (int i2 = i1 + 1; i2 <= Count - 1; i2++)
                    {
                        PolyTree64 ptPolyTree = new PolyTree64();
                        // Intersection with NonZero fill gives the area shared by the two hatches
                        // as a tree of outer polygons and holes.
                        Clipper.BooleanOp(ClipType.Intersection, Hatches[i1].Paths64, Hatches[i2].Paths64, ptPolyTree, FillRule.NonZero);
                        // The overlap tree is pruned by RemovePolygonsByMinWidth with Tol as the
                        // limit; whatever remains afterwards counts as a real overlap.
                        DravirioExtension.RemovePolygonsByMinWidth(ptPolyTree, Tol);

                        if (ptPolyTree.Count > 0)
                        {
                            ObjectIdCollection EMarkers = DrawTopologyErrorMarker(ptPolyTree, TopologyRules.HatchesMustNoOverlap, acTrans, CurSpace);
                            // An error is recorded only when markers were actually drawn, and it
                            // lists both hatches of the pair as bad objects.
                            if (EMarkers.Count > 0)
                            {
                                TopologyRuleError tRuleError = new TopologyRuleError();
                                foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                                tRuleError.BadObjects.Add(Hatches[i1].ObjectId);
                                tRuleError.BadObjects.Add(Hatches[i2].ObjectId);
                                errorResult.Add(tRuleError);
                            }
                        }
                    }
                }

            }
            return errorResult;
        }
        /// <summary>
        /// Vrací objekty, které poruší zadané pravidlo
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HathesMustBeGeometricallyCorrect(this ObjectIdCollection M_HatchObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> errorResult = new HashSet<TopologyRuleError>();
            if (M_HatchObjects.Count > 0)
            {
                double Tol = Tolerance * Constants.DefaulDoubleToLongMultiplier;
                List<TopologyHatch2d> Hatches = new List<TopologyHatch2d>();
                foreach (ObjectId oid in M_HatchObjects) Hatches.Add(new TopologyHatch2d(oid, acTrans, true));
                foreach (TopologyHatch2d TopHatch in Hatches)
                {
                    List<Point64> Defects;
                    bool IsIncorrect;
                    // When the whole fill is flagged incorrect, all its paths are marked;
                    // otherwise only the points returned in Defects are marked.
                    DravirioExtension.IsGeometricalyCorrect(TopHatch.Paths64, Tol, out Defects, out IsIncorrect);
                    // When IsIncorrect is set, Defects is not looked at at all, and the hatch's
                    // whole outline is marked in one error.
                    if (IsIncorrect)
                    {
                        ObjectIdCollection EMarkers = DrawTopologyErrorMarker(TopHatch.Paths64, TopologyRules.HathesMustBeGeometricallyCorrect, acTrans, CurSpace);
                        TopologyRuleError tRuleError = new TopologyRuleError();
                        foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                        tRuleError.BadObjects.Add(TopHatch.ObjectId);
                        errorResult.Add(tRuleError);

                    }
                    else
                    {
                        if (Defects.Count > 0)
                        {
                            // All defect points go into one error record for the hatch, with a
                            // marker drawn for the points returned.
                            ObjectIdCollection EMarkers = DrawTopologyErrorMarker(Defects, TopologyRules.HathesMustBeGeometricallyCorrect, acTrans, CurSpace);
                            TopologyRuleError tRuleError = new TopologyRuleError();
                            foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                            tRuleError.BadObjects.Add(TopHatch.ObjectId);
                            errorResult.Add(tRuleError);
                        }
                    }
                }

            }
            return errorResult;
        }
        /// <summary>
        /// Vrací objekty, které poruší zadané pravidlo
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_WorkingAreaNotFilled(this ObjectIdCollection M_WorkingAreaPolylines, ObjectIdCollection G_HatchObjects, double Tolerance, List<Paths64> WorkingArea_Paths64, bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> errorResult = new HashSet<TopologyRuleError>();
            // Nothing is checked without a working area. An empty hatch set, by contrast, leaves
            // the clip empty, so the whole working area comes back as unfilled.
            if (WorkingArea_Paths64.Count > 0)
            {
                double Tol = Tolerance * Constants.DefaulDoubleToLongMultiplier;
                Paths64 Subject = new Paths64();

                // All parts of the working area are merged into one subject list; with NonZero
                // fill, overlapping parts count only once.
                foreach (Paths64 ps in WorkingArea_Paths64) Subject.AddRange(ps);
                Paths64 Clip = new Paths64();
                if (G_HatchObjects.Count > 0)
                    foreach (ObjectId oid in G_HatchObjects)
                    {
                        Hatch hatch = (Hatch)acTrans.GetObject(oid, OpenMode.ForRead);
                        // Hatches are converted here with ToPaths64 directly instead of through
                        // TopologyHatch2d, using the same coordinate multiplier as the working
                        // area.
                        Clip.AddRange(ToPaths64(hatch, Constants.DefaulDoubleToLongMultiplier, false));
                    }
                PolyTree64 ptPolyTree = new PolyTree64();
                // Working area minus all hatches is the area that no hatch covers; after pruning
                // with Tol, any remaining polygon is a gap.
                Clipper.BooleanOp(ClipType.Difference, Subject, Clip, ptPolyTree, FillRule.NonZero);
                DravirioExtension.RemovePolygonsByMinWidth(ptPolyTree, Tol);

                // The marker call runs even for an empty tree; the returned marker count is what
                // decides whether an error exists.
                ObjectIdCollection EMarkers = DrawTopologyErrorMarker(ptPolyTree, TopologyRules.WorkingAreaMustBeFilled, acTrans, CurSpace);
                if (EMarkers.Count > 0)
                {
                    TopologyRuleError tRuleError = new TopologyRuleError();
                    foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                    // The gap is not tied to any single hatch, so the one error names every
                    // working-area polyline instead.
                    foreach (ObjectId oid in M_WorkingAreaPolylines) tRuleError.BadObjects.Add(oid);
                    errorResult.Add(tRuleError);
                }
            }
            return errorResult;
        }
        /// <summary>
        /// Vrací objekty, které poruší zadané pravidlo
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_WorkinSpaceMustBeSingleLoop(this ObjectIdCollection WorkingAreaPolylines, List<Paths64> WorkingArea_Paths64, bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> errorResult = new HashSet<TopologyRuleError>();
            // Only the caller's multi-part flag decides this rule. The paths serve just to draw
            // markers over every part, and one error names all working-area polylines, even when
            // no marker was drawn.
            if (WorkingAreaIsMultiPart)
            {

                ObjectIdCollection EMarkers = DrawTopologyErrorMarker(WorkingArea_Paths64, TopologyRules.WorkingSpaceMustBeSingleLoop, acTrans, CurSpace);
                TopologyRuleError tRuleError = new TopologyRuleError();
                foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                foreach (ObjectId oid in WorkingAreaPolylines) tRuleError.BadObjects.Add(oid);
                errorResult.Add(tRuleError);

            }
            return errorResult;
        }
        /// <summary>
        /// Vrací objekty, které poruší zadané pravidlo
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_HatchesMustBeInWorkingSpace(this ObjectIdCollection M_HatchObjects, double Tolerance, List<Paths64> WorkingArea_Paths64, bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> errorResult = new HashSet<TopologyRuleError>();
            // Both hatches and a working area are required; without either, the result set is
            // empty.
            if (M_HatchObjects.Count > 0 && WorkingArea_Paths64.Count > 0)
            {
                double Tol = Tolerance * Constants.DefaulDoubleToLongMultiplier;
                Paths64 Clip = new Paths64();
                HashSet<TopologyHatch2d> Hatches = new HashSet<TopologyHatch2d>();
                // Each working-area part is grown outward by Tol with round joins, so hatch edges
                // up to Tol beyond the boundary still count as inside.
                foreach (Paths64 ps in WorkingArea_Paths64) Clip.AddRange(Clipper.InflatePaths(ps, Tol, JoinType.Round, EndType.Polygon));
                foreach (ObjectId oid in M_HatchObjects) Hatches.Add(new TopologyHatch2d(oid, acTrans, false));

                foreach (TopologyHatch2d hat in Hatches)
                {
                    PolyTree64 ptPolyTree = new PolyTree64();
                    // Hatch minus the grown working area leaves the parts of the fill lying
                    // outside it; after pruning with Tol, anything left is marked, one error per
                    // hatch.
                    Clipper.BooleanOp(ClipType.Difference, hat.Paths64, Clip, ptPolyTree, FillRule.NonZero);
                    DravirioExtension.RemovePolygonsByMinWidth(ptPolyTree, Tol);
                    if (ptPolyTree.Count > 0)
                    {
                        ObjectIdCollection EMarkers = DrawTopologyErrorMarker(ptPolyTree, TopologyRules.HatchMustBeInWorkingSpace, acTrans, CurSpace);
                        if (EMarkers.Count > 0)
                        {
                            TopologyRuleError tRuleError = new TopologyRuleError();
                            foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                            tRuleError.BadObjects.Add(hat.ObjectId);
                            errorResult.Add(tRuleError);
                        }
                    }
                }
            }
        
            return errorResult;
        }
        /// <summary>
        /// Vrací objekty, které poruší zadané pravidlo
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylineMustBeInWorkingSpace(this ObjectIdCollection M_PolylineObjects, double Tolerance, List<Paths64> WorkingArea_Paths64, bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> errorResult = new HashSet<TopologyRuleError>();
            if (M_PolylineObjects.Count > 0 && WorkingArea_Paths64.Count > 0)
            {
                double Tol = Tolerance * Constants.DefaulDoubleToLongMultiplier;
                Paths64 Clip = new Paths64();
                HashSet<TopologyPolyline2d> Polylines2d = new HashSet<TopologyPolyline2d>();
                Clipper64 c64 = new Clipper64();
                // Working-area parts are grown by Tol the same way as in the hatch rule, so small
                // overshoots at the boundary are tolerated.
                foreach (Paths64 ps in WorkingArea_Paths64) Clip.AddRange(Clipper.InflatePaths(ps, Tol, JoinType.Round, EndType.Polygon));
                foreach (ObjectId oid in M_PolylineObjects) Polylines2d.Add(new TopologyPolyline2d(oid, acTrans));

                // This uses the same open-path difference as the hatch-coverage rule, but against
                // the grown working area. Remaining pieces are parts of the polyline outside it,
                // and each non-empty result list yields its own error.
                foreach (TopologyPolyline2d tpl in Polylines2d)
                {
                    Paths64 openPaths = new Paths64();
                    Paths64 closedPaths = new Paths64();
                    c64.Clear();
                    c64.AddOpenSubject(tpl.Path64);
                    c64.AddClip(Clip);
                    c64.Execute(ClipType.Difference, FillRule.NonZero, openPaths, closedPaths);
                    if (openPaths.Count > 0)
                    {
                        ObjectIdCollection EMarkers = DrawTopologyErrorMarker(openPaths, TopologyRules.PolylineMustBeInWorkingSpace, acTrans, CurSpace);
                        TopologyRuleError tRuleError = new TopologyRuleError();
                        foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                        tRuleError.BadObjects.Add(tpl.ObjectId);
                        errorResult.Add(tRuleError);
                    }
                    if (closedPaths.Count > 0)
                    {
                        ObjectIdCollection EMarkers = DrawTopologyErrorMarker(closedPaths, TopologyRules.PolylineMustBeInWorkingSpace, acTrans, CurSpace);
                        TopologyRuleError tRuleError = new TopologyRuleError();
                        foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                        tRuleError.BadObjects.Add(tpl.ObjectId);
                        errorResult.Add(tRuleError);
                    }
                }
            }

            return errorResult;
        }
        /// <summary>
        /// Vrací objekty, které poruší zadané pravidlo
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeInWorkingSpace(this ObjectIdCollection M_PointObjects, double Tolerance, List<Paths64> WorkingArea_Paths64, bool WorkingAreaIsMultiPart, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> errorResult = new HashSet<TopologyRuleError>();
            if (M_PointObjects.Count > 0 && WorkingArea_Paths64.Count > 0)
            {
                HashSet<TopologyPoint2d> Points = new HashSet<TopologyPoint2d>();
                foreach (ObjectId oid in M_PointObjects) Points.Add(new TopologyPoint2d(oid, acTrans));
                double Tol = Tolerance * Constants.DefaulDoubleToLongMultiplier;
                Paths64 Clip = new Paths64();
                PolyTree64 pt64 = new PolyTree64();
                foreach (Paths64 ps in WorkingArea_Paths64) Clip.AddRange(Clipper.InflatePaths(ps, Tol, JoinType.Round, EndType.Polygon));
                // The grown parts are united into one PolyTree64 so overlapping parts merge and
                // holes sit as children of their outer polygons, which the point test can then
                // use.
                Clipper.BooleanOp(ClipType.Union, Clip, null, pt64, FillRule.NonZero);

                foreach (TopologyPoint2d tp in Points)
                {
                    // The point is tested in integer coordinates against the tree, but its marker
                    // is drawn at the point's drawing-unit position; each outside point gets its
                    // own error.
                    if (!DravirioExtension.IsInPolyTree64(tp.Position64, pt64))
                    {
                        ObjectIdCollection EMarkers = DrawTopologyErrorMarker(tp.Position, TopologyRules.PointMustBeInWorkingSpace, acTrans, CurSpace);
                        TopologyRuleError tRuleError = new TopologyRuleError();
                        foreach (ObjectId oid in EMarkers) tRuleError.ErrorMarker.Add(oid);
                        tRuleError.BadObjects.Add(tp.ObjectId);
                        errorResult.Add(tRuleError);
                    }
                }
            }
            return errorResult;
        }
    }
}
