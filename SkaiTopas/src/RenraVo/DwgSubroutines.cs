/*
 * Loads a road feature schema from an embedded JSON resource and exposes two AutoCAD commands that
 * use it. The constructor fills the static DataSet and the static Enabled flag; both commands read
 * that shared static state and do nothing while Enabled is false, which includes before any
 * instance has been built. KELD lets the user pick one drawing entity and opens a modal dialog
 * bound to it inside an open transaction. KELDX_SHP walks every feature class in DataSet and
 * selects entities on the layer of the same name by geometry type. It writes one shapefile per
 * layer, filling attributes from the entity XData, then packs the output folder into a ZIP next to
 * the drawing and deletes the folder.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using RenraVo.Dialogs;
using Newtonsoft.Json;

namespace RenraVo
{
    /// <summary>
    /// Holds AutoCAD command handlers whose state is static, so what the constructor sets is shared
    /// by every command call regardless of which instance built it.
    /// </summary>
    public class DwgSubroutines
    {
        /// <summary>
        /// Feature schema keyed by layer name, read from the embedded resource; KELDX_SHP iterates
        /// its Features without a null check, so it relies on the constructor having run first.
        /// </summary>
        public static KELDDataSet? DataSet { get; set; }
        /// <summary>
        /// Gate for both commands; its default is false, so the commands stay inert until the
        /// constructor sets it.
        /// </summary>
        private static bool Enabled;

        /// <summary>
        /// Sets the command gate and loads the embedded dataset; throws when no matching resource
        /// exists, so a successfully built instance always has DataSet assigned from the JSON.
        /// </summary>
        public DwgSubroutines(bool enabled)
        {
            Enabled = enabled;

            // Nuskaitomas projekto failas
            var assembly = Assembly.GetExecutingAssembly();
            // Resource names are matched by substring, so any embedded name containing the text
            // (for example "RenraVo.Data.keldDB.json") is accepted, and only the first match is
            // read.
            var resources = assembly.GetManifestResourceNames();
            bool resourceImported = false;
            foreach (var name in resources)
            {
                // Ieškoma tolesniam tvarkymui reikalingo failo
                if (name.Contains("keldDB.json"))
                {
                    // The stream and reader are disposed by the using blocks even though the loop
                    // is left with break right after deserialising.
                    using (var stream = assembly.GetManifestResourceStream(name))
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            // Kuriami duomenys
                            DataSet = JsonConvert.DeserializeObject<KELDDataSet>(reader.ReadToEnd());
                            // Marks success before leaving the loop; without this flag the check
                            // below would throw even after a successful load.
                            resourceImported = true;
                            break;
                        }
                    }
                }
            }

            // Rezultato tikrinimas
            if (!resourceImported)
            {
                // Stops construction outright, so callers never get an instance whose DataSet is
                // unset because the resource was missing.
                throw new System.Exception("KELD vidinis duomenų rinkinys nerastas. Programa sustabdoma.");
            }
        }

        /// <summary>
        /// Runs only when the garbage collector finalises an instance, so the moment the
        /// application settings are saved is not deterministic.
        /// </summary>
        ~DwgSubroutines()
        {
            SkaiTopas.Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Interactive command: the user picks one road entity and a modal dialog edits it through
        /// the transaction opened here.
        /// </summary>
        [CommandMethod("KELD")]
        public static void KELD()
        {
            // Returns silently when disabled, without any prompt or message.
            if (Enabled)
            {
                Document Doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Database Db = Doc.Database;
                Editor Ed = Doc.Editor;

                // The transaction spans the whole prompt and dialog, so the dialog works on
                // objects opened through this transaction rather than its own.
                using (Transaction Tr = Db.TransactionManager.StartTransaction())
                {

                    // Inicializuojama užklausa, siekiant pažymėti kelio elementą
                    PromptEntityOptions PrOpt = new PromptEntityOptions("\nParink kelio EO, kurio savybes keisi: ");
                    // With AllowNone, pressing Enter ends the prompt with a status other than OK,
                    // so the dialog is skipped and the empty transaction is still committed.
                    PrOpt.AllowNone = true;
                    PrOpt.SetRejectMessage("\nKlaida! Parink blokus, taškus, brūkšniavimus arba polilinijas: ");
                    // Passing false for exact match also accepts classes derived from each allowed
                    // type; any other entity type triggers the reject message and the prompt
                    // repeats.
                    PrOpt.AddAllowedClass(typeof(BlockReference), false);
                    PrOpt.AddAllowedClass(typeof(DBPoint), false);
                    PrOpt.AddAllowedClass(typeof(Hatch), false);
                    PrOpt.AddAllowedClass(typeof(Polyline), false);

                    ObjectId elementId = ObjectId.Null;
                    // Only a successful pick opens the dialog; cancel or an empty reply falls
                    // straight through to the commit.
                    PromptEntityResult Prres = Ed.GetEntity(PrOpt);
                    if (Prres.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                    {
                        // Iniciuojamas objekto dialogo langas
                        Dialogs.RoadDataDialog dataDialog = new Dialogs.RoadDataDialog(Prres.ObjectId,
                            Tr, Db);
                        // ShowModalWindow blocks until the dialog closes, so the commit below
                        // happens only after the user has finished editing.
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowModalWindow(Autodesk.AutoCAD.ApplicationServices.Application.MainWindow.Handle, dataDialog, true);
                    }

                    // Committing after the modal window closes keeps whatever the dialog changed
                    // through the transaction it was given.
                    Tr.Commit();
                }
            }
        }

        /// <summary>
        /// Exports every layer listed in DataSet to shapefiles and bundles them into a ZIP named
        /// after the drawing; it reports the result with a message box.
        /// </summary>
        [CommandMethod("KELDX_SHP")]
        public static void KELDX_SHP()
        {
            if (Enabled)
            {
                Document curDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
                Database Db = curDoc.Database;
                Editor Ed = curDoc.Editor;
                // Set only by the catch block; the finally block uses it to show the success
                // message only when nothing threw.
                bool cancelled = false;

                // Nustatomi būtini keliai
                string dwgFileName = Db.Filename;
                // Derives the output folder from the drawing path: for C:\proj\plan.dwg the folder
                // is C:\proj\plan and the archive C:\proj\plan.zip, with each layer written as
                // C:\proj\plan\<layer>.shp.
                string folderPath = Path.GetDirectoryName(dwgFileName) + "\\" + Path.GetFileNameWithoutExtension(dwgFileName);
                string zipFile = folderPath + ".zip";

                // Sukuriami aplankas
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                // Any exception in the export, ZIP step or folder removal is caught below and
                // shown to the user instead of reaching AutoCAD.
                try
                {
                    // Ištrinamas ZIP failas, jeigu toks egzistuoja
                    if (File.Exists(zipFile)) { File.Delete(zipFile); }

                    // Atidaroma tranzakcija
                    using (Transaction Tr = Db.TransactionManager.StartTransaction())
                    {
                        
                        // Struktūros pažymėjimo rezultatas
                        PromptSelectionResult selResult = null;

                        // Eina per visus priskyrimus
                        foreach (string layerName in DataSet.Features.Keys)
                        {
                            // Gaunamas atitinkamas feature
                            KELDDataSet.FeatureClass feature = DataSet.Features[layerName];

                            // Sukuriamas atributų sąrašas
                            List<string> atrNames = feature.Fields.Select(attr => attr.Name).ToList();

                            // Ieškomi objektai pagal sluoksnį
                            ArcShapeFile.eShapeType shpType = ArcShapeFile.eShapeType.shpNull;

                            // Chooses the selection filter and output shape type from the
                            // feature's geometry type string; each case assigns selResult, and the
                            // result is used after the switch.
                            switch (feature.ShapeType)
                            {
                                case "esriGeometryPoint":

                                    // Sukuriamas filtras
                                    TypedValue[] ptTypes = new TypedValue[7];
                                    // Builds the filter (layer = layerName AND (type POINT OR type
                                    // INSERT)), so points and block references on that layer are
                                    // both exported as point features.
                                    ptTypes.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                                    ptTypes.SetValue(new TypedValue((int)DxfCode.LayerName, layerName), 1);
                                    ptTypes.SetValue(new TypedValue((int)DxfCode.Operator, "<OR"), 2);
                                    ptTypes.SetValue(new TypedValue((int)DxfCode.Start, "POINT"), 3);        // Type = Point
                                    ptTypes.SetValue(new TypedValue((int)DxfCode.Start, "INSERT"), 4);       // Type = Block
                                    ptTypes.SetValue(new TypedValue((int)DxfCode.Operator, "OR>"), 5);
                                    ptTypes.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 6);

                                    SelectionFilter ptFltr = new SelectionFilter(ptTypes);

                                    // Pažymimi visi objektai
                                    selResult = Ed.SelectAll(ptFltr);

                                    // Every entity this filter can return is a DBPoint or a
                                    // BlockReference, which is why the point branch below only
                                    // needs to handle those two types.
                                    shpType = ArcShapeFile.eShapeType.shpPoint;

                                    break;
                                case "esriGeometryPolyline":

                                    // Sukuriamas filtras
                                    TypedValue[] plTypes = new TypedValue[4];
                                    plTypes.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                                    plTypes.SetValue(new TypedValue((int)DxfCode.LayerName, layerName), 1);
                                    // Only lightweight polylines (LWPOLYLINE, the Polyline class)
                                    // are selected; other polyline entities on the layer are not
                                    // exported.
                                    plTypes.SetValue(new TypedValue((int)DxfCode.Start, "LWPOLYLINE"), 2);   // Type = Polyline
                                    plTypes.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);

                                    SelectionFilter plFltr = new SelectionFilter(plTypes);

                                    // Pažymimi visi objektai
                                    selResult = Ed.SelectAll(plFltr);

                                    shpType = ArcShapeFile.eShapeType.shpPolyLine;

                                    break;
                                case "esriGeometryPolygon":

                                    // Sukuriamas filtras
                                    TypedValue[] hatchTypes = new TypedValue[4];
                                    hatchTypes.SetValue(new TypedValue((int)DxfCode.Operator, "<AND"), 0);
                                    hatchTypes.SetValue(new TypedValue((int)DxfCode.LayerName, layerName), 1);
                                    // Polygon features come only from hatches on the layer, and
                                    // their boundary becomes the shape.
                                    hatchTypes.SetValue(new TypedValue((int)DxfCode.Start, "HATCH"), 2);   // Type = Hatch
                                    hatchTypes.SetValue(new TypedValue((int)DxfCode.Operator, "AND>"), 3);

                                    SelectionFilter hatchFltr = new SelectionFilter(hatchTypes);

                                    // Pažymimi visi objektai
                                    selResult = Ed.SelectAll(hatchFltr);

                                    shpType = ArcShapeFile.eShapeType.shpPolygon;

                                    break;
                            }

                            // Jeigu atitikmenybių skaičius didesnis nei 0 - sukuriamas atskiras Shp failas
                            if (selResult != null && selResult.Status == PromptStatus.OK)
                            {
                                // Formuojamas Shp failas
                                string fileName = folderPath + "\\" + layerName + ".shp";

                                // Sukuriami shape objektai
                                using (ArcShapeFile.ShapeFile shp = new ArcShapeFile.ShapeFile())
                                {
                                    // Atidaromas failas įrašymui
                                    shp.Open(fileName, shpType);

                                    // Sukuria codepage
                                    shp.WriteCodePageFile();

                                    // Sukuria projekcijos failą
                                    shp.WriteProjection(ArcShapeFile.eGeocentricDatums.LKS_1994_Lithuania_TM);

                                    // Sukuriamas atitinkamas atributų rinkinys
                                    foreach (KELDDataSet.Field attr in feature.Fields)
                                    {
                                        // Maps each schema field type to a shapefile column type;
                                        // string fields take their declared length, while
                                        // integers, doubles and dates use the library's fixed
                                        // widths.
                                        switch (attr.Type)
                                        {
                                            case "esriFieldTypeString":
                                                // The cast to short assumes the declared string
                                                // length fits in a 16-bit value.
                                                shp.Fields.Add(attr.Name, ArcShapeFile.eFieldType.shpText, (short)attr.Length);
                                                break;
                                            case "esriFieldTypeInteger":
                                                shp.Fields.Add(attr.Name, ArcShapeFile.eFieldType.shpLong);
                                                break;
                                            case "esriFieldTypeDouble":
                                                shp.Fields.Add(attr.Name, ArcShapeFile.eFieldType.shpDouble);
                                                break;
                                            case "esriFieldTypeDate":
                                                shp.Fields.Add(attr.Name, ArcShapeFile.eFieldType.shpDate);
                                                break;
                                            default:
                                                // Any other schema type falls back to a 50-character
                                                // text column, so its values are written as text.
                                                shp.Fields.Add(attr.Name, ArcShapeFile.eFieldType.shpText, 50);
                                                break;
                                        }
                                    }

                                    // Įrašomos įrašų apibrėžtys į dbf failą
                                    shp.WriteFieldDefs();

                                    // Apdorojami pažymėti objektai
                                    foreach (SelectedObject selectedObject in selResult.Value)
                                    {
                                        // Tikrinimas, ar objektas nėra tuščias
                                        if (selectedObject != null)
                                        {
                                            // Tikrinimas, ar objektas su nustatytu ID egzistuoja duomenų bazėje
                                            if (selectedObject.ObjectId.IsValid)
                                            {
                                                // Traukiamas objektas pagal ID
                                                Entity ent = (Entity)Tr.GetObject(selectedObject.ObjectId, OpenMode.ForRead);

                                                // Skaitomi objekto deklaraciniai duomenys (XData)
                                                Dictionary<string, string?>? valuesList = ent.GetXDataValues(atrNames);
                                                // Entities whose XData gives no values for the
                                                // schema names (null or an empty dictionary) are
                                                // skipped and produce no record.
                                                if (valuesList != null && valuesList.Count > 0)
                                                {
                                                    // Sugeneruojama geometrija
                                                    bool geomWritten = false;
                                                    // Builds the vertex list of the current record from
                                                    // the entity according to the layer's shape type;
                                                    // geomWritten stays false when the entity is not of
                                                    // the expected class, so no record is written.
                                                    switch (shpType)
                                                    {
                                                        case ArcShapeFile.eShapeType.shpPoint:

                                                            // Tikrina, ar geometrinis objektas nėra blokas
                                                            Point3d ptLoc = Point3d.Origin;
                                                            // A point comes from DBPoint.Position and a block
                                                            // from its insertion point; only X and Y are
                                                            // exported and Z is dropped.
                                                            if (ent is DBPoint)
                                                            {
                                                                // Stulpelis
                                                                ptLoc = ((DBPoint)ent).Position;
                                                            }
                                                            else if (ent is BlockReference)
                                                            {
                                                                // Blokas
                                                                ptLoc = ((BlockReference)ent).Position;
                                                            }

                                                            // Sukuria geometriją
                                                            shp.Vertices.Add(ptLoc.X, ptLoc.Y);

                                                            geomWritten = true;

                                                            break;
                                                        case ArcShapeFile.eShapeType.shpPolyLine:

                                                            Polyline pl = ent as Polyline;
                                                            if (pl != null)
                                                            {
                                                                // The polyline is turned into a list of 2D vertices
                                                                // by the ToPoint2dList helper, and those vertices
                                                                // are added to the record in order.
                                                                List<Point2d> ptList = pl.ToPoint2dList(0.002, true);

                                                                int ptCount = ptList.Count;

                                                                for (int k = 0; k < ptCount; k++)
                                                                {
                                                                    shp.Vertices.Add(ptList[k].X, ptList[k].Y);
                                                                }

                                                                geomWritten = true;
                                                            }

                                                            break;
                                                        case ArcShapeFile.eShapeType.shpPolygon:

                                                            Hatch ht = ent as Hatch;
                                                            if (ht != null)
                                                            {
                                                                int[] segsStartIndex;
                                                                List<Point2d> ptList = ht.ToPoint2dList(out segsStartIndex);

                                                                // segsStartIndex holds the start index of each
                                                                // boundary part in ptList; each part after the first
                                                                // opens a new shape part, so a hatch with an outer
                                                                // loop and a hole becomes one polygon with two
                                                                // parts.
                                                                for(int k = 0; k < segsStartIndex.Length; k++)
                                                                {
                                                                    if(k > 0)
                                                                    {
                                                                        // Sukuriama nauja kontūro dalis
                                                                        shp.Vertices.NewPart();
                                                                    }

                                                                    // Sukuriamas poligonas
                                                                    // t - naujo poligono vertexø indeksas
                                                                    for (int t = segsStartIndex[k]; t < ((k == segsStartIndex.Length - 1) ? ptList.Count : segsStartIndex[k + 1]); t++)
                                                                    {
                                                                        // The last part runs to the end of ptList: with
                                                                        // starts {0, 5} and 9 points, part 1 gets indices
                                                                        // 0-4 and part 2 gets 5-8.
                                                                        shp.Vertices.Add(ptList[t].X, ptList[t].Y);
                                                                    }
                                                                }
                                                                
                                                                geomWritten = true;
                                                            }

                                                            break;
                                                    }

                                                    // Attributes are filled and the record written only
                                                    // when geometry was added, which keeps the attribute
                                                    // table and the geometry records aligned one-to-one.
                                                    if (geomWritten)
                                                    {
                                                        // Pildomos atributų reikšmės
                                                        foreach (string valueName in atrNames)
                                                        {
                                                            // A field is given a value only when its key is
                                                            // present and the text is non-empty; otherwise the
                                                            // else branch writes null.
                                                            if (valuesList.ContainsKey(valueName) && valuesList[valueName].Length > 0)
                                                            {
                                                                // Skaitomi atributai. Ádedama reikðmë. Ja pakeièiamas tipas
                                                                var fld = shp.Fields[valueName];
                                                                // Converts the XData text to the column's own type
                                                                // before assigning it; the column type was fixed
                                                                // when the field definitions were written.
                                                                switch (fld.Type)
                                                                {
                                                                    case ArcShapeFile.eFieldType.shpText:
                                                                        // Text columns receive the string unchanged.
                                                                        fld.Value = valuesList[valueName];
                                                                        break;
                                                                    case ArcShapeFile.eFieldType.shpLong:
                                                                        int intVal;
                                                                        // Text that does not parse is stored as null instead
                                                                        // of failing the export. Integers and dates parse in
                                                                        // the current culture, decimals with "." as the KELD
                                                                        // dialog writes them.
                                                                        if (int.TryParse(valuesList[valueName], out intVal))
                                                                        {
                                                                            fld.Value = intVal;
                                                                        }
                                                                        else
                                                                        {
                                                                            fld.Value = null;
                                                                        }
                                                                        break;
                                                                    case ArcShapeFile.eFieldType.shpDouble:
                                                                        double doubleVal;
                                                                        // Float style with the invariant culture accepts
                                                                        // "12.5" and "1e3" but rejects "12,5", which then
                                                                        // stores null.
                                                                        if(double.TryParse(valuesList[valueName], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out doubleVal))
                                                                        {
                                                                            fld.Value = doubleVal;
                                                                        }
                                                                        else
                                                                        {
                                                                            fld.Value = null;
                                                                        }
                                                                        break;
                                                                    case ArcShapeFile.eFieldType.shpDate:
                                                                        System.DateTime dateVal;
                                                                        if (System.DateTime.TryParse(valuesList[valueName], out dateVal))
                                                                        {
                                                                            fld.Value = dateVal;
                                                                        }
                                                                        else
                                                                        {
                                                                            fld.Value = null;
                                                                        }
                                                                        break;
                                                                    default:
                                                                        break;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // Clears the field explicitly so this record does
                                                                // not carry a value for this field.
                                                                shp.Fields[valueName].Value = null;
                                                            }
                                                        }

                                                        // Irasoma
                                                        shp.WriteShape();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // The drawing is only read, so committing changes nothing in the database;
                        // the ZIP is built afterwards from all layer files, and the deletion of
                        // the folder that follows leaves only the archive. The existing ZIP was
                        // removed earlier because CreateFromDirectory throws when the target file
                        // already exists.
                        Tr.Commit();
                    }

                    // Sukuria ZIP failà
                    ZipFile.CreateFromDirectory(folderPath, zipFile);

                    // Ðalina pagrindòná direktorijà
                    Directory.Delete(folderPath, true);
                }
                catch (System.Exception ex)
                {
                    // Shows the exception text to the user; cancelled is set so the finally block
                    // suppresses the success message.
                    System.Windows.MessageBox.Show("Įvyko klaida: \n" + ex.Message, "Klaida", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    cancelled = true;
                }
                finally
                {
                    // The success message appears only when the try block finished without an
                    // exception.
                    if (!cancelled)
                    {
                        System.Windows.MessageBox.Show("Kelio duomenys „Shapefile“ formatu sėkmingai sugeneruoti!", "Pranešimas", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    }
                }
            }
        }
    }
}
