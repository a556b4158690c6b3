/*
 * Loads reference tables for TIO codes, their properties (TIOS), classifier values, reports, plan
 * types, plan names, networks, devices and OD table names from JSON files beside the assembly,
 * then links them so that each TIO row gets its own ordered property list built from the attribute
 * definitions of the same-named block in the template drawing. Order matters: classifier lists are
 * attached to TIOS rows first, and TIO rows then copy those TIOS rows. The validator types check
 * attribute values against fixed values, classifiers, numeric bounds and diameter pairs, and build
 * Lithuanian error texts. A separate text file supplies layer, object type and colour rules for
 * GeoMap export.
 */
using System;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Exception = System.Exception;
using Autodesk.AutoCAD.Interop.Common;
using System.Drawing;
using Autodesk.AutoCAD.Colors;
using ManagedBlockTableRecord = Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Clipper2Lib;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using ArrayList = System.Collections.ArrayList;
using System.Text;
using System.Linq;
using Autodesk.AutoCAD.Internal.PropertyInspector;
using System.Windows.Forms;
using System.Windows;
using System.Net.Http;
using System.IO.Compression;
using Newtonsoft.Json;
using Autodesk.AutoCAD.Internal.Calculator.EE;
using EvleTec;
using ODLenteles = SkaiTopas.SkaiTopasDataSet.ODLenteles_DataTable;
using GMExportRules = SkaiTopas.SkaiTopasDataSet.GeoMapExportRules;


namespace SkaiTopas
{
    #region SkaiTopasDataSet Class
    /// <summary>
    /// Atitikmuo SkaiTopos AutoCAD duomenynui, pvz. TIO lentelei, TIO Savybių lentelės ištraukai...
    /// </summary>
    public class SkaiTopasDataSet
    {
        /// <summary>
        /// Reads SkaiTopasDB.json once and deserializes the same JSON text into each table type;
        /// with Json.NET's default handling each type fills only the array property it declares and
        /// ignores the rest. When a file is absent the matching fields stay null, except the export
        /// rules, which fall back to an empty instance, and the GeoMap objects, which are always
        /// built.
        /// </summary>
        public SkaiTopasDataSet()
        {
            string path = MyCommands.MyAssemblyPath + "\\SkaiTopasDB.json";
            if (File.Exists(path))
            {
                using (StreamReader sr = new StreamReader(path, Encoding.UTF8))
                {
                    string json = sr.ReadToEnd();
                    mvar_TIO = JsonConvert.DeserializeObject<TIO_DataTable>(json);
                    mvar_TIOS = JsonConvert.DeserializeObject<TIOS_DataTable>(json);
                    mvar_Klasifikatoriai = JsonConvert.DeserializeObject<Klasifikatoriai_DataTable>(json);
                    mvar_TIOG = JsonConvert.DeserializeObject<TIOG_DataTable>(json);
                    mvar_KTinklai = JsonConvert.DeserializeObject<KTinklai_DataTable>(json);
                    mvar_KIrenginiai = JsonConvert.DeserializeObject<KIrenginiai_DataTable>(json);
                    mvar_Ataskaitos = JsonConvert.DeserializeObject<Ataskaitos_DataTable>(json);
                    mvar_PlanoTipai = JsonConvert.DeserializeObject<PlanoTipai_DataTable>(json);
                    mvar_PlanoPavadinimai = JsonConvert.DeserializeObject<PlanoPavadinimai_DataTable>(json);
                    mvar_ODLenteles = JsonConvert.DeserializeObject<ODLenteles_DataTable>(json);

                    // TIOS rows must receive their classifier collections before TIO.Initialize
                    // runs, because TIO rows copy the classifier list, value set and 2014 map from
                    // those TIOS rows by reference; in the other order the copies would be null.
                    mvar_TIOS.Initialize(mvar_Klasifikatoriai);
                    mvar_TIO.Initialize(mvar_TIOS);

                    // Builds the code-to-name dictionary from the rows just deserialized; this
                    // must follow deserialization, since CodeODTableNames is not read from
                    // JSON-derived state until here.
                    mvar_ODLenteles.InitializeCodeODTableNames();

                }
            }
            // Validators come from their own file; if it is missing, DuomenuTikrinimas returns
            // null and callers of IsValidData would have no object to call.
            path = MyCommands.MyAssemblyPath + "\\SkaiTopasDataValidators.json";

            if (File.Exists(path))
            {
                using (StreamReader sr = new StreamReader(path, Encoding.UTF8))
                {
                    string json = sr.ReadToEnd();
                    mvar_DataValidators = JsonConvert.DeserializeObject<DataValidators>(json);
                }
            }

            // A default instance is assigned first so GMExportRules is non-null even without
            // GMExportRules.json; a present file replaces it completely.
            mvar_GMExportRules = new GeoMapExportRules();
            path = MyCommands.MyAssemblyPath + "\\GMExportRules.json";
            if (File.Exists(path))
            {
                using (StreamReader sr = new StreamReader(path, Encoding.UTF8))
                {
                    string json = sr.ReadToEnd();
                    mvar_GMExportRules = JsonConvert.DeserializeObject<GMExportRules>(json);
                }
            }

            // The GKTR object list reads its own text file in its constructor; without that file
            // the collection is empty and its lookups return null.
            mvar_GeoMapGKTRobjects = new GeoMapGKTRobjects();
        }

        /// <summary>
        /// Each table field is assigned only in the constructor and exposed through a property with
        /// a getter and no setter.
        /// </summary>
        private TIO_DataTable mvar_TIO;
        public TIO_DataTable TIO
        {
            get
            {
                return mvar_TIO;
            }
        }

        private TIOS_DataTable mvar_TIOS;
        public TIOS_DataTable TIOS
        {
            get
            {
                return mvar_TIOS;
            }
        }

        private Klasifikatoriai_DataTable mvar_Klasifikatoriai;
        public Klasifikatoriai_DataTable Klasifikatoriai
        {
            get { return mvar_Klasifikatoriai; }
        }

        private TIOG_DataTable mvar_TIOG;
        public TIOG_DataTable TIOG
        {
            get
            {
                return mvar_TIOG;
            }
        }

        private KTinklai_DataTable mvar_KTinklai;
        public KTinklai_DataTable KTInklai
        {
            get
            {
                return mvar_KTinklai;
            }
        }

        private KIrenginiai_DataTable mvar_KIrenginiai;
        public KIrenginiai_DataTable KIrenginiai
        {
            get
            {
                return mvar_KIrenginiai;
            }
        }

        private DataValidators mvar_DataValidators;
        public DataValidators DuomenuTikrinimas
        {
            get
            {
                return mvar_DataValidators;
            }
        }

        private Ataskaitos_DataTable mvar_Ataskaitos;
        public Ataskaitos_DataTable Ataskaitos
        {
            get
            {
                return mvar_Ataskaitos;
            }
        }

        private PlanoTipai_DataTable mvar_PlanoTipai;
        public PlanoTipai_DataTable PlanoTipai
        {
            get
            {
                return mvar_PlanoTipai;
            }
        }

        private PlanoPavadinimai_DataTable mvar_PlanoPavadinimai;
        public PlanoPavadinimai_DataTable PlanoPavadinimai
        {
            get
            {
                return mvar_PlanoPavadinimai;
            }
        }

        private ODLenteles_DataTable mvar_ODLenteles;
        public ODLenteles_DataTable ODLenteles
        {
            get
            {
                return mvar_ODLenteles;
            }
        }

        /// <summary>
        /// The field uses the nested class name and the property uses the GMExportRules alias from
        /// the using directives; both name the same class.
        /// </summary>
        private GeoMapExportRules mvar_GMExportRules;
        public GMExportRules GMExportRules
        {
            get
            {
                return mvar_GMExportRules;
            }
        }

        private GeoMapGKTRobjects mvar_GeoMapGKTRobjects;

        public GeoMapGKTRobjects GmGKTRobjects
        {
            get { return mvar_GeoMapGKTRobjects; }
        }

        /// <summary>
        /// Geometrinis elementas
        /// </summary>
        public enum GeometrinisElementas
        {
            /// <summary>
            /// Taškas
            /// </summary>
            Taskas = 1,
            /// <summary>
            /// Polilinija
            /// </summary>
            Polilinija = 2,
            /// <summary>
            /// (*Apibrėžta AutoCAD convert skripte)
            /// </summary>
            Plotas = 3,
            /// <summary>
            /// Tekstas
            /// </summary>
            Tekstas = 4,
            /// <summary>
            /// (*Apibrėžta AutoCAD convert skripte)
            /// </summary>
            PolilinijaTekstas = 5,
            /// <summary>
            /// (*Apibrėžta AutoCAD convert skripte)
            /// </summary>
            TaskasPolilinijaTekstas = 6,
            /// <summary>
            /// (*Apibrėžta AutoCAD convert skripte)
            /// </summary>
            TaskasPolilinijaTekstasLentele = 7,
            /// <summary>
            /// (*Apibrėžta AutoCAD convert skripte). Pvz: TIO 3152
            /// </summary>
            PolilinijaMultilinija = 8,
        }

        /// <summary>
        /// Savybės tipas
        /// </summary>
        public enum SavybesTipas
        {
            /// <summary>
            /// Realusis skaičius 0.00 / 0,00 (-)
            /// </summary>
            RealusisSkaicius = 1,
            /// <summary>
            /// Sveikasis skaičius 0 (-)
            /// </summary>
            SveikasisSkaicius = 2,
            /// <summary>
            /// Tekstas Ilgis (Max 100)
            /// </summary>
            Tekstas = 3,
            /// <summary>
            /// Trumpoji data YYMMDD (Ilgis 6)
            /// </summary>
            TrumpojiData = 4,
            /// <summary>
            /// Matmuo Korteleje +9.00/0.00 (-)
            /// </summary>
            MatmuoKorteleje = 5,
            /// <summary>
            /// Skersmuo Korteleje Φ 100/250 (-)
            /// </summary>
            SkersmuoKorteleje = 6,
            /// <summary>
            /// Kvartalo Pazymejimo Numeris ne vienodas visu objektu
            /// </summary>
            KvalPazNr = 7
        }

        /// <summary>
        /// Wraps the deserialized OD table list; lookups scan the array in order, so with repeated
        /// codes the first row wins.
        /// </summary>
        public class ODLenteles_DataTable
        {
            /// <summary>
            /// Teikiančiųjų objektinių duomenų (ODD) lentelių šablonų elementų reikšmės
            /// Kodas;Pavadinimas
            /// </summary>
            public ODLenteles_Row[] ODLenteles_Rows { get; set; }

            /// <summary>
            /// Returns the first row whose Kodas matches, or null; ContainsCode performs the same
            /// scan but reports only whether a match exists.
            /// </summary>
            public ODLenteles_Row FindByKodas(int Kodas)
            {
                foreach (ODLenteles_Row row in ODLenteles_Rows)
                    if (row.Kodas == Kodas)
                        return row;
                return null;
            }

            public bool ContainsCode(int Kodas)
            {
                foreach (ODLenteles_Row row in ODLenteles_Rows)
                    if (row.Kodas == Kodas)
                        return true;
                return false;
            }

            /// <summary>
            /// Stays null until InitializeCodeODTableNames is called, which the data set
            /// constructor does right after loading.
            /// </summary>
            public Dictionary<int, string> CodeODTableNames { get; set; }

            /// <summary>
            /// Rebuilds the dictionary from scratch on each call; Dictionary.Add throws
            /// ArgumentException if two rows share a Kodas, so codes in the JSON must be unique.
            /// </summary>
            public void InitializeCodeODTableNames()
            {
                CodeODTableNames = new Dictionary<int, string>();
                foreach (var odt in ODLenteles_Rows)
                {
                    CodeODTableNames.Add(odt.Kodas, odt.Pavadinimas);
                }
            }

        }

        /// <summary>
        /// Report list; its ID is the value that PlanoTipai_Row.Ataskaitos_ID refers to.
        /// </summary>
        public class Ataskaitos_DataTable
        {
            /// <summary>
            /// Ataskaitos_Rows
            /// </summary>
            public Ataskaitos_Row[] Ataskaitos_Rows { get; set; }

            /// <summary>
            /// Linear scan by ID; returns null when no report has that ID.
            /// </summary>
            public Ataskaitos_Row FindById(int Id)
            {
                foreach (Ataskaitos_Row row in Ataskaitos_Rows)
                {
                    if (row.ID == Id)
                    {
                        return row;
                    }
                }
                return null;
            }

        }

        /// <summary>
        /// Plan types belong to a report through Ataskaitos_ID, and plan names belong to a plan
        /// type through PlanoTipai_ID, giving a two-level chain from report to plan name.
        /// </summary>
        public class PlanoTipai_DataTable
        {
            /// <summary>
            /// Sąrašas PlanoŽymenų
            /// ID;Nr;Pavadinimas
            /// </summary>
            public PlanoTipai_Row[] PlanoTipai_Rows { get; set; }

            public PlanoTipai_Row FindById(int Id)
            {
                foreach (PlanoTipai_Row row in PlanoTipai_Rows)
                {
                    if (row.ID == Id)
                    {
                        return row;
                    }
                }
                return null;
            }

            /// <summary>
            /// Keeps names of plan types whose Ataskaitos_ID equals the argument, in array order,
            /// and returns an empty list rather than null when none match. Example: rows (ID 1,
            /// report 5, "A") and (ID 2, report 7, "B") with AtaskaitosId 5 yield ["A"].
            /// </summary>
            public List<string> GetPlanoTipai(int AtaskaitosId)
            {
                List<string> result = new List<string>();
                foreach (var row in PlanoTipai_Rows)
                {
                    if (row.Ataskaitos_ID == AtaskaitosId)
                    {
                        result.Add(row.Pavadinimas);
                    }
                }
                return result;
            }

            /// <summary>
            /// Returns every plan type name regardless of report; the same name under different
            /// reports appears more than once.
            /// </summary>
            public List<string> GetVisiPlanoTipai()
            {
                List<string> result = new List<string>();
                foreach (var row in PlanoTipai_Rows)
                {
                    result.Add(row.Pavadinimas);
                }
                return result;
            }
        }

        public class PlanoPavadinimai_DataTable
        {
            public PlanoPavadinimai_Row[] PlanoPavadinimai_Rows { get; set; }

            /// <summary>
            /// Linear scan by ID; returns null when no row matches.
            /// </summary>
            public PlanoPavadinimai_Row FindById(int Id)
            {
                foreach (var row in PlanoPavadinimai_Rows)
                {
                    if (row.ID == Id)
                    {
                        return row;
                    }
                }
                return null;
            }

            /// <summary>
            /// Same filtering one level down: keeps names whose PlanoTipai_ID equals the argument,
            /// in array order, and returns an empty list when none match.
            /// </summary>
            public List<string> GetPlanoPavadinimai(int PlanoTipaiId)
            {
                List<string> result = new List<string>();
                foreach (var row in PlanoPavadinimai_Rows)
                {
                    if (row.PlanoTipai_ID == PlanoTipaiId)
                    {
                        result.Add(row.Pavadinimas);
                    }
                }
                return result;
            }
        }

        public class KTinklai_DataTable
        {
            /// <summary>
            /// Apšvietimo ir šilumos tinklų identifikavimo TIO duomenų ir AutoCAD atvaizdavimo atitikmuo
            /// Kodas;Pavadinimas
            /// </summary>
            public KTinklai_Row[] KTinklai_Rows { get; set; }

            /// <summary>
            /// Compares TIO_Kodas as an exact, case-sensitive string and returns the first match or
            /// null.
            /// </summary>
            public KTinklai_Row FindByKodas(string Kodas)
            {
                foreach (KTinklai_Row _Row in KTinklai_Rows)
                {
                    if (_Row.TIO_Kodas == Kodas)
                    {
                        return _Row;
                    }
                }
                return null;
            }

            /// <summary>
            /// Joins network rows to device rows: for every network row with this TIO code, it adds
            /// the names of all device rows whose KTinklai_ID equals that network row's ID. Device
            /// rows are read through the static MyCommands.DataSet, not through a table held by
            /// this object, so that data set must already exist. Several matching network rows add
            /// their devices one after another, and repeated names are kept.
            /// </summary>
            public List<string> GetIrenginiaiList(string Kodas)
            {
                List<string> result = new List<string>();

                foreach (KTinklai_Row _Row in KTinklai_Rows)
                {
                    if (_Row.TIO_Kodas == Kodas)
                    {
                        var TinklaiID = _Row.ID;
                        foreach (var row in MyCommands.DataSet.KIrenginiai.KIrenginiai_Rows)
                        {
                            if (TinklaiID == row.KTinklai_ID)
                            {
                                result.Add(row.Pavadinimas);
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Plain array with no lookup methods; it is linked to networks only through KTinklai_ID in
        /// KTinklai_DataTable.GetIrenginiaiList.
        /// </summary>
        public class KIrenginiai_DataTable
        {
            /// <summary>
            /// Apšvietimo ir šilumos tinklų suskirstymas pagal DWG atvaizdavimo failus: ID;KTinklai_Nr;Pavadinimas
            /// </summary>
            public KIrenginiai_Row[] KIrenginiai_Rows { get; set; }
        }

        public class TIOG_DataTable
        {
            /// <summary>
            /// Teritorijos kodų grupės
            /// ID;Pavadinimas
            /// </summary>
            public TIOG_Row[] TIOG_Rows { get; set; }

            /// <summary>
            /// Linear scan by group ID; returns null when absent.
            /// </summary>
            public TIOG_Row FindByID(int ID)
            {
                foreach (TIOG_Row tiog_row in TIOG_Rows)
                {
                    if (tiog_row.ID == ID)
                        return tiog_row;
                }
                return null;
            }
        }

        /// <summary>
        /// Holds the TIO rows plus code sets that Initialize builds; every set is null until
        /// Initialize has run.
        /// </summary>
        public class TIO_DataTable
        {
            /// <summary>
            /// Teritorijos identifikavimo objektų (TIO) duomenų ir AutoCAD atvaizdavimo atitikmuo
            /// Kodas;Pavadinimas
            /// </summary>
            public TIO_Row[] TIO_Rows { get; set; }

            /// <summary>
            /// Exact, case-sensitive match on the string code; returns the first matching row or
            /// null.
            /// </summary>
            public TIO_Row FindByKodas(string Kodas)
            {
                foreach (TIO_Row row in TIO_Rows)
                    if (row.Kodas == Kodas)
                        return row;
                return null;
            }

            /// <summary>
            /// Gives the same answer as FindByKodas(Kodas) != null, stopping at the first match.
            /// </summary>
            public bool Has(string Kodas)
            {
                var result = false;
                foreach (TIO_Row row in TIO_Rows)
                {
                    if (row.Kodas == Kodas)
                    {
                        result = true;
                        break;
                    }
                }
                return result;
            }

            /// <summary>
            /// These sets are filled in Initialize: some from the TIO rows and template blocks,
            /// others as fixed literals.
            /// </summary>
            public HashSet<string> IdPointNamesList { get; set; }
            public HashSet<string> DirPointNamesList { get; set; }
            public HashSet<string> CoverNamesList { get; set; }
            public HashSet<string> CardNamesList { get; set; }
            public HashSet<string> CodesNotBelongingTopoPilnasTurinys { get; set; }
            public HashSet<string> CodesNotBelongingTopoBazinisTurinys { get; set; }
            public HashSet<string> UndergroundUtilityNetworksCodes { get; set; }

            /// <summary>
            /// Sets with a private setter can be replaced only by Initialize, but callers still
            /// receive the set object itself and can add to it.
            /// </summary>
            public HashSet<string> PolylinesMustBeClosed { get; private set; }

            public HashSet<string> SlopeIdPointNamesList { get; set; }
            /// <summary>
            /// (*Apibrėžta convert skripte) Objektai, kurie turės papildomą hidden polylinija, kurios vienas segmentas kerta kitus objektus
            /// </summary>
            public HashSet<string> LineObjectIdPointNamesList { get; set; }
            public HashSet<string> VFLtinkluLinijos { get; set; }
            public HashSet<string> DP_StoguDangos { get; private set; }
            public HashSet<string> DP_KietosDangos { get; private set; }
            public HashSet<string> DP_AkmenuGrindinioDangos { get; private set; }
            public HashSet<string> DP_DalinaiLaidziosDangos { get; private set; }
            public HashSet<string> DP_KietosDangosMedziaga { get; private set; }
            public HashSet<string> DP_DalinaiLaidziosDangosMedziaga { get; private set; }
            public HashSet<string> DP_AkmenuGrindinioDangosMedziaga { get; private set; }
            public HashSet<string> DP_LaidziosDangos { get; private set; }
            public HashSet<string> LineObjectsLenghtToIlgis { get; private set; }
            public HashSet<string> kVIdPointNamesList { get; private set; }
            public HashSet<string> BoundaryObjectsCodes { get; set; }

            /// <summary>
            /// Must run after TIOS_table.Initialize and while MyCommands.TemplateDatabase is open.
            /// It first fills the fixed code sets, then, for each TIO row, reads the attribute
            /// definitions of the template block named after the code, sorts the code into the
            /// derived sets, and builds the row's property list and its 2014/2020 name maps.
            /// Calling it again rebuilds every set from scratch.
            /// </summary>
            public void Initialize(TIOS_DataTable TIOS_table)
            {
                // The code sets from here down to the row loop are literals; their contents do not
                // depend on the JSON data.
                LineObjectsLenghtToIlgis = new HashSet<string>()
                {
                    "3101", "3102", "3103", "3108", "3198", "3201", "3202", "3298", "3301", "3398", "3401", "3498", "3501", "3598", "3601",
                    "3602", "3603", "3604", "3605", "3606", "3698", "3701", "3702", "3703", "3798", "3801", "3802", "3898", "3901", "3998"
                };

                DP_StoguDangos = new HashSet<string>()
                {
                    "2601", "2602", "2603", "2605", "2607", "2609", "2610", "2611", "2612", "2613", "2614", "2617"
                };

                DP_KietosDangos = new HashSet<string>()
                {
                    "2502", "2604", "2606", "2608", "2615", "2616", "2618", "2421", "2422", "2424", "2425"
                };

                DP_AkmenuGrindinioDangos = new HashSet<string>()
                {
                    "2423"
                };

                DP_DalinaiLaidziosDangos = new HashSet<string>()
                {
                    "2426", "2427"
                };

                DP_LaidziosDangos = new HashSet<string>()
                {
                    "2201", "2202", "2203", "2204", "2205", "2206",
                    "2301", "2302", "2303", "2304", "2305", "2306", "2307", "2308",
                    "2401", "2402", "2403", "2404", "2405", "2406", "2407", "2408", "2409", "2410", "2411", "2412", "2413", "2414"
                };

                // These three sets hold material abbreviations rather than TIO codes;
                // HashSet<string> with the default comparer matches them exactly and
                // case-sensitively.
                DP_KietosDangosMedziaga = new HashSet<string>()
                {
                    "asf", "tr", "c", "bet", "met", "asf gum", "gum", "pls"
                };

                DP_DalinaiLaidziosDangosMedziaga = new HashSet<string>()
                {
                    "grunt", "med", "bet kor", "met kor", "pls kor"
                };

                DP_AkmenuGrindinioDangosMedziaga = new HashSet<string>()
                {
                    "gr"
                };
                VFLtinkluLinijos = new HashSet<string>()
                {
                    "3501", "3502", "3601", "3602", "3603", "3604", "3605", "3701", "3702", "3703"
                };

                // These derived sets start empty and are filled inside the row loop below.
                LineObjectIdPointNamesList = new HashSet<string>();
                IdPointNamesList = new HashSet<string>();
                SlopeIdPointNamesList = new HashSet<string>();
                DirPointNamesList = new HashSet<string>();
                CoverNamesList = new HashSet<string>();
                // Membership here sets IsKortele for each row, which in turn decides which TIOS
                // rows the code may use in GetTIOS_Rows.
                CardNamesList = new HashSet<string>() { "3109", "3209", "3309", "3409", "3509", "3609", "3709", "3809", "3909" };
                CodesNotBelongingTopoPilnasTurinys = new HashSet<string>() { "3101", "3102", "3103", "3108", "3109", "3121", "3131", "3132", "3155", "3158", "3163", "3198", "3199", "3201", "3202", "3234", "3236", "3209", "3255", "3298", "3299", "3301", "3309", "3355", "3398", "3399", "3401", "3409", "3455", "3498", "3499", "3501", "3506", "3509", "3555", "3598", "3599", "3601", "3602", "3603", "3604", "3605", "3606", "3609", "3622", "3623", "3625", "3653", "3654", "3655", "3656", "3698", "3699", "3701", "3702", "3703", "3709", "3722", "3723", "3725", "3753", "3754", "3755", "3756", "3798", "3799", "3801", "3802", "3809", "3821", "3855", "3858", "3863", "3898", "3899", "3901", "3909", "3953", "3955", "3991", "3992", "3995", "3998", "3999" };
                BoundaryObjectsCodes = new HashSet<string>() { "2810", "2221", "2222", "2223", "2234", "2244", "2310", "2340", "2431", "2432", "2433", "2434", "2435", "2436", "2437", "2439", "2440", "2503", "2504", "2631", "2632", "2633", "2634", "2636", "2640", "2653", "2654", "2657", "2701", "2702", "2703", "2704", "2705", "2706", "2707", "2708", "2709", "2712", "2724" };
                UndergroundUtilityNetworksCodes = new HashSet<string>() { "3101", "3102", "3103", "3108", "3109", "3121", "3131", "3132", "3152", "3153", "3154", "3155", "3158", "3163", "3198", "3199", "3201", "3202", "3209", "3234", "3236", "3252", "3253", "3254", "3255", "3298", "3299", "3301", "3309", "3352", "3353", "3354", "3355", "3398", "3399", "3401", "3409", "3452", "3453", "3454", "3455", "3498", "3499", "3501", "3506", "3509", "3552", "3553", "3554", "3555", "3598", "3599", "3601", "3602", "3603", "3604", "3605", "3606", "3609", "3622", "3623", "3625", "3652", "3653", "3654", "3655", "3656", "3698", "3699", "3701", "3702", "3703", "3709", "3722", "3723", "3725", "3752", "3753", "3754", "3755", "3756", "3798", "3799", "3801", "3802", "3809", "3821", "3852", "3853", "3854", "3855", "3858", "3863", "3898", "3899", "3901", "3909", "3952", "3953", "3954", "3955", "3991", "3992", "3995", "3998", "3999" };

                // Built as a superset: every code of CodesNotBelongingTopoPilnasTurinys plus the
                // eleven codes added below.
                CodesNotBelongingTopoBazinisTurinys = new HashSet<string>();
                foreach (var str in CodesNotBelongingTopoPilnasTurinys)
                {
                    CodesNotBelongingTopoBazinisTurinys.Add(str);
                }
                CodesNotBelongingTopoBazinisTurinys.Add("2131");
                CodesNotBelongingTopoBazinisTurinys.Add("2132");
                CodesNotBelongingTopoBazinisTurinys.Add("2133");
                CodesNotBelongingTopoBazinisTurinys.Add("2134");
                CodesNotBelongingTopoBazinisTurinys.Add("2530");
                CodesNotBelongingTopoBazinisTurinys.Add("2671");
                CodesNotBelongingTopoBazinisTurinys.Add("2672");
                CodesNotBelongingTopoBazinisTurinys.Add("2673");
                CodesNotBelongingTopoBazinisTurinys.Add("2674");
                CodesNotBelongingTopoBazinisTurinys.Add("2675");
                CodesNotBelongingTopoBazinisTurinys.Add("2676");

                PolylinesMustBeClosed = new HashSet<string>()
                {
                    "2810", "3125", "3825", "3152", "3252", "3352", "3452", "3552", "3652", "3752", "3852", "3952"
                };

                kVIdPointNamesList = new HashSet<string>() { "3101", "3102", "3103", "3104", "3105", "3106", "3107", "3108" };

                // The transaction on the template drawing is used only to read the block table and
                // block definitions; every object is opened ForRead.
                using (var t = MyCommands.TemplateDatabase.TransactionManager.StartTransaction())
                {
                    foreach (TIO_Row row in TIO_Rows)
                    {
                        var TIO_code = row.Kodas;
                        // Replaces any SavybiuSarasas that came from JSON, so the template block's
                        // attribute tags become the only source of the tag list.
                        row.SavybiuSarasas = new List<string>();
                        row.IsKortele = CardNamesList.Contains(TIO_code);
                        // Example: "3155" starts with 3 and ends with 55, so it joins
                        // DirPointNamesList; "2155" does not.
                        if (TIO_code.StartsWith("3") && TIO_code.EndsWith("55"))
                        {
                            DirPointNamesList.Add(TIO_code);
                        }
                        if (TIO_code.StartsWith("3"))
                        {
                            // Example: "3121" and "3751" qualify by their endings, and the six
                            // codes named explicitly qualify whatever their ending.
                            if (TIO_code.EndsWith("21") || TIO_code.EndsWith("51")
                                    || TIO_code == "3532" || TIO_code == "3533"
                                    || TIO_code == "3630" || TIO_code == "3730" || TIO_code == "3770" || TIO_code == "3771")
                            {
                                CoverNamesList.Add(TIO_code);
                            }
                        }
                        // These three lists stay parallel to SavybiuSarasas: index i in each
                        // describes the i-th attribute tag, and GetTIOS_Rows relies on that
                        // alignment.
                        List<bool> SavybesTikSkaitymui = new List<bool>();
                        List<string> FiksuotosReiksmes = new List<string>();
                        List<bool> Matomumas = new List<bool>();
                        // The block table is read for every row; a row with no block named after
                        // its code gets no tags and therefore an empty property list.
                        BlockTable bt = (BlockTable)t.GetObject(MyCommands.TemplateDatabase.BlockTableId, OpenMode.ForRead);
                        if (bt.Has(row.Kodas))
                        {
                            ObjectId id = bt[row.Kodas];
                            ManagedBlockTableRecord btr =
                                (ManagedBlockTableRecord)t.GetObject(id, OpenMode.ForRead);
                            // Everything inside this branch, including the geometry-based sets,
                            // applies only when the block has attribute definitions; a polyline
                            // code whose block has none is not added to IdPointNamesList.
                            if (btr.HasAttributeDefinitions)
                            {
                                foreach (ObjectId attId in btr)
                                {
                                    // Only ATTDEF entities are read; other entities in the block
                                    // are skipped by their DXF class name without being opened.
                                    if (attId.ObjectClass.DxfName == "ATTDEF")
                                    {
                                        var attDef = (AttributeDefinition)t.GetObject(attId, OpenMode.ForRead);
                                        // Codes "_XY" and "0001" still go through the geometry and
                                        // slope checks but collect no tags.
                                        if (TIO_code != "_XY" && TIO_code != "0001")
                                        {
                                            row.SavybiuSarasas.Add(attDef.Tag);
                                            // Non-empty default text on an attribute definition
                                            // marks the property as read-only, and that text
                                            // becomes its fixed value; Matomumas holds the inverse
                                            // of the Invisible flag.
                                            SavybesTikSkaitymui.Add(attDef.TextString.Length > 0);
                                            FiksuotosReiksmes.Add(attDef.TextString);
                                            Matomumas.Add(!attDef.Invisible);
                                        }

                                    }
                                }

                                // Polyline, multiline-polyline and area codes go into
                                // IdPointNamesList; only the non-area ones also go into
                                // LineObjectIdPointNamesList. The name added is the name of the
                                // block found under the row's code.
                                if (row.Geometrinis_elementas == GeometrinisElementas.Polilinija
                                            || row.Geometrinis_elementas == GeometrinisElementas.PolilinijaMultilinija
                                            || row.Geometrinis_elementas == GeometrinisElementas.Plotas)
                                {
                                    IdPointNamesList.Add(btr.Name);
                                    if (row.Geometrinis_elementas != GeometrinisElementas.Plotas)
                                    {
                                        LineObjectIdPointNamesList.Add(btr.Name);
                                    }
                                }
                                // A tag spelled exactly "Nuolydis" puts the block into
                                // SlopeIdPointNamesList.
                                if (row.SavybiuSarasas.Contains("Nuolydis"))
                                {
                                    SlopeIdPointNamesList.Add(btr.Name);
                                }
                            }
                        }

                        // Builds this code's own copies of its TIOS rows, ordered like the block
                        // tags and carrying the read-only, fixed-value and visibility flags
                        // gathered above.
                        row.Savybes = GetTIOS_Rows(TIO_code, row.SavybiuSarasas, TIOS_table, row.IsKortele, SavybesTikSkaitymui, FiksuotosReiksmes, Matomumas);
                        // Two-way maps between 2014 and current property names, filled from the
                        // same rows so each holds the inverse pairs of the other.
                        row.Savybes2014_2020 = new Dictionary<string, string>();
                        row.Savybes2020_2014 = new Dictionary<string, string>();

                        row.HasAltitude = false;
                        foreach (TIOS_Row tios_row in row.Savybes)
                        {
                            // A property is mapped only when its 2014 name is non-empty and not
                            // "-1", and Diam_vid is never mapped. Dictionary.Add throws if two
                            // properties of one code share a 2014 name or a current name, which
                            // aborts Initialize.
                            if (tios_row.Pavadinimas2014.Length > 0 && tios_row.Pavadinimas != "Diam_vid" && tios_row.Pavadinimas2014 != "-1")
                            {
                                row.Savybes2014_2020.Add(tios_row.Pavadinimas2014, tios_row.Pavadinimas);
                                row.Savybes2020_2014.Add(tios_row.Pavadinimas, tios_row.Pavadinimas2014);
                            }
                            // HasAltitude becomes true only when one of the code's properties is
                            // named exactly "Altitude"; it is reset to false first for every row.
                            if (tios_row.Pavadinimas == "Altitude")
                            {
                                row.HasAltitude = true;
                            }
                        }
                    }
                    t.Commit();
                }
            }

            /// <summary>
            /// Builds the ordered property list of one code. Candidate TIOS rows are picked by the
            /// leading digit of their ID to match the code's family, kept only if named among the
            /// block tags and allowed for the code, then reordered to the tag order and stamped
            /// with the flags from the three parallel lists.
            /// </summary>
            private List<TIOS_Row> GetTIOS_Rows(string Kodas, List<string> Savybes, TIOS_DataTable TIOS_table, bool IsKortele, List<bool> SavybesTikSkaitymui, List<string> FiksuotosReiksmes, List<bool> Matomumas)
            {
                List<TIOS_Row> result = new List<TIOS_Row>();
                // With no tags or an empty code the candidate list stays empty, so the method
                // returns an empty list.
                if (Savybes.Count > 0 && Kodas.Length > 0)
                {
                    int pirmasSkaitmuo;
                    // A code whose first character is not a digit, such as "_XY", also yields no
                    // candidates.
                    if (int.TryParse(Kodas.Substring(0, 1), out pirmasSkaitmuo))
                    {
                        // Codes starting with 3 are treated as not IsGyvasis; every other leading
                        // digit counts as IsGyvasis.
                        bool IsGyvasis = true;
                        if (pirmasSkaitmuo == 3)
                            IsGyvasis = false;
                        foreach (TIOS_Row tios_row in TIOS_table.TIOS_Rows)
                        {
                            // Reduces the ID to its leading decimal digit. Example: ID 3045
                            // becomes 304, then 30, then 3.
                            int TiosIdSymbol = tios_row.ID;
                            while (TiosIdSymbol >= 10) TiosIdSymbol /= 10;
                            // Family rules: codes not starting with 3 use TIOS rows whose ID
                            // starts with 2; non-card 3-codes use IDs starting with 3; card codes
                            // use IDs starting with 4 or higher. A TIOS row fitting none of these
                            // is ignored for this code.
                            if (IsGyvasis && TiosIdSymbol == 2)
                            {
                                AddTIOSRowBySavybes(Savybes, tios_row, Kodas, ref result);
                            }
                            else if (!IsGyvasis && !IsKortele && TiosIdSymbol == 3)
                            {
                                AddTIOSRowBySavybes(Savybes, tios_row, Kodas, ref result);
                            }
                            else if (!IsGyvasis & IsKortele && TiosIdSymbol >= 4)
                            {
                                AddTIOSRowBySavybes(Savybes, tios_row, Kodas, ref result);
                            }
                        }
                    }
                }
                // The second pass orders by tag: for each tag in block order, the first candidate
                // with that name is taken. Tags without a candidate are dropped, so ret can be
                // shorter than Savybes, while the flag index i still follows the tag list.
                List<TIOS_Row> ret = new List<TIOS_Row>();

                var i = -1;
                foreach (var s in Savybes)
                {
                    i++;
                    foreach (var row in result)
                    {
                        if (row.Pavadinimas == s)
                        {
                            row.TikSkaitymui = SavybesTikSkaitymui[i];
                            row.FiksuotaReiksme = FiksuotosReiksmes[i];
                            row.Matoma = Matomumas[i];
                            // A read-only property keeps its fixed value, so its classifier
                            // choices are replaced by a new empty list; the list object shared
                            // with the TIOS table row is left untouched.
                            if (SavybesTikSkaitymui[i] && row.Klasifikatoriai.Count > 0)
                            {
                                row.Klasifikatoriai = new List<Klasifikatoriai_Row>();
                            }
                            ret.Add(row);
                            break;
                        }
                    }
                }

                return ret;
            }
            /// <summary>
            /// Creates a fresh TIOS_Row so that per-code flags set later do not alter the shared
            /// TIOS table row, although the classifier list, value set and 2014 map remain the same
            /// objects. The copy is added to r only if its name is among the tags in s and its
            /// Kodai is empty or lists code k.
            /// </summary>
            private void AddTIOSRowBySavybes(List<string> s, TIOS_Row t, string k, ref List<TIOS_Row> r)
            {
                TIOS_Row row = new TIOS_Row();
                row.ID = t.ID;
                row.Pavadinimas = t.Pavadinimas;
                row.Apibudinimas = t.Apibudinimas;
                row.Tipas = t.Tipas;
                row.Klasifikatorius = t.Klasifikatorius;
                row.Pavadinimas2014 = t.Pavadinimas2014;
                row.Kodai = t.Kodai;
                row.TuriAtitiktiKlasifikatoriu = t.TuriAtitiktiKlasifikatoriu;
                row.Klasifikatoriai = t.Klasifikatoriai;
                row.KlasifikatoriausReiksmes = t.KlasifikatoriausReiksmes;
                row.KlasifikatoriausReiksmes2014_2020 = t.KlasifikatoriausReiksmes2014_2020;
                row.TikSkaitymui = t.TikSkaitymui;
                row.Matoma = t.Matoma;

                if (s.Contains(t.Pavadinimas))
                {
                    // An empty Kodai admits the property for every code of its family.
                    if (t.Kodai.Length == 0)
                    {
                        r.Add(row);
                    }
                    else
                    {
                        // Kodai uses '/' as separator and matches whole codes. Example:
                        // "3101/3201" admits "3201" but not "320".
                        var kodai = t.Kodai.Split('/').ToList();
                        if (kodai.Contains(k))
                        {
                            r.Add(row);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Property definitions shared by all codes; Initialize attaches each property's classifier
        /// values.
        /// </summary>
        public class TIOS_DataTable
        {
            /// <summary>
            /// Teritorijos identifikavimo savybių (TIOS) duomenų ir AutoCAD atvaizdavimo atitikmuo
            /// </summary>
            public TIOS_Row[] TIOS_Rows { get; set; }

            /// <summary>
            /// For each property, collects every classifier row with the same Klasifikatorius name,
            /// their values as a set, and a map from each 2014 value to the current value. Rows
            /// without a classifier name get empty collections, so later lookups such as
            /// PatikslintaReiksmeJeiGKTR2014 do not meet null.
            /// </summary>
            public void Initialize(Klasifikatoriai_DataTable Klasifikatoriai_table)
            {
                foreach (TIOS_Row row in TIOS_Rows)
                {
                    row.KlasifikatoriausReiksmes = new HashSet<string>();
                    List<Klasifikatoriai_Row> klasifikatoriai = new List<Klasifikatoriai_Row>();
                    var klasifikatoriausReiksmes2014_2020 = new Dictionary<string, string>();

                    if (row.Klasifikatorius.Length > 0)
                    {
                        foreach (Klasifikatoriai_Row klasifikatoriaus_row in Klasifikatoriai_table.Klasifikatoriai_Rows)
                        {
                            if (klasifikatoriaus_row.Klasifikatorius == row.Klasifikatorius)
                            {

                                klasifikatoriai.Add(klasifikatoriaus_row);
                                row.KlasifikatoriausReiksmes.Add(klasifikatoriaus_row.Reiksme);
                                if (klasifikatoriaus_row.Reiksmes2014.Length > 0)
                                {
                                    // Reiksmes2014 may list several old values separated by '/',
                                    // each mapped to the same current value. Example: Reiksme
                                    // "bet" with Reiksmes2014 "B/BT" adds B→bet and BT→bet.
                                    // Dictionary.Add throws if one old value appears twice within
                                    // the same classifier.
                                    var _reiksmes2014 = klasifikatoriaus_row.Reiksmes2014.Split('/').ToList();
                                    foreach (var r2014 in _reiksmes2014)
                                    {
                                        klasifikatoriausReiksmes2014_2020.Add(r2014, klasifikatoriaus_row.Reiksme);
                                    }
                                }
                            }
                        }


                    }
                    row.Klasifikatoriai = klasifikatoriai;
                    row.KlasifikatoriausReiksmes2014_2020 = klasifikatoriausReiksmes2014_2020;
                }
            }

            /// <summary>
            /// Exact, case-sensitive name match across all property definitions.
            /// </summary>
            public bool Has(string Pavadinimas)
            {
                foreach (TIOS_Row row in TIOS_Rows)
                {
                    if (row.Pavadinimas == Pavadinimas)
                    {
                        return true;
                    }
                }
                return false;
            }

            /// <summary>
            /// The first definition with the given name decides: true only for the real or integer
            /// type. An unknown name returns false.
            /// </summary>
            public bool IsNumeric(string Pavadinimas)
            {
                var result = false;
                foreach (TIOS_Row row in TIOS_Rows)
                {
                    if (row.Pavadinimas == Pavadinimas)
                    {
                        if (row.Tipas == SavybesTipas.RealusisSkaicius || row.Tipas == SavybesTipas.SveikasisSkaicius)
                        {
                            result = true;
                        }
                        break;
                    }
                }
                return result;
            }
        }

        public class Klasifikatoriai_DataTable
        {
            /// <summary>
            /// Savybių klasifikatoriaus apibrėžimas
            /// </summary>
            public Klasifikatoriai_Row[] Klasifikatoriai_Rows { get; set; }

        }

        public class TIOG_Row
        {
            /// <summary>
            /// ID
            /// </summary>
            public int ID { get; set; }
            /// <summary>
            /// Pavadinimas Aprasas
            /// </summary>
            public string Pavadinimas { get; set; }
            /// <summary>
            /// Apibudinimas
            /// </summary>
            public string Apibudinimas { get; set; }
            /// <summary>
            /// Colour number
            /// </summary>
            public short Spalva { get; set; }
            /// <summary>
            /// Lineweight value AutoCAD
            /// </summary>
            public int Storis { get; set; }


        }

        /// <summary>
        /// Row deserialized from JSON; SavybiuSarasas, Savybes, the two name maps, IsKortele and
        /// HasAltitude are overwritten by TIO_DataTable.Initialize.
        /// </summary>
        public class TIO_Row
        {
            /// <summary>
            /// Kodas: 3101
            /// </summary>
            public string Kodas { get; set; }
            /// <summary>
            /// Colour number
            /// </summary>
            public short Spalva { get; set; }
            /// <summary>
            /// Lineweight value AutoCAD
            /// </summary>
            public int Storis { get; set; }
            /// <summary>
            /// Geometrinis elementas
            /// </summary>
            public GeometrinisElementas Geometrinis_elementas { get; set; }
            /// <summary>
            /// Colour number
            /// </summary>
            public short Bruksniuotes_spalva { get; set; }
            /// <summary>
            /// Taip – bruksniuotė atvaizduojama pagal contour.shx šriftą; Ne – bruksniuotė atvaizduojama pagal geomap.shx šriftą.
            /// </summary>
            public string Bruksniuote_riboja { get; set; }
            /// <summary>
            /// Trumpas aprašymas
            /// </summary>
            public string Pavadinimas { get; set; }
            /// <summary>
            /// Pilnas aprašymas
            /// </summary>
            public string Apibudinimas { get; set; }
            /// <summary>
            /// Yra bazinis objektas
            /// </summary>
            public bool Bazinis { get; set; }

            /// <summary>
            /// Atitinkami savybių verčių apibrėžimai
            /// </summary>
            public List<TIOS_Row> Savybes { get; set; }


            /// <summary>
            /// Attribute tags of the template block in block order; Savybes is ordered to follow
            /// this list.
            /// </summary>
            public List<string> SavybiuSarasas { get; set; }
            public Dictionary<string, string> Savybes2014_2020 { get; set; }
            public Dictionary<string, string> Savybes2020_2014 { get; set; }

            public int GrupesID { get; set; }

            /// <summary>
            /// Searches only this code's own property copies and returns null for names the code
            /// lacks; a foreach over Savybes before Initialize has built it throws
            /// NullReferenceException.
            /// </summary>
            public TIOS_Row FindTIOSrowByPavadinimas(string Pavadinimas)
            {
                foreach (TIOS_Row tios_row in Savybes)
                {
                    if (tios_row.Pavadinimas == Pavadinimas)
                    {
                        return tios_row;
                    }
                }
                return null;
            }

            public bool IsKortele { get; set; }
            public bool HasAltitude { get; set; }
        }

        public class TIOS_Row
        {
            /// <summary>
            /// The leading decimal digit of ID assigns the property to a code family in
            /// GetTIOS_Rows.
            /// </summary>
            public int ID { get; set; }
            /// <summary>
            /// Pavadinimas
            /// </summary>
            public string Pavadinimas { get; set; }
            /// <summary>
            /// Apibudinimas
            /// </summary>
            public string Apibudinimas { get; set; }
            /// <summary>
            /// Tipas
            /// </summary>
            public SavybesTipas Tipas { get; set; }
            /// <summary>
            /// Sąrašo pavadinimas, kuriame surašytos galimos savybių reikšmės
            /// </summary>
            public string Klasifikatorius { get; set; }
            /// <summary>
            /// Atitikmuo iš GKTR 2014 versijos
            /// </summary>
            public string Pavadinimas2014 { get; set; }
            /// <summary>
            /// Kodai, kurie turi savybes. Pvz 3101, 3201, 3301...
            /// </summary>
            public string Kodai { get; set; }
            /// <summary>
            /// Ar turi atitikti klasifikatoriaus reikšmes
            /// </summary>
            public bool TuriAtitiktiKlasifikatoriu { get; set; }

            /// <summary>
            /// Klasifikatoriaus reikšmės
            /// </summary>
            public List<Klasifikatoriai_Row> Klasifikatoriai { get; set; }


            /// <summary>
            /// Filled by TIOS_DataTable.Initialize; ReiksmeYraTeisinga checks membership here when
            /// TuriAtitiktiKlasifikatoriu is set.
            /// </summary>
            public HashSet<string> KlasifikatoriausReiksmes { get; set; }
            /// <summary>
            /// An empty value is accepted without checks. Otherwise a read-only property must equal
            /// its fixed value exactly, a classifier-bound property must be one of the classifier
            /// values, and any other property is checked against its type by
            /// Functions.ValueIsValid. The result is false exactly when KlaidosPranesimas ends up
            /// non-null.
            /// </summary>
            public bool ReiksmeYraTeisinga(string Reiksme, out string KlaidosPranesimas)
            {
                bool result = true;
                KlaidosPranesimas = null;
                if (Reiksme.Length > 0)
                {
                    // Read-only takes precedence, so the classifier is not consulted for such
                    // properties.
                    if (TikSkaitymui)
                    {
                        if (Reiksme != FiksuotaReiksme)
                        {
                            KlaidosPranesimas = "savybės „" + Pavadinimas + "“ reikšmė nėra lygi „" + FiksuotaReiksme + "“";
                        }
                    }
                    else
                    {
                        if (TuriAtitiktiKlasifikatoriu)
                        {
                            if (!KlasifikatoriausReiksmes.Contains(Reiksme))
                            {
                                KlaidosPranesimas = "savybės „" + Pavadinimas + "“ reikšmė prieštarauja klasifikatoriui „" + Klasifikatorius + "“";
                            }
                        }
                        else
                        {
                            Functions.ValueIsValid(Pavadinimas, Reiksme, Tipas, out KlaidosPranesimas);
                        }
                    }
                }

                if (KlaidosPranesimas != null)
                {
                    result = false;
                }
                return result;
            }
            public Dictionary<string, string> KlasifikatoriausReiksmes2014_2020 { get; set; }

            /// <summary>
            /// Translates a value written with the 2014 classifier into its current form; a value
            /// without a mapping, including one already current, comes back unchanged.
            /// </summary>
            public string PatikslintaReiksmeJeiGKTR2014(string Reiksme)
            {
                if (KlasifikatoriausReiksmes2014_2020.ContainsKey(Reiksme))
                {
                    return KlasifikatoriausReiksmes2014_2020[Reiksme];
                }
                return Reiksme;
            }
            /// <summary>
            /// These three are set per code from the template attribute definitions in
            /// GetTIOS_Rows, on copies that belong to a single code.
            /// </summary>
            public bool TikSkaitymui { get; set; }
            public string FiksuotaReiksme { get; set; }
            public bool Matoma { get; set; }
        }

        public class Klasifikatoriai_Row
        {
            public int ID { get; set; }
            /// <summary>
            /// Klasifikatoriaus reikšmių sąrašo pavadinimas
            /// </summary>
            public string Klasifikatorius { get; set; }
            /// <summary>
            /// Sąrašo eilutės reikšmė
            /// </summary>
            public string Reiksme { get; set; }
            /// <summary>
            /// Savybes aprašančio žodžio paaiškinimas
            /// </summary>
            public string Apibudinimas { get; set; }
            /// <summary>
            /// '/'-separated list of old values, split and mapped to Reiksme by
            /// TIOS_DataTable.Initialize.
            /// </summary>
            public string Reiksmes2014 { get; set; }

        }

        public class KTinklai_Row
        {
            public int ID { get; set; }
            /// <summary>
            /// Compared with string codes in KTinklai_DataTable lookups, exact and case-sensitive.
            /// </summary>
            public string TIO_Kodas { get; set; }
            public string Pavadinimas { get; set; }
        }

        public class KIrenginiai_Row
        {
            public int ID { get; set; }
            /// <summary>
            /// Refers to KTinklai_Row.ID; GetIrenginiaiList joins on it.
            /// </summary>
            public int KTinklai_ID { get; set; }
            public string Pavadinimas { get; set; }
        }


        public class Ataskaitos_Row
        {
            public int ID { get; set; }
            public string Pavadinimas { get; set; }
        }

        public class PlanoTipai_Row
        {
            public int ID { get; set; }
            public int Ataskaitos_ID { get; set; }
            public string Pavadinimas { get; set; }
        }

        public class PlanoPavadinimai_Row
        {
            public int ID { get; set; }
            public int PlanoTipai_ID { get; set; }
            public string Pavadinimas { get; set; }
        }

        public class ODLenteles_Row
        {
            /// <summary>
            /// Integer code, unlike the string codes used by the TIO tables.
            /// </summary>
            public int Kodas { get; set; }
            public string Pavadinimas { get; set; }
        }

        public class DataValidators
        {
            public DataValidators()
            {
            }

            /// <summary>
            /// Keyed by TIO code, as looked up in IsValidData.
            /// </summary>
            public Dictionary<string, DataValidator> DataValidatorCollection { get; set; }

            /// <summary>
            /// A code without a validator entry passes with a null message; otherwise that code's
            /// DataValidator decides and supplies the message.
            /// </summary>
            public bool IsValidData(string TIOcode, Dictionary<string, string> TIOdata, out string DataErrorMessage)
            {
                bool result = true;
                DataErrorMessage = null;
                if (DataValidatorCollection.ContainsKey(TIOcode))
                {
                    result = DataValidatorCollection[TIOcode].IsValid(TIOdata, out DataErrorMessage);
                }
                return result;
            }
        }

        public class DataValidator
        {

            /// <summary>
            /// Field names compared with the keys of Data and FieldValidatorCollection; they must
            /// match exactly.
            /// </summary>
            private readonly string Diamvid = "Diam_vid";
            private readonly string Diamisor = "Diam_isor";

            /// <summary>
            /// When true, the two diameter fields are taken out of the per-field loop and checked
            /// together as a pair afterwards.
            /// </summary>
            public bool HasDiameters;

            public DataValidator()
            {
            }

            public Dictionary<string, FieldValidator> FieldValidatorCollection { get; set; }

            /// <summary>
            /// Runs each field validator whose field is present in Data, skipping absent fields,
            /// then applies the diameter pair rule if enabled, and joins all messages with "; " in
            /// the order collected. An empty Data passes unless HasDiameters is set.
            /// </summary>
            public bool IsValid(Dictionary<string, string> Data, out string ErrorMessage)
            {
                bool result = true;
                ErrorMessage = "";
                bool DMisorTuscias = true;
                bool DVidTuscias = true;
                var messageList = new List<string>();
                foreach (var field in FieldValidatorCollection.Keys)
                {
                    if (Data.ContainsKey(field))
                    {
                        // Without diameters every present field is checked here; with diameters,
                        // all present fields except Diam_isor and Diam_vid.
                        if (!HasDiameters || (HasDiameters && field != Diamisor && field != Diamvid))
                        {
                            if (!FieldValidatorCollection[field].IsValid(Data[field], out var message))
                            {
                                messageList.Add(message);
                            }
                        }
                    }
                }

                // Pair rule: both missing or empty is an error; otherwise each filled value is
                // validated, and an empty outer diameter yields a warning text. Example: Diam_isor
                // "" with Diam_vid "100" produces the warning, which goes into messageList like
                // any error, so IsValid returns false.
                if (HasDiameters)
                {
                    var dmMessage = "";
                    if (Data.ContainsKey(Diamisor))
                        DMisorTuscias = Data[Diamisor].Length == 0;

                    if (Data.ContainsKey(Diamvid))
                        DVidTuscias = Data[Diamvid].Length == 0;

                    if (DMisorTuscias && DVidTuscias)
                    {
                        dmMessage = "abiejų savybių „" + Diamisor + "“ ir „" + Diamvid + "“ reikšmės negali būti tuščios";
                    }
                    else
                    {
                        if (!DMisorTuscias)
                        {
                            // FieldValidatorCollection is indexed directly, so with HasDiameters
                            // set a validator must exist for each diameter that has a value, or a
                            // KeyNotFoundException is thrown.
                            if (!FieldValidatorCollection[Diamisor].IsValid(Data[Diamisor], out string message))
                            {
                                dmMessage = message;
                            }
                        }
                        else
                        {
                            dmMessage = "Įspėjimas:  savybės „" + Diamisor + "“ reikšmė yra tuščia";
                        }
                        if (!DVidTuscias)
                        {
                            if (!FieldValidatorCollection[Diamvid].IsValid(Data[Diamvid], out var message))
                            {
                                // The inner-diameter message is appended after any outer-diameter
                                // message, so both appear in one entry.
                                if (dmMessage.Length == 0)
                                {
                                    dmMessage = message;
                                }
                                else
                                {
                                    dmMessage = dmMessage + "; " + message;
                                }
                            }
                        }
                    }

                    if (dmMessage.Length > 0)
                    {
                        messageList.Add(dmMessage);
                    }
                }

                // Example: messages ["a", "b"] give ErrorMessage "a; b"; with none, ErrorMessage
                // stays "" and the result is true.
                if (messageList.Count > 0)
                {
                    result = false;
                    var i = -1;
                    foreach (var message in messageList)
                    {
                        i++;
                        if (i == 0)
                        {
                            ErrorMessage = message;
                        }
                        else
                        {
                            ErrorMessage = ErrorMessage + "; " + message;
                        }
                    }

                }
                return result;
            }
        }

        /// <summary>
        /// Each rule adds to ErrorMessage: the first sets it, later ones append after a comma, and
        /// the property name is prefixed once at the end.
        /// </summary>
        public class FieldValidator
        {
            public FieldValidator()
            {

            }
            public string Name { get; set; }
            public string LowerBound { get; set; }
            public string UpperBound { get; set; }
            public string NotEqual { get; set; }
            public List<string> PossibleValues { get; set; }
            public bool IsValid(string Value, out string ErrorMessage)
            {
                bool result = true;
                ErrorMessage = "";
                // The range check runs only when both bounds are set and both parse through
                // ToMyDouble, and both bounds are inclusive. Example: bounds "0" and "10" with
                // value "12" give "reikšmė turi būti nuo 0 iki 10".
                if (LowerBound != null && UpperBound != null)
                {
                    double lb = LowerBound.ToMyDouble(out bool yraLB);
                    double ub = UpperBound.ToMyDouble(out bool yraUB);
                    if (yraLB && yraUB)
                    {
                        double v = Value.ToMyDouble(out bool yraValue);
                        if (yraValue)
                        {
                            if (v < lb || v > ub)
                            {

                                ErrorMessage = "reikšmė turi būti nuo " + LowerBound + " iki " + UpperBound;
                            }
                        }
                        else
                        {
                            // A value that does not parse is an error if non-empty; if empty, it
                            // is an error only when NotEqual is also set.
                            if (Value.Length == 0)
                            {
                                if (NotEqual != null)
                                {
                                    ErrorMessage = "reikšmė negali būti tuščia";
                                }
                            }
                            else
                            {
                                ErrorMessage = "reikšmė turi būti skaičius";
                            }
                        }
                    }
                }
                if (NotEqual != null)
                {
                    bool yraNE = false;
                    // When both sides are numeric they are compared as numbers through ToMyDouble;
                    // otherwise an exact string match is required.
                    if (NotEqual.IsNumeric() && Value.IsNumeric())
                    {
                        double ne = NotEqual.ToMyDouble(out _);
                        double v = Value.ToMyDouble(out _);
                        if (ne == v)
                        {
                            yraNE = true;
                        }
                    }
                    else if (Value == NotEqual)
                    {
                        yraNE = true;
                    }

                    if (yraNE)
                    {
                        var nePrefix = NotEqual;
                        // An empty NotEqual is wrapped in quotes so the message shows „“ instead
                        // of ending on a blank.
                        if (nePrefix.Length == 0)
                        {
                            nePrefix = "„" + nePrefix + "“";
                        }
                        if (ErrorMessage.Length == 0)
                        {
                            ErrorMessage = "reikšmė negali būti " + nePrefix;
                        }
                        else
                        {
                            ErrorMessage = ErrorMessage + ", nelygi " + nePrefix;
                        }
                    }
                }
                // Membership is an exact string match, so an empty value fails unless "" is among
                // PossibleValues.
                if (PossibleValues != null)
                {
                    if (!PossibleValues.Contains(Value))
                    {
                        var possible = PossibleValues.GetString();
                        if (ErrorMessage.Length == 0)
                        {
                            ErrorMessage = "reikšmė turi būti viena iš šių: " + possible;
                        }
                        else
                        {
                            ErrorMessage = ErrorMessage + ", būti viena iš šių: " + possible;
                        }
                    }
                }
                // Example: Name "X" with message "reikšmė turi būti skaičius" becomes "savybės „X“
                // reikšmė turi būti skaičius".
                if (ErrorMessage.Length > 0)
                {
                    ErrorMessage = "savybės „" + Name + "“ " + ErrorMessage;
                    result = false;
                }
                return result;
            }
        }

        /// <summary>
        /// Reads GKTR_Objects.txt line by line into GeoMapGKTRobject entries and answers layer
        /// lookups by linear scan.
        /// </summary>
        public class GeoMapGKTRobjects
        {
            public GeoMapGKTRobjects()
            {
                GeoMapGKTRObjectsCollection = new HashSet<GeoMapGKTRobject>();
                var path = MyCommands.MyAssemblyPath + "\\GKTR_Objects.txt";
                if (File.Exists(path))
                {

                    using (StreamReader sr = new StreamReader(path))
                    {
                        sr.BaseStream.Position = 0;
                        string input;
                        do
                        {
                            input = sr.ReadLine();
                            // Skips null, empty and '&'-prefixed lines; lines with fewer than four
                            // ';'-separated fields are dropped without a message.
                            if (input != null && input.Length > 0 && !input.StartsWith("&"))
                            {
                                var strCollection = input.Split(';');
                                if (strCollection.Length > 3)
                                {
                                    var newObject = new GeoMapGKTRobject(strCollection);
                                    GeoMapGKTRObjectsCollection.Add(newObject);
                                }
                            }
                        } while (input != null);
                    }
                }
            }

            /// <summary>
            /// GeoMapGKTRobject does not override Equals, so the set uses reference equality and
            /// identical lines give separate entries.
            /// </summary>
            private HashSet<GeoMapGKTRobject> GeoMapGKTRObjectsCollection { get; }
            /// <summary>
            /// Returns an entry matching both layer and type, or null. HashSet enumeration order is
            /// not defined, so when several entries match, the file order does not fix which one is
            /// returned.
            /// </summary>
            public GeoMapGKTRobject Find(string LayerName, GeoMapGKTRobjectType ObjectType)
            {
                GeoMapGKTRobject result = null;
                foreach (GeoMapGKTRobject obj in GeoMapGKTRObjectsCollection)
                {
                    if (obj.Layer == LayerName && ObjectType == obj.ObjectType)
                    {
                        result = obj;
                        break;
                    }
                }
                return result;
            }

            /// <summary>
            /// Matches on layer only, ignoring object type, and returns null when no entry has that
            /// layer.
            /// </summary>
            public Autodesk.AutoCAD.Colors.Color GetLayerColor(string LayerName)
            {
                Autodesk.AutoCAD.Colors.Color result = null;
                foreach (GeoMapGKTRobject obj in GeoMapGKTRObjectsCollection)
                {
                    if (obj.Layer == LayerName)
                    {
                        result = obj.Color;
                        break;
                    }
                }
                return result;
            }
        }

        public class GeoMapGKTRobject
        {
            /// <summary>
            /// Expects at least four fields: layer, object type name, property name and colour; a
            /// fifth field, if present, becomes GCode.
            /// </summary>
            public GeoMapGKTRobject(string[] txtColl)
            {
                Layer = txtColl[0];
                var typeName = txtColl[1];
                typeName = typeName.ToLower();
                // Case-insensitive through ToLower; an unknown type name leaves ObjectType at its
                // default value 0, which is Tekstas.
                switch (typeName)
                {
                    case "tekstas":
                        ObjectType = GeoMapGKTRobjectType.Tekstas;
                        break;
                    case "blokas":
                        ObjectType = GeoMapGKTRobjectType.Blokas;
                        break;
                    case "linija":
                        ObjectType = GeoMapGKTRobjectType.Linija;
                        break;
                    case "linija_plotas":
                        ObjectType = GeoMapGKTRobjectType.Linija_plotas;
                        break;
                    case "strichas":
                        ObjectType = GeoMapGKTRobjectType.Strichas;
                        break;
                }
                PropertyName = txtColl[2];
                // The colour field is either "r,g,b" or a single colour index. Example:
                // "255,128,0" gives an RGB colour, "7" gives index 7, and text that is not a short
                // gives index 256. A component that is non-numeric or outside 0–255 makes
                // byte.Parse throw, which aborts the whole load in the GeoMapGKTRobjects
                // constructor.
                var strRGB = txtColl[3].Split(',');
                if (strRGB.Length == 3)
                {
                    var r = byte.Parse(strRGB[0]);
                    var g = byte.Parse(strRGB[1]);
                    var b = byte.Parse(strRGB[2]);
                    Color = Autodesk.AutoCAD.Colors.Color.FromRgb(r, g, b);
                }
                else
                {
                    if (short.TryParse(strRGB[0], out short val))
                    {
                        Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, val);
                    }
                    else
                    {
                        Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByAci, 256);
                    }
                }
                // GCode is optional and becomes "" rather than null when the fifth field is
                // missing.
                if (txtColl.Length > 4)
                {
                    GCode = txtColl[4];
                }
                else
                {
                    GCode = "";
                }
            }

            public string Layer { get; }
            public GeoMapGKTRobjectType ObjectType { get; }
            public string PropertyName { get; }
            public Autodesk.AutoCAD.Colors.Color Color { get; }
            public string GCode { get; }
        }

        /// <summary>
        /// Byte-backed; Tekstas is value 0 and is therefore the default for an unassigned
        /// ObjectType.
        /// </summary>
        public enum GeoMapGKTRobjectType : byte
        {
            Tekstas = 0x00,
            Blokas = 0x01,
            Linija = 0x02,
            Linija_plotas = 0x03,
            Strichas = 0x04,
        }

        /// <summary>
        /// Deserialized from GMExportRules.json; on the default instance created when that file is
        /// missing, AttributesZeroIifEmpty is null.
        /// </summary>
        public class GeoMapExportRules
        {
            public Dictionary<string, HashSet<string>> AttributesZeroIifEmpty { get; set; }
        }
    }
    #endregion
}
