/*
 * Exports the active drawing's model space into a new drawing built from the GKTR_2023.dwt
 * template. Each coded entity is mapped to the template's layers, blocks, linetypes and hatch
 * patterns, and Map object data is then attached to the copies. The single method runs in two
 * passes. First it copies entities into an in-memory template database and records, by handle, the
 * GM code and attribute values each copy should carry. Then it saves that database, opens it as a
 * document and writes the recorded values into its object data tables, so handles are what links
 * the two passes. The user is asked for the qualification number and the 0001/_XY choice before
 * any copying, and counters filled during copying feed the closing summary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Microsoft.Win32;
using System.Runtime.InteropServices;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {    
        /// <summary>
        /// Does nothing unless the user confirms the save dialog. The source document stays locked
        /// from the prompts through the save and reopen. The reopened result is locked separately
        /// for the object data pass.
        /// </summary>
        public void CreateEDRbyGMtemplate()
        {
            // Kept for the end, where the saved file is opened through the document collection and
            // made the active document.
            DocumentCollection docs = Application.DocumentManager;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            // The default file name joins the date and time parts as plain integers with no zero
            // padding, so a single-digit month, day, hour, minute or second takes one character.
            // The initial folder is the folder of the current drawing.
            SaveFileDialog Dialog = new SaveFileDialog { InitialDirectory = Path.GetDirectoryName(doc.Name), FileName = "EDR_gm" + DateTime.Now.Year + DateTime.Now.Month + DateTime.Now.Day + "-" + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second, Filter = "Brėžinys|*.dwg", Title = "EDR pagal „GeoMap“ šabloną" };

            // This is the Microsoft.Win32 dialog, whose ShowDialog returns bool?, so comparing
            // with true treats both false and null as a cancel.
            if (Dialog.ShowDialog() == true)
            {
                // The lock is held for everything below, including the switch of the working
                // database, the save and the opening of the result.
                using (doc.LockDocument())
                {
                    // replaceBlocks decides whether objects coded 0001 and _XY are exported at
                    // all. qualpassportAttrName serves both as a block attribute tag and as an
                    // object data field name.
                    bool replaceBlocks = false;
                    string qualpassportAttrName = "Kval_nr";
                    string qualpassportAttrValue = "";
                    PromptIntegerOptions pQualNrOpts;
                    // Accepts 1 to 9999; AllowNone lets a bare ENTER return a None status instead
                    // of re-prompting.
                    pQualNrOpts = new PromptIntegerOptions("\nGeodezininko kvalifikacijos pažymėjimo Nr. 1GKV-(spausk ENTER tuščiai reikšmei): ") { UpperLimit = 9999, LowerLimit = 1, AllowNone = true };
                    PromptIntegerResult pQualNr = ed.GetInteger(pQualNrOpts);
                    // Only an OK result fills the value, e.g. 123 becomes "1GKV-123". ENTER or
                    // cancel leave it empty, and that empty string is still written into every
                    // Kval_nr attribute and field later.
                    if (pQualNr.Status == PromptStatus.OK)
                    {
                        qualpassportAttrValue = $"1GKV-{pQualNr.Value}";
                    }
                    // Asks whether 0001 and _XY coded objects should be exported, with Ne offered
                    // as the default keyword.
                    PromptKeywordOptions pKeyOpts2 = new PromptKeywordOptions("") { Message = "Ar eksportuoti EO „0001“ → „0001“ ir „_XY“ → „0001“? " };
                    pKeyOpts2.Keywords.Add("Taip");
                    pKeyOpts2.Keywords.Add("Ne");
                    pKeyOpts2.Keywords.Default = "Ne";
                    PromptResult pKeyRes2 = ed.GetKeywords(pKeyOpts2);
                    // Only an OK result whose keyword is Taip turns the export on; Ne, cancel or
                    // any other status keep replaceBlocks false.
                    if (pKeyRes2.Status == PromptStatus.OK)
                    {
                        if (pKeyRes2.StringResult == "Taip")
                        {
                            replaceBlocks = true;
                        }
                    }
                    IdPointsAnnotations TempIdPointBlockRefs = new IdPointsAnnotations();
                    // Read before the working database is switched, while it still comes from the
                    // source drawing.
                    double originalLtScale = db.Ltscale;
                    // false skips building a default drawing and true marks the database as having
                    // no document. CloseInput(true) reads the whole template in, so the .dwt file
                    // is not kept open while the copy is built.
                    Database temp_db = new Database(false, true);
                    temp_db.ReadDwgFile(MyCommands.MyAssemblyPath + @"\GKTR_2023.dwt", FileShare.Read, true, null);
                    temp_db.CloseInput(true);
                    // Layer and linetype names given to entities that are not yet in a database
                    // are resolved against the working database. It therefore points at the
                    // template while copies are built and is set back to the source before SaveAs.
                    HostApplicationServices.WorkingDatabase = temp_db;
                    // The output's global linetype scale is twice the source's.
                    temp_db.Ltscale = originalLtScale * 2;
                    // entityAmt counts every model space entity. knownFeatAmt counts those that
                    // pass the code filter. pointAmt, lineAmt, polyAmt and textAmt count what each
                    // branch actually created.
                    int knownFeatAmt = 0;
                    int entityAmt = 0;
                    int pointAmt = 0;
                    int lineAmt = 0;
                    int polyAmt = 0;
                    int textAmt = 0;
                    // Key is the handle of an object created in the template database; value is
                    // the GM code and object data to attach after reopening. Several handles can
                    // share one GM_data instance when one source entity produces several objects.
                    Dictionary<Handle, GM_data> handlesToCodes = new Dictionary<Handle, GM_data>();
                    // The source transaction only reads model space; all new objects go through
                    // the nested template transaction.
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                        using (Transaction temp_trans = temp_db.TransactionManager.StartTransaction())
                        {
                            BlockTable temp_bt = (BlockTable)temp_trans.GetObject(temp_db.BlockTableId, OpenMode.ForRead);
                            BlockTableRecord temp_btr = (BlockTableRecord)temp_trans.GetObject(temp_bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                            // Created once in the template and assigned to every copied text and
                            // attribute.
                            ObjectId textStyle = temp_db.CreateTextStyle_TimesNewRoman(temp_trans);
                            foreach (ObjectId entityId in btr)
                            {
                                // Entities without a TIO row are counted in entityAmt and
                                // otherwise ignored.
                                SkaiTopasDataSet.TIO_Row sourceTIOdataRow = entityId.GetTIOrow(trans);
                                entityAmt++;
                                if (sourceTIOdataRow != null)
                                {
                                    string pavadinimas = sourceTIOdataRow.Kodas;
                                    string entityType = entityId.ObjectClass.DxfName;
                                    bool isReikalinguLayer = (pavadinimas == "_XY");
                                    bool isPaveldinumasLayer = (pavadinimas == "0001");
                                    // Filter: codes that parse as numbers above 2000 are kept,
                                    // except the texts skipped below. Numeric codes up to 2000 are
                                    // kept only when the code is 0001 and Taip was chosen.
                                    // Non-numeric codes are kept only when the code is _XY and
                                    // Taip was chosen. For example 3125 passes, 0001 passes only
                                    // with Taip, and 1500 is always skipped.
                                    if (pavadinimas.IsNumeric())
                                    {
                                        if (pavadinimas.ToMyInteger(out bool _) > 2000)
                                        {
                                            if (entityType == "TEXT" && sourceTIOdataRow.Geometrinis_elementas != SkaiTopasDataSet.GeometrinisElementas.Tekstas)
                                            {
                                                continue;// Skipping the texts that 2021 models had as KPLN codes - to prevent double text creation
                                            }
                                            knownFeatAmt++;
                                        }
                                        else
                                        {
                                            if (!(isPaveldinumasLayer && replaceBlocks))
                                                continue;
                                            knownFeatAmt++;
                                        }
                                    }
                                    else
                                    {
                                        if (!(isReikalinguLayer && replaceBlocks))
                                            continue;
                                        knownFeatAmt++;
                                    }
                                    GM_data gmData = new GM_data();
                                    // Collects every object created for this source entity. The
                                    // loop after the switch gives all of them this entity's
                                    // gmData, even when a branch leaves the switch early with
                                    // break.
                                    ObjectIdCollection idsToConvert = new ObjectIdCollection();
                                    // The second parse also reports through kodasYraSkaicius whether
                                    // the code is an integer. Object data is gathered only for
                                    // integer codes that have an OD table. Block references whose
                                    // code is in the id-point list are excluded, because their
                                    // data is handled differently.
                                    int pavadinimoIntPart = pavadinimas.ToMyInteger(out bool kodasYraSkaicius);
                                    bool yraBlokas = (entityType == "INSERT");
                                    if (kodasYraSkaicius && MyCommands.DataSet.ODLenteles.CodeODTableNames.ContainsKey(pavadinimoIntPart) &&
                                        !(MyCommands.DataSet.TIO.IdPointNamesList.Contains(pavadinimas) && yraBlokas))
                                    {
                                        // Card names override the code's own table, and their data
                                        // goes to Tinkl_ireng.
                                        if (MyCommands.DataSet.TIO.CardNamesList.Contains(pavadinimas))
                                            gmData.ODtableName = "Tinkl_ireng";
                                        else
                                            gmData.ODtableName = MyCommands.DataSet.ODLenteles.CodeODTableNames[pavadinimoIntPart];
                                        // The field-name-to-value map comes from the TIOentity
                                        // built for the source entity. After reopening, its keys
                                        // are matched against the chosen table's field names.
                                        TIOentity sourceTIO = new TIOentity(entityId, trans, ref TempIdPointBlockRefs, sourceTIOdataRow, true);
                                        gmData.Data = sourceTIO.XDATAValueCollection;
                                        // Code 2810 gets an extra KODAS entry holding the code
                                        // itself.
                                        if (pavadinimoIntPart == 2810)
                                            gmData.Data.Add("KODAS", "2810");
                                    }
                                    // Entity types not listed here create nothing, although they
                                    // were already counted in knownFeatAmt.
                                    switch (entityType)
                                    {
                                        case "INSERT":
                                            BlockReference br = (BlockReference)trans.GetObject(entityId, OpenMode.ForRead);
                                            string blockName = pavadinimas;
                                            // Variant 0000_2 is treated as block 0000 and sets its
                                            // GM code at once.
                                            if (blockName == "0000_2")
                                            {
                                                blockName = "0000";
                                                gmData.Gkodas = blockName;
                                            }
                                            // An _XY block becomes a three-vertex polyline plus
                                            // loose texts on layer 0001. The default vertices use
                                            // the arguments 0.78 and 5 for the second point and 0
                                            // and 11 for the third. These defaults are kept when
                                            // the visibility state is neither Kairė nor Dešinė.
                                            if (blockName == "_XY")
                                            {
                                                pointAmt++;
                                                gmData.Gkodas = "0001";
                                                BlockRefParameters params1 = new BlockRefParameters(br, trans);
                                                Point2d fp = br.Position.ToPoint2d();
                                                Point2d fp2 = fp.GetPolarPoint(0.78, 5);
                                                Point2d fp3 = fp2.GetPolarPoint(0, 11);
                                                DynamicBlockReferencePropertyCollection properties = params1.BlockRefDynPropColl;
                                                double pk1A = 0, pk1K = 0, pk1I = 0, pk2A = 0, pk2K = 0, pk2I = 0, angle = 0;
                                                string matomumoBusena = "";
                                                // Properties with other names are ignored. The
                                                // unboxing casts need the listed properties to hold
                                                // double values, or an InvalidCastException is
                                                // thrown.
                                                foreach (DynamicBlockReferenceProperty property in properties)
                                                {
                                                    switch (property.PropertyName)
                                                    {
                                                        case "Matomumas":
                                                            matomumoBusena = property.Value.ToString();
                                                            break;
                                                        case "KIA":
                                                            pk1A = (double)property.Value;
                                                            break;
                                                        case "KIK":
                                                            pk1K = (double)property.Value;
                                                            break;
                                                        case "KPI":
                                                            pk1I = (double)property.Value;
                                                            break;
                                                        case "DIA":
                                                            pk2A = (double)property.Value;
                                                            break;
                                                        case "DIK":
                                                            pk2K = (double)property.Value;
                                                            break;
                                                        case "DPI":
                                                            pk2I = (double)property.Value;
                                                            break;
                                                        case "Pasukimas":
                                                            angle = (double)property.Value;
                                                            break;
                                                    }
                                                }
                                                switch (matomumoBusena)
                                                {
                                                    case "Kairė":
                                                        fp2 = fp.GetPolarPoint(pk1K + angle, pk1A);
                                                        fp3 = fp2.GetPolarPoint(angle, pk1I);
                                                        break;
                                                    case "Dešinė":
                                                        fp2 = fp.GetPolarPoint(pk2K + angle, pk2A);
                                                        fp3 = fp2.GetPolarPoint(angle, -pk2I);
                                                        break;
                                                }
                                                Polyline pline = new Polyline();
                                                pline.AddVertexAt(0, fp, 0, 0, 0);
                                                pline.AddVertexAt(1, fp2, 0, 0, 0);
                                                pline.AddVertexAt(2, fp3, 0, 0, 0);
                                                // ColorIndex 256 means ByLayer. The layer name is
                                                // resolved in the template because it is the working
                                                // database.
                                                pline.Layer = gmData.Gkodas;
                                                pline.ColorIndex = 256;
                                                pline.LineWeight = LineWeight.ByLayer;
                                                pline.LinetypeScale = 1;
                                                temp_btr.AppendEntity(pline);
                                                temp_trans.AddNewlyCreatedDBObject(pline, true);
                                                pline.Linetype = "ByLayer";
                                                idsToConvert.Add(pline.ObjectId);
                                                // Only visible attributes of the _XY reference
                                                // become standalone texts on layer 0001; invisible
                                                // ones are dropped.
                                                foreach (string tag in params1.AttribRefParams.Keys)
                                                {
                                                    AttribRefParameters attRefParams = params1.AttribRefParams[tag];
                                                    if (!attRefParams.Invisible)
                                                    {
                                                        DBText txt = attRefParams.NewDBText();
                                                        txt.TextStyleId = textStyle;
                                                        txt.Layer = "0001";
                                                        txt.LinetypeScale = 1;
                                                        txt.LineWeight = LineWeight.ByLayer;
                                                        txt.ColorIndex = 256;
                                                        temp_btr.AppendEntity(txt);
                                                        temp_trans.AddNewlyCreatedDBObject(txt, true);
                                                        txt.Linetype = "ByLayer";
                                                        idsToConvert.Add(txt.ObjectId);
                                                    }
                                                }
                                            }
                                            // A block name missing from the template, or lacking a
                                            // Blokas entry, ends the INSERT branch here. Anything
                                            // already built for _XY is kept either way and mapped
                                            // through idsToConvert.
                                            if (!temp_bt.Has(blockName))
                                                break;
                                            SkaiTopasDataSet.GeoMapGKTRobject blokas = MyCommands.DataSet.GmGKTRobjects.Find(blockName, SkaiTopasDataSet.GeoMapGKTRobjectType.Blokas);
                                            if (blokas == null)
                                                break;
                                            // pointAmt goes up for every block that finds both a
                                            // template definition and a GKTR entry.
                                            gmData.Gkodas = blokas.GCode;
                                            pointAmt++;
                                            BlockRefParameters params2 = new BlockRefParameters(br, trans);
                                            ObjectId blockId = temp_bt[blockName];
                                            BlockTableRecord blockTableRecord = (BlockTableRecord)temp_trans.GetObject(blockId, OpenMode.ForRead);
                                            HashSet<string> templateTags = blockTableRecord.GetAttributeTags(temp_trans);
                                            // The replacement keeps the source position, rotation,
                                            // scale and lineweight. Its geometry comes from the
                                            // template definition and its layer from the GKTR
                                            // entry, not from the source block.
                                            BlockReference myBr = new BlockReference(br.Position, blockId)
                                            {
                                                Rotation = br.Rotation,
                                                ScaleFactors = br.ScaleFactors,
                                                Layer = blokas.Layer,
                                                ColorIndex = 256,
                                                LineWeight = br.LineWeight
                                            };
                                            temp_btr.AppendEntity(myBr);
                                            temp_trans.AddNewlyCreatedDBObject(myBr, true);
                                            myBr.Linetype = "ByLayer";
                                            // Attribute references are created from the template
                                            // definition, so only tags defined there exist on the
                                            // new reference. templateTags is used to decide which
                                            // source values can be copied directly.
                                            myBr.NewBlockRefAppendAttribFromBlockDef(temp_trans, blockTableRecord);
                                            idsToConvert.Add(myBr.ObjectId);
                                            // For dynamic blocks, the graphics of the definition
                                            // the source reference currently uses are copied out
                                            // as loose objects. Texts are always copied, and
                                            // polylines only for slope id points.
                                            if (params2.IsDynamicBlock)
                                            {
                                                bool TipinisTaskas = MyCommands.DataSet.TIO.SlopeIdPointNamesList.Contains(pavadinimas);
                                                // If a code such as 2815 were in
                                                // SlopeIdPointNamesList, the layer would be
                                                // 2801_nuolyd and the code the block's GCode. Every
                                                // other dynamic block uses 2801 for both. The slope
                                                // branch needs a code of at least two characters.
                                                string pavadinimoPabaiga = TipinisTaskas ? pavadinimas.Substring(0, 2) + @"01_nuolyd" : "2801";
                                                string pirmatinisKodas = TipinisTaskas ? blokas.GCode : "2801";
                                                foreach (ObjectId dynBlockSubEntityId in (BlockTableRecord)trans.GetObject(br.BlockTableRecord, OpenMode.ForRead))
                                                {
                                                    if (dynBlockSubEntityId.ObjectClass.DxfName == "TEXT")
                                                    {
                                                        DBText map_txt = (DBText)trans.GetObject(dynBlockSubEntityId, OpenMode.ForRead);
                                                        if (map_txt.Visible)
                                                        {
                                                            DBText txt = new DBText
                                                            {
                                                                TextStyleId = textStyle,
                                                                TextString = map_txt.TextString,
                                                                Layer = pavadinimoPabaiga,
                                                                ColorIndex = 256,
                                                                WidthFactor = map_txt.WidthFactor,
                                                                Height = map_txt.Height
                                                            };
                                                            // TransformBy carries the height, rotation and
                                                            // orientation into world space. Position and, for
                                                            // non-BaseLeft justifications, the alignment point
                                                            // are then set from the definition's points
                                                            // transformed by the same matrix.
                                                            txt.TransformBy(params2.BlockTransform);
                                                            txt.Position = params2.BlockTransform * map_txt.Position;
                                                            txt.Justify = map_txt.Justify;
                                                            if (map_txt.Justify != AttachmentPoint.BaseLeft)
                                                                txt.AlignmentPoint = params2.BlockTransform * map_txt.AlignmentPoint;
                                                            temp_btr.AppendEntity(txt);
                                                            temp_trans.AddNewlyCreatedDBObject(txt, true);
                                                            txt.Linetype = "ByLayer";
                                                            // Registered directly with a GM_data built from
                                                            // pirmatinisKodas rather than through idsToConvert,
                                                            // so these texts do not receive the block's own
                                                            // gmData or object data.
                                                            handlesToCodes.Add(txt.ObjectId.Handle, new GM_data(pirmatinisKodas));
                                                        }
                                                    }
                                                    else if (dynBlockSubEntityId.ObjectClass.DxfName == "LWPOLYLINE" &
                                                           TipinisTaskas)
                                                    {
                                                        // Vertices are copied one by one with bulges and
                                                        // widths. Elevation is set to zero and the block
                                                        // transform is applied before appending.
                                                        Polyline map_polyline = (Polyline)trans.GetObject(dynBlockSubEntityId, OpenMode.ForRead);
                                                        if (map_polyline.Visible)
                                                        {
                                                            Polyline new_polyline = new Polyline();
                                                            for (int i = 0; i < map_polyline.NumberOfVertices; i++)
                                                            {
                                                                new_polyline.AddVertexAt(i, map_polyline.GetPoint2dAt(i), map_polyline.GetBulgeAt(i), map_polyline.GetStartWidthAt(i), map_polyline.GetEndWidthAt(i));
                                                            }
                                                            new_polyline.Layer = pavadinimoPabaiga;
                                                            new_polyline.ColorIndex = 256;
                                                            new_polyline.LinetypeScale = 1;
                                                            new_polyline.Elevation = 0;
                                                            new_polyline.LineWeight = br.LineWeight;
                                                            new_polyline.TransformBy(params2.BlockTransform);
                                                            temp_btr.AppendEntity(new_polyline);
                                                            temp_trans.AddNewlyCreatedDBObject(new_polyline, true);
                                                            new_polyline.Linetype = "ByLayer";
                                                            handlesToCodes.Add(new_polyline.ObjectId.Handle, new GM_data(pirmatinisKodas));
                                                        }
                                                    }
                                                }
                                            }
                                            foreach (string tag in params2.AttribRefParams.Keys)
                                            {
                                                // Tags that exist in the template get the source
                                                // attribute's parameters and the template text
                                                // style. Tags missing from the template become
                                                // visible loose texts on the block's layer only for
                                                // blocks listed in
                                                // GeoMapBlocksToAddAttributesAsText; otherwise their
                                                // values are dropped.
                                                if (templateTags.Contains(tag))
                                                {
                                                    AttributeReference attRef = myBr.GetAttributeReference(temp_trans, tag, OpenMode.ForWrite);
                                                    AttribRefParameters attParameters = params2.AttribRefParams[tag];
                                                    attParameters.SetAttributeReferenceParameters(attRef);
                                                    attRef.TextStyleId = textStyle;
                                                }
                                                else if (Constants.GeoMapBlocksToAddAttributesAsText.Contains(blockName))
                                                {
                                                    AttribRefParameters attParameters = params2.AttribRefParams[tag];
                                                    if (!attParameters.Invisible)
                                                    {
                                                        DBText txt = attParameters.NewDBText();
                                                        txt.TextStyleId = textStyle;
                                                        txt.Layer = blokas.Layer;
                                                        txt.LinetypeScale = 1;
                                                        txt.LineWeight = LineWeight.ByLayer;
                                                        txt.ColorIndex = 256;
                                                        temp_btr.AppendEntity(txt);
                                                        temp_trans.AddNewlyCreatedDBObject(txt, true);
                                                        txt.Linetype = "ByLayer";
                                                        idsToConvert.Add(txt.ObjectId);
                                                    }
                                                }
                                            }
                                            // For codes with a rule, each listed tag that exists
                                            // on the new reference and is still empty after
                                            // copying becomes "0" and is hidden. The attribute is
                                            // opened for read and upgraded only when it needs that
                                            // change.
                                            if (MyCommands.DataSet.GMExportRules.AttributesZeroIifEmpty.ContainsKey(pavadinimas))
                                            {
                                                foreach (string tag in MyCommands.DataSet.GMExportRules.AttributesZeroIifEmpty[pavadinimas])
                                                {
                                                    if (templateTags.Contains(tag))
                                                    {
                                                        AttributeReference attRefObj = myBr.GetAttributeReference(temp_trans, tag, OpenMode.ForRead);
                                                        if (attRefObj.TextString.Length == 0)
                                                        {
                                                            attRefObj.UpgradeOpen();
                                                            attRefObj.TextString = "0";
                                                            attRefObj.Invisible = true;
                                                        }
                                                    }
                                                }
                                            }
                                            // Runs after the attribute copy, so the prompt's
                                            // value, even an empty one, replaces whatever was
                                            // copied into Kval_nr.
                                            if (templateTags.Contains(qualpassportAttrName))
                                            {
                                                AttributeReference attRefObj = myBr.GetAttributeReference(temp_trans, qualpassportAttrName, OpenMode.ForWrite);
                                                attRefObj.TextString = qualpassportAttrValue;
                                            }
                                            break;
                                        case "LWPOLYLINE":
                                        case "MLINE":
                                            // The source entity is only read. An MLINE is turned
                                            // into a polyline first so both types share the copy
                                            // below.
                                            Polyline polyline;
                                            if (entityType == "MLINE")
                                            {
                                                Mline mline = (Mline)trans.GetObject(entityId, OpenMode.ForRead);
                                                polyline = mline.ToPolyline();
                                            }
                                            else
                                            {
                                                polyline = (Polyline)trans.GetObject(entityId, OpenMode.ForRead);
                                            }
                                            string linetypeName = pavadinimas;
                                            // Boundary variants of 0000 share layer 0000 but keep
                                            // distinct linetypes. 0001, 0002 and _XY all go to
                                            // layer 0001 with a continuous line. Any other code
                                            // uses itself as both layer and linetype name.
                                            switch (pavadinimas)
                                            {
                                                case "0000_1":
                                                    linetypeName = "VALST_SIEN";
                                                    pavadinimas = "0000";
                                                    break;
                                                case "0000_3":
                                                    linetypeName = "APSKR_RIBA";
                                                    pavadinimas = "0000";
                                                    break;
                                                case "0000_4":
                                                    linetypeName = "RAJO_RIBA";
                                                    pavadinimas = "0000";
                                                    break;
                                                case "0000_5":
                                                    linetypeName = "MIES_RIBA";
                                                    pavadinimas = "0000";
                                                    break;
                                                case "0000_6":
                                                    linetypeName = "SEN_RIB";
                                                    pavadinimas = "0000";
                                                    break;
                                                case "0000_7":
                                                    linetypeName = "VALST_SAUG";
                                                    pavadinimas = "0000";
                                                    break;
                                                case "0000_8":
                                                    linetypeName = "Continuous";
                                                    pavadinimas = "0000";
                                                    break;
                                                case "0001":
                                                case "0002":
                                                case "_XY":
                                                    pavadinimas = "0001";
                                                    linetypeName = "Continuous";
                                                    break;
                                            }
                                            SkaiTopasDataSet.GeoMapGKTRobject line;
                                            // These three codes are looked up as Linija_plotas;
                                            // all others as Linija. Without a match the line is
                                            // not copied and lineAmt stays unchanged.
                                            if (pavadinimas == "2810" || pavadinimas == "3125" ||
                                                pavadinimas == "3825")
                                                line = MyCommands.DataSet.GmGKTRobjects.Find(pavadinimas, SkaiTopasDataSet.GeoMapGKTRobjectType.Linija_plotas);
                                            else
                                                line = MyCommands.DataSet.GmGKTRobjects.Find(pavadinimas, SkaiTopasDataSet.GeoMapGKTRobjectType.Linija);
                                            if (line == null)
                                                break;
                                            gmData.Gkodas = line.GCode;
                                            lineAmt++;
                                            // Vertices are copied with their bulges and widths,
                                            // and closure, linetype generation, elevation and
                                            // lineweight follow the source. The layer is the
                                            // normalised code.
                                            Polyline newPline = new Polyline();
                                            for (int i = 0; i < polyline.NumberOfVertices; i++)
                                            {
                                                newPline.AddVertexAt(i, polyline.GetPoint2dAt(i), polyline.GetBulgeAt(i), polyline.GetStartWidthAt(i), polyline.GetEndWidthAt(i));
                                            }
                                            newPline.Closed = polyline.Closed;
                                            newPline.Layer = pavadinimas;
                                            newPline.ColorIndex = 256;
                                            newPline.LinetypeScale = polyline.LinetypeScale;
                                            // Example: a linetype named 3154 starts with 3 and
                                            // ends with 54, so a source linetype scale of 2
                                            // becomes 1.
                                            if (linetypeName.StartsWith("3") && linetypeName.EndsWith("54"))
                                            {
                                                newPline.LinetypeScale = polyline.LinetypeScale * 0.5;
                                            }
                                            newPline.Plinegen = polyline.Plinegen;
                                            newPline.Elevation = polyline.Elevation;
                                            newPline.LineWeight = polyline.LineWeight;
                                            temp_btr.AppendEntity(newPline);
                                            temp_trans.AddNewlyCreatedDBObject(newPline, true);
                                            newPline.Linetype = linetypeName;
                                            idsToConvert.Add(newPline.ObjectId);
                                            break;
                                        case "HATCH":
                                            Hatch sourceHatch = (Hatch)trans.GetObject(entityId, OpenMode.ForRead);
                                            SkaiTopasDataSet.GeoMapGKTRobject hatchClass;
                                            // Hatches whose code has no Strichas entry are not
                                            // copied and do not add to polyAmt.
                                            hatchClass = MyCommands.DataSet.GmGKTRobjects.Find(pavadinimas, SkaiTopasDataSet.GeoMapGKTRobjectType.Strichas);
                                            if (hatchClass != null)
                                            {
                                                gmData.Gkodas = hatchClass.GCode;
                                                string hatchName = hatchClass.PropertyName;
                                                polyAmt++;
                                                // The new hatch is put into the template database
                                                // before its pattern, loops and evaluation are set.
                                                // Its layer is the raw code.
                                                Hatch newHatch = new Hatch();
                                                temp_btr.AppendEntity(newHatch);
                                                temp_trans.AddNewlyCreatedDBObject(newHatch, true);
                                                newHatch.Layer = pavadinimas;
                                                newHatch.Linetype = "Continuous";
                                                newHatch.ColorIndex = 256;
                                                // Patterns other than SOLID have their scale and
                                                // spacing doubled from the source.
                                                // Transparency((byte)51) sets an alpha of 51.
                                                // ByLayer leaves transparency to the layer; among
                                                // the listed custom patterns, only codes 2408 and
                                                // 2412 get it.
                                                switch (hatchName)
                                                {
                                                    case "SOLID":
                                                        newHatch.SetHatchPattern(HatchPatternType.PreDefined, hatchName);
                                                        newHatch.Transparency = new Transparency((byte)51);
                                                        break;
                                                    case "0.2x2":
                                                        newHatch.SetHatchPattern(HatchPatternType.PreDefined, hatchName);
                                                        newHatch.PatternScale = sourceHatch.PatternScale * 2;
                                                        newHatch.PatternSpace = sourceHatch.PatternSpace * 2;
                                                        newHatch.PatternDouble = sourceHatch.PatternDouble;
                                                        newHatch.PatternAngle = sourceHatch.PatternAngle;
                                                        newHatch.Transparency = new Transparency(TransparencyMethod.ByLayer);
                                                        break;
                                                    case "BRICK":
                                                    case "CROSS":
                                                    case "AR-BRSTD":
                                                    case "DIRVONAS":
                                                    case "ZVYRUOTAS_PAVIRSIUS":
                                                    case "KP_KITA":
                                                    case "LINE":
                                                        newHatch.SetHatchPattern(HatchPatternType.CustomDefined, hatchName);
                                                        newHatch.PatternScale = sourceHatch.PatternScale * 2;
                                                        newHatch.PatternSpace = sourceHatch.PatternSpace * 2;
                                                        newHatch.PatternDouble = sourceHatch.PatternDouble;
                                                        newHatch.PatternAngle = sourceHatch.PatternAngle;
                                                        if (pavadinimas == "2408" || pavadinimas == "2412")
                                                            newHatch.Transparency = new Transparency(TransparencyMethod.ByLayer);
                                                        else
                                                            newHatch.Transparency = new Transparency((byte)51);
                                                        break;
                                                    default:
                                                        newHatch.SetHatchPattern(HatchPatternType.CustomDefined, hatchName);
                                                        newHatch.PatternScale = sourceHatch.PatternScale * 2;
                                                        newHatch.PatternSpace = sourceHatch.PatternSpace * 2;
                                                        newHatch.PatternDouble = sourceHatch.PatternDouble;
                                                        newHatch.PatternAngle = sourceHatch.PatternAngle;
                                                        newHatch.Transparency = new Transparency(TransparencyMethod.ByLayer);
                                                        break;
                                                }
                                                newHatch.LineWeight = LineWeight.ByLayer;
                                                newHatch.LinetypeScale = 1;
                                                newHatch.Elevation = 0;
                                                newHatch.Origin = sourceHatch.Origin;
                                                // Loops are copied in their original order. The copy
                                                // is marked non-associative so it is not tied to
                                                // boundary objects, and EvaluateHatch builds its
                                                // fill from the copied loops.
                                                for (int i = 0; i < sourceHatch.NumberOfLoops; i++)
                                                {
                                                    HatchLoop loop = sourceHatch.GetLoopAt(i);
                                                    newHatch.InsertLoopAt(i, loop);
                                                }
                                                newHatch.Associative = false;
                                                newHatch.EvaluateHatch(true);
                                                idsToConvert.Add(newHatch.ObjectId);
                                            }
                                            break;
                                        case "TEXT":
                                            DBText sourceText = (DBText)trans.GetObject(entityId, OpenMode.ForRead);
                                            string dedamasLayer = pavadinimas;
                                            // Boundary variants go to layer 0000 and _XY to 0001.
                                            // Other codes keep their own layer when a Tekstas
                                            // entry exists and take its GCode. Otherwise both the
                                            // layer and the code fall back to 2801.
                                            switch (pavadinimas)
                                            {
                                                case "0000_1":
                                                    dedamasLayer = "0000";
                                                    gmData.Gkodas = dedamasLayer;
                                                    break;
                                                case "0000_3":
                                                    dedamasLayer = "0000";
                                                    gmData.Gkodas = dedamasLayer;
                                                    break;
                                                case "0000_4":
                                                    dedamasLayer = "0000";
                                                    gmData.Gkodas = dedamasLayer;
                                                    break;
                                                case "0000_5":
                                                    dedamasLayer = "0000";
                                                    gmData.Gkodas = dedamasLayer;
                                                    break;
                                                case "0000_6":
                                                    dedamasLayer = "0000";
                                                    gmData.Gkodas = dedamasLayer;
                                                    break;
                                                case "0000_7":
                                                    dedamasLayer = "0000";
                                                    gmData.Gkodas = dedamasLayer;
                                                    break;
                                                case "0000_8":
                                                    dedamasLayer = "0000";
                                                    gmData.Gkodas = dedamasLayer;
                                                    break;
                                                case "_XY":
                                                    dedamasLayer = "0001";
                                                    gmData.Gkodas = dedamasLayer;
                                                    break;
                                                default:
                                                    SkaiTopasDataSet.GeoMapGKTRobject text = MyCommands.DataSet.GmGKTRobjects.Find(dedamasLayer, SkaiTopasDataSet.GeoMapGKTRobjectType.Tekstas);
                                                    if (text == null)
                                                    {
                                                        dedamasLayer = "2801";
                                                        gmData.Gkodas = dedamasLayer;
                                                        break;
                                                    }
                                                    gmData.Gkodas = text.GCode;
                                                    break;
                                            }
                                            textAmt++;
                                            DBText destinationText = new DBText();
                                            // Justify is set first so the matching point is used:
                                            // Position for BaseLeft, AlignmentPoint for every
                                            // other justification.
                                            destinationText.Justify = sourceText.Justify;
                                            if (destinationText.Justify == AttachmentPoint.BaseLeft)
                                            {
                                                destinationText.Position = sourceText.Position;
                                            }
                                            else
                                            {
                                                destinationText.AlignmentPoint = sourceText.AlignmentPoint;
                                            }
                                            destinationText.TextString = sourceText.TextString;
                                            destinationText.TextStyleId = textStyle;
                                            destinationText.Height = sourceText.Height;
                                            destinationText.Visible = sourceText.Visible;
                                            destinationText.WidthFactor = sourceText.WidthFactor;
                                            destinationText.Layer = dedamasLayer;
                                            destinationText.LinetypeScale = sourceText.LinetypeScale;
                                            destinationText.LineWeight = sourceText.LineWeight;
                                            destinationText.ColorIndex = 256;
                                            destinationText.Oblique = sourceText.Oblique;
                                            destinationText.Rotation = sourceText.Rotation;
                                            temp_btr.AppendEntity(destinationText);
                                            temp_trans.AddNewlyCreatedDBObject(destinationText, true);
                                            destinationText.Linetype = "ByLayer";
                                            idsToConvert.Add(destinationText.ObjectId);
                                            break;
                                    }
                                    // Every handle here belongs to a newly created object, so
                                    // Dictionary.Add does not meet a duplicate key.
                                    foreach (ObjectId idd in idsToConvert)
                                    {
                                        handlesToCodes.Add(idd.Handle, gmData);
                                    }
                                }
                            }
                            // The template transaction is committed before the outer source
                            // transaction, matching the nesting.
                            temp_trans.Commit();
                        }
                        trans.Commit();
                    }
                    // The source becomes the working database again before saving, so the template
                    // database is no longer current when it is written out.
                    HostApplicationServices.WorkingDatabase = db;
                    temp_db.SaveAs(Dialog.FileName, DwgVersion.Current);
                    // The saved file is opened as a separate, writable document. Its database is
                    // new, so objects are found again through the recorded handles.
                    Document temp_doc = docs.Open(Dialog.FileName, false);
                    bool success = true;
                    using (temp_doc.LockDocument())
                    {
                        temp_db = temp_doc.Database;
                        // Object data tables are reached through the Map project of the reopened
                        // database, not the in-memory one.
                        Autodesk.Gis.Map.Project.ProjectModel gmProj = Autodesk.Gis.Map.HostMapApplicationServices.Application.GetProjectForDB(temp_db);
                        Autodesk.Gis.Map.ObjectData.Tables odTables = gmProj.ODTables;
                        Autodesk.Gis.Map.ObjectData.Record record = null;
                        Autodesk.Gis.Map.Utilities.MapValue mapValue = null;
                        using (Transaction trans = temp_db.TransactionManager.StartTransaction())
                        {
                            foreach (Handle handle in handlesToCodes.Keys)
                            {
                                // GetObjectId(false, handle, 0) looks up an existing object
                                // without creating one.
                                ObjectId idd = temp_db.GetObjectId(false, handle, 0);
                                GM_data data = handlesToCodes[handle];
                                Entity ent = (Entity)trans.GetObject(idd, OpenMode.ForWrite);
                                // When a GM code is present, a record in the Atributai table is
                                // created with its first field holding that code.
                                if (data.Gkodas.Length > 0)
                                {
                                    Autodesk.Gis.Map.ObjectData.Table table = odTables["Atributai"];
                                    record = Autodesk.Gis.Map.ObjectData.Record.Create();
                                    table.InitRecord(record);
                                    mapValue = record[0];
                                    mapValue.Assign(data.Gkodas);
                                    table.AddRecord(record, ent);
                                    mapValue.Dispose();
                                    record.Dispose();
                                    table.Dispose();
                                }
                                // A second record is added only when a table name was set and that
                                // table is defined in the output drawing; otherwise the gathered
                                // values are not written.
                                if (data.ODtableName.Length > 0 && odTables.IsTableDefined(data.ODtableName))
                                {
                                    Autodesk.Gis.Map.ObjectData.Table table = odTables[data.ODtableName];
                                    Autodesk.Gis.Map.ObjectData.FieldDefinitions fieldDefinitions = table.FieldDefinitions;
                                    record = Autodesk.Gis.Map.ObjectData.Record.Create();
                                    table.InitRecord(record);
                                    // For a record with no fields, mapValue is disposed below
                                    // while still holding the value from the previous record, or
                                    // the null it started with.
                                    for (int i = 0; i < record.Count; i++)
                                    {
                                        mapValue = record[i];
                                        string fieldName = fieldDefinitions[i].Name;
                                        // The qualification field is filled first, so a same-named
                                        // key in data.Data overwrites it.
                                        if (fieldName == qualpassportAttrName)
                                            mapValue.Assign(qualpassportAttrValue);
                                        if (data.Data.ContainsKey(fieldName))
                                        {
                                            // Integer and Real values are parsed from text and
                                            // their success flags are not checked. Fields of any
                                            // other type keep the default InitRecord gave them.
                                            switch (mapValue.Type)
                                            {
                                                case Autodesk.Gis.Map.Constants.DataType.Integer:
                                                    mapValue.Assign(data.Data[fieldName].ToMyInteger(out bool x1));
                                                    break;
                                                case Autodesk.Gis.Map.Constants.DataType.Character:
                                                    mapValue.Assign(data.Data[fieldName]);
                                                    break;
                                                case Autodesk.Gis.Map.Constants.DataType.Real:
                                                    mapValue.Assign(data.Data[fieldName].ToMyDouble(out bool x2));
                                                    break;
                                            }
                                        }
                                    }
                                    // The filled record is attached to the entity before the Map
                                    // objects for this handle are disposed.
                                    table.AddRecord(record, ent);
                                    mapValue.Dispose();
                                    record.Dispose();
                                    table.Dispose();
                                }
                            }
                            trans.Commit();
                        }
                        odTables.Dispose();
                        gmProj.Dispose();
                    }
                    // The new drawing becomes active before the summary is shown and the zoom is
                    // queued.
                    docs.MdiActiveDocument = temp_doc;
                    // The transferred total is the sum of the four branch counters; objects
                    // created inside dynamic blocks are not counted there.
                    string resultMessage = $"Iš viso modelio erdvėje rasta objektų: {entityAmt}{Environment.NewLine} Rasta GKTR 3.01:2023 atitinkančių objektų: {knownFeatAmt}{Environment.NewLine} Perkelta objektų: {pointAmt + lineAmt + polyAmt + textAmt}" + Environment.NewLine +
                        $"  iš jų taškinių - {pointAmt}{Environment.NewLine}  linijinių - {lineAmt}{Environment.NewLine}  plotinių - {polyAmt}{Environment.NewLine}  tekstinių - {textAmt}{Environment.NewLine}" +
                        $" Su atributinių duomenų lentelėmis – ";
                    if (success)
                    {
                        resultMessage += "TAIP";
                    }
                    else
                    {
                        resultMessage += $"{Environment.NewLine}NE";
                    }
                    System.Windows.Forms.MessageBox.Show(resultMessage);
                    // Queues ZOOM Extents in the new document. The leading period and underscore
                    // request the built-in, non-localized command name.
                    temp_doc.SendStringToExecute("._zoom\ne\n", true, false, false);
                }
            }
        }
    }
}
