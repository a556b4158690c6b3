/*
 * Finds and erases existing hatches in the current space whose filled area overlaps a new
 * boundary, which is an outer loop minus its holes. Candidates are first filtered by bounding
 * boxes. The boundary and each candidate's fill are then rebuilt as AutoCAD regions, and the area
 * of their boolean intersection is measured. Every overlap check finishes before any erasure, so a
 * failed check throws and leaves all hatches in place. Regions are built from temporary curves
 * that are disposed once the region exists, and all geometry is shifted by the same anchor point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace SkaiTopas
{
    internal static class XHatchCadRegionGeometry
    {
        /// <summary>
        /// The replacement hatch itself is skipped by id. Work happens in the caller's transaction,
        /// so the erasures take effect only when it commits.
        /// </summary>
        internal static void EraseOverlappingHatches(
            Database db,
            Transaction tr,
            ObjectId replacementId,
            XHatchGeometry.LoopInfo outer,
            List<XHatchGeometry.LoopInfo> holes)
        {
            BlockTableRecord currentSpace = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
            List<Hatch> candidates = new List<Hatch>();
            foreach (ObjectId id in currentSpace)
            {
                if (id.Equals(replacementId))
                {
                    continue;
                }

                Hatch hatch = tr.GetObject(id, OpenMode.ForRead, false) as Hatch;
                if (hatch == null)
                {
                    continue;
                }

                Extents3d extents = hatch.GeometricExtents;
                // Both axes need positive overlap. For example, hatch extents X 0..10 against a
                // boundary X 10..20 give an xOverlap of 0, so boxes that merely touch are not
                // candidates.
                double xOverlap = Math.Min(extents.MaxPoint.X, outer.MaxX) - Math.Max(extents.MinPoint.X, outer.MinX);
                double yOverlap = Math.Min(extents.MaxPoint.Y, outer.MaxY) - Math.Max(extents.MinPoint.Y, outer.MinY);
                if (xOverlap > 1e-9 && yOverlap > 1e-9)
                {
                    candidates.Add(hatch);
                }
            }

            if (candidates.Count == 0)
            {
                return;
            }

            // The first outer vertex is subtracted from every point of both regions. This shift
            // changes neither their relative position nor their intersection area.
            Point2d anchor = outer.Vertices[0];
            using (Region boundaryRegion = CreateBoundaryRegion(outer, holes, anchor))
            {
                List<Hatch> overlappingHatches = new List<Hatch>();
                foreach (Hatch hatch in candidates)
                {
                    try
                    {
                        using (Region hatchRegion = CreateHatchRegion(hatch, anchor))
                        {
                            // A null hatch region, from a hatch with no loops, counts as no
                            // overlap.
                            if (hatchRegion != null
                                && IntersectionArea(boundaryRegion, hatchRegion) > 1e-9)
                            {
                                overlappingHatches.Add(hatch);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Any failure while building or comparing regions aborts the whole
                        // operation before anything is erased. The message includes the hatch
                        // handle.
                        throw new InvalidOperationException(
                            "Nepavyko patikrinti seno užpildo " + hatch.Handle + " persidengimo. "
                            + "Užpildai nepakeisti. " + ex.Message,
                            ex);
                    }
                }

                foreach (Hatch hatch in overlappingHatches)
                {
                    // A layer shared by several hatches may already be open for write from an
                    // earlier iteration, which is why IsWriteEnabled is checked before upgrading.
                    LayerTableRecord layer = (LayerTableRecord)tr.GetObject(hatch.LayerId, OpenMode.ForRead);
                    bool reopenedLockedLayer = layer.IsLocked;
                    if (reopenedLockedLayer)
                    {
                        if (!layer.IsWriteEnabled)
                        {
                            layer.UpgradeOpen();
                        }
                        layer.IsLocked = false;
                    }

                    try
                    {
                        hatch.UpgradeOpen();
                        hatch.Erase();
                    }
                    finally
                    {
                        // Relocking happens in finally, so a failed erase still restores the lock
                        // state.
                        if (reopenedLockedLayer)
                        {
                            layer.IsLocked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// BooleanOperation changes the region it is called on and empties the other one. Both
        /// inputs are therefore cloned and stay intact for later comparisons. An empty result
        /// counts as zero area.
        /// </summary>
        private static double IntersectionArea(Region first, Region second)
        {
            using (Region firstCopy = (Region)first.Clone())
            using (Region secondCopy = (Region)second.Clone())
            {
                firstCopy.BooleanOperation(BooleanOperationType.BoolIntersect, secondCopy);
                return firstCopy.IsNull ? 0.0 : firstCopy.Area;
            }
        }

        /// <summary>
        /// Subtracts each hole from the outer polygon region; with no holes, the outer region is
        /// returned unchanged. On failure the partly built region is disposed before rethrowing.
        /// </summary>
        private static Region CreateBoundaryRegion(
            XHatchGeometry.LoopInfo outer,
            List<XHatchGeometry.LoopInfo> holes,
            Point2d anchor)
        {
            Region outerRegion = CreatePolygonRegion(outer.Vertices, anchor);
            try
            {
                foreach (XHatchGeometry.LoopInfo hole in holes)
                {
                    using (Region holeRegion = CreatePolygonRegion(hole.Vertices, anchor))
                    {
                        outerRegion.BooleanOperation(BooleanOperationType.BoolSubtract, holeRegion);
                    }
                }

                return outerRegion;
            }
            catch
            {
                outerRegion.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Builds a closed region from straight edges, with the last edge joining the final vertex
        /// back to the first through the modulo, so 3 vertices give 3 lines. The temporary lines
        /// are disposed in finally once the region has been created from them.
        /// </summary>
        private static Region CreatePolygonRegion(List<Point2d> vertices, Point2d anchor)
        {
            DBObjectCollection curves = new DBObjectCollection();
            try
            {
                for (int index = 0; index < vertices.Count; index++)
                {
                    Point2d start = vertices[index];
                    Point2d end = vertices[(index + 1) % vertices.Count];
                    curves.Add(new Line(
                        new Point3d(start.X - anchor.X, start.Y - anchor.Y, 0.0),
                        new Point3d(end.X - anchor.X, end.Y - anchor.Y, 0.0)));
                }

                return UniteCreatedRegions(curves);
            }
            finally
            {
                foreach (DBObject curve in curves)
                {
                    curve.Dispose();
                }
            }
        }

        private static Region CreateHatchRegion(Hatch hatch, Point2d anchor)
        {
            // Only hatches whose normal is parallel to Z can be compared. A tilted hatch throws,
            // which aborts the whole check.
            if (Math.Abs(hatch.Normal.X) > 1e-9 || Math.Abs(hatch.Normal.Y) > 1e-9)
            {
                throw new InvalidOperationException("Senas užpildas nėra lygiagretus XY plokštumai.");
            }

            // PlaneToWorld maps the loop coordinates from the hatch's plane to world coordinates.
            // The displacement then applies the same anchor shift used for the boundary region;
            // the right-hand matrix is applied first.
            Matrix3d transform = Matrix3d.Displacement(new Vector3d(-anchor.X, -anchor.Y, 0.0))
                * Matrix3d.PlaneToWorld(hatch.Normal);
            List<RegionLoop> loops = new List<RegionLoop>();
            Region combined = null;
            try
            {
                for (int index = 0; index < hatch.NumberOfLoops; index++)
                {
                    Region loopRegion = CreateLoopRegion(hatch.GetLoopAt(index), transform);
                    loops.Add(new RegionLoop
                    {
                        Region = loopRegion,
                        Area = loopRegion.Area
                    });
                }

                // A loop's depth counts the strictly larger loops that fully contain it, tested by
                // an intersection area equal to its own within a relative 1e-9 (absolute 1e-9 for
                // tiny loops). For example, loops of area 100, 25 inside it and 4 inside both get
                // depths 0, 1 and 2. Loops of equal area never count each other.
                foreach (RegionLoop loop in loops)
                {
                    foreach (RegionLoop possibleParent in loops)
                    {
                        if (possibleParent.Area <= loop.Area + 1e-9)
                        {
                            continue;
                        }

                        double intersection = IntersectionArea(loop.Region, possibleParent.Region);
                        if (Math.Abs(intersection - loop.Area) <= Math.Max(1e-9, loop.Area * 1e-9))
                        {
                            loop.Depth++;
                        }
                    }
                }

                // Loops are combined from the outside in: even depths are united and odd depths
                // subtracted, so the example gives 100 - 25 + 4 = 79. Ignore style keeps only
                // depth 0 (100), and Outer style stops at depth 1 (75). The largest loop always
                // has depth 0, so combined stays null only when the hatch has no loops.
                foreach (RegionLoop loop in loops.OrderBy(l => l.Depth))
                {
                    if (hatch.HatchStyle == HatchStyle.Ignore && loop.Depth > 0)
                    {
                        continue;
                    }

                    if (hatch.HatchStyle == HatchStyle.Outer && loop.Depth > 1)
                    {
                        continue;
                    }

                    if (combined == null)
                    {
                        // Clones are combined because the loop regions are disposed in finally.
                        combined = (Region)loop.Region.Clone();
                    }
                    else
                    {
                        using (Region loopCopy = (Region)loop.Region.Clone())
                        {
                            combined.BooleanOperation(
                                loop.Depth % 2 == 0
                                    ? BooleanOperationType.BoolUnite
                                    : BooleanOperationType.BoolSubtract,
                                loopCopy);
                        }
                    }
                }

                return combined;
            }
            catch
            {
                if (combined != null)
                {
                    combined.Dispose();
                }

                throw;
            }
            finally
            {
                foreach (RegionLoop loop in loops)
                {
                    loop.Region.Dispose();
                }
            }
        }

        /// <summary>
        /// Turns one hatch loop into a region in shifted world coordinates. A polyline loop goes
        /// through a temporary polyline that keeps its bulges as arcs; any other loop has each edge
        /// curve converted.
        /// </summary>
        private static Region CreateLoopRegion(HatchLoop loop, Matrix3d transform)
        {
            DBObjectCollection curves = new DBObjectCollection();
            try
            {
                if (loop.IsPolyline)
                {
                    using (Polyline polyline = new Polyline())
                    {
                        int count = loop.Polyline.Count;
                        // A last vertex that repeats the first (within 1e-9) is dropped because
                        // Closed adds the closing segment itself. For example, 5 vertices that end
                        // where they start become a closed 4-vertex polyline.
                        if (count > 1
                            && XHatchGeometry.Distance(loop.Polyline[0].Vertex, loop.Polyline[count - 1].Vertex) <= 1e-9)
                        {
                            count--;
                        }

                        for (int index = 0; index < count; index++)
                        {
                            polyline.AddVertexAt(
                                index,
                                loop.Polyline[index].Vertex,
                                loop.Polyline[index].Bulge,
                                0.0,
                                0.0);
                        }

                        polyline.Closed = true;
                        // Explode puts the polyline's lines and arcs into curves, and the polyline
                        // itself is disposed when the using block ends.
                        polyline.Explode(curves);
                    }
                }
                else
                {
                    foreach (Curve2d curve2d in loop.Curves)
                    {
                        curves.Add(CreateCurveFromLoop(curve2d));
                    }
                }

                // The curves are built in the hatch's plane coordinates, so the transform moves
                // them into the same shifted world space as the boundary region.
                foreach (object entity in curves)
                {
                    ((Entity)entity).TransformBy(transform);
                }

                return UniteCreatedRegions(curves);
            }
            finally
            {
                // All temporary curves are disposed whether or not region creation succeeded.
                foreach (object curve in curves)
                {
                    ((DisposableWrapper)curve).Dispose();
                }
            }
        }

        /// <summary>
        /// Lines stay lines, while NURBS, elliptical arcs and circular arcs all become spline
        /// curves; circular arcs go through an elliptical arc first. Any other edge type throws
        /// with its type name, which aborts the overlap check.
        /// </summary>
        private static Curve CreateCurveFromLoop(Curve2d curve)
        {
            LineSegment2d line = curve as LineSegment2d;
            if (line != null)
            {
                return new Line(
                    new Point3d(line.StartPoint.X, line.StartPoint.Y, 0.0),
                    new Point3d(line.EndPoint.X, line.EndPoint.Y, 0.0));
            }

            NurbCurve2d nurb = curve as NurbCurve2d;
            if (nurb != null)
            {
                return CreateNurbCurve(nurb);
            }

            EllipticalArc2d ellipticalArc = curve as EllipticalArc2d;
            if (ellipticalArc != null)
            {
                using (NurbCurve2d nurbFromArc = new NurbCurve2d(ellipticalArc))
                {
                    return CreateNurbCurve(nurbFromArc);
                }
            }

            CircularArc2d arc = curve as CircularArc2d;
            if (arc != null)
            {
                using (EllipticalArc2d ellipticalFromArc = new EllipticalArc2d(arc))
                using (NurbCurve2d nurbFromArc = new NurbCurve2d(ellipticalFromArc))
                {
                    return CreateNurbCurve(nurbFromArc);
                }
            }

            throw new InvalidOperationException("Nepalaikoma seno užpildo ribos kreivė: " + curve.GetType().Name + ".");
        }

        /// <summary>
        /// Rebuilds a 2D NURBS as a 3D one at z = 0 with the same degree, knots and periodic flag;
        /// weights are copied only for rational curves. The Ge curve is disposed after
        /// CreateFromGeCurve has produced the entity.
        /// </summary>
        private static Curve CreateNurbCurve(NurbCurve2d curve)
        {
            Point3dCollection controlPoints = new Point3dCollection();
            for (int index = 0; index < curve.NumControlPoints; index++)
            {
                Point2d point = curve.GetControlPointAt(index);
                controlPoints.Add(new Point3d(point.X, point.Y, 0.0));
            }

            double period;
            bool periodic = curve.IsPeriodic(out period);
            if (!curve.IsRational)
            {
                using (NurbCurve3d planar = new NurbCurve3d(curve.Degree, curve.Knots, controlPoints, periodic))
                {
                    return Curve.CreateFromGeCurve(planar);
                }
            }

            DoubleCollection weights = new DoubleCollection();
            for (int index = 0; index < curve.NumWeights; index++)
            {
                weights.Add(curve.GetWeightAt(index));
            }

            using (NurbCurve3d planar = new NurbCurve3d(curve.Degree, curve.Knots, controlPoints, weights, periodic))
            {
                return Curve.CreateFromGeCurve(planar);
            }
        }

        /// <summary>
        /// Region.CreateFromCurves may return several regions from one set of curves. They are
        /// united into one clone, and the originals are disposed in finally. No regions, or an
        /// empty union, throws.
        /// </summary>
        private static Region UniteCreatedRegions(DBObjectCollection curves)
        {
            DBObjectCollection regions = Region.CreateFromCurves(curves);
            Region combined = null;
            try
            {
                foreach (Region region in regions)
                {
                    if (combined == null)
                    {
                        combined = (Region)region.Clone();
                    }
                    else
                    {
                        using (Region regionCopy = (Region)region.Clone())
                        {
                            combined.BooleanOperation(BooleanOperationType.BoolUnite, regionCopy);
                        }
                    }
                }

                if (combined == null || combined.IsNull)
                {
                    throw new InvalidOperationException("Nepavyko suformuoti užpildo ploto palyginimui.");
                }

                return combined;
            }
            catch
            {
                if (combined != null)
                {
                    combined.Dispose();
                }

                throw;
            }
            finally
            {
                foreach (object region in regions)
                {
                    ((DisposableWrapper)region).Dispose();
                }
            }
        }

        /// <summary>
        /// Depth starts at 0 and counts how many larger loops of the same hatch enclose this one.
        /// </summary>
        private sealed class RegionLoop
        {
            internal Region Region;
            internal double Area;
            internal int Depth;
        }
    }
}
