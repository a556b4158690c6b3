/*
 * Enumerates grid points and places block references in the active AutoCAD drawing, mostly through
 * interactive prompts. Every placement follows the same path: open the block table inside a
 * transaction, look up the block by name, build a BlockReference (usually scaled by the drawing's
 * Ltscale), append it to the current space, register it with the transaction, and only then add
 * attribute references. InsertXYBlocks feeds picked points or polyline vertices to InsertXYBlock,
 * which writes coordinate labels. The jig methods and Insert3x55Blocks loop until the user
 * cancels, committing each placed block in its own transaction. A block name missing from the
 * drawing makes the single-insert helpers do nothing and ends the jig loops.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Forms;
using System.Collections.Generic;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ApplicationException = Autodesk.AutoCAD.Runtime.Exception;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

using MapDocument = Autodesk.Gis.Map.ObjectData.MapDocument;
using MapEntity = Autodesk.Gis.Map.ObjectData.MapEntity;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {

        // Kintamieji konstantos

        private double ChamberLengthDiameter = 1.5;
        private double ChamberWidth = 1.5;

        public MyDwgSubroutines()
        {
            // Konstruktorius
        }


        public string HatchCode { get; set; }

        // Section GridLineEx3
        private List<(int x, int y)> GetGridPoints(int xmin, int ymin, int xmax, int ymax, int L)
        {
            // For a positive L, returns each point whose two coordinates are integer multiples of
            // L and lie inside the closed rectangle, ordered column by column (x outer, y inner).
            // A zero step is rejected up front because it would make the divisions below divide by
            // zero.
            if (L == 0)
                throw new ArgumentException("L must be non-zero.", nameof(L));

            // užtikrinam, kad min/max atitiktų tikras intervalo ribas
            if (xmin > xmax)
                (xmax, xmin) = (xmin, xmax);
            if (ymin > ymax)
                (ymax, ymin) = (ymin, ymax);

            var result = new List<(int x, int y)>();

            // Ceiling on the low edge and Floor on the high edge keep only multiples that fall
            // inside the range, including edges that land exactly on a multiple. With L = 10, xmin
            // = 3 and xmax = 25, Ceiling(0.3) = 1 and Floor(2.5) = 2, giving x values 10 and 20;
            // xmin = 0 and xmax = 20 give indices 0 to 2 and x values 0, 10 and 20.
            int startGridX = (int)Math.Ceiling((double)xmin / L);
            int endGridX = (int)Math.Floor((double)xmax / L);
            int startGridY = (int)Math.Ceiling((double)ymin / L);
            int endGridY = (int)Math.Floor((double)ymax / L);

            // When no multiple lies in a range (L = 10, xmin = 3, xmax = 7 gives start 1 and end
            // 0), the loop body never runs and an empty list is returned. Otherwise the list holds
            // (endGridX − startGridX + 1) × (endGridY − startGridY + 1) points.
            for (int gi = startGridX; gi <= endGridX; gi++)
            {
                int gx = gi * L;
                for (int gj = startGridY; gj <= endGridY; gj++)
                {
                    int gy = gj * L;
                    result.Add((gx, gy));
                }
            }
            return result;
        }

        // Section Digits
        private void InsertXYBlock(string BlockName, Point3d InsPoint, double AddScale,
            Autodesk.AutoCAD.DatabaseServices.Transaction acTrans, Autodesk.AutoCAD.DatabaseServices.Database acCurDb)
        {
            // Inserts one block reference at InsPoint into the current space within the caller's
            // transaction. It fills the reference's X and Y attributes from the point and sizes
            // the dynamic KPI property to the attribute text width. If the drawing has no block
            // named BlockName, nothing is drawn and no error is raised. Committing is left to the
            // caller.
            Autodesk.AutoCAD.DatabaseServices.BlockTable acBlkTbl;
            Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec;
            string precisionDigits;
            acBlkTbl = (Autodesk.AutoCAD.DatabaseServices.BlockTable)acTrans.GetObject(acCurDb.BlockTableId,
                                                            Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
            acBlkTblRec = acCurDb.GetCurrentSpace(acTrans,
                            Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
            // Luprec is the drawing's linear-unit precision. It is turned into a fixed-point
            // format string such as "F2" or "F3", so the labels show as many decimals as the
            // drawing units.
            precisionDigits = acCurDb.Luprec.ToString(); // current drawing Linear units format and precision for xy blocks drawings

            if (acBlkTbl.Has(BlockName))
            {
                Autodesk.AutoCAD.DatabaseServices.ObjectId blockId = acBlkTbl[BlockName];

                // Get a pointer to the block.
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blk =
                    (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)
                    acTrans.GetObject(blockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                Autodesk.AutoCAD.DatabaseServices.BlockReference blkref = new Autodesk.AutoCAD.DatabaseServices.BlockReference(InsPoint,
                                                                          blockId);
                // The uniform scale is the drawing's line-type scale times the relative factor
                // chosen by the user; for example, Ltscale 500 and AddScale 0.75 give 375. The
                // scale must be set before the attributes are built, because SetAttributeFromBlock
                // below takes blkref.BlockTransform.
                blkref.ScaleFactors = new Scale3d(acCurDb.Ltscale * AddScale);
                blkref.SetDatabaseDefaults();
                // The reference is appended to the current space and registered with the
                // transaction before any attribute references are added to its collection.
                acBlkTblRec.AppendEntity(blkref);
                acTrans.AddNewlyCreatedDBObject(blkref, true);

                // Append attributes only if blkref has AttributeDefinition collection (it has)
                double KPI_ValueDouble = 15.00; // default text width
                // Iterating the block definition yields each entity it owns. Only attribute
                // definitions produce attribute references; the rest of the geometry is shown
                // through the definition itself.
                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in blk)
                {
                    // If it's an attribute definition, create a real
                    // AttributeReference from it and append it to the block
                    // reference
                    if (id.ObjectClass.Name == "AcDbAttributeDefinition")
                    {
                        Autodesk.AutoCAD.DatabaseServices.AttributeDefinition attrDef =
                            (Autodesk.AutoCAD.DatabaseServices.AttributeDefinition)acTrans.GetObject(id,
                                            Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        Autodesk.AutoCAD.DatabaseServices.AttributeReference attr = new Autodesk.AutoCAD.DatabaseServices.AttributeReference();
                        attr.SetAttributeFromBlock(attrDef, blkref.BlockTransform);

                        // Set atribute text by tag
                        if (attr.Tag == "X")
                        {
                            // The X tag receives the point's Y value and the Y tag receives its X
                            // value. With precisionDigits "2", a Y of 6012345.678 is written as
                            // "6012345.68". InvariantCulture keeps a dot as the decimal separator
                            // whatever the system locale. Attributes with other tags keep the text
                            // from their definition.
                            attr.TextString = InsPoint.Y.ToString("F" + precisionDigits, CultureInfo.InvariantCulture);
                        }
                        else if (attr.Tag == "Y")
                        {
                            attr.TextString = InsPoint.X.ToString("F" + precisionDigits, CultureInfo.InvariantCulture);
                        }

                        blkref.AttributeCollection.AppendAttribute(attr);
                        acTrans.AddNewlyCreatedDBObject(attr, true);

                        // Get attribute string width for control block max extents 
                        if (attr.Bounds != null)
                        {
                            // KPI_ValueDouble is overwritten for each attribute whose bounds are
                            // known. The value that reaches the KPI property therefore comes from
                            // the last such attribute in definition order: its text width plus
                            // half its height as a margin. For example, bounds from 100.0 to 112.0
                            // in X with height 2.5 give 12.0 + 1.25 = 13.25. If no attribute has
                            // bounds, the 15.00 default is used.
                            KPI_ValueDouble = (attr.Bounds.Value.MaxPoint.X - attr.Bounds.Value.MinPoint.X) + attr.Height * 0.5;
                        }
                    }
                }

                // Assign block dynamic properties value
                foreach (Autodesk.AutoCAD.DatabaseServices.DynamicBlockReferenceProperty prop in blkref.DynamicBlockReferencePropertyCollection)
                {
                    // Only a dynamic property named KPI is changed and all other dynamic
                    // properties keep their values. A block without a KPI property gets no width
                    // adjustment.
                    switch (prop.PropertyName)
                    {
                        case "KPI":
                            prop.Value = KPI_ValueDouble;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a mode and a relative scale, then places coordinate-label blocks through
        /// InsertXYBlock, either at points the user picks or at each distinct vertex of selected
        /// lightweight polylines. Escape or any other non-OK result at either keyword prompt ends
        /// the command before anything is drawn.
        /// </summary>
        private void InsertXYBlocks(string BlockName)
        {
            // Get block position and scale

            double blockScale = 1.0;
            bool insertWithPoint = true;
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = doc.Database;
            Editor pEd = doc.Editor;

            // Selection options mode defenition
            PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("\nParink komandos režimą: ");
            pKeyOpts.Keywords.Add("Laužčių viršūnėmis");
            pKeyOpts.Keywords.Add("Po vieną");
            pKeyOpts.AllowArbitraryInput = true;
            pKeyOpts.AllowNone = true;
            pKeyOpts.Keywords.Default = "Po vieną";
            PromptResult pKeyRes = pEd.GetKeywords(pKeyOpts);
            if (pKeyRes.Status == PromptStatus.OK)
            {
                // Only the first character of the result is examined. "Laužčių viršūnėmis" starts
                // with L and switches to polyline-vertex mode, and "Po vieną" starts with P and
                // selects single-point mode. Any other typed text, which AllowArbitraryInput lets
                // through, keeps the initial single-point setting.
                switch (pKeyRes.StringResult.Substring(0, 1))
                {
                    case "L":
                        insertWithPoint = false;
                        break;
                    case "P":
                        insertWithPoint = true;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                return;
            }

            // Selection options mode

            pKeyOpts = new PromptKeywordOptions("\nParink santykinį mastelį: ");
            pKeyOpts.Keywords.Add("0.50");
            pKeyOpts.Keywords.Add("0.75");
            pKeyOpts.Keywords.Add("1.00");
            pKeyOpts.Keywords.Default = "1.00";
            pKeyOpts.AllowNone = true;
            pKeyRes = pEd.GetKeywords(pKeyOpts);
            if (pKeyRes.Status == PromptStatus.OK)
            {
                // Parsing with InvariantCulture keeps "0.75" valid on systems whose decimal
                // separator is a comma. The parsed value becomes AddScale for every block placed
                // in this run.
                blockScale = double.Parse(pKeyRes.StringResult, CultureInfo.InvariantCulture);
            }
            else
            {
                return;
            }
            if (insertWithPoint)
            {
                PromptPointResult pPtRes;
                PromptPointOptions pPtOpts = new PromptPointOptions("");
                // Prompt for the start point
                pPtOpts.Message = "\nRodyk tašką arba parink santykinį mastelį (užbaik su ESC): ";
                // Each picked point gets its own transaction, committed at once, so blocks already
                // placed stay in the drawing when the user ends the loop with Escape or any other
                // non-OK result.
                while ((pPtRes = pEd.GetPoint(pPtOpts)).Status == PromptStatus.OK)
                {
                    // Start a transaction
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        InsertXYBlock(BlockName, pPtRes.Value, blockScale, acTrans, acCurDb);
                        // Save the new object to the database
                        acTrans.Commit();
                    }
                }
            }
            else
            {
                // Select a polyline
                PromptSelectionResult pSelRes;
                var selVertList = new Point3dCollection();
                // The filter on DXF group 0 admits only LWPOLYLINE entities, which is what makes
                // the cast to Polyline below hold for every selected object.
                Autodesk.AutoCAD.DatabaseServices.TypedValue[] tvs = new Autodesk.AutoCAD.DatabaseServices.TypedValue[1] {
                            new Autodesk.AutoCAD.DatabaseServices.TypedValue(
                                (int)Autodesk.AutoCAD.DatabaseServices.DxfCode.Start, "LWPOLYLINE") };
                SelectionFilter filter = new SelectionFilter(tvs);
                PromptSelectionOptions opts = new PromptSelectionOptions();
                opts.MessageForAdding = "\nPrink laužtes: ";
                opts.MessageForRemoval = "\nPašalink laužtes: ";
                opts.AllowDuplicates = false;
                pSelRes = pEd.GetSelection(opts, filter);
                if (pSelRes.Status == PromptStatus.OK)
                {
                    // Start a transaction
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        foreach (SelectedObject Obj in pSelRes.Value)
                        {
                            var pline = (Autodesk.AutoCAD.DatabaseServices.Polyline)acTrans.GetObject(Obj.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            for (var i = 0; i <= pline.NumberOfVertices - 1; i++)
                            {
                                var vertex = pline.GetPoint3dAt(i);
                                // A vertex shared by several polylines, or repeated within one,
                                // gets only one label, because Contains checks the collection
                                // before each Add.
                                if (!selVertList.Contains(vertex)) selVertList.Add(vertex);
                            }
                        }
                        // All labels are created in the same transaction that read the vertices
                        // and are committed together, so an exception while inserting discards the
                        // whole batch. An empty vertex list just commits a transaction with
                        // nothing added.
                        if (selVertList.Count > 0)
                        {
                            foreach (Point3d pt in selVertList)
                            {
                                InsertXYBlock(BlockName, pt, blockScale, acTrans, acCurDb);
                            }
                        }
                        // Save the new object to the database
                        acTrans.Commit();
                    }
                }
            }
        }

        // Section MyAttributes
        private void InsertMyBlock(string BlockName, Point3d p,
        Autodesk.AutoCAD.DatabaseServices.Transaction acTrans, Autodesk.AutoCAD.DatabaseServices.Database acCurDb)
        {
            // Inserts one reference of BlockName at p in the current space, scaled by the
            // drawing's line-type scale, inside the caller's transaction. A block name missing
            // from the drawing is ignored silently and nothing is committed here.
            Autodesk.AutoCAD.DatabaseServices.BlockTable acBlkTbl;
            acBlkTbl = (Autodesk.AutoCAD.DatabaseServices.BlockTable)acTrans.GetObject(acCurDb.BlockTableId,
                                                            Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

            if (acBlkTbl.Has(BlockName))
            {
                Autodesk.AutoCAD.DatabaseServices.ObjectId blockId = acBlkTbl[BlockName];

                // Get a pointer to the block.
                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blk =
                    (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)
                    acTrans.GetObject(blockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec;
                acBlkTblRec = acCurDb.GetCurrentSpace(acTrans, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);

                Autodesk.AutoCAD.DatabaseServices.BlockReference blkref = new Autodesk.AutoCAD.DatabaseServices.BlockReference(p, blockId);
                blkref.ScaleFactors = new Scale3d(acCurDb.Ltscale);
                blkref.SetDatabaseDefaults();

                // Add the block reference to the model space
                acBlkTblRec.AppendEntity(blkref);
                acTrans.AddNewlyCreatedDBObject(blkref, true);

                // The attribute helper is called only after the reference has been appended to the
                // current space and added to the transaction, so it works on a reference that
                // already belongs to the database.
                blkref.NewBlockRefAppendAttribFromBlockDef(acTrans, blk);
            }
        }

        /// <summary>
        /// Repeats placement of BlockName with BlockMovingJig, building a fresh reference in a
        /// fresh transaction on each round, until the jig returns false or the block is not
        /// defined. scale1 forces a unit scale instead of the line-type scale. altitudeZ copies the
        /// final Z of the insertion point into an attribute tagged Altitude.
        /// </summary>
        private void InsertMyBlocksJig(string BlockName, bool altitudeZ = false, bool scale1 = false)
        {
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = AcadApp.DocumentManager.MdiActiveDocument.Database;
            bool cancelled = false;
            do
            {
                // Start a transaction
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read
                    Autodesk.AutoCAD.DatabaseServices.BlockTable acBlkTbl;
                    acBlkTbl = (Autodesk.AutoCAD.DatabaseServices.BlockTable)acTrans.GetObject(acCurDb.BlockTableId,
                                                                     Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    // A missing block sets cancelled, so the loop ends after one pass and the
                    // transaction is disposed without commit. While the block exists, cancelled
                    // stays false here, which is what keeps the do-while running after each
                    // committed insertion.
                    cancelled = !acBlkTbl.Has(BlockName);
                    if (!cancelled)
                    {
                        Autodesk.AutoCAD.DatabaseServices.ObjectId blockId = acBlkTbl[BlockName];

                        // Get a pointer to the block.
                        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blk =
                            (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)
                            acTrans.GetObject(blockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                        // Create the new block reference
                        Autodesk.AutoCAD.DatabaseServices.BlockReference blkref;
                        // The origin is only a starting position. The Z written to Altitude
                        // further down is read from blkref.Position after the jig has returned
                        // true.
                        blkref = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Point3d(0, 0, 0), blockId);
                        if (scale1)
                        {
                            blkref.ScaleFactors = new Scale3d(1.0);
                        }
                        else
                        {
                            blkref.ScaleFactors = new Scale3d(acCurDb.Ltscale);
                        }
                        blkref.SetDatabaseDefaults();
                        var result = BlockMovingJig.Jig(blkref, "\nĮterpimo taškas: ");
                        if (result)
                        {
                            // Get the current space for and add the drawing entity
                            var acBlkTblRec = acCurDb.GetCurrentSpace(acTrans,
                                Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                            acBlkTblRec.AppendEntity(blkref);
                            acTrans.AddNewlyCreatedDBObject(blkref, true);

                            blkref.NewBlockRefAppendAttribFromBlockDef(acTrans, blk);

                            if (altitudeZ)
                            {
                                var altitude = blkref.GetAttributeReference(acTrans, "Altitude",
                                    Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                                if (altitude != null)
                                {
                                    // The Z value is formatted with AsString(2) and written only
                                    // when the reference has an attribute tagged Altitude;
                                    // otherwise the reference is committed with its definition's
                                    // attribute text.
                                    altitude.TextString = blkref.Position.Z.AsString(2);
                                }
                            }
                            // Save the new object to the database
                            acTrans.Commit();
                        }
                        else
                        {
                            cancelled = true;
                            // A false jig result ends the loop. The reference of this round was
                            // never appended, and the abort drops the transaction while earlier
                            // rounds stay committed.
                            acTrans.Abort();
                        }
                    }
                }
            } while (cancelled == false);
        }

        /// <summary>
        /// Runs the same round-by-round loop as InsertMyBlocksJig, but placement goes through
        /// BlockMovingRotating.Jig, the scale is always the drawing's line-type scale, and there is
        /// no altitude handling.
        /// </summary>
        private void InsertMyBlocksMovingRotatingJig(string BlockName)
        {
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = AcadApp.DocumentManager.MdiActiveDocument.Database;
            bool cancelled = false;
            do
            {
                // Start a transaction
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read
                    Autodesk.AutoCAD.DatabaseServices.BlockTable acBlkTbl;
                    acBlkTbl = (Autodesk.AutoCAD.DatabaseServices.BlockTable)acTrans.GetObject(acCurDb.BlockTableId,
                                                                Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    cancelled = !acBlkTbl.Has(BlockName);
                    if (!cancelled)
                    {
                        Autodesk.AutoCAD.DatabaseServices.ObjectId blockId = acBlkTbl[BlockName];

                        // Get a pointer to the block.
                        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blk =
                            (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)
                            acTrans.GetObject(blockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        // Create the new block reference
                        Autodesk.AutoCAD.DatabaseServices.BlockReference blkref = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Point3d(0, 0, 0), blockId);
                        blkref.ScaleFactors = new Scale3d(acCurDb.Ltscale);
                        blkref.SetDatabaseDefaults();
                        var result = BlockMovingRotating.Jig(blkref);
                        if (result)
                        {
                            // Get the current space for and add the drawing entity
                            var acBlkTblRec = acCurDb.GetCurrentSpace(acTrans,
                                Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                            acBlkTblRec.AppendEntity(blkref);
                            acTrans.AddNewlyCreatedDBObject(blkref, true);

                            blkref.NewBlockRefAppendAttribFromBlockDef(acTrans, blk);

                            // Save the new object to the database
                            acTrans.Commit();
                        }
                        else
                        {
                            cancelled = true;
                            acTrans.Abort();
                        }
                    }
                }
            } while (cancelled == false);
        }

        /// <summary>
        /// Works like the single-argument overload, except the uniform scale comes from the caller
        /// instead of Ltscale. For example, scale 1.0 places the block at its defined size whatever
        /// the drawing's line-type scale.
        /// </summary>
        private void InsertMyBlocksMovingRotatingJig(string BlockName, double scale)
        {
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = AcadApp.DocumentManager.MdiActiveDocument.Database;
            bool cancelled = false;
            do
            {
                // Start a transaction
                using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read
                    Autodesk.AutoCAD.DatabaseServices.BlockTable acBlkTbl;
                    acBlkTbl = (Autodesk.AutoCAD.DatabaseServices.BlockTable)acTrans.GetObject(acCurDb.BlockTableId,
                                                                Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    cancelled = !acBlkTbl.Has(BlockName);
                    if (!cancelled)
                    {
                        Autodesk.AutoCAD.DatabaseServices.ObjectId blockId = acBlkTbl[BlockName];

                        // Get a pointer to the block.
                        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blk =
                            (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)
                            acTrans.GetObject(blockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        // Create the new block reference
                        Autodesk.AutoCAD.DatabaseServices.BlockReference blkref = new Autodesk.AutoCAD.DatabaseServices.BlockReference(new Point3d(0, 0, 0), blockId);
                        blkref.ScaleFactors = new Scale3d(scale);
                        blkref.SetDatabaseDefaults();
                        var result = BlockMovingRotating.Jig(blkref);
                        if (result)
                        {
                            // Get the current space for and add the drawing entity
                            var acBlkTblRec = acCurDb.GetCurrentSpace(acTrans,
                                Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                            acBlkTblRec.AppendEntity(blkref);
                            acTrans.AddNewlyCreatedDBObject(blkref, true);

                            blkref.NewBlockRefAppendAttribFromBlockDef(acTrans, blk);

                            // Save the new object to the database
                            acTrans.Commit();
                        }
                        else
                        {
                            cancelled = true;
                            acTrans.Abort();
                        }
                    }
                }
            } while (cancelled == false);
        }

        /// <summary>
        /// Places numbered junction blocks in a loop: it asks for an insertion point, an optional
        /// direction point and a number, and commits each block in its own transaction. Escape or
        /// Enter at the insertion-point prompt, or any non-OK result at the number prompt, ends the
        /// loop and keeps the blocks already placed.
        /// </summary>
        private void Insert3x55Blocks(string BlockName)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database acCurDb = doc.Database;
            Editor pEd = doc.Editor;

            // blockNumInt holds the last number used and seeds the next default. It is incremented
            // before each number prompt and then replaced by the value actually accepted, so
            // entering 7 makes the next default 8.
            int blockNumInt = 0;

            // Prompt for the start point
            PromptPointOptions ppo = new PromptPointOptions("");
            while (true)
            {
                ppo.Message = "\nJungties numerio įterpimo taškas: ";
                // AllowNone is set on the shared options object, so it applies to both the
                // insertion-point and the direction prompt. Enter at the first prompt returns a
                // non-OK status and ends the loop.
                ppo.AllowNone = true;
                PromptPointResult pPtRes = pEd.GetPoint(ppo);
                if (pPtRes.Status == PromptStatus.OK)
                {
                    ppo.Message = "\nPasukimo kampas (ENTER = 0): ";
                    PromptPointResult angPtRes = pEd.GetPoint(ppo);
                    var directionPoint = pPtRes.Value;
                    // The second point only gives the direction. If Enter is pressed at this
                    // prompt, directionPoint stays equal to the insertion point, the vector length is
                    // zero, and the rotation stays 0.
                    if (angPtRes.Status == PromptStatus.OK) directionPoint = angPtRes.Value;

                    blockNumInt = blockNumInt + 1;
                    PromptIntegerOptions pIntOpts = new PromptIntegerOptions("\nJungties numeris: ");
                    pIntOpts.AllowNegative = false;
                    pIntOpts.AllowZero = false;
                    pIntOpts.DefaultValue = blockNumInt;
                    pIntOpts.LowerLimit = 1;
                    pIntOpts.UseDefaultValue = true;
                    PromptIntegerResult pIntRes = pEd.GetInteger(pIntOpts);
                    if (pIntRes.Status == PromptStatus.OK)
                    {
                        using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                        {
                            blockNumInt = pIntRes.Value;
                            // Open the Block table record Model space) for write
                            Autodesk.AutoCAD.DatabaseServices.BlockTableRecord acBlkTblRec = acCurDb.GetCurrentSpace(acTrans,
                                Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                            // Open the Block table for read
                            Autodesk.AutoCAD.DatabaseServices.BlockTable acBlkTbl;
                            acBlkTbl = (Autodesk.AutoCAD.DatabaseServices.BlockTable)acTrans.GetObject(acCurDb.BlockTableId,
                                                            Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            Point3d p = pPtRes.Value;
                            // If the block is missing, nothing is inserted, but the transaction is
                            // still committed and the number typed still becomes the base for the
                            // next default.
                            if (acBlkTbl.Has(BlockName))
                            {
                                Autodesk.AutoCAD.DatabaseServices.ObjectId blockId = acBlkTbl[BlockName];

                                // Get a pointer to the block.
                                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord blk =
                                    (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)
                                    acTrans.GetObject(blockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                                // Create the new block reference
                                Autodesk.AutoCAD.DatabaseServices.BlockReference blkref =
                                    new Autodesk.AutoCAD.DatabaseServices.BlockReference(p, blockId);

                                blkref.SetDatabaseDefaults();

                                // Block rotation
                                var vect = p.GetVectorTo(directionPoint);
                                // AngleOnPlane on a default Plane measures the direction
                                // counter-clockwise from the X axis in the XY plane; a direction
                                // point straight above the insertion point gives π/2. Rotation and
                                // scale are set before the attributes are created, so the
                                // BlockTransform passed to SetAttributeFromBlock includes them.
                                if (vect.Length > 0) blkref.Rotation = vect.AngleOnPlane(new Plane());

                                // MultiplyBy scales each axis factor by Ltscale and keeps their
                                // ratio. With the factors of 1 a new reference starts with and
                                // Ltscale 250, the block is scaled 250 on every axis.
                                blkref.ScaleFactors = blkref.ScaleFactors.MultiplyBy(acCurDb.Ltscale);

                                // Add the block reference to the model space
                                acBlkTblRec.AppendEntity(blkref);
                                acTrans.AddNewlyCreatedDBObject(blkref, true);

                                // parse number to string to attribute text value 
                                var strTextString = blockNumInt.ToString();

                                // Block attributes insert
                                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in blk)
                                {
                                    // If it's an attribute definition, create a real
                                    // AttributeReference from it and append it to the block
                                    // reference
                                    if (id.ObjectClass.Name == "AcDbAttributeDefinition")
                                    {
                                        Autodesk.AutoCAD.DatabaseServices.AttributeDefinition attrDef =
                                            (Autodesk.AutoCAD.DatabaseServices.AttributeDefinition)acTrans.GetObject(id,
                                                                        Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                                        Autodesk.AutoCAD.DatabaseServices.AttributeReference attr =
                                            new Autodesk.AutoCAD.DatabaseServices.AttributeReference();
                                        attr.SetAttributeFromBlock(attrDef, blkref.BlockTransform);

                                        // Set atribute text by tag
                                        if (attr.Tag == "Imones_nr")
                                        {
                                            attr.TextString = strTextString;
                                            var rotationDouble = attr.Rotation;
                                            // For the Imones_nr attribute, an angle pointing into
                                            // the left half-plane is turned by π so that the text
                                            // direction points right. Angles in (π/2, π) get π
                                            // added and land in (3π/2, 2π); angles in [π, 3π/2)
                                            // get π subtracted. The two tests never both fire,
                                            // because adding π lifts the value above 3π/2.
                                            // Example: 2.0 becomes about 5.14 and 3.5 becomes
                                            // about 0.36, while exactly π/2 and values from 3π/2
                                            // upward are kept.
                                            if (rotationDouble > Math.PI / 2.0)
                                            {
                                                if (rotationDouble < Math.PI)
                                                {
                                                    rotationDouble = rotationDouble + Math.PI;
                                                }
                                                if (rotationDouble >= Math.PI & rotationDouble < (3.0 * Math.PI / 2.0))
                                                {
                                                    rotationDouble = rotationDouble - Math.PI;
                                                }
                                            }
                                            attr.Rotation = rotationDouble;
                                        }
                                        // Every attribute definition produces an attribute
                                        // reference, whatever its tag. Tags other than Imones_nr
                                        // keep their definition text and the rotation taken from
                                        // the block transform.
                                        blkref.AttributeCollection.AppendAttribute(attr);
                                        acTrans.AddNewlyCreatedDBObject(attr, true);
                                    }
                                }
                            }
                            // Save the new object to the database
                            acTrans.Commit();
                        }
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }
    }
}
