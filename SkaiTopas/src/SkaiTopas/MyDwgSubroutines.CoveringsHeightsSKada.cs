/*
 * Provides AutoCAD commands for a land-plot drawing. DangosLietui erases earlier output on five
 * coverage layers and builds one plot outline from a picked closed polyline, with holes for closed
 * polylines inside it. It sorts model-space hatches into five coverage groups and passes each
 * group to danguLietuiHatch. Then it optionally places an area table and, in a second transaction,
 * fills the table's legend cells with colour. Z_Altitude copies block Z values into empty
 * "Altitude" attributes, SKADASetBlockEnvironment resets current drawing settings and copies a
 * missing block from the template database, and SKADA_AsiesKadNr prints the cadastral numbers of
 * plot polylines that cross axis polylines.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

using Clipper2Lib;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        /// <summary>
        /// Clips the five coverage groups against the chosen land plot and reports their areas in
        /// hectares. Everything up to the table is one transaction, so erased old output,
        /// danguLietuiHatch work and the table commit together. The legend hatching runs afterwards
        /// in its own transaction.
        /// </summary>
        public void DangosLietui()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Layer of the plot boundaries; it is used both for the single pick and for collecting
            // the other plots later.
            string sklypoSluoksnis = "0000_8";
            // Output layer names; their order fixes which group each index means in the
            // danguLietuiHatch calls below (0 roofs, 1 hard, 2 stone paving, 3 partly permeable, 4
            // green).
            var pavadinimai = new List<string>() { "_DP01 Stogų dangos", "_DP02 Kietos dangos", "_DP03 Akmenų grindinys", "_DP04 Iš dalies vandeniui laidūs paviršiai", "_DP05 Žalieji plotai" };

            // Matches LWPOLYLINEs on the plot layer whose DXF group 70 flags are exactly 1
            // (closed) or 129 (closed plus linetype generation), so open polylines cannot be
            // picked as a plot.
            TypedValue[] acTypValAr = new TypedValue[8];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.LayerName, sklypoSluoksnis), 1);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "LWpolyline"), 2);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 3);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Int16, 1), 4);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Int16, 129), 5);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 7);
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

            PromptSelectionOptions prso = new PromptSelectionOptions();
            prso.SingleOnly = true;
            prso.MessageForAdding = "\nParink žemės sklypo ribą „0000_8“ (išorinę, jeigu yra įsiterpusių sklypų): ";
            // With SingleOnly the prompt ends after the first pick; on cancel or an empty pick
            // nothing below runs and the drawing is untouched.
            PromptSelectionResult acSSPrompt = ed.GetSelection(prso, acSelFtr);

            if (acSSPrompt.Status == PromptStatus.OK)
            {
                // Shared with every TIOentity built below and passed by ref; it is not read
                // elsewhere in this method.
                IdPointsAnnotations dimensionsToIgnore = new IdPointsAnnotations();
                // Stays Null unless the table is appended, and then gates the second transaction.
                ObjectId tableId = ObjectId.Null;
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    // Builds an OR of all five output layer names, so one SelectAll finds
                    // everything a previous run produced on them.
                    TypedValue[] typedValues = new TypedValue[pavadinimai.Count + 2];
                    typedValues.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
                    for (int j = 0; j < pavadinimai.Count; j++)
                    {
                        typedValues.SetValue(new TypedValue((int)DxfCode.LayerName, pavadinimai[j]), j + 1);
                    }
                    typedValues.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), pavadinimai.Count + 1);
                    SelectionFilter dpSelFtr = new SelectionFilter(typedValues);
                    PromptSelectionResult res = ed.SelectAll(dpSelFtr);
                    if (res.Status == PromptStatus.OK)
                    {
                        // Erasing old output first keeps repeated runs from stacking duplicate
                        // results on the output layers.
                        foreach (SelectedObject ent in res.Value)
                        {
                            ((Entity)acTrans.GetObject(ent.ObjectId, OpenMode.ForWrite)).Erase();
                        }

                    }

                    Paths64 p_Sklypai = new Paths64();
                    ObjectId id_ZemesSklypas = acSSPrompt.Value[0].ObjectId;
                    // Converts the picked outline to integer Clipper coordinates using the shared
                    // multiplier; every path that is compared or united with it uses the same
                    // multiplier.
                    Path64 p_SklypaiZemesSklypas = ((Polyline)acTrans.GetObject(id_ZemesSklypas, OpenMode.ForRead)).ToPath64(Constants.DefaulDoubleToLongMultiplier);

                    // The outer plot is forced to positive orientation; inner plots get the
                    // opposite orientation below, and NonZero union turns them into holes (winding
                    // +1 and −1 sum to 0).
                    if (!Clipper.IsPositive(p_SklypaiZemesSklypas))
                    {
                        p_SklypaiZemesSklypas.Reverse();
                    }
                    p_Sklypai.Add(p_SklypaiZemesSklypas);

                    // Reuses the same closed-polyline filter to gather every plot on the layer,
                    // not just the picked one.
                    PromptSelectionResult acSSPrompt2 = ed.SelectAll(acSelFtr);
                    if (acSSPrompt2.Status == PromptStatus.OK)
                    {
                        foreach (SelectedObject ent in acSSPrompt2.Value)
                        {
                            // Skips the picked plot, which is already in the list with positive
                            // orientation.
                            if (ent.ObjectId != id_ZemesSklypas)
                            {
                                Path64 tempPath = ((Polyline)acTrans.GetObject(ent.ObjectId, OpenMode.ForRead)).ToPath64(Constants.DefaulDoubleToLongMultiplier);
                                // Only plots that pass this containment test against the outer
                                // plot become holes; others on the layer are ignored.
                                if (tempPath.IsInPolygon(p_SklypaiZemesSklypas))
                                {
                                    // Reversed to negative so they cut out of the outer plot
                                    // instead of adding to it.
                                    if (Clipper.IsPositive(tempPath))
                                    {
                                        tempPath.Reverse();
                                    }
                                    p_Sklypai.Add(tempPath);
                                }
                            }
                        }

                    }

                    BlockTable bt1 = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord btr = (BlockTableRecord)acTrans.GetObject(bt1[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    Paths64 p_StogaiDangos = new Paths64();
                    Paths64 p_KietaDangos = new Paths64();
                    Paths64 p_AkmenuGrindinys = new Paths64();
                    Paths64 p_DalinaiLaidziosDangos = new Paths64();
                    Paths64 p_LaidziosDangos = new Paths64();
                    // Scans model space directly; only HATCH entities are considered, open for
                    // read.
                    foreach (ObjectId id in btr)
                    {
                        if (id.ObjectClass.DxfName == "HATCH")
                        {
                            var entity = (Hatch)acTrans.GetObject(id, OpenMode.ForRead);

                            string layerName = entity.Layer;
                            string linetype = entity.Linetype;
                            // The first group whose list contains the layer or linetype name wins,
                            // so a hatch listed in several groups counts only once, under the
                            // earliest match in this order (hard, roof, stone, partly permeable,
                            // green).
                            if (MyCommands.DataSet.TIO.DP_KietosDangos.Contains(layerName) || MyCommands.DataSet.TIO.DP_KietosDangos.Contains(linetype))
                            {
                                // The false argument is passed for every group alike.
                                p_KietaDangos.AddRange(entity.ToPaths64(Constants.DefaulDoubleToLongMultiplier, false));
                            }
                            else if (MyCommands.DataSet.TIO.DP_StoguDangos.Contains(layerName) || MyCommands.DataSet.TIO.DP_StoguDangos.Contains(linetype))
                            {
                                p_StogaiDangos.AddRange(entity.ToPaths64(Constants.DefaulDoubleToLongMultiplier, false));
                            }
                            else if (MyCommands.DataSet.TIO.DP_AkmenuGrindinioDangos.Contains(layerName) || MyCommands.DataSet.TIO.DP_AkmenuGrindinioDangos.Contains(linetype))
                            {
                                p_AkmenuGrindinys.AddRange(entity.ToPaths64(Constants.DefaulDoubleToLongMultiplier, false));
                            }
                            else if (MyCommands.DataSet.TIO.DP_DalinaiLaidziosDangos.Contains(layerName) || MyCommands.DataSet.TIO.DP_DalinaiLaidziosDangos.Contains(linetype))
                            {
                                p_DalinaiLaidziosDangos.AddRange(entity.ToPaths64(Constants.DefaulDoubleToLongMultiplier, false));   
                            }
                            else if (MyCommands.DataSet.TIO.DP_LaidziosDangos.Contains(layerName) || MyCommands.DataSet.TIO.DP_LaidziosDangos.Contains(linetype))
                            {
                                p_LaidziosDangos.AddRange(entity.ToPaths64(Constants.DefaulDoubleToLongMultiplier, false));
                            }
                            else
                            {
                                // Hatches that match no layer or linetype list fall back to the
                                // material stored in their TIO data; without a row or without a
                                // "Medziaga" key they are left out of every group.
                                var row = id.GetTIOrow(acTrans);
                                if (row != null)
                                {
                                    var tio = new TIOentity(id, acTrans, ref dimensionsToIgnore, row, true);
                                    if (tio.XDATAValueCollection.ContainsKey("Medziaga"))
                                    {
                                        string dengimoMedziaga = tio.XDATAValueCollection["Medziaga"];

                                        // Material lists exist only for hard, partly permeable and
                                        // stone coverings, so roofs and green areas are never
                                        // reached through material.
                                        if (MyCommands.DataSet.TIO.DP_KietosDangosMedziaga.Contains(dengimoMedziaga))
                                        {
                                            p_KietaDangos.AddRange(entity.ToPaths64(Constants.DefaulDoubleToLongMultiplier, false));
                                        }
                                        else if (MyCommands.DataSet.TIO.DP_DalinaiLaidziosDangosMedziaga.Contains(dengimoMedziaga))
                                        {
                                            p_DalinaiLaidziosDangos.AddRange(entity.ToPaths64(Constants.DefaulDoubleToLongMultiplier, false));
                                        }
                                        else if (MyCommands.DataSet.TIO.DP_AkmenuGrindinioDangosMedziaga.Contains(dengimoMedziaga))
                                        {
                                            p_AkmenuGrindinys.AddRange(entity.ToPaths64(Constants.DefaulDoubleToLongMultiplier, false));
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (p_Sklypai.Count > 0)
                    {
                        PolyTree64 PT = new PolyTree64();
                        // Unites the outer plot with its reversed inner plots into a tree whose
                        // area excludes the holes.
                        Clipper.BooleanOp(ClipType.Union, p_Sklypai, null, PT, FillRule.NonZero);


                        // Divisor for the integer areas; the same value is passed to
                        // danguLietuiHatch so every area in the table is scaled the same way.
                        double unit = 1000000000000;
                        double area0000 = PT.Area() / unit;
                        double area1 = 0;
                        double area2 = 0;
                        double area3 = 0;
                        double area4 = 0;
                        double area5 = 0;

                        // Each group is processed only when it has paths; otherwise its area stays
                        // 0 and still shows as 0.0000 in the table.
                        if (p_StogaiDangos.Count > 0)
                        {
                            // The last number is a colour index; each group's index is reused for
                            // its legend cell (rows 2 to 6) in the second transaction.
                            area1 = danguLietuiHatch(db, acTrans, btr, p_Sklypai, p_StogaiDangos, pavadinimai[0], 1, unit);
                        }
                        if (p_KietaDangos.Count > 0)
                        {
                            area2 = danguLietuiHatch(db, acTrans, btr, p_Sklypai, p_KietaDangos, pavadinimai[1], 6, unit);
                        }
                        if (p_AkmenuGrindinys.Count > 0)
                        {
                            area3 = danguLietuiHatch(db, acTrans, btr, p_Sklypai, p_AkmenuGrindinys, pavadinimai[2], 5, unit);
                        }
                        if (p_DalinaiLaidziosDangos.Count > 0)
                        {
                            area4 = danguLietuiHatch(db, acTrans, btr, p_Sklypai, p_DalinaiLaidziosDangos, pavadinimai[3], 4, unit);
                        }
                        if (p_LaidziosDangos.Count > 0)
                        {
                            area5 = danguLietuiHatch(db, acTrans, btr, p_Sklypai, p_LaidziosDangos, pavadinimai[4], 3, unit);
                        }

                        // AllowNone lets the user press Enter to skip the table; the coverage work
                        // is committed either way.
                        PromptPointOptions ppo = new PromptPointOptions("\nRodyk ataskaitos vietą: ");
                        ppo.AllowNone = true;
                        PromptPointResult prPointRes = ed.GetPoint(ppo);

                        if (prPointRes.Status == PromptStatus.OK)
                        {
                            Table acTable = new Table();
                            acTable.Layer = "0";
                            acTable.Linetype = "ByLayer";
                            acTable.ColorIndex = 256;
                            // ITO_SetTableStyle is called with the open transaction and its result
                            // becomes the table style.
                            acTable.TableStyle = db.ITO_SetTableStyle(acTrans);
                            acTable.LineWeight = LineWeight.LineWeight013;
                            acTable.Position = prPointRes.Value;

                            // Row 0 holds the title; the fixed sequence that follows puts the
                            // header in row 1, the five coverage groups in rows 2 to 6, a constant
                            // zero row in 7, the total in 8 and the plot area in 9. The hatching
                            // after commit depends on this numbering.
                            acTable.InsertColumns(0, 1, 2);
                            acTable.Columns[0].Width = 20.0;
                            acTable.Columns[1].Width = 80.0;
                            acTable.Columns[2].Width = 20.0;
                            acTable.Cells[0, 0].TextString = "PLOTŲ EKSPLIKACIJA";

                            int nRows = acTable.Rows.Count;
                            acTable.InsertRows(nRows, 1, 1);
                            acTable.Cells[nRows, 0].TextString = "Sutartinis ženklas";
                            acTable.Cells[nRows, 1].TextString = "Pavadinimas";
                            acTable.Cells[nRows, 2].TextString = "Plotas, ha";
                            nRows += 1;

                            acTable.InsertRows(nRows, 1, 1);
                            acTable.Cells[nRows, 1].TextString = "Stogų dangos";
                            // Areas are divided by 10000 for the "ha" column, so an area of 25000
                            // is shown as 2.5000.
                            acTable.Cells[nRows, 2].TextString = (area1 / 10000).AsString(4);
                            nRows += 1;

                            acTable.InsertRows(nRows, 1, 1);
                            acTable.Cells[nRows, 1].TextString = "Kietos, vandeniui nelaidžios dangos";
                            acTable.Cells[nRows, 2].TextString = (area2 / 10000).AsString(4);
                            nRows += 1;

                            acTable.InsertRows(nRows, 1, 1);
                            acTable.Cells[nRows, 1].TextString = "Akmenų grindinys";
                            acTable.Cells[nRows, 2].TextString = (area3 / 10000).AsString(4);
                            nRows += 1;

                            acTable.InsertRows(nRows, 1, 1);
                            acTable.Cells[nRows, 1].TextString = "Iš dalies vandeniui laidūs paviršiai (sutankintas gruntas, žvyras, skalda ir pan.)";
                            acTable.Cells[nRows, 2].TextString = (area4 / 10000).AsString(4);
                            nRows += 1;

                            acTable.InsertRows(nRows, 1, 1);
                            acTable.Cells[nRows, 1].TextString = "Žalieji plotai, kuriuose nėra įrengta vandens surinkimo infrastruktūra";
                            acTable.Cells[nRows, 2].TextString = (area5 / 10000).AsString(4);
                            nRows += 1;

                            acTable.InsertRows(nRows, 1, 1);
                            // This row has no computed area and a dash instead of a colour sample,
                            // so it gets no legend hatch below.
                            acTable.Cells[nRows, 0].TextString = "–";
                            acTable.Cells[nRows, 1].TextString = "Žalieji plotai, kuriuose įrengta vandens surinkimo infrastruktūra";
                            acTable.Cells[nRows, 2].TextString = "0.0000";
                            nRows += 1;

                            acTable.InsertRows(nRows, 1, 1);
                            acTable.Cells[nRows, 1].TextString = "Iš viso:";
                            acTable.Cells[nRows, 1].Alignment = CellAlignment.MiddleRight;
                            // The total adds only the five computed groups; the fixed zero row and
                            // the plot area are not part of it.
                            acTable.Cells[nRows, 2].TextString = ((area1 + area2 + area3 + area4 + area5) / 10000).AsString(4);
                            nRows += 1;

                            acTable.InsertRows(nRows, 1, 1);
                            acTable.Cells[nRows, 1].TextString = "Žemės sklypas:";
                            acTable.Cells[nRows, 1].Alignment = CellAlignment.MiddleRight;
                            // The plot area is printed separately so the total can be compared
                            // with it; holes from inner plots are already subtracted.
                            acTable.Cells[nRows, 2].TextString = (area0000 / 10000).AsString(4);

                            tableId = btr.AppendEntity(acTable);
                            acTrans.AddNewlyCreatedDBObject(acTable, true);
                        }
                    }

                    acTrans.Commit();
                }



                // Runs only when a table was appended; it reopens the committed table by its id.
                if (tableId.IsValid)
                {
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        BlockTable bt1 = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                        BlockTableRecord btr = (BlockTableRecord)acTrans.GetObject(bt1[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                        Table table = (Table)acTrans.GetObject(tableId, OpenMode.ForRead);
                        Transparency transparency = new Transparency(51);
                        // Row numbers 2 to 6 must match the coverage rows built above, and the
                        // colour indices must match those passed to danguLietuiHatch for the same
                        // groups.
                        table.Cells[2, 0].CreateSolidHatching(acTrans, btr, 1, transparency);
                        table.Cells[3, 0].CreateSolidHatching(acTrans, btr, 6, transparency);
                        table.Cells[4, 0].CreateSolidHatching(acTrans, btr, 5, transparency);
                        table.Cells[5, 0].CreateSolidHatching(acTrans, btr, 4, transparency);
                        table.Cells[6, 0].CreateSolidHatching(acTrans, btr, 3, transparency);


                        acTrans.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Writes each selected block's Z coordinate into its "Altitude" attribute, but only when
        /// that attribute is empty; filled attributes keep their values.
        /// </summary>
        public void Z_Altitude()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            TypedValue[] acTypValAr = new TypedValue[1];
            acTypValAr.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 0);
            PromptSelectionOptions prso = new PromptSelectionOptions();
            prso.MessageForAdding = "\nParink blokus (Z koordinatė į atributą „Altitude“): ";
            prso.SingleOnly = false;
            SelectionFilter acSelFtr = new SelectionFilter(acTypValAr);

            // Any number of block references may be picked; a cancel or an empty pick only prints
            // a message.
            PromptSelectionResult res = ed.GetSelection(prso, acSelFtr);
            if (res.Status == PromptStatus.OK)
            {
                // Total picked, reported next to the number actually filled.
                int count = res.Value.Count;

                int count2 = 0;
                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    foreach (var item in res.Value)
                    {
                        ObjectId id = ((SelectedObject)item).ObjectId;
                        BlockReference br = (BlockReference)acTrans.GetObject(id, OpenMode.ForWrite);
                        // Blocks without an "Altitude" attribute give null and are skipped without
                        // counting.
                        AttributeReference ar = br.GetAttributeReference(acTrans, "Altitude", OpenMode.ForRead);
                        if (ar != null)
                        {
                            if (ar.TextString.Length == 0)
                            {
                                // The attribute is opened for read and upgraded only when it is
                                // going to be written, so attributes that are already filled are
                                // never opened for write.
                                ar.UpgradeOpen();

                                // AsString(2) formats the insertion point's Z before it is written
                                // into the attribute.
                                ar.TextString = br.Position.Z.AsString(2);
                                count2++;
                            }
                        }
                    }
                    acTrans.Commit();
                }
                ed.WriteMessage("\nParinkta blokų – " + count.ToString() + " vnt. , iš kurių " + count2.ToString() + " vnt. užpildyta „Altitude“");
            }
            else
            {
                ed.WriteMessage("\nNieko neparinkta! ");
            }
        }


        /// <summary>
        /// Prepares the drawing for placing a block: it sets snap, makes the given layer current
        /// with the given colour, and resets current colour, linetype, scale, weight, transparency,
        /// thickness, polyline width and elevation to neutral or ByLayer values.
        /// </summary>
        private void SKADASetBlockEnvironment(Database db, Transaction acTrans, string blockName, string layerName, short layerColorIndex)
        {
            db.SetSnap(1, false);
            db.SetLayer(acTrans, layerName, layerColorIndex, "continuous", -3, "", true, false);
            // ACI 256 means ByLayer, so new objects take the colour from the layer set just above.
            db.Cecolor = Color.FromColorIndex(ColorMethod.ByAci, 256);
            db.SetLinetype(acTrans, "ByLayer", true);
            db.Celtscale = 1;
            db.Celweight = LineWeight.ByLayer;
            db.Cetransparency = new Transparency(TransparencyMethod.ByLayer);
            db.Thickness = 0;
            db.Plinewid = 0;
            db.Elevation = 0;
            // The block definition is copied from the template only when it is missing, so an
            // existing definition in the drawing is left as it is.
            if (!((BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead)).Has(blockName))
            {
                db.CopyReplaceBlockFromTemplateDatabase(acTrans, blockName, MyCommands.SKadaTemplateDatabase);
            }
        }

        /// <summary>
        /// Prints the cadastral numbers of every plot polyline that intersects at least one axis
        /// polyline, each number once, in order of first discovery.
        /// </summary>
        public void SKADA_AsiesKadNr()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            TypedValue[] tvASys = new TypedValue[]
            {
            new TypedValue((int)DxfCode.Operator, "<AND"),
            new TypedValue((int)DxfCode.LayerName, "Asis"),
            new TypedValue((int)DxfCode.Start, "LWpolyline"),
            new TypedValue((int)DxfCode.Operator, "AND>")
            };
            SelectionFilter sfASys = new SelectionFilter(tvASys);
            // All axis polylines are taken without prompting; if there are none, a message is
            // printed and the plots are not searched.
            PromptSelectionResult promptSelectionResultASys = ed.SelectAll(sfASys);
            if (promptSelectionResultASys != null && promptSelectionResultASys.Status == PromptStatus.OK)
            {
                TypedValue[] tvZKST = new TypedValue[]
                {
                new TypedValue((int)DxfCode.Operator, "<AND"),
                new TypedValue((int)DxfCode.LayerName, "ZK3_ZemesSklypai"),
                new TypedValue((int)DxfCode.Start, "LWpolyline"),
                new TypedValue((int)DxfCode.Operator, "AND>")
                };
                SelectionFilter sfZKST = new SelectionFilter(tvZKST);
                PromptSelectionResult promptSelectionResultZKST = ed.SelectAll(sfZKST);
                if (promptSelectionResultZKST != null && promptSelectionResultZKST.Status == PromptStatus.OK)
                {
                    // The ids are copied out of both selection sets before the transaction so the
                    // topology objects can be built from plain id lists.
                    ObjectIdCollection acObjIdColl1 = new ObjectIdCollection();
                    ObjectIdCollection acObjIdColl2 = new ObjectIdCollection();
                    SelectionSet acSSet1 = promptSelectionResultASys.Value;
                    SelectionSet acSSet2 = promptSelectionResultZKST.Value;
                    foreach (SelectedObject acSSObj in acSSet1)
                    {
                        acObjIdColl1.Add(acSSObj.ObjectId);
                    }
                    foreach (SelectedObject acSSObj in acSSet2)
                    {
                        acObjIdColl2.Add(acSSObj.ObjectId);
                    }
                    List<string> kadNrList = new List<string>();
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        List<TopologyPolyline2d> ps1 = new List<TopologyPolyline2d>();
                        foreach (ObjectId id in acObjIdColl1)
                        {
                            ps1.Add(new TopologyPolyline2d(id, acTrans));
                        }
                        List<TopologyPolyline2d> ps2 = new List<TopologyPolyline2d>();
                        foreach (ObjectId id in acObjIdColl2)
                        {
                            ps2.Add(new TopologyPolyline2d(id, acTrans));
                        }

                        // Passed as the unit argument of GetIntersections for every axis–plot
                        // pair.
                        double unit = 1000;
                        // Every axis is tested against every plot, so the work grows with the
                        // product of the two counts; a plot crossed by several axes is read again
                        // each time, and the duplicate check keeps its number from repeating.
                        for (int i = 0; i < ps1.Count; i++)
                        {
                            for (int j = 0; j < ps2.Count; j++)
                            {
                                if (ps1[i].Path64.GetIntersections(ps2[j].Path64, unit).Count > 0)
                                {
                                    // Cadastral numbers are read from XDATA registered under
                                    // "KADASTRO_NR"; plots without it give null and are skipped.
                                    ResultBuffer rb = ((Polyline)acTrans.GetObject(ps2[j].ObjectId, OpenMode.ForRead)).GetXDataForApplication("KADASTRO_NR");
                                    if (rb != null)
                                    {
                                        ResultBufferEnumerator enumerator = rb.GetEnumerator();
                                        while (enumerator.MoveNext())
                                        {
                                            TypedValue value = enumerator.Current;
                                            // Group code 1000 is an XDATA string. Only the first
                                            // such string is used, because both branches break out
                                            // of the loop.
                                            if (value.TypeCode == 1000)
                                            {
                                                string kadNrTemp = (string)value.Value;
                                                if (kadNrList.Contains(kadNrTemp))
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    kadNrList.Add(kadNrTemp);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // When no intersecting plot carries a number, nothing is printed.
                        if (kadNrList.Count > 0)
                        {
                            // Joins the numbers with ", ", for example "A" and "B" become "A, B".
                            string kadNrVisi = "";
                            for (int i = 0; i < kadNrList.Count; i++)
                            {
                                if (i == 0)
                                {
                                    kadNrVisi = kadNrList[i];
                                }
                                else
                                {
                                    kadNrVisi = kadNrVisi + ", " + kadNrList[i];
                                }
                            }
                            ed.WriteMessage("\n" + kadNrVisi + "\n");
                        }
                        // Only reads happen here, so committing changes nothing in the drawing.
                        acTrans.Commit();
                    }


                }
                else
                {
                    ed.WriteMessage("\nBrėžinyje nėra žemės sklypų laužčių (ZK3_ZemesSklypai)!");
                    return;
                }
            }
            else
            {
                ed.WriteMessage("\nBrėžinyje nėra ašies laužčių (Asys)!");
            }
        }

    }
}
