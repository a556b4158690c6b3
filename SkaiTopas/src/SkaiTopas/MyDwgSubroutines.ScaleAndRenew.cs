/*
 * Provides editor commands that work on the active drawing, each run inside its own transaction on
 * the drawing database. The commands convert old 2D polylines to lightweight polylines, change the
 * linetype scale and rescale related blocks, texts and hatches to match, and straighten arcs in
 * lightweight polylines. RenewDrawing rewrites "V" to "kV" in a fixed list of block definitions,
 * collects model-space entities that have a TIO row into a set, and calls Renew on each of them.
 * It then offers to erase orphan ID points in a second transaction. The private helpers VtokVBTR
 * and sutvarkytItamposVienetus serve only that unit rewrite.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        /// <summary>
        /// Replaces selected 2D polylines with lightweight polylines in the current space. The
        /// original objects are erased, so their ObjectIds do not carry over to the new entities.
        /// </summary>
        public void Polyline2dToPolyline()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            TypedValue[] filterlist = new TypedValue[1];
            // The DXF start name POLYLINE matches every old-style polyline type, including 3D
            // ones, so the selection can hold objects that the class-name check below skips.
            filterlist[0] = new TypedValue((int)DxfCode.Start, "POLYLINE");
            SelectionFilter filter = new SelectionFilter(filterlist);
            PromptSelectionOptions opts = new PromptSelectionOptions();
            opts.MessageForAdding = "\nParink 2D polilinijas keitimui į polilinijas (įvesk _ALL visoms): ";
            PromptSelectionResult res = ed.GetSelection(opts, filter);
            // The count covers simple, fit-curve and exploded conversions alike. It is reported
            // only when the selection succeeded.
            int converted = 0;
            if (res.Status == PromptStatus.OK)
            {
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord btr = acCurDb.GetCurrentSpace(trans, OpenMode.ForWrite);
                    foreach (SelectedObject so in res.Value)
                    {
                        ObjectId id = so.ObjectId;
                        // Only the runtime class AcDb2dPolyline is handled; other objects picked
                        // up by the DXF filter stay untouched and are not counted.
                        if (id.ObjectClass.Name == "AcDb2dPolyline")
                        {
                            Polyline2d polyline2d = (Polyline2d)trans.GetObject(id, OpenMode.ForWrite);
                            // Simple and fit-curve types go through ConvertFrom. Every other curve
                            // type takes the explode path below.
                            if (polyline2d.PolyType == Poly2dType.SimplePoly || polyline2d.PolyType == Poly2dType.FitCurvePoly)
                            {
                                Polyline polyline = new Polyline();
                                // transferId false keeps the 2D polyline as its own object, which
                                // is why it is erased after the new polyline is appended.
                                polyline.ConvertFrom(polyline2d, transferId: false);

                                btr.AppendEntity(polyline);
                                trans.AddNewlyCreatedDBObject(polyline, true);

                                polyline2d.Erase();
                                converted++;
                            }
                            else
                            {
                                // For the remaining types the curve is exploded into segments, and
                                // a new vertex list is built from their endpoints.
                                DBObjectCollection entitySet = new DBObjectCollection();
                                polyline2d.Explode(entitySet);

                                Point2dCollection points = new Point2dCollection();
                                // Each exploded entity is cast to Line, so the vertex list is
                                // built only from straight segment endpoints.
                                foreach (Line line in entitySet)
                                {
                                    Point2d startPoint = line.StartPoint.ToPoint2d();
                                    Point2d endPoint = line.EndPoint.ToPoint2d();

                                    // Contains compares exact coordinates. A shared endpoint is
                                    // therefore added once, so segments A-B and B-C give vertices
                                    // A, B, C. For a closed shape the final endpoint equals the
                                    // first start point and is skipped, and the Closed flag
                                    // restores the closing segment.
                                    if (!points.Contains(startPoint))
                                    {
                                        points.Add(startPoint);
                                    };
                                    if (!points.Contains(endPoint))
                                    {
                                        points.Add(endPoint);
                                    };
                                };

                                Polyline polyline = new Polyline();
                                for (int i = 0; i < points.Count; i++)
                                {
                                    // Every vertex gets zero bulge and zero start and end widths,
                                    // so the result is made only of straight segments.
                                    polyline.AddVertexAt(i, points[i], 0, 0, 0);
                                };
                                // Layer, color, lineweight, elevation, linetype scale and the
                                // closed flag are copied by hand because this path does not use
                                // ConvertFrom.
                                polyline.Layer = polyline2d.Layer;
                                polyline.Color = polyline2d.Color;
                                polyline.LineWeight = polyline2d.LineWeight;
                                polyline.Elevation = polyline2d.Elevation;
                                polyline.LinetypeScale = polyline2d.LinetypeScale;
                                polyline.Closed = polyline2d.Closed;

                                btr.AppendEntity(polyline);
                                trans.AddNewlyCreatedDBObject(polyline, true);

                                // replace linetype with properties of Polyline2d
                                polyline.Linetype = polyline2d.Linetype;

                                polyline2d.Erase();
                                converted++;
                            };
                        };
                    };
                    // All conversions are committed together. An exception before this point would
                    // abort the whole batch.
                    trans.Commit();
                };
                ed.WriteMessage("\n2D polilinijų, kurios pakeistos į polilinijas: " + converted.ToString() + " vnt. ");
            };
        }

        /// <summary>
        /// Asks for a drawing scale and sets LTSCALE to scale divided by 1000 for the five listed
        /// values. If the scale changed, it can multiply block references, texts and hatches in
        /// model space by the ratio between the new and old LTSCALE.
        /// </summary>
        public void SetDrawingScale()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            // The old value is kept so the ratio between the new and old scale can be computed
            // after the prompt.
            double oldLts = acCurDb.Ltscale;
            PromptIntegerOptions intOpt = new PromptIntegerOptions("\nĮvesk brėžinio mastelį (200, 500, 1000, 2000, 5000): ");
            intOpt.AllowNone = true;
            intOpt.AllowNegative = false;
            intOpt.UseDefaultValue = true;
            // The default shown is derived from the current LTSCALE. For example, 0.5 gives 500
            // and 2.0 gives 2000, and the cast drops any fraction.
            intOpt.DefaultValue = (int)(acCurDb.Ltscale * 1000);
            PromptIntegerResult getIntScale = acDoc.Editor.GetInteger(intOpt);
            if (getIntScale.Status == PromptStatus.OK)
            {
                // Any value other than the five listed leaves LTSCALE as it was, so the factor
                // stays 1 and the method returns early.
                switch (getIntScale.Value)
                {
                    case 200:
                        acCurDb.Ltscale = 0.2;
                        break;
                    case 500:
                        acCurDb.Ltscale = 0.5;
                        break;
                    case 1000:
                        acCurDb.Ltscale = 1.0;
                        break;
                    case 2000:
                        acCurDb.Ltscale = 2.0;
                        break;
                    case 5000:
                        acCurDb.Ltscale = 5.0;
                        break;
                    default:
                        break;
                };
            };
            // Example: old LTSCALE 0.5 and an entered scale of 2000 give 2.0 / 0.5 = 4. Blocks,
            // text heights and hatch pattern scales are then multiplied by 4.
            double factor = acCurDb.Ltscale / oldLts;

            // A cancelled or empty scale prompt also ends here, because LTSCALE is unchanged.
            if (factor == 1) { return; }; // nothing to do

            // The factor is shown in the question so the user sees the multiplier before
            // confirming. Only the "Taip" keyword leads to rescaling, and "Ne" or a cancel leave
            // the entities unchanged.
            PromptKeywordOptions keywordOpt = new PromptKeywordOptions("\nAr dauginsime blokų, tekstų ir brūkšniavimų mastelį iš " + factor.ToString());
            keywordOpt.AllowNone = false;
            keywordOpt.Keywords.Add("Taip");
            keywordOpt.Keywords.Add("Ne");
            PromptResult getKeywordResult = ed.GetKeywords(keywordOpt);
            Matrix3d matrix3 = Matrix3d.Identity;
            if (getKeywordResult.Status == PromptStatus.OK)
            {
                if (getKeywordResult.StringResult == "Taip")
                {
                    using (Transaction transaction = acCurDb.TransactionManager.StartTransaction())
                    {
                        BlockTable blockTable = transaction.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                        // Only model space is scanned, and it is opened for read. Each entity is
                        // upgraded to write only once it qualifies.
                        BlockTableRecord btr = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                        foreach (ObjectId entId in btr)
                        {
                            switch (entId.ObjectClass.DxfName)
                            {
                                case "INSERT":
                                    BlockReference br = (BlockReference)transaction.GetObject(entId, OpenMode.ForRead);
                                    // References for which GetTIOrow returns null are skipped. The
                                    // same test guards texts and hatches.
                                    if (br.GetTIOrow(transaction) == null) { continue; };

                                    br.UpgradeOpen();
                                    // Scaling about the insertion point keeps each block where it
                                    // is placed while its size changes by the factor.
                                    matrix3 = Matrix3d.Scaling(factor, br.Position);
                                    br.TransformBy(matrix3);
                                    break;
                                case "TEXT":
                                    DBText dbText = (DBText)transaction.GetObject(entId, OpenMode.ForRead);
                                    // only proper TIO entity texts can be scaled 
                                    if (dbText.GetTIOrow(transaction) == null) { continue; };

                                    dbText.UpgradeOpen();
                                    // Only the height changes. The insertion point and width
                                    // factor stay as they were.
                                    dbText.Height *= factor;
                                    break;
                                case "HATCH":
                                    Hatch hatch = (Hatch)transaction.GetObject(entId, OpenMode.ForRead);
                                    if (hatch.GetTIOrow(transaction) != null)
                                    {
                                        hatch.UpgradeOpen();
                                        // The pattern type and name are read before the scale is
                                        // changed, so SetHatchPattern can reapply the same pattern
                                        // with the new scale.
                                        HatchPatternType hatchPatternType = hatch.PatternType;
                                        string pattern = hatch.PatternName;
                                        hatch.PatternScale *= factor;

                                        hatch.SetHatchPattern(hatchPatternType, pattern);

                                        // Re-evaluating the hatch rebuilds its fill, so the new
                                        // pattern scale shows without a manual regen.
                                        hatch.EvaluateHatch(true);

                                    };
                                    break;
                                default:
                                    break;
                            };

                        };
                        transaction.Commit();
                    };
                };
            };
        }

        /// <summary>
        /// Converts arcs in selected lightweight polylines to straight segments by calling
        /// RemoveBulges with a tolerance the user enters.
        /// </summary>
        public void PolylinesRemoveBulges()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // The current space is opened for write but is not otherwise used below.
                BlockTableRecord BTR = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                TypedValue[] filterlist = new TypedValue[1];
                filterlist[0] = new TypedValue((int)DxfCode.Start, "LWPOLYLINE");
                SelectionFilter filter = new SelectionFilter(filterlist);
                PromptSelectionOptions opts = new PromptSelectionOptions();
                // Typing this keyword during selection limits the work to polylines for which
                // GetTIOrow returns a row.
                opts.Keywords.Add("Tik gktr eo");
                var allowed = opts.Keywords.GetDisplayString(true);
                opts.MessageForAdding = "\nParink polilinijas (įvesk _ALL visoms): " + allowed;
                opts.AllowDuplicates = false;
                // The flag starts true, which means all selected polylines with arcs are
                // processed. The KeywordInput handler sets it to false the moment the keyword is
                // entered, and the selection goes on.
                bool NeTikGKTRobjektai = true;
                opts.KeywordInput += (object sender, SelectionTextInputEventArgs e) => NeTikGKTRobjektai = false;
                PromptSelectionResult res = ed.GetSelection(opts, filter);
                int n = 0;
                if (res.Status == PromptStatus.OK)
                {
                    PromptDoubleOptions disOpt = new PromptDoubleOptions("\nĮvesk maksimalų nesutapimo atstumą: ");
                    disOpt.AllowNegative = false;
                    disOpt.AllowNone = false;
                    // Zero and negative tolerances are rejected. Pressing Enter takes the default
                    // of 0.02 drawing units.
                    disOpt.AllowZero = false;
                    disOpt.DefaultValue = 0.02;
                    disOpt.UseDefaultValue = true;
                    // Esc at the tolerance ends the command with nothing changed.
                    PromptDoubleResult disRes = ed.GetDouble(disOpt);
                    if (disRes.Status != PromptStatus.OK) { return; };
                    double maxDistance = disRes.Value;
                    foreach (SelectedObject so in res.Value)
                    {
                        Polyline pline = (Polyline)acTrans.GetObject(so.ObjectId, OpenMode.ForWrite);
                        // With the flag still true, every selected polyline that has bulges is
                        // processed. Otherwise the second branch also requires a TIO row, so with
                        // the keyword given an arc polyline without a row is left as it is.
                        if (NeTikGKTRobjektai && pline.HasBulges)
                        {
                            pline.RemoveBulges(maxDistance);
                            n++;
                        }
                        else if (pline.GetTIOrow(acTrans) != null && pline.HasBulges)
                        {
                            pline.RemoveBulges(maxDistance);
                            n++;
                        };
                    };
                    // The count includes only polylines that had bulges. Selected ones without
                    // arcs are opened but not counted.
                    ed.WriteMessage("\nPolilinijų, kurių lankai pakeisti į laužtes: " + n.ToString() + " vnt. ");
                };
                // This commit also runs when the selection was cancelled. In that case nothing was
                // modified.
                acTrans.Commit();
            };
        }

        /// <summary>
        /// Scans a block definition for the first TEXT whose string is exactly "V" and changes it
        /// to "kV". It returns true after that single change and stops, so at most one text per
        /// definition is rewritten.
        /// </summary>
        private bool VtokVBTR(BlockTableRecord blkTblRec, Transaction acTrans)
        {

            foreach (ObjectId id in blkTblRec)
            {
                if (id.ObjectClass.DxfName == "TEXT")
                {
                    DBText dBText = (DBText)acTrans.GetObject(id, OpenMode.ForRead);
                    if (dBText.TextString == "V")
                    {
                        // The owning block record is upgraded before the text is modified. It is
                        // only upgraded if it is not already open for write.
                        if (!blkTblRec.IsWriteEnabled) { blkTblRec.UpgradeOpen(); };
                        dBText.UpgradeOpen();
                        dBText.TextString = "kV";
                        return true;
                    };
                };
            };

            return false;

        }

        /// <summary>
        /// Applies VtokVBTR to the named block definition and to every anonymous block returned by
        /// GetAnonymousBlockIds for it. If any of them changed, every reference is flagged for
        /// redraw so the new text shows. The out value is false when the block is missing or
        /// nothing changed.
        /// </summary>
        private void sutvarkytItamposVienetus(string blockName, BlockTable BT, Transaction acTrans, out bool itampaVoltais)
        {
            itampaVoltais = false;

            if (BT.Has(blockName))
            {
                BlockTableRecord blockTableRecord = (BlockTableRecord)acTrans.GetObject(BT[blockName], OpenMode.ForRead);
                bool pakeista = VtokVBTR(blockTableRecord, acTrans);

                ObjectIdCollection ids = blockTableRecord.GetAnonymousBlockIds();
                foreach (ObjectId id in ids)
                {
                    BlockTableRecord blkTblRec = (BlockTableRecord)acTrans.GetObject(id, OpenMode.ForRead);
                    // The OR keeps pakeista true once any definition has changed, and every
                    // anonymous block is still visited.
                    pakeista |= VtokVBTR(blkTblRec, acTrans);
                }

                if (pakeista)
                {
                    // Arguments true, false ask for directly inserted references only, without
                    // forcing validity. Each is reopened for write so RecordGraphicsModified can
                    // mark it for regeneration.
                    ObjectIdCollection depIds = blockTableRecord.GetBlockReferenceIds(true, false);
                    foreach (ObjectId objId in depIds)
                    {
                        Entity ent = acTrans.GetObject(objId, OpenMode.ForWrite) as BlockReference;
                        ent.RecordGraphicsModified(true);
                    }

                    // References of the anonymous blocks are separate from the named block's own
                    // references, so they are also marked for redraw.
                    ObjectIdCollection depIdsX = blockTableRecord.GetAnonymousBlockIds();
                    foreach (ObjectId id in depIdsX)
                    {
                        BlockTableRecord anonimoBTR = (BlockTableRecord)id.GetObject(OpenMode.ForRead);
                        ObjectIdCollection blockRefIds = anonimoBTR.GetBlockReferenceIds(true, false);
                        foreach (ObjectId objId in blockRefIds)
                        {
                            Entity ent = acTrans.GetObject(objId, OpenMode.ForWrite) as BlockReference;
                            ent.RecordGraphicsModified(true);

                        }
                    }
                }

                itampaVoltais = pakeista;
            }


        }

        /// <summary>
        /// Refreshes every qualifying model-space entity that has a TIO row by calling Renew on it.
        /// Before that it sets the coordinate system, rewrites voltage units in the listed blocks,
        /// fixes two legacy block names and, if asked, erases orphan ID points.
        /// </summary>
        public void RenewDrawing()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;
            // This instance is passed by ref into every TIOentity constructor, so all collected
            // entities share it during the renewal.
            IdPointsAnnotations idPointsAnnotations = new IdPointsAnnotations();
            List<string> naujuItamposBlokuPavadinimai = new List<string> { "3101", "3102", "3103", "3104", "3105", "3106", "3107", "3108" };

            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // The coordinate system is set first, inside the same transaction as everything
                // below, so it is committed or aborted together with the renewal.
                acCurDb.SetCoordinateSystemLKS94(acTrans);
                BlockTable BT = (BlockTable)acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead);

                // pakeisti kV esanti tekstinius esamus blokus
                bool itampaVoltais = false;

                // If any of the eight blocks had "V" changed to "kV", itampaVoltais becomes true
                // and is later passed to every Renew call.
                foreach (string blockName in naujuItamposBlokuPavadinimai)
                {
                    sutvarkytItamposVienetus(blockName, BT, acTrans, out bool pakeista);
                    if (pakeista) { itampaVoltais = true; };
                }

                BlockTableRecord btr = (BlockTableRecord)acTrans.GetObject(BT[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                HashSet<TIOentity> carrier = new HashSet<TIOentity>();

                // i starts at -1 and is increased first in each iteration, so it holds the
                // zero-based index of the entity being handled when an exception is reported.
                int i = -1;

                try
                {
                    foreach (ObjectId acObjId in btr)
                    {
                        i++;

                        SkaiTopasDataSet.TIO_Row tioRow = acObjId.GetTIOrow(acTrans);

                        if (tioRow != null)
                        {
                            ObjectId idToCheck = ObjectId.Null;

                            // When the row has properties, the row's geometric element type
                            // decides which DXF entity kinds are collected. For example, a Plotas
                            // row is collected only from a HATCH and a Polilinija row only from an
                            // LWPOLYLINE.
                            if (tioRow.SavybiuSarasas.Count > 0)
                            {
                                switch (tioRow.Geometrinis_elementas)
                                {
                                    case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                                        if (acObjId.ObjectClass.DxfName == "INSERT")
                                        {
                                            idToCheck = acObjId;
                                        };
                                        break;

                                    case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                                        if (acObjId.ObjectClass.DxfName == "LWPOLYLINE")
                                        {
                                            idToCheck = acObjId;
                                        };
                                        break;

                                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                                        if (acObjId.ObjectClass.DxfName == "LWPOLYLINE" | acObjId.ObjectClass.DxfName == "MLINE")
                                        {
                                            idToCheck = acObjId;
                                        };
                                        break;

                                    case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                                        if (acObjId.ObjectClass.DxfName == "HATCH")
                                        {
                                            idToCheck = acObjId;
                                            Hatch hatch = (Hatch)acTrans.GetObject(idToCheck, OpenMode.ForRead);
                                            // Associativity is turned off before Renew runs, so
                                            // the hatch no longer follows its boundary objects.
                                            if (hatch.Associative)
                                            {
                                                hatch.UpgradeOpen();
                                                hatch.Associative = false;
                                            };
                                        };

                                        break;

                                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas:
                                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele:
                                        if (acObjId.ObjectClass.DxfName == "LWPOLYLINE" | acObjId.ObjectClass.DxfName == "TEXT")
                                        {
                                            idToCheck = acObjId;
                                        };
                                        break;

                                    default:
                                        break;
                                };
                            }
                            else
                            {
                                // Rows without properties are collected only for text types or
                                // code "0002", and then only from a polyline or text entity.
                                if (tioRow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.Tekstas | tioRow.Geometrinis_elementas == SkaiTopasDataSet.GeometrinisElementas.PolilinijaTekstas | tioRow.Kodas == "0002")
                                {
                                    if (acObjId.ObjectClass.DxfName == "LWPOLYLINE" | acObjId.ObjectClass.DxfName == "TEXT")
                                    {
                                        idToCheck = acObjId;
                                    };
                                };
                            };

                            if (idToCheck != ObjectId.Null)
                            {
                                // Each entity that passed the type check is wrapped and stored.
                                // Renewal is deferred until the scan of model space has ended.
                                TIOentity carrierEntity = new TIOentity(acObjId, acTrans, ref idPointsAnnotations, tioRow, true);
                                carrier.Add(carrierEntity);
                            };

                        }
                        else if (acObjId.ObjectClass.DxfName == "INSERT")
                        {
                            // not recorded LT block (probably multiple block LT)

                            BlockReference blockReference = (BlockReference)acTrans.GetObject(acObjId, OpenMode.ForRead);

                            // References of these two legacy blocks have no TIO row. "0001_9" gets
                            // linetype "0001", which is first copied from the template database if
                            // the drawing lacks it, and "0001_10" is moved to layer 0 with a
                            // ByLayer linetype.
                            if (blockReference.Name == "0001_9")
                            {
                                blockReference.UpgradeOpen();

                                string linetype = "0001";
                                if (!((LinetypeTable)acTrans.GetObject(acCurDb.LinetypeTableId, OpenMode.ForRead)).Has(linetype))
                                {
                                    acCurDb.CopyReplaceLinetypeFromTemplateDatabase(acTrans, linetype);
                                };
                                blockReference.Linetype = linetype;
                            }
                            else if (blockReference.Name == "0001_10")
                            {
                                blockReference.UpgradeOpen();

                                blockReference.Layer = "0";
                                blockReference.Linetype = "ByLayer";
                            };
                        };
                    };
                }
                catch (System.Exception excR)
                {
                    // An exception stops the scan at that entity. The transaction still goes on,
                    // so entities already collected are renamed, renewed and committed.
                    System.Windows.Forms.MessageBox.Show(excR.Message + ", ciklo Nr.: " + i.ToString());
                };

                // block will rename below
                if (BT.Has("0001_9")) { ((BlockTableRecord)acTrans.GetObject(BT["0001_9"], OpenMode.ForWrite)).Name = "0001"; };
                // The definitions are renamed only after the scan, because the loop above finds
                // the references by their old names.
                if (BT.Has("0001_10")) { ((BlockTableRecord)acTrans.GetObject(BT["0001_10"], OpenMode.ForWrite)).Name = "Siaures_rodykle"; };

                Autodesk.AutoCAD.Runtime.ProgressMeter pm = new Autodesk.AutoCAD.Runtime.ProgressMeter();
                pm.Start("Atnaujinamas EDR: ");
                // The meter limit equals the number of collected entities, and it moves one step
                // per Renew call.
                pm.SetLimit(carrier.Count);
                foreach (TIOentity tioEntity in carrier)
                {
                    pm.MeterProgress();
                    tioEntity.Renew(pagalKortDlg: false, itampaVoltais: itampaVoltais);
                };
                // The commit comes before the meter stops, so all Renew changes and the renames
                // land in a single commit.
                acTrans.Commit();
                pm.Stop();
                pm.Dispose();

                ed.WriteMessage("\nEDR sėkmingai atnaujintas. ");
            };

            // The orphan-point question is asked only after the renewal transaction has ended. Its
            // default answer is "Ne", and only "Taip" leads to any erasure.
            PromptKeywordOptions optRemoveIdPoints = new PromptKeywordOptions("")
            {
                Message = "\nAr pašalinti nesusietus su linijiniais EO ID taškus? ",
            };
            optRemoveIdPoints.Keywords.Add("Taip");
            optRemoveIdPoints.Keywords.Add("Ne");
            optRemoveIdPoints.Keywords.Default = "Ne";

            PromptResult removeIdPoints = ed.GetKeywords(optRemoveIdPoints);
            if (removeIdPoints.Status == PromptStatus.OK && removeIdPoints.StringResult == "Taip")
            {
                // A fresh instance is created here instead of the one passed to the TIOentity
                // objects during renewal, and GetOrphanLineObjectIdPoints2020 is called on it.
                idPointsAnnotations = new IdPointsAnnotations();
                ObjectIdCollection ids = idPointsAnnotations.GetOrphanLineObjectIdPoints2020();
                if (ids.Count > 0)
                {
                    // Erasure runs in its own transaction, separate from the committed renewal, so
                    // it changes only the returned ID points.
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        foreach (ObjectId acObjId in ids)
                        {
                            ((Entity)acTrans.GetObject(acObjId, OpenMode.ForWrite)).Erase();
                        }
                        acTrans.Commit();
                    }
                };
                // The message reports the number of ids returned, including zero when none were
                // found.
                ed.WriteMessage("\nPašalinta ID taškų: " + ids.Count.ToString() + " vnt. ");
            };
        }
    }
}
