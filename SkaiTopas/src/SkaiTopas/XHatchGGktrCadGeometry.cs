/*
 * Turns hatches on the "_STK3_XHatchG" model-space layer into custom-pattern hatches named after
 * the one identifying block reference that lies inside each hatch. Convert first calls
 * CollectPlan, which reads the drawing in a single transaction, matches each hatch to the
 * reference points inside its boundary, and records a hatch with no match or several as an issue.
 * Each planned hatch is then changed in its own transaction by ApplyProperties, so one failure
 * leaves the others applied. PurgeEmptySourceLayer is a separate call that erases the source layer
 * once nothing references it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    internal static class XHatchGGktrCadGeometry
    {
        const string SourceLayerName = "_STK3_XHatchG";

        /// <summary>
        /// Examined counts hatches found on the source layer, Changed counts hatches that were
        /// converted, and Issues holds one entry per rejected object with its reasons.
        /// </summary>
        internal sealed class ConversionResult
        {
            internal int Examined;
            internal int Changed;
            internal readonly List<XCleanCadGeometry.IncorrectObjectInfo> Issues = new List<XCleanCadGeometry.IncorrectObjectInfo>();
        }

        internal static ConversionResult Convert(Database db, HashSet<string> names, HashSet<string> color255)
        {
            var result = new ConversionResult();
            var plan = CollectPlan(db, names, result);
            // The early return runs before the LTSCALE check, so a bad LTSCALE only throws when
            // there is work to do.
            if (plan.Count == 0) return result;
            // LTSCALE becomes the pattern scale of every converted hatch. A NaN, infinite, zero or
            // negative value aborts the whole run before any hatch is changed.
            double scale = db.Ltscale;
            if (double.IsNaN(scale) || double.IsInfinity(scale) || scale <= 0)
                throw new InvalidOperationException("Nekorektiška brėžinio LTSCALE reikšmė.");
            foreach (var item in plan)
            {
                // Membership in color255 picks ACI 255 instead of the ID point's colour. Changed
                // is incremented only after ApplyProperties returns, and a failure is recorded on
                // the hatch's own info.
                try { ApplyProperties(db, item, scale, color255.Contains(item.Name)); result.Changed++; }
                catch (Exception ex) { item.Info.Reasons.Add("Nepavyko pritaikyti rašto „" + item.Name + "“ arba Id taško savybių. Plotinis objektas nepakeistas. " + ex.Message); result.Issues.Add(item.Info); }
            }
            return result;
        }

        /// <summary>
        /// Returns true only when the layer exists and Purge leaves its id in the collection,
        /// meaning nothing references it. On the false paths the transaction is never committed, so
        /// the drawing is unchanged.
        /// </summary>
        internal static bool PurgeEmptySourceLayer(Database db)
        {
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                LayerTable layers = (LayerTable)transaction.GetObject(db.LayerTableId, OpenMode.ForRead);
                if (!layers.Has(SourceLayerName)) return false;
                ObjectId layerId = layers[SourceLayerName];
                ObjectIdCollection ids = new ObjectIdCollection { layerId };
                // Purge removes from the collection every id that is still referenced, so an empty
                // collection means the layer is in use.
                db.Purge(ids);
                if (ids.Count == 0) return false;
                ((LayerTableRecord)transaction.GetObject(layerId, OpenMode.ForWrite)).Erase();
                transaction.Commit();
                return true;
            }
        }

        /// <summary>
        /// Builds the list of work items from model space alone. A hatch and the ID point inside it
        /// become a work item only when exactly one point lies strictly inside the boundary.
        /// </summary>
        static List<WorkItem> CollectPlan(Database db, HashSet<string> names, ConversionResult result)
        {
            var plan = new List<WorkItem>();
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                BlockTable blocks = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord model = (BlockTableRecord)transaction.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                var ids = new List<IdPoint>();
                var hatches = new List<Hatch>();
                var recordNames = new Dictionary<ObjectId, string>();
                foreach (ObjectId objectId in model)
                {
                    Entity entity = transaction.GetObject(objectId, OpenMode.ForRead, false) as Entity;
                    if (entity == null) continue;
                    Hatch hatch = entity as Hatch;
                    // The layer name is compared case-insensitively.
                    if (hatch != null && string.Equals(hatch.Layer, SourceLayerName, StringComparison.OrdinalIgnoreCase)) hatches.Add(hatch);
                    BlockReference reference = entity as BlockReference;
                    if (reference == null) continue;
                    // For a dynamic block the base definition is used, so the name of the base
                    // definition is checked rather than that of an anonymous variant.
                    ObjectId recordId = reference.IsDynamicBlock ? reference.DynamicBlockTableRecord : reference.BlockTableRecord;
                    // Block names are cached by record id, so each definition is opened only once.
                    if (!recordNames.TryGetValue(recordId, out string name))
                    {
                        BlockTableRecord record = (BlockTableRecord)transaction.GetObject(recordId, OpenMode.ForRead);
                        // Records from external references get an empty name instead of their own.
                        name = record.IsFromExternalReference ? string.Empty : record.Name;
                        recordNames.Add(recordId, name);
                    }
                    // Only X and Y of the insertion point are kept, and Z is dropped.
                    if (names.Contains(name)) ids.Add(new IdPoint { Id = objectId, Name = name, Position = new Point2d(reference.Position.X, reference.Position.Y) });
                }
                // Examined includes hatches that are rejected later.
                result.Examined = hatches.Count;
                if (hatches.Count == 0) return plan;
                // Positions are passed in the same order as ids, so each index the query returns
                // can be used directly on ids.
                var index = new XHatchGGktrGeometry.PointIndex(ids.Select(id => id.Position).ToList());
                foreach (Hatch hatch in hatches)
                {
                    var info = Describe(hatch);
                    try
                    {
                        var loops = ReadBoundary(hatch);
                        var outer = loops[0];
                        // The bounding box of the outer loop is used as a quick filter, then the
                        // exact test with holes runs. Points on an edge or inside a hole do not
                        // count.
                        var matches = index.Query(outer.Min(p => p.X), outer.Min(p => p.Y), outer.Max(p => p.X), outer.Max(p => p.Y))
                            .Where(i => XHatchGGktrGeometry.Contains(loops, ids[i].Position)).ToList();
                        if (matches.Count == 0) { info.Reasons.Add("Plotinis objektas neturi Id taško."); result.Issues.Add(info); continue; }
                        // When several points match, each point is reported with the hatch handle,
                        // and the hatch itself is left out of both the plan and the issues.
                        if (matches.Count > 1)
                        {
                            foreach (int i in matches)
                            {
                                var owner = Describe((Entity)transaction.GetObject(ids[i].Id, OpenMode.ForRead));
                                owner.Reasons.Add("Plotinis objektas, Handle " + info.Handle + ", turi >1 Id tašką.");
                                result.Issues.Add(owner);
                            }
                            continue;
                        }
                        IdPoint match = ids[matches[0]];
                        plan.Add(new WorkItem { HatchId = hatch.ObjectId, IdPointId = match.Id, Name = match.Name, Info = info });
                    }
                    catch (Exception ex) { info.Reasons.Add("Nepavyko patikrinti plotinio objekto kontūro. Objektas nepakeistas. " + ex.Message); result.Issues.Add(info); }
                }
            }
            return plan;
        }

        /// <summary>
        /// Requires a normal parallel to Z, where X and Y are within MatchTolerance of zero, and
        /// polyline loops without arcs. It returns world XY vertices, and the first loop is treated
        /// as the outer boundary by the caller.
        /// </summary>
        static List<List<Point2d>> ReadBoundary(Hatch hatch)
        {
            if (Math.Abs(hatch.Normal.X) > XHatchGGktrGeometry.MatchTolerance || Math.Abs(hatch.Normal.Y) > XHatchGGktrGeometry.MatchTolerance)
                throw new InvalidOperationException("Kontūras nėra lygiagretus XY plokštumai.");
            // Loop vertices are stored in the hatch's own plane, and this matrix maps them to
            // world coordinates.
            Matrix3d plane = Matrix3d.PlaneToWorld(hatch.Normal);
            var loops = new List<List<Point2d>>();
            for (int l = 0; l < hatch.NumberOfLoops; l++)
            {
                HatchLoop loop = hatch.GetLoopAt(l);
                if (!loop.IsPolyline) throw new InvalidOperationException("Tikėtasi XHatchG suformuoto tiesinio kontūro.");
                var points = new List<Point2d>();
                foreach (BulgeVertex vertex in loop.Polyline)
                {
                    if (Math.Abs(vertex.Bulge) > 1e-9) throw new InvalidOperationException("Kontūre yra lankinių segmentų.");
                    Point3d p = new Point3d(vertex.Vertex.X, vertex.Vertex.Y, 0).TransformBy(plane);
                    points.Add(new Point2d(p.X, p.Y));
                }
                // A repeated closing vertex is dropped. For example, a square stored as 5 vertices
                // whose last equals the first becomes 4.
                if (points.Count > 1 && XHatchGeometry.Distance(points[0], points[points.Count - 1]) <= XHatchGGktrGeometry.MatchTolerance) points.RemoveAt(points.Count - 1);
                if (points.Count < 3) throw new InvalidOperationException("Kontūre mažiau nei trys viršūnės.");
                loops.Add(points);
            }
            if (loops.Count == 0) throw new InvalidOperationException("Plotinis objektas neturi kontūro.");
            return loops;
        }

        /// <summary>
        /// Copies the layer, linetype, lineweight, transparency and colour of the ID point onto the
        /// hatch, sets the named custom pattern at LTSCALE, and sends the hatch to the bottom of
        /// the draw order.
        /// </summary>
        static void ApplyProperties(Database db, WorkItem item, double scale, bool useColor255)
        {
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                Hatch hatch = (Hatch)transaction.GetObject(item.HatchId, OpenMode.ForRead);
                BlockReference idPoint = (BlockReference)transaction.GetObject(item.IdPointId, OpenMode.ForRead);
                var lockStates = new Dictionary<LayerTableRecord, bool>();
                // Distinct keeps the dictionary from getting a duplicate key when the hatch and
                // the ID point share a layer.
                foreach (ObjectId layerId in new[] { hatch.LayerId, idPoint.LayerId }.Distinct())
                {
                    var layer = (LayerTableRecord)transaction.GetObject(layerId, OpenMode.ForRead);
                    lockStates.Add(layer, layer.IsLocked);
                }
                try
                {
                    // Locked layers are unlocked for the edit. Only layers that were locked are
                    // touched here and relocked in finally.
                    foreach (var lockState in lockStates) if (lockState.Value) { lockState.Key.UpgradeOpen(); lockState.Key.IsLocked = false; }
                    hatch.UpgradeOpen();
                    double angle = hatch.PatternAngle;
                    Point2d origin = hatch.Origin;
                    // Angle and origin are read before the pattern change and written back,
                    // keeping the existing pattern alignment. Scale and angle are set before the
                    // pattern, which builds its lines from them.
                    hatch.PatternScale = scale;
                    hatch.PatternAngle = angle;
                    hatch.SetHatchPattern(HatchPatternType.CustomDefined, item.Name);
                    hatch.Origin = origin;
                    hatch.LayerId = idPoint.LayerId;
                    hatch.LinetypeId = idPoint.LinetypeId;
                    hatch.LinetypeScale = idPoint.LinetypeScale;
                    hatch.LineWeight = idPoint.LineWeight;
                    hatch.Transparency = idPoint.Transparency;
                    hatch.Color = useColor255 ? Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 255) : idPoint.Color;
                    // Rebuilds the pattern lines after the pattern and properties have changed.
                    hatch.EvaluateHatch(true);
                    var owner = (BlockTableRecord)transaction.GetObject(hatch.OwnerId, OpenMode.ForRead);
                    var drawOrder = (DrawOrderTable)transaction.GetObject(owner.DrawOrderTableId, OpenMode.ForWrite);
                    var ids = new ObjectIdCollection();
                    ids.Add(hatch.ObjectId);
                    // Moves the hatch beneath the other entities of its owner so it does not cover
                    // them.
                    drawOrder.MoveToBottom(ids);
                }
                finally { foreach (var lockState in lockStates) if (lockState.Value) lockState.Key.IsLocked = true; }
                transaction.Commit();
            }
        }

        /// <summary>
        /// RoleName is left empty, and Reasons starts as an empty list for callers to append to.
        /// </summary>
        static XCleanCadGeometry.IncorrectObjectInfo Describe(Entity entity)
        {
            return new XCleanCadGeometry.IncorrectObjectInfo
            {
                Id = entity.ObjectId, Handle = entity.Handle.ToString(), TypeName = entity.GetType().Name,
                LayerName = entity.Layer, LinetypeName = entity.Linetype, RoleName = string.Empty,
                Reasons = new List<string>()
            };
        }
        sealed class IdPoint { internal ObjectId Id; internal string Name; internal Point2d Position; }
        sealed class WorkItem { internal ObjectId HatchId; internal ObjectId IdPointId; internal string Name; internal XCleanCadGeometry.IncorrectObjectInfo Info; }
    }
}
