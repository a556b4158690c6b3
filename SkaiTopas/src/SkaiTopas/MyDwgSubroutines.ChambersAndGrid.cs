/*
 * Runs interactive drawing commands for the active AutoCAD document. Each method shows a keyword
 * menu, picks a branch by the first letter of the answer, and then either queues a built-in
 * command with SendStringToExecute, draws entities in its own transaction, edits selected
 * entities, or opens a modal dialog. DrawChamber builds closed polylines for round, rectangular
 * and chamfered outlines. It keeps the last length and width in the fields ChamberLengthDiameter
 * and ChamberWidth, which become the defaults of the next prompts. DrawCoordinateGrid places,
 * fills and erases references of the block named by its argument, adds sheet text and a north
 * arrow from a template, and opens dialogs. DrawMultilinePolyline starts line commands or rescales
 * one selected multiline.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using SkaiTopas.Dialogs.ActivityDetails;
using SkaiTopas.Dialogs.Report;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        /// <summary>
        /// Asks for an outline shape, then for its sizes and its position, and adds one closed
        /// polyline to the current space; the polyline keyword only hands over to the built-in
        /// command.
        /// </summary>
        private void DrawChamber()
        {
            // 0 means no geometry is built in this method; 1 is round, 2 rectangular and 3
            // chamfered. The polyline keyword leaves it at 0 because that branch only queues a
            // command.
            int DrawChamberOption = 0;

            Document acDocument = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDocument.Database;
            Editor acDocEd = acDocument.Editor;

            PromptKeywordOptions OptKey = new PromptKeywordOptions("\nPasirink formą: ");
            OptKey.Keywords.Add("Linijos");
            OptKey.Keywords.Add("Apskritimo");
            OptKey.Keywords.Add("Stačiakampė");
            OptKey.Keywords.Add("stačiakampė Nusklembtais kampais");
            OptKey.AllowNone = true;
            OptKey.AllowArbitraryInput = true;
            // With arbitrary input allowed, typed text also comes back with status OK. Only its
            // first letter is matched below, so text whose initial matches no case leaves the
            // option at 0 and the method ends without drawing.
            PromptResult Res = acDocEd.GetKeywords(OptKey);
            if ((Res.Status == PromptStatus.Cancel) || (Res.Status == PromptStatus.None)) return;
            if (Res.Status == PromptStatus.OK)
            {
                switch (Res.StringResult.Substring(0, 1) ?? "")
                {
                    case "L":
                        // The queued pline command runs after this method returns, so it needs no
                        // transaction from here.
                        acDocument.SendStringToExecute("_.pline" + '\n', false, false, true);
                        break;
                    case "A":
                        DrawChamberOption = 1;
                        break;
                    case "S":
                        DrawChamberOption = 2;
                        break;
                    case "N":
                        DrawChamberOption = 3;  //NuskembtaisKampais
                        break;
                }
            }

            if (DrawChamberOption > 0)
            {
                // The transaction is opened before the size and point prompts and is committed at
                // the end even when a prompt is cancelled. In that case nothing was appended, so
                // the commit adds nothing.
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // One options object serves every length prompt: its message and default are
                    // reassigned before each GetDouble, and the prompt itself refuses zero,
                    // negative and empty answers.
                    PromptDoubleOptions LenDiamOpt = new PromptDoubleOptions("");
                    LenDiamOpt.AllowNegative = false;
                    LenDiamOpt.AllowZero = false;
                    LenDiamOpt.AllowNone = false;
                    LenDiamOpt.UseDefaultValue = true;
                    PromptDoubleResult lenDiamRes;
                    PromptPointOptions OptPoint = new PromptPointOptions("\nRodyk šulinio / kameros centrą: ");
                    OptPoint.AllowNone = false;
                    double DX, DY;
                    PromptPointResult ppr;

                    // The polyline is always created, but it is appended to the space only when
                    // every prompt of the chosen shape succeeds.
                    BlockTableRecord acBlkTblRec = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                    Polyline PLine = new Polyline();
                    switch (DrawChamberOption)
                    {
                        //CIRCULAR CHAMBER
                        case 1:
                            // All three shapes share ChamberLengthDiameter, so this default is the
                            // last length or diameter entered for any shape.
                            LenDiamOpt.DefaultValue = ChamberLengthDiameter;
                            LenDiamOpt.Message = "\nĮvesk šulinio / kameros diametrą: ";
                            lenDiamRes = acDocEd.GetDouble(LenDiamOpt);
                            if (lenDiamRes.Status == PromptStatus.OK)
                            {
                                ChamberLengthDiameter = lenDiamRes.Value;
                                ppr = acDocEd.GetPoint(OptPoint);
                                if (ppr.Status == PromptStatus.OK)
                                {
                                    DX = ppr.Value.X;
                                    DY = ppr.Value.Y;

                                    // Two vertices one diameter apart, each with bulge 1, form two
                                    // half-circle arcs, and closing the polyline joins them into a
                                    // full circle. Both are inserted at index 0, so the second
                                    // ends up first: for diameter 2 picked at (10,5) the final
                                    // order is (10,6), (10,4).
                                    PLine.AddVertexAt(0, new Point2d(DX, DY - ChamberLengthDiameter / 2), 1, 0, 0);
                                    PLine.AddVertexAt(0, new Point2d(DX, DY + ChamberLengthDiameter / 2), 1, 0, 0);
                                    PLine.Closed = true;
                                    // Plinegen makes the linetype pattern run continuously around
                                    // the circle instead of restarting at each vertex.
                                    PLine.Plinegen = true;

                                    // SetDatabaseDefaults gives the new polyline the drawing's
                                    // current layer, color and linetype before it is appended.
                                    PLine.SetDatabaseDefaults();
                                    acBlkTblRec.AppendEntity(PLine);
                                    acTrans.AddNewlyCreatedDBObject(PLine, true);
                                }
                            }
                            break;
                        //NuskembtaisKampais
                        case 3:
                            // The chamfered outline is centred on the picked point, like the
                            // circle.
                            LenDiamOpt.DefaultValue = ChamberLengthDiameter;
                            LenDiamOpt.Message = "\nĮvesk šulinio / kameros ilgį: ";
                            lenDiamRes = acDocEd.GetDouble(LenDiamOpt);
                            if (lenDiamRes.Status == PromptStatus.OK)
                            {
                                ChamberLengthDiameter = lenDiamRes.Value;
                                LenDiamOpt.DefaultValue = ChamberWidth;
                                LenDiamOpt.Message = "\nĮvesk šulinio / kameros plotį: ";
                                lenDiamRes = acDocEd.GetDouble(LenDiamOpt);
                                if (lenDiamRes.Status == PromptStatus.OK)
                                {
                                    ChamberWidth = lenDiamRes.Value;
                                    ppr = acDocEd.GetPoint(OptPoint);
                                    if (ppr.Status == PromptStatus.OK)
                                    {
                                        DX = ppr.Value.X;
                                        DY = ppr.Value.Y;
                                        // The corner cut is 30% of the width and is taken off both
                                        // legs of every corner, so each chamfer lies at 45
                                        // degrees. For width 1 and length 2 centred at (0,0), DX1
                                        // is 0.3 and the vertices run (-0.2,-1), (-0.5,-0.7),
                                        // (-0.5,0.7), (-0.2,1), (0.2,1), (0.5,0.7), (0.5,-0.7),
                                        // (0.2,-1).
                                        double DX1 = ChamberWidth / 10 * 3;
                                        PLine.AddVertexAt(0, new Point2d(DX - ChamberWidth / 2 + DX1, DY - ChamberLengthDiameter / 2), 0, 0, 0);
                                        PLine.AddVertexAt(1, new Point2d(DX - ChamberWidth / 2, DY - ChamberLengthDiameter / 2 + DX1), 0, 0, 0);
                                        PLine.AddVertexAt(2, new Point2d(DX - ChamberWidth / 2, DY + ChamberLengthDiameter / 2 - DX1), 0, 0, 0);
                                        PLine.AddVertexAt(3, new Point2d(DX - ChamberWidth / 2 + DX1, DY + ChamberLengthDiameter / 2), 0, 0, 0);
                                        PLine.AddVertexAt(4, new Point2d(DX + ChamberWidth / 2 - DX1, DY + ChamberLengthDiameter / 2), 0, 0, 0);
                                        PLine.AddVertexAt(5, new Point2d(DX + ChamberWidth / 2, DY + ChamberLengthDiameter / 2 - DX1), 0, 0, 0);
                                        PLine.AddVertexAt(6, new Point2d(DX + ChamberWidth / 2, DY - ChamberLengthDiameter / 2 + DX1), 0, 0, 0);
                                        PLine.AddVertexAt(7, new Point2d(DX + ChamberWidth / 2 - DX1, DY - ChamberLengthDiameter / 2), 0, 0, 0);
                                        PLine.Closed = true;
                                        PLine.SetDatabaseDefaults();
                                        acBlkTblRec.AppendEntity(PLine);
                                        acTrans.AddNewlyCreatedDBObject(PLine, true);
                                    }
                                }
                            }
                            break;
                        //STAČIAKAMPĖ
                        case 2:
                            LenDiamOpt.DefaultValue = ChamberLengthDiameter;
                            LenDiamOpt.Message = "\nĮvesk šulinio / kameros ilgį: ";
                            lenDiamRes = acDocEd.GetDouble(LenDiamOpt);
                            if (lenDiamRes.Status == PromptStatus.OK)
                            {
                                ChamberLengthDiameter = lenDiamRes.Value;
                                LenDiamOpt.DefaultValue = ChamberWidth;
                                LenDiamOpt.Message = "\nĮvesk šulinio / kameros plotį: ";
                                lenDiamRes = acDocEd.GetDouble(LenDiamOpt);
                                if (lenDiamRes.Status == PromptStatus.OK)
                                {
                                    ChamberWidth = lenDiamRes.Value;
                                    // Unlike the other two shapes, the rectangle is placed by its
                                    // lower-left corner, so the shared point prompt gets a new
                                    // message.
                                    OptPoint.Message = "\nRodyk šulinio / kameros apatinį kairįjį kampą: ";
                                    ppr = acDocEd.GetPoint(OptPoint);
                                    if (ppr.Status == PromptStatus.OK)
                                    {
                                        DX = ppr.Value.X;
                                        DY = ppr.Value.Y;
                                        // Length runs along Y and width along X: width 3 and
                                        // length 2 picked at (0,0) give (0,0), (0,2), (3,2),
                                        // (3,0).
                                        PLine.AddVertexAt(0, new Point2d(DX, DY), 0, 0, 0);
                                        PLine.AddVertexAt(1, new Point2d(DX, DY + ChamberLengthDiameter), 0, 0, 0);
                                        PLine.AddVertexAt(2, new Point2d(DX + ChamberWidth, DY + ChamberLengthDiameter), 0, 0, 0);
                                        PLine.AddVertexAt(3, new Point2d(DX + ChamberWidth, DY), 0, 0, 0);
                                        PLine.Closed = true;
                                        PLine.SetDatabaseDefaults();
                                        acBlkTblRec.AppendEntity(PLine);
                                        acTrans.AddNewlyCreatedDBObject(PLine, true);
                                    }
                                }
                            }
                            break;
                    }

                    acTrans.Commit();
                }

            }
        }

        /// <summary>
        /// Menu of sheet-layout actions. Code is the block name for grid intersections and is used
        /// only by the S and K branches.
        /// </summary>
        private void DrawCoordinateGrid(string Code)
        {
            Document acDocument = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDocument.Database;
            Editor acDocEd = acDocument.Editor;

            PromptKeywordOptions OptKey = new PromptKeywordOptions("");
            OptKey.Message = "\nApiforminimo elementai: ";
            OptKey.Keywords.Add("Sankirta");
            OptKey.Keywords.Add("sankirtos Koordinatės");
            OptKey.Keywords.Add("Rėmelis");
            OptKey.Keywords.Add("Numeris");
            OptKey.Keywords.Add("Šiaurės rodyklė");
            OptKey.Keywords.Add("nustatyti Veiklos duomenis");
            OptKey.Keywords.Add("tvarkyti Ataskaitą");
            OptKey.AllowNone = true;
            OptKey.AllowArbitraryInput = true;

            PromptResult Res = acDocEd.GetKeywords(OptKey);
            // Cancel and empty input skip the switch, so the method ends with no action.
            if (Res.Status == PromptStatus.OK)
            {
                switch (Res.StringResult.Substring(0, 1) ?? "")
                {
                    case "S":
                        PromptKeywordOptions OptKey1 = new PromptKeywordOptions("");
                        OptKey1.Message = "\n:Įterpti: ";
                        OptKey1.Keywords.Add("Po vieną");
                        OptKey1.Keywords.Add("Lange trinant esamas");
                        OptKey1.Keywords.Default = "Po vieną";
                        OptKey1.AllowNone = false;
                        OptKey1.AllowArbitraryInput = true;
                        PromptResult Res1 = acDocEd.GetKeywords(OptKey1);
                        if (Res1.Status == PromptStatus.OK)
                        {
                            switch (Res1.StringResult.Substring(0, 1) ?? "")
                            {
                                case "P":
                                    // OSMODE is read so it can be put back afterwards. 16384 is
                                    // added only when that bit is not already set, and it is
                                    // subtracted later only if this code added it: 35 becomes
                                    // 16419 and then 35 again, while a value already at or above
                                    // 16384 is left alone.
                                    int osmode = Convert.ToInt32(Application.GetSystemVariable("OSMODE"));
                                    bool osmodeChanged = false;
                                    if (osmode < 16384)
                                    {
                                        osmode += 16384; // running object snaps must be off
                                        Application.SetSystemVariable("OSMODE", osmode);
                                        osmodeChanged = true;
                                    }
                                    // SetSnap gets LTSCALE × 100 and true for the jig, so with
                                    // LTSCALE 5 the step is 500 units. Afterwards it is called
                                    // with 1 and false, not with the settings that were in effect
                                    // before.
                                    acCurDb.SetSnap(acCurDb.Ltscale * 100,true);
                                    InsertMyBlocksJig(Code, false, false);
                                    acCurDb.SetSnap(1, false);
                                    if (osmodeChanged)
                                    {
                                        osmode -= 16384;
                                        Application.SetSystemVariable("OSMODE", osmode);

                                    }

                                    break;
                                // Window mode: the user picks a rectangle, existing references of
                                // the block are removed, and fresh ones are inserted on a regular
                                // grid.
                                case "L":
                                    PromptPointOptions optPP = new PromptPointOptions("\nPirmas kertančio lango kampas: ");

                                    PromptPointResult answPP = acDocEd.GetPoint(optPP);
                                    if (answPP.Status != PromptStatus.OK) return;

                                    Point3d Pt1 = answPP.Value;
                                    PromptCornerOptions cornerOpt = new PromptCornerOptions("\nPriešingas kampas: ", Pt1);
                                    PromptPointResult res2 = acDocEd.GetCorner(cornerOpt);
                                    if (res2.Status != PromptStatus.OK) return;

                                    Point3d Pt2 = res2.Value;


                                    // The window corners are truncated to integers, and so is the
                                    // spacing of LTSCALE × 100, which is the same step as the snap
                                    // in the one-by-one branch; LTSCALE 0.5 gives a 50-unit grid.
                                    // GetGridPoints returns the positions to fill.
                                    List<(int x, int y)> GridPoints = GetGridPoints((int)Pt1.X, (int)Pt1.Y, (int)Pt2.X, (int)Pt2.Y, (int)(acCurDb.Ltscale * 100));

                                    // Erasing and inserting share one transaction, so the old
                                    // references disappear and the new ones appear in a single
                                    // commit.
                                    using (Transaction tr6 = acCurDb.TransactionManager.StartTransaction())
                                    {
                                        // The filter passes only block references whose name
                                        // equals Code.
                                        TypedValue[] acTpVal = new TypedValue[4];
                                        acTpVal.SetValue(new TypedValue(0, "INSERT"), 0);
                                        acTpVal.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 1);
                                        acTpVal.SetValue(new TypedValue(2, Code), 2);
                                        acTpVal.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                                        SelectionFilter acSeFi = new SelectionFilter(acTpVal);
                                        // SelectAll is not limited to the picked window, so every
                                        // matching reference it returns is erased, including those
                                        // outside the rectangle.
                                        PromptSelectionResult res1 = acDocEd.SelectAll(acSeFi);

                                        if (res1.Status == PromptStatus.OK)
                                        {
                                            foreach (SelectedObject item in res1.Value)
                                            {
                                                Entity ent = (Entity)tr6.GetObject(item.ObjectId, OpenMode.ForWrite);
                                                ent.Erase();
                                            }
                                        }

                                        foreach ((int x, int y) in GridPoints)
                                        {
                                            // Each grid point receives one new reference at Z 0
                                            // through InsertMyBlock, inside the same transaction.
                                            InsertMyBlock(Code, new Point3d(x, y, 0), tr6, acCurDb);

                                        }

                                        tr6.Commit();
                                    }

                                    break;

                            }
                        }

                        break;
                    // Writes coordinates into the attributes of the references of the Code block
                    // that the user picks.
                    case "K":

                        TypedValue[] acTpVal3 = new TypedValue[4];
                        acTpVal3.SetValue(new TypedValue(0, "INSERT"), 0);
                        acTpVal3.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 1);
                        acTpVal3.SetValue(new TypedValue(2, Code), 2);
                        acTpVal3.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);
                        SelectionFilter acSeFi3 = new SelectionFilter(acTpVal3);
                        PromptSelectionOptions optSel = new PromptSelectionOptions();
                        optSel.MessageForAdding = "\nParink koordinačių tinklo ašių sankirtas: ";
                        optSel.SingleOnly = false;
                        // The same name filter limits the user's selection, so the cast to
                        // BlockReference below holds for every selected item.
                        PromptSelectionResult res3 = acDocEd.GetSelection(optSel, acSeFi3);
                        if (res3.Status == PromptStatus.OK)
                        {


                            using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                            {
                                foreach (SelectedObject item in res3.Value)
                                {
                                    BlockReference br = (BlockReference)(tr.GetObject(item.ObjectId, OpenMode.ForWrite));
                                    // The X and Y tags are looked up separately and skipped when
                                    // absent, so a block that lacks one tag still gets the other.
                                    // The X tag receives the position's Y value and the Y tag its
                                    // X value, both formatted by AsString.
                                    AttributeReference ar = br.GetAttributeReference(tr, "X", OpenMode.ForWrite);
                                    if (ar != null)
                                    {
                                        ar.TextString = br.Position.Y.AsString();

                                    }
                                    AttributeReference ar1 = br.GetAttributeReference(tr, "Y", OpenMode.ForWrite);
                                    if (ar1 != null)
                                    {
                                        ar1.TextString = br.Position.X.AsString();

                                    }
                                }

                                tr.Commit();
                            }

                            // Regen redraws the display so the changed attribute text appears.
                            acDocEd.Regen();
                        }
                        break;

                    // Snap is set from LTSCALE × 500 and pline is queued to run after this method.
                    // Snap is not reset here, so it stays on while the frame is drawn and
                    // afterwards.
                    case "R":
                        //Mano
                        acCurDb.SetSnap(acCurDb.Ltscale * 500, true);
                        acDocument.SendStringToExecute("_.pline" + '\n', false, false, true);
                        break;
                    case "N":
                        //Mano
                        PromptPointOptions OptPoint1 = new PromptPointOptions("");
                        OptPoint1.Message = "\nRodyk tašką: ";
                        OptPoint1.AllowNone = true;
                        PromptPointResult res = acDocEd.GetPoint(OptPoint1);

                        // Cancel or an empty answer ends the method. Only an OK status goes on to
                        // place the text.
                        if (res.Status == PromptStatus.Cancel ||
                          res.Status == PromptStatus.None) return;

                        if (res.Status == PromptStatus.OK)
                        {
                            using (Transaction tr5 = acCurDb.TransactionManager.StartTransaction())
                            {
                                Point3d Pt = res.Value;
                                BlockTableRecord acBlkTblRec = acCurDb.GetCurrentSpace(tr5, OpenMode.ForWrite);
                                DBText acText6 = new DBText();
                                acText6.SetDatabaseDefaults();
                                acText6.Position = Pt;
                                // The text height is twice LTSCALE. The string comes from
                                // Nomenklatura, given the picked point and LTSCALE.
                                acText6.Height = acCurDb.Ltscale * 2;
                                acText6.TextString = Pt.Nomenklatura(acCurDb.Ltscale);
                                acBlkTblRec.AppendEntity(acText6);
                                tr5.AddNewlyCreatedDBObject(acText6, true);
                                tr5.Commit();
                            }
                        }
                        break;
                    // Places a north-arrow block after resetting the current drawing properties.
                    case "Š":
                        //Mano

                        using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                        {
                            // The current layer, color, linetype, linetype scale, lineweight,
                            // transparency and thickness are reset to layer 0 and ByLayer values
                            // (ACI 256 means ByLayer), so the arrow inserted next carries no
                            // leftover overrides. These settings remain in effect after the
                            // command.
                            acCurDb.Clayer = ((LayerTable)tr.GetObject(acCurDb.LayerTableId, OpenMode.ForRead))["0"];
                            acCurDb.Cecolor = Color.FromColorIndex(ColorMethod.ByAci, 256);
                            acCurDb.SetLinetype(tr, "ByLayer", true);
                            acCurDb.Celtscale = 1d;
                            acCurDb.Celweight = LineWeight.ByLayer;
                            acCurDb.Cetransparency = new Transparency(TransparencyMethod.ByLayer);
                            acCurDb.Thickness = 0;
                            // The block definition is copied or replaced from the template and
                            // committed before the jig starts, so the jig finds the current
                            // definition in the drawing.
                            acCurDb.CopyReplaceBlockFromTemplateDatabase(tr, "Siaures_rodykle");
                            tr.Commit();
                        }
                        InsertMyBlocksMovingRotatingJig("Siaures_rodykle", 1);

                        break;
                    case "V":
                        //Mano
                        Dlg_ActivityDetails VD = new Dlg_ActivityDetails();
                        // The modal dialog blocks this method until the user closes it.
                        Application.ShowModalWindow(Application.MainWindow.Handle, VD, true);

                        break;
                    case "A":
                        //Mano
                        using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                        {
                            // The open transaction is passed to the report dialog and committed
                            // only after the modal window closes, so changes the dialog makes
                            // through it are saved together. An exception before Commit disposes
                            // the transaction uncommitted, which rolls those changes back.
                            Dlg_Ataskaita vd_Ataskaita = new Dlg_Ataskaita(tr, acCurDb);
                            Application.ShowModalWindow(Application.MainWindow.Handle, vd_Ataskaita, true);
                            tr.Commit();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Starts a polyline or multiline command, or changes the width of one existing multiline.
        /// </summary>
        void DrawMultilinePolyline()
        {
            Document acDocument = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDocument.Database;
            Editor acDocEd = acDocument.Editor;

            PromptKeywordOptions OptKey = new PromptKeywordOptions("");
            OptKey.Message = "\nPasirink grafinio elemento tipą: ";
            OptKey.Keywords.Add("Polilinija");
            OptKey.Keywords.Add("Multilinija");
            OptKey.Keywords.Add("Keisk multilinijos plotį");
            OptKey.Keywords.Default = "Multilinija";
            OptKey.AllowNone = true;
            OptKey.AllowArbitraryInput = true;
            PromptResult Res = acDocEd.GetKeywords(OptKey);
            if (Res.Status == PromptStatus.OK)
            {
                switch (Res.StringResult.Substring(0, 1) ?? "")
                {
                    case "P":
                        // Both drawing branches queue a command and return at once, and the
                        // command runs after this method ends.
                        acDocument.SendStringToExecute("_.pline" + '\n', false, false, true);
                        return;
                    case "M":
                        acDocument.SendStringToExecute("_.ml" + '\n', false, false, true);
                        return;
                    case "K":
                        PromptDoubleOptions OptDouble = new PromptDoubleOptions("");
                        OptDouble.Message = "\nĮvesk multilinijos plotį, m: ";
                        // The default width equals LTSCALE, which gives a linetype scale factor of
                        // 1 below.
                        OptDouble.DefaultValue = acCurDb.Ltscale;
                        OptDouble.UseDefaultValue = true;
                        OptDouble.AllowNegative = false;
                        OptDouble.AllowZero = false;
                        OptDouble.AllowNone = true;

                        PromptDoubleResult Res1 = acDocEd.GetDouble(OptDouble);
                        // kofScale is the entered width divided by LTSCALE: width 2 with LTSCALE
                        // 0.5 gives a linetype scale of 4, while the multiline's own scale is set
                        // to the width itself, 2.
                        if (Res1.Status == PromptStatus.OK)
                        {
                            //Modifikuojam multiliniją
                            double kofScale = Res1.Value / acCurDb.Ltscale;
                            TypedValue[] acTpVal = new TypedValue[1];
                            acTpVal.SetValue(new TypedValue((int)DxfCode.Start, "MLINE"), 0);

                            SelectionFilter acSeFi = new SelectionFilter(acTpVal);
                            PromptSelectionOptions optSel = new PromptSelectionOptions();
                            optSel.MessageForAdding = "\nParink multiliniją: ";
                            // SingleOnly ends selection after one pick, so only the object at
                            // index 0 is changed. The MLINE filter makes the Mline cast below
                            // hold.
                            optSel.SingleOnly = true;

                            PromptSelectionResult res2 = acDocEd.GetSelection(optSel, acSeFi);
                            if (res2.Status == PromptStatus.OK)
                            {
                                using (Transaction tr = acCurDb.TransactionManager.StartTransaction())
                                {
                                    // The multiline is opened for write within this transaction,
                                    // and both scale changes are saved by a single commit.
                                    Mline ml = (Mline)(tr.GetObject(res2.Value[0].ObjectId, OpenMode.ForWrite));

                                    ml.LinetypeScale = kofScale;
                                    ml.Scale = Res1.Value;

                                    tr.Commit();
                                }           //Using
                            }               //Nebuvo selection
                        }                   //Res1.ok
                        break;
                }                           //switch key operator
            }                               //Res.ok
        }                                   //Sub
    }
} //MyDwgSubroutines
