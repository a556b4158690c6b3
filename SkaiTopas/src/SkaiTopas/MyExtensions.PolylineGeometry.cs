/*
 * Extension methods for AutoCAD geometry. They turn polylines, multilines and hatch loops into
 * point lists, test whether a point lies on an entity, pick readable text angles and sheet codes,
 * and convert between polylines and multilines. Arcs are flattened through
 * GetSamplePointsbyTolerance, which ToPoints2d, RemoveBulges, ToPoint2dList and
 * ToPoint3dCollection all call. The fit-no-bulges chain runs in a fixed order: IsFitNoBulges
 * checks for a marker entry, ToFitPolyline makes a curve-fitted copy and erases the source,
 * RemoveBulges replaces the fitted arcs with short straight runs, and SetIsFitNoBulges writes the
 * marker. Methods that append entities need an active transaction and a space that is open for
 * write.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Clipper2Lib;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Rotates a list so that element `offset` comes first, and keeps a closed ring closed. For
        /// [A,B,C,A] with offset 1, the duplicate end is stripped to give [A,B,C], then [B,C,A],
        /// then [B,C,A,B]. A list with zero or one element returns a new empty list. Too large an
        /// offset leaves the order unchanged, because Skip yields nothing and Take yields
        /// everything.
        /// </summary>
        public static List<T> Rotate<T>(this List<T> list, int offset)
        {
            List<T> temp = new List<T>();
            if (list.Count > 1)
            {
                bool Circle = false;
                if (list[0].Equals(list[list.Count - 1]))
                {
                    Circle = true;
                }
                if (Circle)
                {
                    // This removes the element from the caller's list itself, not from a copy.
                    list.RemoveAt(list.Count - 1);
                }
                temp = list.Skip(offset).Concat(list.Take(offset)).ToList();
                if (Circle)
                {
                    temp.Add(temp[0]);
                }
            }
            return temp;
        }

        /// <summary>
        /// Sums the XY lengths of the consecutive legs from startIndex up to endIndex, with Z
        /// ignored. Points (0,0), (3,4), (3,10) with indices 0 to 2 give 5 + 6 = 11. If endIndex is
        /// out of range or startIndex is not below endIndex, the result is 0.
        /// </summary>
        public static double GetDistance2d(this Point3dCollection p3dColl, int startIndex, int endIndex)
        {
            double result = 0;
            if (endIndex < p3dColl.Count && startIndex < endIndex)
            {
                for (int i = startIndex + 1; i <= endIndex; i++)
                {
                    result += p3dColl[i].ToPoint2d().GetDistanceTo(p3dColl[i - 1].ToPoint2d());
                }
            }
            return result;
        }

        /// <summary>
        /// Maps each index k of this collection to the first point of G_p3dColl that lies within
        /// tolerance of it in XY. The stored value is G's own point, so its Z is kept. Indices with
        /// no match get no entry.
        /// </summary>
        public static Dictionary<int, Point3d> GetIntersectionBy2D(this Point3dCollection M_p3dColl, Point3dCollection G_p3dColl, double tolerance = 0.02)
        {
            Dictionary<int, Point3d> resultDict = new Dictionary<int, Point3d>();
            for (int k = 0; k < M_p3dColl.Count; k++)
            {
                var point_on_pline = M_p3dColl[k].ToPoint2d();
                foreach (Point3d pnt_on_srv in G_p3dColl)
                {
                    var servicepoint = pnt_on_srv.ToPoint2d();
                    if (point_on_pline.GetDistanceTo(servicepoint) <= tolerance)
                    {
                        resultDict.Add(k, pnt_on_srv);
                        // Stopping at the first match keeps one entry per k, so Add cannot hit a
                        // duplicate key.
                        break;
                    }
                }
            }
            return resultDict;
        }

        /// <summary>
        /// ToArray is row-major, so elements 0, 4, 5 and 10 are m00, m10, m11 and m22. The matrix
        /// is read as a rotation about Z times a scale. For a scale of 2 and no rotation, rot is 0
        /// and scaleX, scaleY and scaleZ are all 2, so the result is true. The three scales are
        /// compared with exact equality and no tolerance.
        /// </summary>
        public static bool IsUniformlyScaled(this Matrix3d mat)
        {
            bool isUniformlyScaled = false;
            double[] mArray = mat.ToArray();
            double rot = Math.Atan(mArray[4] / mArray[0]);
            double scaleX = mArray[0] / Math.Cos(rot);
            double scaleY = mArray[5] / Math.Cos(rot);
            double scaleZ = mArray[10];
            if (scaleX == scaleY && scaleX == scaleZ)
            {
                isUniformlyScaled = true;
            }
            return isUniformlyScaled;
        }

        /// <summary>
        /// Takes an angle in radians from the X axis. (1,1) at angle 0 and distance 5 gives (6,1).
        /// </summary>
        public static Point2d GetPolarPoint(this Point2d pPt, double dAng, double dDist)
        {
            return new Point2d(pPt.X + dDist * Math.Cos(dAng), pPt.Y + dDist * Math.Sin(dAng));
        }

        public static Point3d ToPoint3d(this Point2d p2d, double z = 0)
        {
            return new Point3d(p2d.X, p2d.Y, z);
        }
        public static Point2d ToPoint2d(this Point3d p3d)
        {
            return new Point2d(p3d.X, p3d.Y);
        }

        /// <summary>
        /// Tests each arc or line segment in 3D with the given tolerance and stops at the first
        /// hit. Segments of other types return null and are skipped.
        /// </summary>
        public static bool IsOnPolyline(this Point3d pt, Polyline pl, Tolerance t)
        {
            bool OnPolyline = false;
            for (int i = 0; i <= pl.NumberOfVertices - 1; i++)
            {
                Curve3d segment = null;
                SegmentType segmentType = pl.GetSegmentType(i);
                if (segmentType == SegmentType.Arc)
                {
                    segment = pl.GetArcSegmentAt(i);
                }
                else if (segmentType == SegmentType.Line)
                {
                    segment = pl.GetLineSegmentAt(i);
                }
                if (segment != null)
                {
                    OnPolyline = segment.IsOn(pt, t);
                    // Each Curve3d is built fresh for the test, so it is disposed here straight
                    // after use.
                    segment.Dispose();
                    if (OnPolyline) { break; }
                }
            }
            return OnPolyline;
        }

        /// <summary>
        /// Same walk as the Point3d overload. The 2D point is lifted to Z = 0 first, so it is
        /// compared with the segments' 3D positions.
        /// </summary>
        public static bool IsOnPolyline(this Point2d pt, Polyline pl, Tolerance t)
        {
            bool OnPolyline = false;
            for (int i = 0; i <= pl.NumberOfVertices - 1; i++)
            {
                Curve3d segment = null;
                SegmentType segmentType = pl.GetSegmentType(i);
                if (segmentType == SegmentType.Arc)
                {
                    segment = pl.GetArcSegmentAt(i);
                }
                else if (segmentType == SegmentType.Line)
                {
                    segment = pl.GetLineSegmentAt(i);
                }
                if (segment != null)
                {
                    OnPolyline = segment.IsOn(pt.ToPoint3d(), t);
                    segment.Dispose();
                    if (OnPolyline) { break; }
                }
            }
            return OnPolyline;
        }



        /// <summary>
        /// Multiline segments are straight, so each pair of consecutive vertices is tested as a
        /// LineSegment3d. When j passes the last index, that pass does nothing.
        /// </summary>
        public static bool IsOnMultiLine(this Point3d pt, Mline ml, Tolerance t)
        {
            bool OnMultiLine = false;
            int verticesCount = ml.NumberOfVertices;
            Point3d startVertice = ml.VertexAt(0);
            Point3d lastVertice = ml.VertexAt(verticesCount - 1);
            bool firstEqualsLast = startVertice.Equals(lastVertice);
            for (int i = 0; i <= verticesCount - 1; i++)
            {
                int j = i + 1;
                if (j <= verticesCount - 1)
                {
                    var line = new LineSegment3d(ml.VertexAt(i), ml.VertexAt(j));
                    OnMultiLine = line.IsOn(pt, t);
                    line.Dispose();
                    if (OnMultiLine) { break; }
                }
            }
            // A closed multiline whose end vertex differs from its start also has a closing leg,
            // and it is tested only when no earlier leg matched.
            if (ml.IsClosed && !OnMultiLine && !firstEqualsLast)
            {
                var line = new LineSegment3d(startVertice, lastVertice);
                OnMultiLine = line.IsOn(pt, t);
                line.Dispose();
            }
            return OnMultiLine;
        }

        /// <summary>
        /// Scales the hatch loops to Clipper integer paths with
        /// Constants.DefaulDoubleToLongMultiplier. Each path is offset by Tolerance (scaled the
        /// same way) with round joins. The point is then tested against the scaled result, which
        /// keeps both sides in the same integer units.
        /// </summary>
        public static bool IsOnHatch(this Point3d pt, Hatch h, double Tolerance)
        {
            var plPaths = Clipper.InflatePaths(h.ToPaths64(Constants.DefaulDoubleToLongMultiplier, false), Tolerance * Constants.DefaulDoubleToLongMultiplier, JoinType.Round, EndType.Polygon, 2);

            var solution = new PolyTree64();
            // A NonZero union merges the inflated loops where they overlap into one PolyTree64
            // before the point test.
            Clipper.BooleanOp(ClipType.Union, plPaths, null, solution, FillRule.NonZero);
            return pt.ToPoint64(Constants.DefaulDoubleToLongMultiplier).IsInPolyTree64(solution);
        }

        /// <summary>
        /// Builds a sheet code from a 5000 by 5000 grid whose origin is X 200000, Y 5900000, then
        /// splits the cell into digit by digit sub-sheets. For example, with Ltscale 1, X 213700
        /// and Y 5914800, the cell is 2/2 and the remainders are 3700 and 4800. Then n_YX = 10 - 9
        /// = 1, n_XY = 10 - (7 + 1) = 2, and n_XYx = 1*10 - 2 = 8. The code is "2/2-008", or
        /// "22008" in integer style.
        /// </summary>
        public static string Nomenklatura(this Point3d pt, double Ltscale, bool IntegerStyle = false)
        {
            double y = pt.Y;
            double x = pt.X;
            int digit = 20;
            string format = "0000";
            int nXY = (int)Math.Truncate((x - 200000) / 5000);
            int nYX = (int)Math.Truncate((y - 5900000) / 5000);
            y = Math.Truncate(y - (nYX * 5000 + 5900000));
            x = Math.Truncate(x - (nXY * 5000 + 200000));
            // The double is matched exactly. Ltscale 10 and any unlisted value keep the defaults
            // of 20 and "0000", and for 10 only the cell numbers are returned.
            switch (Ltscale)
            {
                case 0.5:
                    digit = 20;
                    format = "0000";
                    break;

                case 1:
                    digit = 10;
                    format = "000";
                    break;

                case 2:
                    digit = 5;
                    format = "00";
                    break;

                case 5:
                    digit = 2;
                    format = "0";
                    break;
            }
            // 5000 / digit is integer division, and for every listed digit it divides evenly (250,
            // 500, 1000, 2500). Rows are counted from the top of the cell starting at 1.
            int n_YX = digit - (int)Math.Truncate(y / (5000 / digit));
            // Columns are counted from the right starting at 0, so n_YX * digit - n_XY numbers the
            // sub-sheets from 1 at the top left, left to right, then row by row downward.
            int n_XY = digit - ((int)Math.Truncate(x / (5000 / digit)) + 1);
            int n_XYx = n_YX * digit - n_XY;
            if (IntegerStyle)
            {
                if (Ltscale == 10)
                {
                    return nXY.ToString() + nYX.ToString();
                }
                else
                {
                    return nXY.ToString() + nYX.ToString() + n_XYx.ToString(format);
                }
            }
            else
            {
                if (Ltscale == 10)
                {
                    return nXY.ToString() + "/" + nYX.ToString();
                }
                else
                {
                    return nXY.ToString() + "/" + nYX.ToString() + "-" + n_XYx.ToString(format);
                }
            }
        }

        /// <summary>
        /// Takes the XY direction of the chord from start point to end point, in [0, 2π), and turns
        /// it so that text stays upright. Angles in (π/2, π) gain π, so 135° becomes 315°. Angles
        /// in [π, 3π/2) lose π, so 200° becomes 20°. All other angles, including exactly 90°, are
        /// kept.
        /// </summary>
        public static double GetAnnotationRotation(this Curve3d seg)
        {
            double Rot = 0;
            Vector2d vec2 = new Vector2d(seg.EndPoint.X - seg.StartPoint.X, seg.EndPoint.Y - seg.StartPoint.Y);
            Rot = vec2.Angle;
            if (Rot > Math.PI / 2)
            {
                if (Rot < Math.PI)
                {
                    Rot += Math.PI;
                }
                // After the first branch the angle is above 3π/2, so this branch can only fire for
                // angles that were already in [π, 3π/2).
                if (Rot >= Math.PI && Rot < 3 * Math.PI / 2)
                {
                    Rot -= Math.PI;
                }
            }
            return Rot;
        }

        /// <summary>
        /// Returns a planar vector of the given length at the given angle in radians, with Z fixed
        /// at 0. Angle π/2 and distance 3 give roughly (0, 3, 0), since cos(π/2) is only about
        /// 6e-17 in floating point.
        /// </summary>
        public static Vector3d GetVector3dByAngleAndDistance_z0(this Point3d pt, double angle, double distance)
        {
            Vector3d vector = new Vector3d(0, 0, 0);

            double newXCoord = Math.Cos(angle) * distance;
            double newYCoord = Math.Sin(angle)* distance;

            vector = new Vector3d(newXCoord, newYCoord, 0);
            return vector;
        }

        /// <summary>
        /// Same angle choice as the overload above. segmentangle2D returns the raw chord angle, and
        /// rotated180 tells whether a half turn was applied.
        /// </summary>
        public static double GetAnnotationRotation(this Curve3d seg, out bool rotated180, out double segmentangle2D)
        {
            double Rot = 0;
            rotated180 = false;
            Vector2d vec2 = new Vector2d(seg.EndPoint.X - seg.StartPoint.X, seg.EndPoint.Y - seg.StartPoint.Y);
            Rot = vec2.Angle;
            segmentangle2D = Rot;
            if (Rot > Math.PI / 2)
            {
                if (Rot < Math.PI)
                {
                    Rot += Math.PI;
                    rotated180 = true;
                }
                if (Rot >= Math.PI && Rot < 3 * Math.PI / 2)
                {
                    Rot -= Math.PI;
                    rotated180 = true;
                }
            }
            return Rot;
        }

        /// <summary>
        /// 2·acos((R−h)/R) is the angle whose chord sits exactly h below the arc. The arc's
        /// EndAngle is split by it: the whole count of steps, plus 2 when there is a remainder or
        /// plus 1 when it divides exactly. For R = 10 and h = 0.02 the step is about 0.1265 rad, so
        /// a π/2 arc gives 12.42, which becomes 14 points and 13 intervals. A radius of zero or
        /// less yields a single point.
        /// </summary>
        public static List<Point2d> GetSamplePointsbyTolerance(this CircularArc2d arc, double chordHeightTolerance)
        {
            double Rad = arc.Radius;
            double stepAngle;
            int numSamplePoints;
            if (Rad > 0)
            {
                stepAngle = 2 * Math.Acos((Rad - chordHeightTolerance) / Rad);
                double arcAngle = arc.EndAngle;
                numSamplePoints = (int)Math.Truncate(arcAngle / stepAngle);
                if ((arcAngle / stepAngle - numSamplePoints) > 0.00001) { numSamplePoints += 2; } else { numSamplePoints += 1; }
            }
            else
            {
                numSamplePoints = 1;
            }
            return arc.GetSamplePoints(numSamplePoints).ToList();
        }

        /// <summary>
        /// Turns a hatch loop into a point ring, sampling any arcs to the chord-height tolerance.
        /// </summary>
        public static List<Point2d> ToPoints2d(this HatchLoop hloop, double chordHeightTolerance)
        {
            List<Point2d> hlp2d = new List<Point2d>();
            int j = 0;
            List<Point2d> arcPoints;
            if (hloop.IsPolyline)
            {
                BulgeVertexCollection pBVC = hloop.Polyline;
                int vertexCount = pBVC.Count;
                Point2d pnt11_p = new Point2d();
                foreach (BulgeVertex bv in pBVC)
                {
                    j++;
                    Point2d pnt10 = bv.Vertex;
                    double Bulge = bv.Bulge;
                    if (j == 1)
                    {
                        pnt11_p = pnt10;
                    }
                    if (Bulge != 0)
                    {
                        Point2d pnt11;
                        // j was already incremented, so pBVC[j] is the next vertex. For the last
                        // vertex the arc wraps back to the first one, saved in pnt11_p.
                        if (j < vertexCount)
                        {
                            pnt11 = pBVC[j].Vertex;
                        }
                        else
                        {
                            pnt11 = pnt11_p;
                        }
                        var arc = new CircularArc2d(pnt10, pnt11, Bulge, false);
                        arcPoints = arc.GetSamplePointsbyTolerance(chordHeightTolerance);
                        // The last sample is the next vertex, which the next iteration adds, so it
                        // is skipped here to avoid a repeat.
                        for (int i = 0; i <= arcPoints.Count - 2; i++)
                        {
                            hlp2d.Add(arcPoints[i]);
                        }
                    }
                    else
                    {
                        hlp2d.Add(pnt10);
                    }
                }
            }
            else
            {
                Curve2dCollection crvs = hloop.Curves;
                j = 0;
                foreach (Curve2d crv in crvs)
                {
                    j++;
                    if (crv is CircularArc2d)
                    {
                        arcPoints = ((CircularArc2d)crv).GetSamplePointsbyTolerance(chordHeightTolerance);
                        for (int i = 0; i <= arcPoints.Count - 2; i++)
                        {
                            hlp2d.Add(arcPoints[i]);
                        }
                        // A loop made of a single arc also gets its last sample, and the end point
                        // is then appended below as for every final curve.
                        if (crvs.Count == 1)
                        {
                            hlp2d.Add(arcPoints[arcPoints.Count - 1]);
                        }
                    }
                    if (crv is LineSegment2d)
                    {
                        hlp2d.Add(crv.StartPoint);
                    }
                    // Line segments only add their start point. The end point of the final curve
                    // closes the list.
                    if (j == crvs.Count)
                    {
                        hlp2d.Add(crv.EndPoint);
                    }
                }
            }
            // Loops flagged NotClosed get their first point appended, unless it already ends the
            // list.
            if (hloop.LoopType.HasFlag(HatchLoopTypes.NotClosed))
            {
                if (!hlp2d[0].Equals(hlp2d[hlp2d.Count - 1]))
                {
                    hlp2d.Add(hlp2d[0]);
                }
            }
            return hlp2d;
        }

        /// <summary>
        /// Returns true when bit 1 of the loop type is set, or when the value is below 16. It
        /// returns false only for even values of 16 or more. For example, 2 gives true, 17 gives
        /// true and 18 gives false.
        /// </summary>
        public static bool IsExternal(this Autodesk.AutoCAD.DatabaseServices.HatchLoop hloop)
        {
            int i = (int)hloop.LoopType;
            int flg2_ = i % 2;
            if (flg2_ != 0 || (i < 16 && flg2_ == 0)) { return true; } else { return false; }
        }

        /// <summary>
        /// Builds a detached polyline that is not added to any database, so the caller owns it.
        /// Vertex Z is dropped, bulges and widths are zero, and closure, color index, lineweight,
        /// linetype scale and layer are copied.
        /// </summary>
        public static Polyline ToPolyline(this Mline mline)
        {
            Polyline pline = new Polyline();
            int numMlineVertices = mline.NumberOfVertices;
            for (int i = 0; i <= numMlineVertices - 1; i++)
            {
                Point3d vertex3d = mline.VertexAt(i);
                Point2d vertex2d = new Point2d(vertex3d.X, vertex3d.Y);
                pline.AddVertexAt(i, vertex2d, 0, 0, 0);
            }
            pline.Closed = mline.IsClosed;
            pline.ColorIndex = mline.ColorIndex;
            pline.LineWeight = mline.LineWeight;
            pline.LinetypeScale = mline.LinetypeScale;
            pline.Layer = mline.Layer;
            return pline;
        }

        /// <summary>
        /// Copies only the vertices' XY, the closure and the linetype scale. It appends the
        /// polyline to CurSpace and registers it with acTrans, so CurSpace must be open for write.
        /// </summary>
        public static Polyline ToPolyline(this Mline mline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            Polyline pline = new Polyline();
            pline.LinetypeScale = mline.LinetypeScale;
            int numMlineVertices = mline.NumberOfVertices;
            for (int i = 0; i <= numMlineVertices - 1; i++)
            {
                Point3d vertex3d = mline.VertexAt(i);
                Point2d vertex2d = new Point2d(vertex3d.X, vertex3d.Y);
                pline.AddVertexAt(i, vertex2d, 0, 0, 0);
            }
            pline.Closed = mline.IsClosed;
            CurSpace.AppendEntity(pline);
            acTrans.AddNewlyCreatedDBObject(pline, true);
            return pline;
        }

        /// <summary>
        /// Copies normal, scale, linetype scale and vertices into a new multiline whose style is
        /// looked up by name. IsClosed is set only after all segments are appended.
        /// </summary>
        public static Mline ToNewMline(this Mline mline, Transaction acTrans, BlockTableRecord CurSpace, string MultiLineStyle)
        {
            Mline nMline = new Mline();
            nMline.Style = GetMlineStyle(mline.Database, acTrans, MultiLineStyle);
            nMline.Normal = mline.Normal;
            nMline.Scale = mline.Scale;
            nMline.LinetypeScale = mline.LinetypeScale;
            int numMlineVertices = mline.NumberOfVertices;
            for (int i = 0; i <= numMlineVertices - 1; i++)
            {
                Point3d vertex = mline.VertexAt(i);
                nMline.AppendSegment(vertex);
            }
            nMline.IsClosed = mline.IsClosed;
            CurSpace.AppendEntity(nMline);
            acTrans.AddNewlyCreatedDBObject(nMline, true);
            return nMline;
        }

        /// <summary>
        /// Only vertex positions are carried over, so bulged segments become straight legs.
        /// pline.Id.Database means the polyline must already be in a database.
        /// </summary>
        public static Mline ToMultiline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace, string MultiLineStyle)
        {
            Mline mline = new Mline();
            Database dwg = pline.Id.Database;
            mline.Style = GetMlineStyle(dwg, acTrans, MultiLineStyle);
            mline.Normal = pline.Normal;
            // The width is the polyline's linetype scale times the drawing's; for example, 0.5 × 2
            // gives 1.
            mline.Scale = pline.LinetypeScale * dwg.Ltscale;
            mline.LinetypeScale = pline.LinetypeScale;
            int numPlineVertices = pline.NumberOfVertices;
            for (int i = 0; i <= numPlineVertices - 1; i++)
            {
                Point3d vertex = pline.GetPoint3dAt(i);
                mline.AppendSegment(vertex);
            }
            mline.IsClosed = pline.Closed;
            CurSpace.AppendEntity(mline);
            acTrans.AddNewlyCreatedDBObject(mline, true);
            return mline;
        }

        /// <summary>
        /// The marker lets repeat calls skip polylines that were already fitted and flattened. The
        /// 0.02 is the chord-height tolerance used for flattening.
        /// </summary>
        public static void ToFitNoBulgesPolyline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            if (!pline.IsFitNoBulges(acTrans))
            {
                Polyline acPline = pline.ToFitPolyline(acTrans, CurSpace);
                acPline.RemoveBulges(0.02);
                // ToFitPolyline has already erased pline.
                acPline.SetIsFitNoBulges(acTrans);
            }
        }

        /// <summary>
        /// Curve fitting is done on a temporary Polyline2d. Its result is copied into a new
        /// lightweight polyline, which is appended to CurSpace and registered with acTrans.
        /// </summary>
        public static Polyline ToFitPolyline(this Polyline pline, Transaction acTrans, BlockTableRecord CurSpace)
        {
            Polyline newPl = new Polyline();

            Polyline2d currpl = pline.ConvertTo(false);
            currpl.CurveFit();


            newPl.ConvertFrom(currpl, false);

            // The Polyline2d never enters the database, so it is disposed here once its geometry
            // has been copied.
            currpl.Dispose();

            CurSpace.AppendEntity(newPl);
            acTrans.AddNewlyCreatedDBObject(newPl, true);

            // A non-empty link string is carried over to the new polyline before the source is
            // erased. The source must be open for write for Erase.
            string LinkID = pline.GetLinkGuidGKTR2020(acTrans);

            if (LinkID.Length > 0)
            {
                newPl.SaveLinkGuidGKTR2020(acTrans, LinkID);
            }

            pline.Erase();

            return newPl;
        }

        /// <summary>
        /// Each pass removes the first vertex it finds that equals its predecessor, then starts
        /// over because the indices have shifted. The passes stop when one removes nothing. A last
        /// vertex equal to the first is removed and the polyline is marked closed. For example,
        /// (0,0),(1,0),(1,0),(1,1),(0,0) becomes the closed ring (0,0),(1,0),(1,1).
        /// </summary>
        public static void WeedDuplicateVertices(this Polyline pline, Transaction acTrans)
        {
            bool removed;
            do
            {
                removed = false;
                int numOfPlVertexes = pline.NumberOfVertices - 1;
                int nextIndex = 0;
                Point2d firstVertex = pline.GetPoint2dAt(0);
                for (int i = 0; i <= numOfPlVertexes; i++)
                {
                    nextIndex++;
                    Point2d vertex = pline.GetPoint2dAt(i);
                    if (i < numOfPlVertexes)
                    {
                        if (pline.GetPoint2dAt(nextIndex).Equals(vertex))
                        {
                            pline.RemoveVertexAt(nextIndex);
                            removed = true;
                            break;
                        }
                    }
                    else if (vertex.Equals(firstVertex))
                    {
                        pline.RemoveVertexAt(i);
                        pline.Closed = true;
                    }
                }
            } while (removed);
        }

        /// <summary>
        /// Replaces each arc segment with straight runs through its sample points. The inner
        /// samples (1 to Count−2) are inserted after vertex i, and the bulge is set to zero. i
        /// jumps past the inserted vertices so they are not visited again. If an arc yields 5
        /// samples, 3 vertices are added and i moves on by 3.
        /// </summary>
        public static void RemoveBulges(this Polyline pline, double chordHeightTolerance)
        {
            int i = -1;
            int loopCount;
            do
            {
                i++;
                SegmentType segmentType = pline.GetSegmentType(i);
                if (segmentType == SegmentType.Arc)
                {
                    CircularArc2d circularArc2D = pline.GetArcSegment2dAt(i);
                    List<Point2d> arcPoints = circularArc2D.GetSamplePointsbyTolerance(chordHeightTolerance);
                    pline.SetBulgeAt(i, 0);
                    for (int j = 1; j <= arcPoints.Count - 2; j++)
                    {
                        i += 1;
                        pline.AddVertexAt(i, arcPoints[j], 0, 0.0, 0.0);
                    }
                }
                // The vertex count grows with each insertion, so the bound is read again on every
                // pass. The last index is also visited, which covers the closing arc of a closed
                // polyline, whose samples are appended at the end.
                loopCount = pline.NumberOfVertices - 1;
            } while (i < loopCount);
        }

        /// <summary>
        /// Flattens the polyline into 2D points. Each bulged segment adds its samples minus the
        /// last one, because that is the next vertex. On an open polyline the bulge of the last
        /// vertex has no segment, so only the vertex is added. With IfClosedStartEndPointsEquals, a
        /// closed square with no bulges gives 5 points, the first repeated at the end.
        /// </summary>
        public static List<Point2d> ToPoint2dList(this Polyline pline, double chordHeightTolerance, bool IfClosedStartEndPointsEquals)
        {
            List<Point2d> points2d = new List<Point2d>();
            Point2d firstPoint = Point2d.Origin;

            for (int i = 0, loopTo = pline.NumberOfVertices - 1; i <= loopTo; i++)
            {
                double bulge = pline.GetBulgeAt(i);
                Point2d point2d = pline.GetPoint2dAt(i);
                if (i == 0) { firstPoint = point2d; }
                if (bulge != 0.0d)
                {
                    Point2d nextpoint2d;
                    if (i < pline.NumberOfVertices - 1)
                    {
                        nextpoint2d = pline.GetPoint2dAt(i + 1);
                    }
                    else
                    {
                        if (pline.Closed == true)
                        {
                            nextpoint2d = firstPoint;
                        }
                        else
                        {
                            points2d.Add(point2d);
                            continue;
                        }
                    }
                    var arc = new CircularArc2d(point2d, nextpoint2d, bulge, false);

                    points2d.AddRange(arc.GetSamplePointsbyTolerance(chordHeightTolerance));
                    points2d.RemoveAt(points2d.Count - 1);
                }
                else
                {
                    points2d.Add(point2d);
                }

                if (i == pline.NumberOfVertices - 1 && pline.Closed == true && IfClosedStartEndPointsEquals == true)
                {
                    points2d.Add(firstPoint);
                }
            }
            return points2d;
        }
        /// <summary>
        /// Same flattening as ToPoint2dList. Every point gets the polyline's Elevation as Z, and X
        /// and Y are the polyline's own 2D vertex coordinates.
        /// </summary>
        public static Point3dCollection ToPoint3dCollection(this Polyline pline, double chordHeightTolerance, bool IfClosedStartEndPointsEquals)
        {
            double Elevation = pline.Elevation;
            Point3dCollection p3dCollection = new Point3dCollection();
            Point2d firstPoint = Point2d.Origin;
            for (int i = 0, loopTo = pline.NumberOfVertices - 1; i <= loopTo; i++)
            {
                double bulge = pline.GetBulgeAt(i);
                Point2d point2d = pline.GetPoint2dAt(i);
                if (i == 0) { firstPoint = point2d; }
                if (bulge != 0.0d)
                {
                    Point2d nextpoint2d;
                    if (i < pline.NumberOfVertices - 1)
                    {
                        nextpoint2d = pline.GetPoint2dAt(i + 1);
                    }
                    else
                    {
                        if (pline.Closed == true)
                        {
                            nextpoint2d = firstPoint;
                        }
                        else
                        {
                            p3dCollection.Add(point2d.ToPoint3d(Elevation));
                            continue;
                        }
                    }
                    var arc = new CircularArc2d(point2d, nextpoint2d, bulge, false);
                    foreach (Point2d pnt2d in arc.GetSamplePointsbyTolerance(chordHeightTolerance))
                    {
                        p3dCollection.Add(pnt2d.ToPoint3d(Elevation));
                    }
                    p3dCollection.RemoveAt(p3dCollection.Count - 1);
                }
                else
                {
                    p3dCollection.Add(point2d.ToPoint3d(Elevation));
                }

                if (i == pline.NumberOfVertices - 1 && pline.Closed == true && IfClosedStartEndPointsEquals == true)
                {
                    p3dCollection.Add(firstPoint.ToPoint3d(Elevation));
                }
            }
            return p3dCollection;
        }

        /// <summary>
        /// The flag is only the presence of the named key in the extension dictionary. If there is
        /// no dictionary or no key, the result is false.
        /// </summary>
        public static bool IsFitNoBulges(this Polyline pline, Transaction acTrans)
        {
            if (pline.ExtensionDictionary.IsNull)
            {
                return false;
            }
            var extDict = (DBDictionary)acTrans.GetObject(pline.ExtensionDictionary, OpenMode.ForRead);
            if (extDict.Contains("SKAITOP2_POLYFITNOBULGES"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// CreateExtensionDictionary needs write access, hence the upgrade. The record is added
        /// only when the key is missing, so repeat calls change nothing. Group code 290 is the DXF
        /// boolean type.
        /// </summary>
        public static void SetIsFitNoBulges(this Polyline pline, Transaction acTrans)
        {
            if (!pline.IsWriteEnabled) { pline.UpgradeOpen(); }
            if (pline.ExtensionDictionary.IsNull)
            {
                pline.CreateExtensionDictionary();
            }
            var extDict = (DBDictionary)acTrans.GetObject(pline.ExtensionDictionary, OpenMode.ForWrite);
            if (!extDict.Contains("SKAITOP2_POLYFITNOBULGES"))
            {
                Xrecord xRec = new Xrecord();
                xRec.Data = new ResultBuffer(new TypedValue(290, true));
                extDict.SetAt("SKAITOP2_POLYFITNOBULGES", xRec);
                acTrans.AddNewlyCreatedDBObject(xRec, true);
            }
        }
    }
}
