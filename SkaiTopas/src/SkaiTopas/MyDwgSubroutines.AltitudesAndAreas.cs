/*
 * Adds three interactive drawing commands to a partial class, each of which prompts in the editor
 * and then changes the current drawing inside one transaction. ReverseAltitudeReading checks that
 * an altitude block lies on a picked pipe line, reads that line's diameters, recomputes the
 * block's "Altitude" value and rewrites its "Atskaita" code. GetAreaIntersectionsData intersects
 * one hatch with every hatch on the layer of a second picked hatch using Clipper2. It draws each
 * overlap as a new hatch and writes a CSV row with the hatch's extended-data values and the
 * overlap area. CreateText_ElektroninioDokumentoNuorasas places one fixed single-line text at a
 * picked point.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Clipper2Lib;
using System;
using System.Collections.Generic;
using System.IO;
using WinForms = System.Windows.Forms;
using App = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SkaiTopas
{

    public partial class MyDwgSubroutines
    {
        /// <summary>
        /// Works through a chain of checks: block, "Altitude" attribute, numeric value, "Atskaita"
        /// attribute, allowed code, picked line, contact, TIOrow, diameter keys, conversion. Each
        /// failed check stops the chain, and a message is written only for a failed check, not for
        /// a cancelled line prompt. Both attributes are written only when every check passes.
        /// </summary>
        public void ReverseAltitudeReading()
        {
            Document doc = App.DocumentManager.MdiActiveDocument;
            Database acCurDb = doc.Database;
            Editor ed = doc.Editor;
            PromptEntityOptions blockOptions = new PromptEntityOptions("\nParink aukščio tašką: ");
            blockOptions.SetRejectMessage("\nKlaida! Parink bloką! ");
            // The second argument false lets classes derived from BlockReference be picked as
            // well.
            blockOptions.AddAllowedClass(typeof(BlockReference), false);
            PromptEntityResult selRes = ed.GetEntity(blockOptions);
            if (selRes.Status == PromptStatus.OK)
            {
                // This transaction is committed on every path inside it, including the error
                // paths, which open nothing for write.
                using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
                {
                    BlockReference altitudeTap = (BlockReference)trans.GetObject(selRes.ObjectId, OpenMode.ForRead);
                    string altitudeTapBlkName = altitudeTap.OriginName();
                    Dictionary<string, string> attribInfos = altitudeTap.GetAllAttribRefValues(trans);

                    if (attribInfos.ContainsKey("Altitude"))
                    {
                        string altitudeReading = attribInfos["Altitude"];
                        // Only the "Altitude" value is tested for being numeric here; the
                        // diameters are checked inside ReversePipeAltitudeReading.
                        if (altitudeReading.IsNumeric())
                        {
                            // The count of decimals of the original text is kept so the rewritten
                            // value has the same precision, e.g. "12.35" gives 2 and the new value
                            // is written with two decimals.
                            int decimals = Functions.DigitsAfterDecimal(altitudeReading);
                            string tieWellPipeReading = "";

                            if (attribInfos.ContainsKey("Atskaita"))
                            {
                                tieWellPipeReading = attribInfos["Atskaita"];

                                // The four accepted codes are compared as exact strings, so a
                                // different letter case or extra spaces fall through to the error
                                // message.
                                if (tieWellPipeReading == "vv" || tieWellPipeReading == "va" ||
                                    tieWellPipeReading == "avv" ||
                                    tieWellPipeReading == "ava")
                                {
                                    // Contact between the block and the pipe is accepted within
                                    // 0.001 drawing units.
                                    Tolerance pTol = new Tolerance(0.001, 0.001);
                                    // Converting to a 2D point makes the contact test work in
                                    // plan, regardless of the block's Z.
                                    Point2d altitudeTapLocation = altitudeTap.Position.ToPoint2d();

                                    IdPointsAnnotations outIDentities = new IdPointsAnnotations();

                                    PromptEntityOptions polyLineOptions =
                                        new PromptEntityOptions("\nParink linijinį EO, išreiškiantį vamzdį: ");
                                    polyLineOptions.SetRejectMessage(
                                        "\nKlaida! Parink poliliniją arba multiliniją! ");
                                    polyLineOptions.AddAllowedClass(typeof(Polyline), false);
                                    polyLineOptions.AddAllowedClass(typeof(Mline), false);
                                    PromptEntityResult res = ed.GetEntity(polyLineOptions);
                                    if (res.Status == PromptStatus.OK)
                                    {
                                        ObjectId pipeLineId = res.ObjectId;
                                        Polyline pipeLine;
                                        // A multiline is first turned into a polyline for the
                                        // contact test, while the TIOentity below is still built
                                        // from the picked object id.
                                        if (pipeLineId.ObjectClass.DxfName == "MLINE")
                                        {
                                            pipeLine = pipeLineId.GetAsNewPolyline(trans);
                                        }
                                        else
                                        {
                                            pipeLine = (Polyline)trans.GetObject(pipeLineId, OpenMode.ForRead);
                                        }

                                        // The block's insertion point, not its graphics, must lie
                                        // on the line; a block merely placed near the pipe is
                                        // rejected.
                                        if (altitudeTapLocation.IsOnPolyline(pipeLine, pTol))
                                        {
                                            // A null TIOrow is treated as the line not being the
                                            // required kind of entity, and the command stops with
                                            // that message.
                                            TIOentity selectedPipe = new TIOentity(pipeLineId, trans, ref outIDentities, null, true);
                                            if (selectedPipe.TIOrow != null)
                                            {
                                                if (selectedPipe.XDATAValueCollection.ContainsKey("Diam_isor") &&
                                                    selectedPipe.XDATAValueCollection.ContainsKey("Diam_vid"))
                                                {
                                                    string pipeOuterDiameter = selectedPipe.XDATAValueCollection["Diam_isor"];
                                                    string pipeInnerDiameter = selectedPipe.XDATAValueCollection["Diam_vid"];
                                                    // The reference code is passed by ref, so the
                                                    // function can replace it, and the replaced code is
                                                    // what gets written back to "Atskaita" below.
                                                    double reversedReading =
                                                        Functions.ReversePipeAltitudeReading(altitudeReading,
                                                            ref tieWellPipeReading, pipeOuterDiameter,
                                                            pipeInnerDiameter,
                                                            out bool ok);

                                                    if (ok)
                                                    {
                                                        // The code is written before the altitude, but both
                                                        // writes happen in the same transaction, so they are
                                                        // committed together.
                                                        altitudeTap.GetAttributeReference(trans,
                                                            "Atskaita", OpenMode.ForWrite).TextString =
                                                            tieWellPipeReading;
                                                        altitudeTap
                                                                .GetAttributeReference(
                                                                    trans, "Altitude",
                                                                    OpenMode.ForWrite).TextString =
                                                            reversedReading.AsString(
                                                                decimals);
                                                    }
                                                    else
                                                    {
                                                        ed.WriteMessage(
                                                            "\nVamzdžio išorinis ir / arba vidinis " +
                                                            "diametrai nėra skaičiai! " +
                                                            "Komanda nutraukta! ");
                                                    }
                                                }
                                                else
                                                {
                                                    ed.WriteMessage(
                                                        "\nLinijinis EO neturi savybių „Diam_vid“ " +
                                                        "ir „Diam_isor“! Komanda nutraukta! ");
                                                }
                                            }
                                            else
                                            {
                                                ed.WriteMessage(
                                                    "\nLaužtė, su kuria liečiasi aukščio taškas, nėra GKTR EO!" +
                                                    " Komanda nutraukta! ");
                                            }
                                        }
                                        else
                                        {
                                            ed.WriteMessage(
                                                "\nParinktas linijinis EO nesiliečia su aukščio tašku!" +
                                                " Komanda nutraukta! ");
                                        }
                                    }
                                }
                                else
                                {
                                    ed.WriteMessage(
                                        "\nBloko atributo „Atskaita“ reikšmė turi būti „vv“ arba „va“ arba " +
                                        "„avv“ arba „ava“! " +
                                        "Komanda nutraukta! ");
                                }
                            }
                            else
                            {
                                ed.WriteMessage(
                                    "\nBlokas neturi atributo „Atskaita“! Komanda nutraukta! ");
                            }
                        }
                        else
                        {
                            ed.WriteMessage(
                                "\nBloko atributo „Altitude“ reikšmė nėra skaičius! Komanda nutraukta! ");
                        }
                    }
                    else
                    {
                        ed.WriteMessage(
                            "\nBlokas neturi atributo „Altitude“! Komanda nutraukta! ");
                    }

                    trans.Commit();
                }
            }
        }
        /// <summary>
        /// Runs in this order: pick the zone hatch, pick a hatch whose layer selects the zones to
        /// compare, erase earlier overlap hatches, ask for the CSV path, then clip and export.
        /// Cancelling either pick ends the command before any change.
        /// </summary>
        public void GetAreaIntersectionsData()

        {

            Document doc = App.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            Database db = doc.Database;
            PromptEntityOptions pEntOpts = new PromptEntityOptions("\nParink teritoriją (brūkšniavimą): ");
            pEntOpts.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
            pEntOpts.AddAllowedClass(typeof(Hatch), false);
            PromptEntityResult pEntRes = ed.GetEntity(pEntOpts);
            if (pEntRes.Status == PromptStatus.OK)

            {
                PromptEntityOptions pEntOpt = new PromptEntityOptions(
                    "\nParink vieną iš sankirtos teritorijų (brūkšniavimų) filtravimui pagal sluoksnį: ");
                pEntOpt.SetRejectMessage("\nKlaida! Parink brūkšniavimą! ");
                pEntOpt.AddAllowedClass(typeof(Hatch), false);
                PromptEntityResult pEntRe = ed.GetEntity(pEntOpt);
                if (pEntRe.Status == PromptStatus.OK)

                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        string intersectionsLayerName = "_Teritoriju_sankirtos";
                        Hatch hatch1 = (Hatch)trans.GetObject(pEntRes.ObjectId, OpenMode.ForRead);
                        Hatch hatch2 = (Hatch)trans.GetObject(pEntRe.ObjectId, OpenMode.ForRead);
                        // Only the layer of the second pick is used for filtering; that hatch is
                        // itself on the layer and is compared too.
                        string layerToFilter = hatch2.Layer;
                        // Clipper2 works on integer coordinates, so drawing units are multiplied
                        // by this factor before clipping; at 10000000 a coordinate of 1.2345678
                        // becomes the integer 12345678. The same factor is used for the first zone,
                        // for every hatch it is clipped against and for the overlap hatch.
                        int unitMultiplier = 10000000;
                        // The first zone's outline is converted once and reused for every clip
                        // below.
                        Clipper2Lib.Paths64 convHatchBounds1 = hatch1.ToPaths64(unitMultiplier);
                        BlockTableRecord currSpace =
                            db.GetCurrentSpace(trans, OpenMode.ForWrite);

                        //erasing intersection Hatch objects
                        foreach (ObjectId objId in currSpace)
                        {
                            // Every entity on the overlap layer in the current space is erased, so
                            // repeated runs do not pile up old overlaps. This runs before the save
                            // dialog, so the erase is committed even when the dialog is cancelled.
                            Entity ent = (Entity)trans.GetObject(objId, OpenMode.ForRead);
                            if (ent.Layer == intersectionsLayerName)
                            {
                                ent.UpgradeOpen();
                                ent.Erase();
                            }
                        }

                        // UTF-8 without a byte-order mark.
                        System.Text.Encoding encoding = new System.Text.UTF8Encoding(false);
                        // The default file name carries today's date in the current culture's
                        // short date format.
                        string defaultFileName = "Teritoriju_sankirtos_duomenys_" + DateTime.Today.ToShortDateString();
                        WinForms.SaveFileDialog dialog = new WinForms.SaveFileDialog()
                        {
                            Filter = "CSV file|*.csv",
                            Title = "Save CSV file",
                            FileName = defaultFileName,
                            RestoreDirectory = true,
                            InitialDirectory = Path.GetDirectoryName(doc.Name)
                        };

                        // When the dialog is cancelled no clipping or hatch creation happens.
                        if (dialog.ShowDialog() == WinForms.DialogResult.OK)
                        {
                            List<string> columnNames = new List<string>();
                            ResultBuffer xData2Filt = hatch2.XData;
                            // The CSV columns are the distinct application names (group code 1001)
                            // in the second hatch's extended data, kept in first-seen order.
                            if (xData2Filt != null)
                            {
                                foreach (TypedValue tVal in xData2Filt)
                                {
                                    if (tVal.TypeCode == 1001)
                                    {
                                        string xDataRowName = tVal.Value.ToString();
                                        if (!columnNames.Contains(xDataRowName))
                                        {
                                            columnNames.Add(xDataRowName);
                                        }
                                    }
                                }
                            }
                            
                            // Each column name is followed by a comma and the area column closes
                            // the header, so names "A" and "B" give
                            // "A,B,SKAITOP2_SANKIRTOS_PLOTAS_m²"; with no extended data the header
                            // holds the area column alone.
                            string csvString = "";
                            for (int i = 0; i < columnNames.Count; i++)
                            {
                                if (i == 0)
                                {
                                    csvString = columnNames[i] + ",";
                                }
                                else
                                {
                                    csvString += columnNames[i] + ",";
                                }
                            }

                            csvString += "SKAITOP2_SANKIRTOS_PLOTAS_m²" + Environment.NewLine;


                            // The current space is walked again after the erase, so only hatches
                            // still present are compared.
                            foreach (ObjectId objId in currSpace)
                            {
                                if (objId.ObjectClass.DxfName == "HATCH")
                                {
                                    Hatch hatch = (Hatch)trans.GetObject(objId, OpenMode.ForRead);

                                    // If the first zone itself lies on the filter layer, it is
                                    // intersected with itself and also yields an overlap and a
                                    // row.
                                    if (hatch.Layer == layerToFilter)
                                    {
                                        PolyTree64 sol = new PolyTree64();
                                        // The overlap uses the non-zero fill rule on both inputs,
                                        // scaled by the same multiplier.
                                        Clipper2Lib.Clipper.BooleanOp(ClipType.Intersection,
                                            convHatchBounds1, hatch.ToPaths64(unitMultiplier), sol, FillRule.NonZero);
                                        // An empty tree means the two outlines do not overlap, and
                                        // no hatch or row is produced.
                                        if (sol.Count > 0)
                                        {
                                            // The exported area is read from the hatch made here.
                                            Hatch dbHatch = sol.ToDBHatch(trans, currSpace, unitMultiplier);
                                            // The layer set-up runs for each overlap before the
                                            // layer name is assigned to the new hatch.
                                            db.SetLayer(trans, intersectionsLayerName, 1, "continuous",
                                                -3, "Laikinas teritorijų sankirtų sluoksnis", false);
                                            dbHatch.Layer = intersectionsLayerName;
                                            dbHatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                                            dbHatch.Transparency = new Autodesk.AutoCAD.Colors.Transparency(50);
                                            dbHatch.LineWeight = LineWeight.ByLayer;
                                            dbHatch.ColorIndex = 256;
                                            dbHatch.Linetype = "Continuous";
                                            dbHatch.Associative = false;
                                            dbHatch.HatchStyle = HatchStyle.Normal;
                                            // The hatch is evaluated after the pattern and style
                                            // are set, so the Area read for the CSV row reflects
                                            // the final hatch.
                                            dbHatch.EvaluateHatch(true);

                                            // Get the extended data attached to the hatch.
                                            xData2Filt = hatch.XData;
                                            // A hatch with no extended data still gets its overlap
                                            // hatch drawn but adds no CSV row.
                                            if (xData2Filt != null)
                                            {
                                                Dictionary<string, string> columnNameValues =
                                                    new Dictionary<string, string>();
                                                string xDataRowName = "";
                                                // Group code 1001 starts a new application name, and
                                                // a following 1000 string becomes that name's value.
                                                // A later 1000 under the same name overwrites the
                                                // earlier one, and any other code is ignored.
                                                foreach (TypedValue tVal in xData2Filt)
                                                {
                                                    switch (tVal.TypeCode)
                                                    {
                                                        case 1000:
                                                            // A string that comes before any application name is
                                                            // dropped, because the empty name was never added as
                                                            // a key.
                                                            if (columnNameValues.ContainsKey(xDataRowName))
                                                            {
                                                                columnNameValues[xDataRowName] = tVal.Value.ToString();
                                                            }

                                                            break;
                                                        case 1001:
                                                            xDataRowName = tVal.Value.ToString();
                                                            if (!columnNameValues.ContainsKey(xDataRowName))
                                                            {
                                                                columnNameValues.Add(xDataRowName,"");
                                                            }
                                                            break;
                                                        default:
                                                            break;
                                                    }
                                                }

                                                // The row only needs at least one application name;
                                                // it need not match the header columns.
                                                if (columnNameValues.Count > 0)
                                                {
                                                    string xLineString = "";
                                                    // Values are emitted in header order; a header
                                                    // column missing from this hatch gets an empty cell,
                                                    // and names not in the header are left out. For
                                                    // example, header "A,B" and a hatch with only "B=5"
                                                    // give ",5," before the area.
                                                    for (int i = 0; i < columnNames.Count; i++)
                                                    {
                                                        string colName = columnNames[i];
                                                        string colVal = "";
                                                        if (columnNameValues.ContainsKey(colName))
                                                        {
                                                            colVal = columnNameValues[colName];
                                                        }

                                                        if (i == 0)
                                                        {
                                                            xLineString = colVal + ",";
                                                        }
                                                        else
                                                        {
                                                            xLineString += colVal + ",";
                                                        }
                                                    }

                                                    // The area comes from the new overlap hatch in
                                                    // drawing units, formatted with AsString(3).
                                                    xLineString += dbHatch.Area.AsString(3) + Environment.NewLine;
                                                    csvString += xLineString;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // The whole CSV is built in memory and written once, replacing any
                            // existing file at the chosen path.
                            File.WriteAllText(dialog.FileName, csvString, encoding);
                        }

                        // The commit keeps the erasures and the new overlap hatches.
                        trans.Commit();
                    }
                }
            }
        }
        /// <summary>
        /// Asks for one point and adds a single-line text at it in the current space; cancelling
        /// the point prompt changes nothing.
        /// </summary>
        public void CreateText_ElektroninioDokumentoNuorasas()
        {
            Document acDoc = App.DocumentManager.MdiActiveDocument;
            Database db = acDoc.Database;
            Editor ed = acDoc.Editor;
            PromptPointOptions ptOp = new PromptPointOptions(
                "\nRodyk teksto „Elektroninio dokumento nuorašas“ įterpimo vietą: ");
            PromptPointResult ptRes = ed.GetPoint(ptOp);
            if (ptRes.Status == PromptStatus.OK)
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The Times New Roman style is created first, but the text's style is not
                    // assigned here, so the text keeps the style that SetDatabaseDefaults gives
                    // it.
                    db.CreateTextStyle_TimesNewRoman(trans);
                    BlockTableRecord currSpace = db.GetCurrentSpace(trans, OpenMode.ForWrite);
                    DBText txt = new DBText();
                    // Defaults are applied first so the explicit property settings below override
                    // them.
                    txt.SetDatabaseDefaults();
                    // Layer "0" exists in every drawing, so no layer needs to be created.
                    txt.Layer = "0";
                    txt.Linetype = "ByLayer";
                    txt.LineWeight = Autodesk.AutoCAD.DatabaseServices.LineWeight.ByLayer;
                    txt.ColorIndex = 256;
                    txt.Transparency =
                        new Autodesk.AutoCAD.Colors.Transparency(Autodesk.AutoCAD.Colors.TransparencyMethod.ByLayer);
                    txt.LinetypeScale = 1.0;
                    // The picked point is used as the text's insertion point.
                    txt.Position = ptRes.Value;
                    txt.TextString = "Elektroninio dokumento nuorašas";
                    txt.Height = 3;
                    currSpace.AppendEntity(txt);
                    // The new text must be both appended to the space and registered with the
                    // transaction, or the commit would not keep it.
                    trans.AddNewlyCreatedDBObject(txt, true);
                    trans.Commit();
                }
            }
        }
    }

}
