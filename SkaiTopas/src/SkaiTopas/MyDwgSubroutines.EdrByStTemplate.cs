/*
 * Builds a new drawing from a template that sits beside the plug-in assembly and fills it with
 * copies of model-space entities from the active drawing whose data row carries a qualifying code.
 * It then saves the new drawing, opens it and reports counts. One method drives the whole flow: a
 * save dialog, two command-line prompts, a read of the template into a side database, and a nested
 * pair of transactions that only reads the source and writes the template copy. A switch on each
 * entity's DXF class rebuilds block references, polylines, hatches and single-line texts. The side
 * database is the working database while entities are created, and a finally block restores the
 * source before saving. Each entity's code decides both whether it is copied and which layer it
 * lands on.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Microsoft.Win32;
using System;


namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        /// <summary>
        /// Runs the export for the active document. Nothing is written unless the save dialog
        /// returns true, and everything after that runs under a document lock. Counters gathered
        /// during the loop feed the closing message box, so each increment must stay on its current
        /// path for the totals to keep their meaning.
        /// </summary>
        public void CreateEDRbySTtemplate()
        {
            // Kept so the freshly opened output drawing can later be made the active MDI document.
            var docs = Application.DocumentManager;
            var doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;
            // The Microsoft.Win32 dialog returns a nullable bool, which is why its result is
            // compared with true further down.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            // Starts the dialog in the folder of the current drawing, so the export lands beside
            // its source by default.
            saveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(doc.Name);
            DateTime timeNow = DateTime.Now;
            // The default name is a prefix followed by the current year, month, day, hour, minute
            // and second, each appended as a plain integer with no zero padding. A time of 9:07:05
            // therefore contributes "975" rather than "090705".
            saveFileDialog.FileName = "EDR_st" + timeNow.Year.ToString() + timeNow.Month.ToString() + timeNow.Day.ToString() + "-" + timeNow.Hour.ToString() + timeNow.Minute.ToString() + timeNow.Second.ToString();
            // Only .dwg is offered, matching the DWG SaveAs that writes the result.
            saveFileDialog.Filter = "Brėžinys|*.dwg";
            saveFileDialog.Title = "EDR pagal „SkaiTopas“ šabloną";

            // A cancelled or closed dialog yields false or null, and either one skips the whole
            // export.
            if ((saveFileDialog.ShowDialog() == true))
            {
                //lock document
                using (DocumentLock docLoc = doc.LockDocument())
                {
                    // Attribute tag that receives the certificate number on copied point blocks.
                    string attrNR = "Kval_nr";
                    string GKV_Number = "";
                    // AllowNone lets the user press Enter with no value, and the limits below keep
                    // any typed number between 1 and 9999.
                    Autodesk.AutoCAD.EditorInput.PromptIntegerOptions intOptions = new Autodesk.AutoCAD.EditorInput.PromptIntegerOptions("\nGeodezininko kvalifikacijos pažymėjimo Nr. 1GKV-(spausk ENTER tuščiai reikšmei): ");
                    intOptions.UpperLimit = 9999;
                    intOptions.LowerLimit = 1;
                    intOptions.AllowNone = true;
                    // The prompt returns OK for a typed number, None for a bare Enter and Cancel
                    // for Escape.
                    Autodesk.AutoCAD.EditorInput.PromptIntegerResult intResult = ed.GetInteger(intOptions);
                    // Only an OK result builds the number. Enter or Escape leave GKV_Number empty,
                    // which later switches off all certificate stamping. Typing 42 gives
                    // "1GKV-42".
                    if (intResult.Status == PromptStatus.OK)
                    {
                        GKV_Number = "1GKV-" + intResult.Value.ToString();
                    }

                    // Decides whether "0001" identification points and "_XY" objects are exported
                    // at all; other codes are unaffected by it.
                    bool export_XY_andAppend = false;
                    PromptKeywordOptions pKeyOpts = new PromptKeywordOptions("");
                    pKeyOpts.Message = "Ar eksportuoti EO „0001“ → „0001“ ir „_XY“ → „2801“? ";
                    pKeyOpts.Keywords.Add("Taip");
                    pKeyOpts.Keywords.Add("Ne");
                    // The default keyword means a bare Enter answers no.
                    pKeyOpts.Keywords.Default = "Ne";

                    PromptResult pKeyRes = ed.GetKeywords(pKeyOpts);
                    // Cancelling the keyword prompt leaves the flag false, the same as answering
                    // no.
                    if (pKeyRes.Status == PromptStatus.OK)
                    {
                        // Only the exact keyword "Taip" switches the option on.
                        if (pKeyRes.StringResult == "Taip")
                        {
                            export_XY_andAppend = true;
                        }
                    }



                    IdPointsAnnotations iDPointsAnnotations = new IdPointsAnnotations();

                    //get linetype scale
                    double ltScale = db.Ltscale;

                    // In ActiveX, we used to open the drawing template in the background and
                    // then copy all the objects inside.
                    // The Cloned Drawing Template Approach and this approach allow for layouts to be
                    // copied over and VBA code to be stored in the newly created drawing.

                    //create cloned drawing to new db
                    Autodesk.AutoCAD.DatabaseServices.Database dbClone = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
                    // The template path is built from MyCommands.MyAssemblyPath, so the template
                    // file has to be deployed in that folder.
                    string templatePath = MyCommands.MyAssemblyPath + "\\SkaiTopas3_GKTR_3.01.2023_export_TIIIS.dwt";
                    // The file is opened with FileShare.Read, code page conversion is allowed and
                    // no password is passed.
                    dbClone.ReadDwgFile(templatePath, System.IO.FileShare.Read, true, null);
                    // CloseInput(true) loads every object into memory and releases the template
                    // file, so the side database no longer depends on it while being filled and
                    // saved.
                    dbClone.CloseInput(true);
                    // Making the side database the working one lets entities built with new, and
                    // the layer, linetype and style names given to them, resolve against the
                    // template's tables rather than the source drawing's. The finally block below
                    // restores the source database whether or not the copy succeeds.
                    Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = dbClone;

                    //set linetype scale
                    dbClone.Ltscale = ltScale;

                    //counters initialize
                    int countObjectsPlanned = 0;
                    // Counts block references that found a same-named definition in the template.
                    // Together with countLines, countPolygons and countTexts it forms the
                    // transferred total in the final message.
                    int countMatched = 0;
                    // Every entity in source model space, whether or not it has a data row.
                    int countAllObjects = 0;
                    int countLines = 0;
                    int countPolygons = 0;
                    int countTexts = 0;

                    // An exception while copying disposes both uncommitted transactions, so the
                    // template copy keeps nothing. It then passes through the finally block and
                    // skips the save, open and message steps. Only a complete pass reaches SaveAs
                    // in the newest DWG format.
                    try
                    {
                    //main transaction
                    using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        //blocktable for draw mode
                        Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(db.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        // Source model space is only read. Its ids drive the loop, and each entity
                        // is opened in tr as needed.
                        Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btrModSp = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                        //clone transaction
                        using (Autodesk.AutoCAD.DatabaseServices.Transaction trClone = dbClone.TransactionManager.StartTransaction())
                        {

                            //blocktable for clone
                            Autodesk.AutoCAD.DatabaseServices.BlockTable bk = (Autodesk.AutoCAD.DatabaseServices.BlockTable)trClone.GetObject(dbClone.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            // The template's model space is opened for write because every copy is
                            // appended to it. trClone is committed before tr, and tr itself only
                            // reads.
                            Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btrCloneModSp = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trClone.GetObject(bk[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);

                            //create TIIIS text style
                            Autodesk.AutoCAD.DatabaseServices.ObjectId textStyleID = dbClone.CreateTextStyle_TimesNewRoman(trClone);

                            //for all objects in modelspace
                            foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in btrModSp)
                            {
                                //get TIO data row from data set
                                SkaiTopasDataSet.TIO_Row tIO_Row1 = id.GetTIOrow(tr);
                                // GetTIOrow yields null for entities without a data row; those are
                                // counted here and otherwise ignored.
                                countAllObjects += 1;
                                //matching modelspace object name to constraints in the list
                                if (tIO_Row1 != null)
                                {

                                    //drawing parts  differnciator before drawing variables initialization (varaibles = points or lines or texts)
                                    string obClaDxfName = id.ObjectClass.DxfName;

                                    // This code both selects the entity for export and names its
                                    // target layer.
                                    string attrPointName = tIO_Row1.Kodas;
                                    bool attrPointName_IsIdPoint = attrPointName == "0001";
                                    bool attrPointName_IsXY = attrPointName == "_XY";

                                    // Receives the success flag from ToMyInteger; only the
                                    // returned number is used.
                                    bool pointNumeric; //required out variable

                                    // Numeric codes take this branch, so "0001" is handled here as
                                    // the number 1, while "_XY" falls through to the else-if
                                    // below.
                                    if (MyExtensions.IsNumeric(attrPointName))
                                    {
                                        int pointID_INT = attrPointName.ToMyInteger(out pointNumeric);
                                        // Numeric codes above 2000 are exported regardless of the
                                        // option. For example, "2801" passes here, while "0001"
                                        // parses to 1 and must rely on the identification-point
                                        // option.
                                        if (pointID_INT > 2000)//if it is generic point - covers everything 
                                        {
                                            // A TEXT entity whose data row does not declare a text
                                            // geometric element is skipped before it is counted as
                                            // planned.
                                            if (obClaDxfName == "TEXT" && tIO_Row1.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.Tekstas)//if it is just point but text - not draw
                                            {
                                                continue;
                                            }
                                            // Counted as planned even if the switch below has no
                                            // case for its DXF class, so the planned count can
                                            // exceed the transferred count.
                                            countObjectsPlanned += 1;
                                        }
                                        else if (attrPointName_IsIdPoint && export_XY_andAppend)
                                        {
                                            // The "0001" identification point is exported only
                                            // when the user accepted the option.
                                            countObjectsPlanned += 1;
                                        }
                                        else
                                        {
                                            // Numeric codes up to 2000, including "0001" when the
                                            // option is off, are dropped.
                                            continue;
                                        }

                                    }
                                    else if (attrPointName_IsXY && export_XY_andAppend)
                                    {
                                        // "_XY" is exported only under the same option; every
                                        // other non-numeric code is dropped below.
                                        countObjectsPlanned += 1;
                                    }
                                    else
                                    {
                                        continue;
                                    }

                                    // DXF classes without a case here, such as CIRCLE or MTEXT,
                                    // produce no copy even though they were already counted as
                                    // planned.
                                    switch (obClaDxfName)
                                    {
                                        //if block reference - point
                                        case "INSERT":
                                            {
                                                Autodesk.AutoCAD.DatabaseServices.BlockReference bkNewRef;
                                                // The source reference supplies placement, rotation,
                                                // scale, colour, line weight and attribute values.
                                                // The geometry comes from the template definition of
                                                // the same name.
                                                Autodesk.AutoCAD.DatabaseServices.BlockReference bkSourceRef = (Autodesk.AutoCAD.DatabaseServices.BlockReference)tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                                string name = attrPointName;

                                                //check if it is NOT external block
                                                if (!bk.Has(name)) { continue; }

                                                // Reached only when the template holds a block
                                                // definition named exactly like the code. Otherwise
                                                // the entity stays counted as planned but not as
                                                // matched.
                                                countMatched += 1;

                                                //get block paramters
                                                BlockRefParameters bParamsSource = new BlockRefParameters(bkSourceRef, tr);

                                                // create newobject with same parameters
                                                Autodesk.AutoCAD.DatabaseServices.ObjectId blockId = bk[name];
                                                // Opened in trClone because the definition belongs
                                                // to the side database. Its attribute tags decide
                                                // which source values can be carried over.
                                                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord bkDef = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)trClone.GetObject(blockId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                                                //Get the tags collection from the block reference to make sure all 
                                                //attributes get handled
                                                var tags = bkDef.GetAttributeTags(trClone);

                                                // The new reference uses the source position but the
                                                // template's block id. A source block of the same
                                                // name with different contents is therefore drawn
                                                // with the template's version.
                                                bkNewRef = new Autodesk.AutoCAD.DatabaseServices.BlockReference(bkSourceRef.Position, blockId);
                                                bkNewRef.Rotation = bkSourceRef.Rotation;
                                                bkNewRef.ScaleFactors = bkSourceRef.ScaleFactors;

                                                // "_XY" points go to layer "2801", and every other
                                                // code becomes its own layer name. The template
                                                // therefore needs a layer for each exported code.
                                                if (attrPointName_IsXY)
                                                {
                                                    bkNewRef.Layer = "2801";
                                                }
                                                else
                                                {
                                                    bkNewRef.Layer = attrPointName;
                                                }
                                                // Colour index and line weight are copied as plain
                                                // values, so ByLayer or ByBlock settings on the
                                                // source stay ByLayer or ByBlock.
                                                bkNewRef.ColorIndex = bkSourceRef.ColorIndex;
                                                bkNewRef.LineWeight = bkSourceRef.LineWeight;

                                                //add point to clone
                                                btrCloneModSp.AppendEntity(bkNewRef);
                                                // Registers the new reference with trClone so it is
                                                // committed with the side database.
                                                trClone.AddNewlyCreatedDBObject(bkNewRef, true);

                                                // Set after the reference has joined the side
                                                // database, where the linetype name is looked up.
                                                bkNewRef.Linetype = bkSourceRef.Linetype;

                                                //pasting attributes if exists
                                                bkNewRef.NewBlockRefAppendAttribFromBlockDef(trClone, bkDef);

                                                //if is dynamic block
                                                if (bParamsSource.IsDynamicBlock)
                                                {
                                                    // For dynamic blocks, the visible parts of the
                                                    // source's anonymous definition are also copied as
                                                    // loose entities on layer "0001", in addition to the
                                                    // inserted reference.
                                                    string dynamic_layerName = "0001";
                                                    // Polylines from the anonymous definition are copied
                                                    // only for codes listed in SlopeIdPointNamesList.
                                                    // Texts are copied for every dynamic block.
                                                    bool slopeIdPoint = (MyCommands.DataSet.TIO.SlopeIdPointNamesList.Contains(attrPointName));

                                                    //get anonymous block definition
                                                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord anonymDefinition = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(bkSourceRef.BlockTableRecord, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                                                    //loop through anonymous blockdef inside objects

                                                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objId in anonymDefinition)
                                                    {
                                                        //check if it is either text or polyline
                                                        if (objId.ObjectClass.DxfName == "TEXT")
                                                        {
                                                            // new text in cloned db
                                                            Autodesk.AutoCAD.DatabaseServices.DBText textBSource = (Autodesk.AutoCAD.DatabaseServices.DBText)tr.GetObject(objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                                            // Only texts that are visible in the source
                                                            // definition are copied.
                                                            if (textBSource.Visible)
                                                            {
                                                                // The copy gets the template's text style rather
                                                                // than the source text's style.
                                                                Autodesk.AutoCAD.DatabaseServices.DBText textBClone = new Autodesk.AutoCAD.DatabaseServices.DBText();




                                                                // Every rebuilt text and attribute in the export
                                                                // uses the style returned by
                                                                // CreateTextStyle_TimesNewRoman.
                                                                textBClone.TextStyleId = textStyleID;
                                                                textBClone.TextString = textBSource.TextString;
                                                                textBClone.Layer = dynamic_layerName;
                                                                textBClone.ColorIndex = bkSourceRef.ColorIndex; ;
                                                                textBClone.WidthFactor = textBSource.WidthFactor;
                                                                // Height and width factor are taken from the
                                                                // definition text before the block transform is
                                                                // applied.
                                                                textBClone.Height = textBSource.Height;

                                                                // Applying the block transform carries the
                                                                // reference's rotation and scale into the text. The
                                                                // position is then set explicitly from the
                                                                // transformed source point.
                                                                textBClone.TransformBy(bParamsSource.BlockTransform);
                                                                textBClone.Position = bParamsSource.BlockTransform * textBSource.Position;
                                                                textBClone.Justify = textBSource.Justify;
                                                                // Non-left justifications place text by
                                                                // AlignmentPoint, so that point is transformed too;
                                                                // BaseLeft uses Position alone.
                                                                if (textBSource.Justify != Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BaseLeft)
                                                                {
                                                                    textBClone.AlignmentPoint = bParamsSource.BlockTransform * textBSource.AlignmentPoint;
                                                                }


                                                                //add to cloned db
                                                                btrCloneModSp.AppendEntity(textBClone);
                                                                trClone.AddNewlyCreatedDBObject(textBClone, true);
                                                                textBClone.Linetype = dynamic_layerName;



                                                            }
                                                        }
                                                        else if (objId.ObjectClass.DxfName == "LWPOLYLINE" & slopeIdPoint)
                                                        {
                                                            Autodesk.AutoCAD.DatabaseServices.Polyline polylineBSource = (Autodesk.AutoCAD.DatabaseServices.Polyline)tr.GetObject(objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                                            // Only visible outlines are copied, as with the
                                                            // texts above.
                                                            if (polylineBSource.Visible)
                                                            {
                                                                Autodesk.AutoCAD.DatabaseServices.Polyline polylineBClone = new Autodesk.AutoCAD.DatabaseServices.Polyline();


                                                                // clones the vertexes from source polyline
                                                                for (int plineIndex = 0; plineIndex < polylineBSource.NumberOfVertices; plineIndex++)
                                                                {
                                                                    // Each vertex is copied with its bulge and widths,
                                                                    // producing a polyline in the definition's own
                                                                    // coordinates that the block transform then moves
                                                                    // into model space.
                                                                    polylineBClone.AddVertexAt(plineIndex, polylineBSource.GetPoint2dAt(plineIndex), polylineBSource.GetBulgeAt(plineIndex), polylineBSource.GetStartWidthAt(plineIndex), polylineBSource.GetEndWidthAt(plineIndex));

                                                                }
                                                                polylineBClone.Layer = dynamic_layerName;
                                                                polylineBClone.ColorIndex = bkSourceRef.ColorIndex;
                                                                // Linetype scale is fixed at 1 and elevation at 0
                                                                // before the transform. Colour and line weight come
                                                                // from the reference rather than from the definition
                                                                // entity.
                                                                polylineBClone.LinetypeScale = 1d;
                                                                polylineBClone.Elevation = 0d;
                                                                polylineBClone.LineWeight = bkSourceRef.LineWeight;

                                                                //transform
                                                                polylineBClone.TransformBy(bParamsSource.BlockTransform);

                                                                //add to cloned db
                                                                btrCloneModSp.AppendEntity(polylineBClone);
                                                                trClone.AddNewlyCreatedDBObject(polylineBClone, true);
                                                                // Assigned after the outline joins the side
                                                                // database, like the other name-based linetypes
                                                                // here.
                                                                polylineBClone.Linetype = dynamic_layerName;

                                                            }
                                                        }
                                                    }


                                                }

                                                // "_XY" points receive their attribute values
                                                // through SetByParameters with the collected source
                                                // parameters. Other points copy attributes tag by
                                                // tag in the else branch.
                                                if (attrPointName_IsXY)
                                                {
                                                    // set by parameters from TIO row if changed.
                                                    bkNewRef.SetByParameters(trClone, bParamsSource, null);
                                                }
                                                else
                                                {
                                                    // setting parameters directly from original 
                                                    foreach (string tag in bParamsSource.AttribRefParams.Keys)
                                                    {
                                                        //if block refference doesnt have attribute with such tag - skip and continue
                                                        if (!tags.Contains(tag))
                                                        {
                                                            // Source tags absent from the template definition
                                                            // are dropped, because the new reference has no
                                                            // attribute to receive them.
                                                            continue;
                                                        }

                                                        //get atribute reference from new block refference
                                                        Autodesk.AutoCAD.DatabaseServices.AttributeReference anAtrRef = bkNewRef.GetAttributeReference(trClone, tag, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                                                        //get anAtrRef attribRef parameters (new one from previous sources)
                                                        AttribRefParameters anAtrRefParameters = bParamsSource.AttribRefParams[tag];
                                                        //set attributeReference based on. Old one  parameters
                                                        anAtrRefParameters.SetAttributeReferenceParameters(anAtrRef);
                                                        //set text style
                                                        anAtrRef.TextStyleId = textStyleID;
                                                    }
                                                }


                                                //#GKV_ID - set GKV number attribut 
                                                if (GKV_Number.Length > 0 && !attrPointName_IsXY && !attrPointName_IsIdPoint)
                                                {
                                                    // Kval_nr is filled only when a number was entered
                                                    // and the point is neither "_XY" nor "0001". An
                                                    // existing attribute with that tag is simply
                                                    // overwritten.
                                                    if (tags.Contains(attrNR))
                                                    {

                                                        Autodesk.AutoCAD.DatabaseServices.AttributeReference GKV_AtRef = bkNewRef.GetAttributeReference(trClone, attrNR, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite);
                                                        GKV_AtRef.TextString = GKV_Number;
                                                    }
                                                    else
                                                    {
                                                        // When the template definition has no such tag, a
                                                        // new attribute reference is built at the fixed
                                                        // point (0.1, -0.3, 0), with the number as its text,
                                                        // and appended to the reference.
                                                        Autodesk.AutoCAD.DatabaseServices.AttributeReference GKV_AtRef = new Autodesk.AutoCAD.DatabaseServices.AttributeReference(new Point3d(0.100, -0.300, 0.000), GKV_Number, attrNR, textStyleID);

                                                        bkNewRef.AttributeCollection.AppendAttribute(GKV_AtRef);
                                                        trClone.AddNewlyCreatedDBObject(GKV_AtRef, true);
                                                        GKV_AtRef.Layer = "0";
                                                        // Set after the attribute joins the side database.
                                                        // The result is invisible, annotative, on layer "0"
                                                        // with ByBlock colour, linetype and weight, 0.2 high
                                                        // with width factor 0.8.
                                                        GKV_AtRef.ColorIndex = 0;
                                                        GKV_AtRef.Linetype = "ByBlock";
                                                        GKV_AtRef.LinetypeScale = 1d;
                                                        GKV_AtRef.LineWeight = Autodesk.AutoCAD.DatabaseServices.LineWeight.ByBlock;
                                                        GKV_AtRef.Annotative = Autodesk.AutoCAD.DatabaseServices.AnnotativeStates.True;
                                                        GKV_AtRef.Justify = Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BaseLeft;
                                                        GKV_AtRef.Height = 0.200;
                                                        GKV_AtRef.Rotation = 0d;
                                                        GKV_AtRef.WidthFactor = 0.8;
                                                        GKV_AtRef.Oblique = 0d;
                                                        GKV_AtRef.Invisible = true;
                                                        GKV_AtRef.LockPositionInBlock = false;

                                                    }
                                                }
                                                break;
                                            }

                                        // Polylines and multilines share one copy path. A
                                        // multiline is first turned into a Polyline, and its own
                                        // linetype name is kept.
                                        case "LWPOLYLINE"://or MLINE
                                        case "MLINE":
                                            {
                                                string linetype = "ByLayer";
                                                Autodesk.AutoCAD.DatabaseServices.Polyline polylineObjOnScreen;
                                                if (obClaDxfName == "MLINE")
                                                {
                                                    Autodesk.AutoCAD.DatabaseServices.Mline mlineObject = (Autodesk.AutoCAD.DatabaseServices.Mline)tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                                    linetype = mlineObject.Linetype;
                                                    // ToPolyline produces the polyline whose vertices
                                                    // feed the same copy loop as ordinary polylines.
                                                    polylineObjOnScreen = mlineObject.ToPolyline();
                                                }
                                                else
                                                {
                                                    polylineObjOnScreen = (Autodesk.AutoCAD.DatabaseServices.Polyline)tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                                    linetype = polylineObjOnScreen.Linetype;
                                                }
                                                // Each polyline or multiline adds one to the line
                                                // count shown in the final message.
                                                countLines += 1;
                                                Autodesk.AutoCAD.DatabaseServices.Polyline polylineObjClone = new Autodesk.AutoCAD.DatabaseServices.Polyline();

                                                // clones the vertexes from source polyline
                                                for (int i = 0; i < polylineObjOnScreen.NumberOfVertices; i++)
                                                {
                                                    // Every vertex keeps its bulge and start and end
                                                    // widths, so arcs and tapered segments survive. The
                                                    // closed flag is copied next.
                                                    polylineObjClone.AddVertexAt(i, polylineObjOnScreen.GetPoint2dAt(i), polylineObjOnScreen.GetBulgeAt(i), polylineObjOnScreen.GetStartWidthAt(i), polylineObjOnScreen.GetEndWidthAt(i));
                                                }

                                                //settings closed flag
                                                polylineObjClone.Closed = polylineObjOnScreen.Closed;


                                                // Same "_XY" to "2801" remap as for blocks, written
                                                // here as a string comparison.
                                                if (attrPointName == "_XY")
                                                {
                                                    polylineObjClone.Layer = "2801";
                                                }
                                                else
                                                {
                                                    polylineObjClone.Layer = attrPointName;
                                                }
                                                // Colour, linetype scale, elevation and weight come
                                                // from the source. Plinegen keeps the source's
                                                // choice of generating the linetype continuously
                                                // around vertices.
                                                polylineObjClone.ColorIndex = polylineObjOnScreen.ColorIndex;
                                                polylineObjClone.LinetypeScale = polylineObjOnScreen.LinetypeScale;
                                                polylineObjClone.Plinegen = polylineObjOnScreen.Plinegen;
                                                polylineObjClone.Elevation = polylineObjOnScreen.Elevation;
                                                polylineObjClone.LineWeight = polylineObjOnScreen.LineWeight;

                                                //add to cloned db
                                                btrCloneModSp.AppendEntity(polylineObjClone);
                                                trClone.AddNewlyCreatedDBObject(polylineObjClone, true);

                                                // Assigned after the polyline is in the side
                                                // database, so the name is resolved there and must
                                                // exist in the template.
                                                polylineObjClone.Linetype = linetype;

                                                break;
                                            }
                                        case "HATCH":
                                            {
                                                // Each hatch adds one to the area count in the final
                                                // message.
                                                countPolygons += 1;
                                                Autodesk.AutoCAD.DatabaseServices.Hatch hatchObjOnScreen = (Autodesk.AutoCAD.DatabaseServices.Hatch)tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                                                Autodesk.AutoCAD.DatabaseServices.Hatch hatchObjClone = new Autodesk.AutoCAD.DatabaseServices.Hatch();
                                                //add to cloned db
                                                btrCloneModSp.AppendEntity(hatchObjClone);
                                                // The hatch becomes database-resident before its
                                                // layer, linetype, pattern and loops are assigned.
                                                trClone.AddNewlyCreatedDBObject(hatchObjClone, true);

                                                // Hatches go on a layer named after the code, with
                                                // no other mapping.
                                                hatchObjClone.Layer = attrPointName;
                                                hatchObjClone.Linetype = hatchObjOnScreen.Linetype;
                                                hatchObjClone.ColorIndex = hatchObjOnScreen.ColorIndex;

                                                //setting pattern
                                                hatchObjClone.SetHatchPattern(hatchObjOnScreen.PatternType, hatchObjOnScreen.PatternName);
                                                // Pattern parameters, transparency, weight, linetype
                                                // scale and elevation are copied from the source as
                                                // plain values.
                                                hatchObjClone.PatternScale = hatchObjOnScreen.PatternScale;
                                                hatchObjClone.PatternSpace = hatchObjOnScreen.PatternSpace;
                                                hatchObjClone.PatternDouble = hatchObjOnScreen.PatternDouble;
                                                hatchObjClone.PatternAngle = hatchObjOnScreen.PatternAngle;
                                                hatchObjClone.Transparency = hatchObjOnScreen.Transparency;
                                                hatchObjClone.LineWeight = hatchObjOnScreen.LineWeight;
                                                hatchObjClone.LinetypeScale = hatchObjOnScreen.LinetypeScale;
                                                hatchObjClone.Elevation = hatchObjOnScreen.Elevation;

                                                //going through hatch boundaries
                                                for (int hatchPerimIndex = 0; hatchPerimIndex < hatchObjOnScreen.NumberOfLoops; hatchPerimIndex++)
                                                {
                                                    // Each loop is inserted at the same index it had in
                                                    // the source, keeping its loop type, so outer and
                                                    // inner boundaries keep their roles. No boundary
                                                    // objects are linked, which fits the non-associative
                                                    // setting below.
                                                    Autodesk.AutoCAD.DatabaseServices.HatchLoop hatchrLoopOnScreen = hatchObjOnScreen.GetLoopAt(hatchPerimIndex);

                                                    hatchObjClone.InsertLoopAt(hatchPerimIndex, hatchrLoopOnScreen);
                                                }

                                                //set origin
                                                hatchObjClone.Origin = hatchObjOnScreen.Origin;
                                                //Hatch is not associative because that creates problems if border points are not on their origin..
                                                hatchObjClone.Associative = false;
                                                //Regenerate Hatch Drawing
                                                hatchObjClone.EvaluateHatch(true);

                                                break;
                                            }
                                        case "TEXT":
                                            {
                                                //drawing initialization
                                                Autodesk.AutoCAD.DatabaseServices.DBText textInSpace = (Autodesk.AutoCAD.DatabaseServices.DBText)tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                                //countTexts
                                                countTexts += 1;

                                                //new text for cloned dB
                                                Autodesk.AutoCAD.DatabaseServices.DBText text = new Autodesk.AutoCAD.DatabaseServices.DBText();
                                                // Justification is set before the point because it
                                                // decides which point places the text: BaseLeft uses
                                                // Position, and every other mode uses
                                                // AlignmentPoint.
                                                text.Justify = textInSpace.Justify;
                                                if (text.Justify == Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BaseLeft) { text.Position = textInSpace.Position; }
                                                else { text.AlignmentPoint = textInSpace.AlignmentPoint; }


                                                text.TextString = textInSpace.TextString;
                                                text.TextStyleId = textStyleID;
                                                text.Height = textInSpace.Height;
                                                // Visibility is copied, so hidden source texts stay
                                                // hidden in the export.
                                                text.Visible = textInSpace.Visible;
                                                text.WidthFactor = textInSpace.WidthFactor;


                                                // Same "_XY" to "2801" layer remap as for blocks and
                                                // polylines.
                                                if (attrPointName_IsXY)
                                                {
                                                    text.Layer = "2801";
                                                }
                                                else
                                                {
                                                    text.Layer = attrPointName;
                                                }
                                                text.LinetypeScale = textInSpace.LinetypeScale;
                                                text.LineWeight = textInSpace.LineWeight;
                                                text.ColorIndex = textInSpace.ColorIndex;
                                                text.Oblique = textInSpace.Oblique;
                                                // Oblique angle and rotation come straight from the
                                                // source; height and width factor were copied above.
                                                text.Rotation = textInSpace.Rotation;

                                                //add to cloned db
                                                btrCloneModSp.AppendEntity(text);
                                                trClone.AddNewlyCreatedDBObject(text, true);
                                                // Linetype is assigned only after the text is in the
                                                // side database, as for the other entity kinds.
                                                text.Linetype = textInSpace.Linetype;

                                                break;
                                            }
                                    }



                                }
                            }
                            //commit cloned
                            trClone.Commit();
                        }

                        //commit.. original
                        tr.Commit();
                    }
                    }
                    finally
                    {
                    //restore workingdb to orig doc. Necesary because import/export layer options set context
                    Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = db;
                    }
                    //save..        
                    dbClone.SaveAs(saveFileDialog.FileName, Autodesk.AutoCAD.DatabaseServices.DwgVersion.Newest);
                    //open edr to be seen opened
                    Document edr = Application.DocumentManager.Open(saveFileDialog.FileName, false);
                    //switch to edr
                    docs.MdiActiveDocument = edr;
                    // Reports every model-space entity, the planned ones, and the transferred
                    // total as the sum of block, line, area and text copies, each listed
                    // separately. Loose parts copied out of dynamic blocks are not counted.
                    System.Windows.Forms.MessageBox.Show(
                        "Iš viso modelio erdvėje rasta objektų: "
                        + countAllObjects.ToString()
                        + Environment.NewLine + " Rasta GKTR 3.01:2023 atitinkančių objektų: "
                        + countObjectsPlanned.ToString()
                        + Environment.NewLine + " Perkelta objektų: "
                        + (countTexts + countLines + countMatched + countPolygons).ToString()
                        + Environment.NewLine + "  iš jų taškinių - "
                        + countMatched.ToString()
                        + Environment.NewLine + "  linijinių - "
                        + countLines.ToString()
                        + Environment.NewLine + "  plotinių - "
                        + countPolygons.ToString()
                        + Environment.NewLine + "  tekstinių - "
                        + countTexts.ToString());

                    // Queues a zoom-extents command on the new document; it runs after this
                    // command returns, once that document is active.
                    edr.SendStringToExecute("._zoom" + "\ne" + "\n", true, false, false);


                }








            }
        }


    }



}
