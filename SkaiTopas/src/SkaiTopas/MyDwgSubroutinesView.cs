/*
 * Imports ESRI shapefiles, picked directly or found inside zip archives, into the model space of
 * the active AutoCAD drawing. It also labels selected entities with their string XData in MText.
 * SHP_Import first gathers .shp paths, extracting each qualifying archive to a folder that is
 * deleted after the import. It then walks every record of every file inside one transaction. A
 * record whose KODAS field matches a TIO row gets that row's environment, a filtered attribute set
 * and, for polygons, points and polylines, a block reference from the template, linked to its
 * geometry by a shared GUID. Any other record goes onto a layer named after its file. Xdata_MText
 * works on its own and only reads XData from the selection.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;


namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        /// <summary>
        /// Nothing happens if the dialog is cancelled. Other file types picked in the dialog are
        /// ignored silently. All geometry is built in one transaction, so a failure before the
        /// commit leaves the drawing unchanged.
        /// </summary>
        public void SHP_Import()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.CheckFileExists = true;
            // The single filter entry accepts both extensions, and Multiselect lets loose .shp
            // files and archives be mixed in one pick.
            dialog.Filter = "ESRI Shapefile|*.zip;*.shp";
            dialog.Title = "Nurodyk SHAPE rinkmenas ir / arba jų ZIP archyvą (importas gali užtrukti)";
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                string[] files = dialog.FileNames;
                List<string> shpfiles = new List<string>();
                List<string> zipdirs = new List<string>();
                foreach (string f in files)
                {
                    // The extension checks ignore case, so "PLAN.ZIP" and "roads.SHP" are handled
                    // like lower-case names.
                    if (f.EndsWith(".zip", StringComparison.OrdinalIgnoreCase))
                    {
                        using (ZipArchive archive = ZipFile.OpenRead(f))
                        {
                            // Scanning the entries only decides whether the archive holds any
                            // shapefile. When one is found, the whole archive is extracted once,
                            // and the break below ends the scan.
                            foreach (ZipArchiveEntry file in archive.Entries)
                            {
                                if (file.Name.EndsWith(".shp", StringComparison.OrdinalIgnoreCase))
                                {
                                    // The target folder sits beside the archive and is named after
                                    // it. For example, C:\data\plot.zip is extracted to
                                    // C:\data\plot.
                                    string newDir = Path.GetDirectoryName(f) + @"\" + Path.GetFileNameWithoutExtension(f);
                                    if (Directory.Exists(newDir))
                                    {
                                        // When a folder with that name already exists, it is left
                                        // untouched and the archive is extracted to a new folder
                                        // under the temporary path instead.
                                        newDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                                    }
                                    // The folder is recorded before extraction so the cleanup
                                    // after the import deletes it, whether it is beside the
                                    // archive or under the temporary path.
                                    zipdirs.Add(newDir);
                                    Directory.CreateDirectory(newDir);
                                    ZipFile.ExtractToDirectory(f, newDir);
                                    // Only the top level of the extracted folder is listed at
                                    // first. If it holds no files at all, the files of each direct
                                    // subfolder are merged instead. Deeper levels are never
                                    // searched, and subfolders are skipped whenever the top level
                                    // has any file.
                                    List<string> foundfiles = Directory.GetFiles(newDir).ToList();
                                    if (foundfiles.Count == 0)
                                    {
                                        foreach (string d in Directory.GetDirectories(newDir))
                                        {
                                            if (foundfiles.Count == 0)
                                            {
                                                foundfiles = Directory.GetFiles(d).ToList();
                                            }
                                            else
                                            {
                                                foundfiles.AddRange(Directory.GetFiles(d));
                                            }
                                        }
                                    }
                                    // From whatever was listed, only files ending in .shp, in any
                                    // case, are queued for import. Companion files stay in the
                                    // folder for the shapefile reader.
                                    foreach (string shpx in foundfiles)
                                    {
                                        if (shpx.EndsWith(".shp", StringComparison.OrdinalIgnoreCase))
                                        {
                                            shpfiles.Add(shpx);
                                        }
                                    }
                                    // Stops the entry scan so a second .shp entry in the same
                                    // archive does not extract it again.
                                    break;
                                }
                            }
                        }
                    }
                    else if (f.EndsWith(".shp", StringComparison.OrdinalIgnoreCase))
                    {
                        shpfiles.Add(f);
                    }
                }
                // With no shapefile collected, only a message box is shown, and the drawing is not
                // touched.
                if (shpfiles.Count > 0)
                {
                    // The meter has one step per shapefile, not per record, so a large file holds
                    // the bar on one step.
                    ProgressMeter progress = new ProgressMeter();
                    progress.SetLimit(shpfiles.Count);
                    progress.Start("Importuojami SHP failai:");
                    // One transaction covers every file, so the whole import commits once at the
                    // end.
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        BlockTable blkTbl = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                        // Model space is opened for write because every created hatch, point,
                        // polyline and block reference is appended to it.
                        BlockTableRecord blkTblRec = (BlockTableRecord)tr.GetObject(blkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        // Maps a code to its default name. An imported Pavad equal to this default
                        // is dropped, just as one equal to the TIO row's own name is.
                        Dictionary<string, string> numatytiejiPavadinimai = new Dictionary<string, string>()
                        {
                            { "2637", "Nesudėtingo pastato kontūras" },
                            { "2651", "Nesudėtingas priestatas, prieangis, stoginė" },
                            { "2656", "Balkonas, kabanti pastato detalė, stogo kraštas (kai yra pastato sienos)" }
                        };

                        foreach (string shpfile in shpfiles)
                        {
                            progress.MeterProgress();
                            // Unmatched records of a file go on a layer named after the file. For
                            // example, roads.shp gives layer "roads".
                            string layername = Path.GetFileNameWithoutExtension(shpfile);
                            int i, j;
                            using (ArcShapeFile.ShapeFile shape = new ArcShapeFile.ShapeFile())
                            {
                                // The reader is positioned on the first record. Fields, ShapeType,
                                // Parts and Vertices are read for the current record, and MoveNext
                                // at the end of the loop advances it.
                                shape.Open(shpfile, true);
                                if (shape.RecordCount > 0)
                                {
                                    // Declared outside the record loop. It is set afresh whenever
                                    // a record has both key fields, and it is only used when the
                                    // record matched.
                                    string kodas = "";
                                    for (i = 0; i < shape.RecordCount; i++)
                                    {
                                        bool entryok = false;
                                        // Collects the record's fields as name to string, with a
                                        // null value stored as "". Duplicate field names would
                                        // make Add throw.
                                        Dictionary<string, string> values = new Dictionary<string, string>();
                                        for (j = 0; j < shape.Fields.Count; j++)
                                        {
                                            string fieldname = shape.Fields[j].Name;
                                            string val = "";
                                            var value = shape.Fields[j].Value;
                                            if (value != null)
                                            {
                                                val = value.ToString();
                                            }
                                            values.Add(fieldname, val);
                                        }
                                        SkaiTopasDataSet.TIO_Row tio = null;
                                        // A record counts as matched only when both KODAS and
                                        // TIIIS_NR columns exist and KODAS is found in the TIO
                                        // table. The TIIIS_NR value itself is not read here.
                                        if (values.ContainsKey("KODAS") && values.ContainsKey("TIIIS_NR"))
                                        {
                                            kodas = values["KODAS"];
                                            tio = MyCommands.DataSet.TIO.FindByKodas(kodas);
                                            if (tio != null)
                                            {
                                                entryok = true;
                                                // Done before any entity of the record is created,
                                                // because SetDatabaseDefaults on each new entity
                                                // takes the database's current settings.
                                                db.SetEnvironment(tr, tio);
                                            }
                                        }
                                        if (entryok)
                                        {
                                            List<string> toremove = new List<string>();
                                            // For codes in CardNamesList, an empty Kort_nr is
                                            // filled from Stac_nr; for example, Kort_nr "" and
                                            // Stac_nr "12" gives Kort_nr "12". This runs before
                                            // filtering, so a copied "0" is still removed below.
                                            if (MyCommands.DataSet.TIO.CardNamesList.Contains(kodas) && values.ContainsKey("Kort_nr") && values["Kort_nr"].Length == 0 && values.ContainsKey("Stac_nr") && values["Stac_nr"].Length > 0)
                                            {
                                                values["Kort_nr"] = values["Stac_nr"];
                                            }
                                            // Removals are collected and applied afterwards
                                            // because removing from the dictionary while
                                            // enumerating its keys would throw. The order of the
                                            // tests matters. "0" is dropped first, except for
                                            // Altitude. Then keys unknown to TIOS are dropped,
                                            // except the four listed. Pavad and Kiekis are tested
                                            // only once a key has passed those checks.
                                            foreach (string key in values.Keys)
                                            {
                                                if (values[key] == "0" && key != "Altitude")
                                                {
                                                    toremove.Add(key);
                                                }
                                                else if (!MyCommands.DataSet.TIOS.Has(key) && key != "Kval_nr" && key != "Tiksl_a" && key != "Tiksl_p" && key != "Plotis")
                                                {
                                                    toremove.Add(key);
                                                }
                                                else if (key == "Pavad")
                                                {
                                                    // tio is not null here because entryok is set only
                                                    // after a TIO row was found.
                                                    if (values[key] == tio.Pavadinimas)
                                                    {
                                                        toremove.Add(key);
                                                    }
                                                    else if (numatytiejiPavadinimai.ContainsKey(kodas) && values[key] == numatytiejiPavadinimai[kodas])
                                                    {
                                                        toremove.Add(key);
                                                    }
                                                }
                                                else if (key == "Kiekis" && values[key] == "1")
                                                {
                                                    toremove.Add(key);
                                                }
                                            }
                                            foreach (string key in toremove)
                                            {
                                                values.Remove(key);
                                            }
                                            // Altitude is rewritten through AsString(2) only when
                                            // ToMyDouble reports a successful parse. Otherwise the
                                            // text is kept as read.
                                            if (values.ContainsKey("Altitude"))
                                            {
                                                bool isok;
                                                double altitude = values["Altitude"].ToMyDouble(out isok);
                                                if (isok)
                                                {
                                                    values["Altitude"] = altitude.AsString(2);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Unmatched record: the file-named layer is made
                                            // current, and colour, linetype, scale, lineweight and
                                            // transparency are set to ByLayer. Thickness, width
                                            // and elevation are set to zero so new entities follow
                                            // the layer. These are database-wide current settings
                                            // and stay after the command. The values of an
                                            // unmatched record are not filtered, so all fields are
                                            // attached as XData.
                                            db.SetLayer(tr, layername, 7, "continuous", -3, "", true, false);
                                            db.Cecolor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, 256);
                                            db.SetLinetype(tr, "ByLayer", true);
                                            db.Celtscale = 1.0;
                                            db.Celweight = LineWeight.ByLayer;
                                            db.Cetransparency = new Transparency(TransparencyMethod.ByLayer);
                                            db.Thickness = 0.0;
                                            db.Plinewid = 0.0;
                                            db.Elevation = 0.0;
                                        }
                                        // Only polygon, point and polyline types, with or without
                                        // Z, create geometry. Any other type adds nothing for the
                                        // record, but MoveNext still runs.
                                        switch (shape.ShapeType)
                                        {
                                            case ArcShapeFile.eShapeType.shpPolygonZ:
                                            case ArcShapeFile.eShapeType.shpPolygon:
                                                // Ends up holding the centroid of the last part that
                                                // has one, since each part overwrites it.
                                                Point3d? midpoint = null;
                                                Hatch polygon = new Hatch();
                                                polygon.SetDatabaseDefaults();
                                                if (entryok)
                                                {
                                                    // Hatch origin is the centre of the bounding box.
                                                    // For example, xMin 100 and xMax 140 give 140 - 40/2
                                                    // = 120.
                                                    polygon.Origin = new Point2d(shape.xMax - (shape.xMax - shape.xMin) / 2.0, shape.yMax - (shape.yMax - shape.yMin) / 2.0);
                                                    // A matched polygon uses a custom pattern named by
                                                    // the code, scaled by the drawing's LTSCALE.
                                                    polygon.SetHatchPattern(HatchPatternType.CustomDefined, kodas);
                                                    polygon.PatternScale = db.Ltscale;
                                                }
                                                else
                                                {
                                                    polygon.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                                                    // An unmatched polygon gets a solid fill. 0.3 * 255
                                                    // rounds through Convert.ToByte to an alpha byte of
                                                    // 76.
                                                    polygon.Transparency = new Transparency(Convert.ToByte(0.3 * 255));
                                                }
                                                // The loops are built from coordinates and no
                                                // boundary entities exist, so the hatch is not
                                                // associative.
                                                polygon.Associative = false;
                                                blkTblRec.AppendEntity(polygon);
                                                tr.AddNewlyCreatedDBObject(polygon, true);
                                                foreach (ArcShapeFile.Part part in shape.Parts)
                                                {
                                                    if (entryok)
                                                    {
                                                        if (part.CentroidX != null && part.CentroidY != null)
                                                        {
                                                            midpoint = new Point3d((double)part.CentroidX, (double)part.CentroidY, 0);
                                                        }
                                                    }
                                                    HatchLoop loop;
                                                    // Hole parts are added as Outermost loops and all
                                                    // other parts as External loops. The Polyline flag
                                                    // is needed because vertices are supplied through
                                                    // loop.Polyline.
                                                    if (part.IsHole)
                                                    {
                                                        loop = new HatchLoop(HatchLoopTypes.Outermost | HatchLoopTypes.Polyline);
                                                    }
                                                    else
                                                    {
                                                        loop = new HatchLoop(HatchLoopTypes.External | HatchLoopTypes.Polyline);
                                                    }
                                                    // Begins and Ends are both inclusive indexes into
                                                    // the record's vertex list. A bulge of 0 gives
                                                    // straight segments.
                                                    for (var v = part.Begins; v <= part.Ends; v++)
                                                    {
                                                        BulgeVertex Vb = new BulgeVertex(new Point2d(shape.Vertices[v].X_Cord, shape.Vertices[v].Y_Cord), 0);
                                                        loop.Polyline.Add(Vb);
                                                    }
                                                    polygon.AppendLoop(loop);
                                                }
                                                // The hatch carries XData for matched and unmatched
                                                // records alike.
                                                polygon.AttachXDataGKTR2020(tr, values, false);
                                                // A label block is placed only for a matched record
                                                // whose parts supplied a centroid. The block
                                                // definition is copied from the template database
                                                // when the drawing lacks it.
                                                if (midpoint != null && entryok)
                                                {
                                                    if (!blkTbl.Has(kodas))
                                                    {
                                                        db.CopyReplaceBlockFromTemplateDatabase(tr, kodas);
                                                    }
                                                    ObjectId blokId = blkTbl[kodas];
                                                    BlockTableRecord blk = (BlockTableRecord)tr.GetObject(blokId, OpenMode.ForRead);
                                                    // The block reference sits at the centroid and is
                                                    // scaled by LTSCALE. Attributes are appended from
                                                    // the definition before they are filled from the
                                                    // filtered values.
                                                    BlockReference newblk = new BlockReference((Point3d)midpoint, blokId);
                                                    newblk.ScaleFactors = new Scale3d(db.Ltscale);
                                                    newblk.SetDatabaseDefaults();
                                                    blkTblRec.AppendEntity(newblk);
                                                    tr.AddNewlyCreatedDBObject(newblk, true);
                                                    newblk.NewBlockRefAppendAttribFromBlockDef(tr, blk);
                                                    newblk.FillAttribRefValues2020(tr, values, null);
                                                    // The same 32-character hex GUID is written to both
                                                    // the hatch and the block reference, tying the two
                                                    // together.
                                                    string linkguid = Guid.NewGuid().ToString("N");
                                                    polygon.SaveLinkGuidGKTR2020(tr, linkguid);
                                                    newblk.SaveLinkGuidGKTR2020(tr, linkguid);
                                                }
                                                break;
                                            case ArcShapeFile.eShapeType.shpPointZ:
                                            case ArcShapeFile.eShapeType.shpPoint:
                                                // Only the first vertex is used. A matched point
                                                // becomes a block reference carrying the XData; an
                                                // unmatched one becomes a DBPoint with all fields as
                                                // XData.
                                                if (entryok)
                                                {
                                                    if (!blkTbl.Has(kodas))
                                                    {
                                                        db.CopyReplaceBlockFromTemplateDatabase(tr, kodas);
                                                    }
                                                    ObjectId blokId = blkTbl[kodas];
                                                    BlockTableRecord blk = (BlockTableRecord)tr.GetObject(blokId, OpenMode.ForRead);
                                                    BlockReference newblk = new BlockReference(new Point3d(shape.Vertices[0].X_Cord, shape.Vertices[0].Y_Cord, 0), blokId);
                                                    newblk.ScaleFactors = new Scale3d(db.Ltscale);
                                                    newblk.SetDatabaseDefaults();
                                                    blkTblRec.AppendEntity(newblk);
                                                    tr.AddNewlyCreatedDBObject(newblk, true);
                                                    newblk.NewBlockRefAppendAttribFromBlockDef(tr, blk);
                                                    newblk.FillAttribRefValues2020(tr, values, null);
                                                    newblk.AttachXDataGKTR2020(tr, values, false);
                                                }
                                                else
                                                {
                                                    DBPoint point = new DBPoint();
                                                    point.SetDatabaseDefaults();
                                                    point.Position = new Point3d(shape.Vertices[0].X_Cord, shape.Vertices[0].Y_Cord, 0);
                                                    blkTblRec.AppendEntity(point);
                                                    tr.AddNewlyCreatedDBObject(point, true);
                                                    point.AttachXDataGKTR2020(tr, values, false);
                                                }
                                                break;
                                            case ArcShapeFile.eShapeType.shpPolyLineZ:
                                            case ArcShapeFile.eShapeType.shpPolyLine:
                                                // Each part becomes its own polyline carrying the
                                                // same XData. For a matched record, each part also
                                                // gets its own block reference and GUID link.
                                                foreach (ArcShapeFile.Part part in shape.Parts)
                                                {
                                                    Polyline polyline = new Polyline();
                                                    polyline.SetDatabaseDefaults();
                                                    Point2d point2dCoordinate;
                                                    // Starts at -1 and is incremented before use, so the
                                                    // first vertex is inserted at index 0.
                                                    int index = -1;
                                                    for (var vertex = part.Begins; vertex <= part.Ends; vertex++)
                                                    {
                                                        point2dCoordinate = new Point2d(shape.Vertices[vertex].X_Cord, shape.Vertices[vertex].Y_Cord);
                                                        index += 1;
                                                        polyline.AddVertexAt(index, point2dCoordinate, 0, 0, 0);
                                                    }
                                                    blkTblRec.AppendEntity(polyline);
                                                    tr.AddNewlyCreatedDBObject(polyline, true);
                                                    polyline.AttachXDataGKTR2020(tr, values, false);
                                                    if (entryok)
                                                    {
                                                        // The block is placed at half the polyline length.
                                                        // For example, a 50-unit line puts it at distance
                                                        // 25, converted to a parameter and then to a point.
                                                        Point3d linemidpoint = polyline.GetPointAtParameter(polyline.GetParameterAtDistance(polyline.Length / 2));
                                                        if (!blkTbl.Has(kodas))
                                                        {
                                                            db.CopyReplaceBlockFromTemplateDatabase(tr, kodas);
                                                        }
                                                        ObjectId blokId = blkTbl[kodas];
                                                        BlockTableRecord blk = (BlockTableRecord)tr.GetObject(blokId, OpenMode.ForRead);
                                                        BlockReference newblk = new BlockReference(linemidpoint, blokId);
                                                        newblk.ScaleFactors = new Scale3d(db.Ltscale);
                                                        newblk.Rotation = polyline.GetIdBlockRefRotation(linemidpoint, out Point3d insertionpoint);
                                                        newblk.SetDatabaseDefaults();
                                                        blkTblRec.AppendEntity(newblk);
                                                        tr.AddNewlyCreatedDBObject(newblk, true);
                                                        newblk.NewBlockRefAppendAttribFromBlockDef(tr, blk);
                                                        // Maps each attribute definition of the block to its
                                                        // visibility, and it can be adjusted before the
                                                        // attributes are filled.
                                                        var attdefsVisibility = blk.GetBlockAttribDefsVisibility(tr);
                                                        if (values.ContainsKey("Busena") && attdefsVisibility.ContainsKey("Busena"))
                                                        {
                                                            // Busena is hidden when its value is "v" or "nt"
                                                            // (case-sensitive) or "veikiantis" in any case. The
                                                            // flag only ever changes from visible to hidden.
                                                            if (values["Busena"] == "v" || values["Busena"] == "nt" || values["Busena"].ToLower() == "veikiantis")
                                                            {
                                                                if (attdefsVisibility["Busena"])
                                                                {
                                                                    attdefsVisibility["Busena"] = false;
                                                                }
                                                            }
                                                        }
                                                        newblk.FillAttribRefValues2020(tr, values, attdefsVisibility);
                                                        string linkguid = Guid.NewGuid().ToString("N");
                                                        polyline.SaveLinkGuidGKTR2020(tr, linkguid);
                                                        newblk.SaveLinkGuidGKTR2020(tr, linkguid);
                                                    }
                                                }
                                                break;
                                        }
                                        // Advances to the next record. Without it, every iteration
                                        // would reread the same fields and geometry.
                                        shape.MoveNext();
                                    }
                                }
                            }
                        }
                        // Commits everything from all files at once. Progress and cleanup follow
                        // only after the commit.
                        tr.Commit();
                    }
                    progress.Stop();
                    progress.Dispose();
                    // Deletes the extracted folders, including those under the temporary path,
                    // recursively with all their contents.
                    foreach (string d in zipdirs)
                    {
                        if (Directory.Exists(d))
                        {
                            Directory.Delete(d, true);
                        }
                    }
                }
                else
                {
                    _ = MessageBox.Show("SHP failai nerasti!", "Pranešimas", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }


        /// <summary>
        /// Lets the user pick hatches, polylines, multilines, blocks and points. Each picked entity
        /// with XData gets an MText in model space that lists its application names and string
        /// values, one per line.
        /// </summary>
        public void Xdata_MText()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            // Seven entries: an opening <OR, five DXF entity names and a closing OR>, so an entity
            // of any one of the five types can be selected.
            TypedValue[] filterList = new TypedValue[7];
            filterList.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 0);
            filterList.SetValue(new TypedValue((int)DxfCode.Start, "LWpolyline"), 1);
            filterList.SetValue(new TypedValue((int)DxfCode.Start, "Mline"), 2);
            filterList.SetValue(new TypedValue((int)DxfCode.Start, "Insert"), 3);
            filterList.SetValue(new TypedValue((int)DxfCode.Start, "Point"), 4);
            filterList.SetValue(new TypedValue((int)DxfCode.Start, "Hatch"), 5);
            filterList.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 6);
            SelectionFilter filter = new SelectionFilter(filterList);
            PromptSelectionOptions selOpts = new PromptSelectionOptions();
            selOpts.MessageForAdding = "\nParink brūkšniavimus, polilinijas, multilinijas, blokus ir taškus: ";
            PromptSelectionResult acSSPrompt = ed.GetSelection(selOpts, filter);
            // A cancelled or empty selection leaves the drawing untouched.
            if (acSSPrompt.Status == PromptStatus.OK)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable blkTbl = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    BlockTableRecord blktblrec = (BlockTableRecord)tr.GetObject(blkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                    foreach (SelectedObject selObj in acSSPrompt.Value)
                    {
                        // Opened read-only, because the entity is only read. The new MText is
                        // appended to model space, which was opened for write.
                        Entity acEnt = (Entity)tr.GetObject(selObj.ObjectId, OpenMode.ForRead);
                        ResultBuffer rb = acEnt.XData;
                        if (rb != null)
                        {
                            List<string> XDATA_values = new List<string>();
                            string key = "";
                            // Code 1001 resets the running key to the application name. Each 1000
                            // string is appended to the running key with "=", and the result is
                            // added to the list. All other group codes are ignored.
                            foreach (TypedValue tV in rb)
                            {
                                switch (tV.TypeCode)
                                {
                                    case 1001:
                                        //application name
                                        key = tV.Value.ToString();
                                        break;
                                    case 1000:
                                        key += "=" + tV.Value.ToString();
                                        XDATA_values.Add(key);
                                        break;
                                }
                            }
                            // Entities whose XData holds no 1000 strings get no label.
                            if (XDATA_values.Count > 0)
                            {
                                MText mtext = new MText();
                                // The label takes the layer, colour, linetype and lineweight of
                                // its entity.
                                mtext.Layer = acEnt.Layer;
                                mtext.Color = acEnt.Color;
                                mtext.Linetype = acEnt.Linetype;
                                mtext.LineWeight = acEnt.LineWeight;
                                // The text height follows LTSCALE; for example, LTSCALE 500 gives
                                // a height of 250.
                                mtext.TextHeight = db.Ltscale * 0.5;
                                // Entries are joined with \P, the MText paragraph break, so each
                                // one sits on its own line.
                                for (int i = 0; i < XDATA_values.Count; i++)
                                {
                                    if (i == 0)
                                    {
                                        mtext.Contents = XDATA_values[i];
                                    }
                                    else
                                    {
                                        mtext.Contents += "\\P" + XDATA_values[i];
                                    }
                                }
                                // The DXF class name decides where the label goes. The selection
                                // filter admits only these five types.
                                string idxfname = selObj.ObjectId.ObjectClass.DxfName;
                                switch (idxfname)
                                {
                                    case "LWPOLYLINE":
                                    case "MLINE":
                                        Polyline polyline;
                                        if (idxfname == "MLINE")
                                        {
                                            // A multiline is converted to a polyline so the same
                                            // half-length placement works for both types.
                                            polyline = ((Mline)acEnt).ToPolyline();
                                        }
                                        else
                                        {
                                            polyline = (Polyline)acEnt;
                                        }
                                        double distance = polyline.Length / 2;
                                        Point3d pt = polyline.GetPointAtDist(distance);
                                        mtext.Location = pt;
                                        polyline.Dispose();
                                        break;
                                    case "INSERT":
                                        BlockReference blkRef = (BlockReference)acEnt;
                                        mtext.Location = blkRef.Position;
                                        blkRef.Dispose();
                                        break;
                                    case "POINT":
                                        DBPoint db_point = (DBPoint)acEnt;
                                        mtext.Location = db_point.Position;
                                        db_point.Dispose();
                                        break;
                                    case "HATCH":
                                        Hatch polygon = (Hatch)acEnt;
                                        // The label goes midway between the bounding-box corners.
                                        // For example, max (10,20) and min (0,0) give the vector
                                        // (-10,-20), halved to (-5,-10), so the point is (5,10).
                                        Extents3d? extents = polygon.Bounds;
                                        var bounds = (Extents3d)extents;
                                        Vector3d vector = bounds.MaxPoint.GetVectorTo(bounds.MinPoint);
                                        vector = vector.DivideBy(2);
                                        Point3d pt2 = bounds.MaxPoint.Add(vector);
                                        mtext.Location = pt2;
                                        polygon.Dispose();
                                        break;
                                }
                                // The label is added to the database only after its location is
                                // set, inside the same transaction as every other label.
                                blktblrec.AppendEntity(mtext);
                                tr.AddNewlyCreatedDBObject(mtext, true);
                            }
                        }
                    }
                    // All labels are committed together after the whole selection has been
                    // processed.
                    tr.Commit();
                }
            }
        }
    }
}
