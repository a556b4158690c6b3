using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;


namespace SkaiTopas
{
    /// <summary>
    /// Shared names, tolerances, patterns and layer settings. Const values are copied into the
    /// calling assemblies at build time, so changing one requires rebuilding every assembly that
    /// uses it.
    /// </summary>
    public  class Constants
    {

        public Constants() { }
        /// <summary>
        /// GKTR 3.01.2023 projekto šablono failo vardas.
        /// </summary>
        public const string GKTR_sablono_failo_pavadinimas = "SkaiTopas3_GKTR_3.01.2023";
        /// <summary>
        /// Template names are given without a file extension.
        /// </summary>
        public const string GKTR_TIIIS_sablono_failo_pavadinimas = "SkaiTopas3_GKTR_3.01.2023_export_TIIIS";

        public const string SKADA_sablono_failo_pavadinimas = "SkaiTopas3_SKada"; 


        /// <summary>
        /// Žodyno GKTR 2020 GUID žodyno vardas.
        /// </summary>
        public const string GKTR2020GuidDictName = "SKAITOP2_GUID";

        /// <summary>
        /// GKRT2020 DirPointPipeGuid žodyno vardas
        /// </summary>
        public const string GKTR2020DirPointPipeGuid = "SKAITOP2_DIRPOINTPIPEGUID";

        // Polilinijos, kurios yra SetFitNoBulges (bet su lankais!) yra pazymetos SKatopu pagalba, todėl gali būti
        // vertinamos kaip tikros polilinijos be lankų
        public const string PolylineIsFitNoBulgesDicName = "SKAITOP2_POLYFITNOBULGES";


        /// <summary>
        /// Žodyno GKTR 2014 GUID žodyno vardas.
        /// </summary>
        public const string GKTR2014GuidDictName = "SKAITOP_GUID";


        /// <summary>
        /// Irenginio Bloko skaliavimo eilutes rasymo i kvazidinamosios zodyna SKAITOP2_IDBLKREFSCALE vardas
        /// </summary>
        public const string GKTR2020IdBlockRefScaleDictName = "SKAITOP2_IDBLKREFSCALE";


        /// <summary>
        /// GKTR 2014 programélės objektų išskirtinių savybių prefiksas.
        /// </summary>
        public const string GKTR2014XdataAppNamePrefix = "SKAITOP_";

        /// <summary>
        /// GKTR 2020 programélės objektų išskirtinių savybių prefiksas.
        /// </summary>
        public const string GKTR2020XdataAppNamePrefix = "SKAITOP2_";

        /// <summary>
        /// Žodyno 1_STK kortelė1 vardas.
        /// </summary>
        public const string GKTR2014KorteleDictName = "1_STK_kortele1";


        /// <summary>
        /// GKTR 2020 ataskaitos žodyno vardas.
        /// </summary>
        public const string GKTR2020ReportDictName = "SKAITOP2_ATASKAITA";


        /// <summary>
        /// Irenginio objekto duomenims saugoti sukuriamo dictionary vardas pagal GKTR reikalavimus.
        /// </summary>
        public const string IrenginioObjektoDuomenysDictName = "SKAITOP2_IRENGINIO_OD";


        /// <summary>
        /// Numatytasis dešimtainio skaičiaus, iš kurio atimamos visos skaičiui po kablelio skirtos kablelio dešimtainėse vietos, dauginimo dydis.
        /// </summary>
        public const int DefaulDoubleToLongMultiplier = 1000000;

        /// <summary>
        /// Daugiakampių supaprastinimo parametras, kuris naudojamas su Clipper biblioteka. Skaičius nusako, kas bus laikoma sutampančiomis / persikertančiomis linijomis.
        /// </summary>
        public const double ClipperPathsSimplifyEpsilon = 0.0001;

        /// <summary>
        /// Šablone naudojamas šriftas.
        /// </summary>
        public const string TextStyleName = "Times New Roman";

        /// <summary>
        /// Realiojo skaičiaus skaitymo bandymo stilius.
        /// </summary>
        public const NumberStyles RealiojoSkaiciausStilius = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint;

        /// <summary>
        /// Sveikojo (be dešimtainių skaičių kablelio dešimtainėse vietose) skaičiaus skaitymo bandymo stilius.
        /// </summary>
        public const NumberStyles SveikojoSkaiciausStilius = NumberStyles.None;


        /// <summary>
        /// Kortelės brėžinio maketo vardas.
        /// </summary>
        public const string KorteleLayoutTemplateName = "kortele";

        /// <summary>
        /// Kortelės brėžinio maketo naudojamo bloko vardas.
        /// </summary>
        public const string KorteleBlockName = "Kortele2020";

        public static SolidColorBrush Kortele_DistanceColor = new SolidColorBrush(Colors.Khaki);

        /// <summary>
        /// Klaidą žyminti kortelės langelio spalva.
        /// </summary>
        public static SolidColorBrush Kortele_ErrorColor = new SolidColorBrush(Colors.LightPink);


        /// <summary>
        /// Skaidri spalva.
        /// </summary>
        public static SolidColorBrush Kortele_TransparentBackground = new SolidColorBrush(Colors.Transparent);

        /// <summary>
        /// Susietų linijų fono spalva.
        /// </summary>
        public static SolidColorBrush Kortele_PipeLinkedColor = new SolidColorBrush(Colors.Aqua);

        /// <summary>
        /// Regex šablonas KV pažymos numeriui.
        /// </summary>
        public const string RegexPattern_KvPazNr = @"^$|^1GKV-\d{1,4}$";

        /// <summary>
        /// Regex šablonas atstumams iš POINT į PIPE ir nuo sodybos iki galinio POINT.
        /// </summary>
        public const string RegexPattern_MatmuoKorteleje = @"^$|^[1-9]{1}\d+$|^[1-9]{1}\d+x[1-9]{1}\d+$";

        /// <summary>
        /// Regex šablonas linijos skersmeniui.
        /// </summary>
        public const string RegexPattern_SKersmuoKorteleje = @"^$|^[1-9]{1}\d*$|^[1-9]{1}\d{0,1}x[1-9]{1}\d*$";

        /// <summary>
        /// Regex šablonas trumpajai datai.
        /// </summary>
        public const string RegexPattern_TrumpojiData = @"^\d{4}-\d{2}-\d{2}";

        public const double LIT20G_VKP = 0.008;

        /// <summary>
        /// Paryškintų tinklo linijų storis.
        /// </summary>
        public const LineWeight NetworkBoldLineWeight = LineWeight.LineWeight040;

        /// <summary>
        /// Topologijos klaidų sluoksnių spalva
        /// </summary>
        public const int TP_spalva = 190;
        /// <summary>
        /// Darbo teritorijos užpildymo plotu klaidų sluoksnio spalva
        /// </summary>
        public const int TP_P_spalva = 30;
        /// <summary>
        /// Darbo teritorijos klaidų sluoksnių spalva
        /// </summary>
        public const int TP_WS_spalva = 132;

        /// <summary>
        /// Tolerancija taikoma linijų topologijos tikrinimui / analizei.
        /// </summary>
        public static Tolerance TopologyTolerance = new Tolerance(0.001, 0.001);


        /// <summary>
        /// koks didžiausias atstumas gali būti iki tinklo, kad skaitomas, jog sujungtas su tinklu
        /// </summary>
        public static double IDpointTolerance = 0.001;

        /// <summary>
        /// Trumpiausias galimas tinklo linijos geometrinis ilgis.
        /// </summary>
        public static double MinLineObjectLenght = 0.02;


        /// <summary>
        /// Brėžinio duomenų atitikimo tikrinimų sąrašas.
        /// </summary>

        public static readonly IList<string> DataCheckTypes =
                new ReadOnlyCollection<string>(new List<string>()
                {
                    "1. Neatitikimai šablonui",
                    "2. EO brėžinio savybių klaidos",
                    "3. Blokų atributų klaidos",
                    "4. EO savybių reikšmių klaidos",
                    "5. Identifikavimo taškų klaidos"
                });


        /// <summary>
        /// Tinklų kodai, kurių linijoms taikomas kitoks storis.
        /// </summary>
        public static readonly IList<string> NetworksWithDiferentLineWeihgt =
                new ReadOnlyCollection<string>(new List<string>() { "2235", "3101", "3102", "3103", "3108", "3132", "3154", "3198", "3201", "3202", "3203", "3204", "3254", "3298", "3301", "3302", "3354", "3398", "3401", "3402", "3454", "3498", "3501", "3502", "3506", "3554", "3598", "3601", "3602", "3603", "3604", "3605", "3606", "3654", "3698", "3701", "3702", "3703", "3754", "3798", "3801", "3802", "3854", "3898", "3901", "3902", "3903", "3904", "3954", "3998" });



        /// <summary>
        /// Topologijos tikrinimo taisyklių klaidų brėžinio sluoksniai.
        /// </summary>
        public static readonly Dictionary<TopologyRules, TopologyLayer> TopolgiesLayers =
            new Dictionary<TopologyRules, TopologyLayer>()
            {
                    {TopologyRules.PointMustBeOnLine, new TopologyLayer("_SEDR - taškas privalo būti ant linijos", TP_spalva)},
                    {TopologyRules.PolylinesMustNoOverlap, new TopologyLayer("_SEDR - linijos negali persidengti",TP_spalva)},
                    {TopologyRules.PolylinesMustNoIntersect, new TopologyLayer("_SEDR - linijos negali susikirsti",TP_spalva)},
                    {TopologyRules.PolylinesCannotHaveFreeEnds, new TopologyLayer("_SEDR - linija negali turėti laisvų galų",TP_spalva)},
                    {TopologyRules.HathesMustHaveBoundaryPolylines, new TopologyLayer("_SEDR - plotas privalo būti apribotas riba",TP_spalva)},
                    {TopologyRules.HathesMustBeSingleLoop, new TopologyLayer("_SEDR - plotas privalo būti vienanaris",TP_spalva)},
                    {TopologyRules.HathesMustBeGeometricallyCorrect, new TopologyLayer("_SEDR - plotas negali kirsti savęs arba sutampa viršūnės",TP_spalva)},
                    {TopologyRules.HatchesMustNoOverlap, new TopologyLayer("_SEDR - plotai negali persidengti",TP_spalva)},
                    {TopologyRules.ObjectMustAssociate, new TopologyLayer("_SEDR - objektai turi sietis",TP_spalva)},
                    {TopologyRules.WorkingAreaMustBeFilled, new TopologyLayer("_SEDR - darbo teritorija neužpildyta plotu",TP_P_spalva)},

                    {TopologyRules.PolylineCannotSelfIntersect, new TopologyLayer("_SEDR - linija negali kirsti savęs",TP_spalva)},
                    {TopologyRules.PolylinesMustBeHatchBoundary, new TopologyLayer("_SEDR - linija turi riboti plotą",TP_spalva)},
                    {TopologyRules.PointMustBeSingle, new TopologyLayer("_SEDR - taškas turi būti vienas",TP_spalva)},
                    {TopologyRules.PolylinesMustOverlap, new TopologyLayer("_SEDR - apsauginiame vamzdyje turi būti objektas",TP_spalva)},
                    {TopologyRules.PointMustBeOnPoint, new TopologyLayer("_SEDR - taškas privalo būti ant kito taško",TP_spalva)},
                    {TopologyRules.PointMustBeInWorkingSpace, new TopologyLayer("_SEDR - taškas privalo būti darbo teritorijoje",TP_WS_spalva)},
                    {TopologyRules.PolylineMustBeInWorkingSpace, new TopologyLayer("_SEDR - linija privalo būti darbo teritorijoje",TP_WS_spalva)},
                    {TopologyRules.HatchMustBeInWorkingSpace, new TopologyLayer("_SEDR - plotas privalo būti darbo teritorijoje",TP_WS_spalva)},
                    {TopologyRules.WorkingSpaceMustBeSingleLoop, new TopologyLayer("_SEDR - darbo teritorija privalo būti vienanarė",TP_WS_spalva)},
                    {TopologyRules.PolylinesMustBeJoined, new TopologyLayer("_SEDR - linijos turi būti sujungtos",TP_spalva)},

                    {TopologyRules.PolylineMustBreakAtPoint, new TopologyLayer("_SEDR - linija turi būti suskaidyta ties tašku",TP_spalva)},
                    {TopologyRules.PointMustBeOnHatch, new TopologyLayer("_SEDR - taškas turi būti plote",TP_spalva)},
                    {TopologyRules.PolylineMustSplitSameLayerHatch, new TopologyLayer("_SEDR - linija turi dalinti to paties kodo plotą",TP_spalva)},
                    {TopologyRules.PointCannotBeOnLine, new TopologyLayer("_SEDR - taškas negali būti ant linijos",TP_spalva)},

                    {TopologyRules.BoundaryMustHaveAtLeastOnePointInside, new TopologyLayer("_SEDR - kontūre turi būti bent vienas taškas",TP_spalva)},
                    {TopologyRules.PointMustBeInBoundary, new TopologyLayer("_SEDR - taškas turi būti kontūre",TP_spalva)},
                    {TopologyRules.BoundaryMustBeGeometricallyCorrect, new TopologyLayer("_SEDR - kontūras negali kirsti savęs",TP_spalva)},
                    {TopologyRules.PolylineMustBeOnHatch, new TopologyLayer("_SEDR - linija turi būti plote",TP_spalva)},

            };


        /// <summary>
        /// Read-only list of block codes, compared as strings.
        /// </summary>
        public static readonly IList<string> GeoMapBlocksToAddAttributesAsText =
                new ReadOnlyCollection<string>(new List<string>() { "0000", "0001", "1100", "1105", "1107", "1108", "1112", "1202", "1203" });

        /// <summary>
        /// Objektai, kurių Z keičiamas pagal aukštį.
        /// </summary>
        public static readonly IList<string> ObjectsToChangeZbyAltitude =
                new ReadOnlyCollection<string>(new List<string>() { "2121", "2122", "2131", "2132", "2133", "2134", "2530", "2671", "2672", "2673", "2674", "2675", "2676" });



        /// <summary>
        /// Ortofotonuotraukos brėžinio sluoksnis.
        /// </summary>
        public static string ORT10LTSluoksnis = "_ORT10LT";

        /// <summary>
        /// Sutvarkytų kortelių brėžinio sluoksnis.
        /// </summary>
        public static string SutvarkytuKorteliuSluoksnis = "_Sutvarkytos_kortelės";


    }
}
