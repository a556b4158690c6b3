/*
 * Holds the plugin's interactive drawing-edit routines: each one takes the active document's
 * database and editor, asks the user for objects, points or values, and makes its changes in a
 * single transaction that it commits before reporting a count. Routines that work on coded objects
 * look up the object's TIO row with GetTIOrow and build a TIOentity from it, handing it a freshly
 * made IdPointsAnnotations by ref, so ID points are found and changed through that entity rather
 * than directly. HatchByCode reads the shared HatchCode field and the HPBACKGROUNDCOLOR value that
 * HatchBackgroundColor writes. Point prompts with AllowNone end their loops on Enter.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Clipper2Lib;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        /// <summary>
        /// Sets HPBACKGROUNDCOLOR, the background colour of the area hatches drawn after it, to an
        /// ACI number or "." (no background). The choice is kept in the user settings and offered
        /// as the default next time.
        /// </summary>
        public void HatchBackgroundColor()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // The last accepted value comes from the user settings; when nothing has been saved
            // yet, "." (no background) is offered instead.
            string issaugota = Properties.Settings.Default.SavedHpBackgroundColor;
            if (string.IsNullOrEmpty(issaugota)) { issaugota = "."; }
            PromptStringOptions pso = new PromptStringOptions("\nĮvesk plotų fono spalvos numerį (1–255) arba „.“ – be fono <" + issaugota + ">: ");
            // With spaces not allowed, the space bar ends input just as Enter does.
            pso.AllowSpaces = false;
            PromptResult pr = ed.GetString(pso);
            if (pr.Status == PromptStatus.OK)
            {
                // An empty answer (just Enter) takes the offered default, so that value is checked
                // and saved again like a typed one.
                string spalva = pr.StringResult.Length == 0 ? issaugota : pr.StringResult;
                // Only "." or a whole number from 1 to 255 passes; for example "0", "256" or "red"
                // print the error and return before the variable or the settings are touched.
                if (spalva != "." && !(short.TryParse(spalva, out short aci) && aci >= 1 && aci <= 255))
                {
                    ed.WriteMessage("\nKlaida! Spalvos numeris turi būti nuo 1 iki 255. ");
                    return;
                }
                // The system variables are read as a whole, changed in one field and written back,
                // so the other values are kept as they were.
                CADSystemVariables sv = db.GetSystemVariables();
                sv.Hpbackgroundcolor = spalva;
                db.SetSystemVariables(sv);
                // The setting is saved only after the variable is set, so the default offered next
                // time is always the last value that was applied.
                Properties.Settings.Default.SavedHpBackgroundColor = spalva;
                Properties.Settings.Default.Save();
                ed.WriteMessage("\nPlotų fono spalva: " + (spalva == "." ? "be fono" : spalva) + ". ");
            }
        }

        /// <summary>
        /// Turns each picked text, multiline text or block attribute by 180° about its own
        /// justification point, until Enter. Texts inside block definitions are left alone.
        /// </summary>
        public void Rotate180()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Counts only the objects actually turned, not every pick.
            int pasukta = 0;
            // One transaction spans the whole pick loop, so all rotations are committed together
            // after Enter.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                PromptNestedEntityOptions opts = new PromptNestedEntityOptions("\nParink tekstą arba bloko atributą, kurį pasuksi 180° (Enter – baigti): ");
                opts.AllowNone = true;
                // A nested pick is used so that an attribute inside a block reference can be
                // picked on its own.
                PromptNestedEntityResult res = ed.GetNestedEntity(opts);
                while (res.Status == PromptStatus.OK)
                {
                    // Opened for read first; the object is reopened for write only after it passes
                    // the type and owner test.
                    Entity ent = (Entity)trans.GetObject(res.ObjectId, OpenMode.ForRead);
                    string dxfName = res.ObjectId.ObjectClass.DxfName;
                    // Attributes are always accepted; TEXT and MTEXT only when their owner is a
                    // layout (model or paper space), so a text picked inside a block reference
                    // belongs to a block definition and is skipped without being counted.
                    if (dxfName == "ATTRIB" || ((dxfName == "TEXT" || dxfName == "MTEXT") && ((BlockTableRecord)trans.GetObject(ent.OwnerId, OpenMode.ForRead)).IsLayout))
                    {
                        ent = (Entity)trans.GetObject(res.ObjectId, OpenMode.ForWrite);
                        // An AttributeReference is a DBText, so attributes take this branch as
                        // well. Adding π and taking the remainder keeps the angle below 2π: for
                        // example 3π/2 + π = 5π/2 becomes π/2.
                        if (ent is DBText text) { text.Rotation = (text.Rotation + Math.PI) % (2 * Math.PI); }
                        else if (ent is MText mtext) { mtext.Rotation = (mtext.Rotation + Math.PI) % (2 * Math.PI); }
                        pasukta++;
                    }
                    // Enter or Esc ends the loop; rotations made so far are still committed.
                    res = ed.GetNestedEntity(opts);
                }
                trans.Commit();
            }
            ed.WriteMessage("\nPasukta objektų: " + pasukta + ". ");
        }

        /// <summary>
        /// Copies the attribute values, heights and visibility of a picked block onto the
        /// attributes with the same tags in the selected blocks.
        /// </summary>
        public void CopyBlockAttributes()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink bloką, kurio atributus kopijuosi: ");
            peo.SetRejectMessage("\nKlaida! Parink bloką! ");
            // Blocks and anything derived from BlockReference can be picked.
            peo.AddAllowedClass(typeof(BlockReference), true);
            PromptEntityResult per = ed.GetEntity(peo);
            if (per.Status == PromptStatus.OK)
            {
                PromptSelectionOptions pso = new PromptSelectionOptions() { MessageForAdding = "\nParink blokus, kuriems priskirsi atributus: " };
                // The filter lets only block references into the selection.
                PromptSelectionResult psr = ed.GetSelection(pso, new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "INSERT") }));
                if (psr.Status == PromptStatus.OK)
                {
                    int pakeista = 0;
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        // The source's attribute data is gathered once and then applied to every
                        // target.
                        BlockRefParameters parametrai = new BlockRefParameters((BlockReference)trans.GetObject(per.ObjectId, OpenMode.ForRead), trans);
                        foreach (SelectedObject so in psr.Value)
                        {
                            // The source block itself may be in the selection; it is skipped so it
                            // is not copied onto itself or counted.
                            if (so.ObjectId == per.ObjectId) { continue; }
                            parametrai.CopyAttribRefsValueHeightVisibility((BlockReference)trans.GetObject(so.ObjectId, OpenMode.ForRead), trans);
                            // Every target block is counted, whether or not any of its tags
                            // matched the source's.
                            pakeista++;
                        }
                        trans.Commit();
                    }
                    ed.WriteMessage("\nAtributai nukopijuoti į " + pakeista + " blok. ");
                }
            }
        }

        /// <summary>
        /// Adds copies of a picked line object's ID point at the picked points, until Enter.
        /// </summary>
        public void CopyIDpoint()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink linijinį EO, kurio ID tašką kopijuosi: ");
            peo.SetRejectMessage("\nKlaida! Parink poliliniją arba multiliniją! ");
            peo.AddAllowedClass(typeof(Polyline), true);
            // Both polylines and multilines can be picked, but only an object with a TIO row and
            // at least one ID point is used.
            peo.AddAllowedClass(typeof(Mline), true);
            PromptEntityResult per = ed.GetEntity(peo);
            if (per.Status == PromptStatus.OK)
            {
                IdPointsAnnotations idPointsAnnotations = new IdPointsAnnotations();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    SkaiTopasDataSet.TIO_Row row = per.ObjectId.GetTIOrow(trans);
                    // Without a TIO row the object is not a coded object, so no TIOentity is built
                    // and the message below is shown.
                    TIOentity linija = row == null ? null : new TIOentity(per.ObjectId, trans, ref idPointsAnnotations, row);
                    if (linija == null || linija.IdPoints2020.Count == 0)
                    {
                        ed.WriteMessage("\nParinktas objektas neturi ID taško! ");
                    }
                    else
                    {
                        PromptPointOptions ppo = new PromptPointOptions("\nNurodyk naujo ID taško vietą (Enter – baigti): ");
                        ppo.AllowNone = true;
                        PromptPointResult ppr = ed.GetPoint(ppo);
                        // Each picked point adds one more copy; Enter or Esc ends the loop, and
                        // the copies already made are still committed.
                        while (ppr.Status == PromptStatus.OK)
                        {
                            linija.CopyLineObjectIdPoint2020(ppr.Value);
                            ppr = ed.GetPoint(ppo);
                        }
                    }
                    // Committed on both branches, even when nothing was added.
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Copies layer, linetype, colour, scale, lineweight and transparency (and the type's own
        /// properties when the types match) from a picked object to the selected ones.
        /// </summary>
        public void CopyProperties()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityResult per = ed.GetEntity("\nParink objektą, kurio savybes kopijuosi: ");
            if (per.Status == PromptStatus.OK)
            {
                PromptSelectionOptions pso = new PromptSelectionOptions() { MessageForAdding = "\nParink objektus, kuriems priskirsi savybes: " };
                PromptSelectionResult psr = ed.GetSelection(pso);
                if (psr.Status == PromptStatus.OK)
                {
                    int pakeista = 0;
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        Entity saltinis = (Entity)trans.GetObject(per.ObjectId, OpenMode.ForRead);
                        foreach (SelectedObject so in psr.Value)
                        {
                            // The source is skipped if it is also selected, so only other objects
                            // are changed and counted.
                            if (so.ObjectId == per.ObjectId) { continue; }
                            Entity tikslas = (Entity)trans.GetObject(so.ObjectId, OpenMode.ForRead);
                            // The target is opened only for read here and is passed by ref to
                            // CopyProperties, which does the copying.
                            saltinis.CopyProperties(ref tikslas);
                            pakeista++;
                        }
                        trans.Commit();
                    }
                    ed.WriteMessage("\nSavybės priskirtos " + pakeista + " obj. ");
                }
            }
        }

        /// <summary>
        /// Splits a picked line object at the picked points (moved onto the line); each piece gets
        /// its own link and ID point.
        /// </summary>
        public void DivideLinearObject()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink linijinį EO, kurį skaidysi: ");
            peo.SetRejectMessage("\nKlaida! Parink poliliniją! ");
            // Only polylines can be picked here, and only one with a TIO row is split.
            peo.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult per = ed.GetEntity(peo);
            if (per.Status == PromptStatus.OK)
            {
                IdPointsAnnotations idPointsAnnotations = new IdPointsAnnotations();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    SkaiTopasDataSet.TIO_Row row = per.ObjectId.GetTIOrow(trans);
                    if (row == null)
                    {
                        ed.WriteMessage("\nParinkta polilinija nėra linijinis EO! ");
                    }
                    else
                    {
                        Polyline pl = (Polyline)trans.GetObject(per.ObjectId, OpenMode.ForRead);
                        // Points are collected first and split all at once after Enter, so the
                        // object is divided in a single call.
                        List<Point3d> taskai = new List<Point3d>();
                        PromptPointOptions ppo = new PromptPointOptions("\nNurodyk skaidymo tašką (Enter – baigti): ");
                        ppo.AllowNone = true;
                        PromptPointResult ppr = ed.GetPoint(ppo);
                        while (ppr.Status == PromptStatus.OK)
                        {
                            // With extend set to false the picked point is moved to the nearest
                            // point on the polyline itself, not on an extension beyond its ends.
                            taskai.Add(pl.GetClosestPointTo(ppr.Value, false));
                            ppr = ed.GetPoint(ppo);
                        }
                        // When no point was picked the object is left as it is and the transaction
                        // commits nothing.
                        if (taskai.Count > 0)
                        {
                            // The split points are passed in order along the line.
                            Point3dCollection skaidymoTaskai = new Point3dCollection();
                            // Ordering by distance from the start means that picks made at 30 and
                            // then at 10 along the line are passed as 10, 30.
                            foreach (Point3d p in taskai.OrderBy(p => pl.GetDistAtPoint(p))) { skaidymoTaskai.Add(p); }
                            new TIOentity(per.ObjectId, trans, ref idPointsAnnotations, row).DivideLinearObject(skaidymoTaskai);
                        }
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Creates a POINT at X, Y and the "Altitude" height of each selected height point block,
        /// on the construction layer that PolylineTo3Dpolyline reads the points from.
        /// </summary>
        public void CreatePoints3d()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // The layer name is fixed because another routine reads the points from this same
            // layer.
            const string tasku_sluoksnis = "_ST_Poli3D";

            PromptSelectionOptions pso = new PromptSelectionOptions() { MessageForAdding = "\nParink aukščių taškus (įvesk _ALL visiems): " };
            PromptSelectionResult psr = ed.GetSelection(pso, new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "INSERT") }));
            if (psr.Status == PromptStatus.OK)
            {
                int sukurta = 0;
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The layer is made or set up before any point is placed on it.
                    MyExtensions.SetLayer(db, trans, tasku_sluoksnis, 7, "Continuous", -3, "", false, false);
                    BlockTableRecord currentSpace = db.GetCurrentSpace(trans, OpenMode.ForWrite);
                    foreach (SelectedObject so in psr.Value)
                    {
                        BlockReference br = (BlockReference)trans.GetObject(so.ObjectId, OpenMode.ForRead);
                        AttributeReference altitude = br.GetAttributeReference(trans, "Altitude", OpenMode.ForRead);
                        // Blocks with no "Altitude" attribute, or with a non-numeric value in it,
                        // are skipped and not counted.
                        if (altitude != null && altitude.TextString.IsNumeric())
                        {
                            // X and Y come from the insertion point; Z comes from GetZ, and the
                            // "Altitude" check above only decides whether a point is made.
                            DBPoint taskas = new DBPoint(new Point3d(br.Position.X, br.Position.Y, br.GetZ(trans)));
                            taskas.SetDatabaseDefaults();
                            taskas.Layer = tasku_sluoksnis;
                            // Each point goes into the current space, not into the space the block
                            // sits in.
                            currentSpace.AppendEntity(taskas);
                            trans.AddNewlyCreatedDBObject(taskas, true);
                            sukurta++;
                        }
                    }
                    trans.Commit();
                }
                ed.WriteMessage("\nSukurta 3D taškų: " + sukurta + ". ");
            }
        }

        /// <summary>
        /// Adds a height increment to the "Altitude" (and a card's "H…") values of the selected
        /// objects and renews them. ID point blocks are skipped: they change with their object.
        /// </summary>
        public void DH()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptSelectionOptions pso = new PromptSelectionOptions() { MessageForAdding = "\nParink EO, kurių altitudes keisi: " };
            PromptSelectionResult psr = ed.GetSelection(pso);
            if (psr.Status == PromptStatus.OK)
            {
                PromptDoubleOptions pdo = new PromptDoubleOptions("\nĮvesk altitudžių prieaugį, m: ");
                // A zero increment is refused, since it would change nothing.
                pdo.AllowZero = false;
                PromptDoubleResult pdr = ed.GetDouble(pdo);
                if (pdr.Status == PromptStatus.OK)
                {
                    // Three counters, passed by ref to TIOentity_DH, add up the changed,
                    // non-numeric and empty values over all objects.
                    int pakeista = 0, klaidingos = 0, tuscios = 0;
                    IdPointsAnnotations idPointsAnnotations = new IdPointsAnnotations();
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        foreach (SelectedObject so in psr.Value)
                        {
                            // Objects already erased when their turn comes are skipped before any
                            // row lookup.
                            if (so.ObjectId.IsErased) { continue; }
                            SkaiTopasDataSet.TIO_Row row = so.ObjectId.GetTIOrow(trans);
                            // Objects without a TIO row are skipped, as are block references whose
                            // code is an ID point name.
                            if (row == null || (so.ObjectId.ObjectClass.DxfName == "INSERT" && MyCommands.DataSet.TIO.IdPointNamesList.Contains(row.Kodas))) { continue; }
                            // Each object gets its own TIOentity, but all of them share the same
                            // IdPointsAnnotations instance.
                            Functions.TIOentity_DH(new TIOentity(so.ObjectId, trans, ref idPointsAnnotations, row), pdr.Value, ref pakeista, ref klaidingos, ref tuscios);
                        }
                        trans.Commit();
                    }
                    ed.WriteMessage("\nPakeista altitudžių: " + pakeista + ", neskaitinių: " + klaidingos + ", tuščių: " + tuscios + ". ");
                }
            }
        }

        /// <summary>
        /// Writes the length of each segment of a picked polyline (an arc by its arc length) at
        /// the segment's middle, turned along it so it never reads upside down.
        /// </summary>
        public void DrawDistAnnotationsAlongPoyline()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink poliliniją, kurios atkarpų ilgius užrašysi: ");
            peo.SetRejectMessage("\nKlaida! Parink poliliniją! ");
            peo.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult per = ed.GetEntity(peo);
            if (per.Status == PromptStatus.OK)
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    Polyline pl = (Polyline)trans.GetObject(per.ObjectId, OpenMode.ForRead);
                    // Labels go into the current space, which can differ from the polyline's own
                    // space.
                    BlockTableRecord currentSpace = db.GetCurrentSpace(trans, OpenMode.ForWrite);
                    ObjectId textStyleId = db.CreateTextStyle_TimesNewRoman(trans);
                    Point3dCollection virsunes = new Point3dCollection();
                    // The vertices are copied so that a closed polyline can take its first vertex
                    // again as an end.
                    for (int i = 0; i < pl.NumberOfVertices; i++) { virsunes.Add(pl.GetPoint3dAt(i)); }
                    // Adding the first vertex at the end gives the closing segment its own label
                    // too.
                    if (pl.Closed) { virsunes.Add(pl.GetPoint3dAt(0)); }
                    for (int i = 0; i < virsunes.Count - 1; i++)
                    {
                        // This is the 2D chord length between the two vertices; the Z values are
                        // not used.
                        double ilgis = virsunes.GetDistance2d(i, i + 1);
                        // An arc with the central angle θ = 4·atan(bulge) is θ / (2·sin(θ/2)) times
                        // longer than its chord.
                        double kampas = 4 * Math.Atan(Math.Abs(pl.GetBulgeAt(i)));
                        // For example, bulge 1 gives θ = 4·atan(1) = π, a half circle: a chord of
                        // 10 becomes 10·π / (2·sin(π/2)) = 5π ≈ 15.71. A straight segment has
                        // bulge 0, so θ = 0 and the chord is kept.
                        if (kampas > 0) { ilgis *= kampas / (2 * Math.Sin(kampas / 2)); }
                        // Segments between repeated vertices have zero length and get no label.
                        if (ilgis == 0) { continue; }
                        DBText tekstas = new DBText();
                        tekstas.SetDatabaseDefaults();
                        tekstas.TextStyleId = textStyleId;
                        // The text height follows the drawing's linetype scale, so it changes with
                        // that scale.
                        tekstas.Height = db.Ltscale * 2;
                        tekstas.TextString = ilgis.AsString(2);
                        tekstas.Justify = AttachmentPoint.BottomCenter;
                        // Parameter i + 0.5 lies halfway through segment i, which puts the label
                        // at the middle of the segment.
                        tekstas.AlignmentPoint = pl.GetPointAtParameter(i + 0.5);
                        // The angle is taken from the straight chord even for arc segments.
                        tekstas.Rotation = new LineSegment3d(virsunes[i], virsunes[i + 1]).GetAnnotationRotation();
                        currentSpace.AppendEntity(tekstas);
                        trans.AddNewlyCreatedDBObject(tekstas, true);
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Moves every raster image of the drawing to the bottom of its space's draw order.
        /// </summary>
        public void SendImagesBack()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // The filter is on the DXF name IMAGE, so only raster images are selected.
            PromptSelectionResult psr = ed.SelectAll(new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "IMAGE") }));
            if (psr.Status == PromptStatus.OK)
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // Each space has its own draw order table, so the images are grouped by the
                    // block table record that owns them.
                    Dictionary<ObjectId, ObjectIdCollection> pagalErdve = new Dictionary<ObjectId, ObjectIdCollection>();
                    foreach (SelectedObject so in psr.Value)
                    {
                        ObjectId erdve = ((Entity)trans.GetObject(so.ObjectId, OpenMode.ForRead)).OwnerId;
                        // The first image found in a space creates that space's list.
                        if (!pagalErdve.ContainsKey(erdve)) { pagalErdve.Add(erdve, new ObjectIdCollection()); }
                        pagalErdve[erdve].Add(so.ObjectId);
                    }
                    foreach (KeyValuePair<ObjectId, ObjectIdCollection> kv in pagalErdve)
                    {
                        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(kv.Key, OpenMode.ForRead);
                        DrawOrderTable drawOrder = (DrawOrderTable)trans.GetObject(btr.DrawOrderTableId, OpenMode.ForWrite);
                        // All images of one space are moved in a single call, so their order among
                        // themselves is kept.
                        drawOrder.MoveToBottom(kv.Value);
                    }
                    trans.Commit();
                }
                // The count is the total over all spaces.
                ed.WriteMessage("\nPaveikslėlių perkelta į apačią: " + psr.Value.Count + ". ");
            }
            else
            {
                ed.WriteMessage("\nBrėžinyje nėra paveikslėlių. ");
            }
        }

        /// <summary>
        /// Joins the selected hatches into the picked one, which keeps its properties and data.
        /// The joined hatches and their ID points are erased. Hatches that do not touch are not
        /// joined.
        /// </summary>
        public void JoinHatch()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptEntityOptions peo = new PromptEntityOptions("\nParink brūkšniavimą, prie kurio jungsi kitus: ");
            peo.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
            // With false here, only objects of exactly the Hatch class can be picked.
            peo.AddAllowedClass(typeof(Hatch), false);
            PromptEntityResult per = ed.GetEntity(peo);
            if (per.Status == PromptStatus.OK)
            {
                PromptSelectionOptions pso = new PromptSelectionOptions() { MessageForAdding = "\nParink jungiamus brūkšniavimus: " };
                PromptSelectionResult psr = ed.GetSelection(pso, new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "HATCH") }));
                if (psr.Status == PromptStatus.OK)
                {
                    IdPointsAnnotations idPointsAnnotations = new IdPointsAnnotations();
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        ObjectIdCollection jungiami = new ObjectIdCollection();
                        foreach (SelectedObject so in psr.Value)
                        {
                            // The target hatch is left out, so it is never joined to itself or
                            // erased.
                            if (so.ObjectId != per.ObjectId) { jungiami.Add(so.ObjectId); }
                        }
                        Hatch hatch = (Hatch)trans.GetObject(per.ObjectId, OpenMode.ForRead);
                        // Nothing is erased unless Join reports success; an empty list skips the
                        // call altogether.
                        if (jungiami.Count > 0 && hatch.Join(jungiami, trans, false))
                        {
                            foreach (ObjectId id in jungiami)
                            {
                                // A joined hatch that has no TIO row has no ID points to remove;
                                // only the hatch itself is erased.
                                SkaiTopasDataSet.TIO_Row row = id.GetTIOrow(trans);
                                if (row != null)
                                {
                                    foreach (IdPointsAnnotations.IdPoint2020 ip in new TIOentity(id, trans, ref idPointsAnnotations, row).IdPoints2020)
                                    {
                                        // The ID points are erased before their hatch, while the
                                        // TIOentity can still find them through it.
                                        trans.GetObject(ip.ObjectId, OpenMode.ForWrite).Erase();
                                    }
                                }
                                trans.GetObject(id, OpenMode.ForWrite).Erase();
                            }
                            ed.WriteMessage("\nPrijungta brūkšniavimų: " + jungiami.Count + ". ");
                        }
                        else
                        {
                            ed.WriteMessage("\nBrūkšniavimai nesujungti, nes nesusiliečia! ");
                        }
                        // The transaction is committed on both branches; after a failed join it
                        // holds no changes.
                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Draws closed polylines (on the current layer) around the selected polylines at the given
        /// distance: the outline of the union of the bands, with rounded corners and ends.
        /// </summary>
        public void InflatePolylines()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            // Drawing coordinates are multiplied by this value to get the whole-number coordinates
            // that Clipper's Path64 needs: 12.345678 becomes 12345678.
            const int unit = 1000000;

            PromptSelectionOptions pso = new PromptSelectionOptions() { MessageForAdding = "\nParink polilinijas, aplink kurias kursi teritoriją: " };
            // Only lightweight polylines are selected.
            PromptSelectionResult psr = ed.GetSelection(pso, new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "LWPOLYLINE") }));
            if (psr.Status == PromptStatus.OK)
            {
                PromptDistanceOptions pdo = new PromptDistanceOptions("\nNurodyk teritorijos atstumą nuo polilinijų: ");
                // Only a positive distance is accepted, so every band grows outward.
                pdo.AllowNegative = false;
                pdo.AllowZero = false;
                PromptDoubleResult pdr = ed.GetDistance(pdo);
                if (pdr.Status == PromptStatus.OK)
                {
                    int sukurta = 0;
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        // The outlines go into the current space and take the current layer from
                        // the database defaults.
                        BlockTableRecord currentSpace = db.GetCurrentSpace(trans, OpenMode.ForWrite);
                        Paths64 juostos = new Paths64();
                        foreach (SelectedObject so in psr.Value)
                        {
                            Polyline pl = (Polyline)trans.GetObject(so.ObjectId, OpenMode.ForRead);
                            // All paths are turned counter-clockwise, so the union adds the bands
                            // of clockwise polylines instead of cutting them out. Arcs of the
                            // rounded corners deviate at most 1 cm.
                            Path64 kelias = pl.ToPath64(unit);
                            // Clipper.IsPositive tells the path's orientation; a path that is not
                            // positive has its points reversed.
                            if (!Clipper.IsPositive(kelias)) { kelias.Reverse(); }
                            // A closed polyline is grown as a polygon on both sides, while an open
                            // one gets rounded ends. The distance is scaled by unit, the miter
                            // limit is 2, and the last argument is the arc tolerance.
                            juostos.AddRange(Clipper.InflatePaths(new Paths64 { kelias }, pdr.Value * unit, JoinType.Round, pl.Closed ? EndType.Polygon : EndType.Round, 2, 0.01 * unit));
                        }
                        // The NonZero union merges overlapping bands into one outline; a hole left
                        // inside a ring of bands comes out as a path of its own and so as a
                        // polyline of its own.
                        foreach (Path64 konturas in Clipper.Union(juostos, FillRule.NonZero))
                        {
                            // The scale is undone here, so the outline is back in drawing units.
                            Polyline teritorija = konturas.ToPolyline(unit);
                            teritorija.Closed = true;
                            teritorija.SetDatabaseDefaults();
                            currentSpace.AppendEntity(teritorija);
                            trans.AddNewlyCreatedDBObject(teritorija, true);
                            // Every path that comes out of the union is counted, holes included.
                            sukurta++;
                        }
                        trans.Commit();
                    }
                    ed.WriteMessage("\nSukurta teritorijos kontūrų: " + sukurta + ". ");
                }
            }
        }

        /// <summary>
        /// STK3_HATCH: fills the area around a picked point for HatchCode, bounded only by lines of
        /// the code's boundary line types, with the pattern, colours and layer that SetEnvironment
        /// sets for the code.
        /// </summary>
        public void HatchByCode()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // An empty HatchCode gives no row, and so it ends in the same message as a code
            // without boundary lines.
            SkaiTopasDataSet.TIO_Row row = string.IsNullOrEmpty(HatchCode) ? null : MyCommands.DataSet.TIO.FindByKodas(HatchCode);
            // A code is usable only when its row names the line types that bound its area.
            if (row == null || string.IsNullOrWhiteSpace(row.Bruksniuote_riboja))
            {
                ed.WriteMessage("\nPlotiniam EO nenurodytos jį ribojančios linijos! ");
                return;
            }
            XHatchCommands.HatchProperties hp = new XHatchCommands.HatchProperties();
            // The hatch pattern and the layer are both named after the code.
            hp.PatternName = row.Kodas;
            hp.Scale = db.Ltscale;
            hp.Angle = 0;
            // A hatch colour of -1 falls back to the code's own colour.
            hp.Color = Color.FromColorIndex(ColorMethod.ByAci, row.Bruksniuotes_spalva == -1 ? row.Spalva : row.Bruksniuotes_spalva);
            // HPBACKGROUNDCOLOR holds an ACI number (see HatchBackgroundColor) or "." for none.
            if (short.TryParse(db.GetSystemVariables().Hpbackgroundcolor, out short fonas))
            {
                hp.BackgroundColor = Color.FromColorIndex(ColorMethod.ByAci, fonas);
            }
            hp.Transparency = new Transparency(TransparencyMethod.ByLayer);
            hp.LayerName = row.Kodas;
            // The boundary line types are kept in one field, separated by "/", and are split into
            // an array for XHatch.
            XHatchCommands.XHatch(row.Bruksniuote_riboja.Split('/'), hp);
        }

        /// <summary>
        /// STK3_DTEXT: places the typed text at a picked point, on the current (code's) layer.
        /// </summary>
        public void TextByCode(string textStyleName, double textHeight)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptPointResult ppr = ed.GetPoint("\nNurodyk teksto vietą: ");
            if (ppr.Status == PromptStatus.OK)
            {
                PromptStringOptions pso = new PromptStringOptions("\nĮvesk tekstą: ");
                pso.AllowSpaces = true;
                PromptResult pr = ed.GetString(pso);
                // An empty answer ends the routine without making any text.
                if (pr.Status == PromptStatus.OK && pr.StringResult.Length > 0)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        TextStyleTable tst = (TextStyleTable)trans.GetObject(db.TextStyleTableId, OpenMode.ForRead);
                        DBText tekstas = new DBText();
                        tekstas.SetDatabaseDefaults();
                        // A style name the drawing lacks is ignored, and the text keeps the
                        // default style given by SetDatabaseDefaults.
                        if (tst.Has(textStyleName)) { tekstas.TextStyleId = tst[textStyleName]; }
                        // Only the position is set, so the text keeps its default justification
                        // and is placed at this point.
                        tekstas.Position = ppr.Value;
                        // The height is used just as passed in, with no check on its value.
                        tekstas.Height = textHeight;
                        tekstas.TextString = pr.StringResult;
                        // The text goes into the current space and, through SetDatabaseDefaults,
                        // onto the current layer.
                        BlockTableRecord currentSpace = db.GetCurrentSpace(trans, OpenMode.ForWrite);
                        currentSpace.AppendEntity(tekstas);
                        trans.AddNewlyCreatedDBObject(tekstas, true);
                        trans.Commit();
                    }
                }
            }
        }
    }
}
