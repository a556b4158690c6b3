/*
 * Connects AutoCAD model space with the XClean geometry engine: it reads qualifying model-space
 * entities into plain polyline snapshots, reports entities that break the layer, linetype or shape
 * rules, maps engine conflicts back to drawing objects, and writes a cleanup plan back into the
 * drawing. CollectAllowedPolylines builds the list that the other steps share:
 * CollectGeometryErrorObjects looks its entries up by handle and ApplyCleanupPlan indexes it by
 * each result's InputIndex, so the same list must be passed unchanged between these calls.
 * RemoveLegacyDiagnostics erases an older diagnostics layer and its contents.
 * ZoomAndSelectIncorrectObject and GetObjectZoomRectangle bring one reported object into view and
 * select it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SkaiTopas
{
    internal static class XCleanCadGeometry
    {
        /// <summary>
        /// Caches a layer's locked flag per layer id, so each layer record is opened once per scan
        /// rather than once per polyline.
        /// </summary>
        private sealed class LayerInfo
        {
            public bool IsLocked;
        }

        /// <summary>
        /// Layer that RemoveLegacyDiagnostics empties and then tries to purge.
        /// </summary>
        private const string LegacyIncorrectObjectsLayerName = "Incorrect_objects";

        /// <summary>
        /// Scans model space in one transaction. Entities that are block references or get
        /// hierarchy level 0 are skipped silently. Every other entity either goes to
        /// incorrectObjects with all the reasons it fails, or becomes a CadPolylineInfo with
        /// vertices, widths, level, closed flag and elevation. Rejected entities never appear in
        /// the returned list.
        /// </summary>
        internal static List<CadPolylineInfo> CollectAllowedPolylines(
            Database db,
            Dictionary<string, int> hierarchy,
            out List<IncorrectObjectInfo> incorrectObjects)
        {
            List<CadPolylineInfo> polylines = new List<CadPolylineInfo>();
            incorrectObjects = new List<IncorrectObjectInfo>();
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord ms = (BlockTableRecord)transaction.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                Dictionary<ObjectId, LayerInfo> layerCache = new Dictionary<ObjectId, LayerInfo>();

                foreach (ObjectId objectId in ms)
                {
                    // Passing false for openErased means erased ids are not opened as live
                    // objects.
                    Entity entity = transaction.GetObject(objectId, OpenMode.ForRead, false) as Entity;
                    if (entity == null || entity is BlockReference)
                        continue;

                    // Level 0 means neither the layer name nor the linetype name is a key in
                    // hierarchy, or that a key maps to 0.
                    int hierarchyLevel = GetHierarchyLevel(entity, hierarchy);
                    if (hierarchyLevel == 0)
                        continue;

                    List<string> reasons = new List<string>();

                    // Entity.Linetype is the entity's own linetype value, so an entity left at
                    // ByLayer fails this check. The comparison ignores case: layer "ROAD" with
                    // linetype "road" passes.
                    if (!string.Equals(entity.Layer, entity.Linetype, StringComparison.OrdinalIgnoreCase))
                        reasons.Add("Nesutampa sluoksnio ir tiesioginio linijos tipo pavadinimai. Pavadinimai turi sutapti; ByLayer netinka.");

                    Polyline polyline = entity as Polyline;
                    if (polyline == null)
                    {
                        reasons.Add("Neleistinas arba nepalaikomas objekto tipas. Reikalingos tiesinės 2D Polyline.");
                    }
                    else
                    {
                        // A closed polyline has one segment per vertex, an open one has one fewer:
                        // four vertices give 4 segments closed and 3 open.
                        int validSegments = polyline.Closed ? polyline.NumberOfVertices : polyline.NumberOfVertices - 1;
                        for (int i = 0; i < validSegments; i++)
                        {
                            // A nonzero bulge marks an arc segment. The loop stops at the first
                            // one so the reason is added only once.
                            if (Math.Abs(polyline.GetBulgeAt(i)) > 1e-9)
                            {
                                reasons.Add("Polilinija turi lankinių segmentų.");
                                break;
                            }
                        }

                        // Only a normal of +Z passes. A mirrored polyline with normal −Z differs
                        // by a vector of length 2 and is rejected.
                        if ((polyline.Normal - Vector3d.ZAxis).Length > 1e-7)
                        {
                            reasons.Add("Polilinija nėra XY plokštumoje.");
                        }
                    }

                    if (reasons.Count > 0)
                    {
                        incorrectObjects.Add(new IncorrectObjectInfo
                        {
                            Id = objectId,
                            Handle = entity.Handle.ToString(),
                            TypeName = entity.GetType().Name,
                            LayerName = entity.Layer,
                            LinetypeName = entity.Linetype,
                            Reasons = reasons
                        });
                        continue;
                    }

                    // Same count as above. Here polyline is non-null, because a non-polyline
                    // entity always has a reason and has already been skipped.
                    int validSegmentCount = polyline.Closed ? polyline.NumberOfVertices : polyline.NumberOfVertices - 1;
                    LayerInfo layerInfo;
                    if (!layerCache.TryGetValue(polyline.LayerId, out layerInfo))
                    {
                        LayerTableRecord layerRecord = (LayerTableRecord)transaction.GetObject(polyline.LayerId, OpenMode.ForRead);
                        layerInfo = new LayerInfo { IsLocked = layerRecord.IsLocked };
                        layerCache.Add(polyline.LayerId, layerInfo);
                    }

                    CadPolylineInfo info = new CadPolylineInfo
                    {
                        Id = objectId,
                        IsLocked = layerInfo.IsLocked,
                        LinetypeName = polyline.Linetype,
                        Geometry = new XCleanGeometry.PolylineData
                        {
                            Handle = polyline.Handle.ToString(),
                            Level = hierarchyLevel,
                            Closed = polyline.Closed,
                            Elevation = polyline.Elevation
                        }
                    };

                    // StartWidths and EndWidths stay parallel to Vertices. The last vertex of an
                    // open polyline starts no segment, so it gets 0.0: an open three-vertex
                    // polyline stores real widths at 0 and 1 and zeros at 2.
                    for (int i = 0; i < polyline.NumberOfVertices; i++)
                    {
                        Point2d point = polyline.GetPoint2dAt(i);
                        info.Geometry.Vertices.Add(new XCleanGeometry.Point(point.X, point.Y));
                        info.StartWidths.Add(i < validSegmentCount ? polyline.GetStartWidthAt(i) : 0.0);
                        info.EndWidths.Add(i < validSegmentCount ? polyline.GetEndWidthAt(i) : 0.0);
                    }

                    polylines.Add(info);
                }

                transaction.Commit();
            }

            return polylines;
        }

        /// <summary>
        /// Turns the objects named in a GeometryException into report rows. Each conflict handle is
        /// matched case-insensitively against the collected polylines, and handles not in the list
        /// are skipped. ToDictionary throws if two polylines share a handle. Every row carries the
        /// same exception message, with one fixed sentence replaced, as its single reason.
        /// </summary>
        internal static List<IncorrectObjectInfo> CollectGeometryErrorObjects(
            Database db,
            List<CadPolylineInfo> polylines,
            XCleanGeometry.GeometryException error)
        {
            Dictionary<string, CadPolylineInfo> byHandle = polylines.ToDictionary(
                p => p.Geometry.Handle,
                StringComparer.OrdinalIgnoreCase);
            List<IncorrectObjectInfo> result = new List<IncorrectObjectInfo>();

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                foreach (XCleanGeometry.ConflictObject conflict in error.Objects)
                {
                    CadPolylineInfo polyline;
                    if (!byHandle.TryGetValue(conflict.Handle, out polyline))
                        continue;

                    // Reopens the entity to report its current type, layer and linetype rather
                    // than the values stored at collection.
                    Entity entity = (Entity)transaction.GetObject(polyline.Id, OpenMode.ForRead, false);
                    result.Add(new IncorrectObjectInfo
                    {
                        Id = polyline.Id,
                        Handle = entity.Handle.ToString(),
                        TypeName = entity.GetType().Name,
                        LayerName = entity.Layer,
                        LinetypeName = entity.Linetype,
                        RoleName = GetConflictRoleName(conflict.Role),
                        Reasons = new List<string> { error.Message.Replace("Brėžinys nepakeistas.", "Originalūs linijiniai EO nepakeisti.") }
                    });
                }

                transaction.Commit();
            }

            return result;
        }

        /// <summary>
        /// Maps a conflict role to its display label. Any role without a case of its own gets the
        /// generic label.
        /// </summary>
        private static string GetConflictRoleName(XCleanGeometry.ConflictRole role)
        {
            switch (role)
            {
                case XCleanGeometry.ConflictRole.CorrectionSource: return "Korekcijos šaltinis";
                case XCleanGeometry.ConflictRole.ChangedObject: return "Koreguojamas objektas";
                case XCleanGeometry.ConflictRole.ProtectedConnection: return "Saugomos tvarkingos jungties objektas";
                default: return "Susijęs objektas";
            }
        }

        /// <summary>
        /// The layer name takes precedence over the linetype name. With layer "A"→2 and linetype
        /// "B"→3 the result is 2; with an unknown layer it is 3; with neither found it is 0. Name
        /// matching follows whatever comparer the hierarchy dictionary was built with.
        /// </summary>
        internal static int GetHierarchyLevel(Entity entity, Dictionary<string, int> hierarchy)
        {
            string layerName = entity.Layer;
            string linetypeName = entity.Linetype;
            int layerLevel;
            int linetypeLevel;
            bool layerApproved = hierarchy.TryGetValue(layerName, out layerLevel);
            bool linetypeApproved = hierarchy.TryGetValue(linetypeName, out linetypeLevel);

            if (!layerApproved && !linetypeApproved)
                return 0;
            if (!layerApproved)
                return linetypeLevel;

            return layerLevel;
        }

        /// <summary>
        /// Works in two transactions. The first erases entities on the legacy layer in every block
        /// table record that is not an external reference, including layout and block definitions.
        /// The second moves the current layer off the legacy layer if needed and tries to purge it.
        /// The returned count covers erased entities plus one if the layer itself was erased. The
        /// early return disposes the transaction without committing, and nothing has been changed
        /// by then.
        /// </summary>
        internal static int RemoveLegacyDiagnostics(Database db)
        {
            int removed = 0;
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                LayerTable layerTable = (LayerTable)transaction.GetObject(db.LayerTableId, OpenMode.ForRead);
                if (!layerTable.Has(LegacyIncorrectObjectsLayerName))
                    return 0;

                ObjectId legacyLayerId = layerTable[LegacyIncorrectObjectsLayerName];
                LayerTableRecord legacyLayer = (LayerTableRecord)transaction.GetObject(legacyLayerId, OpenMode.ForWrite);
                bool wasLocked = legacyLayer.IsLocked;
                // The layer is unlocked for the duration so that opening entities on it for write
                // succeeds. The original lock state is restored before commit.
                legacyLayer.IsLocked = false;

                BlockTable bt = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                foreach (ObjectId blockId in bt)
                {
                    BlockTableRecord record = (BlockTableRecord)transaction.GetObject(blockId, OpenMode.ForRead);
                    if (record.IsFromExternalReference)
                        continue;

                    foreach (ObjectId objectId in record)
                    {
                        Entity entity = transaction.GetObject(objectId, OpenMode.ForRead, false) as Entity;
                        if (entity == null || entity.LayerId != legacyLayerId)
                            continue;

                        entity.UpgradeOpen();
                        entity.Erase();
                        removed++;
                    }
                }

                legacyLayer.IsLocked = wasLocked;
                transaction.Commit();
            }

            // Runs against the state committed by the first transaction, after all the entities
            // have been erased.
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                LayerTable layerTable = (LayerTable)transaction.GetObject(db.LayerTableId, OpenMode.ForRead);
                ObjectId legacyLayerId = layerTable[LegacyIncorrectObjectsLayerName];
                // The current layer cannot be removed. Layer 0 becomes current instead, and it is
                // thawed, turned on and unlocked first, because a frozen layer cannot be made
                // current.
                if (db.Clayer == legacyLayerId)
                {
                    LayerTableRecord zeroLayer = (LayerTableRecord)transaction.GetObject(layerTable["0"], OpenMode.ForRead);
                    if (zeroLayer.IsFrozen || zeroLayer.IsOff || zeroLayer.IsLocked)
                    {
                        zeroLayer.UpgradeOpen();
                        zeroLayer.IsFrozen = false;
                        zeroLayer.IsOff = false;
                        zeroLayer.IsLocked = false;
                    }
                    db.Clayer = layerTable["0"];
                }

                ObjectIdCollection unusedLayers = new ObjectIdCollection();
                unusedLayers.Add(legacyLayerId);
                // Purge leaves in the collection only the ids that nothing references. If the
                // legacy id is still there, the layer is unused and is erased.
                db.Purge(unusedLayers);
                if (unusedLayers.Count > 0)
                {
                    LayerTableRecord legacyLayer = (LayerTableRecord)transaction.GetObject(legacyLayerId, OpenMode.ForWrite);
                    legacyLayer.Erase();
                    removed++;
                }

                transaction.Commit();
            }

            return removed;
        }

        /// <summary>
        /// Checks that no command is running and that the id still belongs to this document's model
        /// space, throwing InvalidOperationException with a rerun hint naming commandName
        /// otherwise. It then activates and locks the document, switches to the Model tab, zooms to
        /// the entity, makes its layer and the entity visible and editable, and leaves it as the
        /// pickfirst selection. It returns a note describing any settings it changed, or an empty
        /// string.
        /// </summary>
        internal static string ZoomAndSelectIncorrectObject(Document document, ObjectId id, string commandName = "XCLEAN")
        {
            DocumentCollection manager = Application.DocumentManager;
            Document activeDocument = manager.MdiActiveDocument;
            // Both the currently active document and the target document must be idle before the
            // view and selection are changed.
            if ((activeDocument != null && !string.IsNullOrEmpty(activeDocument.CommandInProgress)) ||
                !string.IsNullOrEmpty(document.CommandInProgress))
            {
                throw new InvalidOperationException("Užbaik vykdomą CAD komandą ir paspausk eilutę dar kartą.");
            }

            Database database = document.Database;
            if (!id.IsValid || id.IsErased || id.Database != database)
                throw new InvalidOperationException("Objektas ištrintas arba nebeprieinamas. Vykdyk " + commandName + " iš naujo.");

            if (!ReferenceEquals(activeDocument, document))
                manager.MdiActiveDocument = document;

            bool changedToEditable = false;
            bool enabledPickFirst = false;
            using (document.LockDocument())
            {
                // TileMode true selects the Model tab, where the model-space entity can be zoomed
                // to.
                if (!database.TileMode)
                    database.TileMode = true;

                using (ViewTableRecord view = document.Editor.GetCurrentView())
                {
                    using (Transaction tr = database.TransactionManager.StartTransaction())
                    {
                        Entity entity = tr.GetObject(id, OpenMode.ForRead, false) as Entity;
                        if (entity == null)
                            throw new InvalidOperationException("Objektas nebeprieinamas. Vykdyk " + commandName + " iš naujo.");

                        BlockTable bt = (BlockTable)tr.GetObject(database.BlockTableId, OpenMode.ForRead);
                        if (entity.OwnerId != bt[BlockTableRecord.ModelSpace])
                            throw new InvalidOperationException("Objektas nebėra Model space. Vykdyk " + commandName + " iš naujo.");

                        // Builds the display-to-world matrix from the view direction, target and
                        // twist. Its inverse moves the entity's world extents into the view's own
                        // coordinates, which are the coordinates CenterPoint, Width and Height
                        // use.
                        Matrix3d viewToWorld = Matrix3d.PlaneToWorld(view.ViewDirection);
                        viewToWorld = Matrix3d.Displacement(view.Target - Point3d.Origin) * viewToWorld;
                        viewToWorld = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) * viewToWorld;

                        Extents3d bounds = entity.GeometricExtents;

                        // Transforming extents yields the axis-aligned box around the transformed
                        // corners, so a rotated view can give a rectangle larger than the object.
                        bounds.TransformBy(viewToWorld.Inverse());
                        ObjectZoomRectangle rect = GetObjectZoomRectangle(bounds, view.Width, view.Height);
                        view.CenterPoint = new Point2d(rect.CenterX, rect.CenterY);
                        view.Width = rect.Width;
                        view.Height = rect.Height;

                        LayerTableRecord layer = (LayerTableRecord)tr.GetObject(entity.LayerId, OpenMode.ForRead);
                        // Any of off, frozen or locked causes all three flags to be cleared. The
                        // change is committed with the transaction and reported in the returned
                        // note.
                        if (layer.IsOff || layer.IsFrozen || layer.IsLocked)
                        {
                            layer.UpgradeOpen();
                            layer.IsOff = false;
                            layer.IsFrozen = false;
                            layer.IsLocked = false;
                            changedToEditable = true;
                        }

                        if (!entity.Visible)
                        {
                            entity.UpgradeOpen();
                            entity.Visible = true;
                            changedToEditable = true;
                        }

                        tr.Commit();
                    }

                    // The modified view record is applied after the transaction has committed.
                    document.Editor.SetCurrentView(view);
                }

                document.Editor.Regen();

                // Implied selection is only picked up by the next command while PICKFIRST is on,
                // so the variable is enabled here and the change is reported in the note.
                if (Convert.ToInt32(Application.GetSystemVariable("PICKFIRST")) == 0)
                {
                    Application.SetSystemVariable("PICKFIRST", 1);
                    enabledPickFirst = true;
                }

                document.Editor.SetImpliedSelection(new[] { id });
                document.Editor.UpdateScreen();
                document.Window.Focus();
            }

            string note = changedToEditable ? "Objektas ir jo sluoksnis paruošti redagavimui." : "";
            if (enabledPickFirst)
                note += " Įjungtas objektų parinkimas prieš komandą.";
            // Trim drops the leading space when only the PICKFIRST note is present.
            return note.Trim();
        }

        /// <summary>
        /// Pads the object's box by 20% and widens one side to match the view's aspect ratio,
        /// centred on the box. Example: an object 10×2 in an 800×600 view (aspect 1.333) gives
        /// 12×2.4; since 12/2.4 = 5 exceeds 1.333, the height becomes 12/1.333 = 9, so the result
        /// is 12×9. A zero-size side is treated as 0.01, giving 0.012.
        /// </summary>
        internal static ObjectZoomRectangle GetObjectZoomRectangle(
            Extents3d bounds,
            double viewWidth,
            double viewHeight)
        {
            double objectWidth = bounds.MaxPoint.X - bounds.MinPoint.X;
            double objectHeight = bounds.MaxPoint.Y - bounds.MinPoint.Y;
            // Rejects extents whose width or height is NaN, infinite or negative.
            if (double.IsNaN(objectWidth) || double.IsInfinity(objectWidth) || objectWidth < 0.0 ||
                double.IsNaN(objectHeight) || double.IsInfinity(objectHeight) || objectHeight < 0.0)
            {
                throw new InvalidOperationException("Objektas neturi tinkamų geometrinių ribų.");
            }

            // A zero, negative, NaN or infinite view size falls back to a square aspect ratio.
            double viewAspect = viewWidth / viewHeight;
            if (double.IsNaN(viewAspect) || double.IsInfinity(viewAspect) || viewAspect <= 0.0)
                viewAspect = 1.0;

            double resultWidth = Math.Max(objectWidth, 0.01) * 1.2;
            double resultHeight = Math.Max(objectHeight, 0.01) * 1.2;
            if ((resultWidth / resultHeight) > viewAspect)
            {
                resultHeight = resultWidth / viewAspect;
            }
            else
            {
                resultWidth = resultHeight * viewAspect;
            }

            ObjectZoomRectangle result = new ObjectZoomRectangle();
            result.CenterX = bounds.MinPoint.X + objectWidth * 0.5;
            result.CenterY = bounds.MinPoint.Y + objectHeight * 0.5;
            result.Width = resultWidth;
            result.Height = resultHeight;
            return result;
        }

        /// <summary>
        /// Writes the engine's output into the drawing. The first pass checks the locked flags
        /// captured at collection time before any transaction opens, so a locked target stops the
        /// run with the drawing untouched. The second pass rewrites each changed polyline in place.
        /// </summary>
        internal static void ApplyCleanupPlan(
            Database db,
            List<CadPolylineInfo> polylines,
            XCleanGeometry.CleanupResult result)
        {
            foreach (XCleanGeometry.PolylineResult polylineResult in result.Polylines)
            {
                if (!polylineResult.Changed)
                    continue;
                CadPolylineInfo source = polylines[polylineResult.InputIndex];
                if (source.IsLocked)
                {
                    throw new InvalidOperationException(
                        "Taisoma polilinija yra užrakintame sluoksnyje, Handle " +
                        source.Geometry.Handle + ". Atrakink sluoksnį. Brėžinys nepakeistas.");
                }
            }
            // With nothing changed, no write transaction is opened.
            if (result.ChangedPolylineCount == 0)
                return;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                foreach (XCleanGeometry.PolylineResult polylineResult in result.Polylines)
                {
                    if (!polylineResult.Changed)
                        continue;

                    CadPolylineInfo source = polylines[polylineResult.InputIndex];
                    Polyline polyline = (Polyline)transaction.GetObject(source.Id, OpenMode.ForWrite);
                    // Drops surplus trailing vertices, then overwrites or appends points. Five
                    // existing vertices with a three-vertex output lose two and get points 0–2
                    // reset. Two existing vertices with a four-vertex output get 0–1 reset and 2–3
                    // appended, since i then equals NumberOfVertices. All bulges stay 0.
                    while (polyline.NumberOfVertices > polylineResult.Vertices.Count)
                        polyline.RemoveVertexAt(polyline.NumberOfVertices - 1);

                    for (int i = 0; i < polylineResult.Vertices.Count; i++)
                    {
                        XCleanGeometry.OutputVertex outputVertex = polylineResult.Vertices[i];
                        Point2d point = new Point2d(outputVertex.Position.X, outputVertex.Position.Y);
                        if (i == polyline.NumberOfVertices)
                            polyline.AddVertexAt(i, point, 0.0, 0.0, 0.0);
                        else
                            polyline.SetPointAt(i, point);

                        // Widths are set only on vertices that start a segment, which excludes the
                        // last vertex of an open result. Each width is interpolated along the
                        // source segment at WidthIndex: a source segment from 1 to 3 with
                        // WidthStart 0.5 and WidthEnd 1 gives 2 and 3.
                        if (polylineResult.Closed || i < polylineResult.Vertices.Count - 1)
                        {
                            double startWidth = source.StartWidths[outputVertex.WidthIndex];
                            double endWidth = source.EndWidths[outputVertex.WidthIndex];
                            polyline.SetStartWidthAt(i, startWidth + (endWidth - startWidth) * outputVertex.WidthStart);
                            polyline.SetEndWidthAt(i, startWidth + (endWidth - startWidth) * outputVertex.WidthEnd);
                        }
                    }

                    // Closure is applied after all vertices are in place.
                    polyline.Closed = polylineResult.Closed;
                }

                transaction.Commit();
            }
        }

        /// <summary>
        /// One row of the incorrect-objects report. RoleName is set only for rows built from
        /// geometry conflicts and stays null for rows from CollectAllowedPolylines.
        /// </summary>
        internal sealed class IncorrectObjectInfo
        {
            public ObjectId Id;
            public string Handle;
            public string TypeName;
            public string LayerName;
            public string LinetypeName;
            public List<string> Reasons;
            public string RoleName;
        }

        /// <summary>
        /// Snapshot of one accepted polyline taken at collection. StartWidths and EndWidths are
        /// indexed by source vertex and read through OutputVertex.WidthIndex in ApplyCleanupPlan.
        /// </summary>
        internal sealed class CadPolylineInfo
        {
            public ObjectId Id;
            /// <summary>
            /// Lock state of the polyline's layer at collection time; ApplyCleanupPlan refuses to
            /// change a polyline whose flag is set.
            /// </summary>
            public bool IsLocked;
            public string LinetypeName;
            public XCleanGeometry.PolylineData Geometry;
            public readonly List<double> StartWidths = new List<double>();
            public readonly List<double> EndWidths = new List<double>();
        }

        /// <summary>
        /// Zoom window in view coordinates, assigned directly to the view's CenterPoint, Width and
        /// Height.
        /// </summary>
        internal struct ObjectZoomRectangle
        {
            internal double CenterX;
            internal double CenterY;
            internal double Width;
            internal double Height;
        }
    }
}
