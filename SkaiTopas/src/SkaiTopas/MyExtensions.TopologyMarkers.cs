/*
 * Checks point topology rules in an AutoCAD drawing and draws visible markers for the failures.
 * The Topology_ methods read the checked (M) points and reference (G) objects inside the caller's
 * transaction and test each point against a tolerance. For each failure they call a
 * DrawTopologyErrorMarker overload and wrap the returned marker ids, with the point's ObjectId, in
 * a TopologyRuleError. Every marker overload looks up the rule's layer name and colour in
 * Constants.TopolgiesLayers and makes sure that layer exists through SetTopologyLayer. It then
 * appends circles, polylines or solid hatches on that layer with ByLayer colour and lineweight.
 * GetPointsOnPolyline runs an on-line test but draws nothing.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using Clipper2Lib;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
    
        /// <summary>
        /// Returns the ObjectIds of M points that lie on at least one G polyline within Tolerance;
        /// nothing is drawn. If either collection is empty, the result is an empty set.
        /// </summary>
        public static HashSet<ObjectId> GetPointsOnPolyline(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PolylineObjects, double Tolerance, Transaction acTrans)
        {
            HashSet<ObjectId> BadPoints = new HashSet<ObjectId>();

            if (M_PointObjects.Count > 0 & G_PolylineObjects.Count > 0)
            {
                // M points
                HashSet<TopologyPoint2d> MTopologyPoints = new HashSet<TopologyPoint2d>();
                foreach (ObjectId objID in M_PointObjects)
                    MTopologyPoints.Add(new TopologyPoint2d(objID, acTrans));

                // Tolerance
                Tolerance tolerance = new Tolerance(Tolerance, Tolerance);

                foreach (TopologyPoint2d pnt in MTopologyPoints)
                {
                    bool pntIsOnLine = false;
                    // Gpolylines
                    foreach (ObjectId G_PolylineObjectID in G_PolylineObjects)
                    {
                        Polyline polyline = null;
                        // MLINE objects are converted to a new Polyline through GetAsNewPolyline.
                        // Any other id is cast to Polyline, so an object of another type throws
                        // InvalidCastException.
                        if (G_PolylineObjectID.ObjectClass.DxfName == "MLINE")
                        {
                            polyline = GetAsNewPolyline(G_PolylineObjectID, acTrans);
                        }
                        else
                        {
                            polyline = (Polyline)acTrans.GetObject(G_PolylineObjectID, OpenMode.ForRead);
                        }

                        // element is on the specified polyline
                        if (IsOnPolyline(pnt.Position, polyline, tolerance))
                        {
                            pntIsOnLine = true;
                            // One matching polyline is enough, so the remaining polylines are
                            // skipped for this point.
                            break;
                        }
                    }

                    if (pntIsOnLine)
                    {
                        BadPoints.Add(pnt.ObjectId);
                    }
                }

            }


            return BadPoints;

        }


        /// <summary>
        /// Draws one circle centred on the point at elevation 0. Its radius is a quarter of the
        /// drawing's LTSCALE, so marker size follows the linetype scale; for example, LTSCALE 4
        /// gives radius 1.
        /// </summary>
        public static ObjectIdCollection DrawTopologyErrorMarker(this Point2d pnt2d, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection objIds = new ObjectIdCollection();
            Database db = CurSpace.Database;

            // Select or Create the Topology layer
            string layerName = Constants.TopolgiesLayers[TopologyRule].Name;
            short ColorIndex = Constants.TopolgiesLayers[TopologyRule].ColorIndex;
            SetTopologyLayer(db, acTrans, layerName, ColorIndex);

            Circle circle = new Circle(ToPoint3d(pnt2d, 0), new Vector3d(0, 0, 1), 0.25 * db.Ltscale);
            circle.Layer = layerName;
            circle.LineWeight = LineWeight.ByLayer;
            // Colour index 256 means ByLayer, so the circle takes the colour of the rule's layer
            // set up above.
            circle.ColorIndex = 256;
            CurSpace.AppendEntity(circle);
            acTrans.AddNewlyCreatedDBObject(circle, true);
            circle.Linetype = "ByLayer";

            objIds.Add(circle.ObjectId);

            return objIds;
        }

        public static ObjectIdCollection DrawTopologyErrorMarker(this Point64 pnt64, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection objIds = new ObjectIdCollection();
            Database db = CurSpace.Database;

            // Select or Create the Topology layer
            string layerName = Constants.TopolgiesLayers[TopologyRule].Name;
            short ColorIndex = Constants.TopolgiesLayers[TopologyRule].ColorIndex;
            SetTopologyLayer(db, acTrans, layerName, ColorIndex);

            // Draws the same circle as the Point2d overload, but the integer Clipper coordinates
            // are first converted back to drawing units with DefaulDoubleToLongMultiplier.
            Circle circle = new Circle(ToPoint3d(pnt64, Constants.DefaulDoubleToLongMultiplier), new Vector3d(0, 0, 1), 0.25 * db.Ltscale);
            circle.Layer = layerName;
            circle.LineWeight = LineWeight.ByLayer;
            circle.ColorIndex = 256;
            CurSpace.AppendEntity(circle);
            acTrans.AddNewlyCreatedDBObject(circle, true);
            circle.Linetype = "ByLayer";

            objIds.Add(circle.ObjectId);

            return objIds;
        }

        public static ObjectIdCollection DrawTopologyErrorMarker(this List<Point64> points64, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection objIds = new ObjectIdCollection();
            Database db = CurSpace.Database;

            // Select or Create the Topology layer
            string layerName = Constants.TopolgiesLayers[TopologyRule].Name;
            short ColorIndex = Constants.TopolgiesLayers[TopologyRule].ColorIndex;
            SetTopologyLayer(db, acTrans, layerName, ColorIndex);

            // Draws one circle per point, with the layer looked up once for all of them. An empty
            // list still creates the layer and returns an empty collection.
            foreach (Point64 point64 in points64)
            {
                Circle circle = new Circle(ToPoint3d(point64, Constants.DefaulDoubleToLongMultiplier), new Vector3d(0, 0, 1), 0.25 * db.Ltscale);
                circle.Layer = layerName;
                circle.LineWeight = LineWeight.ByLayer;
                circle.ColorIndex = 256;
                CurSpace.AppendEntity(circle);
                acTrans.AddNewlyCreatedDBObject(circle, true);
                circle.Linetype = "ByLayer";

                objIds.Add(circle.ObjectId);
            }
            
            return objIds;
        }

        public static ObjectIdCollection DrawTopologyErrorMarker(this List<Paths64> ClosedPaths64, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection objIds = new ObjectIdCollection();
            Database db = CurSpace.Database;

            // Select or Create the Topology layer
            string layerName = Constants.TopolgiesLayers[TopologyRule].Name;
            short ColorIndex = Constants.TopolgiesLayers[TopologyRule].ColorIndex;
            SetTopologyLayer(db, acTrans, layerName, ColorIndex);

            // Every path of every Paths64 goes into one solid hatch as a plain Polyline loop, so
            // with Normal style nested loops fill alternately. Transparency alpha 76 out of 255
            // leaves the fill mostly see-through.
            Hatch hatch = new Hatch();
            hatch.Layer = layerName;
            hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            hatch.Transparency = new Transparency(76);
            hatch.LineWeight = LineWeight.ByLayer;
            hatch.ColorIndex = 256;
            CurSpace.AppendEntity(hatch);
            acTrans.AddNewlyCreatedDBObject(hatch, true);
            hatch.Linetype = "ByLayer";

            hatch.Associative = false;
            hatch.HatchStyle = HatchStyle.Normal;
            // The hatch is already in the space before this loop runs, so an empty list still
            // leaves a hatch with no loops.
            for (int pathsIndex = 0; pathsIndex <= ClosedPaths64.Count - 1; pathsIndex++)
            {
                for (int Paths_cnt = 0; Paths_cnt <= ClosedPaths64[pathsIndex].Count - 1; Paths_cnt++)
                {
                    HatchLoop hatchLoop = ClosedPaths64[pathsIndex][Paths_cnt].ToHatchLoop(HatchLoopTypes.Polyline, Constants.DefaulDoubleToLongMultiplier);
                    hatch.AppendLoop(hatchLoop);
                }
            }

            objIds.Add(hatch.ObjectId);

            return objIds;
        }

        public static ObjectIdCollection DrawTopologyErrorMarker(this Paths64 OpenPaths64, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection objIds = new ObjectIdCollection();
            Database db = CurSpace.Database;

            // Select or Create the Topology layer
            string layerName = Constants.TopolgiesLayers[TopologyRule].Name;
            short ColorIndex = Constants.TopolgiesLayers[TopologyRule].ColorIndex;
            SetTopologyLayer(db, acTrans, layerName, ColorIndex);

            // Draws each open path as its own unclosed polyline via ToPolyline. The linetype is
            // forced to Continuous rather than ByLayer.
            foreach (Path64 path in OpenPaths64)
            {
                Polyline polyline = path.ToPolyline();
                polyline.Layer = layerName;
                polyline.LineWeight = LineWeight.ByLayer;
                polyline.ColorIndex = 256;
                CurSpace.AppendEntity(polyline);
                acTrans.AddNewlyCreatedDBObject(polyline, true);
                polyline.Linetype = "Continuous";

                objIds.Add(polyline.ObjectId);
            }

            return objIds;
        }

        public static ObjectIdCollection DrawTopologyErrorMarker(this HatchLoop HatchLoop, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection objIds = new ObjectIdCollection();
            Database db = CurSpace.Database;

            // Select or Create the Topology layer
            string layerName = Constants.TopolgiesLayers[TopologyRule].Name;
            short ColorIndex = Constants.TopolgiesLayers[TopologyRule].ColorIndex;
            SetTopologyLayer(db, acTrans, layerName, ColorIndex);

            // Uses the same solid, semi-transparent styling as the List<Paths64> overload, but the
            // hatch holds only the given loop.
            Hatch hatch = new Hatch();
            hatch.Layer = layerName;
            hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            hatch.Transparency = new Transparency(76);
            hatch.LineWeight = LineWeight.ByLayer;
            hatch.ColorIndex = 256;
            CurSpace.AppendEntity(hatch);
            acTrans.AddNewlyCreatedDBObject(hatch, true);
            hatch.Linetype = "ByLayer";

            hatch.Associative = false;
            hatch.HatchStyle = HatchStyle.Normal;
            hatch.AppendLoop(HatchLoop);

            objIds.Add(hatch.ObjectId);

            return objIds;
        }

        public static ObjectIdCollection DrawTopologyErrorMarker(this PolyTree64 PolyTree64, TopologyRules TopologyRule, Transaction acTrans, BlockTableRecord CurSpace)
        {
            ObjectIdCollection objIds = new ObjectIdCollection();
            Database db = CurSpace.Database;

            // Select or Create the Topology layer
            string layerName = Constants.TopolgiesLayers[TopologyRule].Name;
            short ColorIndex = Constants.TopolgiesLayers[TopologyRule].ColorIndex;

            // Only these three rules produce markers; any other rule returns an empty collection
            // without touching layers.
            if (TopologyRule is TopologyRules.HatchMustBeInWorkingSpace |
                TopologyRule is TopologyRules.HatchesMustNoOverlap)
            {
                // ToDBHatch has already appended the hatch and its loops to CurSpace, so only
                // styling follows here. A null result (no polygon with more than two points) skips
                // even the layer creation. Alpha 255 makes the fill fully opaque.
                Hatch hatch = PolyTree64.ToDBHatch(acTrans, CurSpace);
                if (hatch != null)
                {
                    SetTopologyLayer(db, acTrans, layerName, ColorIndex);
                    hatch.Layer = layerName;
                    hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                    hatch.Transparency = new Transparency(Convert.ToByte(255));
                    hatch.LineWeight = LineWeight.ByLayer;
                    hatch.ColorIndex = 256;
                    hatch.Linetype = "Continuous";
                    hatch.Associative = false;
                    hatch.HatchStyle = HatchStyle.Normal;

                    objIds.Add(hatch.ObjectId);
                }
            }
            else if (TopologyRule is TopologyRules.WorkingAreaMustBeFilled)
            {
                // Creates one opaque hatch per top-level polygon together with its holes and
                // islands, not one hatch for the whole tree. EvaluateHatch(true) recomputes the
                // fill once all loops are in.
                foreach (PolyPath64 child64 in PolyTree64)
                {
                    int ExternalLoopCount;
                    HashSet<HatchLoop> hatchLoops64 = child64.ToHatchLoops(out ExternalLoopCount);
                    if (hatchLoops64.Count > 0)
                    {
                        SetTopologyLayer(db, acTrans, layerName, ColorIndex);
                        Hatch hatch = new Hatch();
                        hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                        hatch.Layer = layerName;
                        hatch.Transparency = new Transparency(255);
                        hatch.LineWeight = LineWeight.ByLayer;
                        hatch.ColorIndex = 256;
                        CurSpace.AppendEntity(hatch);
                        acTrans.AddNewlyCreatedDBObject(hatch, true);
                        hatch.Linetype = "ByLayer";

                        hatch.Associative = false;
                        hatch.HatchStyle = HatchStyle.Normal;
                        foreach (HatchLoop hatchLoop in hatchLoops64)
                        {
                            hatch.AppendLoop(hatchLoop);
                        }
                        hatch.EvaluateHatch(true);

                        objIds.Add(hatch.ObjectId);
                    }
                }
            }

            return objIds;
        }

        /// <summary>
        /// For each M point, searches the G points for one within Tolerance and marks the points
        /// with no match. If G_PointObjects is empty, every M point fails.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeOnPoint(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PointObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> BadObjects = new HashSet<TopologyRuleError>();

            if (M_PointObjects.Count > 0)
            {
                // M points
                HashSet<TopologyPoint2d> MTopologyPoints = new HashSet<TopologyPoint2d>();
                foreach (ObjectId objID in M_PointObjects)
                    MTopologyPoints.Add(new TopologyPoint2d(objID, acTrans));

                HashSet<TopologyPoint2d> GTopologyPoints = new HashSet<TopologyPoint2d>();
                foreach (ObjectId objID in G_PointObjects)
                    GTopologyPoints.Add(new TopologyPoint2d(objID, acTrans));

                // Tolerance is scaled into the same integer units as the Clipper coordinates and
                // then squared before it is handed to isEqual64. For example, 0.01 becomes
                // (0.01·M)², where M is DefaulDoubleToLongMultiplier.
                double ToleranceSquared = (Tolerance * Constants.DefaulDoubleToLongMultiplier) * (Tolerance * Constants.DefaulDoubleToLongMultiplier);

                foreach (TopologyPoint2d pnt in MTopologyPoints)
                {
                    bool pntIsOnPoint = false;
                    foreach (TopologyPoint2d Gpnt in GTopologyPoints)
                    {
                        if (pnt.isEqual64(Gpnt, ToleranceSquared))
                        {
                            pntIsOnPoint = true;
                            break;
                        }
                    }

                    if (!pntIsOnPoint)
                    {
                        // Each failing point gets its own error, holding one circle marker and the
                        // point's id.
                        ObjectIdCollection objIds = pnt.Position.DrawTopologyErrorMarker(TopologyRules.PointMustBeOnPoint, acTrans, CurSpace);
                        TopologyRuleError topologyRuleError = new TopologyRuleError();
                        foreach (ObjectId markerId in objIds)
                            topologyRuleError.ErrorMarker.Add(markerId);

                        topologyRuleError.BadObjects.Add(pnt.ObjectId);
                        BadObjects.Add(topologyRuleError);
                    }
                }
            }

            return BadObjects;
        }

        /// <summary>
        /// Reports points that coincide with another point within Tolerance. Fewer than two points
        /// cannot clash, so they give an empty set.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeSingle(this ObjectIdCollection M_PointObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> BadPoints = new HashSet<TopologyRuleError>();

            if (M_PointObjects.Count > 1)
            {
                // M points
                List<TopologyPoint2d> MTopologyPoints = new List<TopologyPoint2d>();
                foreach (ObjectId objID in M_PointObjects)
                    MTopologyPoints.Add(new TopologyPoint2d(objID, acTrans));

                double ToleranceSquared = (Tolerance * Constants.DefaulDoubleToLongMultiplier) * (Tolerance * Constants.DefaulDoubleToLongMultiplier);

                // Each unordered pair is compared once (j > i), and only the earlier point of a
                // matching pair is marked. With three coincident points A, B and C, the pairs A-B,
                // A-C and B-C mark A twice and B once, while C gets no marker.
                for (int i = 0; i <= MTopologyPoints.Count - 2; i++)
                {
                    TopologyPoint2d pnt = MTopologyPoints[i];
                    for (int j = i + 1; j <= MTopologyPoints.Count - 1; j++)
                    {
                        TopologyPoint2d otherPnt = MTopologyPoints[j];
                        if (pnt.isEqual64(otherPnt, ToleranceSquared))
                        {
                            ObjectIdCollection objIds = pnt.Position.DrawTopologyErrorMarker(TopologyRules.PointMustBeSingle, acTrans, CurSpace);
                            TopologyRuleError topologyRuleError = new TopologyRuleError();
                            foreach (ObjectId markerId in objIds)
                                topologyRuleError.ErrorMarker.Add(markerId);

                            topologyRuleError.BadObjects.Add(pnt.ObjectId);
                            BadPoints.Add(topologyRuleError);
                        }

                    }
                }
            }

            return BadPoints;
        }

        /// <summary>
        /// Tests M points against a tolerance buffer around the G polylines. Each line is grown by
        /// Tolerance, the buffers are merged, and a point inside the merged area counts as on a
        /// line.
        /// </summary>
        public static HashSet<TopologyRuleError> Topology_PointMustBeOnPolyline(this ObjectIdCollection M_PointObjects, ObjectIdCollection G_PolylineObjects, double Tolerance, Transaction acTrans, BlockTableRecord CurSpace)
        {
            HashSet<TopologyRuleError> BadPoints = new HashSet<TopologyRuleError>();

            if (M_PointObjects.Count > 0)
            {
                // M points
                HashSet<TopologyPoint2d> MTopologyPoints = new HashSet<TopologyPoint2d>();
                foreach (ObjectId objID in M_PointObjects)
                    MTopologyPoints.Add(new TopologyPoint2d(objID, acTrans));

                Paths64 paths64 = new Paths64();
                PolyTree64 polyTree64 = new PolyTree64();

                double tolerance64 = Tolerance * Constants.DefaulDoubleToLongMultiplier;
                bool GExists = (G_PolylineObjects.Count > 0);
                if (GExists)
                {
                    // Gpolylines
                    foreach (ObjectId G_PolylineObjectID in G_PolylineObjects)
                    {
                        Path64 polyline64;
                        // MLINE and polyline ids are turned into integer paths; an object of any
                        // other type fails the Polyline cast.
                        if (G_PolylineObjectID.ObjectClass.DxfName == "MLINE")
                        {
                            polyline64 = ToPath64((Mline)acTrans.GetObject(G_PolylineObjectID, OpenMode.ForRead));
                        }
                        else
                        {
                            polyline64 = ToPath64((Polyline)acTrans.GetObject(G_PolylineObjectID, OpenMode.ForRead), Constants.DefaulDoubleToLongMultiplier);
                        }

                        Paths64 GPaths64 = new Paths64();
                        GPaths64.Add(polyline64);

                        // EndType.Round treats the path as open and buffers it by tolerance64 on
                        // each side, with rounded corners and ends. The final 2 is the miter
                        // limit, which round joins do not use.
                        Paths64 InflatedGPaths64 = Clipper.InflatePaths(GPaths64, tolerance64, JoinType.Round, EndType.Round, 2);
                        paths64.AddRange(InflatedGPaths64);
                    }

                    // A NonZero union merges overlapping buffers into one tree, so each point
                    // needs only one containment test.
                    Clipper.BooleanOp(ClipType.Union, paths64, null, polyTree64, FillRule.NonZero);
                }


                foreach (TopologyPoint2d pnt in MTopologyPoints)
                {
                    bool pntIsOnPolyline = false;

                    // Without G polylines the tree stays empty and every M point is reported.
                    if (GExists)
                        pntIsOnPolyline = pnt.Position64.IsInPolyTree64(polyTree64);

                    if (!pntIsOnPolyline)
                    {
                        ObjectIdCollection objIds = pnt.Position.DrawTopologyErrorMarker(TopologyRules.PointMustBeOnLine, acTrans, CurSpace);
                        TopologyRuleError topologyRuleError = new TopologyRuleError();
                        foreach (ObjectId markerId in objIds)
                            topologyRuleError.ErrorMarker.Add(markerId);

                        topologyRuleError.BadObjects.Add(pnt.ObjectId);
                        BadPoints.Add(topologyRuleError);
                    }
                }

            }


            return BadPoints;

        }



    }

}
