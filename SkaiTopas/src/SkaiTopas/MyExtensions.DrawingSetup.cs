/*
 * Prepares a drawing database for the plugin's work. It makes sure that named resources exist: a
 * Times New Roman text style, a table style, layers, linetypes, a card block and an ESRI
 * projection record. Each is created on the first call and reused after that. The extension
 * methods take the caller's open Transaction and open tables through it, so they must run inside a
 * transaction that the caller commits. SetEnvironment ties most of this together for one TIO row:
 * template linetype, text style, current layer, color, lineweight, and hatch, multiline or block
 * setup chosen by geometry type. GetSystemVariables and SetSystemVariables capture and write back
 * the current-entity and hatch settings that SetEnvironment overwrites, and the view helpers
 * convert between world and display coordinates.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application; //Bandome issisprendzti klasiu persidengima Application.SetSystemVariable(kintamasis,reiksme)
using Autodesk.AutoCAD.Publishing;
using acad = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Collections.Generic;
using System.IO;
using System;

namespace SkaiTopas
{
    public static partial class MyExtensions
    {
        /// <summary>
        /// Returns the id of the "Times New Roman" text style, creating it only when the table
        /// lacks that name. Every call also makes that style the current one.
        /// </summary>
        public static ObjectId CreateTextStyle_TimesNewRoman(this Database acCurDb, Transaction acTrans)
        {
            TextStyleTable acTxtSTbl = acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
            ObjectId txtStyleId;
            if (!acTxtSTbl.Has("Times New Roman"))
            {
                TextStyleTableRecord acTxtSTblRec = new TextStyleTableRecord();
                acTxtSTblRec.Name = "Times New Roman";
                // A text size of 0 leaves the height unfixed, so each text or table style can
                // supply its own height.
                acTxtSTblRec.TextSize = 0;
                // Width factor 0.8 narrows every character to 80 percent of its normal width.
                acTxtSTblRec.XScale = 0.8;
                // The font is looked up in the system Fonts folder. If times.ttf is missing there,
                // FileName keeps its default and the style is added anyway.
                string fontPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts) + "\\times.ttf";
                if (File.Exists(fontPath))
                {
                    acTxtSTblRec.FileName = fontPath;
                }
                // The table was opened ForRead and must be upgraded before Add, or the add fails.
                acTxtSTbl.UpgradeOpen();
                acTxtSTbl.Add(acTxtSTblRec);
                acTrans.AddNewlyCreatedDBObject(acTxtSTblRec, true);
            }
            // Read back by name so that the new and the existing case both yield the same id.
            txtStyleId = acTxtSTbl["Times New Roman"];
            // Side effect: Textstyle becomes the current text style for later text in the drawing.
            acCurDb.Textstyle=txtStyleId;
            return txtStyleId;
        }

        /// <summary>
        /// Returns the id of the "ITO_ataskaita" table style, building it on first use. It calls
        /// CreateTextStyle_TimesNewRoman first, so every call also makes Times New Roman the
        /// current text style.
        /// </summary>
        public static ObjectId ITO_SetTableStyle(this Database db, Transaction acTrans)
        {
            ObjectId tabelStyleId = ObjectId.Null;
            // Opened ForWrite up front because SetAt may be needed below.
            DBDictionary tStyleDict = acTrans.GetObject(db.TableStyleDictionaryId, OpenMode.ForWrite) as DBDictionary;
            string tStyleName = "ITO_ataskaita";
            double textHeight = 2;
            double margin = 0.6;
                        
            // The style id is needed before the table style exists, since each row type is bound
            // to it.
            ObjectId txtStyleId= CreateTextStyle_TimesNewRoman(db, acTrans);

            // Create a new title block style and associate our text style with it
            if (!tStyleDict.Contains(tStyleName))
            {
                TableStyle tableStyle = new TableStyle();

                // Tables from AutoCAD will cycle through data and inherit from the data style (our body style).
                tableStyle.SetMargin(CellMargins.Bottom, margin, "_DATA");
                tableStyle.SetMargin(CellMargins.Left, margin, "_DATA");
                tableStyle.SetMargin(CellMargins.Right, margin, "_DATA");
                tableStyle.SetMargin(CellMargins.Top, margin, "_DATA");
                // The same settings repeat for data, header and title rows: text content, centered
                // cells, Times New Roman and a height of 2 drawing units. A 0.6 margin is applied
                // on all four sides.
                tableStyle.SetDataType(DataType.CharPtr, UnitType.Distance, RowType.DataRow);
                tableStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.DataRow);
                tableStyle.SetTextStyle(txtStyleId, (int)RowType.DataRow);
                tableStyle.SetTextHeight(textHeight, (int)RowType.DataRow);

                tableStyle.SetMargin(CellMargins.Bottom, margin, "_HEADER");
                tableStyle.SetMargin(CellMargins.Left, margin, "_HEADER");
                tableStyle.SetMargin(CellMargins.Right, margin, "_HEADER");
                tableStyle.SetMargin(CellMargins.Top, margin, "_HEADER");

                tableStyle.SetDataType(DataType.CharPtr, UnitType.Distance, RowType.HeaderRow);
                tableStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.HeaderRow);
                tableStyle.SetTextStyle(txtStyleId, (int)RowType.HeaderRow);
                tableStyle.SetTextHeight(textHeight, (int)RowType.HeaderRow);

                tableStyle.SetMargin(CellMargins.Bottom, margin, "_TITLE");
                tableStyle.SetMargin(CellMargins.Left, margin, "_TITLE");
                tableStyle.SetMargin(CellMargins.Right, margin, "_TITLE");
                tableStyle.SetMargin(CellMargins.Top, margin, "_TITLE");

                tableStyle.SetDataType(DataType.CharPtr, UnitType.Distance, RowType.TitleRow);
                tableStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.TitleRow);
                tableStyle.SetTextStyle(txtStyleId, (int)RowType.TitleRow);
                tableStyle.SetTextHeight(textHeight, (int)RowType.TitleRow);

                // SetAt both inserts the style under the name and returns its new id.
                // AddNewlyCreatedDBObject must follow so the transaction owns the new object.
                tabelStyleId = tStyleDict.SetAt(tStyleName, tableStyle);
                acTrans.AddNewlyCreatedDBObject(tableStyle, true);
            }
            else
            {
                // An existing style is returned untouched; its margins, heights and text style are
                // not updated to the values above.
                tabelStyleId = tStyleDict.GetAt(tStyleName);
            }

            tStyleDict.Dispose();

            return tabelStyleId;
        }


        //------------------ Nustatymu issaugojimas ir atstatymas -----------------------
        public static CADSystemVariables GetSystemVariables(this Database db)
        {
            // Copies the current-entity settings (layer, linetype, scales, lineweight, color,
            // transparency, thickness) and the hatch defaults into a new CADSystemVariables, for
            // SetSystemVariables to write back later.
            CADSystemVariables acCSV = new CADSystemVariables();
            
            acCSV.CLayer = db.Clayer;
            acCSV.Celtype = db.Celtype;
            acCSV.Celtscale = db.Celtscale;
            acCSV.Celweight = db.Celweight;
            acCSV.Cecolor = db.Cecolor;
            acCSV.Cetransparency = db.Cetransparency;
            acCSV.Thickness = db.Thickness;
            
            // Hatch settings are application system variables, not Database properties, so they
            // are read through the application and the casts must match each variable's type.
            acCSV.Hpname = (string)acad.GetSystemVariable("HPNAME");
            acCSV.Hpang = (double)acad.GetSystemVariable("HPANG");
            acCSV.Hpassoc = (short)acad.GetSystemVariable("HPASSOC");
            acCSV.Hpscale = (double)acad.GetSystemVariable("HPSCALE");
            acCSV.Hpseparate = (short)acad.GetSystemVariable("HPSEPARATE");
            acCSV.Hptransparency = (string)acad.GetSystemVariable("HPTRANSPARENCY");
            acCSV.Hplayer = (string)acad.GetSystemVariable("HPLAYER");
            // HPCOLOR and HPBACKGROUNDCOLOR are read only when ACADVER differs from the two listed
            // strings. Otherwise those two fields keep their defaults.
            string cadVer = (string)acad.GetSystemVariable("ACADVER");
            if (cadVer!= "20.1 BricsCAD" && cadVer!= "21.0 BricsCAD")
            {//Jei nera X.1 AutoCAD versijos
                acCSV.Hpcolor = (string)acad.GetSystemVariable("HPCOLOR"); //AB sistemoje HPCOLOR ir HPBACKGROUNDCOLOR nera
                acCSV.Hpbackgroundcolor = (string)acad.GetSystemVariable("HPBACKGROUNDCOLOR");
            }
            return acCSV;
        }

        /// <summary>
        /// Writes a snapshot from GetSystemVariables back into the database and the hatch
        /// variables. The layer, linetype and color it holds must still be valid in this database.
        /// </summary>
        public static void SetSystemVariables(this Database db, CADSystemVariables sv)
        {
            db.Celtscale = sv.Celtscale;
            db.Celweight = sv.Celweight;
            db.Clayer = sv.CLayer;
            db.Celtype = sv.Celtype;
            db.Cecolor = sv.Cecolor;
            db.Cetransparency = sv.Cetransparency;
            db.Thickness = sv.Thickness;

            // Values are cast back to the same types they were read as (string, double, short).
            acad.SetSystemVariable("HPNAME", sv.Hpname);
            acad.SetSystemVariable("HPANG", sv.Hpang);
            acad.SetSystemVariable("HPASSOC", sv.Hpassoc);
            acad.SetSystemVariable("HPSCALE", sv.Hpscale);
            acad.SetSystemVariable("HPSEPARATE", sv.Hpseparate);
            acad.SetSystemVariable("HPTRANSPARENCY", sv.Hptransparency);
            acad.SetSystemVariable("HPLAYER", sv.Hplayer);
            // Uses the same ACADVER test as GetSystemVariables, so the two hatch color fields are
            // written only when they were also read.
            string cadVer = (string)acad.GetSystemVariable("ACADVER");
            if (cadVer != "20.1 BricsCAD" && cadVer != "21.0 BricsCAD")
            {//Jei nera X.1 AutoCAD versijos
               acad.SetSystemVariable("HPCOLOR", sv.Hpcolor); //AB sistemoje HPCOLOR ir HPBACKGROUNDCOLOR nera
               acad.SetSystemVariable("HPBACKGROUNDCOLOR", sv.Hpbackgroundcolor);
            }
        }
        //----------------------------------------------------------------------------------

        public static void PurgeUnUsedLayers(this Database db, Transaction acTrans)
        {
            // Switching to layer "0" first means the previously current layer can be purged too if
            // nothing else uses it.
            LayerTable acLyrTbl = acTrans.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
            db.Clayer = acLyrTbl["0"];
            ObjectIdCollection layerSet = new ObjectIdCollection();
            foreach (ObjectId objId in acLyrTbl)
            {
                layerSet.Add(objId);
            }
            // Purge trims layerSet down to the ids it finds unreferenced, so the loop below erases
            // only those layers.
            db.Purge(layerSet);
            { 
             foreach (ObjectId unusedLayer in layerSet)                
                {
                    LayerTableRecord layerToErase = acTrans.GetObject(unusedLayer, OpenMode.ForWrite) as LayerTableRecord;                    
                    layerToErase.Erase();
                }
            }
        }

        /// <summary>
        /// Ensures a layer named Name exists and optionally makes it current. A new layer gets
        /// every given property. An existing one gets color, lineweight and description only when
        /// IfExistsSetProperties is true, but its linetype is always reassigned.
        /// </summary>
        public static void SetLayer(this Database db, Transaction acTrans, string Name, short ColorIndex,
                                                    string Linetype, int LineWeight, string Description, bool SetCurrent, bool IfExistsSetProperties=false)
        {
            LayerTable acLyrTbl = acTrans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
            LinetypeTable acLineTypTbl = acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
            LayerTableRecord acLyrTblRec;
            // Both branches load Linetype from skaitopas3.lin when it is absent. Any failure in
            // loading or lookup is swallowed, leaving the previous or default linetype in place.
            if (acLyrTbl.Has(Name)) //Jei toks sluoksnis egzistuoja
            {
                acLyrTblRec = acTrans.GetObject(acLyrTbl[Name], OpenMode.ForWrite) as LayerTableRecord;
                if (IfExistsSetProperties) //Jei nustatyta, kad sluoksnis reikalingas ir turi buti pakeistos visos savybes
                {
                    acLyrTblRec.Description = Description;   //Tik atskirai!!!!
                    acLyrTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
                    // LineWeight is cast straight to the enum, so it must be one of the enum
                    // values, for example 30 for 0.30 mm.
                    acLyrTblRec.LineWeight = (Autodesk.AutoCAD.DatabaseServices.LineWeight)LineWeight;
                }

                //Linetype tikrinam visada (plano ar reikalingas sluoksnis, ar jau yra)
                try
               {
                    if (!acLineTypTbl.Has(Linetype))
                    {
                        //Linijos tipo pavadinimas neegzistuoja
                        db.LoadLineTypeFile(Linetype, "skaitopas3.lin");
                    }
                    // The indexer throws when the name is still missing after the load attempt;
                    // the empty catch absorbs that.
                    acLyrTblRec.LinetypeObjectId = acLineTypTbl[Linetype];
                }
                catch { }

            } else //Jei tokio sluoksnio nera
            {
                acLyrTblRec = new LayerTableRecord();

                acLyrTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
                acLyrTblRec.LineWeight = (Autodesk.AutoCAD.DatabaseServices.LineWeight)LineWeight;
                acLyrTblRec.Name = Name;
                try
                {
                    if (!acLineTypTbl.Has(Linetype))
                    {
                        //Linijos tipo pavadinimas neegzistuoja
                        db.LoadLineTypeFile(Linetype, "skaitopas3.lin");
                    }
                    acLyrTblRec.LinetypeObjectId = acLineTypTbl[Linetype];
                }
                catch { }
               
                // The layer table is upgraded to write only on this branch, since only a new
                // record needs Add.
                acLyrTbl.UpgradeOpen();
                acLyrTbl.Add(acLyrTblRec);
                acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                // Description is set after the record has been added to the table and to the
                // transaction; keep this order.
                acLyrTblRec.Description = Description;
            }
            // For an existing layer, the record was opened ForWrite above, and its ObjectId is
            // valid in both branches.
            if (SetCurrent) { db.Clayer = acLyrTblRec.ObjectId; }
        }

        /// <summary>
        /// Creates the named layer with the given color and a fixed 0.30 mm lineweight only when it
        /// is absent. An existing layer is left completely unchanged.
        /// </summary>
        public static void SetTopologyLayer(this Database db, Transaction acTrans, string Name, short ColorIndex)
        {
            LayerTable acLyrTbl = acTrans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
            if (acLyrTbl.Has(Name)==false) //Jei toks sluoksnis NEGALI egzistuoja
            {
                LayerTableRecord acLyrTblRec = new LayerTableRecord();
                acLyrTblRec.Color = Color.FromColorIndex(ColorMethod.ByAci, ColorIndex);
                acLyrTblRec.LineWeight = LineWeight.LineWeight030;
                acLyrTblRec.Name = Name;
                acLyrTbl.UpgradeOpen();
                acLyrTbl.Add(acLyrTblRec);
                acTrans.AddNewlyCreatedDBObject(acLyrTblRec, true);
            }
            
        }
        

        /// <summary>
        /// Loads Linetype from skaitopas3.lin when the drawing lacks it and, if SetCurrent is true,
        /// makes it the current linetype. On any exception Celtype stays as it was.
        /// </summary>
        public static void SetLinetype(this Database db, Transaction acTrans, string Linetype, bool SetCurrent)
        {
            LinetypeTable acLineTypTbl = acTrans.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
            try{
                if (!acLineTypTbl.Has(Linetype))
                {
                    //Linijos tipo pavadinimas neegzistuoja
                    db.LoadLineTypeFile(Linetype, "skaitopas3.lin");
                }
                if (SetCurrent) { db.Celtype = acLineTypTbl[Linetype]; }
            }
            catch{ }
        }

        /// <summary>
        ///  Sukuria arba aktyvuoja visus sluoksnius(layer), elementams atvaizduoti pagal tipus. Padaro ka nors dabartiniu. 
        /// </summary>
        /// <param name="db"></param> Tikrinamas Database, kruris yra apdorojamas
        /// <param name="acTrans"></param> Transaction duomenu bazej DWG failui
        /// <param name="TIOrow"></param> Topografiniu identifikatoriu objektas kuris naudojamas apibuditi sluoksnius,
        public static void SetEnvironment(this Database db, Transaction acTrans, SkaiTopasDataSet.TIO_Row TIOrow)
        {
            // The row code doubles as the linetype name, layer name, hatch pattern name, multiline
            // style name and block name below.
            string Linetype = TIOrow.Kodas;
            //Zymos matomumui:
            db.SetSnap(1, false);

            // The template linetype is copied first so the later layer and linetype calls find it
            // already defined.
            CopyReplaceLinetypeFromTemplateDatabase(db, acTrans, Linetype);

            db.CreateTextStyle_TimesNewRoman(acTrans);
            //Naudoja layer'ius, todel reikia pasirupint kad joks nebutu istrintas po purge           
            db.SetLayer(acTrans, TIOrow.Kodas, TIOrow.Spalva, TIOrow.Kodas, TIOrow.Storis, TIOrow.Pavadinimas, true, false); //Jei jau yra nekeisti nieko
            //Naudoja spalva, todel pakeiciama po to
            short bColor = TIOrow.Bruksniuotes_spalva; //Ataskaitoje spalvos nera
            // A hatch color of -1 falls back to the layer color; for example, Spalva 3 with
            // Bruksniuotes_spalva -1 sets ACI 3 as the current color.
            if (TIOrow.Bruksniuotes_spalva == -1) { bColor = TIOrow.Spalva; }
            db.Cecolor = Color.FromColorIndex(ColorMethod.ByAci, bColor);
            //Naudoja linetype, todel pakeiciama po to
            db.SetLinetype(acTrans, Linetype, true);

            db.Celtscale = 1;
            // Codes listed in NetworksWithDiferentLineWeihgt get 0.40 mm while the bold option is
            // on. All others use Storis as a LineWeight value, for example 30 for 0.30 mm.
            if (Constants.NetworksWithDiferentLineWeihgt.Contains(Linetype) && MyCommands.NetworksLineWeightBold)
                { db.Celweight = LineWeight.LineWeight040;}
            else
                { db.Celweight = (LineWeight)TIOrow.Storis; }
            // Current transparency, thickness, polyline width and elevation are reset so new
            // objects do not inherit leftovers from earlier commands.
            db.Cetransparency = new Transparency(TransparencyMethod.ByLayer);
            db.Thickness = 0;

            db.Plinewid = 0;
            db.Elevation = 0;

            //Nustatau multilinijos stiliu - dalinai per CopyReplaceBlock
            SkaiTopasDataSet.GeometrinisElementas tipas = TIOrow.Geometrinis_elementas;
            // Area types prime the hatch defaults, and multiline types prime the multiline
            // defaults. Other types keep only the settings above.
            switch (tipas)
            {
                case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                    // The hatch pattern is looked up by the row code, so a pattern with that name
                    // must be available.
                    AcadApp.SetSystemVariable("HPNAME", TIOrow.Kodas);
                    AcadApp.SetSystemVariable("HPANG", 0);
                    AcadApp.SetSystemVariable("HPASSOC", 1);
                    // Hatch scale follows the drawing's global linetype scale, keeping patterns
                    // proportional to linetypes.
                    AcadApp.SetSystemVariable("HPSCALE", db.Ltscale);
                    AcadApp.SetSystemVariable("HPSEPARATE", 1);
                    // The value "." makes new hatches use the current transparency, and the
                    // HPCOLOR "." below makes them use the current color.
                    AcadApp.SetSystemVariable("HPTRANSPARENCY", ".");
                    string cadVer = (string)acad.GetSystemVariable("ACADVER");
                    if (cadVer != "20.1 BricsCAD" && cadVer != "21.0 BricsCAD")
                    {//Jei nera X.1 AutoCAD versijos
                        AcadApp.SetSystemVariable("HPCOLOR", ".");

                    }
                    break;
                case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                    // Justification 1 centers multilines on their vertices, and their scale
                    // follows the global linetype scale as hatches do.
                    db.Cmljust = 1;
                    db.Cmlscale = db.Ltscale;
                    CopyReplaceSetCurrentMultiLineStyleFromTemplateDatabase(db, acTrans,  Linetype);
                    break;
                default://SkaiTopasDataSet.GeometrinisElementas.Polilinija, .Tekstas, .PolilinijaTekstas arba issiminiau
                    break;
            }
            
            //Sukuriam bloka jei ijungtas tikslus objektu tipas
            switch (tipas)
            {
                // Point-based types need a block named after the code, copied from the template
                // database.
                case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas:
                case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele:
                    CopyReplaceBlockFromTemplateDatabase(db, acTrans, Linetype);
                    break;

            }   
        }
        /// <summary>
        /// Grazina dabartine vietele - popieriaus zona arba piesinio aplinka priklausomai ar yra ijungtas TileMode
        /// </summary>
        /// <param name="mode">Blocko teises - for read/ forwrite etc.,</param>
        /// <returns></returns>
        public static BlockTableRecord GetCurrentSpace(this Database db, Transaction acTrans, OpenMode mode)
        {
            // Returns the record for the space where new entities should go. It normally returns
            // the current space opened with the requested mode.
            BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId,OpenMode.ForRead) as BlockTable;
            Editor ed = acad.DocumentManager.MdiActiveDocument.Editor;
            BlockTableRecord blockTableRec= acTrans.GetObject(db.CurrentSpaceId, mode) as BlockTableRecord;
            // Applies when a layout is active and the editor is working inside a viewport other
            // than the paper-space viewport, meaning the user is drawing in model space through a
            // layout.
            if (db.TileMode==false && db.PaperSpaceVportId!=ObjectId.Null && ed.CurrentViewportObjectId != db.PaperSpaceVportId)
            // Kai kuriems kadastro inzinieriams nera paketo paper space xlpan.dwg,  todel konvertuojam -1 koordinates i model space
            {
            // In that case model space is returned and is always opened ForWrite, whatever mode
            // was requested.
            blockTableRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace],
                                                OpenMode.ForWrite) as BlockTableRecord;
            }
            return blockTableRec;
        }

        /// <summary>
        /// Stores the LKS 94 projection as ESRI WKT text in an Xrecord under the "ESRI_PRJ" key of
        /// the named objects dictionary. Repeated calls overwrite the same record.
        /// </summary>
        public static void SetCoordinateSystemLKS94(this Database db, Transaction acTrans)
        {
            Xrecord xRec;
            DBDictionary nod = acTrans.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite, false) as DBDictionary;

            // GetAt throws when the key is absent, so the catch is the creation path for a drawing
            // without the record.
            try
            {
                xRec = acTrans.GetObject(nod.GetAt("ESRI_PRJ"), OpenMode.ForWrite, false) as Xrecord;
            }
            catch
            {
                // The new Xrecord is added to the dictionary and the transaction, then fetched
                // back ForWrite under the same key.
                xRec = new Xrecord();
                nod.SetAt("ESRI_PRJ", xRec);
                acTrans.AddNewlyCreatedDBObject(xRec, true);
                xRec = acTrans.GetObject(nod.GetAt("ESRI_PRJ"), OpenMode.ForWrite, false) as Xrecord;
            }
         
            //atspspejama su figuroje nenaudojammu param:Central_Meridian
            xRec.Data = new ResultBuffer(new TypedValue(1, "PROJCS[\"LKS_1994_Lithuania_TM\",GEOGCS[\"GCS_LKS_1994\",DATUM[\"D_Lithuania_1994\",SPHEROID[\"GRS_1980\",6378137.0,298.257222101]],PRIMEM[\"Greenwich\",0.0],UNIT[\"Degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"False_Easting\",500000.0],PARAMETER[\"False_Northing\",0.0],PARAMETER[\"Central_Meridian\",24.0],PARAMETER[\"Scale_Factor\",0.9998],PARAMETER[\"Latitude_Of_Origin\",0.0],UNIT[\"Meter\",1.0]]"));
        }

        
        /// <summary>
        /// Metodas sukuria bloka kuri naudojam Kortelem. Jo reiksme koordinaciu kryziukui pakeisti topografini taska.
        /// </summary>
        /// <param name="BlockName"></param>
        /// <returns>Bloko ObjectId</returns>
        public static ObjectId CreateCardBlockDef(this Database db, Transaction acTrans,  string BlockName)
        {
            // Returns the id of block BlockName, building it on first use as a 0.5-radius circle
            // centered at the block origin.
            ObjectId blkIdCard = ObjectId.Null;
            BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            // An existing block of that name is returned as is, without checking what it contains.
            if (!acBlkTbl.Has(BlockName)) //Jei tokio bloko nera - kuriam ji
            {
                BlockTableRecord acBlkTblRec = new BlockTableRecord();
                acBlkTblRec.Name = BlockName;
                acBlkTbl.UpgradeOpen();
                blkIdCard = acBlkTbl.Add(acBlkTblRec);
                acTrans.AddNewlyCreatedDBObject(acBlkTblRec, true);

                // Apibreziu blokuose esancius 
                Circle acCirc = new Circle();
                // The normal is the Z axis, so the circle lies flat in the block's XY plane.
                acCirc.Radius = 0.5;
                acCirc.Normal = new Vector3d(0, 0, 1);
                acCirc.Center = new Point3d(0, 0, 0);

                acBlkTblRec.AppendEntity(acCirc);

                // These properties are set after AppendEntity has added the circle to the block
                // record.
                acCirc.Layer = "0";
                // Color 0 and linetype ByBlock let each inserted reference pass its own color and
                // linetype to the circle.
                acCirc.ColorIndex = 0;
                acCirc.Linetype = "ByBlock";
                acCirc.LinetypeScale = 1;
                acCirc.LineWeight = LineWeight.LineWeight040;
                
                acTrans.AddNewlyCreatedDBObject(acCirc, true);
            }
            else
            {
                // Lookup by name, which matches the Has check above.
                blkIdCard = acBlkTbl[BlockName];
            }
            return blkIdCard;
        }


        //------- Piesinio ekrano elgsena
        /// <summary>
        /// Metodas prilygsta paspauziant Zoom/Extents
        /// </summary>
        public static void Zoom(this Editor ed, Extents3d ext)
        {
            // Sets the current view so that the given world extents fill it. A null editor is
            // rejected before any view is read.
            if (ed == null)
            {
                throw new ArgumentNullException("ed");
            }
            // Get the current view
            using (ViewTableRecord view = ed.GetCurrentView())
            {
                // The Matrix3d that we'll base the view transform on
                Matrix3d mat = Matrix3d.WorldToPlane(view.ViewDirection) *
                    Matrix3d.Displacement(Point3d.Origin - view.Target) *
                    Matrix3d.Rotation(
                         view.ViewTwist,
                         view.ViewDirection,
                         view.Target
                     );

                // Transform our Extents3d accordingly
                ext.TransformBy(mat);
                // Set the size of the view
                view.Width = ext.MaxPoint.X - ext.MinPoint.X;
                // Width, height and center come from the extents after they are transformed into
                // display coordinates. For example, a plan view with target at the origin, no
                // twist and extents (0,0)-(100,50) gives width 100, height 50 and center (50,25).
                // ext is a struct copy, so the caller's extents are unchanged.
                view.Height = ext.MaxPoint.Y - ext.MinPoint.Y;

                // And finally the centre point
                view.CenterPoint = new Point2d(
                        (ext.MaxPoint.X + ext.MinPoint.X) / 2.0,
                        (ext.MaxPoint.Y + ext.MinPoint.Y) / 2.0
                    );
                //Move the given extents into view
                ed.SetCurrentView(view);
            }


        }// Finish Zoom Extents

        /// <summary>
        /// Grazina ekrano centro taska WCS koordinatemis
        /// </summary>
        /// <param name="acView"></param>
        /// <returns></returns>
        public static Point3d ScreenCenterPointWCS(this ViewTableRecord acView)
        {
            // Converts the view's CenterPoint from display coordinates to world coordinates by
            // undoing the twist, then the target shift, then the view-plane projection.
            Point3d WCSPoint = Point3d.Origin;

            Matrix3d matDCS2WCS;
            matDCS2WCS = new Matrix3d();
            // The rotation uses -ViewTwist, the inverse of the twist applied in Zoom.
            matDCS2WCS = Matrix3d.Rotation(-acView.ViewTwist,
                                                     acView.ViewDirection,
                                                     acView.Target);
            // Multiplying on the left applies the displacement after the rotation. The result
            // moves the point from a target-centered system back to world positions.
            matDCS2WCS = Matrix3d.Displacement(acView.Target - Point3d.Origin) * matDCS2WCS;
            // The view-plane-to-world step is applied last, since the target and twist are
            // expressed relative to that plane.
            matDCS2WCS = Matrix3d.PlaneToWorld(acView.ViewDirection) * matDCS2WCS;

            // The 2D center gets Z 0, placing it on the view plane through the target. For
            // example, a plan view with target (10,20,0), no twist and center (5,5) yields
            // (15,25,0).
            WCSPoint = new Point3d(acView.CenterPoint.X,
                                    acView.CenterPoint.Y,
                                    0);
            WCSPoint = WCSPoint.TransformBy(matDCS2WCS);

            return WCSPoint;


        }// FINISH ScreenCenterPointWCS

        /// <summary>
        /// Pasuka Point3dCollection taskai kolekcija cikliskai nurodyta offsetu
        /// </summary>
        /// <param name="p3dColl">Pasukama kolekcija</param>
        /// <param name="offset">Slinkio dydis (teigiamas arba neigiamas)</param>
        /// <returns>Grazinama pasukta kolekcija</returns>
        public static Point3dCollection Rotate(this Point3dCollection p3dColl, int offset)
        {
            // Copies the points into a List, lets the generic Rotate reorder them by offset, and
            // copies the result into a new collection. The input collection itself is not
            // modified.
            Point3dCollection resultColl = new Point3dCollection();
            List<Point3d> list = new List<Point3d>();

            foreach (Point3d p in p3dColl)
            {
                list.Add(p);
            }

            // Point order and the sign of offset are handled entirely by the generic Rotate
            // overload; this method only converts between collection types.
            list = Rotate<Point3d>(list, offset);

            foreach (Point3d p in list)
            {
                resultColl.Add(p);
            }

            return resultColl;
        }

        
    }    
}
