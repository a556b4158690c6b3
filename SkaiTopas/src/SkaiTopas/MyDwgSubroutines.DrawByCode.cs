/*
 * Implements commands that let the user pick or draw entities of the active drawing that carry a
 * TIO_Row from the shared MyCommands.DataSet, then edit their properties, restyle their layers and
 * linetypes, or reshape polylines. The editing path prompts for an entity and finds its row with
 * GetTIOrow. It then checks the row's Geometrinis_elementas against the entity's runtime class, or
 * maps a picked block reference to its linked entity, and opens a modal dialog inside the same
 * transaction. Draw_TIO_entity looks up a row by code, commits SetEnvironment, and then dispatches
 * on geometry and on the MyCommands.DrawingMode flag that DrawingMode_Draw and DrawingMode_Change
 * set. The layer commands walk model space and purge unused layers before committing.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Data;

using AcadAppServices = Autodesk.AutoCAD.ApplicationServices;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        /// <summary>
        /// Prompts for one polyline and reads its TIO_Row. When the polyline has no row, it builds
        /// a new TIO_Row in memory: Polilinija geometry and four TIOS_Row properties whose
        /// classifier lists are filled from the classifier table. When a row already exists, it
        /// only writes a message. The transaction is committed whatever the prompt result.
        /// </summary>
        public void KitoITLOsavybes()
        {
            AcadAppServices.Document doc = AcadAppServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // The transaction is opened before prompting so that GetTIOrow can read the picked
            // entity. It is committed even when the prompt is cancelled, because the commit sits
            // outside the status check.
            using (Transaction TransAction = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions prio = new PromptEntityOptions("\nParink inžinerinio tinklo linijinį EO, kurio savybes keisi: ");
                // With AllowNone, pressing Enter ends the prompt with a non-OK status. Only an OK
                // status reaches the row lookup below.
                prio.AllowNone = true;
                prio.SetRejectMessage("\nKlaida! Parink polilinijas!");
                // Passing false means classes derived from Polyline are accepted too, not just an
                // exact Polyline.
                prio.AddAllowedClass(typeof(Polyline), false);
                string StrOut = "";
                PromptEntityResult res1 = ed.GetEntity(prio);
                if (res1.Status == PromptStatus.OK)
                {
                    // A null result, meaning the entity has no matching row, is the only case that
                    // builds a default row.
                    SkaiTopasDataSet.TIO_Row orow1 = res1.ObjectId.GetTIOrow(TransAction);
                    if (orow1 == null)
                    {
                        orow1 = new SkaiTopasDataSet.TIO_Row();
                        orow1.Geometrinis_elementas = SkaiTopasDataSet.GeometrinisElementas.Polilinija;
                        // The names listed here match the Pavadinimas of the four TIOS_Row objects
                        // added below, in the same order.
                        orow1.SavybiuSarasas = new List<string>() { "Medziaga", "Diam_isor", "Diam_vid", "Pavad" };
                        orow1.Apibudinimas = "Kitas inžinerinio tinklo linijinis objektas";
                        orow1.Savybes = new List<SkaiTopasDataSet.TIOS_Row>();
                        SkaiTopasDataSet.TIOS_Row srow1 = new SkaiTopasDataSet.TIOS_Row();
                        srow1.Pavadinimas = "Medziaga";
                        srow1.Apibudinimas = "Medžiaga";
                        srow1.TikSkaitymui = false;
                        srow1.Klasifikatorius = "INZINERINIO_OBJEKTO_MEDZIAGA";
                        srow1.Klasifikatoriai = new List<SkaiTopasDataSet.Klasifikatoriai_Row>();
                        srow1.KlasifikatoriausReiksmes = new HashSet<string>();
                        // Each pass walks the whole classifier table. Only rows whose
                        // Klasifikatorius equals the property's classifier go into
                        // Klasifikatoriai, while the HashSet collapses duplicate Reiksme values.
                        // For example, two rows both holding the value "A" leave one "A" in the
                        // set.
                        foreach (SkaiTopasDataSet.Klasifikatoriai_Row krow1 in MyCommands.DataSet.Klasifikatoriai.Klasifikatoriai_Rows)
                        {
                            if (krow1.Klasifikatorius == srow1.Klasifikatorius)
                            {
                                srow1.Klasifikatoriai.Add(krow1);
                            }
                            srow1.KlasifikatoriausReiksmes.Add(krow1.Reiksme); //visiems sąrašo elementams
                        }
                        // The first property is the only one flagged to have to match its
                        // classifier; both diameter properties set this flag to false.
                        srow1.TuriAtitiktiKlasifikatoriu = true;
                        orow1.Savybes.Add(srow1);

                        // srow1 is rebound to a fresh object here, and the previous property stays
                        // in orow1.Savybes.
                        srow1 = new SkaiTopasDataSet.TIOS_Row();
                        srow1.Pavadinimas = "Diam_isor";
                        srow1.Apibudinimas = "Išorinis diametras, mm";
                        srow1.TikSkaitymui = false;
                        srow1.Klasifikatorius = "DIAMETRAS_ISORINIS";
                        srow1.Klasifikatoriai = new List<SkaiTopasDataSet.Klasifikatoriai_Row>();
                        srow1.KlasifikatoriausReiksmes = new HashSet<string>();
                        foreach (SkaiTopasDataSet.Klasifikatoriai_Row krow1 in MyCommands.DataSet.Klasifikatoriai.Klasifikatoriai_Rows)
                        {
                            if (krow1.Klasifikatorius == srow1.Klasifikatorius)
                            {
                                srow1.Klasifikatoriai.Add(krow1);
                            }
                            srow1.KlasifikatoriausReiksmes.Add(krow1.Reiksme); //visiems sąrašo elementams
                        }
                        srow1.TuriAtitiktiKlasifikatoriu = false;
                        orow1.Savybes.Add(srow1);

                        srow1 = new SkaiTopasDataSet.TIOS_Row();
                        srow1.Pavadinimas = "Diam_vid";
                        srow1.Apibudinimas = "Vidinis diametras, mm";
                        srow1.TikSkaitymui = false;
                        srow1.Klasifikatorius = "DIAMETRAS_VIDINIS";
                        srow1.Klasifikatoriai = new List<SkaiTopasDataSet.Klasifikatoriai_Row>();
                        srow1.KlasifikatoriausReiksmes = new HashSet<string>();
                        foreach (SkaiTopasDataSet.Klasifikatoriai_Row krow1 in MyCommands.DataSet.Klasifikatoriai.Klasifikatoriai_Rows)
                        {
                            if (krow1.Klasifikatorius == srow1.Klasifikatorius)
                            {
                                srow1.Klasifikatoriai.Add(krow1);
                            }
                            srow1.KlasifikatoriausReiksmes.Add(krow1.Reiksme); //visiems sąrašo elementams
                        }
                        srow1.TuriAtitiktiKlasifikatoriu = false;
                        orow1.Savybes.Add(srow1);

                        srow1 = new SkaiTopasDataSet.TIOS_Row();
                        srow1.Pavadinimas = "Pavad";
                        srow1.Apibudinimas = "Pavadinimas";
                        srow1.TikSkaitymui = false;
                        // The name property gets an empty classifier and an empty Klasifikatoriai
                        // list. It never fills KlasifikatoriausReiksmes or
                        // TuriAtitiktiKlasifikatoriu, so those keep whatever TIOS_Row gives them
                        // by default.
                        srow1.Klasifikatorius = "";
                        srow1.Klasifikatoriai = new List<SkaiTopasDataSet.Klasifikatoriai_Row>();
                        orow1.Savybes.Add(srow1);
                    }
                    else
                    {
                        // An entity that already has a row is left unchanged; only this message is
                        // shown.
                        StrOut = "Parinktas EO yra numatytas GKTR2023";
                        ed.WriteMessage("\n" + StrOut + "! ");
                    }
                }
                TransAction.Commit();
            }
        }

        /// <summary>
        /// Prompts for a block reference, hatch, polyline or multiline and finds its TIO_Row. It
        /// resolves which entity should be edited according to the row's geometry, highlights that
        /// entity and opens either the card dialog or the properties dialog. The dialog receives
        /// acTrans, and the commit happens only after the modal dialog closes.
        /// </summary>
        public void CreateEditObjectData()
        {
            // Get the current document and database
            AcadAppServices.Document acDoc = AcadAppServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            // Get the current document editor
            Editor acDocEd = acDoc.Editor;


            // Start a transaction
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                PromptEntityOptions prio = new PromptEntityOptions("\nParink EO, kurio savybes keisi: ");
                prio.AllowNone = true;
                prio.SetRejectMessage("\nKlaida! Parink blokus, brūkšniavimus, polilinijas arba multilinijas!");
                prio.AddAllowedClass(typeof(BlockReference), false);
                prio.AddAllowedClass(typeof(Hatch), false);
                prio.AddAllowedClass(typeof(Polyline), false);
                prio.AddAllowedClass(typeof(Mline), false);
                string StrOut = "";
                // SelObjID stays Null unless a switch branch accepts the entity. The later null
                // check relies on that to detect that nothing was resolved.
                ObjectId SelObjID = ObjectId.Null;
                SkaiTopasDataSet.TIO_Row orow1 = null;
                PromptEntityResult res2 = acDocEd.GetEntity(prio);
                if (res2.Status == PromptStatus.OK)
                {
                    // IsKortele is set only in the Taskas branch, so only point objects can open
                    // the card dialog; every other case uses the properties dialog.
                    bool IsKortele = false;
                    // nIDpoints is passed by ref to whichever dialog is opened.
                    IdPointsAnnotations nIDpoints = new IdPointsAnnotations();
                    if (res2.ObjectId != ObjectId.Null)
                    {
                        ObjectId selectedID = res2.ObjectId;
                        orow1 = selectedID.GetTIOrow(acTrans);
                        if (orow1 != null)
                        {
                            // A row with an empty property list has nothing to edit, so it gets a
                            // message instead of a dialog.
                            if (orow1.SavybiuSarasas.Count > 0)
                            {
                                // Maps the row's geometry to the entity class it must have. A
                                // geometry value with no case here leaves SelObjID Null and StrOut
                                // empty, so the "no linked EO" message is shown.
                                switch (orow1.Geometrinis_elementas)
                                {
                                    case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                                        {
                                            // The class is compared by its runtime name, which
                                            // works from the ObjectId without opening the object.
                                            if (selectedID.ObjectClass.Name == "AcDbBlockReference")
                                            {
                                                SelObjID = selectedID;
                                                IsKortele = orow1.IsKortele;
                                            }
                                            else
                                            {
                                                StrOut = "Pagal EO kodą turi būti parinktas blokas";
                                            }
                                            break;
                                        }
                                    case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                                        {
                                            if (selectedID.ObjectClass.Name == "AcDbBlockReference")
                                            {
                                                // For a line geometry, a picked block reference is
                                                // not edited itself. GetEntityIdByIdBlockRefId
                                                // supplies the entity linked to it, and if that
                                                // yields Null the later check reports that the block
                                                // has no linked EO.
                                                SelObjID = selectedID.GetEntityIdByIdBlockRefId(acTrans);
                                            }
                                            else
                                            {
                                                if (selectedID.ObjectClass.Name == "AcDbPolyline")
                                                {
                                                    SelObjID = selectedID;
                                                }
                                                else
                                                {
                                                    StrOut = "Pagal EO kodą turi būti parinkta polilinija";
                                                }
                                            }
                                            break;
                                        }
                                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                                        {
                                            if (selectedID.ObjectClass.Name == "AcDbBlockReference")
                                            {
                                                SelObjID = selectedID.GetEntityIdByIdBlockRefId(acTrans);
                                            }
                                            else
                                            {
                                                // This case accepts either a lightweight polyline or
                                                // a multiline picked directly.
                                                if (selectedID.ObjectClass.Name == "AcDbPolyline" || selectedID.ObjectClass.Name == "AcDbMline")
                                                {
                                                    SelObjID = selectedID;
                                                }
                                                else
                                                {
                                                    StrOut = "Pagal EO kodą turi būti parinkta polilinija arba multilinija";
                                                }
                                            }
                                            break;
                                        }
                                    case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                                        {
                                            if (selectedID.ObjectClass.Name == "AcDbBlockReference")
                                            {
                                                SelObjID = selectedID.GetEntityIdByIdBlockRefId(acTrans);
                                            }
                                            else
                                            {
                                                // For area geometry, only a hatch picked directly is
                                                // accepted.
                                                if (selectedID.ObjectClass.Name == "AcDbHatch")
                                                {
                                                    SelObjID = selectedID;
                                                }
                                                else
                                                {
                                                    StrOut = "Pagal EO kodą turi būti parinktas brūkšniavimas";
                                                }
                                            }
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                StrOut = "EO neturi numatytų savybių";
                            }
                        }
                        else
                        {
                            StrOut = "Parinktas EO neatitinka EDR turinio";
                        }
                    }
                    // The single & evaluates both sides but gives the same result as && here. The
                    // message is set only when no earlier message exists. For example, a Taskas
                    // row picked on a polyline already has a class-mismatch message, so that
                    // message is the one shown.
                    if (SelObjID.IsNull & StrOut.Length == 0)
                    {
                        StrOut = "Parinktas ID taškas neturi su juo susietų EO";
                    }
                    if (StrOut.Length > 0)
                    {
                        acDocEd.WriteMessage("\n" + StrOut + "! ");
                    }
                    else
                    {
                        // The entity is highlighted and the screen refreshed so the user sees
                        // which entity the dialog edits, which may differ from the picked block
                        // reference. It is unhighlighted only after the modal dialog returns.
                        Entity SelEnt = (Entity)acTrans.GetObject(SelObjID, OpenMode.ForRead);
                        SelEnt.Highlight();
                        acDocEd.UpdateScreen();
                        if (IsKortele)
                        {
                            var dlg = new Dialogs.Card.Dlg_Kortele(SelObjID, orow1, acTrans, acCurDb, ref nIDpoints);
                            // ShowModalWindow blocks until the dialog closes, so the Unhighlight
                            // and the commit below run afterwards.
                            AcadAppServices.Core.Application.ShowModalWindow(AcadAppServices.Core.Application.MainWindow.Handle, dlg, true);
                        }
                        else
                        {
                            var dlg = new Dialogs.SpatialObject.Dlg_TIOproperties(SelObjID, orow1, res2.PickedPoint, acTrans, ref nIDpoints);
                            AcadAppServices.Core.Application.ShowModalWindow(AcadAppServices.Core.Application.MainWindow.Handle, dlg, true);
                        }
                        SelEnt.Unhighlight();
                    }
                }
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Does the same geometry check and dialog choice as the prompting overload, but for an
        /// entity, pick point, transaction and row supplied by the caller. It neither highlights
        /// nor commits; the caller owns acTrans and must commit or abort it. A failed check writes
        /// a message and returns before any dialog opens.
        /// </summary>
        public void CreateEditObjectData(ObjectId SelObjID, Point3d PickedPoint, Transaction acTrans, SkaiTopasDataSet.TIO_Row orow)
        {
            // Get the current document and database
            AcadAppServices.Document acDoc = AcadAppServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;

            // Get the current document editor
            Editor acDocEd = acDoc.Editor;
            string StrOut = "";
            ObjectId ChangeSelObjID = ObjectId.Null;
            IdPointsAnnotations nIDpoints = new IdPointsAnnotations();

            bool IsKortele = false;
            // A Null SelObjID skips the checks, leaving ChangeSelObjID Null and StrOut empty,
            // which produces the "no linked EO" message.
            if (SelObjID != ObjectId.Null)
            {
                if (orow.SavybiuSarasas.Count > 0)
                {
                    // Clears the editor's implied (pickfirst) selection before resolving the
                    // entity. This happens only when the row has properties.
                    acDocEd.SetImpliedSelection(new ObjectId[] { });
                    switch (orow.Geometrinis_elementas)
                    {
                        case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                            {
                                if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                                {
                                    ChangeSelObjID = SelObjID;
                                    IsKortele = orow.IsKortele;
                                }
                                else
                                {
                                    StrOut = "Pagal EO kodą turi būti parinktas blokas";
                                }
                                break;
                            }
                        case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                            {
                                if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                                {
                                    ChangeSelObjID = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                                }
                                else
                                {
                                    if (SelObjID.ObjectClass.Name == "AcDbPolyline")
                                    {
                                        ChangeSelObjID = SelObjID;
                                    }
                                    else
                                    {
                                        StrOut = "Pagal EO kodą turi būti parinkta polilinija";
                                    }
                                }
                                break;
                            }
                        case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                            {
                                if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                                {
                                    ChangeSelObjID = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                                }
                                else
                                {
                                    if (SelObjID.ObjectClass.Name == "AcDbPolyline" || SelObjID.ObjectClass.Name == "AcDbMline")
                                    {
                                        ChangeSelObjID = SelObjID;
                                    }
                                    else
                                    {
                                        StrOut = "Pagal EO kodą turi būti parinkta polilinija arba multilinija";
                                    }
                                }
                                break;
                            }
                        case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                            {
                                if (SelObjID.ObjectClass.Name == "AcDbBlockReference")
                                {
                                    ChangeSelObjID = SelObjID.GetEntityIdByIdBlockRefId(acTrans);
                                }
                                else
                                {
                                    if (SelObjID.ObjectClass.Name == "AcDbHatch")
                                    {
                                        ChangeSelObjID = SelObjID;
                                    }
                                    else
                                    {
                                        StrOut = "Pagal EO kodą turi būti parinktas brūkšniavimas";
                                    }
                                }
                                break;
                            }
                    }
                }
                else
                {
                    StrOut = "EO neturi numatytų savybių";
                }
            }

            // As in the prompting overload, this message is used only when no class-mismatch or
            // empty-properties message was set first.
            if (ChangeSelObjID.IsNull & StrOut.Length == 0)
            {
                StrOut = "Parinktas ID taškas neturi su juo susietų EO";
            }
            if (StrOut.Length > 0)
            {
                acDocEd.WriteMessage("\n" + StrOut + "! ");
                // Returning here opens no dialog and leaves the caller's transaction untouched.
                return;
            }

            if (IsKortele)
            {
                var dlg = new Dialogs.Card.Dlg_Kortele(ChangeSelObjID, orow, acTrans, acCurDb, ref nIDpoints);
                AcadAppServices.Core.Application.ShowModalWindow(AcadAppServices.Core.Application.MainWindow.Handle, dlg, true);
            }
            else
            {
                var dlg = new Dialogs.SpatialObject.Dlg_TIOproperties(ChangeSelObjID, orow, PickedPoint, acTrans, ref nIDpoints);
                AcadAppServices.Core.Application.ShowModalWindow(AcadAppServices.Core.Application.MainWindow.Handle, dlg, true);
            }
        }

        /// <summary>
        /// Looks up the row for Code; an unknown code does nothing at all. For a known code it
        /// first commits SetEnvironment for that row in its own transaction. It then chooses a
        /// drawing routine by geometry, and by MyCommands.DrawingMode for point, line and area
        /// rows: true draws new objects and false changes existing ones.
        /// </summary>
        public void Draw_TIO_entity(string Code)
        {
            SkaiTopasDataSet.TIO_Row TIOrow = MyCommands.DataSet.TIO.FindByKodas(Code);
            if (TIOrow != null)
            {
                AcadAppServices.Document acDoc = AcadAppServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = acDoc.Database;
                Editor acDocEd = acDoc.Editor;

                // Start a transaction
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // This runs in its own committed transaction before any dispatch. Commands
                    // queued with SendStringToExecute run only after this method returns, so
                    // anything SetEnvironment writes must already be committed by then.
                    acCurDb.SetEnvironment(acTrans, TIOrow);
                    acTrans.Commit();
                }

                switch (TIOrow.Geometrinis_elementas)
                {
                    case SkaiTopasDataSet.GeometrinisElementas.Taskas:
                        {
                            // DrawingMode is set to true by DrawingMode_Draw and to false by
                            // DrawingMode_Change.
                            if (MyCommands.DrawingMode == true)
                            {
                                // The nine codes are compared as exact strings; any other point
                                // code falls through to the later branches.
                                if (Code == "3155" || Code == "3255" || Code == "3355" || Code == "3455" || Code == "3555" || Code == "3655" || Code == "3755" || Code == "3855" || Code == "3955")
                                {
                                    // ElektrosTinkloTesinio arba ElektrosTinkloTesinioTranzito atramos piešimas/perkėlimas
                                    this.Insert3x55Blocks(Code);
                                }
                                else if (Code == "2241") //Vilkimo kolonėlės piešimas
                                {
                                    this.InsertMyBlocksMovingRotatingJig(Code);
                                }
                                else if (Code == "2131") //Medžių piešimas
                                {
                                    // SetZ is false only when the prompt returns OK with a keyword
                                    // other than "Taip". A cancel or any other status keeps it
                                    // true.
                                    bool SetZ = true;
                                    PromptKeywordOptions pko = new PromptKeywordOptions("\nAr užpildyti atributą „Altitude“ koordinatės Z reikšmėmis? ");
                                    pko.AllowNone = true;
                                    pko.Keywords.Add("Taip");
                                    pko.Keywords.Add("Ne");
                                    pko.Keywords.Default = "Taip";
                                    PromptResult pr = acDocEd.GetKeywords(pko);
                                    if (pr.Status == PromptStatus.OK)
                                    {
                                        if (pr.StringResult == "Taip")
                                        {
                                            SetZ = true;
                                        }
                                        else
                                        {
                                            SetZ = false;
                                        }
                                    }
                                    // The other point codes pass false for both flags.
                                    this.InsertMyBlocksJig(Code, SetZ, false);
                                }
                                else
                                {
                                    this.InsertMyBlocksJig(Code, false, false);
                                }
                            }
                            else
                            {
                                // In change mode, every point code goes to PointObjectReplace with
                                // the whole row, whatever its code.
                                this.PointObjectReplace(TIOrow);
                            }
                            break;
                        }
                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstas:
                        {
                            // This geometry ignores DrawingMode and always calls
                            // DrawCoordinateGrid.
                            this.DrawCoordinateGrid(Code); //Koordinačių tinkliuko nupiešimas
                            break;
                        }
                    case SkaiTopasDataSet.GeometrinisElementas.Polilinija:
                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaTekstas:
                        {
                            if (MyCommands.DrawingMode == true)
                            {
                                // These nine codes, again matched as exact strings, are the only
                                // line codes routed to DrawChamber.
                                if (Code == "3152" || Code == "3252" || Code == "3352" || Code == "3452" || Code == "3552" || Code == "3652" || Code == "3752" || Code == "3852" || Code == "3952")
                                {
                                    // ElektrosTinkloTesinio arba ElektrosTinkloTesinioTranzito talpos (polilinijos) piešimas
                                    this.DrawChamber();
                                }
                                else if (Code == "2121" || Code == "2122") // Medžio arba krūmo kontūro piešimas
                                {
                                    this.DrawContour();
                                }
                                else
                                {
                                    // SendStringToExecute queues PLINE to run after the current
                                    // command ends and echoes it on the command line. The "_."
                                    // prefix requests the built-in English command name even if
                                    // PLINE is redefined or localized.
                                    acDoc.SendStringToExecute("_.pline\n", false, false, true);
                                }
                            }
                            else
                            {
                                // Both line geometries share LineObjectChange in change mode.
                                this.LineObjectChange(TIOrow);
                            }
                            break;
                        }
                    case SkaiTopasDataSet.GeometrinisElementas.PolilinijaMultilinija:
                        {
                            if (MyCommands.DrawingMode == true)
                            {
                                // In draw mode this geometry always uses DrawMultilinePolyline,
                                // whatever the code.
                                this.DrawMultilinePolyline();
                            }
                            else
                            {
                                this.LineObjectChange(TIOrow);
                            }
                            break;
                        }
                    case SkaiTopasDataSet.GeometrinisElementas.Plotas:
                        {
                            if (MyCommands.DrawingMode == true)
                            {
                                // The queued STK3_HATCH command runs only after this method
                                // returns. Code therefore reaches it through the HatchCode field
                                // rather than as an argument, and the field must be set before
                                // queuing.
                                this.HatchCode = Code;
                                acDoc.SendStringToExecute("STK3_HATCH\n", false, false, true);
                            }
                            else
                            {
                                this.AreaObjectChange(TIOrow);
                            }
                            break;
                        }
                    case SkaiTopasDataSet.GeometrinisElementas.Tekstas:
                        {

                            // Text rows ignore DrawingMode and always queue STK3_DTEXT.
                            acDoc.SendStringToExecute("STK3_DTEXT\n", false, false, true);
                            break;
                        }
                    case SkaiTopasDataSet.GeometrinisElementas.TaskasPolilinijaTekstasLentele:
                        {
                            // This geometry also ignores DrawingMode and passes the code to
                            // InsertXYBlocks.
                            this.InsertXYBlocks(Code); ; //Koordinačių tinkliuko nupiešimas
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Asks whether layer properties should be reset to defaults. It then gives every
        /// model-space entity that has a TIO_Row a layer and a linetype, both named by the row's
        /// Kodas, and purges unused layers. For example, an entity whose row has Kodas "2131" ends
        /// up on layer "2131" with linetype "2131". The final message reports how many entities
        /// were updated.
        /// </summary>
        public void AssignLayerAndLinetypeByCode()
        {
            AcadAppServices.Document acDoc = AcadAppServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            PromptKeywordOptions pko1 = new PromptKeywordOptions("\nAr atstatyti sluoksnių savybes numatytomis reikšmėmis? ");
            pko1.Keywords.Add("Taip");
            pko1.Keywords.Add("Ne");
            pko1.Keywords.Default = "Ne";
            // RestorSet becomes true only on an OK result of "Taip"; any other outcome keeps layer
            // properties as they are.
            pko1.AllowNone = false;
            int Counter = 0;
            bool RestorSet = false;

            PromptResult pr1 = acDocEd.GetKeywords(pko1);
            if (pr1.Status == PromptStatus.OK)
            {
                if (pr1.StringResult == "Taip")
                {
                    RestorSet = true;
                }
            }

            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Only model space is walked; entities in paper space or inside block definitions
                // are not touched.
                foreach (ObjectId Kurio in acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord)
                {
                    SkaiTopasDataSet.TIO_Row orow1 = Kurio.GetTIOrow(acTrans);
                    if (orow1 != null)
                    {
                        // The entity is opened for write only after a row is found, so entities
                        // without a row stay read-only.
                        Entity acEntSel = acTrans.GetObject(Kurio, OpenMode.ForWrite) as Entity;

                        // SetLayer runs once for each matched entity, even when many entities
                        // share a code. The Kodas serves as both the layer name and the layer's
                        // linetype, and RestorSet is passed through as the reset flag.
                        acCurDb.SetLayer(acTrans, orow1.Kodas, orow1.Spalva, orow1.Kodas, orow1.Storis, orow1.Pavadinimas, false, RestorSet);

                        acCurDb.SetLinetype(acTrans, orow1.Kodas, false);

                        // Assigning a layer or linetype name that does not exist in the drawing
                        // fails, so both are created through SetLayer and SetLinetype first.
                        acEntSel.Layer = orow1.Kodas;
                        acEntSel.Linetype = orow1.Kodas;
                        Counter++;
                    }
                }
                // The purge runs after reassignment, inside the same transaction, so layers left
                // empty by the moves can be removed before the commit.
                acCurDb.PurgeUnUsedLayers(acTrans);
                acTrans.Commit();
            }
            acDocEd.WriteMessage("\nEO, kuriems sluoksniai ir linijos tipai nustatyti pagal jų kodus: " + Counter.ToString() + " vnt. ");
        }

        /// <summary>
        /// Works like AssignLayerAndLinetypeByCode, but takes the layer from the row's group found
        /// by GrupesID, with no reset prompt. Entities with the same group share one layer named by
        /// the group's Pavadinimas. Each entity still gets its own code's linetype. Entities whose
        /// group is not found are skipped and not counted.
        /// </summary>
        public void AssignLayerByGroupAndLinetypeByCode()
        {
            AcadAppServices.Document acDoc = AcadAppServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            int Counter = 0;
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                foreach (ObjectId Kurio in acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord)
                {
                    SkaiTopasDataSet.TIO_Row orow1 = Kurio.GetTIOrow(acTrans);
                    if (orow1 != null)
                    {
                        SkaiTopasDataSet.TIOG_Row grow1 = MyCommands.DataSet.TIOG.FindByID(orow1.GrupesID);
                        if (grow1 != null)
                        {
                            Entity acEntSel = acTrans.GetObject(Kurio, OpenMode.ForWrite) as Entity;

                            // The layer's own linetype is "continuous", while each entity's
                            // linetype is set directly from its code, so entities on one group
                            // layer can show different linetypes.
                            acCurDb.SetLayer(acTrans, grow1.Pavadinimas, grow1.Spalva, "continuous", orow1.Storis, grow1.Apibudinimas, false, false);

                            acCurDb.SetLinetype(acTrans, orow1.Kodas, false);

                            acEntSel.Layer = grow1.Pavadinimas;
                            acEntSel.Linetype = orow1.Kodas;
                            Counter++;
                        }
                    }
                }
                acCurDb.PurgeUnUsedLayers(acTrans);
                acTrans.Commit();
            }
            acDocEd.WriteMessage("\nEO, kuriems sluoksniai nustatyti pagal jų grupes, o linijos tipai pagal jų kodus: " + Counter.ToString() + " vnt. ");
        }

        public void LayoutFromTemplate()
        {
            AcadAppServices.Document acDoc = AcadAppServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;

            // Queues the LAYOUT command with its "t" option, so the user continues in the
            // command's own template prompts after this method returns.
            acDoc.SendStringToExecute("_.layout\nt\n", false, false, true);
        }

        public void DrawingMode_Draw()
        {
            // Makes the later Draw_TIO_entity calls draw new objects.
            MyCommands.DrawingMode = true;
        }

        public void DrawingMode_Change()
        {
            // Makes the later Draw_TIO_entity calls change existing objects instead of drawing new
            // ones.
            MyCommands.DrawingMode = false;
        }

        /// <summary>
        /// Writes interpolated height labels every 0.5 m between a base elevation point and the
        /// other selected points (see TI).
        /// </summary>
        public void Interpolate05()
        {
            TI(0.5);
        }

        public void Interpolate025()
        {
            // Same as Interpolate05, but with a 0.25 m step passed to TI.
            TI(0.25);
        }

        /// <summary>
        /// Lets the user select lightweight polylines and passes each one to ToFitPolyline together
        /// with the current space. It commits once for all of them and reports how many were
        /// processed.
        /// </summary>
        public void FitPolyline()
        {
            AcadAppServices.Document acDoc = AcadAppServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDocEd = acDoc.Editor;
            TypedValue[] values = new TypedValue[1];
            // The DXF name "LWPOLYLINE" matches only lightweight polylines (the Polyline class).
            // Old-style 2D and 3D polylines, whose DXF name is "POLYLINE", are filtered out.
            values.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 0);
            var filter = new SelectionFilter(values);
            PromptSelectionOptions pr1 = new PromptSelectionOptions();
            // Typing _ALL at this prompt selects every object, and the filter still keeps only
            // LWPOLYLINE entities.
            pr1.MessageForAdding = "\nParink polilinijas gludinimui lankais (įvesk _ALL visoms): ";
            PromptSelectionResult rs = acDocEd.GetSelection(pr1, filter);
            int Counter = 0;

            if (rs.Status == PromptStatus.OK)
            {
                using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                {
                    // The current space is opened for write once, outside the loop, and the same
                    // record is handed to ToFitPolyline for every polyline.
                    BlockTableRecord acBlkTblRec = acCurDb.GetCurrentSpace(acTrans, OpenMode.ForWrite);
                    foreach (SelectedObject acSSOBj in rs.Value)
                    {
                        // The selection filter is what makes this cast match; every selected
                        // object is a lightweight polyline.
                        Polyline acEnt = acTrans.GetObject(acSSOBj.ObjectId, OpenMode.ForWrite) as Polyline;
                        acEnt.ToFitPolyline(acTrans, acBlkTblRec);
                        // Counter counts each selected polyline that was passed on, not a result
                        // returned by ToFitPolyline.
                        Counter++;
                    }
                    acTrans.Commit();
                }
                // The count is reported only when the selection succeeded; a cancelled selection
                // prints nothing.
                acDocEd.WriteMessage("\nPolilinijų, kurios nugludintos lankais: " + Counter.ToString() + " vnt.");
            }
        }
    }
}
