/*
 * Manages the AutoCAD side of the hatch preview. It erases everything on the output layer and
 * turns polylines with allowed linetypes into raw two-point segments. It then shows preview
 * hatches for computed boundaries until a callback accepts or rejects them. The preview uses two
 * transactions around the callback: the first commits the hatches so they can be seen, and the
 * second either restyles them onto the output layer or erases them. If an exception occurs before
 * an accepted result is committed, the preview hatches are erased and the error is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;

namespace SkaiTopas
{
    internal static class XHatchGCadGeometry
    {
        /// <summary>
        /// ClearOutputLayer erases everything on this layer. EnsureOutputLayer creates it when a
        /// preview is accepted.
        /// </summary>
        private const string OutputLayerName = "_STK3_XHatchG";

        /// <summary>
        /// Erases every entity on the output layer in each block table record except external
        /// references, so model space, paper spaces and block definitions are all covered. When the
        /// layer does not exist nothing is done and the layer is not created.
        /// </summary>
        internal static void ClearOutputLayer(Database db)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayerTable layerTable = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                if (!layerTable.Has(OutputLayerName))
                {
                    return;
                }

                ObjectId outputLayerId = layerTable[OutputLayerName];
                LayerTableRecord outputLayer = (LayerTableRecord)tr.GetObject(outputLayerId, OpenMode.ForRead);
                // Entities on a locked layer cannot be opened for write, so the layer is unlocked
                // for the erasure and locked again before the commit.
                bool reopenedLockedLayer = outputLayer.IsLocked;
                if (reopenedLockedLayer)
                {
                    outputLayer.UpgradeOpen();
                    outputLayer.IsLocked = false;
                }

                BlockTable blockTable = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                foreach (ObjectId blockId in blockTable)
                {
                    BlockTableRecord block = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);
                    if (block.IsFromExternalReference)
                    {
                        continue;
                    }

                    foreach (ObjectId entityId in block)
                    {
                        Entity entity = tr.GetObject(entityId, OpenMode.ForRead, false) as Entity;
                        // Objects that are not entities cast to null and are skipped, along with
                        // entities on other layers.
                        if (entity == null || !entity.LayerId.Equals(outputLayerId))
                        {
                            continue;
                        }

                        entity.UpgradeOpen();
                        entity.Erase();
                    }
                }

                if (reopenedLockedLayer)
                {
                    outputLayer.IsLocked = true;
                }

                tr.Commit();
            }
        }

        /// <summary>
        /// Splits each polyline drawn with one of the hierarchy linetypes into straight segments
        /// tagged with its handle and linetype. Names are matched case-insensitively, so
        /// ToDictionary throws if the set holds two names that differ only in case.
        /// </summary>
        internal static List<XHatchGeometry.RawSegment> CollectHierarchySegments(
            Database db,
            HashSet<string> hierarchyLinetypes,
            out List<XCleanCadGeometry.IncorrectObjectInfo> incorrectObjects)
        {
            Dictionary<string, int> allowedLineTypes = hierarchyLinetypes.ToDictionary(
                name => name,
                name => 1,
                StringComparer.OrdinalIgnoreCase);
            List<XCleanCadGeometry.CadPolylineInfo> entities =
                XCleanCadGeometry.CollectAllowedPolylines(db, allowedLineTypes, out incorrectObjects);
            List<XHatchGeometry.RawSegment> rawSegments = new List<XHatchGeometry.RawSegment>();

            // Any incorrect object makes the result empty, so callers must check incorrectObjects
            // rather than the list length.
            if (incorrectObjects.Count > 0)
            {
                return rawSegments;
            }

            foreach (XCleanCadGeometry.CadPolylineInfo info in entities)
            {
                XCleanGeometry.PolylineData polyline = info.Geometry;
                // One source instance is shared by all segments of this polyline.
                XHatchGeometry.SegmentSource source = new XHatchGeometry.SegmentSource
                {
                    Handle = polyline.Handle,
                    LinetypeName = info.LinetypeName
                };

                // A closed polyline gets a closing segment: 4 vertices yield 4 segments, the last
                // from vertex 3 back to vertex 0 through the modulo below, while an open one
                // yields 3. An open polyline with a single vertex yields none.
                int segmentCount = polyline.Closed ? polyline.Vertices.Count : polyline.Vertices.Count - 1;
                for (int index = 0; index < segmentCount; index++)
                {
                    XCleanGeometry.Point start = polyline.Vertices[index];
                    XCleanGeometry.Point end = polyline.Vertices[(index + 1) % polyline.Vertices.Count];
                    Point2d a = new Point2d(start.X, start.Y);
                    Point2d b = new Point2d(end.X, end.Y);
                    // Segments of length 1e-9 or less are dropped, so repeated vertices produce no
                    // zero-length segments.
                    if (XHatchGeometry.Distance(a, b) <= 1e-9)
                    {
                        continue;
                    }

                    rawSegments.Add(new XHatchGeometry.RawSegment { A = a, B = b, Source = source });
                }
            }

            return rawSegments;
        }

        /// <summary>
        /// Draws one preview hatch per boundary, waits for confirmPreview and returns its answer.
        /// On acceptance the preview hatches are kept and restyled as output; on rejection they are
        /// erased.
        /// </summary>
        internal static bool ShowPreviewAndConfirm(
            Database db,
            Editor ed,
            List<XHatchGeometry.HatchBoundaryResult> boundaries,
            XHatchCommands.HatchProperties hatchProperties,
            Func<bool> confirmPreview)
        {
            List<ObjectId> previewIds = new List<ObjectId>();
            bool finalized = false;
            try
            {
                // TileMode true makes the Model tab active before the previews are drawn.
                db.TileMode = true;
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (XHatchGeometry.HatchBoundaryResult boundary in boundaries)
                    {
                        XHatchCadGeometry.CreatePreviewHatchInTransaction(
                            db, tr, boundary.Outer, boundary.DirectHoles, boundary.Origin, previewIds);
                    }

                    // The preview is committed before asking, so the hatches exist in the drawing
                    // and the regen below can show them.
                    tr.Commit();
                }

                ed.Regen();
                ed.UpdateScreen();

                // Runs while no transaction is open, so the user sees committed geometry while
                // deciding.
                bool accepted = confirmPreview();

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    if (accepted)
                    {
                        // The layer must exist before ApplyOutputHatchProperties assigns hatches
                        // to it by name.
                        EnsureOutputLayer(db, tr);
                    }

                    // Index i of previewIds is paired with boundaries[i] for the origin and the
                    // color, so the preview helper must add exactly one id per boundary, in order.
                    for (int index = 0; index < previewIds.Count; index++)
                    {
                        Hatch hatch = (Hatch)tr.GetObject(previewIds[index], OpenMode.ForWrite, false);
                        if (accepted)
                        {
                            ApplyOutputHatchProperties(hatch, hatchProperties, index, boundaries[index].Origin);
                            hatch.EvaluateHatch(true);
                        }
                        else
                        {
                            hatch.Erase();
                        }
                    }

                    tr.Commit();
                }

                // Becomes true only after an accepted second commit. Until then any exception
                // sends the catch to erase the previews.
                finalized = accepted;
                ed.Regen();
                return accepted;
            }
            catch
            {
                if (!finalized)
                {
                    XHatchCadGeometry.TryErasePreviewHatches(db, previewIds);
                }

                TryRegenAfterFailure(ed);
                // TryRegenAfterFailure swallows its own errors, so the original exception is what
                // gets rethrown.
                throw;
            }
        }

        /// <summary>
        /// Creates the output layer with default settings only when it is absent. The new record
        /// belongs to the caller's transaction and is kept only if that transaction commits.
        /// </summary>
        private static void EnsureOutputLayer(Database db, Transaction tr)
        {
            LayerTable layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
            if (layers.Has(OutputLayerName))
            {
                return;
            }

            layers.UpgradeOpen();
            LayerTableRecord layer = new LayerTableRecord { Name = OutputLayerName };
            layers.Add(layer);
            tr.AddNewlyCreatedDBObject(layer, true);
        }

        /// <summary>
        /// Copies the user's hatch properties but forces the output layer, a fixed transparency
        /// built from the value 51, and a color that cycles through ACI indexes 1 to 7 by hatch
        /// position. For example, index 0 gets 1, index 6 gets 7 and index 7 wraps back to 1.
        /// </summary>
        private static void ApplyOutputHatchProperties(
            Hatch hatch,
            XHatchCommands.HatchProperties hatchProperties,
            int hatchIndex,
            Point2d origin)
        {
            XHatchCommands.HatchProperties outputProperties = new XHatchCommands.HatchProperties(
                hatchProperties.PatternName,
                hatchProperties.Scale,
                hatchProperties.Angle,
                Color.FromColorIndex(ColorMethod.ByAci, (short)((hatchIndex % 7) + 1)),
                hatchProperties.BackgroundColor,
                new Transparency(51),
                OutputLayerName,
                hatchProperties.LinetypeName,
                hatchProperties.LinetypeScale,
                hatchProperties.Elevation);
            XHatchCadGeometry.ApplyFinalHatchProperties(
                hatch,
                outputProperties,
                origin);
        }

        /// <summary>
        /// Swallows any regen error so that the caller's rethrow keeps the original exception.
        /// </summary>
        private static void TryRegenAfterFailure(Editor ed)
        {
            try { ed.Regen(); } catch {}
        }

        /// <summary>
        /// Erases the given objects in one transaction. If any step throws, the transaction is
        /// disposed without a commit, so none of them are erased, and the error is swallowed.
        /// </summary>
        private static void TryEraseCommittedPreviewHatches(
            Database db,
            List<ObjectId> previewIds)
        {
            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId objectId in previewIds)
                    {
                        DBObject entity = tr.GetObject(objectId, OpenMode.ForWrite, false);
                        if (entity != null)
                        {
                            entity.Erase();
                        }
                    }

                    tr.Commit();
                }
            }
            catch {}
        }
    }
}
