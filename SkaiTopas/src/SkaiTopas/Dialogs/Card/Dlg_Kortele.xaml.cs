/*
 * Edits the data card of one engineering-network device block through a window whose DataContext
 * is a KorteleData object, all inside a Transaction the caller opened and that is never committed
 * here. The constructor wraps the block in a TIOentity, fills the card, and enables buttons by
 * swapping active and inactive images in Resources according to whether a card layout, a card
 * number and a section drawing exist. Other handlers link picked cover and direction blocks, copy
 * the template layout "kortele", draw a plan and section sketch into that layout, and load stored
 * data. Only OK_Click copies the card's Data into the entity and calls Renew.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;

using SkaiTopas;
using SkaiTopas.Properties;
using static SkaiTopas.SkaiTopasDataSet;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace SkaiTopas.Dialogs.Card
{
    /// <summary>
    /// Interaction logic for Dlg_Kortele.xaml
    /// </summary>
    public partial class Dlg_Kortele : Window
    {
        /// <summary>
        /// TIO blokas
        /// </summary>
        private TIOentity m_TIOentity;

        /// <summary>
        /// TIO blokas
        /// </summary>
        private BlockReference m_BlkRef;
        /// <summary>
        /// Each two-state button has an active and an inactive image kept in these fields. Handlers
        /// put one of the pair into the matching Resources key and set the button's IsEnabled in
        /// the same place, so image and enabled state only stay in step if both are changed
        /// together. BtnImg_KorteleYra replaces the create-card image once a layout is linked.
        /// </summary>
        BitmapImage BtnImg_KorteleRodyk;
        BitmapImage BtnImg_KorteleRodykNeaktyvus;
        BitmapImage BtnImg_KorteleSukurt;
        BitmapImage BtnImg_KorteleSukurtNeaktyvus;
        BitmapImage BtnImg_KorteleYra;
        BitmapImage BtnImg_KorteleSukurtPjuvi;
        BitmapImage BtnImg_KorteleSukurtPjuviNeaktyvus;
        BitmapImage BtnImg_KorteleIkeltiObjektoDuomenis;
        BitmapImage BtnImg_KorteleIkeltiObjektoDuomenisNeaktyvus;

        /// <summary>
        /// TIO identifikavimo taskų klasė
        /// </summary>
        private IdPointsAnnotations m_IdPA;

        /// <summary>
        /// Kotrelės klasė
        /// </summary>
        private KorteleData m_kortData;

        /// <summary>
        /// Kortelės maketo Id
        /// </summary>
        private ObjectId m_kortLayoutId;

        /// <summary>
        /// Kortelės maketo vardas
        /// </summary>
        private string m_kortLayoutName;

        /// <summary>
        /// Linko tarp įrenginio ir kortelės GUID
        /// </summary>
        private string m_CardGUID;

        /// <summary>
        /// Dabartinė transakcija
        /// </summary>
        private Transaction m_acTrans;

        /// <summary>
        /// Dabartinė brėžinio duomenų bazė
        /// </summary>
        private Database m_acCurDb;

        /// <summary>
        /// Maketų tvarkyklė
        /// </summary>
        private LayoutManager m_layoutManager;

        /// <summary>
        /// Inžinerinio tinklo įrenginio kodas
        /// </summary>
        private string m_code;

        /// <summary>
        /// Inžinerinio tinklo įrenginio objekto duomenų klasė
        /// </summary>
        IrenginioObjektoDuomenys m_irenginioObjektoDuomenys;
        /// <summary>
        /// Konstruktorius
        /// </summary>
        /// <param name="AT_ID">TIO bloko atributo objekto Id</param>
        public Dlg_Kortele(ObjectId AT_ID, TIO_Row TIO_row, Transaction acTrans, Database acCurDb, ref IdPointsAnnotations idpa)
        {
            // Must run before anything below, because Chb_pazymeti, the buttons and the other
            // named controls that the constructor touches are created by it.
            InitializeComponent();

            // Logotipas
            Uri logo = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico");
            // Images for buttons whose state never changes go straight into Resources under a
            // fixed key. Each image is loaded from a pack URI into this assembly's resources,
            // built from MyCommands.MyAssemblyName.
            BitmapImage logoImg = new BitmapImage(logo);
            Resources["Logo"] = logoImg;

            // Mygtukai
            Uri myUri = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_irenginio_duomenis.png");
            BitmapImage myImg = new BitmapImage(myUri);
            Resources["BtnImg_KorteleIkeltiIrenginioDuomenis"] = myImg;

            // Mygtukai
            Uri myUri_ = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_issaugot_irenginio_duomenis.png");
            BitmapImage myImg_ = new BitmapImage(myUri_);
            Resources["BtnImg_KorteleIssaugotIrenginioDuomenis"] = myImg_;



            // Mygtukai
            Uri myUriKorteleIkeltiObjektoDuomenis = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_objekto_duomenis.png");
            // Images for buttons that switch state are held in fields instead of Resources, so the
            // constructor and the handlers can later put either version into the shared key.
            BtnImg_KorteleIkeltiObjektoDuomenis = new BitmapImage(myUriKorteleIkeltiObjektoDuomenis);

            Uri myUriKorteleIkeltiObjektoDuomenisNeaktyvus = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_objekto_duomenis_neaktyvus.png");
            BtnImg_KorteleIkeltiObjektoDuomenisNeaktyvus = new BitmapImage(myUriKorteleIkeltiObjektoDuomenisNeaktyvus);

            Uri myUriKorteleRodyk = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_rodyk.png");
            BtnImg_KorteleRodyk = new BitmapImage(myUriKorteleRodyk);

            Uri myUriKorteleRodykNeaktyvus = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_rodyk_neaktyvus.png");
            BtnImg_KorteleRodykNeaktyvus = new BitmapImage(myUriKorteleRodykNeaktyvus);

            Uri myUriKorteleSukurti = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt.png");
            BtnImg_KorteleSukurt = new BitmapImage(myUriKorteleSukurti);

            Uri myUriKorteleSukurtiNeaktyvus = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt_neaktyvus.png");
            BtnImg_KorteleSukurtNeaktyvus = new BitmapImage(myUriKorteleSukurtiNeaktyvus);

            Uri myUriKorteleYra = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_yra.png");
            BtnImg_KorteleYra = new BitmapImage(myUriKorteleYra);

            Uri myUriKorteleSukurtiPjuvi = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt_pjuvi.png");
            BtnImg_KorteleSukurtPjuvi = new BitmapImage(myUriKorteleSukurtiPjuvi);

            Uri myUriKorteleSukurtiPjuviNeaktyvus = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_sukurt_pjuvi_neaktyvus.png");
            BtnImg_KorteleSukurtPjuviNeaktyvus = new BitmapImage(myUriKorteleSukurtiPjuviNeaktyvus);

            Uri myUriKorteleSkaiciuot = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_skaiciuot.png");
            BitmapImage myImgKorteleSkaiciuot = new BitmapImage(myUriKorteleSkaiciuot);
            Resources["BtnImg_KorteleSkaiciuot"] = myImgKorteleSkaiciuot;

            Uri myUriKorteleSusietDangti = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_susiet_dangti.png");
            BitmapImage myImgKorteleSusietDangti = new BitmapImage(myUriKorteleSusietDangti);
            Resources["BtnImg_KorteleSusietDangti"] = myImgKorteleSusietDangti;

            Uri myUriKorteleSusietKryptis = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_susiet_kryptis.png");
            BitmapImage myImgKorteleSusietKryptis = new BitmapImage(myUriKorteleSusietKryptis);
            Resources["BtnImg_KorteleSusietKryptis"] = myImgKorteleSusietKryptis;

            Uri myUriKorteleIkeltiObjektoDuomenisAtaskaita = new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/kortele_ikelt_objekto_duomenis_ataskaita.png");
            BitmapImage myImgKorteleIkeltiObjektoDuomenisAtaskaita = new BitmapImage(myUriKorteleIkeltiObjektoDuomenisAtaskaita);
            Resources["BtnImg_KorteleIkeltiObjektoDuomenisAtaskaita"] = myImgKorteleIkeltiObjektoDuomenisAtaskaita;


            // Parenkame ar žymėti rastą kortelę bloke
            Chb_pazymeti.IsChecked = Settings.Default.PazymetiKortele;

            // TIO bloko atributų klasė
            m_TIOentity = new TIOentity(AT_ID, acTrans, ref idpa, TIO_row, true);

            //Inžinerinio tinklo įrenginio bloko objektas
            m_BlkRef = (BlockReference)acTrans.GetObject(AT_ID, OpenMode.ForRead);

            // Inicijuojamas LinkGUID
            m_TIOentity.InitializeLinkGUID(true);
            // m_CardGUID is the value written into every cover and direction block this dialog
            // links, so all of them end up sharing the card's LinkGUID. It is captured after
            // InitializeLinkGUID(true) and read again if the conflict below is resolved with Yes.
            m_CardGUID = m_TIOentity.LinkGUID;


            // Patikriname, ar m_idpa kintamajame nėra objekto su to paties dangčio LinkGUID.
            // Tokia situcija galėtų atsirasti įsiterpus naujam inžineriniam įrenginiui nutraukus kortelės TIO atributų redagavimą (tarkim netyčia paspaudus kryžiuko nuotolinio redagavimo lange arba paspaudus ESC).
            // Tuomet pirmąkart paspaudus ant dangčio esančios kortelės nuotolinio redagavimo blokas, dėl realiai nesavo įrenginio TIO atributų
            // bus laikinai išsaugotas TIO atributų redagavimas, ir į rekursinį objektų paiešką bus įtrauktas dangtį apibrėžiantys(kaip ir savininką apibrėžiantys) taškai.
            // todėl atidarančiam ant dangčio sklendės naujai kortelei ir susietų taškų LinkGUID nebus tušti ir nebus galimybės specifiškai identifikuoti tos kortelės objektų tarp kitų
            // tuo pačiu LinkGUID identifikuojamų objektų.
            if (idpa.HasSameCardLinkGuid(m_CardGUID))
            {
                // Yes discards the link state this card took over: the GUID is re-initialised, the
                // cover reference is cleared and all direction slots are emptied. No keeps the
                // duplicate LinkGUID and carries on with it unchanged.
                if (MessageBox.Show("Rastas kitas inžinerinio tinklo įrenginį aprašantis taškas galintis turėti vienodą sąsają su tuo pačiu dangčiu ir /arba jungties numerį aprašančiais taškais!" + Environment.NewLine + "Ar naikinsime šias sąsajas nurodytam taškui?", "Perspėjimas", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    // Called with false, unlike the call above, and the LinkGUID is read again
                    // right after, so every later link written by this dialog uses the new value.
                    m_TIOentity.InitializeLinkGUID(false);
                    m_CardGUID = m_TIOentity.LinkGUID;
                    m_TIOentity.WellCoverObjectId = ObjectId.Null;
                    m_TIOentity.HasWellCover = false; // Jeigu editorius šį objektą gaudė kaip dangčio sklendės, turi būti atkreipiamas dėmesys, kad jis yra sutvarkytas
                    // Clears all twelve direction slots, the full range that
                    // Btn_SusietKryptiesTaskus can fill, so the section drawing starts with no
                    // linked directions.
                    for (int DirCounter = 0; DirCounter < 12; DirCounter++)
                    {
                        m_TIOentity.KorteleDirPoints[DirCounter] = null;
                    }
                }
            }

            // Gauname kitų to paties Linko grupės objektų kintamuosius
            // ... duomenys esantys identifikavimo taškuose
            m_IdPA = idpa;

            // Inžinerinio tinklo įrenginio kodas
            m_code = TIO_row.Kodas;

            // Kortele
            m_kortData = new KorteleData(m_TIOentity);

            // Parametrai esantys brėžinyje
            Point3d n_coords = m_BlkRef.Position;

            // Overwritten every time the dialog opens. The label called X receives the block's Y
            // coordinate and Y receives its X, the same axis swap Regia_Click applies to the
            // screen centre.
            m_kortData.Pastaba1 = "X=" + n_coords.Y.AsString(2) + " / Y=" + n_coords.X.AsString(2);

            // Įvertiname ar yra priskirtas kortelės maketas
            m_kortLayoutId = m_TIOentity.KorteleLayoutId;
            // A non-null layout Id here means a card layout was stored on the entity by an earlier
            // OK. It decides the whole button setup at the end of the constructor.
            m_kortLayoutName = m_TIOentity.KorteleLayoutName;

            // Dabartinė transakcija
            m_acTrans = acTrans;

            // Dabartinė brėžinio duomenų bazė
            m_acCurDb = acCurDb;

            // Atidarome dabartinio brėžinio maketų tvarkyklę (LayoutManager nemandagu atidaryti castingo būdu. Galimos netolimos AutOCAD releasų problemos)
            m_layoutManager = LayoutManager.Current;

            // Rišame klasę su dialogu
            DataContext = m_kortData;

            // Objektų duomenys
            m_irenginioObjektoDuomenys = new IrenginioObjektoDuomenys(ref m_kortData, m_acTrans, m_acCurDb);
            // The object-data load button is usable only when IrenginioObjektoDuomenys reports
            // data present in the drawing. The flag is read once here, so data added while the
            // dialog is open does not enable the button.
            if(m_irenginioObjektoDuomenys.yraDuomenysBrezinyje)
            {
                Resources[@"BtnImg_KorteleIkeltiObjektoDuomenis"] = BtnImg_KorteleIkeltiObjektoDuomenis;
                Btn_IkelkObjektoDuomenis.IsEnabled = true;
            }
            else
            {
                Resources[@"BtnImg_KorteleIkeltiObjektoDuomenis"] = BtnImg_KorteleIkeltiObjektoDuomenisNeaktyvus;
                Btn_IkelkObjektoDuomenis.IsEnabled = false;
            }

            // Jeigu dialogo atidarymo metu jau buvo turimi laikinai išsaugotas maketo Id
            if (m_kortLayoutId != ObjectId.Null)
            {
                // Leidžiame persijungti į kortelės maketą
                Resources[@"BtnImg_KorteleRodyk"] = BtnImg_KorteleRodyk;
                Btn_KorteleRodyk.IsEnabled = true;

                // Neleidžiame sukurti kotrelės maketo
                Resources[@"BtnImg_KorteleSukurt"] = BtnImg_KorteleYra;
                // Once a layout Id is held, Kort_nr_TextChanged skips its lookup and no other
                // handler re-enables creation, so the create button stays disabled for the rest of
                // this dialog.
                Btn_KorteleSukurk.IsEnabled = false;

                // Patikriname ar nereikia atnaujinti pjūvio

                if(YraPjuvis(m_kortLayoutId))
                {
                    // YraPjuvis found geometry already inside the section area of the linked
                    // layout, so drawing a second section is refused. An empty area leaves the
                    // section button available.
                    Resources[@"BtnImg_KorteleSukurtPjuvi"] = BtnImg_KorteleSukurtPjuviNeaktyvus;
                    Btn_KorteleSukurtPjuvi.IsEnabled = false;
                }
                else
                {
                    Resources[@"BtnImg_KorteleSukurtPjuvi"] = BtnImg_KorteleSukurtPjuvi;
                    Btn_KorteleSukurtPjuvi.IsEnabled = true;
                }

            }
            else
            {
                // No linked layout: there is nothing to show, and whether a layout can be created
                // depends only on whether a card number is filled in.
                Resources[@"BtnImg_KorteleRodyk"] = BtnImg_KorteleRodykNeaktyvus;
                Btn_KorteleRodyk.IsEnabled = false;

                // Įvertiname, ar turime įrašytą kortelės numerį, jeigu taip - galime sukurti kortelės maketą
                if (m_kortData.Kort_nr.Length == 0)
                {
                    // An empty Kort_nr disables creation because the default layout name is built
                    // from Nom_nr and Kort_nr.
                    Resources[@"BtnImg_KorteleSukurt"] = BtnImg_KorteleSukurtNeaktyvus;
                    Btn_KorteleSukurk.IsEnabled = false;
                }
                else
                {
                    Resources[@"BtnImg_KorteleSukurt"] = BtnImg_KorteleSukurt;
                    Btn_KorteleSukurk.IsEnabled = true;
                }

                // Without a layout the section has nowhere to be drawn. Only the image is switched
                // here; IsEnabled of the section button is not set in this branch.
                Resources[@"BtnImg_KorteleSukurtPjuvi"] = BtnImg_KorteleSukurtPjuviNeaktyvus;
            }

        }

        /// <summary>
        /// Closes without copying card data into the block entity. Links already written into
        /// picked blocks by the linking handlers, a copied layout or drawn section entities stay in
        /// the caller's transaction.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Writes the card back to the device and closes; every step below runs only after the card
        /// passes IsValid.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // When IsValid fails nothing is written and the window stays open, so the user can
            // correct the card and press OK again.
            if(m_kortData.IsValid())
            {
                // Perskaičiuojame ir atnaujiname kortelę priklausomai kokį kanalizacijos įrenginį užrėmina
                m_kortData.ReCalculate((bool)chkBoxSkNuoLubu.IsChecked);

                // Perrašeme atributus
                m_TIOentity.XDATAValueCollection = m_kortData.Data;

                // Laikinai išsaugome kortelės maketo Id ir kortelės maketo vardą
                m_TIOentity.KorteleLayoutId = m_kortLayoutId;
                // Storing the layout Id and name on the entity lets the next opening of the dialog
                // find the linked layout and start with "show" enabled and "create" disabled.
                m_TIOentity.KorteleLayoutName = m_kortLayoutName;

                // Atnaujiname(priskiriame esamus TIO_row duomenis atributams, t.y. perrašome lentelės duomenis į BlockReference) 
                m_TIOentity.Renew(true, false);

                //Objekto duomenys
                m_irenginioObjektoDuomenys.Save();

                // Parenkame ar žymėti rastą kortelę bloke
                Settings.Default.PazymetiKortele = (bool)Chb_pazymeti.IsChecked;

                // Pažymime
                if ((bool)Chb_pazymeti.IsChecked)
                {
                    // Current space
                    BlockTableRecord acCurSpaceBlkTblRec = m_acCurDb.GetCurrentSpace(m_acTrans, OpenMode.ForWrite);

                    // Apskritimas
                    m_acCurDb.SetLayer(m_acTrans, Constants.SutvarkytuKorteliuSluoksnis, 1, "continuous", 40, "", false, false);
                    // The marker circle, radius 0.35, is centred on the block insertion point in
                    // the current space on the finished-cards layer, which SetLayer prepares
                    // first. Each OK with the box checked adds another circle, whether or not one
                    // is already there.
                    using (Circle acCir = new Circle())
                    {
                        acCir.Center = m_BlkRef.Position;
                        acCir.Radius = 0.35;

                        // Apibrėžiame nustatymus
                        acCir.SetDatabaseDefaults();

                        // Sluoksnis
                        acCir.Layer = Constants.SutvarkytuKorteliuSluoksnis;

                        // Linija
                        acCir.Linetype = "ByLayer";

                        // Spalva
                        acCir.ColorIndex = 256;

                        // Linijos storis
                        acCir.LineWeight = LineWeight.ByLayer;

                        // Pridedame į brėžinį
                        acCurSpaceBlkTblRec.AppendEntity(acCir);
                        // Registered with the caller's transaction, so the circle is kept only if
                        // that transaction is committed.
                        m_acTrans.AddNewlyCreatedDBObject(acCir, true);
                    }
                }

                // Uždarome dialogą
                Close();
            }
        }

        /// <summary>
        /// Switches by name, not by m_kortLayoutId. Kort_nr_TextChanged rewrites that name on every
        /// edit while Nom_nr is filled, including after a layout is linked.
        /// </summary>
        private void Btn_KorteleRodyk_Click(object sender, RoutedEventArgs e)
        {
            // Persijungiam į kortelės maketą
            m_layoutManager.CurrentLayout = m_kortLayoutName;
        }

        /// <summary>
        /// Creates the card layout by copying the template layout "kortele", recentres the first
        /// scaled viewport on the device and switches the buttons to the linked state.
        /// </summary>
        private void Btn_KorteleSukurk_Click(object sender, RoutedEventArgs e)
        {
            if(m_kortData.IsValid())
            {
                //Patikriname ar brėžinyje yra kortelės maketas
                ObjectId sablono_id = m_layoutManager.GetLayoutId(@"kortele");
                // A Null Id from GetLayoutId is treated as the template being absent; the user is
                // only warned and nothing is created.
                if (sablono_id == ObjectId.Null)
                {
                    MessageBox.Show(@"Brėžinyje nėra maketo ""kortele""." + Environment.NewLine + @"Uždarykite dialogą ir įkelkite maketą iš šabono", @"Perspėjimas", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                if (sablono_id != ObjectId.Null)
                {
                    // Jeigu maketo pavadinimas yra nežinomas, priskiriamas standartinis pagal kortelės numerį
                    if(m_kortLayoutName.Length == 0)
                    {
                        // Default name, e.g. Nom_nr "12" and Kort_nr "7" give "12_7". A name
                        // already set, from the entity or from Kort_nr_TextChanged, is used as it
                        // is.
                        m_kortLayoutName = Nom_nr.Text + "_" + Kort_nr.Text;
                    }

                    // Jeigu šablonas nėra tuščiaobjektų id, tuomet galime kurti kortelės maketą
                    m_layoutManager.CopyLayout(@"kortele", m_kortLayoutName);

                    // Įsimename maketo Id
                    m_kortLayoutId = m_layoutManager.GetLayoutId(m_kortLayoutName);
                    // If the Id is not valid the viewport is left alone, but the button state
                    // below still switches to the linked layout.
                    if (m_kortLayoutId.IsValid)
                    {
                        // Maketas
                        Layout acLayout = (Layout)m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead);

                        // Maketo blokas
                        BlockTableRecord acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForRead);

                        // Einame per maketo objektus
                        foreach (ObjectId objId in acBlkTblRec)
                        {
                            // The DXF name comes from the ObjectId's class, so only viewports are
                            // opened and other entities in the layout are skipped without being
                            // opened.
                            if (objId.ObjectClass.DxfName == "VIEWPORT")
                            // Jei objektas yra vaizdo rėmelis
                            {
                                // Konvertuojam į vaizdo rėmelį
                                Viewport acViewport = (Viewport)m_acTrans.GetObject(objId, OpenMode.ForRead);

                                // Jei vaizdo rėmelio mastelis nelygus 1, centruojame vaizdo rėmelį į rastą TIO įrenginį
                                if (acViewport.CustomScale != 1.0)
                                {
                                    // Atveriame vaizdo rėmelį
                                    acViewport.UpgradeOpen();

                                    // Vaizdo rėmelio centrinis taškas
                                    Point2d pt_2d = new Point2d(m_BlkRef.Position.X, m_BlkRef.Position.Y);

                                    // Naujas centrinis taškas ir mastelis
                                    acViewport.Locked = false;
                                    acViewport.ViewCenter = pt_2d;
                                    // Scale is 1/LTSCALE: with LTSCALE 500 the viewport scale
                                    // becomes 0.002, so one layout unit shows 500 drawing units.
                                    // LTSCALE is read only at creation time.
                                    acViewport.CustomScale = 1.0d / m_acCurDb.Ltscale;
                                    acViewport.Locked = true;

                                    // Only the first viewport whose scale is not exactly 1.0 is
                                    // recentred; any later viewports keep the template's view.
                                    break;
                                }
                            }
                        }
                    }


                    // Patikrina ar sukurtas, ar nebeleidžia sukurti naujo
                    Resources[@"BtnImg_KorteleSukurt"] = BtnImg_KorteleYra;
                    // After creation: create is blocked with the "exists" image, show and section
                    // become available.
                    Btn_KorteleSukurk.IsEnabled = false;

                    // Leidžiame persijungti į kortelės maketą
                    Resources[@"BtnImg_KorteleRodyk"] = BtnImg_KorteleRodyk;
                    Btn_KorteleRodyk.IsEnabled = true;

                    // Leidžiame sukurti kortelės pjūvį
                    Resources[@"BtnImg_KorteleSukurtPjuvi"] = BtnImg_KorteleSukurtPjuvi;
                    Btn_KorteleSukurtPjuvi.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Kortelės numerio įvedimo įvyko
        /// </summary>
        private void Kort_nr_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Pagal numerį formuojame maketo pavadinimą
            if (Nom_nr.Text.Length > 0)
            {
                // Runs on every keystroke. The layout name is rebuilt whenever Nom_nr is not
                // empty, even after a layout is linked, while the lookup below happens only while
                // no layout Id is held.
                m_kortLayoutName = Nom_nr.Text + "_" + Kort_nr.Text;

                // Tikriname ar jau yra tokio pavadinimo maketas brėžinyje
                if (m_kortLayoutId == ObjectId.Null)
                {
                    // Tikriname ar numeris įvestas
                    if (Kort_nr.Text.Length == 0)
                    {
                        // Clearing the number while no layout is linked disables creation again.
                        Resources[@"BtnImg_KorteleSukurt"] = BtnImg_KorteleSukurtNeaktyvus;
                        Btn_KorteleSukurk.IsEnabled = false;
                    }
                    else
                    {
                        // Looks up an existing layout under the name just built. Typing "15" after
                        // Nom_nr "12" looks for "12_1" first and then "12_15", so a layout named
                        // "12_1" triggers the question already at the first key.
                        m_kortLayoutId = m_layoutManager.GetLayoutId(m_kortLayoutName);
                        if(m_kortLayoutId == ObjectId.Null)
                        { 
                            Resources[@"BtnImg_KorteleSukurt"] = BtnImg_KorteleSukurt;
                            Btn_KorteleSukurk.IsEnabled = true;
                        }
                        else
                        {
                            // Yes keeps the found Id, so later keystrokes no longer search. No
                            // clears it, so the next keystroke searches again.
                            if (MessageBox.Show("Kortelės maketas jau yra brėžinyje.\nAr susieti šį maketą su dabartine kortele", "Klausimas", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                            {
                                Resources[@"BtnImg_KorteleSukurt"] = BtnImg_KorteleYra;
                                Btn_KorteleSukurk.IsEnabled = false;


                                // Leidžiame persijungti į kortelės maketą
                                Resources[@"BtnImg_KorteleRodyk"] = BtnImg_KorteleRodyk;
                                Btn_KorteleRodyk.IsEnabled = true;

                                // Copies values from every block reference in the layout. Each
                                // attribute tag that is also a key of m_kortData.Data is assigned
                                // by reflection to the KorteleData property of the same name, so
                                // tag and property names must match exactly and the property must
                                // accept a string.
                                if (MessageBox.Show("Perkelti kortelės maketo duomenis į kortelę?", "Klausimas", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                                {
                                    //Maketas
                                    Layout acLayout = (Layout)m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead);

                                    // Maketo blokas
                                    BlockTableRecord acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForRead);

                                    // Einame per maketo objektus
                                    foreach (ObjectId objId in acBlkTblRec)
                                    {
                                        // Jei objektas yra blokas
                                        if (objId.ObjectClass.DxfName == "INSERT")
                                        {
                                            // Konvertuojame į bloką
                                            BlockReference kortBlkRef = (BlockReference)m_acTrans.GetObject(objId, OpenMode.ForRead);

                                            // Išrenkame informaciją apie bloką
                                            var kortValues = kortBlkRef.GetAllAttribRefValues(m_acTrans);

                                            // Blocks are walked in layout order, so a tag found in
                                            // several blocks ends with the value from the last
                                            // one.
                                            foreach (string kortKey in kortValues.Keys)
                                            {
                                                if (m_kortData.Data.Keys.Contains(kortKey))
                                                {
                                                    m_kortData.m_KortType.GetProperty(kortKey).SetValue(m_kortData, kortValues[kortKey], null);
                                                }
                                            }
                                        }
                                    }
                                }




                            }
                            else
                            {
                                // Nulinam, nes maketo id nereikės. Vartotojas norėjo sukurti kitą kortelę
                                m_kortLayoutId = ObjectId.Null;


                                // Declining leaves creation disabled even though a number is
                                // entered; editing Kort_nr again re-runs the lookup.
                                Resources[@"BtnImg_KorteleSukurt"] = BtnImg_KorteleSukurtNeaktyvus;
                                Btn_KorteleSukurk.IsEnabled = false;
                            }

                        }

                    }
                }
            }
        }

        /// <summary>
        /// Recalculates with the chkBoxSkNuoLubu state, as OK_Click does, but writes nothing to the
        /// block.
        /// </summary>
        private void Btn_KortelePerskaiciuok_Click(object sender, RoutedEventArgs e)
        {
            m_kortData.ReCalculate((bool)chkBoxSkNuoLubu.IsChecked);
        }

        /// <summary>
        /// Both device-data handlers pass m_kortData by ref to a fresh
        /// IrenginioPagrindiniaiDuomenys: Save works from the current card, Open loads into it.
        /// </summary>
        private void Btn_IssaugokIrenginioDuomenis_Click(object sender, RoutedEventArgs e)
        {
            IrenginioPagrindiniaiDuomenys irPagrDuomenys = new IrenginioPagrindiniaiDuomenys(ref m_kortData);
            irPagrDuomenys.Save();
        }

        private void Btn_IkelkIrenginioDuomenis_Click(object sender, RoutedEventArgs e)
        {
            IrenginioPagrindiniaiDuomenys irPagrDuomenys = new IrenginioPagrindiniaiDuomenys(ref m_kortData);
            irPagrDuomenys.Open();
        }

        /// <summary>
        /// Repeats a pair of picks, first a cover block and then a pipe, until either pick ends
        /// with anything other than OK. Each valid pair fills one direction slot of the entity,
        /// writes link GUIDs into the picked cover and fills the card's pipe fields for that
        /// number.
        /// </summary>
        private void Btn_SusietKryptiesTaskus_Click(object sender, RoutedEventArgs e)
        {
            // Sukinėsiemės ciklu aplink padėtas kryptį aprašančias nuorodas

            // Užrašome į komandinę eilutę
            string msgPrompt = "\nParink krypties tašką: [] ";

            // Dangtis
            SelectionFilter dangtisFilter;

            // Vamzdis
            SelectionFilter vamzdisFilter;

            // Koordinačių id
            ObjectId obj_id;


            // Wildcard matching any block name that ends in 55.
            string dangtisFilterKodas = @"*55";

            // Only block references (INSERT) with such a name pass this filter.
            TypedValue[] dangtisFilterList = new TypedValue[] {
                                    new TypedValue((int)DxfCode.Operator, @"<AND"),
                                    new TypedValue((int)DxfCode.Start, @"INSERT"),
                                    new TypedValue((int)DxfCode.BlockName, dangtisFilterKodas),
                                    new TypedValue((int)DxfCode.Operator, @"AND>")
                                };
            dangtisFilter = new SelectionFilter(dangtisFilterList);

            // Pasirinkimo nustatymai
            PromptSelectionOptions pselOpts = new PromptSelectionOptions();
            pselOpts.AllowDuplicates = false;
            // SingleOnly with no duplicates means one object per prompt, so Value[0] of a
            // successful result is the picked object.
            pselOpts.SingleOnly = true;



            // Pasirenkame vamzdį

            // Pasirenkamų objektų filtras
            TypedValue[] vamzdisFilterList = new TypedValue[] {
                                    new TypedValue((int)DxfCode.Operator, @"<AND"),
                                    new TypedValue((int)DxfCode.Operator, @"<OR"),
                                    new TypedValue((int)DxfCode.Start, @"LWPOLYLINE"),
                                    new TypedValue((int)DxfCode.Start, @"MLINE"),
                                    new TypedValue((int)DxfCode.Operator, @"OR>"),
                                    new TypedValue((int)DxfCode.Operator, @"<OR"),
                                    new TypedValue((int)DxfCode.LinetypeName, @"3*"),
                                    new TypedValue((int)DxfCode.LayerName, @"3*"),
                                    new TypedValue((int)DxfCode.Operator, @"OR>"),
                                    new TypedValue((int)DxfCode.Operator, @"AND>")
            };
            // Passes an LWPOLYLINE or MLINE whose linetype name or layer name begins with 3.
            vamzdisFilter = new SelectionFilter(vamzdisFilterList);

            // Pasirinkimo nustatymai
            PromptSelectionOptions pselOptsVamzdis = new PromptSelectionOptions();
            pselOptsVamzdis.MessageForAdding = "\nParink krypties taško linijinį objektą: ";
            pselOptsVamzdis.AllowDuplicates = false;
            pselOptsVamzdis.SingleOnly = true;


            // Redaktorius, skirtas pasirinkimui
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // The editor takes over from the dialog for the whole loop and hands control back when
            // the using block ends, so all pairs are picked in one session.
            using (ed.StartUserInteraction(this)) // Veikia kol vartotojas nepaspaudžia pelės klavišo
            {
                while (true) // Ciklas, kaip einama per visus krypties taškus
                {
                    // 1) Įrenginio dangtis
                    pselOpts.MessageForAdding = msgPrompt;

                    // Cancelling the cover prompt ends linking; pairs already processed stay
                    // linked.
                    PromptSelectionResult res = ed.GetSelection(pselOpts, dangtisFilter);    
                    if (res.Status != PromptStatus.OK)
                    {
                        // Nutraukiam ciklą
                        break;
                    }

                    // 2) Vamzdis
                    PromptSelectionResult res2 = ed.GetSelection(pselOptsVamzdis, vamzdisFilter);

                    // Cancelling the pipe prompt also ends the loop, and the cover picked in this
                    // round is not linked.
                    if (res2.Status != PromptStatus.OK)
                    {
                        // Nutraukiam ciklą
                        break;
                    }

                    // ĮRENGINIO DANGČIO ID
                    obj_id = res.Value[0].ObjectId;


                    // ĮRENGINIO DANGČIO KOORDINATĖ
                    BlockReference acPointBlkRef = (BlockReference)m_acTrans.GetObject(obj_id, OpenMode.ForRead);
                    
                    // The cover's attributes are read once into a tag-to-value dictionary.
                    Dictionary<string, string> acPointSklendAttribValues = acPointBlkRef.GetAllAttribRefValues(m_acTrans);  // Susikuriame žodyną, kuris iškarto inicijuojamas atributų tagų ir atributų reikšmių rinkiniu

                    int sklendesNr = 0;

                    string sklendesAlt = "";
                    string sklendesAtskaita = "";
                    string sklendesMedL = "";
                    string vamzdzioDiamIsor = "";
                    string vamzdzioDiamVid = "";
                    string sklendesKiekis = "";

                    // Number, Altitude and Atskaita are taken only when all three attributes
                    // exist; otherwise sklendesNr stays 0 and the range check below skips the
                    // pair.
                    if (acPointSklendAttribValues.ContainsKey("Imones_nr") && acPointSklendAttribValues.ContainsKey("Altitude") && acPointSklendAttribValues.ContainsKey("Atskaita"))
                    {
                        bool pavyko;
                        // The parse flag is not examined; only the 1 to 12 range check below
                        // decides whether the number is used.
                        sklendesNr = MyExtensions.ToMyInteger(acPointSklendAttribValues["Imones_nr"], out pavyko);
                        sklendesAlt = acPointSklendAttribValues["Altitude"];
                        sklendesAtskaita = acPointSklendAttribValues["Atskaita"];
                    }


                    //------------------------------------------------------------------------------------------


                    // VAMZDIS
                    obj_id = res2.Value[0].ObjectId;

                    // The null check below treats a line without a TIO row as not linkable.
                    TIO_Row obj_row = MyExtensions.GetTIOrow(obj_id, m_acTrans);

                    // Numbers outside 1 to 12 are ignored: an attribute "14" links nothing, but
                    // the number still goes into the prompt.
                    if (sklendesNr > 0 && sklendesNr <= 12)
                    {
                        if (obj_row != null)
                        {
                            TIOentity _obj = new TIOentity(obj_id, m_acTrans, ref m_IdPA, obj_row, false);
                            //Kintamieji ...[@"Medziaga", @"Diam_isor", @"Diam_vid", @"Kiekis"]

                            if (_obj.XDATAValueCollection.ContainsKey("Medziaga") && _obj.XDATAValueCollection.ContainsKey("Diam_isor") && _obj.XDATAValueCollection.ContainsKey("Diam_vid") && _obj.XDATAValueCollection.ContainsKey("Kiekis"))
                            {
                                // Material, both diameters and the quantity come from the pipe's
                                // extended data only when all four keys are present; otherwise
                                // empty strings are passed to SetPipeData.
                                sklendesMedL = _obj.XDATAValueCollection["Medziaga"];
                                vamzdzioDiamIsor = _obj.XDATAValueCollection["Diam_isor"];
                                vamzdzioDiamVid = _obj.XDATAValueCollection["Diam_vid"];
                                sklendesKiekis = _obj.XDATAValueCollection["Kiekis"];
                            }


                            _obj.InitializeLinkGUID(true);
                            // The pipe's own LinkGUID ties the direction to this particular pipe.
                            // The direction goes into slot sklendesNr - 1; picking number 3 twice
                            // overwrites the slot, so only the second pipe stays.
                            string obj_LinkGUID = _obj.LinkGUID;

                            // "Užmezginame" klasės DirPoint2020 objektą, kuris turės reikiamas savybes, tai yra ir įrašytas X-Data
                            m_TIOentity.KorteleDirPoints[sklendesNr - 1] = new IdPointsAnnotations.DirPoint2020(res.Value[0].ObjectId, m_CardGUID, obj_LinkGUID, obj_id);

                            // Įrašome DirPoint LinkGUID reikšmę - (Sklendės taško - krypties_0-12 kintamojo identifikuojančio pijezometro numerį - LinkGUID savybės, kuri linkui turi rišti su įrenginiu. CARD), 
                            // additionalLinkValue, kuri sujungia kryptį su vamzdžiu
                            // Ir priskiriame dangčio (Sklendės taško) LinkGUID savybei m_CardGUID
                            MyExtensions.SaveDirPointPipeLinkGuidGKTR2020(acPointBlkRef, m_acTrans, obj_LinkGUID);
                            // Two writes to the picked cover block: the pipe link goes into its
                            // direction data and m_CardGUID into its LinkGUID, tying the cover to
                            // both the card and the pipe.
                            MyExtensions.SaveLinkGuidGKTR2020(acPointBlkRef, m_acTrans, m_CardGUID);

                            // Fills the card fields of direction sklendesNr from the cover's
                            // altitude and reference and the pipe's material, diameters and
                            // quantity.
                            m_kortData.SetPipeData(sklendesNr, sklendesAlt, sklendesAtskaita, sklendesMedL, vamzdzioDiamIsor, vamzdzioDiamVid, sklendesKiekis);
                        }
                    }

                    // Index 25 falls between "[" and "]", so each round adds its number inside the
                    // brackets, newest first: after 3 and then 5 the prompt reads "[5 3 ]". A
                    // skipped pair adds its number too, 0 when the attributes were missing.
                    msgPrompt = msgPrompt.Insert(25, sklendesNr.ToString() + " ");
                }
            }

        }

        /// <summary>
        /// Links one picked cover block to the card: copies its Altitude and Kort_nr where allowed,
        /// writes m_CardGUID into it and stores its ObjectId on the entity for the section drawing.
        /// </summary>
        private void Btn_SusietDangti_Click(object sender, RoutedEventArgs e)
        {
            // Needs m_code to have at least two characters; the first two choose which block names
            // count as covers.
            string kodoPradzia = m_code.Substring(0, 2);

            SelectionFilter dangtisFilter = null;

            // Example: a code starting "33" allows blocks "3321" and "3351", and "37" allows five
            // names. A prefix with no case, such as "30", leaves the filter null.
            switch (kodoPradzia)
            {
                case "31":
                case "38":
                    TypedValue[] _dangtisFilterList1 = new TypedValue[] {
                                            new TypedValue((int)DxfCode.Operator, @"<AND"),
                                            new TypedValue((int)DxfCode.Start, @"INSERT"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "51"),
                                            new TypedValue((int)DxfCode.Operator, @"AND>")
                                        };
                    dangtisFilter = new SelectionFilter(_dangtisFilterList1);
                    break;
                case "32":
                case "33":
                case "34":
                case "39":
                    TypedValue[] _dangtisFilterList2 = new TypedValue[] {
                                            new TypedValue((int)DxfCode.Operator, @"<AND"),
                                            new TypedValue((int)DxfCode.Start, @"INSERT"),
                                            new TypedValue((int)DxfCode.Operator, @"<OR"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "21"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "51"),
                                            new TypedValue((int)DxfCode.Operator, @"OR>"),
                                            new TypedValue((int)DxfCode.Operator, @"AND>")
                                        };
                    dangtisFilter = new SelectionFilter(_dangtisFilterList2);
                    break;
                case "35":
                    TypedValue[] _dangtisFilterList3 = new TypedValue[] {
                                            new TypedValue((int)DxfCode.Operator, @"<AND"),
                                            new TypedValue((int)DxfCode.Start, @"INSERT"),
                                            new TypedValue((int)DxfCode.Operator, @"<OR"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "21"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "32"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "33"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "51"),
                                            new TypedValue((int)DxfCode.Operator, @"OR>"),
                                            new TypedValue((int)DxfCode.Operator, @"AND>")
                                        };
                    dangtisFilter = new SelectionFilter(_dangtisFilterList3);
                    break;
                case "36":
                    TypedValue[] _dangtisFilterList4 = new TypedValue[] {
                                            new TypedValue((int)DxfCode.Operator, @"<AND"),
                                            new TypedValue((int)DxfCode.Start, @"INSERT"),
                                            new TypedValue((int)DxfCode.Operator, @"<OR"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "21"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "30"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "51"),
                                            new TypedValue((int)DxfCode.Operator, @"OR>"),
                                            new TypedValue((int)DxfCode.Operator, @"AND>")
                                        };

                    dangtisFilter = new SelectionFilter(_dangtisFilterList4);
                    break;
                case "37":
                    TypedValue[] _dangtisFilterList5 = new TypedValue[] { 
                                            new TypedValue((int)DxfCode.Operator, @"<AND"),
                                            new TypedValue((int)DxfCode.Start, @"INSERT"),
                                            new TypedValue((int)DxfCode.Operator, @"<OR"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "21"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "30"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "51"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "70"),
                                            new TypedValue((int)DxfCode.BlockName, kodoPradzia + "71"),
                                            new TypedValue((int)DxfCode.Operator, @"OR>"),
                                            new TypedValue((int)DxfCode.Operator, @"AND>")
                                        };
                    dangtisFilter = new SelectionFilter(_dangtisFilterList5);
                    break;
            }

            // Pasirinkimo nustatymai
            PromptSelectionOptions pselOpts = new PromptSelectionOptions();
            pselOpts.MessageForAdding = "\nParink įrenginio dangtį: ";
            pselOpts.AllowDuplicates = false;
            // SingleOnly ensures that a successful result holds exactly one picked block.
            pselOpts.SingleOnly = true;

            // Redaktorius, skirtas pasirinkimui
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            using (ed.StartUserInteraction(this)) // Veikia kol vartotojas nepaspaudžia pelės klavišo
            {
                PromptSelectionResult res = ed.GetSelection(pselOpts, dangtisFilter);

                // Any other status, such as Esc, leaves the card and all links unchanged.
                if (res.Status == PromptStatus.OK)
                {
                    //Gauname bloką
                    ObjectId obj_id = res.Value[0].ObjectId;
                    BlockReference acPointBlkRef = (BlockReference)m_acTrans.GetObject(obj_id, OpenMode.ForRead);

                    //Išrenkame informaciją iš bloko
                    var acPointAttribValues = acPointBlkRef.GetAllAttribRefValues(m_acTrans);  // Susikuriame žodyną, kuris iškarto inicijuojamas atributų tagų ir atributų reikšmių rinkiniu

                    // Both attributes are optional; a missing one stays an empty string and is
                    // then ignored.
                    string dangcioAltitude = "";
                    string dangcioKort_nr = "";

                    if (acPointAttribValues.ContainsKey("Altitude"))
                    {
                        dangcioAltitude = acPointAttribValues["Altitude"];
                    }

                    if (acPointAttribValues.ContainsKey("Kort_nr"))
                    {
                        dangcioKort_nr = acPointAttribValues["Kort_nr"];
                    }

                    // A cover Altitude fills an empty card field. A different non-empty card value
                    // is kept and only a warning is shown; equal values change nothing.
                    if (dangcioAltitude.Length > 0)
                    {
                        if (m_kortData.Altitude.Length > 0)
                        {
                            if (m_kortData.Altitude != dangcioAltitude)
                            {
                                MessageBox.Show("Savybės „Altitude“ reikšmės nesutampa:\n  Kortelėje – " + m_kortData.Altitude + "\n  Brėžinyje – " + dangcioAltitude + "\nReikšmė į kortelę laikinai neįkelta!" + "\nJeigu kortelės dialoge spausite „Gerai“, brėžinyje esanti reikšmė bus prilyginta kortelėje esančiai reikšmei, kitu atveju reikšmė į kortelę bus įkelta", "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Warning);
                            }
                        }
                        else
                        {
                            m_kortData.Altitude = dangcioAltitude;
                        }
                    }

                    // Kort_nr is taken from the cover only when the card has none, without the
                    // warning given for Altitude. The cover then receives m_CardGUID, its ObjectId
                    // is stored on the entity, and DanB marks the card as linked.
                    if (dangcioKort_nr.Length > 0 && m_kortData.Kort_nr.Length == 0)
                    {
                        m_kortData.Kort_nr = dangcioKort_nr;
                    }

                    // Įrašoma kortelės LinkGUID reikšmė (Sklendės taško - savybės, kuri linkui turi rišti su įrenginiu. CARD), 
                    MyExtensions.SaveLinkGuidGKTR2020(acPointBlkRef, m_acTrans, m_CardGUID);

                    // Perrašo į kortelės savybę dangčio Id informaciją
                    m_TIOentity.WellCoverObjectId = obj_id;

                    // Pažymi korteoje esant sujungtą dangtį
                    m_kortData.DanB = Constants.Kortele_PipeLinkedColor;
                }

            }
        }

        /// <summary>
        /// Opens a web map centred on the middle of the current view with the shell's default
        /// handler, after checking that the point lies in the box the message calls Lithuanian
        /// territory.
        /// </summary>
        private void Regia_Click(object sender, RoutedEventArgs e)
        {
            // Mūsų interesus reprezentuoja redaktorius
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            // Vidurinio ekrano taško koordinatės
            Point3d vidEkr = MyExtensions.ScreenCenterPointWCS(ed.GetCurrentView());

            // Axes are swapped as in the constructor's Pastaba1 and both are truncated: a view
            // centre of X 500123.9, Y 6100456.7 gives x 6100456 and y 500123, which passes the
            // range check.
            int x = (int)vidEkr.Y;
            int y = (int)vidEkr.X;

            // Ar vidurinio ekrano taškas patenka į Lietuvą
            if (x > 5900000 & x < 6260000 & y > 200000 & y < 685000)
            {
                // The query passes y as its x parameter and x as its y, undoing the swap, with a
                // fixed scale and layer list.
                string url = @"https://www.regia.lt/map/regia2?x=" + y.ToString() + @"&y=" + x.ToString() + @"&scale=2000&text=Inžinerinio tinklo įrenginys&sluo_ids=142,143,144,145";
                // UseShellExecute lets the system open the address with its default handler
                // instead of trying to run it as a program.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            else
            {
                // Outside the box nothing is opened; the message shows the swapped, truncated
                // values that failed the check.
                MessageBox.Show("Brėžinys nepatenka į Lietuvos teritoriją" + Environment.NewLine + "X = " + x.ToString() + Environment.NewLine + "Y = " + y.ToString(), "Klaida!", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Tells whether the card layout held in m_kortLayoutId already has geometry in the section
        /// area: true as soon as any entity's bounding-box minimum or maximum corner lies in the
        /// rectangle from (4,123) to (89,249). Both reference points used by
        /// Btn_KorteleSukurtPjuvi, (46.75,155) and (46.75,237.5), lie inside it.
        /// </summary>
        private bool YraPjuvis(ObjectId korteleLayoutId)
        {
            bool yra = false;

            // Maketas
            Layout acLayout = (Layout)m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead);

            // Maketo blokas
            BlockTableRecord acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForRead);

            // Pjūvis yra kvadrate 4,123x89,249
            double minX = 4;
            double minY = 123;
            double maxX = 89;
            double maxY = 249;

            // Einame per maketo objektus
            foreach (ObjectId objId in acBlkTblRec)
            {
                Entity ent = (Entity)m_acTrans.GetObject(objId, OpenMode.ForRead);
               
                // Entities without an extent (null Bounds) are skipped.
                if (ent.Bounds != null)
                {
                    if (ent.Bounds != null)
                    { 
                        Point3d minPoint = ent.Bounds.Value.MinPoint;
                        Point3d maxPoint = ent.Bounds.Value.MaxPoint;
                    
                        // A line from (0,130) to (10,140) counts because its maximum corner
                        // (10,140) is inside. A frame from (0,0) to (200,300) does not, since
                        // neither corner is inside even though it covers the area.
                        if((minPoint.X >= minX && minPoint.X <= maxX && minPoint.Y >= minY && minPoint.Y <= maxY) || (maxPoint.X >= minX && maxPoint.X <= maxX && maxPoint.Y >= minY && maxPoint.Y <= maxY))
                        {
                            yra = true;
                            break;
                        }
                    }
                }
            }


            return yra;
        }
        /// <summary>
        /// Draws into the card layout, opened for write, either a fixed drawing when Ireng_pav ends
        /// with "sklendė" or, when Matm_dug is numeric, a plan of the main shaft with linked cover
        /// and directions plus a section with levels and pipe cuts. Drawing units are 20 per metre:
        /// millimetre sizes are multiplied by 0.02, metre level differences by 20.
        /// </summary>
        private void Btn_KorteleSukurtPjuvi_Click(object sender, RoutedEventArgs e)
        {
            // Maketas
            Layout acLayout = (Layout)m_acTrans.GetObject(m_kortLayoutId, OpenMode.ForRead);

            // Maketo blokas
            BlockTableRecord acBlkTblRec = (BlockTableRecord)m_acTrans.GetObject(acLayout.BlockTableRecordId, OpenMode.ForWrite);

            // Set true by the fixed drawing so that the main section below is skipped; one click
            // never produces both drawings.
            bool zmogausSekcijosNera = false;

            // Pagrindinio pjūvio ir sklendės pjūvio atskaitos taškai
            Point3d pt0_3d = new Point3d(46.75, 155, 0);
            // pt0_3d is the centre of the plan view and pt0_2d the ground-level reference of the
            // section and of the fixed drawing; both lie inside the area YraPjuvis checks.
            Point2d pt0_2d = new Point2d(46.75, 237.5);

            // The whole fixed drawing is built from hard-coded offsets from pt0_2d; no card value
            // changes its geometry.
            if (m_kortData.Ireng_pav.EndsWith("sklendė"))
            {
                //Žmogaus angos sekcija
                zmogausSekcijosNera = true;

                // Žmogaus angos konstrukcija
                // Viršus tik iki žemės paviršiaus

                // Pirma dalis
                Polyline pl2 = new Polyline();
                // Each entity is appended to the layout block and registered with the transaction
                // before SetPropertiesToZero is called on it, the order kept for every entity in
                // this method.
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(-0.56, -0.2)), 0, 0, 0);
                pl2.AddVertexAt(1, pt0_2d.Add(new Vector2d(-1.1, -0.2)), 0, 0, 0);
                pl2.AddVertexAt(2, pt0_2d.Add(new Vector2d(-1.1, 0)), 0, 0, 0);
                pl2.AddVertexAt(3, pt0_2d.Add(new Vector2d(1.1, 0)), 0, 0, 0);
                pl2.AddVertexAt(4, pt0_2d.Add(new Vector2d(1.1, -0.2)), 0, 0, 0);
                pl2.AddVertexAt(5, pt0_2d.Add(new Vector2d(-0.44, -0.2)), 0, 0, 0);
                acBlkTblRec.AppendEntity(pl2);
                m_acTrans.AddNewlyCreatedDBObject(pl2, true);

                // Nuliname savybes
                pl2.SetPropertiesToZero();


                // Antra dalis
                pl2 = new Polyline();
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(-0.56, -0.2)), 0, 0, 0);
                pl2.AddVertexAt(1, pt0_2d.Add(new Vector2d(-1.1, -0.2)), 0, 0, 0);
                pl2.AddVertexAt(2, pt0_2d.Add(new Vector2d(-1.1, 0)), 0, 0, 0);
                pl2.AddVertexAt(3, pt0_2d.Add(new Vector2d(-1.3, 0)), 0, 0, 0);
                pl2.AddVertexAt(4, pt0_2d.Add(new Vector2d(-1.3, -.4)), 0, 0, 0);
                pl2.AddVertexAt(5, pt0_2d.Add(new Vector2d(-1.1, -.4)), 0, 0, 0);
                pl2.AddVertexAt(6, pt0_2d.Add(new Vector2d(-1.1, -4.35)), 0, 0, 0);
                pl2.AddVertexAt(7, pt0_2d.Add(new Vector2d(-1.3, -4.35)), 0, 0, 0);
                pl2.AddVertexAt(8, pt0_2d.Add(new Vector2d(-1.3, -4.55)), 0, 0, 0);
                pl2.AddVertexAt(9, pt0_2d.Add(new Vector2d(1.3, -4.55)), 0, 0, 0);
                pl2.AddVertexAt(10, pt0_2d.Add(new Vector2d(1.3, -4.35)), 0, 0, 0);
                pl2.AddVertexAt(11, pt0_2d.Add(new Vector2d(1.1, -4.35)), 0, 0, 0);
                pl2.AddVertexAt(12, pt0_2d.Add(new Vector2d(1.1, -.4)), 0, 0, 0);
                pl2.AddVertexAt(13, pt0_2d.Add(new Vector2d(1.3, -.4)), 0, 0, 0);
                pl2.AddVertexAt(14, pt0_2d.Add(new Vector2d(1.3, 0)), 0, 0, 0);
                pl2.AddVertexAt(15, pt0_2d.Add(new Vector2d(1.1, 0)), 0, 0, 0);
                pl2.AddVertexAt(16, pt0_2d.Add(new Vector2d(1.1, -0.2)), 0, 0, 0);
                pl2.AddVertexAt(17, pt0_2d.Add(new Vector2d(0.9, -0.2)), 0, 0, 0);
                pl2.AddVertexAt(18, pt0_2d.Add(new Vector2d(0.9, -4.35)), 0, 0, 0);
                pl2.AddVertexAt(19, pt0_2d.Add(new Vector2d(-0.9, -4.35)), 0, 0, 0);
                pl2.AddVertexAt(20, pt0_2d.Add(new Vector2d(-0.9, -0.4)), 0, 0, 0);
                pl2.AddVertexAt(21, pt0_2d.Add(new Vector2d(-0.56, -.4)), 0, 0, 0);
                acBlkTblRec.AppendEntity(pl2);
                m_acTrans.AddNewlyCreatedDBObject(pl2, true);

                // Nuliname savybes
                pl2.SetPropertiesToZero();


                pl2 = new Polyline();
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(-0.44, -0.4)), 0, 0, 0);
                pl2.AddVertexAt(1, pt0_2d.Add(new Vector2d(-0.1, -0.4)), 0, 0, 0);
                pl2.AddVertexAt(2, pt0_2d.Add(new Vector2d(-0.1, -0.2)), 0, 0, 0);
                pl2.AddVertexAt(3, pt0_2d.Add(new Vector2d(-0.44, -0.2)), 0, 0, 0);
                acBlkTblRec.AppendEntity(pl2);
                m_acTrans.AddNewlyCreatedDBObject(pl2, true);

                // Nuliname savybes
                pl2.SetPropertiesToZero();


                pl2 = new Polyline();
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(-0.56, 0)), 0, 0, 0);
                pl2.AddVertexAt(1, pt0_2d.Add(new Vector2d(-0.44, 0)), 0, 0, 0);
                pl2.AddVertexAt(2, pt0_2d.Add(new Vector2d(-0.44, -1.4)), 0, 0, 0);
                pl2.AddVertexAt(3, pt0_2d.Add(new Vector2d(-0.56, -1.4)), 0, 0, 0);
                // Closed, unlike the open outlines above, so the last vertex connects back to the
                // first.
                pl2.Closed = true;
                acBlkTblRec.AppendEntity(pl2);
                m_acTrans.AddNewlyCreatedDBObject(pl2, true);

                // Nuliname savybes
                pl2.SetPropertiesToZero();


                // Liuko sekcija

                // Vidinė dalis
                pl2 = new Polyline();
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(-0.63, -3.06)), 0, 0, 0);
                pl2.AddVertexAt(1, pt0_2d.Add(new Vector2d(0.63, -3.06)), 0, 0, 0);
                pl2.AddVertexAt(2, pt0_2d.Add(new Vector2d(0.63, -23.06)), 0, 0, 0);
                pl2.AddVertexAt(3, pt0_2d.Add(new Vector2d(-0.63, -23.06)), 0, 0, 0);
                pl2.Closed = true;
                acBlkTblRec.AppendEntity(pl2);
                m_acTrans.AddNewlyCreatedDBObject(pl2, true);

                // Nuliname savybes
                pl2.SetPropertiesToZero();


                // Išorinė dalis
                pl2 = new Polyline();
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(-1, -39.46)), 0, 0, 0);
                pl2.AddVertexAt(1, pt0_2d.Add(new Vector2d(-1, -37.86)), 0, 0, 0);
                pl2.AddVertexAt(2, pt0_2d.Add(new Vector2d(-0.5, -37.86)), 0, 0, 0);
                pl2.AddVertexAt(3, pt0_2d.Add(new Vector2d(-0.5, -18.06)), 0, 0, 0);
                pl2.AddVertexAt(4, pt0_2d.Add(new Vector2d(0.5, -18.06)), 0, 0, 0);
                pl2.AddVertexAt(5, pt0_2d.Add(new Vector2d(0.5, -37.86)), 0, 0, 0);
                pl2.AddVertexAt(6, pt0_2d.Add(new Vector2d(1, -37.86)), 0, 0, 0);
                pl2.AddVertexAt(7, pt0_2d.Add(new Vector2d(1, -39.46)), 0, 0, 0);
                acBlkTblRec.AppendEntity(pl2);
                m_acTrans.AddNewlyCreatedDBObject(pl2, true);

                // Nuliname savybes
                pl2.SetPropertiesToZero();


                // Tūtos
                pl2 = new Polyline();
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(-2, -39.46)), 0, 0, 0);
                pl2.AddVertexAt(1, pt0_2d.Add(new Vector2d(-0.8, -39.46)), 0, 0, 0);
                pl2.AddVertexAt(2, pt0_2d.Add(new Vector2d(-0.8, -38.06)), 0, 0, 0);
                pl2.AddVertexAt(3, pt0_2d.Add(new Vector2d(0.8, -38.06)), 0, 0, 0);
                pl2.AddVertexAt(4, pt0_2d.Add(new Vector2d(0.8, -39.46)), 0, 0, 0);
                pl2.AddVertexAt(5, pt0_2d.Add(new Vector2d(2, -39.46)), 0, 0, 0);
                pl2.AddVertexAt(6, pt0_2d.Add(new Vector2d(2, -41.06)), 0, 0, 0);
                pl2.AddVertexAt(7, pt0_2d.Add(new Vector2d(-2, -41.06)), 0, 0, 0);
                pl2.Closed = true;
                acBlkTblRec.AppendEntity(pl2);
                m_acTrans.AddNewlyCreatedDBObject(pl2, true);

                // Nuliname savybes
                pl2.SetPropertiesToZero();

                // Traukos

                // Vidus
                pl2 = new Polyline();
                // The width of a segment comes from the start and end widths of its first vertex:
                // 0.2 along the long part, then tapering from 0.7 to 0.3 over the last unit.
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(0, -38.06)), 0, 0.2, 0.2);
                pl2.AddVertexAt(1, pt0_2d.Add(new Vector2d(0, -3.06)), 0, 0.7, 0.3);
                pl2.AddVertexAt(2, pt0_2d.Add(new Vector2d(0, -2.06)), 0, 0.3, 0.3);

                acBlkTblRec.AppendEntity(pl2);
                m_acTrans.AddNewlyCreatedDBObject(pl2, true);

                // Nuliname savybes
                pl2.SetPropertiesToZero();

                // 40 liukas
                pl2 = new Polyline();
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(2, -40.26)), 0, 0.5, 0.5);
                pl2.AddVertexAt(1, pt0_2d.Add(new Vector2d(8, -40.26)), 0, 0.5, 0.5);
                acBlkTblRec.AppendEntity(pl2);
                m_acTrans.AddNewlyCreatedDBObject(pl2, true);

                // Nuliname savybes
                pl2.SetPropertiesToZero();

                // Liuko skaičius
                var text1 = new DBText();
                text1.TextString = "1";
                text1.TextStyleId = MyExtensions.CreateTextStyle_TimesNewRoman(m_acCurDb, m_acTrans);
                text1.Height = 2.0;

                text1.Justify = AttachmentPoint.MiddleCenter;

                // With MiddleCenter the AlignmentPoint is the text's centre, here 9.5 units right
                // of the axis at depth 40.26, just past the end of the nozzle line at 8.
                text1.AlignmentPoint = MyExtensions.ToPoint3d(pt0_2d.Add(new Vector2d(9.5, -40.26)), 0);

                text1.WidthFactor = 0.8;
                acBlkTblRec.AppendEntity(text1);
                m_acTrans.AddNewlyCreatedDBObject(text1, true);

                // Nuliname savybes
                text1.SetPropertiesToZero();



                // Kitas tūtas
                // 40 liukas

                pl2 = new Polyline();
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(-2, -40.26)), 0, 0.5, 0.5);
                pl2.AddVertexAt(1, pt0_2d.Add(new Vector2d(-8, -40.26)), 0, 0.5, 0.5);
                acBlkTblRec.AppendEntity(pl2);
                m_acTrans.AddNewlyCreatedDBObject(pl2, true);

                // Nuliname savybes
                pl2.SetPropertiesToZero();

                // Liuko skaičius
                text1 = new DBText();
                text1.TextString = "2";
                text1.TextStyleId = MyExtensions.CreateTextStyle_TimesNewRoman(m_acCurDb, m_acTrans);
                text1.Height = 2.0;
                text1.Justify = AttachmentPoint.MiddleCenter;
                // Mirror of label "1": 9.5 units left, just past the second nozzle line that ends
                // at -8.
                text1.AlignmentPoint = MyExtensions.ToPoint3d(pt0_2d.Add(new Vector2d(-9.5, -40.26)), 0);

                text1.WidthFactor = 0.8;
                acBlkTblRec.AppendEntity(text1);
                m_acTrans.AddNewlyCreatedDBObject(text1, true);

                // Nuliname savybes
                text1.SetPropertiesToZero();

                // Oras
                // Atgal liuko sekcijos centrinio taško konstrukcija

                pl2 = new Polyline();
                // Every vertex is inserted at index 0, so each new one goes in front and the final
                // order is reversed; the closed 5.6 by 5.6 square is the same either way.
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(-2.8, -41.26)), 0, 0, 0);
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(2.8, -41.26)), 0, 0, 0);
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(2.8, -46.86)), 0, 0, 0);
                pl2.AddVertexAt(0, pt0_2d.Add(new Vector2d(-2.8, -46.86)), 0, 0, 0);
                pl2.Closed = true;
                acBlkTblRec.AppendEntity(pl2);
                m_acTrans.AddNewlyCreatedDBObject(pl2, true);

                // Nuliname savybes
                pl2.SetPropertiesToZero();



                // Šrafas
                var hatch1 = new Hatch();
                // The hatch is added to the layout and transaction before its loop is attached,
                // because the associative loop refers to the square by its ObjectId.
                acBlkTblRec.AppendEntity(hatch1);
                m_acTrans.AddNewlyCreatedDBObject(hatch1, true);
                hatch1.SetHatchPattern(HatchPatternType.PreDefined, @"ANSI32");
                hatch1.SetPropertiesToZero();
                hatch1.Associative = true;
                hatch1.HatchStyle = HatchStyle.Normal;
                hatch1.PatternScale = 0.2;
                // 0.2618 radians is about 15 degrees.
                hatch1.PatternAngle = 0.2618;

                //Add to the new hatch boundary the existing polyline.
                var objids = new ObjectIdCollection();
                // The boundary is the last polyline built, the square below the nozzles.
                objids.Add(pl2.ObjectId);
                hatch1.AppendLoop(HatchLoopTypes.External, objids);
                hatch1.EvaluateHatch(true);

                // Disable button
                Resources[@"BtnImg_KorteleSukurtPjuvi"] = BtnImg_KorteleSukurtPjuviNeaktyvus;
                Btn_KorteleSukurtPjuvi.IsEnabled = false;

            }


            // Pagrindinis pjūvis
            if (MyExtensions.IsNumeric(m_kortData.Matm_dug) && !zmogausSekcijosNera)
            {
                // Objektai, kurie bus pasukti kartu su kryptimis
                DBObjectCollection drawingObjects = new DBObjectCollection();

                // Daugiausiai sekcijų 12. Polyline'ai, kuriuos nubrėžsime
                Dictionary<int, Polyline> krPolylines = new Dictionary<int, Polyline>();

                // Ar pavyko nuskaityti dangčio ir lubų matmenis bei altitudę
                bool dangcioMatmuoYra = false;
                bool lubuMatmuoYra = false;
                bool altitudeYra = false;
                bool yra_dangtis = false;

                // Dangčio centro poslinkis X kryptimi po pasukimo
                double dangcioPoslinkisX = 0;
                // Counts direction slots from 1 in the loop below.
                int eile = 0;

                // Didžiausias vamzdžio gylis nuo altitudės
                double didziausiasGylis = 0;

                // Kampas, kuriuo sukama visa sekcija
                double sukimoKampas = 0;

                // Krypties linijos ilgis ir krypties teksto atstumas nuo pradžios taško
                double kryptiesLinijosIlgis = 6.0;
                double kryptiesTekstoAtstumas = 7.5;
                var vamzdzioInfoDictionary = new Dictionary<int, VamzdzioInfo>();
                // HasWellCover, not WellCoverObjectId, decides whether the linked cover is drawn
                // and whether the section gets a cover.
                yra_dangtis = m_TIOentity.HasWellCover;

                // Pagrindinė sklendė
                #region Pagrinidine sklende

                double radMatmenys;
                bool pavyko;
                // Matm_dug "1000" (mm) gives a 20-unit diameter. The parse flag is not checked
                // because IsNumeric was tested above.
                radMatmenys = MyExtensions.ToMyDouble(m_kortData.Matm_dug, out pavyko) * 0.02;

                // Dangčio diametras. Matmenys brėžinyje atvaizduojami masteliu
                double vamzdzioDanBSkersmuo = MyExtensions.ToMyDouble(m_kortData.Matm_dan, out dangcioMatmuoYra) * 0.02;
                // A missing cover or ceiling size falls back to the bottom size and its flag is
                // forced true, so both flags are true in every case after this point.
                if (!dangcioMatmuoYra) // Jeigu reikšmės nėra, naudojamas dugno matmuo
                {
                    vamzdzioDanBSkersmuo = radMatmenys;
                    dangcioMatmuoYra = true;
                }


                // Lubų diametras. Matmenys brėžinyje atvaizduojami masteliu
                double vamzdzioLubuSkersmuo = MyExtensions.ToMyDouble(m_kortData.Matm_lub, out lubuMatmuoYra) * 0.02;
                if (!lubuMatmuoYra) // Jeigu reikšmės nėra, naudojamas dugno matmuo
                {
                    vamzdzioLubuSkersmuo = radMatmenys;
                    lubuMatmuoYra = true;
                }

                // Reikia išskaičiuoti nustatant z koordinatę 
                double altitude = 0;


                // altitudeYra stays false unless Altitude is numeric, and then no height lines and
                // no shaft section are drawn.
                if (MyExtensions.IsNumeric(m_kortData.Altitude))
                    altitude = MyExtensions.ToMyDouble(m_kortData.Altitude, out altitudeYra);


                double vamzdziu_kuriami_kampai = Math.PI / 2d;
                // dalyba is 15 degrees (π/12), the tolerance around the horizontal used when
                // classifying pipe cuts at the end.
                double dalyba = vamzdziu_kuriami_kampai / 6d;

                var danCentras = new Circle();
                // The main shaft circle sits at pt0_3d and is not rotated; the cover and the
                // directions are rotated around its centre.
                danCentras.Center = pt0_3d;
                danCentras.Diameter = radMatmenys;
                acBlkTblRec.AppendEntity(danCentras);
                m_acTrans.AddNewlyCreatedDBObject(danCentras, true);

                // Nuliname savybes
                danCentras.SetPropertiesToZero();

                #endregion Pagrinidine sklende

                double posukioKampas;

                #region Esancio dangcio centras

                // dangcioMatmuoYra is true here in every case, so only HasWellCover decides.
                if (yra_dangtis & dangcioMatmuoYra)
                {
                    // Esančio dangčio centras
                    BlockReference dblk = (BlockReference)m_acTrans.GetObject(m_TIOentity.WellCoverObjectId, OpenMode.ForRead);

                    // Išverčiame X ir Y taškus
                    Vector3d xyDangtis = m_BlkRef.Position.GetVectorTo(dblk.Position);
                    // The plan offset from the device to the cover, in metres, is scaled by 20: a
                    // cover 0.5 m east is drawn 10 units right of the shaft centre.
                    xyDangtis = xyDangtis.MultiplyBy(20);

                    // Vieta kur yra dangčio centras
                    Point3d dcentras = pt0_3d.Add(xyDangtis);

                    var danAntras = new Circle();
                    danAntras.Center = dcentras;
                    danAntras.Diameter = vamzdzioDanBSkersmuo;
                    acBlkTblRec.AppendEntity(danAntras);
                    m_acTrans.AddNewlyCreatedDBObject(danAntras, true);

                    // Nuliname savybes
                    danAntras.SetPropertiesToZero();

                    MyExtensions.CopyReplaceLinetypeFromTemplateDatabase(m_acCurDb, m_acTrans, "DASHED2");
                    danAntras.Linetype = "DASHED2";
                    danAntras.LinetypeScale = 0.4;

                    // Collected so that it turns with the directions in the rotation step below.
                    drawingObjects.Add(danAntras);
                }

                #endregion Esancio dangcio centras



                // KorteleDirPoints is indexed by direction number - 1; eile counts every slot,
                // including null ones, so it stays equal to the slot index plus one.
                foreach (IdPointsAnnotations.DirPoint2020 vamzdziai in m_TIOentity.KorteleDirPoints)
                {
                    eile++;

                    if (vamzdziai == null)
                    {
                        continue;
                    }

                    // Krypties duomenys
                    BlockReference acPointKorDirBlkRef = (BlockReference)m_acTrans.GetObject(vamzdziai.ObjectId, OpenMode.ForRead);

                    // Vamzdžio kodas
                    var korDirKodas = MyExtensions.GetTIOrow(vamzdziai.PipeObjectId, m_acTrans).Kodas;

                    // Išverčiame X ir Y taškus
                    Vector3d xyKryptis = m_BlkRef.Position.GetVectorTo(acPointKorDirBlkRef.Position);

                    xyKryptis = xyKryptis.MultiplyBy(20);

                    // Krypties pradžia prie pagrindinio dangčio krašto
                    Point3d dcentras = pt0_3d.Add(xyKryptis.MultiplyBy((radMatmenys / 2 - 1.5) / xyKryptis.Length));

                    // Kampinis vektorius
                    Vector3d xyKampinisVektorius = xyKryptis.MultiplyBy(kryptiesLinijosIlgis / xyKryptis.Length);
                    Vector3d xyKampinisVektorius7_5 = xyKryptis.MultiplyBy(kryptiesTekstoAtstumas / xyKryptis.Length);


                    // Krypties linijos galas ir teksto vieta
                    Point3d skl_kampas0_2d = dcentras.Add(xyKampinisVektorius);
                    Point3d skl_kampas0_2d7_5 = dcentras.Add(xyKampinisVektorius7_5);



                    // Kryptis linijomis
                    var plKryptis = new Polyline();
                    plKryptis.AddVertexAt(0, MyExtensions.ToPoint2d(dcentras), 0, 0, 0);
                    plKryptis.AddVertexAt(1, MyExtensions.ToPoint2d(skl_kampas0_2d), 0, 0, 0);

                    string pipeDiam = "";
                    string pipeVidDiam = "";
                    string pipeVirsausAukstis = "";
                    string pipeApaciosAukstis = "";

                    // Slot eile - 1 holds pipe eile, so eile picks the card's fields of that pipe.
                    switch (eile)
                    {
                        case 1:
                            pipeDiam = m_kortData.Diam_i1;
                            pipeVidDiam = m_kortData.Diam_v1;
                            pipeVirsausAukstis = m_kortData.H_vv1;
                            pipeApaciosAukstis = m_kortData.H_va1;
                            break;
                        case 2:
                            pipeDiam = m_kortData.Diam_i2;
                            pipeVidDiam = m_kortData.Diam_v2;
                            pipeVirsausAukstis = m_kortData.H_vv2;
                            pipeApaciosAukstis = m_kortData.H_va2;

                            // Randame kryptį, kuria susuksime visą sekciją
                            var v1 = MyExtensions.ToPoint2d(dcentras).GetVectorTo(MyExtensions.ToPoint2d(skl_kampas0_2d));
                            // Only direction 2 sets sukimoKampas, the angle of its plan line;
                            // without a linked direction 2 the angle stays 0 and nothing is
                            // rotated.
                            sukimoKampas = v1.Angle;
                            break;
                        case 3:
                            pipeDiam = m_kortData.Diam_i3;
                            pipeVidDiam = m_kortData.Diam_v3;
                            pipeVirsausAukstis = m_kortData.H_vv3;
                            pipeApaciosAukstis = m_kortData.H_va3;
                            break;
                        case 4:
                            pipeDiam = m_kortData.Diam_i4;
                            pipeVidDiam = m_kortData.Diam_v4;
                            pipeVirsausAukstis = m_kortData.H_vv4;
                            pipeApaciosAukstis = m_kortData.H_va4;
                            break;
                        case 5:
                            pipeDiam = m_kortData.Diam_i5;
                            pipeVidDiam = m_kortData.Diam_v5;
                            pipeVirsausAukstis = m_kortData.H_vv5;
                            pipeApaciosAukstis = m_kortData.H_va5;
                            break;
                        case 6:
                            pipeDiam = m_kortData.Diam_i6;
                            pipeVidDiam = m_kortData.Diam_v6;
                            pipeVirsausAukstis = m_kortData.H_vv6;
                            pipeApaciosAukstis = m_kortData.H_va6;
                            break;
                        case 7:
                            pipeDiam = m_kortData.Diam_i7;
                            pipeVidDiam = m_kortData.Diam_v7;
                            pipeVirsausAukstis = m_kortData.H_vv7;
                            pipeApaciosAukstis = m_kortData.H_va7;
                            break;
                        case 8:
                            pipeDiam = m_kortData.Diam_i8;
                            pipeVidDiam = m_kortData.Diam_v8;
                            pipeVirsausAukstis = m_kortData.H_vv8;
                            pipeApaciosAukstis = m_kortData.H_va8;
                            break;
                        case 9:
                            pipeDiam = m_kortData.Diam_i9;
                            pipeVidDiam = m_kortData.Diam_v9;
                            pipeVirsausAukstis = m_kortData.H_vv9;
                            pipeApaciosAukstis = m_kortData.H_va9;
                            break;
                        case 10:
                            pipeDiam = m_kortData.Diam_i10;
                            pipeVidDiam = m_kortData.Diam_v10;
                            pipeVirsausAukstis = m_kortData.H_vv10;
                            pipeApaciosAukstis = m_kortData.H_va10;
                            break;
                        case 11:
                            pipeDiam = m_kortData.Diam_i11;
                            pipeVidDiam = m_kortData.Diam_v11;
                            pipeVirsausAukstis = m_kortData.H_vv11;
                            pipeApaciosAukstis = m_kortData.H_va11;
                            break;
                        case 12:
                            pipeDiam = m_kortData.Diam_i12;
                            pipeVidDiam = m_kortData.Diam_v12;
                            pipeVirsausAukstis = m_kortData.H_vv12;
                            pipeApaciosAukstis = m_kortData.H_va12;
                            break;
                        default:
                            break;
                    }

                    double vamzdioRadiusas = 0d;

                    string pipeVamzdioIsor;
                    string pipeVamzdioVid;
                    string pipeKiekis;
                    // Skersmens kintamieji
                    Functions.PipeDiameterQuantity(pipeDiam, out pipeVamzdioIsor, out pipeKiekis);
                    Functions.PipeDiameterQuantity(pipeVidDiam, out pipeVamzdioVid, out pipeKiekis);


                    // Konvertuojame į brėžinio matmenis
                    if (MyExtensions.IsNumeric(pipeVamzdioIsor))
                    {
                        // The outer diameter is preferred, the inner one used only when the outer
                        // is not numeric. Millimetres times 0.01 give the drawn radius, half of
                        // the 0.02 diameter scale: 200 mm becomes a radius of 2.
                        vamzdioRadiusas = MyExtensions.ToMyDouble(pipeVamzdioIsor, out pavyko) * 0.01;
                    }
                    else if (MyExtensions.IsNumeric(pipeVamzdioVid))
                    {
                        vamzdioRadiusas = MyExtensions.ToMyDouble(pipeVamzdioVid, out pavyko) * 0.01;
                    }

                    // Every linked direction gets an entry before any height is known; vamzdioY
                    // stays 0 and yraVV false when no height line is drawn for it.
                    vamzdzioInfoDictionary.Add(eile, new VamzdzioInfo());
                    vamzdzioInfoDictionary[eile].vamzdioRadiusas = vamzdioRadiusas;


                    // Only these four pipe codes with a known radius are drawn as outlines; all
                    // others, or a radius of 0, become a single 0.5-wide line.
                    if ((korDirKodas == "3601" || korDirKodas == "3604" || korDirKodas == "3701" || korDirKodas == "3702") && vamzdioRadiusas > 0)
                    {
                        // Vamzdis brėžiamas dviem lygiagrečiomis linijomis
                        plKryptis.GetOffsetCurves(vamzdioRadiusas);
                        plKryptis.GetOffsetCurves(-vamzdioRadiusas);

                        Entity[] ents = new Entity[2];
                        
                        // Offsets at plus and minus the radius give the two walls. A cap line
                        // joins their start ends, and JoinEntities merges the cap and the opposite
                        // wall into pl_kryp, so one polyline stands for the pipe.
                        Polyline pl_kryp = (Polyline)plKryptis.GetOffsetCurves(vamzdioRadiusas)[0];

                        Polyline pl_kryp2 = (Polyline)plKryptis.GetOffsetCurves(-vamzdioRadiusas)[0];

                        Polyline pl_line = new Polyline();
                        pl_line.AddVertexAt(0, pl_kryp.GetPoint2dAt(0), 0, 0, 0);
                        pl_line.AddVertexAt(1, pl_kryp2.GetPoint2dAt(0), 0, 0, 0);
                        ents[0] = pl_kryp2;
                        ents[1] = pl_line;

                        pl_kryp.JoinEntities(ents);

                        acBlkTblRec.AppendEntity(pl_kryp);
                        m_acTrans.AddNewlyCreatedDBObject(pl_kryp, true);

                        // Nuliname savybes
                        pl_kryp.SetPropertiesToZero();

                        // Both branches register the polyline under the direction number; the
                        // section loop tells them apart by vertex count.
                        krPolylines.Add(eile, pl_kryp);
                    }
                    else
                    {
                        // Segment width is set on both vertices, giving a constant 0.5 line.
                        plKryptis.SetStartWidthAt(0, 0.5);
                        plKryptis.SetEndWidthAt(0, 0.5);
                        plKryptis.SetStartWidthAt(1, 0.5);
                        plKryptis.SetEndWidthAt(1, 0.5);

                        acBlkTblRec.AppendEntity(plKryptis);
                        m_acTrans.AddNewlyCreatedDBObject(plKryptis, true);

                        // Nuliname savybes
                        plKryptis.SetPropertiesToZero();

                        krPolylines.Add(eile, plKryptis);
                    }

                    // Krypties numeris
                    var Text1 = new DBText();
                    Text1.TextString = eile.ToString();
                    Text1.TextStyleId = MyExtensions.CreateTextStyle_TimesNewRoman(m_acCurDb, m_acTrans);
                    Text1.Height = 2.0;
                    Text1.Justify = AttachmentPoint.MiddleCenter;
                    Text1.AlignmentPoint = skl_kampas0_2d7_5;
                    Text1.WidthFactor = 0.8;
                    acBlkTblRec.AppendEntity(Text1);
                    m_acTrans.AddNewlyCreatedDBObject(Text1, true);

                    // Nuliname savybes
                    Text1.SetPropertiesToZero();

                    // Direction numbers are rotated with the cover, then set back upright in the
                    // rotation step.
                    drawingObjects.Add(Text1);

                    // Vamzdžio aukščio linija
                    if (altitudeYra)
                    {
                        string aukscioZyme = "";
                        double gylis = 0;
                        // Height lines start 56 units left of the axis and run 97 to the right:
                        // with pt0_2d.X at 46.75 they span x -9.25 to 87.75.
                        Point2d linijosPradzia = pt0_2d.Add(new Vector2d(-56, 0));

                        // The bottom level ("va") is preferred, the top level ("vv") used only
                        // when the bottom is not numeric; yraVV records which one was used.
                        if (MyExtensions.IsNumeric(pipeApaciosAukstis))
                        {
                            // Altitude 100.00 and a pipe bottom at 98.50 give 1.5 m, i.e. 30
                            // units, so the line and its "3va" label sit at y 207.5.
                            gylis = (altitude - MyExtensions.ToMyDouble(pipeApaciosAukstis, out pavyko)) * 20;
                            aukscioZyme = "va";
                            vamzdzioInfoDictionary[eile].yraVV = false;
                        }
                        else if (MyExtensions.IsNumeric(pipeVirsausAukstis))
                        {
                            gylis = (altitude - MyExtensions.ToMyDouble(pipeVirsausAukstis, out pavyko)) * 20;
                            aukscioZyme = "vv";
                            vamzdzioInfoDictionary[eile].yraVV = true;
                        }

                        // Zero or negative depth, including when no level is numeric, draws
                        // nothing and leaves vamzdioY at 0.
                        if (gylis > 0)
                        {
                            if (didziausiasGylis < gylis)
                            {
                                didziausiasGylis = gylis;
                            }

                            Point2d aukscioPradzia = linijosPradzia.Add(new Vector2d(0, -gylis));
                            Point2d aukscioGalas = aukscioPradzia.Add(new Vector2d(97, 0));
                            Point2d tekstoVieta = pt0_2d.Add(new Vector2d(-56, -gylis));

                            Line aukscioLinija = new Line(MyExtensions.ToPoint3d(aukscioPradzia, 0), MyExtensions.ToPoint3d(aukscioGalas, 0));
                            acBlkTblRec.AppendEntity(aukscioLinija);
                            m_acTrans.AddNewlyCreatedDBObject(aukscioLinija, true);

                            // Nuliname savybes
                            aukscioLinija.SetPropertiesToZero();
                            aukscioLinija.ColorIndex = 254;

                            var aukscioTekstas = new DBText();
                            aukscioTekstas.TextString = eile.ToString() + aukscioZyme;
                            aukscioTekstas.TextStyleId = MyExtensions.CreateTextStyle_TimesNewRoman(m_acCurDb, m_acTrans);
                            aukscioTekstas.Height = 1.5;
                            aukscioTekstas.Position = MyExtensions.ToPoint3d(tekstoVieta, 0);
                            aukscioTekstas.WidthFactor = 0.8;
                            acBlkTblRec.AppendEntity(aukscioTekstas);
                            m_acTrans.AddNewlyCreatedDBObject(aukscioTekstas, true);

                            // Nuliname savybes
                            aukscioTekstas.SetPropertiesToZero();
                            aukscioTekstas.ColorIndex = 254;

                            // The drawn line's Y is kept so the pipe cut at the end is placed at
                            // the same level.
                            vamzdzioInfoDictionary[eile].vamzdioY = aukscioPradzia.Y;
                        }
                    }
                }

                // Pasukimo kampas, kad antroji kryptis būtų pjūvio plokštumoje
                posukioKampas = sukimoKampas;
                // Turns direction 2 onto the horizontal axis. At 30° the angle becomes -30° and it
                // ends pointing right. At 120° it becomes 60°, and 120° + 60° = 180° puts it
                // pointing left.
                if (posukioKampas >= vamzdziu_kuriami_kampai && posukioKampas <= vamzdziu_kuriami_kampai * 3)
                {
                    posukioKampas = Math.PI - posukioKampas;
                }
                else
                {
                    posukioKampas = -posukioKampas;
                }

                foreach (DBObject drawingObject in drawingObjects)
                {
                    // Exact type checks, so only plain Polyline, DBText and Circle objects are
                    // turned.
                    if (drawingObject.GetType() == typeof(Polyline))
                    {
                        ((Polyline)drawingObject).TransformBy(Matrix3d.Rotation(posukioKampas, new Vector3d(0, 0, 1), pt0_3d));
                    }
                    else if (drawingObject.GetType() == typeof(DBText))
                    {
                        DBText txt = (DBText)drawingObject;
                        txt.TransformBy(Matrix3d.Rotation(posukioKampas, new Vector3d(0, 0, 1), pt0_3d));
                        // Rotation is reset so direction numbers stay upright after being moved
                        // around the centre.
                        txt.Rotation = 0;
                    }
                    else if (drawingObject.GetType() == typeof(Circle))
                    {
                        Circle apskritimas = (Circle)drawingObject;
                        apskritimas.TransformBy(Matrix3d.Rotation(posukioKampas, new Vector3d(0, 0, 1), pt0_3d));
                        // The only circle collected is the linked cover, so this is its rotated X
                        // offset from the shaft centre; it stays 0 when no cover was drawn.
                        dangcioPoslinkisX = apskritimas.Center.X - pt0_3d.X;
                    }
                }

                foreach (Polyline krPolyline in krPolylines.Values)
                {
                    // The direction polylines are turned by the same angle around the same centre,
                    // so the pipe cuts below use rotated coordinates.
                    krPolyline.TransformBy(Matrix3d.Rotation(posukioKampas, new Vector3d(0, 0, 1), pt0_3d));
                }

                // The shaft section needs numeric H_apacia and H_virsus together with a numeric
                // Altitude.
                if (MyExtensions.IsNumeric(m_kortData.H_apacia) & altitudeYra && MyExtensions.IsNumeric(m_kortData.H_virsus))
                {
                    double apkHapatine = MyExtensions.ToMyDouble(m_kortData.H_apacia, out pavyko);
                    // Altitude 100.00, H_virsus 99.60 and H_apacia 97.60 give a top depth of 8
                    // units and a shaft height of 40 units.
                    double apkHviršutinė = MyExtensions.ToMyDouble(m_kortData.H_virsus, out pavyko);

                    // Atstumas nuo altitudės iki viršaus brėžinio masteliu
                    double apkHviršutinėSum = (altitude - apkHviršutinė) * 20;

                    // Atstumas nuo viršaus iki apačios brėžinio masteliu
                    double apkH = (apkHviršutinė - apkHapatine) * 20;

                    // Dangčio vieta pjūvyje
                    Point2d skl_kampas0_2d = pt0_2d.Add(new Vector2d(dangcioPoslinkisX, 0));

                    // The cover plate is 0.8 thick only when a cover is drawn; otherwise the neck
                    // and shaft start at ground level.
                    double plotis = 0;

                    if (yra_dangtis & dangcioMatmuoYra)
                    {
                        plotis = 0.8;

                        var dangtisP1 = new Polyline();
                        double dangcioPusskersmuo = vamzdzioDanBSkersmuo / 2;

                        // Ketaus dangtis
                        if (m_kortData.Medz_dan == "ket")
                        {
                            // For "ket" the outer plate reaches 2 units past the cover's half-size
                            // on each side, and a second closed outline with a 0.8 step is drawn
                            // inside it.
                            double q = dangcioPusskersmuo + 2;
                            dangtisP1.AddVertexAt(0, skl_kampas0_2d.Add(new Vector2d(-q, 0)), 0, 0, 0);
                            dangtisP1.AddVertexAt(1, skl_kampas0_2d.Add(new Vector2d(q, 0)), 0, 0, 0);
                            dangtisP1.AddVertexAt(2, skl_kampas0_2d.Add(new Vector2d(q, -plotis)), 0, 0, 0);
                            dangtisP1.AddVertexAt(3, skl_kampas0_2d.Add(new Vector2d(-q, -plotis)), 0, 0, 0);

                            double resyma = 0.8;

                            var dangtisP4 = new Polyline();
                            dangtisP4.AddVertexAt(0, skl_kampas0_2d.Add(new Vector2d(-dangcioPusskersmuo, 0)), 0, 0, 0);
                            dangtisP4.AddVertexAt(1, skl_kampas0_2d.Add(new Vector2d(dangcioPusskersmuo, 0)), 0, 0, 0);
                            dangtisP4.AddVertexAt(2, skl_kampas0_2d.Add(new Vector2d(dangcioPusskersmuo, -plotis / 2)), 0, 0, 0);
                            dangtisP4.AddVertexAt(3, skl_kampas0_2d.Add(new Vector2d(dangcioPusskersmuo - resyma, -plotis / 2)), 0, 0, 0);
                            dangtisP4.AddVertexAt(4, skl_kampas0_2d.Add(new Vector2d(dangcioPusskersmuo - resyma, -plotis)), 0, 0, 0);
                            dangtisP4.AddVertexAt(5, skl_kampas0_2d.Add(new Vector2d(-(dangcioPusskersmuo - resyma), -plotis)), 0, 0, 0);
                            dangtisP4.AddVertexAt(6, skl_kampas0_2d.Add(new Vector2d(-(dangcioPusskersmuo - resyma), -plotis / 2)), 0, 0, 0);
                            dangtisP4.AddVertexAt(7, skl_kampas0_2d.Add(new Vector2d(-dangcioPusskersmuo, -plotis / 2)), 0, 0, 0);
                            dangtisP4.Closed = true;
                            acBlkTblRec.AppendEntity(dangtisP4);
                            m_acTrans.AddNewlyCreatedDBObject(dangtisP4, true);

                            // Nuliname savybes
                            dangtisP4.SetPropertiesToZero();
                        }
                        else
                        {
                            dangtisP1.AddVertexAt(0, skl_kampas0_2d.Add(new Vector2d(-dangcioPusskersmuo, 0)), 0, 0, 0);
                            dangtisP1.AddVertexAt(1, skl_kampas0_2d.Add(new Vector2d(dangcioPusskersmuo, 0)), 0, 0, 0);
                            dangtisP1.AddVertexAt(2, skl_kampas0_2d.Add(new Vector2d(dangcioPusskersmuo, -plotis)), 0, 0, 0);
                            dangtisP1.AddVertexAt(3, skl_kampas0_2d.Add(new Vector2d(-dangcioPusskersmuo, -plotis)), 0, 0, 0);
                        }

                        // Uždarome polilinijas
                        dangtisP1.Closed = true;

                        // Pridedame į brėžinį
                        acBlkTblRec.AppendEntity(dangtisP1);
                        m_acTrans.AddNewlyCreatedDBObject(dangtisP1, true);

                        // Nuliname savybes
                        dangtisP1.SetPropertiesToZero();
                    }

                    // lubuMatmuoYra is true here in every case, so the neck is drawn whenever the
                    // shaft top lies below ground.
                    if (apkHviršutinėSum > 0 & lubuMatmuoYra)
                    {
                        // Kaklas nuo dangčio iki lubų
                        Polyline vamzdisAlt = new Polyline();
                        vamzdisAlt.AddVertexAt(0, skl_kampas0_2d.Add(new Vector2d(-vamzdzioLubuSkersmuo / 2, -plotis)), 0, 0, 0);
                        vamzdisAlt.AddVertexAt(1, skl_kampas0_2d.Add(new Vector2d(vamzdzioLubuSkersmuo / 2, -plotis)), 0, 0, 0);
                        vamzdisAlt.AddVertexAt(2, skl_kampas0_2d.Add(new Vector2d(vamzdzioLubuSkersmuo / 2, -apkHviršutinėSum)), 0, 0, 0);
                        vamzdisAlt.AddVertexAt(3, skl_kampas0_2d.Add(new Vector2d(-vamzdzioLubuSkersmuo / 2, -apkHviršutinėSum)), 0, 0, 0);
                        vamzdisAlt.Closed = true;
                        acBlkTblRec.AppendEntity(vamzdisAlt);
                        m_acTrans.AddNewlyCreatedDBObject(vamzdisAlt, true);

                        // Nuliname savybes
                        vamzdisAlt.SetPropertiesToZero();
                    }

                    if (apkH > 0)
                    {
                        // The shaft is drawn with the bottom size, centred on pt0_2d and not
                        // shifted by the cover offset.
                        double sulinioPusplotis = radMatmenys / 2;

                        // Šulinio viršus
                        double konstrNust;
                        if (apkHviršutinėSum > 0)
                        {
                            // The 8.6-unit limit equals 430 mm: a 1000 mm shaft (20 units) starts
                            // at the ceiling depth, a narrower one 1 unit below the cover.
                            if (radMatmenys > 8.6)
                            {
                                konstrNust = -apkHviršutinėSum;
                            }
                            else
                            {
                                konstrNust = -plotis - 1;
                            }
                        }
                        else
                        {
                            konstrNust = -plotis;
                        }

                        // Jeigu vamzdžiai giliau už dugną, dugnas nuleidžiamas
                        if (didziausiasGylis > apkH + apkHviršutinėSum)
                        {
                            apkH = didziausiasGylis - apkHviršutinėSum;
                            if (radMatmenys > 8.6)
                            {
                                apkH++;
                            }

                            double dugnoGylis = (altitude - apkHapatine) * 20;

                            Polyline dugnoLinija = new Polyline();
                            dugnoLinija.AddVertexAt(0, pt0_2d.Add(new Vector2d(-sulinioPusplotis, -dugnoGylis)), 0, 0, 0);
                            dugnoLinija.AddVertexAt(1, pt0_2d.Add(new Vector2d(sulinioPusplotis, -dugnoGylis)), 0, 0, 0);
                            acBlkTblRec.AppendEntity(dugnoLinija);
                            m_acTrans.AddNewlyCreatedDBObject(dugnoLinija, true);

                            // Nuliname savybes
                            dugnoLinija.SetPropertiesToZero();

                            MyExtensions.CopyReplaceLinetypeFromTemplateDatabase(m_acCurDb, m_acTrans, "DASHED2");
                            dugnoLinija.Linetype = "DASHED2";
                            dugnoLinija.LinetypeScale = 0.3;
                        }

                        // The bottom Y offset: the top depth plus the shaft height, taken
                        // downward.
                        double apacia = -(apkHviršutinėSum + apkH);

                        Polyline apkB = new Polyline();
                        apkB.AddVertexAt(0, pt0_2d.Add(new Vector2d(-sulinioPusplotis, konstrNust)), 0, 0, 0);
                        apkB.AddVertexAt(1, pt0_2d.Add(new Vector2d(sulinioPusplotis, konstrNust)), 0, 0, 0);
                        apkB.AddVertexAt(2, pt0_2d.Add(new Vector2d(sulinioPusplotis, apacia)), 0, 0, 0);
                        apkB.AddVertexAt(3, pt0_2d.Add(new Vector2d(-sulinioPusplotis, apacia)), 0, 0, 0);
                        apkB.Closed = true;
                        acBlkTblRec.AppendEntity(apkB);
                        m_acTrans.AddNewlyCreatedDBObject(apkB, true);

                        // Nuliname savybes
                        apkB.SetPropertiesToZero();
                    }
                }

                // Vamzdžių pjūviai šulinio sienelėse
                foreach (int vamzdzio in krPolylines.Keys)
                {
                    // One cut per drawn direction, using the rotated polyline and the data stored
                    // under the same number.
                    Polyline vamzdisPoly = krPolylines[vamzdzio];

                    double aR_grupe = 0;
                    double x_skirtumo_grupe = 0;
                    double vamzdioY = vamzdzioInfoDictionary[vamzdzio].vamzdioY;
                    double vamzdzioRadiusas = vamzdzioInfoDictionary[vamzdzio].vamzdioRadiusas;
                    double vamzdzioPusplotis = 0;
                    bool yra = vamzdzioInfoDictionary[vamzdzio].yraVV;

                    // Ar vamzdis brėžtas dviem linijomis
                    bool yraL = true;
                    double skirtumas = vamzdioY;
                    Point3d tekstoTaskas = Point3d.Origin;

                    // Two vertices mean a single-line pipe, and the angle runs from start to end.
                    // Four mean a joined outline; the cut is placed at the midpoint of vertices 1
                    // and 2, and half their X distance is the visible half-width.
                    if (vamzdisPoly.NumberOfVertices == 2)
                    {
                        x_skirtumo_grupe = vamzdisPoly.GetPoint2dAt(0).X;
                        var v = vamzdisPoly.GetPoint2dAt(0).GetVectorTo(vamzdisPoly.GetPoint2dAt(1));
                        aR_grupe = v.Angle;
                        yraL = false;
                    }
                    else if (vamzdisPoly.NumberOfVertices == 4)
                    {
                        var l1 = vamzdisPoly.GetPoint2dAt(1);
                        var l2 = vamzdisPoly.GetPoint2dAt(2);
                        var v = l1.GetVectorTo(vamzdisPoly.GetPoint2dAt(0));
                        aR_grupe = v.Angle;

                        x_skirtumo_grupe = l1.Add(l1.GetVectorTo(l2).MultiplyBy(0.5)).X;

                        yraL = true;

                        vamzdzioPusplotis = Math.Abs(l1.X - l2.X) / 2;
                    }

                    // An outline's cut is centred one radius off the height line: below it for a
                    // top level, above it for a bottom level. A top line at y 200 with radius 2
                    // gives a centre at 198.
                    if (yraL)
                    {
                        if (yra)
                        {
                            skirtumas = vamzdioY - vamzdzioRadiusas;
                        }
                        else
                        {
                            skirtumas = vamzdioY + vamzdzioRadiusas;
                        }
                    }
                    else
                    {
                        // A single-line pipe is cut as a 0.5 circle, matching its drawn line
                        // width.
                        vamzdzioRadiusas = 0.5;
                    }

                    // Angles 15° to 165° or 195° to 345° cross the section plane and get an
                    // ellipse. Within 15° of horizontal, e.g. 10° or 350°, the pipe lies in the
                    // plane and is drawn as a stub.
                    if (aR_grupe >= dalyba && aR_grupe <= Math.PI - dalyba || aR_grupe >= dalyba + Math.PI && aR_grupe <= 2 * Math.PI - dalyba)
                    {
                        // Vamzdis kerta pjūvio plokštumą - brėžiamas elipsės pjūvis
                        Point3d f_radTas = new Point3d(x_skirtumo_grupe, skirtumas, 0);
                        tekstoTaskas = f_radTas;

                        Vector3d normale = Vector3d.ZAxis;
                        Vector3d didzioji = vamzdzioRadiusas * Vector3d.YAxis;
                        double santykis = 1;
                        if (vamzdzioPusplotis > 0)
                        {
                            // The minor-to-major ratio is the visible half-width over the radius:
                            // 1.41 over 2 gives 0.705. With no half-width (single line) the ratio
                            // stays 1, a circle.
                            santykis = vamzdzioPusplotis / vamzdzioRadiusas;
                        }

                        Ellipse vamzdzioPjuvis = new Ellipse(f_radTas, normale, didzioji, santykis, 0, 0);
                        acBlkTblRec.AppendEntity(vamzdzioPjuvis);
                        m_acTrans.AddNewlyCreatedDBObject(vamzdzioPjuvis, true);

                        // Nuliname savybes
                        vamzdzioPjuvis.SetPropertiesToZero();
                    }
                    else
                    {
                        // Vamzdis eina pjūvio plokštumoje
                        double staciakamp_stulp_pl_poz_x2 = 0.0;
                        double staciakamp_stulp_pl_poz_y2 = 0.0;
                        double staciakamp_stulp_pl_poz_x3 = 0.0;
                        double staciakamp_stulp_pl_poz_y3 = 0.0;

                        // A cut point left of the axis extends the stub leftward: at x 40 the stub
                        // runs to 34 and the number sits at 32.5.
                        if (pt0_2d.X > x_skirtumo_grupe)
                        {
                            staciakamp_stulp_pl_poz_x2 = -kryptiesLinijosIlgis;
                            staciakamp_stulp_pl_poz_x3 = -kryptiesTekstoAtstumas;
                        }
                        else
                        {
                            staciakamp_stulp_pl_poz_x2 = kryptiesLinijosIlgis;
                            staciakamp_stulp_pl_poz_x3 = kryptiesTekstoAtstumas;
                        }

                        // The rectangle is two radii tall, below the line for a top level and
                        // above it for a bottom level, so its edge stays on the measured level.
                        if (yraL)
                        {
                            if (yra)
                            {
                                staciakamp_stulp_pl_poz_y2 = -vamzdzioRadiusas * 2;
                                staciakamp_stulp_pl_poz_y3 = -vamzdzioRadiusas;
                            }
                            else
                            {
                                staciakamp_stulp_pl_poz_y2 = vamzdzioRadiusas * 2;
                                staciakamp_stulp_pl_poz_y3 = vamzdzioRadiusas;
                            }

                            var vamzdzioKontūras = new Polyline();
                            vamzdzioKontūras.AddVertexAt(0, new Point2d(x_skirtumo_grupe + staciakamp_stulp_pl_poz_x2, vamzdioY + staciakamp_stulp_pl_poz_y2), 0, 0, 0);
                            vamzdzioKontūras.AddVertexAt(1, new Point2d(x_skirtumo_grupe, vamzdioY + staciakamp_stulp_pl_poz_y2), 0, 0, 0);
                            vamzdzioKontūras.AddVertexAt(2, new Point2d(x_skirtumo_grupe, vamzdioY), 0, 0, 0);
                            vamzdzioKontūras.AddVertexAt(3, new Point2d(x_skirtumo_grupe + staciakamp_stulp_pl_poz_x2, vamzdioY), 0, 0, 0);
                            acBlkTblRec.AppendEntity(vamzdzioKontūras);
                            m_acTrans.AddNewlyCreatedDBObject(vamzdzioKontūras, true);

                            // Nuliname savybes
                            vamzdzioKontūras.SetPropertiesToZero();
                        }
                        else
                        {
                            var vamzdzioLinija = new Polyline();
                            vamzdzioLinija.AddVertexAt(0, new Point2d(x_skirtumo_grupe, vamzdioY), 0, 0.5, 0.5);
                            vamzdzioLinija.AddVertexAt(1, new Point2d(x_skirtumo_grupe + staciakamp_stulp_pl_poz_x2, vamzdioY), 0, 0.5, 0.5);
                            acBlkTblRec.AppendEntity(vamzdzioLinija);
                            m_acTrans.AddNewlyCreatedDBObject(vamzdzioLinija, true);

                            // Nuliname savybes
                            vamzdzioLinija.SetPropertiesToZero();
                        }

                        // The number is set beside the stub end, half a rectangle height off the
                        // line for outlines.
                        tekstoTaskas = new Point3d(x_skirtumo_grupe + staciakamp_stulp_pl_poz_x3, vamzdioY + staciakamp_stulp_pl_poz_y3, 0);
                    }

                    // Vamzdžio numeris
                    var vamzdzioNr = new DBText();
                    // The same direction number as in the plan is written at the cut.
                    vamzdzioNr.TextString = vamzdzio.ToString();
                    vamzdzioNr.TextStyleId = MyExtensions.CreateTextStyle_TimesNewRoman(m_acCurDb, m_acTrans);
                    vamzdzioNr.Height = 2.0;
                    vamzdzioNr.Justify = AttachmentPoint.MiddleCenter;
                    vamzdzioNr.AlignmentPoint = tekstoTaskas;
                    vamzdzioNr.WidthFactor = 0.8;
                    acBlkTblRec.AppendEntity(vamzdzioNr);
                    m_acTrans.AddNewlyCreatedDBObject(vamzdzioNr, true);

                    // Nuliname savybes
                    vamzdzioNr.SetPropertiesToZero();
                }

                // Disable button
                Resources[@"BtnImg_KorteleSukurtPjuvi"] = BtnImg_KorteleSukurtPjuviNeaktyvus;
                // Disabled after drawing, as for the fixed drawing, so one click produces one
                // section.
                Btn_KorteleSukurtPjuvi.IsEnabled = false;
            }
        }

        /// <summary>
        /// Per-direction values kept between the plan pass and the section pass: the Y of its
        /// height line (0 when none was drawn), its drawn radius, and whether the top level was
        /// used.
        /// </summary>
        public class VamzdzioInfo
        {
            public double vamzdioY { get; set; }
            public double vamzdioRadiusas { get; set; }

            public bool yraVV { get; set; }

        }

        /// <summary>
        /// Loads object data into the card; the button is enabled only when the constructor found
        /// such data in the drawing.
        /// </summary>
        private void Btn_IkelkObjektoDuomenis_Click(object sender, RoutedEventArgs e)
        {
            m_irenginioObjektoDuomenys.Open();
        }

        /// <summary>
        /// Fills the specialists' certificate numbers and names from MyCommands.MyActivityDetails
        /// and, when stored report values exist in the drawing's named object dictionary, the
        /// card's Data, address and object text fields.
        /// </summary>
        private void Btn_IkelkObjektoDuomenisIsVeiklosAtaskaitosDuomenu_Click(object sender, RoutedEventArgs e)
        {
            // Tikriname ar šiame brėžinyje yra išsaugoti buvę laukų duomenys.
            List<string> ataskaitosDuomenys = m_acCurDb.ReadDataFromNOD(m_acTrans, "SKAITOP2_ATASKAITA");

            bool yraNOD = false;
            // Entries 10, 11 and 24 are read, so at least 25 are required; with fewer, only the
            // specialist numbers and names are filled.
            if (ataskaitosDuomenys.Count >= 25)
            {
                yraNOD = true;
            }

            // Įkeliame specialistų kvalifikacijų pažymėjimo numerius ir vardus pavardes
            int specialistasCounter = 0;

            // Only the first three specialists are used; later ones fall to the default case.
            foreach(var spec in MyCommands.MyActivityDetails.Specialistai)
            {
                specialistasCounter++;
                switch (specialistasCounter)
                {
                    case 1:
                        m_kortData.Kv_paz1 = spec.KvalPazNr;
                        m_kortData.VP1 = spec.VardasPavarde;
                        if (yraNOD)
                        {
                            // Each of the first three specialists gets entry 24 for their Data
                            // field.
                            m_kortData.Data1 = ataskaitosDuomenys[24];
                        }
                        break;
                    case 2:
                        m_kortData.Kv_paz2 = spec.KvalPazNr;
                        m_kortData.VP2 = spec.VardasPavarde;
                        if (yraNOD)
                        {
                            m_kortData.Data2 = ataskaitosDuomenys[24];
                        }
                        break;
                    case 3:
                        m_kortData.Kv_paz3 = spec.KvalPazNr;
                        m_kortData.VP3 = spec.VardasPavarde;
                        if (yraNOD)
                        {
                            m_kortData.Data3 = ataskaitosDuomenys[24];
                        }
                        break;
                    default:
                        break;
                }
            }

            if (yraNOD)
            {
                // Entry 11 fills Adresas; entry 10 is cut into 30-character pieces that fill
                // Objektas1 to Objektas3.
                m_kortData.Adresas = ataskaitosDuomenys[11];
                // Objektą skaidome į 3 dalis
                List<string> objektasReiksmes = MyExtensions.SplitByChunkSize(ataskaitosDuomenys[10], 30).ToList();
                // Reset to -1 so that the increment makes the first piece index 0; pieces past the
                // third are dropped.
                specialistasCounter = -1;

                foreach (string objkt in objektasReiksmes)
                {
                    specialistasCounter++;
                    switch (specialistasCounter)
                    {
                        case 0:
                            m_kortData.Objektas1 = objektasReiksmes[specialistasCounter];
                            break;
                        case 1:
                            m_kortData.Objektas2 = objektasReiksmes[specialistasCounter];
                            break;
                        case 2:
                            m_kortData.Objektas3 = objektasReiksmes[specialistasCounter];
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The saved position is applied on every activation, including each return from picking in
        /// the drawing, so the window comes back where it was left.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            Left = Settings.Default.DlgKortele_Left;
            Top = Settings.Default.DlgKortele_Top;
        }

        /// <summary>
        /// The position is stored on every deactivation, so the next activation and the next dialog
        /// reuse it.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            Settings.Default.DlgKortele_Left = Left;
            Settings.Default.DlgKortele_Top = Top;
        }

        /// <summary>
        /// Loads remarks through the same IrenginioObjektoDuomenys instance that OK_Click later
        /// saves.
        /// </summary>
        private void Btn_IkelkPastabas_Click(object sender, RoutedEventArgs e)
        {
            m_irenginioObjektoDuomenys.IkeltPastabas();
        }
    }
}
