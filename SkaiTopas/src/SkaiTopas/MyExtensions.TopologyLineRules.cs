/*
 * Extension methods on ObjectIdCollection that check drawing points, polylines, multilines and
 * hatches against topology rules and return one TopologyRuleError per violation. Each rule reads
 * entities through the caller's open transaction and turns their geometry into Clipper2 integer
 * paths, using Constants.DefaulDoubleToLongMultiplier. The tolerance is scaled by that same
 * factor, so distances are compared in one unit. Point rules grow the reference geometry by the
 * tolerance, union it into a PolyTree64 and test each point against it; polyline rules compare
 * paths singly or pairwise through geometry helpers. For every violation a marker is drawn into
 * the given space, and its ids and the offending object ids are stored in the error.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Clipper2Lib;
using System.Collections.Generic;
using System.Linq;




namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Reports every point that lies on any G polyline or multiline, or within Tolerance of
        /// one. Each error names the point, not the line. When either collection is empty the
        /// result is empty and no marker is drawn.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointCannotBeOnPolyline(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PolylineObjects
         , double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();

            if (M_PointObjects.Count > 0 && G_PolylineObjects.Count > 0)
            {
                // Kept in a HashSet, so points that TopologyPoint2d's own equality treats as equal
                // are tested and reported once.
                HashSet<TopologyPoint2d> pointsHashSet = new HashSet<TopologyPoint2d>();
                foreach (ObjectId curItem in M_PointObjects)
                {
                    pointsHashSet.Add(new TopologyPoint2d(curItem, acTrans));
                }

                Paths64 GClipperPolygons = new Paths64();
                PolyTree64 GUnionedPolys = new PolyTree64();

                // Tolerance is in drawing units; multiplying it by the same factor used for path
                // conversion puts it on the integer Clipper scale, e.g. a tolerance of 0.05
                // becomes 0.05 × the multiplier.
                double GInflateV = (Tolerance * Constants.DefaulDoubleToLongMultiplier);
                Paths64 ExpandedPolygon;
                foreach (ObjectId cl in G_PolylineObjects)
                {
                    Path64 curPath;
                    // Multilines are recognised by their DXF class name and go through the Mline
                    // overload, which is not handed the multiplier; every other id is read as a
                    // Polyline.
                    if(cl.ObjectClass.DxfName == "MLINE")
                    {
                        curPath=ToPath64(acTrans.GetObject(cl, OpenMode.ForRead) as Mline);
                    }
                    else
                    {
                        curPath = ToPath64(acTrans.GetObject(cl, OpenMode.ForRead) as Polyline, Constants.DefaulDoubleToLongMultiplier);
                    }
                    
                    Paths64 curPaths = new Paths64();
                    curPaths.Add(curPath);

                    // EndType.Round buffers the path as an open line: a band reaching GInflateV to
                    // each side, with rounded caps. A point within Tolerance of any segment or end
                    // therefore falls inside it.
                    ExpandedPolygon = Clipper.InflatePaths(curPaths, GInflateV, JoinType.Round, EndType.Round, 2);

                    GClipperPolygons.AddRange(ExpandedPolygon);
                }

                // A union with NonZero merges the overlapping bands of all lines into one tree, so
                // each point is tested once against the combined area rather than once per line.
                Clipper.BooleanOp(ClipType.Union, GClipperPolygons, null, GUnionedPolys, FillRule.NonZero);



                // IsInPolyTree64 works on the scaled Position64, so the point and the inflated
                // polygons share the same integer scale.
                foreach (TopologyPoint2d curPoint in pointsHashSet)
                {
                    if (curPoint.Position64.IsInPolyTree64(GUnionedPolys))
                    {
                        // The marker is drawn at the real-unit Position, while the test above used
                        // the scaled copy.
                        var errMarker = curPoint.Position.DrawTopologyErrorMarker(TopologyRules.PointCannotBeOnLine, acTrans, CurSpace);
                        TopologyRuleError oError = new TopologyRuleError();

                        foreach (ObjectId cId in errMarker)
                        {
                            oError.ErrorMarker.Add(cId);
                        }
                        oError.BadObjects.Add(curPoint.ObjectId);
                        theHashSet.Add(oError);
                    }
                }
            }
            // Callers always get a set, never null, and it is empty when no point breaks the rule.
            return theHashSet;
        }

        /// <summary>
        /// Reports every point that is neither inside a G hatch nor within Tolerance of one. With
        /// no hatches nothing is removed below, so every point is reported; with no points the
        /// result is empty.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeOnHatch(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_HatchObjects
         , double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();



            if (M_PointObjects.Count > 0)
            {
                // A List, not a set, so an id given twice in M_PointObjects is tested and reported
                // twice.
                List<TopologyPoint2d> pointsHashSet = new List<TopologyPoint2d>();
                foreach (ObjectId curItem in M_PointObjects)
                {
                    pointsHashSet.Add(new TopologyPoint2d(curItem, acTrans));
                }

                if (G_HatchObjects.Count > 0)
                {
                    Paths64 GClipperPolygons = new Paths64();
                    PolyTree64 GUnionedPolys = new PolyTree64();

                    double GInflateV = (Tolerance * Constants.DefaulDoubleToLongMultiplier);
                    Paths64 ExpandedPolygon;
                    foreach (ObjectId curHatchId in G_HatchObjects)
                    {
                        // EndType.Polygon treats each hatch loop as a closed region and grows it
                        // outward by GInflateV. A point lying up to Tolerance outside an edge
                        // still counts as on the hatch.
                        ExpandedPolygon = Clipper.InflatePaths(ToPaths64(acTrans.GetObject(curHatchId, OpenMode.ForRead) as Hatch, Constants.DefaulDoubleToLongMultiplier, false), GInflateV, JoinType.Round, EndType.Polygon, 2);
                      
                        GClipperPolygons.AddRange(ExpandedPolygon);
                    }

                    Clipper.BooleanOp(ClipType.Union, GClipperPolygons, null, GUnionedPolys, FillRule.NonZero);

                    // first remove that points which are on hatch to not to create error (erase exception points from hashset)

                    for (int i = pointsHashSet.Count - 1; i >= 0; i--)
                    {
                        // Accepted points are removed so that only violators remain for the loop
                        // below. Walking from the end keeps the indices still to be visited valid
                        // after each RemoveAt.
                        if (pointsHashSet[i].Position64.IsInPolyTree64(GUnionedPolys))
                        {
                            pointsHashSet.RemoveAt(i);
                        }
                    }
                }

                // Each remaining point gets its own error, with a marker at its position and
                // itself as the single bad object.
                foreach (TopologyPoint2d curPoint in pointsHashSet)
                {
                    var errMarker = curPoint.Position.DrawTopologyErrorMarker(TopologyRules.PointMustBeOnHatch, acTrans, CurSpace);
                    TopologyRuleError oError = new TopologyRuleError();

                    foreach (ObjectId cId in errMarker)
                    {
                        oError.ErrorMarker.Add(cId);
                    }
                    oError.BadObjects.Add(curPoint.ObjectId);
                    theHashSet.Add(oError);
                }
            }
            return theHashSet;
        }

        /// <summary>
        /// Same flow as the hatch rule, with closed polylines as boundaries. A point is reported
        /// when it lies outside every boundary grown by Tolerance, and every point is reported when
        /// no boundary is given.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeInBoundary(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_ClosedPolylineObjects
         , double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();


            if (M_PointObjects.Count > 0)
            {
                List<TopologyPoint2d> pointsHashSet = new List<TopologyPoint2d>();
                foreach (ObjectId curItem in M_PointObjects)
                {
                    pointsHashSet.Add(new TopologyPoint2d(curItem, acTrans));
                }
               

                if (G_ClosedPolylineObjects.Count > 0)
                {
                    Paths64 GClipperPolygons = new Paths64();
                    PolyTree64 GUnionedPolys = new PolyTree64();

                    double GInflateV = (Tolerance * Constants.DefaulDoubleToLongMultiplier);
                    Paths64 ExpandedPolygon;
                    foreach (ObjectId curPLId in G_ClosedPolylineObjects)
                    {
                        Polyline curPl= acTrans.GetObject(curPLId, OpenMode.ForRead) as Polyline;

                        Paths64 curPaths = new Paths64();
                        curPaths.Add(curPl.ToPath64(Constants.DefaulDoubleToLongMultiplier));

                        // EndType.Polygon treats the path as closed whether or not the polyline
                        // itself is flagged closed, and grows the enclosed area outward by
                        // GInflateV.
                        ExpandedPolygon = Clipper.InflatePaths(curPaths, GInflateV, JoinType.Round, EndType.Polygon, 2) ;

                        GClipperPolygons.AddRange(ExpandedPolygon);



                    }

                    // Grown boundaries that touch or overlap merge into one region, so a point is
                    // accepted if any single boundary holds it.
                    Clipper.BooleanOp(ClipType.Union, GClipperPolygons, null, GUnionedPolys, FillRule.NonZero);


                    // first remove that points which are  to not to create error (erase exception points from hashset)

                    for (int i = pointsHashSet.Count - 1; i >= 0; i--)
                    {
                        // A point found inside is dropped from the list; walking backwards means
                        // RemoveAt never shifts an index that is still to be checked.
                        if (pointsHashSet[i].Position64.IsInPolyTree64(GUnionedPolys))
                        {                          
                            pointsHashSet.RemoveAt(i);
                        }
                    }

                }

                // Every leftover point lies outside all grown boundaries and becomes one error
                // marked at its position.
                foreach (TopologyPoint2d curPoint in pointsHashSet)
                {
                    var errMarker = curPoint.Position.DrawTopologyErrorMarker(TopologyRules.PointMustBeInBoundary, acTrans, CurSpace);
                    TopologyRuleError oError = new TopologyRuleError();

                    foreach (ObjectId cId in errMarker)
                    {
                        oError.ErrorMarker.Add(cId);
                    }
                    oError.BadObjects.Add(curPoint.ObjectId);
                    theHashSet.Add(oError);
                }

            }      


            return theHashSet;
        }

        /// <summary>
        /// Reports closed polylines that contain no point. A single point lying inside two
        /// overlapping boundaries satisfies both of them.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_BoundaryMustHaveAtLeast1Point(this ObjectIdCollection M_ClosedPolylineObjects, ObjectIdCollection G_PointObjects
    , double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();

            // Only the boundary collection must be non-empty. When G_PointObjects is empty no
            // boundary is ever removed, so every boundary is reported.
            if (M_ClosedPolylineObjects.Count > 0)
            {
                // A List, so boundaries can be dropped by index below; duplicate ids are each kept
                // and judged separately.
                List<TopologyPolyline2d> PolylinesHashSet = new List<TopologyPolyline2d>();
                foreach (ObjectId curPLId in M_ClosedPolylineObjects)
                {
                        PolylinesHashSet.Add(new TopologyPolyline2d(curPLId, acTrans));                    
                }
                
                List<TopologyPoint2d> pointsHashSet = new List<TopologyPoint2d>();
                foreach (ObjectId curPointId in G_PointObjects)
                {
                    pointsHashSet.Add(new TopologyPoint2d(curPointId, acTrans));
                }

                // Scaled to integer path units and handed to IsInBoundary together with each
                // boundary's path.
                double GInflateV = (Tolerance * Constants.DefaulDoubleToLongMultiplier);
                // The outer loop runs backwards because boundaries that hold a point are removed
                // while iterating.
                for (int i = PolylinesHashSet.Count - 1; i >= 0; i--)
                {
                    // The inner loop only looks for one point inside the boundary, so its
                    // direction does not change the result.
                    for (int n = pointsHashSet.Count - 1; n >= 0; n--)
                    {
                        if (pointsHashSet[n].Position64.IsInBoundary(PolylinesHashSet[i].Path64, GInflateV))
                        {
                            // The break is required: after RemoveAt(i), index i holds a boundary
                            // already kept, or nothing at all. Testing further points would remove
                            // the wrong entry or go out of range.
                            PolylinesHashSet.RemoveAt(i);
                            break;
                        }
                    }

                }


                foreach (TopologyPolyline2d curPL in PolylinesHashSet)
                {
                    // The boundary's own path is wrapped in a one-element Paths64, so the marker
                    // outlines the whole empty boundary.
                    var errMarker = new Paths64 { curPL.Path64 }.DrawTopologyErrorMarker(TopologyRules.BoundaryMustHaveAtLeastOnePointInside, acTrans, CurSpace);
                    TopologyRuleError oError = new TopologyRuleError();

                    foreach (ObjectId cId in errMarker)
                    {
                        oError.ErrorMarker.Add(cId);
                    }

                    oError.BadObjects.Add(curPL.ObjectId);
                    theHashSet.Add(oError);
                }

            }
            return theHashSet;
        }

        /// <summary>
        /// Reports each pairing of a G point with an M polyline where the point lies on the
        /// polyline within Tolerance but not at its start or end. Both collections must be
        /// non-empty, otherwise the result is empty.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylineMustBreakAtPoint(this ObjectIdCollection M_PolylineObjects, ObjectIdCollection G_PointObjects
      , double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();


            if (M_PolylineObjects.Count > 0 && G_PointObjects.Count > 0)
            {
                HashSet<TopologyPoint2d> pointsHashSet = new HashSet<TopologyPoint2d>();
                foreach (ObjectId curItem in G_PointObjects)
                {
                    pointsHashSet.Add(new TopologyPoint2d(curItem, acTrans));
                }

                HashSet<TopologyPolyline2d> PolylinesHashSet = new HashSet<TopologyPolyline2d>();
                foreach (ObjectId curPLId in M_PolylineObjects)
                {
                    PolylinesHashSet.Add(new TopologyPolyline2d(curPLId, acTrans));
                }

                double GInflateV = (Tolerance * Constants.DefaulDoubleToLongMultiplier);


                // Every point is tested against every polyline, so the work grows with points ×
                // polylines. A point lying on two polylines yields two errors.
                foreach (TopologyPoint2d curPoint in pointsHashSet) 
                {
                    foreach (TopologyPolyline2d curPl in PolylinesHashSet)
                    {
                        bool IsStartOrEnd = false;
                        // IsOn also reports through IsStartOrEnd whether the hit was at an end of
                        // the path; that flag decides whether the hit counts.
                        if ( curPoint.Position64.IsOn(curPl.Path64, GInflateV ,out IsStartOrEnd))
                        {
                            //if its on start or end point, it does not count as point break                           
                            if(!IsStartOrEnd)
                            {
                                // The marker sits at the point, but the bad object is the
                                // polyline, not the point.
                                var errMarker = curPoint.Position.DrawTopologyErrorMarker(TopologyRules.PolylineMustBreakAtPoint, acTrans, CurSpace);
                                TopologyRuleError oError = new TopologyRuleError();

                                foreach (ObjectId cId in errMarker)
                                {
                                    oError.ErrorMarker.Add(cId);
                                }
                                oError.BadObjects.Add(curPl.ObjectId);
                                theHashSet.Add(oError);
                            }
                           
                        }
                    }
                }
            }
            return theHashSet;
        }

        /// <summary>
        /// Reports pairs of open polylines that IsNotJoinedWith flags for the given tolerance. At
        /// least two ids are needed; closed polylines are dropped first and never appear in an
        /// error.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylinesMustBeJoined(this ObjectIdCollection M_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();


            if (M_PolylineObjects.Count > 1)
            {
                List<StartEndPoints> PointsHashSet = new List<StartEndPoints>();

                //Skip already closed polylines
                foreach (ObjectId curPlId in M_PolylineObjects) 
                {
                    StartEndPoints curST = new StartEndPoints(curPlId, acTrans);
                    if (!curST.IsClosed)
                    {
                        PointsHashSet.Add(new StartEndPoints(curPlId, acTrans) );
                    }

                    
                }

                // The tolerance is scaled and then squared before being passed on, so a tolerance
                // t reaches IsNotJoinedWith as (t × multiplier)².
                double SquareTolerance = ((Tolerance * Constants.DefaulDoubleToLongMultiplier) * (Tolerance * Constants.DefaulDoubleToLongMultiplier));

                // n starts at i + 1, so each unordered pair is compared once and no polyline is
                // compared with itself. Nothing runs when fewer than two open polylines remain.
                for (int i = 0;  i <= PointsHashSet.Count - 2; i++)
                {
                    for (int n = i+1;  n <= PointsHashSet.Count - 1; n++)
                    {
                        // Reset for every pair; IsNotJoinedWith writes the marker position through
                        // ref when it flags the pair.
                        Point2d errMarkerPnt = new Point2d();
                        
                        if (PointsHashSet[i].IsNotJoinedWith(PointsHashSet[n], SquareTolerance,ref errMarkerPnt))
                        {
                            var errMarker = errMarkerPnt.DrawTopologyErrorMarker( TopologyRules.PolylinesMustBeJoined,  acTrans, CurSpace);
                            TopologyRuleError oError = new TopologyRuleError();

                            foreach (ObjectId cId in errMarker)
                            {
                                oError.ErrorMarker.Add(cId);
                            }

                            // Both polylines of the failing pair go into the same error, under one
                            // marker.
                            oError.BadObjects.Add(PointsHashSet[i].PlineObjectId);
                            oError.BadObjects.Add(PointsHashSet[n].PlineObjectId);

                            theHashSet.Add(oError);
                        }
                    }

                }
            }
            

            return theHashSet;
        }

        /// <summary>
        /// Reports overlaps in two passes. The first catches each polyline that overlaps itself;
        /// the second checks pairs among the polylines left.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolyLinesMustNoOverlap(this ObjectIdCollection M_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                double GInflateV = (Tolerance * Constants.DefaulDoubleToLongMultiplier);

                List<TopologyPolyline2d> PolylinesHashSet = new List<TopologyPolyline2d>();
                foreach (ObjectId curPLId in M_PolylineObjects)
                {
                    PolylinesHashSet.Add(new TopologyPolyline2d(curPLId, acTrans));
                }

                //find self overlaps and do so not to check further down
                for (int i = PolylinesHashSet.Count - 1; i >= 0; i--)
                {
                    // GetSelfOverlap returns the overlapping stretches as paths, and all of them
                    // become the marker of one error for this polyline.
                    Paths64 curList = PolylinesHashSet[i].Path64.GetSelfOverlap(GInflateV);

                    if (curList.Count > 0)
                    {
                        var errMarker = curList.DrawTopologyErrorMarker(TopologyRules.PolylinesMustNoOverlap, acTrans, CurSpace);
                        TopologyRuleError oError = new TopologyRuleError();

                        foreach (ObjectId cId in errMarker)
                        {
                            oError.ErrorMarker.Add(cId);
                        }

                        oError.BadObjects.Add(PolylinesHashSet[i].ObjectId);
                        theHashSet.Add(oError);

                        // Walking from the end keeps the remaining indices valid after RemoveAt. A
                        // removed polyline takes no part in the pair pass, so its overlaps with
                        // other polylines are not reported in this run.
                        PolylinesHashSet.RemoveAt(i);// to not to do further processing
                    }

                }


                //find between overlaps                 
                for (int i = 0; i <= PolylinesHashSet.Count - 2; i++)
                {
                    // Each unordered pair of the remaining polylines is compared exactly once,
                    // since n starts at i + 1.
                    for (int n = i + 1; n <= PolylinesHashSet.Count - 1; n++)
                    {
                        Paths64 curList = PolylinesHashSet[i].Path64.GetOverlap(PolylinesHashSet[n].Path64, GInflateV);

                        if (curList.Count > 0)
                        {
                            // The marker is drawn from the overlap paths, so only the shared
                            // stretches are highlighted. The error lists both polylines.
                            var errMarker = curList.DrawTopologyErrorMarker(TopologyRules.PolylinesMustNoOverlap,  acTrans, CurSpace);
                            TopologyRuleError oError = new TopologyRuleError();

                            foreach (ObjectId cId in errMarker)
                            {
                                oError.ErrorMarker.Add(cId);
                            }

                            oError.BadObjects.Add(PolylinesHashSet[i].ObjectId);
                            oError.BadObjects.Add(PolylinesHashSet[n].ObjectId);       

                            theHashSet.Add(oError);
                        }

                    }

                }
            }


            return theHashSet;
        }

        /// <summary>
        /// Reports each M polyline that is not fully covered by G polylines within Tolerance. There
        /// is one error per polyline, with all its uncovered stretches as the marker. Only
        /// M_PolylineObjects must be non-empty.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolyLinesMustOverlap(this ObjectIdCollection M_PolylineObjects, ObjectIdCollection G_PolylineObjects,
         double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                double GInflateV = (Tolerance * Constants.DefaulDoubleToLongMultiplier);

                List<TopologyPolyline2d> PolylinesHashSet = new List<TopologyPolyline2d>();                
                foreach (ObjectId curPLId in M_PolylineObjects)
                {
                    PolylinesHashSet.Add(new TopologyPolyline2d(curPLId, acTrans));
                }

                
                // G polylines are reduced to bare paths and the whole list is handed to
                // GetMustOverlap at once. Their ids are not kept, so a G polyline never appears in
                // an error.
                Paths64 GPolylinesHashSet=new Paths64();
                foreach (ObjectId curPLId in G_PolylineObjects)
                {
                    GPolylinesHashSet.Add( new TopologyPolyline2d(curPLId, acTrans).Path64);
                }

               

                foreach (TopologyPolyline2d curPL in PolylinesHashSet)
                { 
                    // Only the stretches of curPL that are not covered by the G polylines within Tolerance are reported.
                    Paths64 curList = curPL.Path64.GetMustOverlap(GPolylinesHashSet, GInflateV);

                    if (curList.Count > 0)
                    {
                        // A polyline with several uncovered stretches still yields a single error,
                        // whose marker covers them all.
                        var errMarker = curList.DrawTopologyErrorMarker(TopologyRules.PolylinesMustOverlap, acTrans, CurSpace);
                        TopologyRuleError oError = new TopologyRuleError();

                        foreach (ObjectId cId in errMarker)
                        {
                            oError.ErrorMarker.Add(cId);
                        }

                        oError.BadObjects.Add(curPL.ObjectId);
                        theHashSet.Add(oError);
                    }                               
                }
            }             
            return theHashSet;
        }

        /// <summary>
        /// Reports every point where two different M polylines cross, as found by GetIntersections
        /// within Tolerance. Each crossing point is its own error naming both polylines, and no
        /// polyline is compared with itself here.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylinesMustNoIntersect(this ObjectIdCollection M_PolylineObjects,
         double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                List<TopologyPolyline2d> PolylinesHashSet = new List<TopologyPolyline2d>();
                foreach (ObjectId curPLId in M_PolylineObjects)
                {
                    PolylinesHashSet.Add(new TopologyPolyline2d(curPLId, acTrans));
                }

                double GInflateV = (Tolerance * Constants.DefaulDoubleToLongMultiplier);

                // The outer bound Count - 1 and the inner start i + 1 visit each unordered pair
                // once; with a single polyline neither loop body runs.
                for (int i = 0; i < PolylinesHashSet.Count - 1; i++)
                {
                    for (int k = i + 1; k < PolylinesHashSet.Count; k++)
                    {
                        List<Point64> sections = PolylinesHashSet[i].Path64.GetIntersections(PolylinesHashSet[k].Path64, GInflateV);

                        if (sections.Count > 0)
                        {
                            foreach (Point64 curPnt in sections)
                            {
                                // Two polylines crossing at three points give three separate
                                // errors, each with its own marker and the same pair of bad
                                // objects.
                                var errMarker = curPnt.DrawTopologyErrorMarker(TopologyRules.PolylinesMustNoIntersect, acTrans, CurSpace);
                                TopologyRuleError oError = new TopologyRuleError();

                                foreach (ObjectId cId in errMarker)
                                {
                                    oError.ErrorMarker.Add(cId);
                                }

                                oError.BadObjects.Add(PolylinesHashSet[i].ObjectId);
                                oError.BadObjects.Add(PolylinesHashSet[k].ObjectId);
                                theHashSet.Add(oError);
                            }
                        }

                    }

                }
            }
        



            return theHashSet;
        }

        /// <summary>
        /// Reports every point where a polyline crosses itself, as returned by GetSelfIntersections
        /// within Tolerance. Each point is a separate error naming that polyline.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylineCannotSelfIntersect(this ObjectIdCollection M_PolylineObjects,
       double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
             
                // A HashSet, so polylines that TopologyPolyline2d's equality treats as equal are
                // examined once.
                HashSet<TopologyPolyline2d> PolylinesHashSet = new HashSet<TopologyPolyline2d>();
                foreach (ObjectId curPLId in M_PolylineObjects)
                {
                    PolylinesHashSet.Add(new TopologyPolyline2d(curPLId, acTrans));
                }

              

                double GInflateV = (Tolerance * Constants.DefaulDoubleToLongMultiplier);

                foreach (TopologyPolyline2d curPl in PolylinesHashSet)
                {
                    List<Point64> sections = curPl.Path64.GetSelfIntersections(GInflateV);

                    if (sections.Count > 0)
                    {
                        foreach (Point64 curPnt in sections)
                        {
                            var errMarker = curPnt.DrawTopologyErrorMarker(TopologyRules.PolylineCannotSelfIntersect, acTrans, CurSpace);
                            TopologyRuleError oError = new TopologyRuleError();

                            foreach (ObjectId cId in errMarker)
                            {
                                oError.ErrorMarker.Add(cId);
                            }

                            oError.BadObjects.Add(curPl.ObjectId);
                            theHashSet.Add(oError);
                        }
                    }
                }
            }           

            return theHashSet;
        }

        /// <summary>
        /// Reports the end points that GetFreeEnds finds on each polyline when measured against the
        /// full set of M polylines. Each free end is a separate error.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylinesCannotHaveFreeEnds(this ObjectIdCollection M_PolylineObjects,
      double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {            

            
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
               
                List<TopologyPolyline2d> PolylinesHashSet = new List<TopologyPolyline2d>();

                // Filled in step with PolylinesHashSet, so index i means the same polyline in both
                // lists. GetFreeEnds is given that index along with the full list.
                Paths64 pProcessing = new Paths64();

                foreach (ObjectId curPLId in M_PolylineObjects)
                {
                    TopologyPolyline2d cur=new TopologyPolyline2d(curPLId, acTrans);
                    PolylinesHashSet.Add(cur);
                    pProcessing.Add(cur.Path64);
                }                          

                double GInflateV = (Tolerance * Constants.DefaulDoubleToLongMultiplier);

                // A lone polyline is still checked, against a list holding only its own path.
                for (int i = 0; i < PolylinesHashSet.Count ; i++)
                {                       
                    List<Point64> sections = PolylinesHashSet[i].Path64.GetFreeEnds(i,pProcessing, GInflateV);
                        
                    if (sections.Count > 0)
                    {
                        foreach (Point64 curPnt in sections)
                        {
                            // The marker sits at the free end; the bad object is the polyline that
                            // owns it.
                            var errMarker = curPnt.DrawTopologyErrorMarker(TopologyRules.PolylinesCannotHaveFreeEnds, acTrans, CurSpace);
                            TopologyRuleError oError = new TopologyRuleError();

                            foreach (ObjectId cId in errMarker)
                            {
                                oError.ErrorMarker.Add(cId);
                            }

                            oError.BadObjects.Add(PolylinesHashSet[i].ObjectId);
                            theHashSet.Add(oError);
                        }
                    }
                        
                    
                }
            }
               

            return theHashSet;
        }

        /// <summary>
        /// Works like Topology_PolyLinesMustOverlap, but the reference is hatch boundaries. Each M
        /// polyline with stretches not lying on a G hatch edge within Tolerance is reported once.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylinesMustBeHatchBoundary(this ObjectIdCollection M_PolylineObjects,ObjectIdCollection G_HatchObjects,
        double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                double GInflateV = (Tolerance * Constants.DefaulDoubleToLongMultiplier);

                List<TopologyPolyline2d> PolylinesHashSet = new List<TopologyPolyline2d>();

                foreach (ObjectId curPLId in M_PolylineObjects)
                {
                    PolylinesHashSet.Add(new TopologyPolyline2d(curPLId, acTrans));
                }


                Paths64 GHatchPaths = new Paths64();
                foreach (ObjectId curHatchId in G_HatchObjects)
                {
                    // Edges of all hatches are poured into one flat Paths64, so which hatch a path
                    // came from is lost and coverage may come from any mix of hatches.
                    GHatchPaths.AddRange(new TopologyHatch2d(curHatchId, acTrans,true).Paths64); 
                }


                foreach (TopologyPolyline2d curPL in PolylinesHashSet)
                {
                    // Only the stretches of curPL that are not covered by the G hatch edges within Tolerance are reported.
                    Paths64 curList = curPL.Path64.GetMustOverlap(GHatchPaths, GInflateV);

                    if (curList.Count > 0)
                    {
                        // One error per polyline, marked by the stretches left uncovered.
                        var errMarker = curList.DrawTopologyErrorMarker(TopologyRules.PolylinesMustBeHatchBoundary, acTrans, CurSpace);
                        TopologyRuleError oError = new TopologyRuleError();

                        foreach (ObjectId cId in errMarker)
                        {
                            oError.ErrorMarker.Add(cId);
                        }

                        oError.BadObjects.Add(curPL.ObjectId);
                        theHashSet.Add(oError);
                    }
                }
            }
            return theHashSet;
        }

        /// <summary>
        /// The hatch paths and layer names are kept in two parallel lists. Index k of
        /// GHatchLayerNames belongs to index k of GHatchPaths, so both must always be appended
        /// together.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PolylineMustSplitSameLayerHatch(this ObjectIdCollection M_PolylineObjects,ObjectIdCollection G_HatchObjects,
        double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> theHashSet = new HashSet<TopologyRuleError>();

            if (M_PolylineObjects.Count > 0)
            {
                double GInflateV = (Tolerance * Constants.DefaulDoubleToLongMultiplier);

                // A HashSet, so polylines that TopologyPolyline2d's equality treats as equal are
                // checked once.
                HashSet<TopologyPolyline2d> PolylinesHashSet = new HashSet<TopologyPolyline2d>();

                foreach (ObjectId curPLId in M_PolylineObjects)
                {
                    PolylinesHashSet.Add(new TopologyPolyline2d(curPLId, acTrans));
                }


               
                List<Paths64> GHatchPaths = new List<Paths64>();
                List<string> GHatchLayerNames = new List<string>();
                foreach (ObjectId curHatchId in G_HatchObjects)
                {
                    var curHatchTemp = new TopologyHatch2d(curHatchId, acTrans,true);
                    // Each hatch keeps its own Paths64 entry, so a hatch's loops stay grouped,
                    // unlike the flat pool used by Topology_PolylinesMustBeHatchBoundary.
                    GHatchPaths.Add(curHatchTemp.Paths64);
                    GHatchLayerNames.Add(curHatchTemp.Layer);
                }


                foreach (TopologyPolyline2d curPL in PolylinesHashSet)
                {
                    // GetMustSplitSameLayerPolygons receives the grouped hatch paths, their layers
                    // and the scaled tolerance. The paths it returns become this polyline's
                    // marker; an empty result means the polyline is not reported.
                    Paths64 curList = curPL.Path64.GetMustSplitSameLayerPolygons(GHatchPaths, GHatchLayerNames, GInflateV);

                    if (curList.Count > 0)
                    {
                        var errMarker = curList.DrawTopologyErrorMarker(TopologyRules.PolylineMustSplitSameLayerHatch, acTrans, CurSpace);
                        TopologyRuleError oError = new TopologyRuleError();

                        foreach (ObjectId cId in errMarker)
                        {
                            oError.ErrorMarker.Add(cId);
                        }

                        oError.BadObjects.Add(curPL.ObjectId);
                        theHashSet.Add(oError);
                    }
                }
            }
            // An empty M collection returns an empty set without reading any hatch.
            return theHashSet;
        }
    }


}
