/*
 * Reworks and reports on survey drawing content through interactive AutoCAD commands, each of
 * which runs inside its own transaction on the active document. Each command prompts for a
 * selection or keyword, filters objects by DXF type, block name, layer or a TIO row found through
 * GetTIOrow or FindByKodas, and then changes entities or collects figures. One command replaces
 * PIKETAS blocks with blocks named by their KODAS attribute. One tabulates long network lines, one
 * shows or hides hatches, and one runs topology rules loaded from a JSON file and opens a modeless
 * dialog. One erases topology marker layers, and one copies a summary of point times to the
 * clipboard. The only state they share is the MyCommands data set and settings, the Constants
 * tables and the saved NetworksLineWeightBold setting.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Data;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using ACW = Autodesk.AutoCAD.Windows;
using ACWF = Autodesk.AutoCAD.Windows.Forms;
using Alignment = Autodesk.AutoCAD.DatabaseServices.CellAlignment;
using ACOLOR = Autodesk.AutoCAD.Colors;
using WF = System.Windows.Forms;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        /// <summary>
        /// Adds a new block reference for each selected PIKETAS block. The new reference uses the
        /// block named by the old one's KODAS value and carries over its placement and its AUKSTIS
        /// attribute. The old reference stays in the drawing. All changes, including the template
        /// copies, are made in one transaction committed at the end.
        /// </summary>
        public void PiketaiAuksciuTaskai()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // The selection only accepts inserts of the block named PIKETAS, so everything in
                // psr.Value can be read as a BlockReference.
                TypedValue[] filterList = new TypedValue[] {
                    new TypedValue((int)DxfCode.Operator, "<AND"),
                    new TypedValue((int)DxfCode.Start, "Insert"),
                    new TypedValue((int)DxfCode.BlockName, "PIKETAS"),
                    new TypedValue((int)DxfCode.Operator, "AND>"),
                };

                PromptSelectionOptions pso = new PromptSelectionOptions
                {
                    MessageForAdding = "\nParink „PIKETUS“ (įvesk _ALL visiems): "
                };

                SelectionFilter selFilter = new SelectionFilter(filterList);

                PromptSelectionResult psr = ed.GetSelection(pso, selFilter);

                if (psr.Status == PromptStatus.OK)
                {
                    int counter = 0;

                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                    LinetypeTable lt = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;

                    // The new references go to the current space, not always model space, and that
                    // space is opened for write once for the whole loop.
                    BlockTableRecord currSpace = db.GetCurrentSpace(tr, OpenMode.ForWrite);

                    foreach (SelectedObject so in psr.Value)
                    {
                        ObjectId id = so.ObjectId;
                        BlockReference br = tr.GetObject(id, OpenMode.ForRead) as BlockReference;

                        // BlockRefParameters supplies the old reference's transform and a lookup
                        // of its attributes by tag; both the code choice and the AUKSTIS copy
                        // depend on it.
                        BlockRefParameters blockRefParams = new BlockRefParameters(br, tr);

                        // The fallback code is used when the KODAS attribute is absent or holds a
                        // value outside the listed cases. For example, a block with KODAS "9999"
                        // or no KODAS at all becomes a "2131" block.
                        string toolKODAS = "2131";
                        if (blockRefParams.AttribRefParams.ContainsKey("KODAS"))
                        {
                            string kodas = blockRefParams.AttribRefParams["KODAS"].TextString;
                            switch (kodas)
                            {
                                case "2131":
                                    toolKODAS = kodas;
                                    break;
                                case "2671":
                                    toolKODAS = kodas;
                                    break;
                                case "2132":
                                    toolKODAS = kodas;
                                    break;
                                case "2672":
                                    toolKODAS = kodas;
                                    break;
                                case "2133":
                                    toolKODAS = kodas;
                                    break;
                                case "2673":
                                    toolKODAS = kodas;
                                    break;
                                case "2134":
                                    toolKODAS = kodas;
                                    break;
                                case "2674":
                                    toolKODAS = kodas;
                                    break;
                                case "2675":
                                    toolKODAS = kodas;
                                    break;
                                case "2676":
                                    toolKODAS = kodas;
                                    break;

                            }
                        }


                        

                        // When the definition is missing, it is copied from the template database.
                        // The second Has check that follows then skips any code whose definition
                        // still could not be added.
                        if (!bt.Has(toolKODAS))
                        {
                            db.CopyReplaceBlockFromTemplateDatabase(tr, toolKODAS);
                        }
                        
                        if (bt.Has(toolKODAS))
                        {

                            // The code serves as a block name, a linetype name and a TIO key. A
                            // code with no TIO row creates nothing, and the counter is not
                            // increased.
                            SkaiTopasDataSet.TIO_Row row = MyCommands.DataSet.TIO.FindByKodas(toolKODAS);

                            if (row != null)
                            {
                                if (!lt.Has(toolKODAS))
                                {
                                    db.CopyReplaceLinetypeFromTemplateDatabase(tr, toolKODAS);
                                }
                                // The layer named after the code is set from the row's colour,
                                // weight and name before any entity is placed on it.
                                db.SetLayer(tr, row.Kodas, row.Spalva, row.Kodas, row.Storis, row.Pavadinimas, false);

                                ObjectId blockDefId = bt[toolKODAS];
                                BlockTableRecord blockDef = tr.GetObject(blockDefId, OpenMode.ForRead) as BlockTableRecord;
                              
                                // The definition is renewed from the TIO row before any reference
                                // is made. The reference is built from blockDefId, so it points at
                                // whatever definition that id holds after the renewal.
                                blockDef = blockDef.RenewByTemplate(row, tr,bt);
                                
                                BlockReference brNew = new BlockReference(Point3d.Origin, blockDefId);
                                // A definition set to uniform scaling cannot take a non-uniform
                                // transform, so the reference is rebuilt from the old rotation,
                                // position and the smaller of the X and Y scales. For example, X =
                                // 2 and Y = 0.5 give a uniform scale of 0.5. Z scale and normal
                                // are not carried over in this branch.
                                if ((blockDef.BlockScaling == BlockScaling.Uniform) && (!blockRefParams.BlockTransform.IsUniformlyScaled()))
                                {
                                    brNew.Rotation = br.Rotation;
                                    double scale = br.ScaleFactors.X;
                                    if (scale > br.ScaleFactors.Y)
                                    {
                                        scale = br.ScaleFactors.Y;
                                    }
                                    brNew.ScaleFactors = new Scale3d(scale);
                                    brNew.Position = br.Position;
                                }
                                else
                                {
                                    brNew.TransformBy(blockRefParams.BlockTransform);
                                }



                                // The reference is appended and registered with the transaction
                                // before its properties are set and its attributes are added from
                                // the definition.
                                currSpace.AppendEntity(brNew);
                                tr.AddNewlyCreatedDBObject(brNew, true);

                                // SetPropertiesByGKTR2020 runs first; the linetype scale of 1 and
                                // ByLayer transparency set next override whatever it gave those
                                // two properties.
                                brNew.SetPropertiesByGKTR2020(tr, row, true);

                                brNew.LinetypeScale = 1;
                                brNew.Transparency = new Transparency(TransparencyMethod.ByLayer);

                                
                                
                                brNew.NewBlockRefAppendAttribFromBlockDef(tr,blockDef);

                                // The old AUKSTIS text and position are copied onto the new
                                // Altitude attribute, so the height label stays where it was even
                                // if the new definition places it elsewhere.
                                if (blockRefParams.AttribRefParams.ContainsKey("AUKSTIS"))
                                {
                                    AttribRefParameters tmpPrms = blockRefParams.AttribRefParams["AUKSTIS"];

                                    AttributeReference attrAltitude = brNew.GetAttributeReference(tr, "Altitude", OpenMode.ForWrite);

                                    attrAltitude.TextString = tmpPrms.TextString;
                                    attrAltitude.Position = tmpPrms.Position;

                                }

                                counter++;
                            }

                       }

                    }
                    // The count reports only the references actually created, not the number
                    // selected.
                    ed.WriteMessage("\nSukurta aukščio taškų: " + counter + " vnt. ");
                    
                }

                tr.Commit();
            }
        }
        

        /// <summary>
        /// Asks whether newly drawn network lines should be bold. The answer is stored in
        /// MyCommands.NetworksLineWeightBold and saved to the user settings so it lasts across
        /// sessions.
        /// </summary>
        public void SetNetworksLineWeight()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            PromptKeywordOptions pko = new PromptKeywordOptions("\nAr pastorinti naujai braižomas inžinerinių tinklų linijas? ");
            pko.Keywords.Add("Taip");
            pko.Keywords.Add("Ne");
            // The offered default is the opposite of the saved value, so accepting the default
            // with Enter flips the setting.
            if (Properties.Settings.Default.NetworksLineWeightBold) 
            {
                pko.Keywords.Default = "Ne";
            }
            else 
            {
                pko.Keywords.Default = "Taip";
            }

            PromptResult pr = ed.GetKeywords(pko);
            // On cancel, the method returns before touching either the runtime flag or the saved
            // setting.
            if (pr.Status != PromptStatus.OK) return;

            switch (pr.StringResult)
            {
                case "Taip":
                    MyCommands.NetworksLineWeightBold = true;
                    break;

                case "Ne":
                    MyCommands.NetworksLineWeightBold = false;
                    break;

                default:

                    break;
            }

            // The saved setting is copied from the runtime flag, so a keyword outside the two
            // cases saves the flag's current value unchanged.
            Properties.Settings.Default.NetworksLineWeightBold = MyCommands.NetworksLineWeightBold;
            Properties.Settings.Default.Save();
        }


        /// <summary>
        /// Builds a two-column AUTOCAD table of line lengths for the selected network objects.
        /// Objects are grouped by TIO code and then by property, with a total per code and a grand
        /// total when there is more than one code. IITLO_ataskaita does the summing, and this
        /// method only filters the objects and lays out the rows.
        /// </summary>
        public void BoldNetworkLinesReport()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            IdPointsAnnotations annotationsList = new IdPointsAnnotations();
            IITLO_ataskaita itoataskaita = new IITLO_ataskaita();
            
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord currSpace = db.GetCurrentSpace(tr, OpenMode.ForWrite);


                PromptSelectionOptions pso = new PromptSelectionOptions()
                {
                    MessageForAdding = "\nParink EO (įvesk _ALL visiems): "
                };

                PromptSelectionResult psr;
                psr = ed.GetSelection(pso);

                if (psr.Status == PromptStatus.OK)
                {
                    // The precision (0 to 4, default 2) is passed to Prideti and to every AsString
                    // call, so the summing and the table text use the same number of decimals.
                    PromptIntegerOptions pio = new PromptIntegerOptions("\nNurodyk skaičiavimo tikslumą: ")
                    {
                        AllowNone = true,
                        LowerLimit = 0,
                        UpperLimit = 4,
                        DefaultValue = 2,
                        UseDefaultValue = true
                    };
                    PromptIntegerResult pio_Res = ed.GetInteger(pio);
                    if (pio_Res.Status != PromptStatus.OK) return;
                    int tikslumas = pio_Res.Value;

                    foreach (SelectedObject so in psr.Value)
                    {
                        ObjectId id = so.ObjectId;
                        SkaiTopasDataSet.TIO_Row row = id.GetTIOrow(tr);
                        if (row != null)
                        {
                            string kodasTIO = row.Kodas;
                            // An object counts only if its code is in
                            // NetworksWithDiferentLineWeihgt, its own lineweight is at least 0.30
                            // mm, and it is a Polyline or an Mline.
                            if (Constants.NetworksWithDiferentLineWeihgt.Contains(kodasTIO))
                            {                                
                                Entity tioObj = tr.GetObject(id, OpenMode.ForRead) as Entity;

                                // ByLayer, ByBlock and Default are negative LineWeight values, so
                                // objects that take their weight from the layer or block never
                                // pass this test.
                                if (tioObj.LineWeight >= LineWeight.LineWeight030)
                                {
                                    if (id.ObjectClass.DxfName == RXObject.GetClass(typeof(Polyline)).DxfName || id.ObjectClass.DxfName == RXObject.GetClass(typeof(Mline)).DxfName)
                                    {
                                        // TIOentity is built with the shared annotationsList
                                        // passed by reference, and the result is added to the
                                        // report together with the raw entity.
                                        TIOentity netTIO = new TIOentity(id, tr, ref annotationsList, row, true);
                                        itoataskaita.Prideti(tr, tioObj, netTIO, tikslumas);
                                    }
                                }
                            }
                        }
                        
                    }
                    // No table is made and no point is asked for when nothing qualified.
                    if (itoataskaita.Ataskaita.Count > 0) 
                    {
                        PromptPointOptions ppo = new PromptPointOptions("\nRodyk lentelės vietą: ") 
                        {
                            AllowNone = true
                        };
                        PromptPointResult ppr = ed.GetPoint(ppo);
                        if (ppr.Status != PromptStatus.OK) return;

                        Table table = new Table();

                        table.Layer = "0";
                        table.Linetype = "ByLayer";
                        table.ColorIndex = 256;

                        table.TableStyle = db.ITO_SetTableStyle(tr);

                        table.LineWeight = LineWeight.LineWeight013;

                        //Table position.
                        table.Position = ppr.Value;

                        //Stulpeliai.
                        table.InsertColumns(0, 1, 1);
                        // After the column insert, the table has columns 0 and 1. Column 0 holds
                        // labels and codes, and column 1 holds lengths.
                        table.Columns[0].Width = 20;
                        table.Columns[1].Width = 40;

                        //row, column
                        table.Cells[0, 0].TextString = itoataskaita.AtaskaitosPavadinimas;
                        // Each code adds a merged heading row, a column-heading row, one row per
                        // property and a total row. For example, two codes with 3 and 1 properties
                        // give 1 title row + 6 + 4 rows, plus 1 grand-total row, for 12 rows.
                        foreach (int kodasTIO in itoataskaita.Ataskaita.Keys)
                        {
                            //Įterpiame eilutę kuri bus panaudojama apjungimui ir užpildymui.
                            int mainRow = table.Rows.Count;
                            // Each new row is inserted at the current row count, so it always
                            // lands at the bottom. mainRow then tracks that index through the rest
                            // of the block for this code.
                            table.InsertRows(mainRow, 1, 1);
                            CellRange cr = CellRange.Create(table, mainRow, 0, mainRow, 1);
                            table.MergeCells(cr);

                            // Each key is an int code, and it is turned back into a string to find
                            // its TIO row name for the heading.
                            SkaiTopasDataSet.TIO_Row row = MyCommands.DataSet.TIO.FindByKodas(kodasTIO.ToString());
                            table.Cells[mainRow, 0].TextString = kodasTIO.ToString() + ". " + row.Pavadinimas;
                            mainRow++;

                            table.InsertRows(mainRow, 1, 1);
                            table.Cells[mainRow, 0].TextString = "Savybė";
                            table.Cells[mainRow, 1].TextString = "Ilgis, m";

                            IITLO_ataskaita.ITOataskaita itoAtaskaita = itoataskaita.Ataskaita[kodasTIO];
                            foreach (string savybe in itoAtaskaita.Savybes.Keys)
                            {
                                mainRow++;
                                table.InsertRows(mainRow, 1, 1);
                                IITLO_ataskaita.ITOilgis ilgiai = itoAtaskaita.Savybes[savybe];

                                table.Cells[mainRow, 0].TextString = savybe;
                                table.Cells[mainRow, 1].TextString = ilgiai.IlgisLinijose.AsString(tikslumas);
                            }
                            mainRow++;
                            table.InsertRows(mainRow, 1, 1);

                            table.Cells[mainRow, 0].TextString = "Viso:";
                            table.Cells[mainRow,0].Alignment = Alignment.MiddleRight;
                            table.Cells[mainRow, 1].TextString = itoAtaskaita.IlgisLinijoseViso.AsString(tikslumas);
                        }
                        // The grand total is only added when there are at least two codes, because
                        // with one code it would repeat that code's own total.
                        if (itoataskaita.Ataskaita.Count > 1) 
                        {
                            int mainRow = table.Rows.Count;
                            table.InsertRows(mainRow, 1, 1);

                            table.Cells[mainRow, 0].TextString = "Iš viso:";
                            table.Cells[mainRow, 0].Alignment = Alignment.MiddleRight;
                            table.Cells[mainRow, 1].TextString = itoataskaita.BendrasIlgisLinijose.AsString(tikslumas);
                        }

                        
                        // The table is added to the current space, the same space used for
                        // selection.
                        currSpace.AppendEntity(table);
                        tr.AddNewlyCreatedDBObject(table, true);

                    }

                }
                tr.Commit();
            }

        }

        
        /// <summary>
        /// Shows or hides every hatch in model space that maps to a TIO row, based on one keyword
        /// answer. Only hatches whose visibility differs are opened for write.
        /// </summary>
        public void ShowHideHatch()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;


            PromptKeywordOptions pko = new PromptKeywordOptions("\nPlotinius EO: ");
            pko.Keywords.Add("Rodyti");
            pko.Keywords.Add("Slėpti");
            PromptResult pr = ed.GetKeywords(pko);
            if (pr.Status != PromptStatus.OK) return;

            bool isVisible = true;
            if (pr.StringResult == "Slėpti") isVisible = false;


            using (Transaction tr = db.TransactionManager.StartTransaction())
            {

                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead, false) as BlockTable;

                // The scan covers model space even when a layout is current, and it does not
                // depend on any selection.
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;


                foreach (ObjectId id in btr)
                {
                    // The TIO row is checked before the DXF class, so hatches that map to no TIO
                    // row are left as they are.
                    SkaiTopasDataSet.TIO_Row row = id.GetTIOrow(tr);
                    if (row != null)
                    {
                        if (id.ObjectClass.DxfName == "HATCH")
                        {
                            Hatch tioObj = tr.GetObject(id, OpenMode.ForRead) as Hatch;
                            if (tioObj.Visible != isVisible) 
                            {
                                // The hatch is upgraded to write only when its visibility actually
                                // changes, which keeps unchanged hatches out of the write set.
                                tioObj.UpgradeOpen();
                                tioObj.Visible = isVisible;
                            }
                        }
                    }

                }

                tr.Commit();
            }

        }

        
        /// <summary>
        /// Loads the topology rules from SkaiTopasTopologyRules.json next to the assembly, runs
        /// them, and opens the result dialog as a modeless window. Nothing happens if the rules
        /// file does not yield a valid group.
        /// </summary>
        public void CheckTopology2()
        {
            string settingsFilePath = MyCommands.MyAssemblyPath + "\\SkaiTopasTopologyRules.json";

            // The dialog takes an array of groups, and here that array holds the single group
            // loaded from the settings file.
            TopologiesGroup[] topologies = new TopologiesGroup[]
            {
                 new TopologiesGroup(settingsFilePath),
            };

            if (topologies[0].IsValid)
            {
                bool checkWorkingAreaNotFilled = true;
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                PromptKeywordOptions pko = new PromptKeywordOptions("\nTikrinti darbo ribos užpildymą?: ");
                pko.Keywords.Add("Taip");
                pko.Keywords.Add("Ne");
                pko.Keywords.Default = "Taip";
                pko.AllowNone = true;

                PromptResult pr = ed.GetKeywords(pko);
                // Only an OK answer starting with "N" turns the fill check off. Cancel or any
                // other outcome leaves it on. The same flag goes to both the check and the dialog.
                if (pr.Status == PromptStatus.OK && pr.StringResult.Substring(0, 1) == "N")
                {
                    checkWorkingAreaNotFilled = false;
                }
                topologies[0].CheckTopologies(checkWorkingAreaNotFilled);

                Dialogs.CheckTopology.Dlg_CheckTopology form = new Dialogs.CheckTopology.Dlg_CheckTopology(topologies, checkWorkingAreaNotFilled);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle, form, true);
            }
        }

        
        /// <summary>
        /// Erases every entity on the topology marker layers listed in Constants.TopolgiesLayers
        /// and then deletes those layers.
        /// </summary>
        public void EraseTopologyCheckObjects()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            int topologyLayerCount = Constants.TopolgiesLayers.Count;
            // The OR filter needs one slot per layer plus the two operators. For example, with 3
            // layers the array has 5 slots: "<OR" at 0, the names at 1 to 3, and "OR>" at 4.
            TypedValue[] filterList = new TypedValue[topologyLayerCount + 2];
            filterList.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            for (int i = 1; i <= topologyLayerCount; i++)
            {
                // The lookup builds keys from the indexes 0 to n-1 cast to TopologyRules, so it
                // relies on the dictionary being keyed by exactly those enum values.
                filterList.SetValue(new TypedValue((int)DxfCode.LayerName, Constants.TopolgiesLayers[(TopologyRules)(byte)(i - 1)].Name), i);
            }
            filterList.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), topologyLayerCount + 1);

            SelectionFilter selFilter = new SelectionFilter(filterList);
            // SelectAll runs before the transaction starts and needs no user input. When no entity
            // matches, the status is not OK and only the layer cleanup runs.
            PromptSelectionResult psr = ed.SelectAll(selFilter);

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                if (psr.Status == PromptStatus.OK)
                {
                    foreach (SelectedObject so in psr.Value)
                    {
                        Entity ent = tr.GetObject(so.ObjectId, OpenMode.ForWrite) as Entity;
                        ent.Erase();
                    }
                }

                LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
                // Layer 0 is made current before the loop, because the current layer cannot be
                // erased and a marker layer could be current.
                db.Clayer = lt["0"];
                foreach (TopologyRules tvr in Constants.TopolgiesLayers.Keys)
                {
                    TopologyLayer tl = Constants.TopolgiesLayers[tvr];
                    string layerName = tl.Name;
                    // Layers that do not exist are skipped, so the command can be run again after
                    // a cleanup.
                    if (lt.Has(layerName))
                    {
                        LayerTableRecord ltr = tr.GetObject(lt[layerName], OpenMode.ForWrite) as LayerTableRecord;
                        ltr.Erase();
                    }
                }
                
                tr.Commit();
            }
        }

        /// <summary>
        /// Copies to the clipboard, and shows on the command line, a summary of each day's earliest
        /// and latest time read from the date and time attributes of measurement point blocks. The
        /// block name comes from one sample pick.
        /// </summary>
        public void MeasurePointDateTimeReport()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            //Filter for block reference
            TypedValue[] filterList = new TypedValue[1] {
                new TypedValue((int)DxfCode.Start, "Insert"),
            };

            SelectionFilter selFilter = new SelectionFilter(filterList);

            // A single pick is only used to learn the block name for the second, filtered
            // selection.
            PromptSelectionOptions pso = new PromptSelectionOptions()
            {
                MessageForAdding = "\nParink matavimo taško bloką jo pavadinimo identifikavimui: ",
                SingleOnly = true
            };

            PromptSelectionResult psr = ed.GetSelection(pso, selFilter);

            if (psr.Status == PromptStatus.OK)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockReference blkRef0 = tr.GetObject(psr.Value[0].ObjectId, OpenMode.ForRead) as BlockReference;
                    // The sample block stays highlighted during the second selection and is
                    // unhighlighted just before the commit.
                    blkRef0.Highlight();
                    string blockName = blkRef0.OriginName();

                    //Filter for block reference
                    TypedValue[] filterList2 = new TypedValue[] {
                        new TypedValue((int)DxfCode.Operator, "<AND"),
                        new TypedValue((int)DxfCode.Start, "Insert"),
                        new TypedValue((int)DxfCode.BlockName, blockName),
                        new TypedValue((int)DxfCode.Operator, "AND>"),
                    };

                    SelectionFilter selFilter2 = new SelectionFilter(filterList2);

                    PromptSelectionOptions pso2 = new PromptSelectionOptions()
                    {
                        MessageForAdding = "\nParink matavimų taškų blokus datos ir laiko ataskaitai (įvesk _ALL visiems): ",
                    };

                    PromptSelectionResult psr2 = ed.GetSelection(pso2, selFilter2);

                    if (psr2.Status == PromptStatus.OK)
                    {
                        List<DateTime> dateTimeList = new List<DateTime>();
                                                
                        // The two lists are paired by index: DATA goes with LAIKAS and DATE goes
                        // with TIME. A block that has both pairs adds two entries.
                        List<string> datesList = new List<string> { "DATA" , "DATE"};
                        List<string> timesList = new List<string> { "LAIKAS", "TIME" };

                        foreach (SelectedObject so in psr2.Value)
                        {
                            ObjectId id = so.ObjectId;

                            Dictionary<string, string> attributes = (tr.GetObject(id, OpenMode.ForRead) as BlockReference).GetAllAttribRefValues(tr);

                            for (int i = 0; i < datesList.Count; i++)
                            {
                                // The date and time text are joined with a space and parsed with
                                // DateTime.TryParse under the current culture. Pairs that do not
                                // parse are skipped without any message.
                                if (attributes.ContainsKey(datesList[i]) && attributes.ContainsKey(timesList[i]))
                                    if (DateTime.TryParse(attributes[datesList[i]] + " " + attributes[timesList[i]], out DateTime dateTime))
                                        dateTimeList.Add(dateTime);
                            }
                        }
                        // The keys use the yyyy-MM-dd form, so the sorted string order of the
                        // dictionary is also the date order.
                        SortedDictionary<string, List<DateTime>> dateTimeDict = new SortedDictionary<string, List<DateTime>>();
                        foreach (DateTime item in dateTimeList)
                        {
                            string asdates = item.ToString("yyyy-MM-dd");
                            if (dateTimeDict.ContainsKey(asdates))
                            {
                                dateTimeDict[asdates].Add(item);
                            }
                            else
                            {
                                dateTimeDict.Add(asdates, new List<DateTime>() { item });
                            }
                        }
                        string dateTimeReport = "";
                        int counter = 0;
                        foreach (string dateKey in dateTimeDict.Keys)
                        {
                            // Within a day, the entries are ordered by time of day, and only the
                            // first and last are used. A day with readings at 11:05, 08:15 and
                            // 09:40 gives 08:15–11:05, and a day with one reading repeats that
                            // time on both sides.
                            List<DateTime> sortedDatesList = dateTimeDict[dateKey].OrderBy(x => x.TimeOfDay).ToList();

                            counter++;
                            string firstTime = sortedDatesList[0].ToString("HH:mm");
                            string lastTime = firstTime;
                            if (sortedDatesList.Count > 1)
                            {
                                lastTime = sortedDatesList[sortedDatesList.Count - 1].ToString("HH:mm");
                            }
                            // The first day starts the text, and each later day is appended after
                            // "; ".
                            if (counter == 1)
                            {
                                dateTimeReport = dateKey + ", " + firstTime + "–" + lastTime;
                            }
                            else
                            {
                                dateTimeReport += "; " + dateKey + ", " + firstTime + "–" + lastTime;
                            }
                        }
                        // An empty report means no pair parsed, whether because no block qualified
                        // or none had usable values. In that case the clipboard is left untouched.
                        if (dateTimeReport.Length > 0)
                        {
                            WF.Clipboard.SetText(dateTimeReport);
                            ed.WriteMessage("\nMatavimo taškų datos ir laiko ataskaita patalpinta iškarpinėje: ");
                            ed.WriteMessage("\n" + dateTimeReport);
                        }
                        else 
                        {
                            ed.WriteMessage("\nAtaskaita nesukurta! Neparinkti blokai, blokai neturi tinkamų atributų arba atributų reikšmės netinkamos! ");
                        }

                    }
                    blkRef0.Unhighlight();
                    tr.Commit();
                }
            }
        }
    }
}
