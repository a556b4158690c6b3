/*
 * Three editor commands for the active AutoCAD document. DrawingStructure asks for a point and
 * writes a legend into model space, made of columns listing the drawing's layers, linetypes,
 * multiline styles, text styles, non-layout blocks and Map object data tables, with a sample drawn
 * beside most names. AttribRefRotation0 sets the rotation of one picked attribute to zero.
 * BlockAttribRefEditor hands a selection of block references, together with its open transaction,
 * to a modal dialog. Each command works inside one transaction and commits it at the end, so
 * everything it creates or edits is kept together.
 */
using System;
using SkaiTopas;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Gis.Map.ObjectData;
using Autodesk.Gis.Map.Utilities;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        //Parodo layerius, linetypes, mlinestyles, texstyles, blokus ir jų atributus
        public void DrawingStructure()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //Inicializuojame mums reikalingas lenteles
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                // Model space is opened for write because every legend entity is appended to it.
                // The block table stays read-only and is reused later to walk the block
                // definitions.
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                //Gauname nuo kurio taško išvedinėti duomenis
                PromptPointOptions pOpts = new PromptPointOptions("\nRodyk tašką: ");
                PromptPointResult pRes;
                Point3d startPnt = Point3d.Origin;
                pRes = ed.GetPoint(pOpts);
                if (pRes.Status == PromptStatus.OK)
                {
                    //Pradžios koordinatė
                    startPnt = pRes.Value;
                    // firstPnt is the moving row cursor, while startPnt stays fixed so each column
                    // can restart from it at its own X offset.
                    Point3d firstPnt = new Point3d(startPnt.X, startPnt.Y, startPnt.Z);

                    //Padalinimo transliacijos pradžioje, struktūros aprašymas
                    Vector3d rowStepVector = new Vector3d(0, -5,0);
                    Vector3d indentVector = new Vector3d(5, 0, 0);

                    //Layers
                    LayerTable acLyrTbl = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);
                    // Headings are height 3 and item rows height 2, so a 5-unit row step leaves a
                    // gap between lines. Colour index 256 means ByLayer.
                    DBText myText = new DBText();
                    myText.Layer = "0";
                    myText.LineWeight = LineWeight.ByLayer;
                    myText.ColorIndex = 256;
                    myText.Position = firstPnt;
                    myText.TextString = "Layers:";
                    myText.Height = 3;
                    btr.AppendEntity(myText);
                    trans.AddNewlyCreatedDBObject(myText, true);
                    myText.Linetype = "ByLayer";
                    // The indent is added once, before the loop, so every row inherits it. The row
                    // step is added at the start of each pass, so the first item lands one step
                    // below its heading.
                    firstPnt = firstPnt.Add(indentVector);

                    foreach (ObjectId acObjId in acLyrTbl)
                    {
                        LayerTableRecord acLyrTblRec;
                        acLyrTblRec = (LayerTableRecord)trans.GetObject(acObjId, OpenMode.ForRead);
                        firstPnt = firstPnt.Add(rowStepVector);
                        myText = new DBText();
                        // Each layer name is put on the layer it names. With colour, lineweight
                        // and linetype ByLayer, the text then shows that layer's own appearance.
                        myText.LayerId = acObjId;
                        myText.LineWeight = LineWeight.ByLayer;
                        myText.ColorIndex = 256;
                        myText.Position = firstPnt;
                        myText.TextString = acLyrTblRec.Name;
                        myText.Height = 2;
                        btr.AppendEntity(myText);
                        trans.AddNewlyCreatedDBObject(myText, true);
                        myText.Linetype = "ByLayer";
                    }

                    //Linetypes
                    firstPnt = startPnt.Add(new Vector3d(80, 0, 0));
                    LinetypeTable acLinTbl = (LinetypeTable)trans.GetObject(db.LinetypeTableId, OpenMode.ForRead);
                    myText = new DBText();
                    myText.Layer = "0";
                    myText.LineWeight = LineWeight.ByLayer;
                    myText.ColorIndex = 256;
                    myText.Position = firstPnt;
                    myText.TextString = "Linetypes:";
                    myText.Height = 3;
                    btr.AppendEntity(myText);
                    trans.AddNewlyCreatedDBObject(myText, true);
                    myText.Linetype = "ByLayer";
                    firstPnt = firstPnt.Add(indentVector);
                    foreach (ObjectId acObjId in acLinTbl)
                    {
                        LinetypeTableRecord acLinTblRec;
                        acLinTblRec = (LinetypeTableRecord)trans.GetObject(acObjId, OpenMode.ForRead);
                        firstPnt = firstPnt.Add(rowStepVector);
                        myText = new DBText();
                        myText.Layer = "0";
                        myText.LineWeight = LineWeight.ByLayer;
                        myText.ColorIndex = 256;
                        myText.Position = firstPnt;
                        myText.TextString = acLinTblRec.Name;
                        myText.Height = 2;
                        btr.AppendEntity(myText);
                        trans.AddNewlyCreatedDBObject(myText, true);
                        myText.Linetype = "ByLayer";

                        // The sample line runs from 30 to 60 units right of the row and 1 unit
                        // above its baseline, about mid-height of the 2-unit text. For a row at
                        // (85,-5), the line goes from (115,-4) to (145,-4).
                        Line acLine = new Line(firstPnt.Add(new Vector3d(30, 1, 0)), firstPnt.Add(new Vector3d(60, 1, 0)));
                        acLine.Layer = "0";
                        acLine.ColorIndex = 256;
                        acLine.LineWeight = LineWeight.ByLayer;
                        btr.AppendEntity(acLine);
                        trans.AddNewlyCreatedDBObject(acLine, true);
                        // The line gets the ObjectId of the linetype being listed, so the sample
                        // shows that pattern, while the name text beside it stays ByLayer.
                        acLine.LinetypeId = acObjId;
                    }

                    //Mline Styles
                    firstPnt = startPnt.Add(new Vector3d(160, 0, 0));
                    myText = new DBText();
                    myText.Layer = "0";
                    myText.LineWeight = LineWeight.ByLayer;
                    myText.ColorIndex = 256;
                    myText.Position = firstPnt;
                    myText.TextString = "Multiline styles:";
                    myText.Height = 3;
                    btr.AppendEntity(myText);
                    trans.AddNewlyCreatedDBObject(myText, true);
                    myText.Linetype = "ByLayer";
                    firstPnt = firstPnt.Add(indentVector);

                    // Multiline styles are not kept in a symbol table but in the named objects
                    // dictionary under the ACAD_MLINESTYLE key. That is why this column walks
                    // dictionary entries instead of table records.
                    DBDictionary OurDic = (DBDictionary)trans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                    DBDictionary rt_Dic = (DBDictionary)trans.GetObject(OurDic.GetAt("ACAD_MLINESTYLE"), OpenMode.ForRead);
                    // Each entry's Key is the style name shown as text, and its Value is the
                    // style's ObjectId used for the sample.
                    foreach (DBDictionaryEntry element in rt_Dic)
                    {
                        string name = element.Key;
                        firstPnt = firstPnt.Add(rowStepVector);
                        myText = new DBText();
                        myText.Layer = "0";
                        myText.LineWeight = LineWeight.ByLayer;
                        myText.ColorIndex = 256;
                        myText.Position = firstPnt;
                        myText.TextString = name;
                        myText.Height = 2;
                        btr.AppendEntity(myText);
                        trans.AddNewlyCreatedDBObject(myText, true);
                        myText.Linetype = "ByLayer";

                        Mline acMline = new Mline();
                        // The multiline uses the listed style at scale 1 with a +Z normal, so it
                        // lies flat in the XY plane. Its two appended vertices span the same 30 to
                        // 60 offsets as the linetype samples.
                        acMline.Style = element.Value;
                        acMline.Scale = 1.0;
                        acMline.Normal = new Vector3d(0, 0, 1);
                        acMline.AppendSegment(firstPnt.Add(new Vector3d(30, 1, 0)));
                        acMline.AppendSegment(firstPnt.Add(new Vector3d(60, 1, 0)));
                        acMline.Layer = "0";
                        acMline.ColorIndex = 256;
                        acMline.LineWeight = LineWeight.ByLayer;
                        btr.AppendEntity(acMline);
                        trans.AddNewlyCreatedDBObject(acMline, true);
                        acMline.Linetype = "ByLayer";
                    };

                    //Text Styles
                    firstPnt = startPnt.Add(new Vector3d(240, 0, 0));
                    TextStyleTable txtstylTbl = (TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                    myText = new DBText();
                    myText.Layer = "0";
                    myText.LineWeight = LineWeight.ByLayer;
                    myText.ColorIndex = 256;
                    myText.Position = firstPnt;
                    myText.TextString = "Text styles:";
                    myText.Height = 3;
                    btr.AppendEntity(myText);
                    trans.AddNewlyCreatedDBObject(myText, true);
                    myText.Linetype = "ByLayer";
                    firstPnt = firstPnt.Add(indentVector);
                    foreach (ObjectId acObjId in txtstylTbl)
                    {
                        TextStyleTableRecord txtstylTblRec;
                        txtstylTblRec = (TextStyleTableRecord)trans.GetObject(acObjId, OpenMode.ForRead);
                        // Records whose name is empty get no row and do not move the cursor, so
                        // the column has no blank gaps.
                        if (!txtstylTblRec.Name.Length.Equals(0))
                        {
                            firstPnt = firstPnt.Add(rowStepVector);
                            myText = new DBText();
                            myText.Layer = "0";
                            myText.LineWeight = LineWeight.ByLayer;
                            myText.ColorIndex = 256;
                            myText.Position = firstPnt;
                            myText.TextString = txtstylTblRec.Name;
                            // Each name is drawn in the text style it names, so the row previews
                            // that style's font.
                            myText.TextStyleId = acObjId;
                            myText.Height = 2;
                            btr.AppendEntity(myText);
                            trans.AddNewlyCreatedDBObject(myText, true);
                            myText.Linetype = "Bylayer";
                        }
                    }

                    //Blocks
                    firstPnt = startPnt.Add(new Vector3d(320, 0, 0));
                    myText = new DBText();
                    myText.Layer = "0";
                    myText.LineWeight = LineWeight.ByLayer;
                    myText.ColorIndex = 256;
                    myText.Position = firstPnt;
                    myText.TextString = "Blocks:";
                    myText.Height = 3;
                    btr.AppendEntity(myText);
                    trans.AddNewlyCreatedDBObject(myText, true);
                    myText.Linetype = "ByLayer";
                    firstPnt = firstPnt.Add(indentVector);
                    // Walking the block table also yields the model space and paper space records.
                    // Only IsLayout is tested, so any other non-layout record gets a row and an
                    // insert, including anonymous ones.
                    foreach (ObjectId blockId in bt)
                    {
                        //Gauname blokų aprašymų lentelės eilutę
                        BlockTableRecord blockDef = (BlockTableRecord)trans.GetObject(blockId, OpenMode.ForRead);
                        if (!blockDef.IsLayout) //Ignoruojame sheet'ų vaizdus
                        {
                            firstPnt = firstPnt.Add(rowStepVector);
                            myText = new DBText();
                            myText.Layer = "0";
                            myText.LineWeight = LineWeight.ByLayer;
                            myText.ColorIndex = 256;
                            myText.Position = firstPnt;
                            myText.TextString = blockDef.Name;
                            myText.Height = 2;
                            btr.AppendEntity(myText);
                            trans.AddNewlyCreatedDBObject(myText, true);
                            myText.Linetype = "Bylayer";
                            //Tuomet į pradžios vietą įrašome bloko reference
                            BlockReference acBlkRef = new BlockReference(firstPnt.Add(new Vector3d(30, 1, 0)), blockId);
                            acBlkRef.ScaleFactors = new Scale3d(1, 1, 1);
                            acBlkRef.Layer = "0";
                            acBlkRef.ColorIndex = 256;
                            acBlkRef.LineWeight = LineWeight.ByLayer;
                            btr.AppendEntity(acBlkRef);
                            trans.AddNewlyCreatedDBObject(acBlkRef, true);
                            acBlkRef.Linetype = "ByLayer";

                            //Tuomet sudedame jam visus atributus tuos, kurie bloko aprašyme pateikti.
                            MyExtensions.NewBlockRefAppendAttribFromBlockDef(acBlkRef, trans, blockDef);
                        }
                    }

                    //Object Data
                    firstPnt = startPnt.Add(new Vector3d(400, 0, 0));
                    myText = new DBText();
                    myText.Layer = "0";
                    myText.LineWeight = LineWeight.ByLayer;
                    myText.ColorIndex = 256;
                    myText.Position = firstPnt;
                    myText.TextString = "Object Data tables:";
                    myText.Height = 3;
                    btr.AppendEntity(myText);
                    trans.AddNewlyCreatedDBObject(myText, true);
                    myText.Linetype = "ByLayer";
                    firstPnt = firstPnt.Add(indentVector);

                    //Paimame aktyvaus map projekto objektų duomenų lenteles
                    Autodesk.Gis.Map.ObjectData.Tables mObjTables = Autodesk.Gis.Map.HostMapApplicationServices.Application.ActiveProject.ODTables;
                    //Record objektų duomenų 
                    Autodesk.Gis.Map.ObjectData.Record cUpdatedRec = null;
                    // Each table name gets one text row. That text entity is also the object the
                    // table's new record is attached to below.
                    foreach (string str in mObjTables.GetTableNames())
                    {
                        firstPnt = firstPnt.Add(rowStepVector);
                        myText = new DBText();
                        myText.Layer = "0";
                        myText.LineWeight = LineWeight.ByLayer;
                        myText.ColorIndex = 256;
                        myText.Position = firstPnt;
                        myText.TextString = str;
                        myText.Height = 2;
                        btr.AppendEntity(myText);
                        trans.AddNewlyCreatedDBObject(myText, true);

                        //Atsidarome objektų duomenų aprašymą
                        Autodesk.Gis.Map.ObjectData.Table cDefTable = mObjTables[str];
                        //Visada, kai atidarome tam tikrą objektų duomenų aprašymą, sukuriame Record objektų duomenų įrašui.
                        cUpdatedRec = Autodesk.Gis.Map.ObjectData.Record.Create();
                        cDefTable.InitRecord(cUpdatedRec);// initialize the main fields
                        Autodesk.Gis.Map.Utilities.MapValue value = cUpdatedRec[0];
                        cDefTable.AddRecord(cUpdatedRec, myText);
                        value.Dispose();
                        // The record and table wrappers are disposed on every pass. cUpdatedRec is
                        // declared outside the loop, but each pass replaces it with a new record.
                        cUpdatedRec.Dispose();
                        //Dispose darome tam, kad atlaisvintume atmintį 
                        cDefTable.Dispose();
                    }
                }
                // The commit sits outside the point check, so a cancelled prompt still ends the
                // transaction normally, with nothing added.
                trans.Commit();
            }
        }

        public void AttribRefRotation0()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
               PromptNestedEntityOptions prmptOptions = new PromptNestedEntityOptions("\nParink bloko atributą, kurio posukimo kampą nustatysi į 0°: ");
                // A nested-entity prompt lets the user pick an entity inside a block reference, so
                // an attribute can be returned directly instead of the whole insert.
                PromptNestedEntityResult prmpntResult = ed.GetNestedEntity(prmptOptions);
                if (prmpntResult.Status == PromptStatus.OK)
                {
                    Entity pickedEntity = (Entity)trans.GetObject(prmpntResult.ObjectId, OpenMode.ForRead);
                    // Only an entity whose DXF class is ATTRIB is reopened for write and changed.
                    // Any other pick leaves the drawing as it was.
                    if (prmpntResult.ObjectId.ObjectClass.DxfName == "ATTRIB")
                    {
                        AttributeReference attRef = (AttributeReference)trans.GetObject(prmpntResult.ObjectId, OpenMode.ForWrite);
                        // Rotation is in radians, so 0 aligns the attribute with the X axis of its
                        // own plane.
                        attRef.Rotation = 0;
                    }
                }
                trans.Commit();
            }
        }

        public void BlockAttribRefEditor()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            using (Transaction trans = doc.Database.TransactionManager.StartTransaction())
            {
                TypedValue[] tps = new TypedValue[1];
                // The Start code "INSERT" restricts the selection to block references, so the
                // dialog only ever receives inserts.
                tps.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
                PromptSelectionOptions selOpt = new PromptSelectionOptions() { MessageForAdding = "\nParink blokus (įvesk _ALL visiems): " };
                SelectionFilter selFlt = new SelectionFilter(tps);
                PromptSelectionResult SRes = ed.GetSelection(selOpt, selFlt);
                if (SRes.Status == PromptStatus.OK)
                {
                    // The dialog gets both the selection and the live transaction, so objects it
                    // opens and edits belong to this transaction and are only kept by the commit
                    // below.
                    Dialogs.BlockAttribRefEditor.Dlg_BlockAttribRefEditor dlg = new Dialogs.BlockAttribRefEditor.Dlg_BlockAttribRefEditor(SRes.Value, trans);
                    // ShowModalWindow blocks until the dialog closes, with the AutoCAD main window
                    // as its owner, so the commit runs only after the user has finished editing.
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, dlg, true); //Suteikia valdymą šiai programai prieš AutoCAD!
                }
                trans.Commit();
            }
        }
    }
}
