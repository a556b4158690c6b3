/*
 * Static extension methods for AutoCAD drawings: creating or reusing layers, storing string
 * attributes as extended data under registered application names prefixed "KELD_", keeping string
 * lists in Xrecords of the named objects dictionary, and turning polylines and hatch boundaries
 * into point lists with arcs sampled to a chord-height tolerance. Hatch conversion runs
 * Hatch.ToPoint2dList through HatchLoop.ToPoint2dList and
 * CircularArc2d.GetSamplePointsbyTolerance, then orients each ring with IsPositive and
 * IsInPolygon, the latter working on Point64/Path64 integer points. Methods that take a
 * Transaction open every object through it, so the caller starts it and commits it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using GPD = Autodesk.AutoCAD.PlottingServices.PlotConfigManager;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace RenraVo
{
    public static class KELDExtensions
    {
        #region Extensions methods

        /// <summary>
        /// Options are applied only when the layer is created; an existing layer keeps its colour,
        /// linetype, lineweight and description untouched, and only SetCurrent takes effect on it.
        /// </summary>
        public static void SetLayer(this Database db, Transaction acTrans, string Name, short ColorIndex, string Linetype, int LineWeight, string Description, bool SetCurrent)
        {
            LayerTable acLyrTbl = (LayerTable)acTrans.GetObject(db.LayerTableId, OpenMode.ForRead);
            LinetypeTable acLinTbl = (LinetypeTable)acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead);

            LayerTableRecord acLyrTblRec;

            if (acLyrTbl.Has(Name))
            {
                acLyrTblRec = (LayerTableRecord)acTrans.GetObject(acLyrTbl[Name], OpenMode.ForRead);
            }
            else
            {
                acLyrTblRec = new LayerTableRecord();
                acLyrTblRec.Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, ColorIndex);
                acLyrTblRec.LineWeight = (LineWeight)LineWeight;
                acLyrTblRec.Name = Name;
                // An unknown linetype name falls back to "continuous", so acLinTbl[Linetype] below
                // always finds a record.
                if (!acLinTbl.Has(Linetype))
                {
                    Linetype = "continuous";
                }
                acLyrTblRec.LinetypeObjectId = acLinTbl[Linetype];

                // The table was opened ForRead above and must be upgraded before Add.
                acLyrTbl.UpgradeOpen();
                acLyrTbl.Add(acLyrTblRec);
                acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                
                // Assigned after Add and AddNewlyCreatedDBObject, so the record already belongs to
                // the database when its description is written.
                acLyrTblRec.Description = Description;
            }

            if (SetCurrent)
            {
                // ObjectId is valid in both branches, so this works for a found layer as well as a
                // newly added one.
                db.Clayer = acLyrTblRec.ObjectId;
            }
        }

        /// <summary>
        /// Returns the first ASCII string (group 1000) stored under the application "KELD_" +
        /// FieldName, e.g. "KELD_Height" for FieldName "Height"; returns "" when the entity has no
        /// such xdata or it holds no string.
        /// </summary>
        public static string GetXDataValue(this Entity ent, string FieldName)
        {
            string Result = "";

            ResultBuffer _XData = ent.GetXDataForApplication("KELD_" + FieldName);
            if (_XData != null)
            {
                var rbIter = _XData.GetEnumerator();
                while (rbIter.MoveNext())
                {
                    TypedValue tv = rbIter.Current;

                    if (tv.TypeCode == (Int32)DxfCode.ExtendedDataAsciiString)
                    {
                        Result = (string)tv.Value;
                        break;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Same lookup as GetXDataValue for each name; a field with no xdata or no string is left
        /// out of the dictionary rather than mapped to "". A name listed twice that has a value
        /// makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public static Dictionary<string, string> GetXDataValues(this Entity ent, List<string> FieldNames)
        {
            Dictionary<string, string> Results = new Dictionary<string, string>();

            foreach (var FieldName in FieldNames)
            {
                ResultBuffer _XData = ent.GetXDataForApplication("KELD_" + FieldName);
                if (_XData != null)
                {
                    var rbIter = _XData.GetEnumerator();
                    while (rbIter.MoveNext())
                    {
                        TypedValue tv = rbIter.Current;

                        if (tv.TypeCode == (Int32)DxfCode.ExtendedDataAsciiString)
                        {
                            string Result = (string)tv.Value;
                            Results.Add(FieldName, Result);
                            break;
                        }
                    }
                }
            }
            return Results;
        }

        /// <summary>
        /// Writes each data entry as its own xdata application "KELD_" + key holding one 1000
        /// string. Setting Entity.XData replaces only the applications named in the assigned
        /// buffer, so fields stored this way sit side by side. With ClearFromIncompatible, KELD_
        /// fields not defined for the feature that matches the entity's layer name are stripped
        /// first.
        /// </summary>
        public static void AttachXData(this Entity ent, Transaction acTrans, Dictionary<string, string> data, bool ClearFromIncompatible = false)
        {
            if (!ent.IsWriteEnabled)
            {
                // XData cannot be assigned unless the entity is open for write.
                ent.UpgradeOpen();
            }

            if (ClearFromIncompatible)
            {
                if (ent.XData != null)
                {
                        string LayerName = ent.Layer;
                        // Entities on a layer with no feature definition keep all their existing
                        // xdata.
                        if (DwgSubroutines.DataSet.Features.ContainsKey(LayerName))
                        {
                            KELDDataSet.FeatureClass feature = DwgSubroutines.DataSet.Features[LayerName];

                            var rbIter = ent.XData.GetEnumerator();
                            while (rbIter.MoveNext())
                            {
                                TypedValue tv = rbIter.Current;

                                // Group code 1001 marks an application name, i.e. the start of one
                                // application's block inside the xdata.
                                if (tv.TypeCode == 1001)
                                {
                                    string tv_Value = tv.Value.ToString();

                                    if (tv_Value.StartsWith("KELD_"))
                                    {
                                        tv_Value = tv_Value.Substring("KELD_".Length);
                                        // The field name is the application name with the "KELD_"
                                        // prefix removed, e.g. "KELD_Area" is checked as "Area".
                                        if (!feature.ContainsField(tv_Value))
                                        {
                                            // A buffer holding only the application name, with no
                                            // values, deletes that application's xdata from the
                                            // entity.
                                            ent.XData = new ResultBuffer( tv);
                                        }
                                    }
                                }
                            }
  
                        }
                }
            }

            // Opened ForRead and upgraded only when a name actually has to be registered, since
            // xdata can only be attached under a registered application name.
            RegAppTable acRegAppTbl = (RegAppTable)acTrans.GetObject(ent.Database.RegAppTableId, OpenMode.ForRead);
            foreach (string fieldName in data.Keys)
            {
                string data_value = data[fieldName];
                string RegAppName = "KELD_" + fieldName;

                if (!acRegAppTbl.Has(RegAppName))
                {
                    RegAppTableRecord acRegAppTblRec;
                    acRegAppTblRec = new RegAppTableRecord();
                    acRegAppTblRec.Name = RegAppName;

                    if (!acRegAppTbl.IsWriteEnabled)
                    {
                        acRegAppTbl.UpgradeOpen();
                    }
                    acRegAppTbl.Add(acRegAppTblRec);
                    acTrans.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                }

                // Removes any earlier value of this field first, so a later empty value leaves the
                // field absent.
                ent.XData = new ResultBuffer( new TypedValue(1001, RegAppName));
                ResultBuffer rb = new ResultBuffer();
                // An empty string is not written; the field stays removed after the clear above.
                if (data_value.Length > 0)
                {
                    rb.Add(new TypedValue(1001, RegAppName));
                    rb.Add(new TypedValue(1000, data_value));
                    ent.XData = rb;
                }


            }
        }

        /// <summary>
        /// Stores the list in order as DxfCode.Text values of an Xrecord under dicName in the named
        /// objects dictionary; an existing Xrecord has its data replaced wholesale, so the list is
        /// not appended to older values.
        /// </summary>
        public static void WriteDataToNOD(this Database db, Transaction acTrans, string dicName, List<string> data)
        {
            DBDictionary nod = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);

            TypedValue[] tvList = new TypedValue[data.Count];
            // Starts at -1 because the index is incremented before each use, giving slots 0 to
            // Count-1.
            int i = -1;

            foreach (string dat in data)
            {
                i++;
                tvList.SetValue(new TypedValue((int)DxfCode.Text, dat), i);
            }

            if (nod.Contains(dicName))
            {
                Xrecord xrec = (Xrecord)acTrans.GetObject(nod.GetAt(dicName), OpenMode.ForWrite, false);
                xrec.Data = new ResultBuffer(tvList);
            }
            else
            {
                Xrecord xrec = new Xrecord();
                xrec.Data = new ResultBuffer(tvList);
                // SetAt gives the new Xrecord its key and owner before it is registered with the
                // transaction.
                nod.SetAt(dicName, xrec);
                acTrans.AddNewlyCreatedDBObject(xrec, true);
            }
        }

        /// <summary>
        /// Counterpart of WriteDataToNOD: returns every stored value as a string in stored order,
        /// or an empty list when the key is absent or the Xrecord has no data.
        /// </summary>
        public static List<string> ReadDataFromNOD(this Database db, Transaction acTrans, string dicName)
        {
            List<string> res = new List<string>();

            DBDictionary nod = (DBDictionary)acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false);

            if (nod.Contains(dicName))
            {
                Xrecord xrec = (Xrecord)acTrans.GetObject(nod.GetAt(dicName), OpenMode.ForRead, false);
                if (xrec.Data != null)
                {
                    foreach (TypedValue tv in xrec.Data.AsArray())
                    {
                        res.Add(tv.Value.ToString());
                    }

                }

            }
            return res;
        }

        /// <summary>
        /// Picks a point count so that no chord between neighbouring samples deviates from the arc
        /// by more than chordHeightTolerance. Callers treat the returned list as starting at the
        /// arc's start and ending at its end point.
        /// </summary>
        public static List<Point2d> GetSamplePointsbyTolerance(this CircularArc2d arc, double chordHeightTolerance)
        {
            double angularStep;
            double radius = arc.Radius;
            int numberOfPoints;
            if (radius > 0)
            {
                // Central angle whose chord sags by exactly the tolerance: for radius 10 and
                // tolerance 0.002, acos(0.9998) is about 0.02, so the step is about 0.04 rad.
                angularStep = 2 * Math.Acos((radius - chordHeightTolerance) / radius);
                double arcEndFact = arc.EndAngle - arc.StartAngle;

                // Worked case: a quarter arc of about 1.5708 rad over a 0.04 step gives 39.27,
                // truncated to 39 whole steps.
                numberOfPoints = (int)Math.Truncate(arcEndFact / angularStep);
                if (arcEndFact / angularStep - numberOfPoints > 0.00001)
                {
                    // A leftover fraction needs one more segment, so points = steps + 2 (41 in the
                    // example above); an exact fit needs only steps + 1.
                    numberOfPoints = numberOfPoints + 2;
                }
                else
                {
                    numberOfPoints = numberOfPoints + 1;
                }
            }
            else
            {
                // A zero radius gives a single sample instead of dividing by the radius.
                numberOfPoints = 1;
            }

            List<Point2d> points = new List<Point2d>();
            points.AddRange(((Curve2d)arc).GetSamplePoints(numberOfPoints));
            return points;
        }

        /// <summary>
        /// Walks the vertices, adding straight-segment vertices as they are and replacing each
        /// bulged segment with points sampled on its arc. When the polyline is closed and
        /// IfClosedStartEndPointsEquals is set, the first point is repeated at the end, e.g. a
        /// closed square of four vertices yields five points.
        /// </summary>
        public static List<Point2d> ToPoint2dList(this Polyline pline, double chordHeightTolerance, bool IfClosedStartEndPointsEquals)
        {
            List<Point2d> resPoints = new List<Point2d>();
            // Iterate through the polyline segments
            Point2d startPoint = new Point2d(0, 0);

            Point2d pointNof;

            double bulge;

            for (int vertexNumber = 0; vertexNumber < pline.NumberOfVertices; vertexNumber++)
            {
                bulge = pline.GetBulgeAt(vertexNumber);
                Point2d pointVertex = pline.GetPoint2dAt(vertexNumber);
                if (vertexNumber == 0)
                {
                    startPoint = pointVertex;
                }

                if (bulge != 0)
                {
                    // A bulged segment ends at the next vertex, or at the first vertex for the
                    // closing segment of a closed polyline.
                    if (vertexNumber < pline.NumberOfVertices - 1)
                    {
                        pointNof = pline.GetPoint2dAt(vertexNumber + 1);

                    }
                    else if(pline.Closed)
                    {
                        pointNof = startPoint;
                    }
                    else 
                    {
                        // The last vertex of an open polyline has no following segment, so its
                        // bulge is ignored.
                        resPoints.Add(pointVertex);
                        continue;
                    }

                    CircularArc2d arc = new CircularArc2d(pointVertex, pointNof, bulge, false);

                    var samplepoints = arc.GetSamplePointsbyTolerance(chordHeightTolerance);

                    resPoints.AddRange(samplepoints);
                    // The last sample equals the segment's end vertex, which the next iteration
                    // (or the closing step) adds itself; dropping it avoids a duplicate.
                    resPoints.RemoveAt(resPoints.Count - 1);
                }
                else
                {
                    resPoints.Add(pointVertex);
                }
                
                if (vertexNumber == pline.NumberOfVertices-1 && pline.Closed && IfClosedStartEndPointsEquals)
                {
                    resPoints.Add(startPoint);
                }
            }

            return resPoints;
        }

        /// <summary>
        /// Removes consecutive duplicate vertices, and turns an explicit closing vertex equal to
        /// the first into the Closed flag. The polyline must be open for write.
        /// </summary>
        public static void WeedDuplicateVertices(this Polyline pline)
        {
            bool vertexRemoved = true;

            while (vertexRemoved)
            {
                vertexRemoved = false;

                // Recomputed on every pass because each removal shortens the polyline.
                int iLastCorrectVertex = pline.NumberOfVertices - 1;
                int vIndex2 = 0;
                Point2d pt1 = pline.GetPoint2dAt(0);

                for (int vIndex = 0; vIndex <= iLastCorrectVertex; vIndex++)
                {
                    // vIndex2 always stays one ahead of vIndex, pointing at the following vertex.
                    vIndex2++;
                    Point2d pt2;
                    pt2 = pline.GetPoint2dAt(vIndex);
                    if (vIndex < iLastCorrectVertex)
                    {
                        Point2d oNextPoint = pline.GetPoint2dAt(vIndex2);

                        if (oNextPoint.Equals(pt2))
                        {
                            pline.RemoveVertexAt(vIndex2);
                            vertexRemoved = true;
                            // Indices shift after a removal, so the scan restarts from the start
                            // with a fresh pass.
                            break;
                        }
                    }
                    else
                    {
                        // Trace: (0,0),(1,0),(1,0),(1,1),(0,0) loses the repeated (1,0) in the
                        // first pass; in the second pass the last (0,0) matches the first point,
                        // is removed and the polyline is closed, and as vertexRemoved stays false
                        // the loop ends.
                        if (pt2.Equals(pt1))
                        {
                            pline.RemoveVertexAt(vIndex);
                            pline.Closed = true;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Converts one hatch boundary into a closed ring of points, from either its bulge-vertex
        /// form or its curve form. Arcs contribute their samples except the last, which is the next
        /// segment's start; the result always ends on its first point.
        /// </summary>
        public static List<Point2d> ToPoint2dList(this HatchLoop hloop, double chordHeightTolerance)
        {
            List<Point2d> resPoints = new List<Point2d>();
            // Iterate through the polyline segments
            int iLoop = 0;
            if (hloop.IsPolyline)
            {
                BulgeVertexCollection bulgeCol = hloop.Polyline;
                int loopLength = bulgeCol.Count;
                Point2d startPoint = new Point2d();

                foreach (BulgeVertex bulgeVertex in bulgeCol)
                {
                    iLoop++;
                    Point2d pointVertex = bulgeVertex.Vertex;
                    double bulge = bulgeVertex.Bulge;

                    if (iLoop == 1)
                    {
                        startPoint = pointVertex;
                    }

                    if (bulge != 0)
                    {
                        Point2d endpoint;
                        if (iLoop < loopLength)
                        {
                            // iLoop has already been incremented, so it indexes the next vertex;
                            // the last vertex wraps to the first one.
                            endpoint = bulgeCol[iLoop].Vertex;
                        }
                        else
                        { 
                            endpoint=startPoint;
                        }

                        CircularArc2d arc = new CircularArc2d(pointVertex, endpoint, bulge, false);

                        var samplepoints = arc.GetSamplePointsbyTolerance(chordHeightTolerance);

                        // Stops at Count - 2 so the arc's end point, which is the next vertex, is
                        // not added twice.
                        for (int i = 0; i <= samplepoints.Count - 2; i++)
                        {
                            resPoints.Add(samplepoints[i]);
                        }
                    }
                    else
                    {
                        resPoints.Add(pointVertex);
                    }

                }

            }
            else
            {

                Curve2dCollection curveCol = hloop.Curves;
                iLoop = 0;
                int loopLength = curveCol.Count;
                Point2d startPoint = new Point2d();

                foreach (Curve2d curve in curveCol)
                {
                    iLoop++;

                    if (iLoop == 1)
                    {
                        startPoint = curve.StartPoint;
                    }

                    if (curve is CircularArc2d)
                    {

                        List<Point2d> samplepoints=GetSamplePointsbyTolerance((CircularArc2d)curve, chordHeightTolerance);

                        for (int i = 0; i <= samplepoints.Count - 2; i++)
                        {
                            resPoints.Add(samplepoints[i]);
                        }

                        // A loop made of a single arc (a full circle) has no following segment to
                        // supply the end point, so it is kept here.
                        if (loopLength == 1)
                        {
                            resPoints.Add(samplepoints[samplepoints.Count-1]);
                        }

                    }

                    // Line segments contribute only their start point; their end is the next
                    // curve's start. Curves of any other type add no points.
                    if (curve is LineSegment2d)
                    {
                        resPoints.Add(curve.StartPoint);
                    }

                    // After the last curve the first curve's start point is appended to close the
                    // ring.
                    if (iLoop == loopLength)
                    {
                        resPoints.Add(startPoint);
                    }
                }
            }
            
            // Guarantees the closing point when the branches above did not add it, e.g. a polyline
            // loop whose last segment is straight.
            if(resPoints[0]!= resPoints[resPoints.Count - 1])
            {
                resPoints.Add(resPoints[0]);
            }
            return resPoints;
        }

        /// <summary>
        /// Flattens all hatch loops into one point list; parts receives the starting index of each
        /// ring in it. IsPositive is true for counterclockwise rings, so reversing a positive ring
        /// makes it clockwise: outer rings are returned clockwise and rings that fall inside them
        /// counterclockwise. Arcs are sampled with a fixed tolerance of 0.002.
        /// </summary>
        public static List<Point2d> ToPoint2dList(this Hatch H, out int[] parts)
        {
            List<int> ringStarts = new List<int>();

            int LoopCount = H.NumberOfLoops;
            if (LoopCount == 1)
            {
                // With one loop the ring is simply made clockwise and parts is {0}.
                List<Point2d> result = H.GetLoopAt(0).ToPoint2dList(0.002);
                if (result.IsPositive())
                {
                    result.Reverse();
                }

                parts = new int[] { 0 };
                return result;
            }

            List<Point2d> allRingPoints = new List<Point2d>();

            List<Point2d> outerPts = new List<Point2d>();
            bool firstLoop = true;
            bool startPositive = true;

            for (int i = 0; i < LoopCount; i++)
            {
                HatchLoop hloop = H.GetLoopAt(i);
                List<Point2d> loopPts = hloop.ToPoint2dList(0.002);
                bool hatchLoopPointsIsPositive = loopPts.IsPositive();
                bool External = hloop.LoopType.HasFlag(HatchLoopTypes.External);
                bool Outermost = hloop.LoopType.HasFlag(HatchLoopTypes.Outermost);
                bool NotClosed = hloop.LoopType.HasFlag(HatchLoopTypes.NotClosed);

                if (External)
                {
                    if (firstLoop)
                    {
                        // outerPts now refers to the same list as loopPts, so the reversal below
                        // also reverses the ring appended at the end of this iteration.
                        outerPts = loopPts;
                        if (hatchLoopPointsIsPositive)
                        {
                            outerPts.Reverse();
                        }
                        firstLoop = false;
                    }
                    else
                    {
                        // A later external loop lying within the current outer ring is treated as
                        // a hole and made counterclockwise; otherwise it starts a new outer ring,
                        // made clockwise.
                        if(IsInPolygon(loopPts, outerPts))
                        {
                            if (!hatchLoopPointsIsPositive)
                            {
                                loopPts.Reverse();
                            }
                        }
                        else
                        {
                            firstLoop = false;
                            outerPts = loopPts;
                            if (hatchLoopPointsIsPositive)
                            {
                                outerPts.Reverse();
                            }
                        }
                    }

                }
                else
                {
                    if (Outermost)
                    {
                        // An outermost, non-external loop resets firstLoop; it is made clockwise
                        // when flagged NotClosed and counterclockwise otherwise.
                        firstLoop = true;
                        if (NotClosed)
                        {
                            if (hatchLoopPointsIsPositive)
                            {
                                loopPts.Reverse();
                            }
                        }
                        else
                        {
                            if (!hatchLoopPointsIsPositive)
                            {
                                loopPts.Reverse();
                            }
                        }

                    }
                    else
                    {
                        // Other loops alternate orientation in the order they appear: clockwise,
                        // then counterclockwise, then clockwise again, tracked by startPositive.
                        if (startPositive)
                        {
                            if (hatchLoopPointsIsPositive)
                            {
                                loopPts.Reverse();
                            }
                            startPositive = false;
                        }
                        else
                        {
                            if (!hatchLoopPointsIsPositive)
                            {

                                loopPts.Reverse();
                            }
                            startPositive = true;
                        }
                    }
                }


                if (i == 0)
                {
                    ringStarts.Add(0);
                }
                else
                {
                    // Records where this ring begins, e.g. loops of 5 and 9 points give parts {0,
                    // 5} over 14 points.
                    ringStarts.Add(allRingPoints.Count);
                }
                allRingPoints.AddRange(loopPts);
            }
            parts = ringStarts.ToArray();
            return allRingPoints;
        }

        /// <summary>
        /// Signed area by the trapezoid form of the shoelace formula; a result of zero or more
        /// returns true. Trace for (0,0),(1,0),(1,1),(0,1): only the edge from (1,1) to (0,1)
        /// contributes (1+1)*(1-0) = 2, halved to area 1, so this counterclockwise square is
        /// positive.
        /// </summary>
        public static bool IsPositive(this List<Point2d> polygon)
        {
            double result = 0;
            // https://mathworld.wolfram.com/PolygonArea.html
            // https://en.wikipedia.org/wiki/Shoelace_formula
            // https://en.wikipedia.org/wiki/Curve_orientation#Orientation_of_a_simple_polygon
            int count = polygon.Count;
            if (count < 3)
            {
                result = 0;
            }

            // Starting from the last point makes the closing edge part of the sum; a ring that
            // already repeats its first point adds a zero-length edge that contributes nothing.
            Point2d prevPt = polygon[count - 1];
            foreach (Point2d pt in polygon)
            {
                result += (prevPt.Y + pt.Y) * (prevPt.X - pt.X);
                prevPt = pt;
            }
            result *= 0.5;

            return result >= 0;
        }

        /// <summary>
        /// True when no vertex of polygon lies outside testPolygon; vertices exactly on its
        /// boundary count as inside. Only vertices are tested, not the edges between them.
        /// </summary>
        public static bool IsInPolygon(this List<Point2d> polygon, List<Point2d> testPolygon)
        {
            Path64 testPolygon64 = testPolygon.ToPath64();

            foreach (var p in polygon.ToPath64())
            {
                if (PointInPolygon(p, testPolygon64) == PointInPolygonResult.IsOutside)
                {
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// Converts to integer points through the Point64(double, double) constructor, scaling by
        /// one million, so comparisons in PointInPolygon are exact.
        /// </summary>
        public static Path64 ToPath64(this List<Point2d> points)
        {
            Path64 result = new Path64(points.Count);
            foreach (Point2d pt2d in points)
            {
                result.Add(new Point64(pt2d.X, pt2d.Y));
            }

            return result;
        }

        /// <summary>
        /// Returns the block the user is drawing in, opened with mode. On a layout it switches to
        /// model space, opened ForWrite whatever mode was requested, when the editor's current
        /// viewport is not the layout's paper space viewport. The editor is the active document's,
        /// so db should be that document's database.
        /// </summary>
        public static BlockTableRecord GetCurrentSpace(this Database db, Transaction acTrans, OpenMode mode)
        {
            BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // Open Model space or the active Paper space viewport.
            BlockTableRecord curSpace = (BlockTableRecord)acTrans.GetObject(db.CurrentSpaceId, mode);
            //модельное, и не модельное пространство изменяется, не только при смене вкладок, но и, даже, при сворачивании плоттера. На случай, без вкладок, подобных этой, например на подложках, делаем ещё, отдельную проверку.
            if (db.TileMode == false)
            {
                if ((db.PaperSpaceVportId != ObjectId.Null) && (ed.CurrentViewportObjectId != db.PaperSpaceVportId))

                    curSpace = (BlockTableRecord)acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
            }

            return curSpace;
        }

        /// <summary>
        /// Replaces pline with a curve-fitted copy: converted to a Polyline2d, fitted, converted
        /// back into a new Polyline added to CurSpace, and the original erased. pline and CurSpace
        /// must be open for write, and the returned entity has a new ObjectId.
        /// </summary>
        public static Polyline ToFitPolyline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            Polyline pline2 = new Polyline();
            // false keeps the original's identity out of the temporary Polyline2d, which never
            // joins the database and is disposed right after use.
            Polyline2d polyline2d = pline.ConvertTo(false);

            polyline2d.CurveFit();

            pline2.ConvertFrom(polyline2d, false);
            polyline2d.Dispose();
            CurSpace.AppendEntity(pline2);

            acTrans.AddNewlyCreatedDBObject(pline2, true);

            pline.Erase();
            return pline2;
        }

        #endregion

        #region Clipper
        /// <summary>
        /// Z component of (pt2 - pt1) × (pt3 - pt2): positive when pt3 turns left of pt1→pt2,
        /// negative when right, zero when collinear. Each product is computed in double so long
        /// coordinates cannot overflow. Example: (0,0),(1,0),(1,1) gives 1*1 - 0*0 = 1.
        /// </summary>
        public static double CrossProduct(Point64 pt1, Point64 pt2, Point64 pt3)
        {
            return (double)(pt2.X - pt1.X) * (pt3.Y - pt2.Y) - (double)(pt2.Y - pt1.Y) * (pt3.X - pt2.X);
        }

        /// <summary>
        /// Even-odd test: walks the vertices once, noting each time the outline passes from one
        /// side of pt's horizontal line to the other, and flips val for every such crossing left of
        /// pt. A vertex or edge through pt returns IsOn.
        /// </summary>
        public static PointInPolygonResult PointInPolygon(Point64 pt, Path64 polygon)
        {
            int len = polygon.Count, cnt = 0, i = 0;
            // Fewer than three vertices cannot enclose anything.
            if (len < 3) return PointInPolygonResult.IsOutside;
            while (i < len && polygon[i].Y == pt.Y) i++;
            // i is the first vertex not on pt's horizontal line; if every vertex lies on it the
            // polygon has no area there and pt is reported outside.
            if (i == len) return PointInPolygonResult.IsOutside;
            double d;
            // "Above" here means a smaller Y than pt.
            bool isAbovePt = polygon[i].Y < pt.Y, startingAbove = isAbovePt;
            int val = 0, end1 = i + 1, end2 = len;
            while (true)
            {
                // The scan first runs from i+1 to the end, then wraps once to cover 0 up to i; the
                // loop ends when both ranges are exhausted.
                if (end1 == end2)
                {
                    if (end2 == 0 || i == 0) break;
                    end2 = i; end1 = 0;
                }
                if (isAbovePt)  // step up until we start to descend below the pt ...
                {
                    for (; end1 < end2 && polygon[end1].Y < pt.Y; end1++) ;
                    if (end1 == end2) continue;
                }
                else   // step down until we start to ascend above the pt ...
                {
                    for (; end1 < end2 && polygon[end1].Y > pt.Y; end1++) ;
                    if (end1 == end2) continue;
                }
                Point64 curr = polygon[end1], prev;
                if (end1 > 0) prev = polygon[end1 - 1];
                else prev = polygon[len - 1];
                // A vertex on pt's line is IsOn when it is pt itself or when a horizontal edge to
                // it spans pt's X; otherwise it is stepped over without counting a crossing.
                if (curr.Y == pt.Y)
                {
                    if (curr.X == pt.X || (curr.Y == prev.Y &&
                         ((pt.X < prev.X) != (pt.X < curr.X))))
                        return PointInPolygonResult.IsOn;
                    end1++;
                    if (end1 == i) break;
                    continue;
                }
                // Both ends right of pt: the crossing is to the right and does not count.
                if (pt.X < curr.X && pt.X < prev.X)
                {
                    // we're only interested in edges crossing on the left
                }
                else if (pt.X > prev.X && pt.X > curr.X)
                    val = 1 - val; // toggle val
                else
                {
                    // The edge straddles pt's X, so the side of pt relative to prev→curr decides
                    // whether the crossing is left; zero means pt is on the edge.
                    d = CrossProduct(prev, curr, pt);
                    if (d == 0) return PointInPolygonResult.IsOn;
                    if ((d < 0) == isAbovePt) val = 1 - val;
                }
                isAbovePt = !isAbovePt;
                end1++;
            }
            // Ending on the other side from where the scan began means one edge, around the wrap
            // point, still crosses and has not been counted.
            if (isAbovePt != startingAbove)
            {
                if (end1 == len) end1 = 0;
                if (end1 == 0)
                    d = CrossProduct(polygon[len - 1], polygon[0], pt);
                else
                    d = CrossProduct(polygon[end1 - 1], polygon[end1], pt);
                if (d == 0) return PointInPolygonResult.IsOn;
                if ((d < 0) == isAbovePt) val = 1 - val;
            }
            if (val == 0) return PointInPolygonResult.IsOutside;
            else return PointInPolygonResult.IsInside;
        }

        /// <summary>
        /// Values are IsOn = 0, IsInside = 1 and IsOutside = 2; the shown code only compares
        /// results for equality.
        /// </summary>
        [Flags]
        public enum PointInPolygonResult { IsOn, IsInside, IsOutside };

        /// <summary>
        /// Integer point used by the point-in-polygon test; equality is exact on the scaled
        /// coordinates.
        /// </summary>
        public struct Point64
        {
            public long X;
            public long Y;

            /// <summary>
            /// Takes already-scaled values; the + and - operators use it so their results are not
            /// scaled a second time.
            /// </summary>
            public Point64(long x, long y)
            {
                X = x; Y = y;
            }
            /// <summary>
            /// Keeps six decimal places, rounding halves away from zero: 3.1415926 becomes
            /// 3141592.6 and then 3141593.
            /// </summary>
            public Point64(double x, double y)
            {
                X = (long)Math.Round(x * 1000000, MidpointRounding.AwayFromZero);
                Y = (long)Math.Round(y * 1000000, MidpointRounding.AwayFromZero);
            }

            public static bool operator ==(Point64 lhs, Point64 rhs)
            {
                return lhs.X == rhs.X && lhs.Y == rhs.Y;
            }

            public static bool operator !=(Point64 lhs, Point64 rhs)
            {
                return lhs.X != rhs.X || lhs.Y != rhs.Y;
            }

            public static Point64 operator +(Point64 lhs, Point64 rhs)
            {
                return new Point64(lhs.X + rhs.X, lhs.Y + rhs.Y);
            }

            public static Point64 operator -(Point64 lhs, Point64 rhs)
            {
                return new Point64(lhs.X - rhs.X, lhs.Y - rhs.Y);
            }

            public override bool Equals(object obj)
            {
                if (obj == null || !(obj is Point64)) return false;
                Point64 other = (Point64)obj;
                return X == other.X && Y == other.Y;
            }

            /// <summary>
            /// Equal coordinates produce the same concatenated text and hence the same hash,
            /// consistent with Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return (X.ToString() + Y.ToString()).GetHashCode();
            }
        }

        /// <summary>
        /// Ordered point list in Point64 units; the first point is not repeated at the end.
        /// </summary>
        public class Path64 : List<Point64>
        {
            public Path64() : base() { }
            public Path64(int capacity = 0) : base(capacity) { }
            public Path64(IEnumerable<Point64> path) : base(path) { }

            /// <summary>
            /// Joins the points with ", " and trims the final separator; an empty path gives "".
            /// </summary>
            public override string ToString()
            {
                string result = "";
                foreach (Point64 p in this)
                    result = result + p.ToString() + ", ";
                if (result != "") result = result.Remove(result.Length - 2);
                return result;
            }
        }

        #endregion


        #region General extensions

        /// <summary>
        /// Fixed-point text in the invariant culture, so the decimal separator is always '.':
        /// 3.14159 gives "3.14", and with 0 digits gives "3".
        /// </summary>
        public static string AsString(this double value, int digitsAfterDecimal = 2)
        {
            return value.ToString("F" + digitsAfterDecimal.ToString(),System.Globalization.CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
