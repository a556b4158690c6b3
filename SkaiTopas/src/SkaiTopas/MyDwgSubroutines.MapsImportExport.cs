/*
 * Provides drawing commands that open a web map at a picked point, attach orthophoto tiles that
 * cover a picked point, import a points text file as POINT entities with labels, check object data
 * against validation rules, and write 3x09 card data to a text file. Each command gets the active
 * document's editor and prompts the user there. Commands that read or change the drawing do it
 * inside one transaction, which they commit, and then report counts on the command line. The five
 * browse commands share BrowseMap and pass it only a function that turns the point into a URL.
 * InsertORT10LT relies on ReadWorldFile to place each image and to reject tiles it cannot place.
 * No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace SkaiTopas
{
    public partial class MyDwgSubroutines
    {
        public void BrowseGoogleEarth()
        {
            // The lambda only builds the URL. Picking the point, the Lithuania range check and
            // starting the browser all happen in BrowseMap.
            BrowseMap(p =>
            {
                double[] latLon = new[] { p.X, p.Y }.ConvertLKS94ToWGS84();
                // The invariant culture keeps a dot as the decimal separator whatever the Windows
                // locale, for example Lithuanian, which uses a comma. F6 gives six decimals, so
                // the two numbers never break the comma-separated URL.
                return "https://earth.google.com/web/@" + latLon[0].ToString("F6", CultureInfo.InvariantCulture) + "," + latLon[1].ToString("F6", CultureInfo.InvariantCulture) + ",0a,1000d,35y,0h,0t,0r";
            });
        }

        public void BrowseGeoportal()
        {
            // The (int) cast drops the fractions toward zero, so the portal gets whole LKS94
            // metres in drawing order, with X the easting and Y the northing.
            BrowseMap(p => "https://www.geoportal.lt/map/#x=" + (int)p.X + "&y=" + (int)p.Y + "&l=12");
        }

        public void BrowseRegia()
        {
            BrowseMap(p => "https://www.regia.lt/map/regia2?x=" + (int)p.X + "&y=" + (int)p.Y + "&scale=2000");
        }

        public void BrowseMapsLT()
        {
            BrowseMap(p => "https://www.maps.lt/map/?lang=lt#xy=" + (int)p.X + "," + (int)p.Y + "&z=2000");
        }

        public void BrowseLidarLT()
        {
            // The address is the same as in BrowseGeoportal, with b=lidar added.
            BrowseMap(p => "https://www.geoportal.lt/map/#x=" + (int)p.X + "&y=" + (int)p.Y + "&l=12&b=lidar");
        }

        /// <summary>
        /// Opens the web map built by url for a picked point (LKS94: X is the easting, Y the
        /// northing), when the point lies in Lithuania (the range Dlg_Kortele.Regia_Click checks).
        /// </summary>
        private void BrowseMap(Func<Point3d, string> url)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptPointResult ppr = ed.GetPoint("\nNurodyk vietą, kurią rodysi žemėlapyje: ");
            if (ppr.Status == PromptStatus.OK)
            {
                Point3d p = ppr.Value;
                // All four bounds are exclusive. A point at (500000, 6000000) passes, while a
                // point at the origin, as in a drawing not placed in LKS94, fails and only the
                // message below is written.
                if (p.X > 200000 && p.X < 685000 && p.Y > 5900000 && p.Y < 6260000)
                {
                    // UseShellExecute = true hands the URL to the shell, so it opens in the
                    // default browser. On .NET Core and later the default is false, and starting a
                    // URL as a program fails.
                    Process.Start(new ProcessStartInfo(url(p)) { UseShellExecute = true });
                }
                else
                {
                    // The message gives the coordinates in geodetic order: the northing p.Y as X
                    // and the easting p.X as Y.
                    ed.WriteMessage("\nTaškas nepatenka į Lietuvos teritoriją (X = " + (int)p.Y + ", Y = " + (int)p.X + ")! ");
                }
            }
        }

        /// <summary>
        /// Attaches, on layer ORT10LTSluoksnis and at the bottom of the draw order, every image in
        /// the ORT10LT_Path folder that covers the picked point. Each image is placed by its world
        /// file (.jgw, .tfw, .pgw … or the image name + "w"); images already attached are skipped.
        /// </summary>
        public void InsertORT10LT()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // The folder path comes from the saved settings. A missing or mistyped path ends the
            // command before the point prompt.
            string aplankas = Properties.Settings.Default.ORT10LT_Path;
            if (!Directory.Exists(aplankas))
            {
                ed.WriteMessage("\nNerastas ortofotonuotraukų aplankas „" + aplankas + "“! ");
                return;
            }
            PromptPointResult ppr = ed.GetPoint("\nNurodyk tašką, kurio ortofotonuotraukas įkelsi: ");
            if (ppr.Status != PromptStatus.OK) { return; }
            Point3d p = ppr.Value;

            // Holds the ids of the images attached in this run; it is used for the draw order move
            // and the final count.
            ObjectIdCollection ikelta = new ObjectIdCollection();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                ObjectId dictId = RasterImageDef.GetImageDictionary(db);
                // A drawing without an image dictionary gets one here, so that SetAt below has
                // somewhere to store each definition.
                if (dictId.IsNull) { dictId = RasterImageDef.CreateImageDictionary(db); }
                DBDictionary imageDict = (DBDictionary)trans.GetObject(dictId, OpenMode.ForWrite);
                BlockTableRecord currentSpace = db.GetCurrentSpace(trans, OpenMode.ForWrite);
                db.SetLayer(trans, Constants.ORT10LTSluoksnis, 7, "Continuous", -3, "Ortofotonuotraukos", false);
                // Turns on the reactors between raster images and their definitions, which
                // AssociateRasterDef below links.
                RasterImage.EnableReactors(true);

                // Every file in the folder is tried, whatever its type. ReadWorldFile returns null
                // for a file with no valid world file beside it, and the next check skips it.
                foreach (string failas in Directory.GetFiles(aplankas))
                {
                    // World file lines: A, D, B, E, C, F; pixel (col, row) centre = (A·col + B·row + C, D·col + E·row + F).
                    double[] w = ReadWorldFile(failas);
                    string vardas = Path.GetFileNameWithoutExtension(failas);
                    // The key is the file name without its extension. If two files share a name,
                    // the first one attached wins, and the second is skipped as already present.
                    if (w == null || imageDict.Contains(vardas)) { continue; }
                    // An unrotated tile lying wholly left of or above the point is skipped before its image is loaded.
                    if (w[1] == 0 && w[2] == 0 && ((p.X - w[4]) * Math.Sign(w[0]) < -Math.Abs(w[0]) || (p.Y - w[5]) * Math.Sign(w[3]) < -Math.Abs(w[3]))) { continue; }

                    RasterImageDef imageDef = new RasterImageDef();
                    imageDef.SourceFileName = failas;
                    // Load reads the image so that Size, its width and height in pixels, is known
                    // for the vectors below.
                    imageDef.Load();
                    // u is the whole image width as a world vector and v the whole height. Image
                    // rows run downward (E is usually negative), so v is negated to point up. With
                    // A = 0.5, E = −0.5, B = D = 0 and a 10000×10000 image, u = (5000, 0) and v =
                    // (0, 5000).
                    Vector3d u = new Vector3d(w[0], w[1], 0) * imageDef.Size.X;
                    Vector3d v = new Vector3d(-w[2], -w[3], 0) * imageDef.Size.Y;
                    // The first pixel's centre (C, F) is moved back half a pixel to its outer
                    // corner, the image's upper left, and subtracting v then gives the lower-left
                    // corner that RasterImage uses as origin. With C = 500000.25 and F =
                    // 5999999.75 this gives (500000, 6000000) − (0, 5000) = (500000, 5995000).
                    Point3d kampas = new Point3d(w[4] - (w[0] + w[2]) / 2, w[5] - (w[1] + w[3]) / 2, 0) - v;
                    // The point is inside when p − corner = s·u + t·v with s and t in [0, 1].
                    Vector3d d = new Vector3d(p.X - kampas.X, p.Y - kampas.Y, 0);
                    // The determinant equals −width·height·(A·E − B·D). ReadWorldFile rejects A·E
                    // − B·D = 0, so the division below cannot be by zero for a loaded image.
                    double det = u.X * v.Y - u.Y * v.X;
                    double s = (d.X * v.Y - d.Y * v.X) / det;
                    // Cramer's rule. Continuing the example, p = (502500, 5997500) gives d =
                    // (2500, 2500) and det = 25,000,000, so s = 12,500,000 / 25,000,000 = 0.5 and
                    // t = 0.5, and the tile is attached.
                    double t = (u.X * d.Y - u.Y * d.X) / det;
                    if (s < 0 || s > 1 || t < 0 || t > 1)
                    {
                        // The definition belongs to neither the database nor the transaction yet,
                        // so it is disposed here before moving to the next file.
                        imageDef.Dispose();
                        continue;
                    }

                    // SetAt stores the definition under the file name and returns its id.
                    // AddNewlyCreatedDBObject then puts it under the transaction, so a rollback
                    // removes it too.
                    ObjectId imageDefId = imageDict.SetAt(vardas, imageDef);
                    trans.AddNewlyCreatedDBObject(imageDef, true);
                    RasterImage image = new RasterImage();
                    image.SetDatabaseDefaults();
                    image.ImageDefId = imageDefId;
                    // The origin is the lower-left corner, and u and v span the full image, so
                    // each pixel lands where the world file puts it.
                    image.Orientation = new CoordinateSystem3d(kampas, u, v);
                    image.Layer = Constants.ORT10LTSluoksnis;
                    image.ShowImage = true;
                    currentSpace.AppendEntity(image);
                    trans.AddNewlyCreatedDBObject(image, true);
                    image.AssociateRasterDef(imageDef);
                    ikelta.Add(image.ObjectId);
                }
                // New entities draw over older ones by default. Moving the tiles to the bottom
                // keeps them under the existing linework.
                if (ikelta.Count > 0)
                {
                    DrawOrderTable drawOrder = (DrawOrderTable)trans.GetObject(currentSpace.DrawOrderTableId, OpenMode.ForWrite);
                    drawOrder.MoveToBottom(ikelta);
                }
                trans.Commit();
            }
            ed.WriteMessage(ikelta.Count > 0 ? "\nĮkelta ortofotonuotraukų: " + ikelta.Count + ". " : "\nNerasta naujų ortofotonuotraukų, dengiančių nurodytą tašką. ");
        }

        /// <summary>
        /// The six numbers of the image's world file, or null when it has none or it is not valid.
        /// </summary>
        private static double[] ReadWorldFile(string imageFile)
        {
            // ReadWorldFile tries two names in turn. For tile.jpg they are tile.jgw (first and
            // last letters of the extension + "w") and tile.jpgw. A .tif gives .tfw, and .jpeg
            // also gives .jgw. An extension shorter than three characters, or none, returns null.
            string ext = Path.GetExtension(imageFile);
            if (ext.Length < 3) { return null; }
            foreach (string worldFile in new[] { Path.ChangeExtension(imageFile, ext.Substring(0, 2) + ext.Substring(ext.Length - 1) + "w"), imageFile + "w" })
            {
                if (File.Exists(worldFile))
                {
                    // Blank lines are dropped first, so the six numbers must be the first six
                    // non-blank lines.
                    string[] eilutes = File.ReadAllLines(worldFile).Where(x => x.Trim().Length > 0).ToArray();
                    double[] w = new double[6];
                    for (int i = 0; i < 6; i++)
                    {
                        // A short or unparsable first candidate returns null at once; the second
                        // name is not tried.
                        if (i >= eilutes.Length || !double.TryParse(eilutes[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out w[i])) { return null; }
                    }
                    // A zero A·E − B·D would squash every pixel onto a line. Returning null here
                    // keeps InsertORT10LT from dividing by that zero.
                    return w[0] * w[3] - w[1] * w[2] == 0 ? null : w;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads a points file, one point a line: number, X, Y, H (geodetic order: X is the
        /// northing), separated by spaces, tabs, semicolons or commas. Draws each as a POINT at
        /// its height with its number and height written beside it, on the current layer. Lines
        /// that are not points (headers, blanks) are skipped.
        /// </summary>
        public void PointImport()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptOpenFileOptions pofo = new PromptOpenFileOptions("\nNurodyk taškų rinkmeną (numeris, X, Y, H): ");
            pofo.Filter = "Taškų rinkmena (*.txt;*.csv)|*.txt;*.csv|Visos rinkmenos (*.*)|*.*";
            PromptFileNameResult pfr = ed.GetFileNameForOpen(pofo);
            if (pfr.Status != PromptStatus.OK) { return; }

            List<GeodezinioPagrindoTaskas_StringNumber> taskai = new List<GeodezinioPagrindoTaskas_StringNumber>();
            int praleista = 0;
            // ReadAllLines reads UTF-8 unless the file starts with another byte order mark.
            foreach (string eilute in File.ReadAllLines(pfr.StringResult))
            {
                // A comma separates the fields only when nothing else does: it may be the decimal separator.
                string[] d = eilute.Split(new[] { ' ', '\t', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim(',')).ToArray();
                // The comma split is used only when the first split gave fewer than four fields.
                // So "12,6051234.56,512345.67,120.5", which forms one field above, becomes four.
                if (d.Length < 4) { d = eilute.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).ToArray(); }
                // Only X and Y must be numeric; the number and H are kept as text. A header such
                // as "Nr X Y H" has four fields but fails here and counts as skipped. Blank lines
                // are not counted.
                if (d.Length >= 4 && d[1].IsNumeric() && d[2].IsNumeric())
                {
                    taskai.Add(new GeodezinioPagrindoTaskas_StringNumber(d[0], d[1], d[2], d[3]));
                }
                else if (eilute.Trim().Length > 0)
                {
                    praleista++;
                }
            }

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord currentSpace = db.GetCurrentSpace(trans, OpenMode.ForWrite);
                // The text height is twice LTSCALE, so with LTSCALE = 1 the labels are 2 units
                // high.
                double aukstis = db.Ltscale * 2;
                // The local function uses the transaction and currentSpace of the enclosing block,
                // so it works only inside this using block.
                void Tekstas(string tekstas, Point3d vieta)
                {
                    DBText txt = new DBText();
                    txt.SetDatabaseDefaults();
                    txt.Position = vieta;
                    txt.Height = aukstis;
                    txt.TextString = tekstas;
                    currentSpace.AppendEntity(txt);
                    trans.AddNewlyCreatedDBObject(txt, true);
                }
                foreach (GeodezinioPagrindoTaskas_StringNumber t in taskai)
                {
                    // When yraH is false the point goes to elevation 0, while its label below
                    // still shows the H text as read.
                    double h = t.H.ToMyDouble(out bool yraH);
                    // The geodetic X (northing) becomes the drawing's Y, and the geodetic Y
                    // becomes the drawing's X.
                    Point3d vieta = new Point3d(t.Y.ToMyDouble(out _), t.X.ToMyDouble(out _), yraH ? h : 0);
                    DBPoint taskas = new DBPoint(vieta);
                    taskas.SetDatabaseDefaults();
                    currentSpace.AppendEntity(taskas);
                    trans.AddNewlyCreatedDBObject(taskas, true);
                    // With a height of 2, the number goes at +1, +1 from the point and H at +1,
                    // −3. This puts them to the upper right and lower right, one text height
                    // apart.
                    Tekstas(t.Numeris, vieta + new Vector3d(aukstis * 0.5, aukstis * 0.5, 0));
                    Tekstas(t.H, vieta + new Vector3d(aukstis * 0.5, -aukstis * 1.5, 0));
                }
                trans.Commit();
            }
            ed.WriteMessage("\nĮkelta taškų: " + taskai.Count + ", praleista eilučių: " + praleista + ". ");
        }

        /// <summary>
        /// Checks the property values of the model space objects against the rules of
        /// SkaiTopasDataValidators.json and lists the faults in the modeless Dlg_CheckData. ID
        /// point blocks are not checked on their own: their values belong to their object.
        /// </summary>
        public void CheckData()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // The rules come from the already loaded data set. If they are missing, nothing is
            // checked and no dialog opens.
            SkaiTopasDataSet.DataValidators taisykles = MyCommands.DataSet.DuomenuTikrinimas;
            if (taisykles?.DataValidatorCollection == null)
            {
                ed.WriteMessage("\nNerastos duomenų tikrinimo taisyklės (SkaiTopasDataValidators.json)! ");
                return;
            }
            List<Dialogs.CheckData.CheckDataResult> rezultatai = new List<Dialogs.CheckData.CheckDataResult>();
            int patikrinta = 0;
            IdPointsAnnotations idPointsAnnotations = new IdPointsAnnotations();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                foreach (ObjectId id in (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead))
                {
                    SkaiTopasDataSet.TIO_Row row = id.GetTIOrow(trans);
                    // Entities are skipped when they have no TIO row, when their code has no rule,
                    // or when they are block references (INSERT) whose code is an ID point name. A
                    // non-block entity with an ID point code is still checked.
                    if (row == null || !taisykles.DataValidatorCollection.ContainsKey(row.Kodas)
                        || (id.ObjectClass.DxfName == "INSERT" && MyCommands.DataSet.TIO.IdPointNamesList.Contains(row.Kodas))) { continue; }
                    patikrinta++;
                    // One idPointsAnnotations is created before the loop and passed by ref to each
                    // TIOentity, so a single instance serves the whole model space walk.
                    TIOentity eo = new TIOentity(id, trans, ref idPointsAnnotations, row);
                    if (!taisykles.IsValidData(row.Kodas, eo.XDATAValueCollection, out string klaida))
                    {
                        rezultatai.Add(new Dialogs.CheckData.CheckDataResult(row.Kodas + " „" + row.Pavadinimas + "“: " + klaida, new ObjectIdCollection { id }));
                    }
                }
                // Committing is the usual way to end a read-only transaction in AutoCAD. Aborting
                // it would change nothing and costs more.
                trans.Commit();
            }
            ed.WriteMessage("\nPatikrinta EO: " + patikrinta + ", rasta klaidų: " + rezultatai.Count + ". ");
            if (rezultatai.Count > 0)
            {
                Dialogs.CheckData.Dlg_CheckData form = new Dialogs.CheckData.Dlg_CheckData(rezultatai);
                Application.ShowModelessWindow(Application.MainWindow.Handle, form, true);
            }
        }

        /// <summary>
        /// Writes the cadastral data (KadastroDuomenys3x09 data list) of every 3x09 card block of
        /// the drawing to a text file, one block after another.
        /// </summary>
        public void Create3x09File()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            List<string> duomenys = new List<string>();
            PromptSelectionResult psr = ed.SelectAll(new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "INSERT") }));
            // SelectAll returns a status other than OK when nothing matches. That case falls
            // through to the empty-list message below.
            if (psr.Status == PromptStatus.OK)
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (SelectedObject so in psr.Value)
                    {
                        BlockReference br = (BlockReference)trans.GetObject(so.ObjectId, OpenMode.ForRead);
                        if (MyCommands.DataSet.TIO.CardNamesList.Contains(br.OriginName()))
                        {
                            // \P is the MText paragraph break. It becomes a real line break in the
                            // plain text file.
                            duomenys.Add(new KadastroDuomenys3x09(br, trans).ToDataList().Replace("\\P", Environment.NewLine));
                        }
                    }
                    trans.Commit();
                }
            }
            // The same message covers a drawing with no blocks and one whose blocks are not card
            // blocks.
            if (duomenys.Count == 0)
            {
                ed.WriteMessage("\nBrėžinyje nėra 3x09 EO (šulinių / kamerų)! ");
                return;
            }
            PromptSaveFileOptions psfo = new PromptSaveFileOptions("\nNurodyk 3x09 duomenų rinkmeną: ");
            psfo.Filter = "Tekstas (*.txt)|*.txt";
            // For an unsaved drawing such as Drawing1.dwg, the directory part is empty, so the
            // dialog falls back to its own starting folder.
            psfo.InitialDirectory = Path.GetDirectoryName(doc.Name);
            psfo.InitialFileName = Path.GetFileNameWithoutExtension(doc.Name) + "_3x09.txt";
            PromptFileNameResult pfr = ed.GetFileNameForSave(psfo);
            if (pfr.Status == PromptStatus.OK)
            {
                // Blocks are separated by an empty line. Encoding.UTF8 writes a byte order mark at
                // the start of the file.
                File.WriteAllText(pfr.StringResult, string.Join(Environment.NewLine + Environment.NewLine, duomenys), Encoding.UTF8);
                ed.WriteMessage("\nĮrašyta 3x09 EO: " + duomenys.Count + " – " + pfr.StringResult + " ");
            }
        }
    }
}
