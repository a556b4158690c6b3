/*
 * Central store for the fixed values that SkaiTopas code reads: template file names, names of
 * drawing dictionaries and xdata applications, input-checking regex patterns and number styles,
 * WPF brushes for the card form, geometric tolerances, and lookup lists of object codes. It holds
 * no logic; every member is static or const, so it is shared process-wide. Const values are copied
 * into callers when they compile, whereas the non-readonly static fields can be reassigned at run
 * time and every reader then sees the new value. The list members are wrapped in
 * ReadOnlyCollection, but TopolgiesLayers is a readonly reference to a Dictionary whose contents
 * can still be changed.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Brushes = System.Windows.Media.Brushes;

namespace SkaiTopas
{
    public class Constants
    {
        /// <summary>
        /// The three template names below differ only by suffix, so a lookup that matches by prefix
        /// or substring could pick the wrong one.
        /// </summary>
        public const string GKTR_sablono_failo_pavadinimas = "SkaiTopas3_GKTR_3.01.2023";
        public const string GKTR_TIIIS_sablono_failo_pavadinimas = "SkaiTopas3_GKTR_3.01.2023_export_TIIIS";
        public const string SKADA_sablono_failo_pavadinimas = "SkaiTopas3_SKada";
        /// <summary>
        /// Names of entries in drawing dictionaries; the SKAITOP2_ names sit beside their SKAITOP_
        /// counterparts, so both sets of keys can appear in one drawing.
        /// </summary>
        public const string GKTR2020GuidDictName = "SKAITOP2_GUID";
        public const string GKTR2020DirPointPipeGuid = "SKAITOP2_DIRPOINTPIPEGUID";
        public const string PolylineIsFitNoBulgesDicName = "SKAITOP2_POLYFITNOBULGES";
        public const string GKTR2014GuidDictName = "SKAITOP_GUID";
        public const string GKTR2020IdBlockRefScaleDictName = "SKAITOP2_IDBLKREFSCALE";
        /// <summary>
        /// Xdata application names are built from these prefixes, and the 2014 prefix is itself a
        /// prefix of the 2020 one, so a check by StartsWith on the shorter prefix also matches the
        /// newer names.
        /// </summary>
        public const string GKTR2014XdataAppNamePrefix = "SKAITOP_";
        public const string GKTR2020XdataAppNamePrefix = "SKAITOP2_";
        public const string GKTR2014KorteleDictName = "1_STK_kortele1";
        public const string GKTR2020ReportDictName = "SKAITOP2_ATASKAITA";
        public const string IrenginioObjektoDuomenysDictName = "SKAITOP2_IRENGINIO_OD";
        /// <summary>
        /// Multiplying by this factor moves six decimal digits into the integer part, e.g. 1.234567
        /// becomes 1234567.
        /// </summary>
        public const int DefaulDoubleToLongMultiplier = 1000000;
        public const double ClipperPathsSimplifyEpsilon = 0.0001;        
        public const string TextStyleName = "Times New Roman";
        /// <summary>
        /// Accepts only digits, one decimal point and a leading sign; thousands separators,
        /// surrounding whitespace and exponents are rejected.
        /// </summary>
        public const System.Globalization.NumberStyles RealiojoSkaiciausStilius = System.Globalization.NumberStyles.AllowDecimalPoint | System.Globalization.NumberStyles.AllowLeadingSign;
        /// <summary>
        /// NumberStyles.None admits digits only, so "-5", " 5" and "5.0" all fail to parse.
        /// </summary>
        public const System.Globalization.NumberStyles SveikojoSkaiciausStilius = System.Globalization.NumberStyles.None;
        /// <summary>
        /// These brushes are static, not readonly, and shared by every card window, so changing one
        /// recolours them all.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush Kortele_DistanceColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Khaki);
        public static System.Windows.Media.SolidColorBrush Kortele_ErrorColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.LightPink);
        public static System.Windows.Media.SolidColorBrush Kortele_TransparentBackground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
        public static System.Windows.Media.SolidColorBrush Kortele_PipeLinkedColor = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Aqua);

        public const string KorteleLayoutTemplateName = "kortele";
        public const string KorteleBlockName = "Kortele2020";
        /// <summary>
        /// Matches the empty string or "1GKV-" followed by one to four digits: "1GKV-12" passes,
        /// "1GKV-12345" fails.
        /// </summary>
        public const string RegexPattern_KvPazNr = @"^$|^1GKV-\d{1,4}$";
        /// <summary>
        /// Empty, or a number of at least two digits not starting with 0, or two such numbers
        /// joined by "x": "150" and "100x200" pass, "5" and "050" fail.
        /// </summary>
        public const string RegexPattern_MatmuoKorteleje = @"^$|^[1-9]{1}\d+$|^[1-9]{1}\d+x[1-9]{1}\d+$";
        /// <summary>
        /// Unlike the size pattern, a single digit is allowed, and in the "x" form the first part
        /// has one or two digits: "5" and "2x110" pass, "150x200" fails.
        /// </summary>
        public const string RegexPattern_SKersmuoKorteleje = @"^$|^[1-9]{1}\d*$|^[1-9]{1}\d{0,1}x[1-9]{1}\d*$";
        /// <summary>
        /// Only the start is anchored, so trailing text is allowed ("2023-01-03 10:00" passes);
        /// month and day values are not range-checked.
        /// </summary>
        public const string RegexPattern_TrumpojiData = @"^\d{4}-\d{2}-\d{2}";
        public const double LIT20G_VKP = 0.008;

        /// <summary>
        /// LineWeight040 is the AutoCAD 0.40 mm line weight.
        /// </summary>
        public const LineWeight NetworkBoldLineWeight = LineWeight.LineWeight040;

        /// <summary>
        /// The AutoCAD Tolerance constructor takes the vector tolerance first and the point
        /// tolerance second; both are 0.001 here.
        /// </summary>
        public static Autodesk.AutoCAD.Geometry.Tolerance TopologyTolerance =  new Autodesk.AutoCAD.Geometry.Tolerance(0.001, 0.001);        
        public static double IDpointTolerance = 0.001;
        public static double MinLineObjectLenght = 0.02;
        /// <summary>
        /// Colour numbers passed to TopologyLayer in TopolgiesLayers below.
        /// </summary>
        public const int TP_spalva = 190;
        public const int TP_P_spalva = 30;
        public const int TP_WS_spalva = 132;

        /// <summary>
        /// The five entries keep their numeric prefixes in the text, so list order and labels stay
        /// together.
        /// </summary>
        public static readonly System.Collections.Generic.IList<string> DataCheckTypes
           = new System.Collections.ObjectModel.ReadOnlyCollection<string>(new System.Collections.Generic.List<string>
           {
               "1. Neatitikimai šablonui",
               "2. EO brėžinio savybių klaidos",
               "3. Blokų atributų klaidos",
               "4. EO savybių reikšmių klaidos",
               "5. Identifikavimo taškų klaidos"
           });

        /// <summary>
        /// Object codes kept as strings, so a lookup must compare text, not numbers.
        /// </summary>
        public static readonly System.Collections.Generic.IList<string> NetworksWithDiferentLineWeihgt
           = new System.Collections.ObjectModel.ReadOnlyCollection<string>(new System.Collections.Generic.List<string>
           {
                "2235",
                "3101",
                "3102",
                "3103",
                "3108",
                "3132",
                "3154",
                "3198",
                "3201",
                "3202",
                "3203",
                "3204",
                "3254",
                "3298",
                "3301",
                "3302",
                "3354",
                "3398",
                "3401",
                "3402",
                "3454",
                "3498",
                "3501",
                "3502",
                "3506",
                "3554",
                "3598",
                "3601",
                "3602",
                "3603",
                "3604",
                "3605",
                "3606",
                "3654",
                "3698",
                "3701",
                "3702",
                "3703",
                "3754",
                "3798",
                "3801",
                "3802",
                "3854",
                "3898",
                "3901",
                "3902",
                "3903",
                "3904",
                "3954",
                "3998"
           });


        /// <summary>
        /// Each topology rule maps to one TopologyLayer named with "_SEDR - " and the colour for
        /// that kind of check; the MustBeInSideSewerGasket entry uses the literal 190 rather than
        /// TP_spalva, so changing TP_spalva does not change that layer.
        /// </summary>
        public static readonly System.Collections.Generic.Dictionary<TopologyRules, TopologyLayer> TopolgiesLayers = new System.Collections.Generic.Dictionary<TopologyRules, TopologyLayer>
        {
            {TopologyRules.MustBeOnLine, new TopologyLayer("_SEDR - taškas privalo būti ant linijos", TP_spalva)},
            {TopologyRules.MustNotOverlapLines, new TopologyLayer("_SEDR - linijos negali persidengti", TP_spalva)},
            {TopologyRules.MustNotIntersectLinesInsideExtends, new TopologyLayer("_SEDR - linijos negali susikirsti", TP_spalva)},
            {TopologyRules.MustNotHaveFreeEnds, new TopologyLayer("_SEDR - linija negali turėti laisvų galų", TP_spalva)},
            {TopologyRules.MustBeClosed, new TopologyLayer("_SEDR - plotas privalo būti apribotas riba", TP_spalva)},
            {TopologyRules.MustBeSingleArea, new TopologyLayer("_SEDR - plotas privalo būti vienanaris", TP_spalva)},
            {TopologyRules.MustNotIntersectItself, new TopologyLayer("_SEDR - plotas negali kirsti savęs", TP_spalva)} ,
            {TopologyRules.MustNotOverlapAreas, new TopologyLayer("_SEDR - plotai negali persidengti", TP_spalva)},
            {TopologyRules.MustConnected, new TopologyLayer("_SEDR - objektai turi sietis", TP_spalva)},
            {TopologyRules.OutsideMustBeClosed, new TopologyLayer("_SEDR - darbo teritorija neužpildyta plotu", TP_P_spalva)},
            {TopologyRules.MustNotIntersectItselfLine, new TopologyLayer("_SEDR - linija negali kirsti savęs", TP_spalva)},
            {TopologyRules.MustBeInsideArea, new TopologyLayer("_SEDR - linija turi riboti plotą", TP_spalva)},
            {TopologyRules.MustBeSinglePoint, new TopologyLayer("_SEDR - taškas turi būti vienas", TP_spalva)},
            {TopologyRules.MustBeInSideSewerGasket, new TopologyLayer("_SEDR - apsauginiame vamzdyje turi būti objektas", 190)},
            {TopologyRules.MustBeOnPoint, new TopologyLayer("_SEDR - taškas privalo būti ant kito taško", TP_spalva)},
            {TopologyRules.OutsideMustConnected , new TopologyLayer("_SEDR - taškas privalo būti darbo teritorijoje", TP_WS_spalva) },
            {TopologyRules.LineOutsideMustConnected , new TopologyLayer("_SEDR - linija privalo būti darbo teritorijoje", TP_WS_spalva) },
            {TopologyRules.AreaOutsideMustConnected , new TopologyLayer("_SEDR - plotas privalo būti darbo teritorijoje", TP_WS_spalva) },
            {TopologyRules.OutsideMustBeSingleArea , new TopologyLayer("_SEDR - darbo teritorija privalo būti vienanarė", TP_WS_spalva) },
            {TopologyRules.MustLineConnect , new TopologyLayer("_SEDR - linijos turi būti sujungtos", TP_spalva) },
            {TopologyRules.MustLineSeperated , new TopologyLayer("_SEDR - linija turi būti suskaidyta ties tašku", TP_spalva) },
            {TopologyRules.MustPointInsideArea , new TopologyLayer("_SEDR - taškas turi būti plote", TP_spalva) },
            {TopologyRules.MustLineDivideArea , new TopologyLayer("_SEDR - linija turi dalinti to paties kodo plotą", TP_spalva) },
            {TopologyRules.PointMustNotBeOnLine , new TopologyLayer("_SEDR - taškas negali būti ant linijos", TP_spalva) },
            {TopologyRules.VektMustContainPoints , new TopologyLayer("_SEDR - kontūre turi būti bent vienas taškas", TP_spalva) },
            {TopologyRules.VektMustContainPointInContour , new TopologyLayer("_SEDR - taškas turi būti kontūre", TP_spalva) },
            {TopologyRules.VektMustNotIntersectItself , new TopologyLayer("_SEDR - kontūras negali kirsti savęs", TP_spalva) },
            {TopologyRules.LineMustBeInsideArea , new TopologyLayer("_SEDR - linija turi būti plote", TP_spalva) }
        };

        /// <summary>
        /// Codes compared as text; Contains on this list is case- and format-sensitive, so "1100"
        /// matches but "01100" does not.
        /// </summary>
        public static readonly System.Collections.Generic.IList<string> GeoMapBlocksToAddAttributesAsText
           = new System.Collections.ObjectModel.ReadOnlyCollection<string>(new System.Collections.Generic.List<string>
           {
               "0000",
               "0001",
               "1100",
               "1105",
               "1107",
               "1108",
               "1112",
               "1202",
               "1203"
           });

        /// <summary>
        /// Another text list of codes, searched by exact string match.
        /// </summary>
        public static readonly System.Collections.Generic.IList<string> ObjectsToChangeZbyAltitude
           = new System.Collections.ObjectModel.ReadOnlyCollection<string>(new System.Collections.Generic.List<string>
           {
               "2121",
               "2122",
               "2131",
               "2132",
               "2133",
               "2134",
               "2530",
               "2671",
               "2672",
               "2673",
               "2674",
               "2675",
               "2676"
           });

        /// <summary>
        /// Layer names held in mutable static fields rather than const, so the value a caller sees
        /// is whatever was last assigned.
        /// </summary>
        public static string ORT10LTSluoksnis = "_ORT10LT";
        public static string SutvarkytuKorteliuSluoksnis = "_Sutvarkytos_kortelės";
    }
}
