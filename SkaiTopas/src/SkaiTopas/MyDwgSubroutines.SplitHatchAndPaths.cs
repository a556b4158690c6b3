/*
 * Implements three editor commands on the active drawing, each running inside one transaction. The
 * first splits a hatch, either into one hatch per loop group or along a picked polyline. The new
 * hatches are then moved to the bottom of the draw order. When the hatch has a TIO row, its linked
 * point blocks are erased and one new block is inserted per new hatch, with the XData copied over
 * and a shared GUID stored on both objects. The second draws a polyline through same-name,
 * same-layer blocks whose numeric attribute falls between two picked blocks, in number order. The
 * third inserts new elevation blocks at picked points, with altitudes interpolated linearly along
 * the path between two picked elevation blocks.
 */
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using SkaiTopas;
using System.Linq;
using Clipper2Lib;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        /// <summary>
        /// Everything happens in one transaction that is committed at the end, even on the cancel
        /// branches; in those cases nothing has been modified. If the first pick is not OK, no
        /// transaction is opened at all.
        /// </summary>
        public void SplitHatch()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var acDb = doc.Database;

            var pone = new PromptEntityOptions("\nParink brūkšniavimą, kurį nori skaidyti: ");
            pone.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
            pone.AddAllowedClass(typeof(Hatch), false);
            var pker = ed.GetEntity(pone);

            if (pker.Status == PromptStatus.OK)
            {
                var hatchObjId = pker.ObjectId;
                var hatchObjectIdColl = new ObjectIdCollection();
                using (var tr = acDb.TransactionManager.StartTransaction())
                {
                    var bt = (BlockTable)tr.GetObject(acDb.BlockTableId, OpenMode.ForRead);

                    // Opened for write because the new hatches and the replacement blocks are
                    // appended to the current space.
                    var currentSpace = MyExtensions.GetCurrentSpace(acDb, tr, OpenMode.ForWrite);

                    var hatchCandidate = (Entity)tr.GetObject(hatchObjId, OpenMode.ForRead);

                    // These defaults stay in use only when there is no TIO row; in that case
                    // outList stays empty and the block stage never reads them.
                    var xdataCol = new Dictionary<string, string>();//Surenkam skaidymo brūkšniavimo poligono TIO_Row duomenų reikšmes ir X-Data reikšmes.
                    var attvisCol = new Dictionary<string, bool>();
                    // Ltscale is only a fallback scale. It is replaced by the scale factors of the
                    // linked point blocks, and when there are several blocks the last one
                    // enumerated wins.
                    var scale3d = new Scale3d(acDb.Ltscale);
                    // Stays empty unless tioYes. It is only read when outList is non-empty, which
                    // also requires tioYes, so by then it holds tio.Kodas.
                    string templateBlockName_ = "";
                    var IdPoints2020 = new ObjectIdCollection();

                    SkaiTopasDataSet.TIO_Row tio = hatchObjId.GetTIOrow(tr);
                    // This flag decides whether new hatches go into outList, and therefore whether
                    // the whole block re-creation stage runs.
                    bool tioYes = tio != null;
                    if (tioYes)
                    {
                        var ctio = new IdPointsAnnotations();
                        var to = new TIOentity(hatchObjId, tr, ref ctio, tio, true);
                        xdataCol = to.XDATAValueCollection;
                        attvisCol = to.AttributesVisibilityCollection; ;

                        // The ids are kept so the old linked blocks can be erased after the split.
                        // Each iteration overwrites scale3d.
                        foreach (var vienas in to.IdPoints2020)
                        {
                            IdPoints2020.Add(vienas.ObjectId);
                            scale3d = ((BlockReference)tr.GetObject(vienas.ObjectId, OpenMode.ForRead)).ScaleFactors;
                        }

                        templateBlockName_ = tio.Kodas;
                    }

                    var hatch = (Hatch)hatchCandidate;
                    var outList = new List<Hatch>();

                    // Each key counts as one group; each value is the set of loops that becomes
                    // one new hatch. One group, or none, falls through to the polyline split.
                    var dic = hatch.GetSingleHatchLoopGroups(); //Surenkamas grupuotų struktūrų sąrašas

                    if (dic.Keys.Count > 1)
                    {
                        var pko = new PromptKeywordOptions("\nParinktas brūkšniavimas yra daugianaris. Ar skaidysi vienanariais? ");
                        pko.Keywords.Add("Taip");
                        pko.Keywords.Add("Ne");
                        pko.Keywords.Default = "Taip";
                        var pr = ed.GetKeywords(pko);
                        // Any answer other than Taip, or a cancelled prompt, only prints a message
                        // and leaves the hatch as it is.
                        if (pr.Status == PromptStatus.OK && pr.StringResult == "Taip")
                        {
                            foreach (var item in dic.Values)
                            {
                                var hatchNew = new Hatch();

                                foreach (var hl in item)
                                {
                                    hatchNew.AppendLoop(hl);
                                }
                                // The new hatch is built from copied loops rather than boundary
                                // objects, so it is made non-associative.
                                hatchNew.Associative = false;
                                // The hatch is added to the space and registered with the
                                // transaction before its properties are copied and its pattern is
                                // evaluated.
                                currentSpace.AppendEntity(hatchNew);
                                tr.AddNewlyCreatedDBObject(hatchNew, true);

                                // CopyProperties takes its argument by ref as Entity, and a Hatch
                                // variable cannot be passed there, so an Entity local is used.
                                Entity reNew = hatchNew;
                                hatchCandidate.CopyProperties(ref reNew, true);

                                hatchNew.EvaluateHatch(true);
                                // The ids collected here drive the draw-order move and the count
                                // message after the branches.
                                hatchObjectIdColl.Add(hatchNew.ObjectId);

                                if (tioYes)
                                {
                                    outList.Add(hatchNew);
                                }
                            }
                            // The hatch was opened for read, so it must be upgraded before it is
                            // erased, after all parts exist.
                            hatch.UpgradeOpen();
                            hatch.Erase();
                            ed.WriteMessage($"\nDaugianaris brūkšniavimas suskaidytas į vienanarius ({dic.Keys.Count} vnt.)");
                        }
                        else
                        { ed.WriteMessage("\nKomanda nutraukta."); }
                    }
                    else
                    {
                        // The highlight shows which hatch is being split while the user picks the
                        // polyline. It is removed on both outcomes of that pick.
                        hatch.Highlight();

                        var polOne = new PromptEntityOptions("\nParink poliliniją, kuri skiria brūkšniavimą: ");
                        polOne.SetRejectMessage("\nKlaida! Parink poliliniją! ");
                        polOne.AddAllowedClass(typeof(Polyline), false);
                        var polEntRes = ed.GetEntity(polOne);

                        if (polEntRes.Status == PromptStatus.OK)
                        {
                            var polyline = (Polyline)tr.GetObject(polEntRes.ObjectId, OpenMode.ForRead);
                            // An empty result is read as "the polyline does not divide the hatch".
                            var hatchNew = MyExtensions.Split(hatch, polyline, tr);
                            for (int i = 0; i < hatchNew.Count; i++)
                            {
                                currentSpace.AppendEntity(hatchNew[i]);
                                tr.AddNewlyCreatedDBObject(hatchNew[i], true);

                                Entity re1New = hatchNew[i];
                                hatchCandidate.CopyProperties(ref re1New, true);

                                hatchNew[i].EvaluateHatch(true);
                                hatchObjectIdColl.Add(hatchNew[i].ObjectId);

                                if (tioYes)
                                {
                                    outList.Add(hatchNew[i]);
                                }
                            }
                            hatch.Unhighlight();
                            // The original hatch is erased only when at least one piece was
                            // produced; otherwise it stays and a message explains why.
                            if (hatchNew.Count > 0)
                            {
                                hatch.UpgradeOpen();
                                hatch.Erase();
                            }
                            else
                            { ed.WriteMessage($"\nBrūkšniavimas nesuskaidytas, nes polilinija neskiria brūkšniavimo! "); }
                        }
                        else
                        {
                            hatch.Unhighlight();
                            ed.WriteMessage("\nKomanda nutraukta.");
                        }
                    }

                    // Both split branches fill this collection. The new hatches are placed beneath
                    // the other objects of the current space.
                    if (hatchObjectIdColl.Count > 0)
                    {
                        var drawOrder = (DrawOrderTable)tr.GetObject(currentSpace.DrawOrderTableId, OpenMode.ForWrite);
                        drawOrder.MoveToBottom(hatchObjectIdColl);
                        ed.WriteMessage($"\nBrūkšniavimas suskaidytas į {hatchObjectIdColl.Count} vnt.");
                    }

                    // outList is non-empty only when a TIO row existed and new hatches were
                    // created. The old point blocks are erased first, then one block is inserted
                    // per new hatch.
                    if (outList.Count > 0)
                    {
                        foreach (ObjectId vienas in IdPoints2020)
                        {
                            tr.GetObject(vienas, OpenMode.ForWrite).Erase();
                        }

                        if (!bt.Has(templateBlockName_))
                        {
                            acDb.CopyReplaceBlockFromTemplateDatabase(tr, templateBlockName_);
                        }

                        foreach (var item in outList)
                        {
                            // Each replacement block is inserted at its hatch's Origin.
                            var posNew = item.Origin.ToPoint3d();
                            // Every new hatch gets the same XData values that were read from the
                            // original.
                            item.AttachXDataGKTR2020(tr, xdataCol, true);
                            if (bt.Has(templateBlockName_))
                            {
                                var templateObjId = bt[templateBlockName_]; //objId on block definition
                                var templateBtr = (BlockTableRecord)tr.GetObject(templateObjId, OpenMode.ForRead);

                                var prBlkRef = new BlockReference(posNew, templateObjId);

                                currentSpace.AppendEntity(prBlkRef);
                                tr.AddNewlyCreatedDBObject(prBlkRef, true);
                                Entity reNew = prBlkRef;
                                hatchCandidate.CopyProperties(ref reNew, false);

                                // Every new block takes the scale from the last old point block
                                // and has its rotation reset to zero, whatever the old blocks had.
                                prBlkRef.ScaleFactors = scale3d;
                                prBlkRef.Rotation = 0;

                                prBlkRef.NewBlockRefAppendAttribFromBlockDef(tr, templateBtr);
                                prBlkRef.FillAttribRefValues2020(tr, xdataCol, attvisCol);

                                // Each hatch and block pair gets its own GUID, written as 32 hex
                                // digits without hyphens ("N" format), and the same value is
                                // stored on both to link them.
                                var guid = Guid.NewGuid().ToString("N");
                                item.SaveLinkGuidGKTR2020(tr, guid);
                                prBlkRef.SaveLinkGuidGKTR2020(tr, guid);
                            }
                        }
                    }

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Takes a start block with a numeric number attribute and an end block of the same name
        /// and layer. It collects every visible block of that name and layer whose number lies
        /// strictly between the two and whose code matches. It then draws a polyline through all of
        /// them in ascending number order.
        /// </summary>
        public void DrawPolylineByBlockRefPositions()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var acDb = doc.Database;
            var ed = doc.Editor;

            var pone = new PromptEntityOptions("\nParink polilinijos pradžios bloką: ");
            pone.SetRejectMessage("\nKlaida! Parink bloką! ");
            pone.AddAllowedClass(typeof(BlockReference), false);
            var pker = ed.GetEntity(pone);

            if (pker.Status == PromptStatus.OK)
            {
                using (var acTrans = acDb.TransactionManager.StartTransaction())
                {
                    var blockRef = (BlockReference)acTrans.GetObject(pker.ObjectId, OpenMode.ForRead);
                    var layerFirst = blockRef.Layer;
                    var blockNameFirst = blockRef.OriginName();

                    var atRefNames = blockRef.GetAllAttribRefValues(acTrans);
                    string AttTagName = "";
                    string CodeTagName = "";
                    // The number tag is the first one found in the order NR, NR., NUMERIS, and the
                    // same tag is then read from every other block.
                    if (atRefNames.ContainsKey("NR"))
                    {
                        AttTagName = "NR";
                    }
                    else if (atRefNames.ContainsKey("NR."))
                    {
                        AttTagName = "NR.";
                    }
                    else if (atRefNames.ContainsKey("NUMERIS"))
                    {
                        AttTagName = "NUMERIS";
                    }
                    // The code tag is optional, with CODE preferred over KODAS. Without one, both
                    // code strings stay empty and therefore match for every block.
                    if (atRefNames.ContainsKey("CODE"))
                    {
                        CodeTagName = "CODE";
                    }
                    else if (atRefNames.ContainsKey("KODAS"))
                    {
                        CodeTagName = "KODAS";
                    }

                    if (AttTagName.Length > 0)
                    {
                        var atrefNumberFirst = atRefNames[AttTagName];
                        string atrefCodeFirst = "";
                        if (CodeTagName.Length > 0)
                        { atrefCodeFirst = atRefNames[CodeTagName]; }

                        long atrefNumberFirstL;
                        // A number attribute such as "12a" fails TryParse, and the command ends
                        // with a message.
                        if (long.TryParse(atrefNumberFirst, out atrefNumberFirstL))
                        {
                            // The filter limits the second pick to INSERT entities with the first
                            // block's name and layer.
                            var rbfilter2 = new TypedValue[3];
                            rbfilter2.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                            rbfilter2.SetValue(new TypedValue((int)DxfCode.BlockName, blockNameFirst), 1);
                            rbfilter2.SetValue(new TypedValue((int)DxfCode.LayerName, layerFirst), 2);

                            var prSelOpt = new PromptSelectionOptions();
                            prSelOpt.MessageForAdding = "\nParink polilinijos pabaigos bloką: ";
                            // With SingleOnly, the selection ends after one pick, so only Value[0]
                            // is read.
                            prSelOpt.SingleOnly = true;
                            var prSelF = new SelectionFilter(rbfilter2);

                            var prSelRes = ed.GetSelection(prSelOpt, prSelF);

                            if (prSelRes.Status == PromptStatus.OK)
                            {
                                var blockRefSecond = (BlockReference)acTrans.GetObject(prSelRes.Value[0].ObjectId, OpenMode.ForRead);
                                atRefNames = blockRefSecond.GetAllAttribRefValues(acTrans);
                                //Atrenkame antrą objektą, kuris pažymės polilinijos pabaigą:"
                                string atrefNumberSecond = "";
                                if (atRefNames.ContainsKey(AttTagName))
                                {
                                    atrefNumberSecond = atRefNames[AttTagName];
                                }
                                long atrefNumberSecondL;
                                if (long.TryParse(atrefNumberSecond, out atrefNumberSecondL))
                                {
                                    if (atrefNumberFirstL != atrefNumberSecondL)
                                    {
                                        //Tiesines linijas riša statinius pagal "NR." atributus, iš mažesnio į didesnį.

                                        var positionsByNumber = new SortedDictionary<long, Point2d>();
                                        positionsByNumber.Add(atrefNumberFirstL, blockRef.Position.ToPoint2d());
                                        positionsByNumber.Add(atrefNumberSecondL, blockRefSecond.Position.ToPoint2d());

                                        var blockTableRecord = MyExtensions.GetCurrentSpace(acDb, acTrans, OpenMode.ForRead);

                                        BlockReference btrf;

                                        // Every entity in the current space is scanned. The
                                        // DxfName check avoids opening objects that are not block
                                        // references.
                                        foreach (ObjectId objID in blockTableRecord)
                                        {
                                            if (objID.ObjectClass.DxfName == "INSERT")
                                            {
                                                btrf = (BlockReference)acTrans.GetObject(objID, OpenMode.ForRead);
                                                if (btrf.OriginName() == blockNameFirst)
                                                {
                                                    if (btrf.Layer == layerFirst && btrf.Visible == true)
                                                    {
                                                        atRefNames = btrf.GetAllAttribRefValues(acTrans);
                                                        string reference = atRefNames.ContainsKey(AttTagName) ? atRefNames[AttTagName] : "";
                                                        string CodeTagValue = "";
                                                        if (atRefNames.ContainsKey(CodeTagName))
                                                        {
                                                            CodeTagValue = atRefNames[CodeTagName];
                                                        }
                                                        long referenceL;
                                                        // A block is used only when its number parses and
                                                        // its code equals the start block's code.
                                                        if (long.TryParse(reference, out referenceL) && atrefCodeFirst == CodeTagValue)
                                                        {
                                                            // The test is strict in either direction. For
                                                            // example, with start 5 and end 9, blocks numbered
                                                            // 6, 7 and 8 are added, and the same holds with
                                                            // start 9 and end 5.
                                                            if (
                                                                referenceL > atrefNumberFirstL && referenceL < atrefNumberSecondL
                                                                ||
                                                                referenceL < atrefNumberFirstL && referenceL > atrefNumberSecondL
                                                                )
                                                            {
                                                                // When several blocks share a number, the first one
                                                                // met in the enumeration is kept and the rest are
                                                                // ignored.
                                                                if (!positionsByNumber.ContainsKey(referenceL))
                                                                {
                                                                    positionsByNumber.Add(referenceL, btrf.Position.ToPoint2d());
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }


                                        // SetDatabaseDefaults takes the current layer and
                                        // properties, not those of the picked blocks.
                                        var pline = new Polyline();
                                        pline.SetDatabaseDefaults();
                                        int polc = -1;

                                        //Use Linq to sort the dictionary
                                        foreach (var item in positionsByNumber.OrderBy(key => key.Key))
                                        {
                                            polc += 1;
                                            pline.AddVertexAt(polc, item.Value, 0, 0, 0);
                                        }

                                        // The space was opened for read during the scan, so it is
                                        // upgraded before the polyline is appended.
                                        blockTableRecord.UpgradeOpen();
                                        blockTableRecord.AppendEntity(pline);
                                        acTrans.AddNewlyCreatedDBObject(pline, true);
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nKlaida! Polilinijos pradžios ir pabaigos bloko numeriai yra lygūs! ");
                                    }
                                }
                                else
                                {
                                    ed.WriteMessage("\nKlaida! Polilinijos pabaigos bloko numeris nėra skaičius! ");
                                }
                            }
                            else
                            { ed.WriteMessage("\nKomanda nutraukta! Neparinktas polilinijos pabaigos blokas! "); }
                        }
                        else
                        {
                            ed.WriteMessage("\nKlaida! Polilinijos pradžios bloko numeris nėra skaičius! ");
                        }
                    }
                    else
                    {
                        ed.WriteMessage("\nKlaida! Blokas neturi atributo „NUMERIS“ arba „NR“ arba „NR.“! ");
                    }
                    acTrans.Commit();
                }
            }
            else
            {
                ed.WriteMessage("\nKomanda nutraukta! Neparinktas polilinijos pradžios blokas! ");
            }
        }

        /// <summary>
        /// Reads the Altitude values of two picked blocks, then lets the user pick points until
        /// Esc. A temporary polyline is built from the first block, through the points in pick
        /// order, to the second block. At each point a copy of the first block's definition is
        /// inserted, labelled with the altitude interpolated from the distance along that polyline.
        /// </summary>
        public void InterpolateByPath()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var acDb = doc.Database;
            var ed = doc.Editor;

            var pone = new PromptEntityOptions("\nParink aukščio tašką: ");
            pone.SetRejectMessage("\nKlaida! Parink bloką! ");
            pone.AddAllowedClass(typeof(BlockReference), false);
            var pker = ed.GetEntity(pone);

            if (pker.Status == PromptStatus.OK)
            {

                using (var acTrans = acDb.TransactionManager.StartTransaction())
                {
                    var blockRef = (BlockReference)acTrans.GetObject(pker.ObjectId, OpenMode.ForRead);
                    var blockOrigName = blockRef.OriginName();
                    var atRefNames = blockRef.GetAllAttribRefValues(acTrans);

                    if (atRefNames.ContainsKey("Altitude"))
                    {
                        var atrefAltitude = atRefNames["Altitude"];
                        if (atrefAltitude.IsNumeric())
                        {
                            // The height of the first block's Altitude text is reused for the
                            // attributes of every new block.
                            var acAttRef = blockRef.GetAttributeReference(acTrans, "Altitude", OpenMode.ForRead);

                            var textHeight = acAttRef.Height;
                            // The DigitsAfterDecimal result for the first altitude text is passed
                            // to AsString for every new value, so the new labels follow the first
                            // block's format.
                            var decPlaces = Functions.DigitsAfterDecimal(atrefAltitude);

                            string atskaita = "";
                            bool atskaitaBool = false;
                            if (atRefNames.ContainsKey("Atskaita")) { atskaita = atRefNames["Atskaita"]; atskaitaBool = true; }

                            // The same options object is reused with a new message, so the second
                            // pick is also limited to block references.
                            pone.Message = "\nParink aukščio tašką interpoliavimui: ";
                            var pkerSecond = ed.GetEntity(pone);

                            if (pkerSecond.Status == PromptStatus.OK)
                            {
                                var blockRefSecond = (BlockReference)acTrans.GetObject(pkerSecond.ObjectId, OpenMode.ForRead);
                                atRefNames = blockRefSecond.GetAllAttribRefValues(acTrans);
                                if (atRefNames.ContainsKey("Altitude"))
                                {
                                    var atrefAltitudeSecond = atRefNames["Altitude"];

                                    if (atrefAltitudeSecond.IsNumeric())
                                    {

                                        string atskaitaSecond = "";
                                        bool atskaitaSecondBool = false;
                                        if (atRefNames.ContainsKey("Atskaita")) { atskaitaSecond = atRefNames["Atskaita"]; atskaitaSecondBool = true; }

                                        // Because && binds tighter than ||, this accepts every
                                        // case except one: both blocks have an Atskaita value and
                                        // the two values differ.
                                        if (atskaitaBool && atskaitaSecondBool && atskaita == atskaitaSecond || (atskaitaBool && !atskaitaSecondBool || !atskaitaBool))
                                        {
                                            var firstAlt = atrefAltitude.ToMyDouble(out bool hasSucceeded1);
                                            var secondAlt = atrefAltitudeSecond.ToMyDouble(out bool hasSucceeded2);

                                            var ppts = new Point3dCollection();
                                            var ppro = new PromptPointOptions($"\nRodyk EO {blockOrigName} įterpimo tašką (užbaik su ESC): ");
                                            var pRes = ed.GetPoint(ppro);

                                            // Points are collected until the prompt returns any
                                            // status other than OK. Each point is transformed from
                                            // the UCS into world coordinates.
                                            while (pRes.Status == PromptStatus.OK)
                                            {
                                                ppts.Add(pRes.Value.TransformBy(ed.CurrentUserCoordinateSystem));
                                                pRes = ed.GetPoint(ppro);
                                            }

                                            // If no points were picked, nothing is inserted.
                                            if (ppts.Count > 0)
                                            {
                                                var blockTable = (BlockTable)acTrans.GetObject(acDb.BlockTableId, OpenMode.ForRead
);
                                                // New blocks use the definition named by the first
                                                // picked block's OriginName.
                                                var blockTableRecordId = blockTable[blockOrigName];
                                                var templateBtr = (BlockTableRecord)acTrans.GetObject(blockTableRecordId, OpenMode.ForRead);
                                                var btrCurrentSpace = MyExtensions.GetCurrentSpace(acDb, acTrans, OpenMode.ForWrite);

                                                double altDiff = firstAlt - secondAlt;

                                                // The polyline is never added to the database; it is
                                                // used only to measure distances along the path.
                                                var polyline = new Polyline();
                                                var plinec = 0;
                                                polyline.AddVertexAt(plinec, blockRef.Position.ToPoint2d(), 0, 0, 0);

                                                foreach (Point3d point in ppts)
                                                {
                                                    plinec += 1;
                                                    polyline.AddVertexAt(plinec, point.ToPoint2d(), 0, 0, 0);
                                                }

                                                // Using NumberOfVertices as the index appends the
                                                // second block's position as the last vertex.
                                                polyline.AddVertexAt(polyline.NumberOfVertices, blockRefSecond.Position.ToPoint2d(), 0, 0, 0);

                                                foreach (Point3d point in ppts)
                                                {
                                                    // The vertices are 2D, so the point is projected to
                                                    // Z = 0 before its distance along the path is
                                                    // measured.
                                                    var dis = polyline.GetDistAtPoint(new Point3d(point.X, point.Y, 0));

                                                    // Example: first altitude 100.0 and second 98.0 give
                                                    // altDiff 2.0. With a path length of 50 and a point
                                                    // at distance 20, coef is 0.4, newVal is 0.8 and the
                                                    // result is 99.2, which also becomes the insertion
                                                    // Z.
                                                    double coef = dis / polyline.Length;
                                                    double newVal = altDiff * coef;
                                                    var interpolated = firstAlt - newVal;
                                                    var npoint = new Point3d(point.X, point.Y, interpolated);
                                                    var newAlt = interpolated.AsString(decPlaces);

                                                    var blockref = new BlockReference(npoint, blockTableRecordId);
                                                    // The scale comes from Ltscale, not from the picked
                                                    // blocks.
                                                    blockref.ScaleFactors = new Scale3d(acDb.Ltscale);

                                                    btrCurrentSpace.AppendEntity(blockref);
                                                    acTrans.AddNewlyCreatedDBObject(blockref, true);

                                                    // Attributes must be created from the definition
                                                    // before the Altitude reference can be fetched and
                                                    // set.
                                                    blockref.NewBlockRefAppendAttribFromBlockDef(acTrans, templateBtr);
                                                    var BlAt = blockref.GetAttributeReference(acTrans, "Altitude", OpenMode.ForWrite);
                                                    BlAt.TextString = newAlt;
                                                    BlAt.Height = textHeight;

                                                    // Atskaita is written only when the first block had
                                                    // one, and always with the first block's value.
                                                    if (atskaitaBool)
                                                    {
                                                        var BlAt1 = blockref.GetAttributeReference(acTrans, "Atskaita", OpenMode.ForWrite);
                                                        BlAt1.TextString = atskaita;
                                                        BlAt1.Height = textHeight;
                                                    }

                                                    Entity re1New = blockref;
                                                    // Properties are copied from the first picked block
                                                    // onto every new block.
                                                    blockRef.CopyProperties(ref re1New, false);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ed.WriteMessage("\nNesutampa altitudės atskaitos! Komanda nutraukta! ");
                                        }
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nBloko atributo „Altitude“ reikšmė nėra skaičius! Komanda nutraukta! ");
                                    }
                                }
                                else
                                {
                                    ed.WriteMessage("\nBlokas neturi atributo „Altitude“! Komanda nutraukta! ");
                                }
                            }
                        }
                        else
                        {
                            ed.WriteMessage("\nBloko atributo „Altitude“ reikšmė nėra skaičius! Komanda nutraukta! ");
                        }
                    }
                    else
                    {
                        ed.WriteMessage("\nBlokas neturi atributo „Altitude“! Komanda nutraukta! ");
                    }
                    // The commit runs on every branch inside the transaction; on the error
                    // branches nothing has been changed.
                    acTrans.Commit();
                }
            }
        }
    }
}
