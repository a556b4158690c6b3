/*
 * Provides the drawing-editing routines for elevation-point blocks, contour polylines and
 * conversions of point, line and area objects to a chosen code. Each routine follows the same
 * pattern: it builds a DXF selection filter, prompts the user or selects the whole drawing, and
 * then does all edits inside one transaction that is committed once at the end. Point, line and
 * area conversions create one IdPointsAnnotations object and pass it by reference to every
 * TIOentity built in that run, so all entities in one selection share it. TI picks a base
 * elevation block and a set of other blocks, and calls Interpolate for each pair to place
 * elevation labels on the "_interpoliacija" layer, which TI sets up before any label is written.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows;
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Runtime;
using System.ComponentModel;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        /// <summary>
        /// Asks for one of two actions. "B" colours the elevation blocks against an entered
        /// altitude and then starts PLINE. "G" converts the selected contour polylines through
        /// ToFitNoBulgesPolyline.
        /// </summary>
        private void DrawContour()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // The two keywords differ in their first letter, so the switch below only needs that
            // letter to tell them apart.
            PromptKeywordOptions veiksmoParinktys = new PromptKeywordOptions("");
            veiksmoParinktys.Message = "\nPasirink veiksmą: ";
            veiksmoParinktys.Keywords.Add("Brėžti");
            veiksmoParinktys.Keywords.Add("Gludinti ir keisti laužtėmis");
            veiksmoParinktys.AllowNone = true; // Null
            veiksmoParinktys.AllowArbitraryInput = true; // Terminate if out of range
            PromptResult res = ed.GetKeywords(veiksmoParinktys);
            if (res.Status == PromptStatus.OK)
            {
                // Because arbitrary input is allowed, any typed text starting with "B" or "G"
                // takes the same branch as the keyword. Any other text falls through to the
                // default case and does nothing.
                switch (res.StringResult.Substring(0, 1))
                {
                    case "B":
                        // Group code 2 is the block name, so this ORs four block names together.
                        // The matches are block references, which the casts below rely on.
                        TypedValue[] topoKodai = new TypedValue[6];
                        topoKodai.SetValue(new TypedValue(-4, "<OR"), 0);
                        topoKodai.SetValue(new TypedValue(2, "2131"), 1);
                        topoKodai.SetValue(new TypedValue(2, "2132"), 2);
                        topoKodai.SetValue(new TypedValue(2, "2133"), 3);
                        topoKodai.SetValue(new TypedValue(2, "2134"), 4);
                        topoKodai.SetValue(new TypedValue(-4, "OR>"), 5);

                        SelectionFilter topoTIOfilter = new SelectionFilter(topoKodai);
                        // SelectAll searches the whole drawing without prompting. If nothing
                        // matches, colouring is skipped, but the PLINE command below is still
                        // queued.
                        PromptSelectionResult viskasTopoTIOselection = ed.SelectAll(topoTIOfilter);

                        if (viskasTopoTIOselection.Status == PromptStatus.OK)
                        {
                                // Ask for z value
                                PromptDoubleOptions optpos = new PromptDoubleOptions("");
                                optpos.Message = "\nĮvesk altitudę aukščio taškų nuspalvinimui (atstatyk spalvas su ESC): ";
                                optpos.AllowNone = true; // Null
                                // Enter returns None because AllowNone is set, and Esc cancels.
                                // Both fall into the reset branch below.
                                PromptDoubleResult resultz = ed.GetDouble(optpos);

                                // Object manipulations
                                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                                {
                                    // An entered altitude splits the blocks into two colour
                                    // groups. Any other result resets every matched block to
                                    // colour 7.
                                    if (resultz.Status == PromptStatus.OK)
                                    {
                                        double z = resultz.Value;
                                        foreach (SelectedObject TopoTIOobject in viskasTopoTIOselection.Value)
                                        {
                                            BlockReference tio = (BlockReference)acTrans.GetObject(TopoTIOobject.ObjectId, OpenMode.ForWrite);
                                            // The height comes from GetZ, not from Position.Z.
                                            // With an entered altitude of 100.0, a block at 99.9
                                            // gets ACI 7 and one at 100.0 gets ACI 1, since the
                                            // test is strictly less than.
                                            if (tio.GetZ(acTrans) < z)
                                            {
                                                tio.ColorIndex = 7;
                                            }
                                            else
                                            {
                                                tio.ColorIndex = 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foreach (SelectedObject TopoTIOobject in viskasTopoTIOselection.Value)
                                        {
                                            BlockReference tio = (BlockReference)acTrans.GetObject(TopoTIOobject.ObjectId, OpenMode.ForWrite);
                                            tio.ColorIndex = 7;
                                        }
                                    }
                                    // A single commit covers every colour change. An exception
                                    // before this line disposes the transaction without
                                    // committing, so no block is recoloured.
                                    acTrans.Commit();
                                }

                        }
                        // The command string is queued to run after this command returns, and it
                        // is echoed to the command line. It is reached after the "B" branch
                        // whatever the selection or prompt result was.
                        doc.SendStringToExecute("_.pline\n", false, false, true);
                        break;
                    case "G":
                        // Matches only lightweight polylines whose linetype (group 6) is "2121" or
                        // "2122". The AND wraps the entity type and the nested OR.
                        TypedValue[] gludinimas = new TypedValue[7];
                        gludinimas.SetValue(new TypedValue(-4, "<AND"), 0);
                        gludinimas.SetValue(new TypedValue(Convert.ToInt32(DxfCode.Start), "LWPOLYLINE"), 1);
                        gludinimas.SetValue(new TypedValue(-4, "<OR"), 2);
                        gludinimas.SetValue(new TypedValue(Convert.ToInt32(DxfCode.LinetypeName), "2121"), 3);
                        gludinimas.SetValue(new TypedValue(Convert.ToInt32(DxfCode.LinetypeName), "2122"), 4);
                        gludinimas.SetValue(new TypedValue(-4, "OR>"), 5);
                        gludinimas.SetValue(new TypedValue(-4, "AND>"), 6);

                        SelectionFilter TIOfilter = new SelectionFilter(gludinimas);
                        PromptSelectionOptions opts = new PromptSelectionOptions();
                        opts.MessageForAdding = "\nParink horizontales ir / arba izobatas (įvesk _ALL visoms): ";
                        // This is an interactive pick, unlike SelectAll in the "B" branch. The
                        // filter is applied to whatever the user selects, including _ALL.
                        PromptSelectionResult TIOselection = ed.GetSelection(opts, TIOfilter);
                        if (TIOselection.Status == PromptStatus.OK)
                        {
                            using (Transaction acTrans = db.TransactionManager.StartTransaction())
                            {
                                // The current space is opened for write once and handed to every
                                // ToFitNoBulgesPolyline call, together with the same transaction.
                                BlockTableRecord acCurSpaceBlkTblRec = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                                foreach (SelectedObject Linija in TIOselection.Value)
                                {
                                    // The filter guarantees LWPOLYLINE, which maps to Polyline, so
                                    // this cast holds for every selected object.
                                    Polyline gludinama_linija = (Polyline)acTrans.GetObject(Linija.ObjectId, OpenMode.ForWrite);
                                    gludinama_linija.ToFitNoBulgesPolyline(acTrans, acCurSpaceBlkTblRec);
                                }
                                // All converted lines are committed together. A failure on any one
                                // line leaves every line unchanged.
                                acTrans.Commit();
                            }
                        }
                        break;

                    default:
                        break;
                }




            }

        }


        /// <summary>
        /// Replaces the selected POINT entities and block references with blocks of
        /// NewTIOrow.Kodas. Points are handled inline in this method, and block references are
        /// handed to TIOentity.ReplacePointObject.
        /// </summary>
        private void PointObjectReplace(SkaiTopasDataSet.TIO_Row NewTIOrow)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // INSERT covers block references and POINT covers plain points. Nothing else can be
            // picked.
            TypedValue[] taskaiArNuorodos = new TypedValue[4];
            taskaiArNuorodos.SetValue(new TypedValue(-4, "<OR"), 0);
            taskaiArNuorodos.SetValue(new TypedValue(Convert.ToInt32(DxfCode.Start), "INSERT"), 1);
            taskaiArNuorodos.SetValue(new TypedValue(Convert.ToInt32(DxfCode.Start), "POINT"), 2);
            taskaiArNuorodos.SetValue(new TypedValue(-4, "OR>"), 3);

            SelectionFilter TaskaiArNuorodosFilter = new SelectionFilter(taskaiArNuorodos);
            PromptSelectionOptions opts = new PromptSelectionOptions();
            opts.MessageForAdding = "\nParink taškinius EO, keičiamus į „" + NewTIOrow.Kodas + "“: ";
            PromptSelectionResult TaskaiArNuorodosSelection = ed.GetSelection(opts, TaskaiArNuorodosFilter);
            if (TaskaiArNuorodosSelection.Status == PromptStatus.OK)
            {
                // One instance is shared by reference across all TIOentity objects built for this
                // selection.
                IdPointsAnnotations IdPointsAnnotationsObject = new IdPointsAnnotations();

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord acCurSpaceBlkTblRec = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                    // Guarantees the precision prompt appears at most once per run, and only when
                    // at least one POINT is selected.
                    bool altitudesPrecisionDone = false;
                    bool Take3Dcoordinates = false;
                    // Check if the Kodas we need is any of Altitude objects
                    if (Constants.ObjectsToChangeZbyAltitude.Contains(NewTIOrow.Kodas))
                    {
                        // For codes in ObjectsToChangeZbyAltitude the new block keeps the point's
                        // Z. For all other codes the block is placed at Z = 0.
                        Take3Dcoordinates = true;
                    }
                    // Used when no POINT is selected or the precision prompt is not answered with
                    // a number.
                    int precision = 2;
                    foreach (SelectedObject TaskasArNuoroda in TaskaiArNuorodosSelection.Value)
                    {
                        // The DXF name "POINT" starts with P and "INSERT" does not, so this splits
                        // the two filtered types.
                        if (TaskasArNuoroda.ObjectId.ObjectClass.DxfName.StartsWith("P"))
                        {
                            if (!altitudesPrecisionDone)
                            {
                                PromptIntegerOptions optsArgs = new PromptIntegerOptions("\nYra parinkti taškai. Įvesk altitudės tikslumą: ");
                                optsArgs.LowerLimit = 1;
                                optsArgs.UpperLimit = 3;
                                optsArgs.DefaultValue = 2;
                                optsArgs.UseDefaultValue = true;

                                // The limits and default mean the result is 1, 2 or 3. Pressing
                                // Enter gives 2.
                                PromptIntegerResult optsArgsResult = ed.GetInteger(optsArgs);

                                if (optsArgsResult.Status == PromptStatus.OK)
                                {

                                    precision = optsArgsResult.Value;

                                }
                                // Set even when the prompt is cancelled, so the user is not asked
                                // again and the precision stays at 2.
                                altitudesPrecisionDone = true;
                            }

                            DBPoint yraTaskas = (DBPoint)acTrans.GetObject(TaskasArNuoroda.ObjectId, OpenMode.ForWrite);
                            Point3d TaskoPosition;
                            if (Take3Dcoordinates)
                            {
                                TaskoPosition = yraTaskas.Position;
                            }
                            else
                            {
                                TaskoPosition = new Point3d(yraTaskas.Position.X, yraTaskas.Position.Y, 0);
                            }
                            String blockName = NewTIOrow.Kodas;
                            // The block name is the code itself. The code must already be defined
                            // in the drawing's block table.
                            ObjectId objId = acBlkTbl[blockName];
                            BlockTableRecord btr = (BlockTableRecord)acTrans.GetObject(objId, OpenMode.ForRead);
                            BlockReference br = new BlockReference(TaskoPosition, objId);
                            // The block is scaled by the drawing's LTSCALE value, uniformly on all
                            // three axes.
                            br.ScaleFactors = new Scale3d(db.Ltscale);
                            br.SetDatabaseDefaults();
                            acCurSpaceBlkTblRec.AppendEntity(br);
                            acTrans.AddNewlyCreatedDBObject(br, true);
                            // The block must be in the database before its attributes are
                            // appended. That is why this call follows AppendEntity and
                            // AddNewlyCreatedDBObject.
                            br.NewBlockRefAppendAttribFromBlockDef(acTrans, btr);


                            // The attribute is opened for read first and upgraded to write only if
                            // it exists. Blocks without an "Altitude" tag are left without a
                            // label.
                            AttributeReference Altitude = br.GetAttributeReference(acTrans, "Altitude", OpenMode.ForRead);
                            if (Altitude != null)
                            {
                                Altitude.UpgradeOpen();
                                // The label always uses the original point's Z, even when the
                                // block was flattened to Z = 0. For example, Z 123.4567 with
                                // precision 2 gives the text from AsString(2).
                                Altitude.TextString = yraTaskas.Position.Z.AsString(precision);

                            }

                            // The source point is erased only after its position and Z have been
                            // copied into the new block.
                            yraTaskas.Erase(true);
                        }
                        else
                        {
                            // Block references go through TIOentity, which receives the same
                            // transaction and the shared annotations object.
                            TIOentity entity = new TIOentity(TaskasArNuoroda.ObjectId, acTrans, ref IdPointsAnnotationsObject);
                            entity.ReplacePointObject(NewTIOrow, acBlkTbl, ref acCurSpaceBlkTblRec);
                        }
                    }
                    // Every replacement in the selection is committed together.
                    acTrans.Commit();
                }
            }

        }

        /// <summary>
        /// Converts the selected polylines and multilines to NewTIOrow.Kodas. An optional keyword
        /// lets ChangeLineAreaObject swap polylines and multilines.
        /// </summary>
        private void LineObjectChange(SkaiTopasDataSet.TIO_Row NewTIOrow)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Only lightweight polylines and multilines can be selected.
            TypedValue[] linijiniaiArNuorodos = new TypedValue[4];
            linijiniaiArNuorodos.SetValue(new TypedValue(-4, "<OR"), 0);
            linijiniaiArNuorodos.SetValue(new TypedValue(Convert.ToInt32(DxfCode.Start), "LWPOLYLINE"), 1);
            linijiniaiArNuorodos.SetValue(new TypedValue(Convert.ToInt32(DxfCode.Start), "MLINE"), 2);
            linijiniaiArNuorodos.SetValue(new TypedValue(-4, "OR>"), 3);

            SelectionFilter linijinesArNuorodosFilter = new SelectionFilter(linijiniaiArNuorodos);

            PromptSelectionOptions opts = new PromptSelectionOptions();
            opts.Keywords.Add("Taip");
            opts.Keywords.Add("Ne");
            // With "Ne" as the default, SwapPolyMulti stays false unless "Taip" is typed during
            // selection.
            opts.Keywords.Default = "Ne";
            string kw = opts.Keywords.GetDisplayString(false);
            opts.MessageForAdding = "\nParink linijinius EO, keičiamus į „" + NewTIOrow.Kodas + "“ arba leisk sukeist polilinijas / multilinijas: " + kw;
            bool SwapPolyMulti = false;
            // The handler runs for each keyword typed while selecting, so the last keyword entered
            // wins. The captured flag is read only after GetSelection returns.
            opts.KeywordInput += delegate (object sender, SelectionTextInputEventArgs e)
            {
                if (e.Input == "Taip")
                {
                    SwapPolyMulti = true;
                }
                else
                {
                    SwapPolyMulti = false;
                }
            };

            // Keyword input does not end the selection, so the user can type a keyword and still
            // go on picking objects.
            PromptSelectionResult linijinesArNuorodosSelection = ed.GetSelection(opts, linijinesArNuorodosFilter);
            if (linijinesArNuorodosSelection.Status == PromptStatus.OK)
            {
                // Shared by reference by every TIOentity in this selection.
                IdPointsAnnotations IdPointsAnnotationsObject = new IdPointsAnnotations();

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord acCurSpaceBlkTblRec = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                    foreach (SelectedObject LinijaArNuoroda in linijinesArNuorodosSelection.Value)
                    {
                        TIOentity LinijaArNuorodaEntity = new TIOentity(LinijaArNuoroda.ObjectId, acTrans, ref IdPointsAnnotationsObject);
                        // Each entity receives the same block table, current space and swap flag.
                        LinijaArNuorodaEntity.ChangeLineAreaObject(NewTIOrow, acBlkTbl, ref acCurSpaceBlkTblRec, SwapPolyMulti);
                    }
                    // All changed lines are committed in one step.
                    acTrans.Commit();
                }
            }

        }

        /// <summary>
        /// Converts the selected hatches to NewTIOrow.Kodas through the same ChangeLineAreaObject
        /// path that line objects use.
        /// </summary>
        private void AreaObjectChange(SkaiTopasDataSet.TIO_Row NewTIOrow)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            TypedValue[] plotaiArNuorodos = new TypedValue[1];
            // Hatches are the only area objects this filter allows.
            plotaiArNuorodos.SetValue(new TypedValue(Convert.ToInt32(DxfCode.Start), "HATCH"), 0);

            SelectionFilter plotaiArNuorodosFilter = new SelectionFilter(plotaiArNuorodos);
            PromptSelectionOptions opts = new PromptSelectionOptions();
            opts.MessageForAdding = "\nParink plotinius EO, keičiamus į „" + NewTIOrow.Kodas + "“: ";
            PromptSelectionResult plotaiSelection = ed.GetSelection(opts, plotaiArNuorodosFilter);
            if (plotaiSelection.Status == PromptStatus.OK)
            {
                IdPointsAnnotations IdPointsAnnotationsObject = new IdPointsAnnotations();

                using (Transaction acTrans = db.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = (BlockTable)acTrans.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord acCurSpaceBlkTblRec = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                    foreach (SelectedObject plotas in plotaiSelection.Value)
                    {
                        TIOentity entity = new TIOentity(plotas.ObjectId, acTrans, ref IdPointsAnnotationsObject);
                        // The swap flag is always false here, because the polyline/multiline swap
                        // is offered only for line objects.
                        entity.ChangeLineAreaObject(NewTIOrow, acBlkTbl, ref acCurSpaceBlkTblRec, false);
                    }
                    // All changed hatches are committed together.
                    acTrans.Commit();
                }
            }

        }


        /// <summary>
        /// Interpolates dots between points based on given step
        /// </summary>
        public void Interpolate(BlockReference BasePoint, BlockReference InterpolatePoint, double step, Transaction acTrans, Database acCurDb, ref BlockTableRecord curSpace)
        {
            // Point 
            double A_x = BasePoint.Position.X;
            // The horizontal position comes from Position, while the height comes from GetZ. The
            // label heights follow that Z, not the block's insertion Z.
            double A_y = BasePoint.Position.Y;
            double A_z = BasePoint.GetZ(acTrans);

            // The second point is read the same way. The line between the two points determines
            // both the direction of the labels and the heights they take.
            double B_x = InterpolatePoint.Position.X;
            double B_y = InterpolatePoint.Position.Y;
            double B_z = InterpolatePoint.GetZ(acTrans);

            // Slope of line BA
            double m = Math.Abs(A_z - B_z) / Math.Sqrt(Math.Pow(A_x - B_x, 2) + Math.Pow(A_y - B_y, 2));

            // Find angle between points
            Vector3d BA = BasePoint.Position.GetVectorTo(InterpolatePoint.Position);
            // new Plane() is the XY plane through the origin, so the angle is that of BA's
            // horizontal projection, measured from the X axis.
            double x_angle = Math.Abs(BA.AngleOnPlane(new Plane()));

            // Reverse coordinates if A_z > B_z
            if (A_z > B_z)
            {
                // Subtracting π turns the direction round so it still runs from the new A to the
                // new B. After the swap, A is always the lower point and the loop climbs towards
                // B.
                x_angle = x_angle - Math.PI;
                (A_x, A_y, A_z, B_x, B_y, B_z) = (B_x, B_y, B_z, A_x, A_y, A_z);
            }

            // Get the first displayed z
            double startZ = Math.Floor(A_z / step) * step;
            // The first label height is the first multiple of step above A_z. For A_z = 12.3 and
            // step 0.5, startZ is 12.0, the test below is false, and fromZ is 12.5. For A_z = 12.5
            // exactly, fromZ is 13.0, so no label sits on A itself.
            double fromZ;

            // Add jump to z, so it isnt on the edge of first point
            if (startZ + step <= A_z)
            {
                // This branch is taken only if the floor result lies a full step or more below
                // A_z. It then skips the extra step so the first label stays above A_z.
                fromZ = startZ + step * 2;
            }
            else
            {
                fromZ = startZ + step;
            }

            double x, y;
            // The table is read so that labels can use the STANDARD style.
            TextStyleTable acTextTab = (TextStyleTable)acTrans.GetObject(acCurDb.TextStyleTableId, OpenMode.ForRead);
            // Stop loop after displayed Z reaches second points displayed value
            for (double disp_z = fromZ; disp_z < B_z; disp_z += step)
            {
                // The horizontal distance from A is the height difference divided by the slope m.
                // For example, with A (0,0,12.3), B (10,0,14.3) and step 0.5, m is 0.2 and labels
                // 12.5, 13.0, 13.5 and 14.0 land at x = 1, 3.5, 6 and 8.5. B's own height is
                // excluded because the loop test is strictly less than.
                x = A_x + Math.Cos(x_angle) * ((disp_z - A_z) / m);
                y = A_y + Math.Sin(x_angle) * ((disp_z - A_z) / m);

                DBText txt = new DBText();
                // Labels always show two decimals, whatever precision the elevation blocks use.
                txt.TextString = disp_z.AsString(2);
                txt.TextStyleId = acTextTab["STANDARD"];
                txt.WidthFactor = 0.8;
                // The layer has to exist before the text is added. TI sets it up before calling
                // this method.
                txt.Layer = "_interpoliacija";
                txt.Linetype = "ByLayer";
                txt.LineWeight = LineWeight.ByLayer;
                // ACI 256 means ByLayer, so the label takes its colour from "_interpoliacija".
                txt.Color = Color.FromColorIndex(ColorMethod.ByAci, 256);
                // Text height scales with LTSCALE, in the same way as the blocks placed in
                // PointObjectReplace.
                txt.Height = acCurDb.Ltscale * 0.5;
                // The label sits at its own elevation, on the line between the two points.
                txt.Position = new Point3d(x, y, disp_z);


                curSpace.AppendEntity(txt);
                acTrans.AddNewlyCreatedDBObject(txt, true);
            }
        }

        /// <summary>
        /// Interpolates labels every Laiptas metres between one chosen base elevation block and
        /// each block in a second selection. All of the work happens inside one transaction.
        /// </summary>
        private void TI(double Laiptas)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;


            // The transaction stays open across both prompts. The layer setup and all created
            // labels are committed together.
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                // Select base point to add elevation
                PromptSelectionOptions entity_selection = new PromptSelectionOptions();
                entity_selection.MessageForAdding = "\nParink aukščio tašką: ";
                // SingleOnly ends selection after one pick, so the base point is a single block.
                entity_selection.SingleOnly = true;

                // Filter for selecting elevation point blocks
                TypedValue[] topoKodai = new TypedValue[32];
                // The array holds 30 block names plus the two OR delimiters, which is why it has
                // 32 slots.
                topoKodai.SetValue(new TypedValue(-4, "<OR"), 0);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "1107"), 1);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "1108"), 2);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "2131"), 3);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "2132"), 4);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "2133"), 5);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "2134"), 6);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "2675"), 7);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "2676"), 8);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3151"), 9);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3221"), 10);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3251"), 11);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3321"), 12);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3351"), 13);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3421"), 14);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3451"), 15);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3521"), 16);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3533"), 17);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3551"), 18);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3621"), 19);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3630"), 20);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3651"), 21);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3721"), 22);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3730"), 23);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3751"), 24);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3770"), 25);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3771"), 26);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3851"), 27);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3921"), 28);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3951"), 29);
                topoKodai.SetValue(new TypedValue(Convert.ToInt32(DxfCode.BlockName), "3994"), 30);
                topoKodai.SetValue(new TypedValue(-4, "OR>"), 31);

                SelectionFilter filter = new SelectionFilter(topoKodai);
                // The same filter serves both prompts, so the base point and the targets come from
                // the same set of block names.
                PromptSelectionResult selectedEntity = ed.GetSelection(entity_selection, filter);

                if (selectedEntity.Status == PromptStatus.OK)
                {
                    // The layer is set before any label is created, because Interpolate assigns
                    // "_interpoliacija" to each text.
                    db.SetLayer(acTrans, "_interpoliacija", 2, "continuous", -3, @"Laikinas sluoksnis interpoliavimo tarp aukščio taškų rezultatams saugoti", false);

                    // Here we have our selected reference point
                    SelectionSet set = selectedEntity.Value;
                    // With SingleOnly the set holds one object, so only index 0 is read.
                    BlockReference BasePoint = (BlockReference)acTrans.GetObject(set[0].ObjectId, OpenMode.ForRead);

                    PromptSelectionOptions manyEntities_selection = new PromptSelectionOptions();
                    manyEntities_selection.MessageForAdding = $"\nParink aukščio taškus interpoliavimui (kas {Laiptas.ToString()} m): ";
                    manyEntities_selection.SingleOnly = false;

                    // Each block picked here is paired with the same base point.
                    PromptSelectionResult manyselectedEntities = ed.GetSelection(manyEntities_selection, filter);

                    if (manyselectedEntities.Status == PromptStatus.OK)
                    {
                        // The current space is opened for write once and passed by reference to
                        // every Interpolate call.
                        BlockTableRecord AcCurSpaceBlkTblRec = db.GetCurrentSpace(acTrans, OpenMode.ForWrite);

                        foreach (SelectedObject TopoTIOobject in manyselectedEntities.Value)
                        {
                            BlockReference InterpolatePoint = (BlockReference)acTrans.GetObject(TopoTIOobject.ObjectId, OpenMode.ForRead);
                            // The base point is passed first, and Interpolate swaps the points
                            // internally when the base is higher.
                            Interpolate(BasePoint, InterpolatePoint, Laiptas, acTrans, db, ref AcCurSpaceBlkTblRec);
                        }
                    }
                }
                // Commit is reached even when either prompt is cancelled. In that case only the
                // layer setup, if it ran, is kept.
                acTrans.Commit();
            }
        }
    }
}
