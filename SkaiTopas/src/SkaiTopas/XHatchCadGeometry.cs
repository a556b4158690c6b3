/*
 * Draws temporary circle markers on screen, gathers straight polyline edges drawn with allowed
 * linetypes, maps boundary issues back to drawing entities, and manages a translucent solid
 * preview hatch that is either replaced by a styled final hatch or erased. For hatching,
 * CreatePreviewHatchInTransaction builds the hatch from loops oriented by AppendPolylineLoop.
 * ShowPreviewAndConfirm commits that preview and asks a callback. RemovePreviewHatches then erases
 * the preview and, on acceptance, clones it. The clone is appended with AppendHatchToSpace and
 * styled by ApplyFinalHatchProperties. SuspendUndoRecording returns a scope that switches undo
 * recording off and restores it on dispose.
 */
using System;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas
{
    internal static class XHatchCadGeometry
    {
        /// <summary>
        /// Alpha used only for the preview hatch's Transparency; the final hatch takes its
        /// transparency from HatchProperties instead.
        /// </summary>
        private const byte HatchAlpha = 51;

        /// <summary>
        /// Draws each point as a 24-chord circle with DrawVector in colour index 1, without
        /// highlight, as temporary graphics only. An empty list returns before the view is read.
        /// Any failure is reported as an editor message and not rethrown.
        /// </summary>
        internal static void DrawRiskMarkers(Editor ed, System.Collections.Generic.List<Point2d> points)
        {
            if (points.Count == 0) return;
            try
            {
                using (var view = ed.GetCurrentView())
                {
                    // The radius scales with the view so markers keep one screen size, with a tiny
                    // floor for a degenerate view; a view 500 units high gives a radius of 3.
                    double radius = Math.Max(Math.Abs(view.Height) * 0.006, 0.000001);
                    // Maps the circle into the plane facing the viewer, so markers stay round in a
                    // rotated or 3D view.
                    var toWorld = Matrix3d.PlaneToWorld(view.ViewDirection);
                    // DrawVector takes UCS coordinates, so each world point is brought back
                    // through the inverse of the current UCS.
                    var toUcs = ed.CurrentUserCoordinateSystem.Inverse();
                    foreach (var center in points)
                    {
                        var first = MarkerPoint(center, radius, 0, toWorld, toUcs);
                        var previous = first;
                        // Runs to 24 inclusive: the last angle is 2π, which lands on the first
                        // point and closes the circle.
                        for (int i = 1; i <= 24; i++)
                        {
                            var current = MarkerPoint(center, radius, Math.PI * 2 * i / 24.0, toWorld, toUcs);
                            ed.DrawVector(previous, current, 1, false);
                            previous = current;
                        }
                    }
                }
                ed.UpdateScreen();
            }
            catch (System.Exception exc)
            {
                ed.WriteMessage("\nĮspėjimas: laikinų žymų nepavyko parodyti: {0}", exc.Message);
            }
        }

        /// <summary>
        /// Rotates a circle offset into the view plane, adds it to the centre's X and Y while
        /// keeping the offset's Z, so the centre is taken at world Z 0, then converts the result to
        /// UCS.
        /// </summary>
        private static Point3d MarkerPoint(Point2d center, double radius, double angle,
            Matrix3d toWorld, Matrix3d toUcs)
        {
            var world = new Point3d(radius * Math.Cos(angle), radius * Math.Sin(angle), 0)
                .TransformBy(toWorld);
            return new Point3d(center.X + world.X, center.Y + world.Y, world.Z)
                .TransformBy(toUcs);
        }

        /// <summary>
        /// Merges issue reasons per entity handle and returns one record for each entity in the
        /// scanned space whose handle has issues. Handles absent from that space yield nothing. The
        /// result follows the space's iteration order, not the order of the issues.
        /// </summary>
        internal static System.Collections.Generic.List<XCleanCadGeometry.IncorrectObjectInfo>
            CollectBoundaryErrorObjects(Database db, System.Collections.Generic.IEnumerable<XHatchGeometry.BoundaryIssue> issues,
            bool modelSpace = false)
        {
            var result = new System.Collections.Generic.List<XCleanCadGeometry.IncorrectObjectInfo>();
            var grouped = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (var issue in issues)
            {
                // Issues with no handle cannot be matched to an entity and are dropped.
                if (string.IsNullOrEmpty(issue.Source.Handle)) continue;
                if (!grouped.TryGetValue(issue.Source.Handle, out var reasons))
                    grouped.Add(issue.Source.Handle, reasons = new System.Collections.Generic.List<string>());
                // Reason text is compared exactly, so two issues with one reason on the same
                // handle yield a single entry.
                if (!reasons.Contains(issue.Reason)) reasons.Add(issue.Reason);
            }
            // No handles means nothing to look up, so no transaction is started.
            if (grouped.Count == 0) return result;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ObjectId spaceId = db.CurrentSpaceId;
                // With modelSpace set, Model Space is scanned even when a paper layout is current.
                if (modelSpace)
                    spaceId = ((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace];
                var space = (BlockTableRecord)tr.GetObject(spaceId, OpenMode.ForRead);
                foreach (ObjectId id in space)
                {
                    var entity = tr.GetObject(id, OpenMode.ForRead, false) as Entity;
                    if (entity == null) continue;
                    // The dictionary ignores case, so handle strings match regardless of hex
                    // letter case.
                    if (!grouped.TryGetValue(entity.Handle.ToString(), out var reasons)) continue;
                    result.Add(new XCleanCadGeometry.IncorrectObjectInfo
                    {
                        Id = id,
                        Handle = entity.Handle.ToString(),
                        TypeName = entity.GetType().Name,
                        LayerName = entity.Layer,
                        LinetypeName = entity.Linetype,
                        Reasons = reasons,
                        RoleName = string.Empty
                    });
                }
                tr.Commit();
            }
            return result;
        }


        /// <summary>
        /// Returns every non-degenerate edge of the lightweight polylines in the current space that
        /// are themselves visible and lie on a layer that is on and thawed. Their effective
        /// linetype must be in allowedLinetypes, matched with that set's own comparer. Layer data
        /// is read once per layer and cached.
        /// </summary>
        internal static System.Collections.Generic.List<XHatchGeometry.RawSegment> CollectAllowedSegments(Database db,
            System.Collections.Generic.HashSet<string> allowedLinetypes)
        {
            var result = new System.Collections.Generic.List<XHatchGeometry.RawSegment>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
                var layers = new System.Collections.Generic.Dictionary<ObjectId, LayerInfo>();

                foreach (ObjectId id in space)
                {
                    var polyline = tr.GetObject(id, OpenMode.ForRead, false) as Polyline;
                    if (polyline == null || !polyline.Visible) continue;
                    if (!layers.TryGetValue(polyline.LayerId, out LayerInfo layer))
                    {
                        var record = tr.GetObject(polyline.LayerId, OpenMode.ForRead) as LayerTableRecord;
                        // A layer that does not open as a LayerTableRecord skips the polyline and
                        // is not cached, so it is looked up again next time.
                        if (record == null) continue;
                        layer = new LayerInfo();
                        layer.IsVisible = !record.IsOff && !record.IsFrozen;
                        var lineRecord = tr.GetObject(record.LinetypeObjectId, OpenMode.ForRead) as LinetypeTableRecord;
                        layer.LinetypeName = lineRecord == null ? null : lineRecord.Name;
                        layers.Add(polyline.LayerId, layer);
                    }
                    if (!layer.IsVisible) continue;

                    string linetypeName = GetEffectiveLinetypeName(polyline, layer);
                    // A null or empty linetype name, for example when the layer's linetype could
                    // not be read, always excludes the polyline.
                    if (string.IsNullOrEmpty(linetypeName) || !allowedLinetypes.Contains(linetypeName)) continue;

                    // A single source object is shared by all segments of this polyline, so an arc
                    // error found on any edge shows on every segment, earlier ones included.
                    var source = new XHatchGeometry.SegmentSource
                    {
                        Handle = polyline.Handle.ToString(),
                        LinetypeName = linetypeName
                    };
                    int count = polyline.NumberOfVertices;
                    if (count < 2) continue;
                    // A closed polyline with 4 vertices gives 4 edges, the last from vertex 3 back
                    // to 0 through the modulo; an open one gives 3.
                    int limit = polyline.Closed ? count : count - 1;
                    for (int i = 0; i < limit; i++)
                    {
                        double bulge = polyline.GetBulgeAt(i);
                        // An arc edge is still stored as its straight chord A–B with its bulge
                        // kept; only the shared error text marks it.
                        if (Math.Abs(bulge) > 0.000000001)
                            source.InputError = "Kontūrą formuojanti polilinija turi lankinių segmentų.";
                        int nextIndex = (i + 1) % count;
                        Point2d a = polyline.GetPoint2dAt(i);
                        Point2d b = polyline.GetPoint2dAt(nextIndex);
                        // Zero-length edges are dropped, after the bulge check, so such an edge
                        // can still set the error.
                        if (XHatchGeometry.Distance(a, b) <= 0.000000001) continue;
                        result.Add(new XHatchGeometry.RawSegment { A = a, B = b, Bulge = bulge, Source = source });
                    }
                }
                tr.Commit();
            }
            return result;
        }

        /// <summary>
        /// Resolves "ByLayer", in any letter case, to the layer's linetype; every other value,
        /// including "ByBlock", is returned unchanged.
        /// </summary>
        private static string GetEffectiveLinetypeName(Entity entity, LayerInfo layerInfo)
        {
            string name = entity.Linetype;
            if (string.Equals(name, "ByLayer", StringComparison.OrdinalIgnoreCase)) return layerInfo.LinetypeName;
            return name;
        }

        /// <summary>
        /// The preview is committed and the screen regenerated before confirmPreview runs, so the
        /// user sees it while deciding. The preview is removed whatever the answer. Only on
        /// acceptance is its clone added as the final hatch, and the callback's answer is returned.
        /// </summary>
        internal static bool ShowPreviewAndConfirm(Database db, Editor ed, XHatchGeometry.LoopInfo outer,
            System.Collections.Generic.List<XHatchGeometry.LoopInfo> holes,
            XHatchCommands.HatchProperties hatchProperties,
            Func<bool> confirmPreview,
            Point2d? origin = null)
        {
            var previewIds = new System.Collections.Generic.List<ObjectId>();
            var finalHatches = new System.Collections.Generic.List<Hatch>();
            // Once the final hatch is committed, the previews are already erased, so the catch
            // block must not try cleanup again.
            bool hatchCommitted = false;
            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    CreatePreviewHatchInTransaction(db, tr, outer, holes, origin, previewIds);
                    tr.Commit();
                }

                ed.Regen();
                ed.UpdateScreen();

                bool accepted = confirmPreview();
                // Clones are made only when accepted; on rejection the returned list is empty and
                // the previews are simply erased.
                finalHatches = RemovePreviewHatches(db, previewIds, copyForFinal: accepted);

                if (accepted)
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        // A single preview was created above, so the first clone is the whole
                        // boundary set.
                        Hatch finalHatch = finalHatches[0];
                        AppendHatchToSpace(db, tr, finalHatch);
                        ApplyFinalHatchProperties(finalHatch, hatchProperties, origin);
                        // Evaluated again after styling so the new pattern, scale and angle are
                        // applied to the boundaries.
                        finalHatch.EvaluateHatch(true);
                        tr.Commit();
                    }
                    hatchCommitted = true;
                }

                ed.Regen();

                return accepted;
            }
            catch
            {
                // Covers failures before the final commit, including one inside
                // RemovePreviewHatches, whose transaction was rolled back and so left the previews
                // in place.
                if (!hatchCommitted)
                    TryErasePreviewHatches(db, previewIds);
                // A failing regen is ignored so the original exception is the one rethrown.
                try { ed.Regen(); }
                catch { }
                throw;
            }
            finally
            {
                // Clones are disposed on every exit path, including after the accepted one was
                // appended and committed.
                foreach (var clone in finalHatches) clone.Dispose();
            }
        }

        /// <summary>
        /// Meant for a using block: undo recording stays off until the returned object is disposed.
        /// </summary>
        internal static IDisposable SuspendUndoRecording(Database db)
        {
            return new UndoRecordingScope(db);
        }

        /// <summary>
        /// Erases all previews in one transaction and returns clones if asked. A missing id, or one
        /// that does not open as a Hatch, throws out of the using block. The transaction then ends
        /// without commit, so nothing is erased, and any clones made so far are disposed before
        /// rethrowing.
        /// </summary>
        internal static System.Collections.Generic.List<Hatch> RemovePreviewHatches(Database db,
            System.Collections.Generic.List<ObjectId> previewIds, bool copyForFinal)
        {
            var clones = new System.Collections.Generic.List<Hatch>();
            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in previewIds)
                    {
                        var preview = tr.GetObject(id, OpenMode.ForWrite, false) as Hatch;
                        if (preview == null) throw new InvalidOperationException("Laikinas peržiūros Hatch objektas neberastas.");
                        // Cloned before Erase, so the copy keeps the preview's boundaries and
                        // settings but is not yet in any database.
                        if (copyForFinal) clones.Add((Hatch)preview.Clone());
                        preview.Erase();
                    }
                    tr.Commit();
                }
                return clones;
            }
            catch
            {
                foreach (var clone in clones) clone.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Best-effort cleanup that never throws. Erased objects may be opened and are skipped, and
        /// a failure on one id does not stop the others.
        /// </summary>
        internal static void TryErasePreviewHatches(Database db,
            System.Collections.Generic.List<ObjectId> previewIds)
        {
            try
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId id in previewIds)
                    {
                        try
                        {
                            var preview = tr.GetObject(id, OpenMode.ForWrite, true);
                            if (preview != null && !preview.IsErased)
                                preview.Erase();
                        }
                        catch { }
                    }
                    tr.Commit();
                }
            }
            catch { }
        }


        /// <summary>
        /// Adds the hatch to the current space and moves it to the bottom of the draw order so
        /// other geometry draws over it; the caller's transaction must still be committed.
        /// </summary>
        internal static void AppendHatchToSpace(Database db, Transaction tr, Hatch hatch)
        {
            var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            space.AppendEntity(hatch);
            tr.AddNewlyCreatedDBObject(hatch, true);
            var drawOrder = (DrawOrderTable)tr.GetObject(space.DrawOrderTableId, OpenMode.ForWrite);
            var ids = new ObjectIdCollection();
            ids.Add(hatch.ObjectId);
            drawOrder.MoveToBottom(ids);
        }

        internal static void ApplyFinalHatchProperties(Hatch hatch,
            XHatchCommands.HatchProperties hatchProperties,
            Point2d? origin = null)
        {
            // The comparison is case-sensitive. Any other name is loaded as a custom pattern, with
            // scale and angle set first, since the pattern builds its lines from them.
            if (hatchProperties.PatternName == "SOLID")
            {
                hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            }
            else
            {
                hatch.PatternScale = hatchProperties.Scale;
                hatch.PatternAngle = hatchProperties.Angle;
                hatch.SetHatchPattern(HatchPatternType.CustomDefined, hatchProperties.PatternName);
            }
            // The remaining properties are copied as given, whatever the pattern type.
            hatch.Color = hatchProperties.Color;
            hatch.BackgroundColor = hatchProperties.BackgroundColor;
            hatch.Transparency = hatchProperties.Transparency;
            hatch.LinetypeScale = hatchProperties.LinetypeScale;
            hatch.Linetype = hatchProperties.LinetypeName;
            hatch.Layer = hatchProperties.LayerName;
            hatch.Elevation = hatchProperties.Elevation;
            // Without an origin the hatch keeps its current one, which for a preview clone is the
            // preview's origin.
            if (origin.HasValue)
                hatch.Origin = origin.Value;
        }

        /// <summary>
        /// Builds a non-associative solid hatch in the current space with a Z normal and elevation
        /// 0, placed below other geometry. The outer loop is written with its orientation
        /// unreversed relative to the holes, which are written opposite. The caller must commit the
        /// transaction.
        /// </summary>
        internal static Hatch CreatePreviewHatchInTransaction(Database db, Transaction tr,
            XHatchGeometry.LoopInfo outer, System.Collections.Generic.List<XHatchGeometry.LoopInfo> holes,
            Point2d? origin = null,
            System.Collections.Generic.List<ObjectId> trackedPreviewIds = null)
        {
            var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            var hatch = new Hatch();
            hatch.SetDatabaseDefaults(db);
            hatch.Normal = Vector3d.ZAxis;
            hatch.Elevation = 0;
            hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            hatch.Transparency = new Transparency(HatchAlpha);
            space.AppendEntity(hatch);
            tr.AddNewlyCreatedDBObject(hatch, true);
            // The id is recorded as soon as it exists so the caller can erase the preview if a
            // later step throws.
            if (trackedPreviewIds != null)
                trackedPreviewIds.Add(hatch.ObjectId);
            var drawOrder = (DrawOrderTable)tr.GetObject(space.DrawOrderTableId, OpenMode.ForWrite);
            var ids = new ObjectIdCollection();
            ids.Add(hatch.ObjectId);
            drawOrder.MoveToBottom(ids);
            hatch.Associative = false;
            hatch.HatchStyle = HatchStyle.Normal;
            if (origin.HasValue)
                hatch.Origin = origin.Value;

            AppendPolylineLoop(hatch, outer, HatchLoopTypes.External | HatchLoopTypes.Polyline, false);
            foreach (var hole in holes)
                AppendPolylineLoop(hatch, hole, HatchLoopTypes.External | HatchLoopTypes.Polyline, true);
            hatch.EvaluateHatch(true);
            return hatch;
        }

        /// <summary>
        /// Copies the vertices, reverses them when the sign of SignedArea disagrees with the wanted
        /// orientation, and closes the loop by repeating the first point, with all bulges zero. A
        /// square of 4 points becomes 5 vertices; a loop with no vertices makes points[0] throw.
        /// </summary>
        private static void AppendPolylineLoop(Hatch hatch, XHatchGeometry.LoopInfo loop,
            HatchLoopTypes loopType, bool wantCounterClockwise)
        {
            var points = new System.Collections.Generic.List<Point2d>(loop.Vertices);
            bool isCounterClockwise = XHatchGeometry.SignedArea(points) > 0;
            if (isCounterClockwise != wantCounterClockwise) points.Reverse();
            var vertices = new Point2dCollection();
            var bulges = new DoubleCollection();
            foreach (Point2d point in points)
            {
                vertices.Add(point);
                bulges.Add(0.0);
            }
            vertices.Add(points[0]);
            bulges.Add(0.0);
            hatch.AppendLoop(loopType, vertices, bulges);
        }

        /// <summary>
        /// Remembers the recording state at construction and turns recording off only if it was on.
        /// Dispose restores that state only when it has changed, re-enabling it or turning it off
        /// again.
        /// </summary>
        private sealed class UndoRecordingScope : IDisposable
        {
            private readonly Database database;
            private readonly bool wasRecording;

            internal UndoRecordingScope(Database db)
            {
                database = db;
                wasRecording = db.UndoRecording;
                if (wasRecording) db.DisableUndoRecording(true);
            }

            public void Dispose()
            {
                if (database.UndoRecording != wasRecording)
                    database.DisableUndoRecording(!wasRecording);
            }
        }

        /// <summary>
        /// Per-layer cache entry; LinetypeName stays null when the layer's linetype record cannot
        /// be read as a LinetypeTableRecord.
        /// </summary>
        private sealed class LayerInfo
        {
            public bool IsVisible;
            public string LinetypeName;
        }
    }
}
