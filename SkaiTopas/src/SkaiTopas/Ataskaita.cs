/*
 * Holds the customer, order and report fields of a topographic plan report as properties that
 * views can bind to, and keeps them in step with a caller-supplied list of strings. The
 * constructor first fills every backing field with a default and then overwrites fields by list
 * position. Savybes_DuomenuSarasas later rebuilds that same list in the same positional order, so
 * the list acts as the storage format for the 38 values. Each setter raises PropertyChanged only
 * when the value really changes. The constructor also builds fixed choice lists, and
 * GeneruokGalimusPlanoPavadinimus refills plan names for a chosen plan type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace SkaiTopas
{
    /// <summary>
    /// Implements INotifyPropertyChanged so that any property set through its public setter tells
    /// bound views to re-read it. Fields that are assigned directly, as in the constructor helpers,
    /// raise no event.
    /// </summary>
    class Ataskaita : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds the very list object the caller passed in, not a copy. Clear and Add in
        /// Savybes_DuomenuSarasas are therefore visible through the caller's own variable, and its
        /// index layout, 0 to 37, is the contract both conversion methods rely on.
        /// </summary>
        private List<string> m_AtaskaitosDuomenys;

        /// <summary>
        /// Customer fields occupy list indices 0 to 8, with index 37 for the real-customer field
        /// further down. Each one is read back by the case with the same number in
        /// DuomenuSarasas_Savybes.
        /// </summary>
        private string uzsakovaspavadinimas;
        private string uzsakovasvadovopareigos;
        private string uzsakovasvadovovardaspavarde;
        private string uzsakovaskodas;
        private string uzsakovasadresas;
        private string uzsakovaselpastas;
        private string uzsakovastelefonas;
        private string uzsakovassudarymovieta;
        /// <summary>
        /// Stored in the list as the text of bool.ToString, which is "True" or "False", at index 8,
        /// and read back with bool.Parse.
        /// </summary>
        private bool uzsakovasyraimone;
        /// <summary>
        /// This customer field sits at the end of the list, at index 37, after all the report
        /// fields, not next to the other customer fields.
        /// </summary>
        private string uzsakovastikrasisuzsakovas;

        /// <summary>
        /// Order fields occupy indices 9 to 23. This date is written as a short date string at
        /// index 9 and parsed back with DateTime.Parse.
        /// </summary>
        private DateTime uzsakymasdata;
        private string uzsakymasobjektopavadinimas;
        private string uzsakymasobjektoadresas;
        private string uzsakymasplanotipas;
        private string uzsakymaskitainformacija;
        private string uzsakymashvkp95;
        private string uzsakymasvvkp95kietupavirsiu;
        private string uzsakymasvvkp95kitupavirsiu;
        private string uzsakymasobjektaididesniutiklsumu;
        private string uzsakymasteritorija;
        private string uzsakymasvamzdziai;
        private string uzsakymasslegis;
        private string uzsakymasprofiliai;
        private string uzsakymasrangovas;
        private string uzsakymastinklaikitireikalavimai;

        /// <summary>
        /// Report fields occupy indices 24 to 36. This date is stored at index 24 in the same
        /// short-date form as the order date.
        /// </summary>
        private DateTime ataskaitadata;
        private string ataskaitapavadinimas;
        private string ataskaitaplanopavadinimas;
        private string ataskaitazymuo;
        private string ataskaitatiiisnr;
        private string ataskaitamatavimudatalaikas;
        private string ataskaitapanaudotipunktai;
        private string ataskaitairengtasgeodezinispagrindas;
        private string ataskaitageodeziniopagrindokoordinates;
        private string ataskaitapasiektashvkp95;
        private string ataskaitapasiektasvvkp95;
        private string ataskaitastatybosleidimonr;
        private string ataskaitakitatopoparengimoinfo;

        /// <summary>
        /// Not part of the string list. It starts as an empty collection and is filled only by
        /// GeneruokGalimusPlanoPavadinimus.
        /// </summary>
        private ObservableCollection<string> ataskaitagalimiplanopavadinimai;

        /// <summary>
        /// The list is taken by ref, but only its reference is stored, and the caller's variable is
        /// never reassigned. An empty list gives an object with all defaults, and a full 38-entry
        /// list restores a previously saved state.
        /// </summary>
        public Ataskaita(ref List<string> ataskaitosDuomenys)
        {
            // Must be assigned before DuomenuSarasas_Savybes runs, since that method reads this
            // field.
            m_AtaskaitosDuomenys = ataskaitosDuomenys;
            // Inicializuoko xaml parodomas propercas
            NustatytPradinesSavybes();
            // Runs after the defaults so that list entries override them. If the list is shorter
            // than 38 entries, the fields past its end keep their defaults. For example, a
            // 10-entry list sets only indices 0 to 9.
            DuomenuSarasas_Savybes();

            // Inicializuoko xaml rodomus sarasus
            UzsakovasGalimosVadovoPareigos = new List<string>();
            // The empty first entry gives the selector a blank choice. This matches the empty
            // default of the position field.
            UzsakovasGalimosVadovoPareigos.Add("");
            UzsakovasGalimosVadovoPareigos.Add("gen. direktorius");
            UzsakovasGalimosVadovoPareigos.Add("gen. direktorė");
            UzsakovasGalimosVadovoPareigos.Add("direktorius");
            UzsakovasGalimosVadovoPareigos.Add("direktorė");
            UzsakovasGalimosVadovoPareigos.Add("vedėjas");
            UzsakovasGalimosVadovoPareigos.Add("vedėja");
            UzsakovasGalimosVadovoPareigos.Add("viršininkas");
            UzsakovasGalimosVadovoPareigos.Add("viršininkė");
            UzsakovasGalimosVadovoPareigos.Add("administratorius");
            UzsakovasGalimosVadovoPareigos.Add("administratorė");
            // Plan types come from a data-set call rather than a fixed list. The default plan type
            // text set in NustatytPradinesSavybes is a separate string and is not looked up here.
            UzsakymasGalimiPlanoTipai = MyCommands.DataSet.PlanoTipai.GetVisiPlanoTipai();
            UzsakymasTopoTikslumoKlases = new List<string>();
            // The leading empty string lets the precision class stay unselected, like the blank
            // first entry in the position list.
            UzsakymasTopoTikslumoKlases.Add("");
            UzsakymasTopoTikslumoKlases.Add("A");
            UzsakymasTopoTikslumoKlases.Add("B");
            UzsakymasTopoTikslumoKlases.Add("C");
            UzsakymasTopoTikslumoKlases.Add("D");
            // Each of these lists starts with "–", which is the same dash used as the default for
            // most order fields. A field left at its default therefore matches the first choice.
            // The territory list also contains "Parodyta vietovėje", the default for that field.
            UzsakymasGalimosTeritorijos = new List<string> { "–", "Parodyta vietovėje", "Schema pridedama" };
            UzsakymasGalimiSlegiai = new List<string> { "–", "Aukštas", "Didelis", "Mažas", "Vidutinis 1" , "Vidutinis 2" };
            UzsakymasGalimiProfiliai = new List<string> { "–", "Nereikalingi", "Reikalingi" };
            UzsakymasGalimiRangovai = new List<string> { "–", "Privatus asmuo" };
            // Long requirement texts are stored as plain strings. Whichever one is selected ends
            // up at index 23 of the data list.
            UzsakymasGalimiTinkluKitiReikalavimai = new List<string> { "–", "Sudaryti tiesiamo inžinerinio tinklo dalies planą", "Sudaryti tiesiamo inžinerinio tinklo dalies planą, informavus apie tai žodžiu prieš 5 darbo dienas", "Atlikti ieškomo inžinerinio tinklo geodezinius matavimus ir sudaryti jo planą", "Atlikti išmontuoto inžinerinio tinklo geodezinius matavimus ir sudaryti jo planą", "Sudaryti ir mažų įrenginių inventorizacijos korteles" };
            // Holds a single choice, and that choice equals the default used-points value set in
            // NustatytPradinesSavybes.
            AtaskaitaGalimiPanaudotiPunktai = new List<string> { "LitPos" };
            UzsakovasGalimiTikriejiUzsakovai = new List<string>{ "–", "Privatus asmuo"};


        }

        /// <summary>
        /// These choice lists are plain auto-properties without change notification. Replacing one
        /// after a view has bound to it will not refresh that view, while changing the contents of
        /// the existing list does not notify either.
        /// </summary>
        public List<string> UzsakovasGalimosVadovoPareigos { get; set; }
        public List<string> UzsakovasGalimiTikriejiUzsakovai { get; set; }
        public List<string> UzsakymasGalimiPlanoTipai { get; set; }
        public List<string> UzsakymasTopoTikslumoKlases { get; set; }
        public List<string> UzsakymasGalimosTeritorijos { get; set; }
        public List<string> UzsakymasGalimiSlegiai { get; set; }
        public List<string> UzsakymasGalimiProfiliai { get; set; }
        public List<string> UzsakymasGalimiRangovai { get; set; }
        public List<string> UzsakymasGalimiTinkluKitiReikalavimai { get; set; }
        public List<string> AtaskaitaGalimiPanaudotiPunktai { get; set; }
        /// <summary>
        /// Every string property below follows the same pattern: compare with the backing field,
        /// assign, then notify with a name string. That string must match the property name
        /// exactly, or bound views will not update.
        /// </summary>
        public string UzsakovasPavadinimas
        {
            get { return uzsakovaspavadinimas; }
            set
            {
                if (uzsakovaspavadinimas != value)
                {
                    uzsakovaspavadinimas = value;
                    NotifyPropertyChanged("UzsakovasPavadinimas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakovasPavadinimas')
                }
            }
        }
        public string UzsakovasVadovoPareigos
        {
            get { return uzsakovasvadovopareigos; }
            set
            {
                if (uzsakovasvadovopareigos != value)
                {
                    uzsakovasvadovopareigos = value;
                    NotifyPropertyChanged("UzsakovasVadovoPareigos"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakovasVadovoPareigos')
                }
            }
        }
        public string UzsakovasVadovoVardasPavarde
        {
            get { return uzsakovasvadovovardaspavarde; }
            set
            {
                if (uzsakovasvadovovardaspavarde != value)
                {
                    uzsakovasvadovovardaspavarde = value;
                    NotifyPropertyChanged("UzsakovasVadovoVardasPavarde"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakovasVadovoVardasPavarde')
                }
            }
        }
        public string UzsakovasKodas
        {
            get { return uzsakovaskodas; }
            set
            {
                if (uzsakovaskodas != value)
                {
                    uzsakovaskodas = value;
                    NotifyPropertyChanged("UzsakovasKodas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakovasKodas')
                }
            }
        }
        public string UzsakovasAdresas
        {
            get { return uzsakovasadresas; }
            set
            {
                if (uzsakovasadresas != value)
                {
                    uzsakovasadresas = value;
                    NotifyPropertyChanged("UzsakovasAdresas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakovasAdresas')
                }
            }
        }
        public string UzsakovasElPastas
        {
            get { return uzsakovaselpastas; }
            set
            {
                if (uzsakovaselpastas != value)
                {
                    uzsakovaselpastas = value;
                    NotifyPropertyChanged("UzsakovasElPastas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakovasElPastas')
                }
            }
        }
        public string UzsakovasTelefonas
        {
            get { return uzsakovastelefonas; }
            set
            {
                if (uzsakovastelefonas != value)
                {
                    uzsakovastelefonas = value;
                    NotifyPropertyChanged("UzsakovasTelefonas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakovasTelefonas')
                }
            }
        }
        public string UzsakovasSudarymoVieta
        {
            get { return uzsakovassudarymovieta; }
            set
            {
                if (uzsakovassudarymovieta != value)
                {
                    uzsakovassudarymovieta = value;
                    NotifyPropertyChanged("UzsakovasSudarymoVieta"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakovasSudarymoVieta')
                }
            }
        }

        /// <summary>
        /// Equal values raise no event, so setting the same boolean twice in a row notifies only
        /// once.
        /// </summary>
        public bool UzsakovasYraImone
        {
            get { return uzsakovasyraimone; }
            set
            {
                if (uzsakovasyraimone != value)
                {
                    uzsakovasyraimone = value;
                    NotifyPropertyChanged("UzsakovasYraImone"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakovasYraImone')
                }
            }
        }

        public string UzsakovasTikrasisUzsakovas
        {
            get { return uzsakovastikrasisuzsakovas; }
            set
            {
                if (uzsakovastikrasisuzsakovas != value)
                {
                    uzsakovastikrasisuzsakovas = value;
                    NotifyPropertyChanged("UzsakovasTikrasisUzsakovas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakovasTikrasisUzsakovas')
                }
            }
        }

        /// <summary>
        /// DateTime inequality compares tick counts, so a different time of day on the same date
        /// still counts as a change and raises the event.
        /// </summary>
        public DateTime UzsakymasData
        {
            get { return uzsakymasdata; }
            set
            {
                if (uzsakymasdata != value)
                {
                    uzsakymasdata = value;
                    NotifyPropertyChanged("UzsakymasData"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasData')
                }
            }
        }
        public string UzsakymasObjektoPavadinimas
        {
            get { return uzsakymasobjektopavadinimas; }
            set
            {
                if (uzsakymasobjektopavadinimas != value)
                {
                    uzsakymasobjektopavadinimas = value;
                    NotifyPropertyChanged("UzsakymasObjektoPavadinimas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasObjektoPavadinimas')
                }
            }
        }
        public string UzsakymasObjektoAdresas
        {
            get { return uzsakymasobjektoadresas; }
            set
            {
                if (uzsakymasobjektoadresas != value)
                {
                    uzsakymasobjektoadresas = value;
                    NotifyPropertyChanged("UzsakymasObjektoAdresas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasObjektoAdresas')
                }
            }
        }
        public string UzsakymasPlanoTipas
        {
            get { return uzsakymasplanotipas; }
            set
            {
                if (uzsakymasplanotipas != value)
                {
                    uzsakymasplanotipas = value;
                    NotifyPropertyChanged("UzsakymasPlanoTipas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasPlanoTipas')
                }
            }
        }
        public string UzsakymasKitaInformacija
        {
            get { return uzsakymaskitainformacija; }
            set
            {
                if (uzsakymaskitainformacija != value)
                {
                    uzsakymaskitainformacija = value;
                    NotifyPropertyChanged("UzsakymasKitaInformacija"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasKitaInformacija')
                }
            }
        }
        /// <summary>
        /// The value is kept as text, not as a number. The default "10" is stored and written to
        /// the list unchanged, with no numeric check.
        /// </summary>
        public string UzsakymasHVKP95
        {
            get { return uzsakymashvkp95; }
            set
            {
                if (uzsakymashvkp95 != value)
                {
                    uzsakymashvkp95 = value;
                    NotifyPropertyChanged("UzsakymasHVKP95"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasHVKP95')
                }
            }
        }
        public string UzsakymasVVKP95KietuPavirsiu
        {
            get { return uzsakymasvvkp95kietupavirsiu; }
            set
            {
                if (uzsakymasvvkp95kietupavirsiu != value)
                {
                    uzsakymasvvkp95kietupavirsiu = value;
                    NotifyPropertyChanged("UzsakymasVVKP95KietuPavirsiu"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasVVKP95KietuPavirsiu')
                }
            }
        }
        public string UzsakymasVVKP95KituPavirsiu
        {
            get { return uzsakymasvvkp95kitupavirsiu; }
            set
            {
                if (uzsakymasvvkp95kitupavirsiu != value)
                {
                    uzsakymasvvkp95kitupavirsiu = value;
                    NotifyPropertyChanged("UzsakymasVVKP95KituPavirsiu"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasVVKP95KituPavirsiu')
                }
            }
        }
        public string UzsakymasObjektaiDidesniuTiklsumu
        {
            get { return uzsakymasobjektaididesniutiklsumu; }
            set
            {
                if (uzsakymasobjektaididesniutiklsumu != value)
                {
                    uzsakymasobjektaididesniutiklsumu = value;
                    NotifyPropertyChanged("UzsakymasObjektaiDidesniuTiklsumu"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasObjektaiDidesniuTiklsumu')
                }
            }
        }
        public string UzsakymasTeritorija
        {
            get { return uzsakymasteritorija; }
            set
            {
                if (uzsakymasteritorija != value)
                {
                    uzsakymasteritorija = value;
                    NotifyPropertyChanged("UzsakymasTeritorija"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasTeritorija')
                }
            }
        }
        public string UzsakymasVamzdziai
        {
            get { return uzsakymasvamzdziai; }
            set
            {
                if (uzsakymasvamzdziai != value)
                {
                    uzsakymasvamzdziai = value;
                    NotifyPropertyChanged("UzsakymasVamzdziai"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasVamzdziai')
                }
            }
        }
        public string UzsakymasSlegis
        {
            get { return uzsakymasslegis; }
            set
            {
                if (uzsakymasslegis != value)
                {
                    uzsakymasslegis = value;
                    NotifyPropertyChanged("UzsakymasSlegis"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasSlegis')
                }
            }
        }
        public string UzsakymasProfiliai
        {
            get { return uzsakymasprofiliai; }
            set
            {
                if (uzsakymasprofiliai != value)
                {
                    uzsakymasprofiliai = value;
                    NotifyPropertyChanged("UzsakymasProfiliai"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasProfiliai')
                }
            }
        }
        public string UzsakymasRangovas
        {
            get { return uzsakymasrangovas; }
            set
            {
                if (uzsakymasrangovas != value)
                {
                    uzsakymasrangovas = value;
                    NotifyPropertyChanged("UzsakymasRangovas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasRangovas')
                }
            }
        }
        public string UzsakymasTinklaiKitiReikalavimai
        {
            get { return uzsakymastinklaikitireikalavimai; }
            set
            {
                if (uzsakymastinklaikitireikalavimai != value)
                {
                    uzsakymastinklaikitireikalavimai = value;
                    NotifyPropertyChanged("UzsakymasTinklaiKitiReikalavimai"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'UzsakymasTinklaiKitiReikalavimai')
                }
            }
        }

        public DateTime AtaskaitaData
        {
            get { return ataskaitadata; }
            set
            {
                if (ataskaitadata != value)
                {
                    ataskaitadata = value;
                    NotifyPropertyChanged("AtaskaitaData"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaData')
                }
            }
        }
        public string AtaskaitaPavadinimas
        {
            get { return ataskaitapavadinimas; }
            set
            {
                if (ataskaitapavadinimas != value)
                {
                    ataskaitapavadinimas = value;
                    NotifyPropertyChanged("AtaskaitaPavadinimas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaPavadinimas')
                }
            }
        }
        public string AtaskaitaPlanoPavadinimas
        {
            get { return ataskaitaplanopavadinimas; }
            set
            {
                if (ataskaitaplanopavadinimas != value)
                {
                    ataskaitaplanopavadinimas = value;
                    NotifyPropertyChanged("AtaskaitaPlanoPavadinimas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaPlanoPavadinimas')
                }
            }
        }
        public string AtaskaitaZymuo
        {
            get { return ataskaitazymuo; }
            set
            {
                if (ataskaitazymuo != value)
                {
                    ataskaitazymuo = value;
                    NotifyPropertyChanged("AtaskaitaZymuo"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaZymuo')
                }
            }
        }
        public string AtaskaitaTIIISNr
        {
            get { return ataskaitatiiisnr; }
            set
            {
                if (ataskaitatiiisnr != value)
                {
                    ataskaitatiiisnr = value;
                    NotifyPropertyChanged("AtaskaitaTIIISNr"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaTIIISNr')
                }
            }
        }
        /// <summary>
        /// Measurement date and time is plain text, unlike the two DateTime fields. It is written
        /// to and read from index 29 without any parsing.
        /// </summary>
        public string AtaskaitaMatavimuDataLaikas
        {
            get { return ataskaitamatavimudatalaikas; }
            set
            {
                if (ataskaitamatavimudatalaikas != value)
                {
                    ataskaitamatavimudatalaikas = value;
                    NotifyPropertyChanged("AtaskaitaMatavimuDataLaikas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaMatavimuDataLaikas')
                }
            }
        }
        public string AtaskaitaPanaudotiPunktai
        {
            get { return ataskaitapanaudotipunktai; }
            set
            {
                if (ataskaitapanaudotipunktai != value)
                {
                    ataskaitapanaudotipunktai = value;
                    NotifyPropertyChanged("AtaskaitaPanaudotiPunktai"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaPanaudotiPunktai')
                }
            }
        }
        public string AtaskaitaIrengtasGeodezinisPagrindas
        {
            get { return ataskaitairengtasgeodezinispagrindas; }
            set
            {
                if (ataskaitairengtasgeodezinispagrindas != value)
                {
                    ataskaitairengtasgeodezinispagrindas = value;
                    NotifyPropertyChanged("AtaskaitaIrengtasGeodezinisPagrindas"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaIrengtasGeodezinisPagrindas')
                }
            }
        }
        public string AtaskaitaGeodezinioPagrindoKoordinates
        {
            get { return ataskaitageodeziniopagrindokoordinates; }
            set
            {
                if (ataskaitageodeziniopagrindokoordinates != value)
                {
                    ataskaitageodeziniopagrindokoordinates = value;
                    NotifyPropertyChanged("AtaskaitaGeodezinioPagrindoKoordinates"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaGeodezinioPagrindoKoordinates')
                }
            }
        }
        public string AtaskaitaPasiektasHVKP95
        {
            get { return ataskaitapasiektashvkp95; }
            set
            {
                if (ataskaitapasiektashvkp95 != value)
                {
                    ataskaitapasiektashvkp95 = value;
                    NotifyPropertyChanged("AtaskaitaPasiektasHVKP95"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaPasiektasHVKP95')
                }
            }
        }
        public string AtaskaitaPasiektasVVKP95
        {
            get { return ataskaitapasiektasvvkp95; }
            set
            {
                if (ataskaitapasiektasvvkp95 != value)
                {
                    ataskaitapasiektasvvkp95 = value;
                    NotifyPropertyChanged("AtaskaitaPasiektasVVKP95"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaPasiektasVVKP95')
                }
            }
        }
        public string AtaskaitaStatybosLeidimoNr
        {
            get { return ataskaitastatybosleidimonr; }
            set
            {
                if (ataskaitastatybosleidimonr != value)
                {
                    ataskaitastatybosleidimonr = value;
                    NotifyPropertyChanged("AtaskaitaStatybosLeidimoNr"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaStatybosLeidimoNr')
                }
            }
        }
        public string AtaskaitaKitaTopoParengimoInfo
        {
            get { return ataskaitakitatopoparengimoinfo; }
            set
            {
                if (ataskaitakitatopoparengimoinfo != value)
                {
                    ataskaitakitatopoparengimoinfo = value;
                    NotifyPropertyChanged("AtaskaitaKitaTopoParengimoInfo"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaKitaTopoParengimoInfo')
                }
            }
        }


        /// <summary>
        /// The setter notifies only when a different collection instance is assigned. Adding to or
        /// clearing the existing instance is announced by ObservableCollection's own
        /// CollectionChanged event instead.
        /// </summary>
        public ObservableCollection<string> AtaskaitaGalimiPlanoPavadinimai
        {
            get { return ataskaitagalimiplanopavadinimai; }
            set
            {
                if (ataskaitagalimiplanopavadinimai != value)
                {
                    ataskaitagalimiplanopavadinimai = value;
                    NotifyPropertyChanged("AtaskaitaGalimiPlanoPavadinimai"); // Nustatoma, kad įvyko pakeitimas ir kurio propertio (šiuo atveju 'AtaskaitaGalimiPlanoPavadinimai')
                }
            }
        }

        //'INotifyPropertyChanged' prižiūri, kad xaml parodytų propercu naujiausi pasikeitimai.
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so code outside the property setters can also raise the event for any property
        /// name.
        /// </summary>
        public void NotifyPropertyChanged(string propName) // 'propName' sezdamas apibrezia kuri iš 'Xaml/Data' propercu isigalioja.
        {
            if (PropertyChanged != null) // Nustatoma. kad pakeite ivyko xaml propercu info, todel turi buti atnaujintas.
            {
                // Sends this object as sender and the name as the changed property. An empty or
                // wrong name does not match the intended binding.
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
        /// <summary>
        /// Assigns backing fields directly, so no PropertyChanged events fire during construction.
        /// It must run before the list is read, because any field with no list entry keeps the
        /// value set here.
        /// </summary>
        private void NustatytPradinesSavybes()
        {
            uzsakovaspavadinimas = "";
            uzsakovasvadovopareigos = "";
            uzsakovasvadovovardaspavarde = "";
            uzsakovaskodas = "";
            uzsakovasadresas = "";
            uzsakovaselpastas = "";
            uzsakovastelefonas = "";
            uzsakovassudarymovieta = "";
            // Defaults to a company customer. In the list this becomes "True" at index 8.
            uzsakovasyraimone = true;
            uzsakovastikrasisuzsakovas = "privatus asmuo";

            // DateTime.Today carries only the date part, with the time at midnight, which is all
            // ToShortDateString keeps when the value is saved.
            uzsakymasdata = DateTime.Today;
            uzsakymasobjektopavadinimas = "";
            uzsakymasobjektoadresas = "";
            uzsakymasplanotipas = "Topografinis planas – pilnas turinys";
            uzsakymaskitainformacija = "–";
            // The three order precision defaults are strings, "10", "10" and "20". The report's
            // achieved values below default to "10" and "10".
            uzsakymashvkp95 = "10";
            uzsakymasvvkp95kietupavirsiu = "10";
            uzsakymasvvkp95kitupavirsiu = "20";
            uzsakymasobjektaididesniutiklsumu = "–";
            uzsakymasteritorija = "Parodyta vietovėje";
            uzsakymasvamzdziai = "–";
            uzsakymasslegis = "–";
            uzsakymasprofiliai = "–";
            uzsakymasrangovas = "–";
            uzsakymastinklaikitireikalavimai = "–";

            ataskaitadata = DateTime.Today;
            // Default report and plan titles in upper case. Both are saved at indices 25 and 26
            // like any other text field.
            ataskaitapavadinimas = "TOPOGRAFINIO PLANO SUDARYMO ATASKAITA";
            ataskaitaplanopavadinimas = "TOPOGRAFINIS PLANAS";
            ataskaitazymuo = "–";
            ataskaitatiiisnr = "";
            ataskaitamatavimudatalaikas = "";
            ataskaitapanaudotipunktai = "LitPos";
            ataskaitairengtasgeodezinispagrindas = "";
            ataskaitageodeziniopagrindokoordinates = "";
            ataskaitapasiektashvkp95 = "10";
            ataskaitapasiektasvvkp95 = "10";
            ataskaitastatybosleidimonr = "–";
            ataskaitakitatopoparengimoinfo = "–";
            // Created here so that GeneruokGalimusPlanoPavadinimus can call Clear on an existing
            // collection instead of a null one.
            ataskaitagalimiplanopavadinimai = new ObservableCollection<string>() { };
        }
        /// <summary>
        /// Writes all 38 fields back into the shared list in index order, 0 to 37, which is the
        /// exact order DuomenuSarasas_Savybes reads them. Reordering or inserting a line here
        /// shifts every later index and breaks loading unless the switch cases move the same way.
        /// </summary>
        public void Savybes_DuomenuSarasas()
        {
            // Clearing first keeps the list at exactly 38 entries on every call. Without it,
            // repeated saves would append new copies after the old ones, and loading reads only
            // the first 38.
            m_AtaskaitosDuomenys.Clear();
            m_AtaskaitosDuomenys.Add(uzsakovaspavadinimas);
            m_AtaskaitosDuomenys.Add(uzsakovasvadovopareigos);
            m_AtaskaitosDuomenys.Add(uzsakovasvadovovardaspavarde);
            m_AtaskaitosDuomenys.Add(uzsakovaskodas);
            m_AtaskaitosDuomenys.Add(uzsakovasadresas);
            m_AtaskaitosDuomenys.Add(uzsakovaselpastas);
            m_AtaskaitosDuomenys.Add(uzsakovastelefonas);
            m_AtaskaitosDuomenys.Add(uzsakovassudarymovieta);
            // bool.ToString gives "True" or "False". bool.Parse at case 8 accepts both, ignoring
            // case.
            m_AtaskaitosDuomenys.Add(uzsakovasyraimone.ToString());
            // The short date format follows the current culture. DateTime.Parse at case 9 reads it
            // back correctly only under a culture that understands the same format.
            m_AtaskaitosDuomenys.Add(uzsakymasdata.ToShortDateString());
            m_AtaskaitosDuomenys.Add(uzsakymasobjektopavadinimas);
            m_AtaskaitosDuomenys.Add(uzsakymasobjektoadresas);
            m_AtaskaitosDuomenys.Add(uzsakymasplanotipas);
            m_AtaskaitosDuomenys.Add(uzsakymaskitainformacija);
            m_AtaskaitosDuomenys.Add(uzsakymashvkp95);
            m_AtaskaitosDuomenys.Add(uzsakymasvvkp95kietupavirsiu);
            m_AtaskaitosDuomenys.Add(uzsakymasvvkp95kitupavirsiu);
            m_AtaskaitosDuomenys.Add(uzsakymasobjektaididesniutiklsumu);
            m_AtaskaitosDuomenys.Add(uzsakymasteritorija);
            m_AtaskaitosDuomenys.Add(uzsakymasvamzdziai);
            m_AtaskaitosDuomenys.Add(uzsakymasslegis);
            m_AtaskaitosDuomenys.Add(uzsakymasprofiliai);
            m_AtaskaitosDuomenys.Add(uzsakymasrangovas);
            m_AtaskaitosDuomenys.Add(uzsakymastinklaikitireikalavimai);
            // Index 24. 660 minus 636 gives the offset from index 0. The report date uses the same
            // culture-dependent short format as the order date.
            m_AtaskaitosDuomenys.Add(ataskaitadata.ToShortDateString());
            m_AtaskaitosDuomenys.Add(ataskaitapavadinimas);
            m_AtaskaitosDuomenys.Add(ataskaitaplanopavadinimas);
            m_AtaskaitosDuomenys.Add(ataskaitazymuo);
            m_AtaskaitosDuomenys.Add(ataskaitatiiisnr);
            m_AtaskaitosDuomenys.Add(ataskaitamatavimudatalaikas);
            m_AtaskaitosDuomenys.Add(ataskaitapanaudotipunktai);
            m_AtaskaitosDuomenys.Add(ataskaitairengtasgeodezinispagrindas);
            m_AtaskaitosDuomenys.Add(ataskaitageodeziniopagrindokoordinates);
            m_AtaskaitosDuomenys.Add(ataskaitapasiektashvkp95);
            m_AtaskaitosDuomenys.Add(ataskaitapasiektasvvkp95);
            m_AtaskaitosDuomenys.Add(ataskaitastatybosleidimonr);
            m_AtaskaitosDuomenys.Add(ataskaitakitatopoparengimoinfo);
            // Index 37. The real-customer value is appended last, matching case 37 in
            // DuomenuSarasas_Savybes rather than the block of customer fields at 0 to 8.
            m_AtaskaitosDuomenys.Add(uzsakovastikrasisuzsakovas);
        }
        /// <summary>
        /// Copies list entries into backing fields by position. The loop runs once per list entry,
        /// and each index is matched to its field by the switch. Entries beyond index 37 match no
        /// case and are ignored, and fields past the list's end are left untouched. No events are
        /// raised, because the fields are set directly.
        /// </summary>
        private void DuomenuSarasas_Savybes()
        {
            // Bounded by the list's Count, so a short list never causes an out-of-range read. For
            // example, with 3 entries only the name, position and full name are loaded.
            for (int skaitliukas = 0; skaitliukas < m_AtaskaitosDuomenys.Count; skaitliukas++) {
                switch (skaitliukas)
                {
                    case 0:
                        {
                            // Text entries are copied as they are, so a null entry becomes a null
                            // field. The next save writes that null back into the list.
                            uzsakovaspavadinimas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 1:
                        {
                            uzsakovasvadovopareigos = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 2:
                        {
                            uzsakovasvadovovardaspavarde = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 3:
                        {
                            uzsakovaskodas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 4:
                        {
                            uzsakovasadresas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 5:
                        {
                            uzsakovaselpastas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 6:
                        {
                            uzsakovastelefonas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 7:
                        {
                            uzsakovassudarymovieta = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 8:
                        {
                            // bool.Parse accepts only "true" or "false", ignoring case. Any other
                            // text throws FormatException out of the constructor, and a null entry
                            // throws ArgumentNullException.
                            uzsakovasyraimone = bool.Parse(m_AtaskaitosDuomenys[skaitliukas]);
                            break;
                        }
                    case 9:
                        {
                            // Parsed with the current culture. Text that cannot be read as a date
                            // throws FormatException and stops construction partway, leaving
                            // earlier fields loaded and later ones at their defaults.
                            uzsakymasdata = DateTime.Parse(m_AtaskaitosDuomenys[skaitliukas]);
                            break;
                        }
                        case 10:
                        {
                            uzsakymasobjektopavadinimas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 11:
                        {
                            uzsakymasobjektoadresas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 12:
                        {
                            uzsakymasplanotipas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 13:
                        {
                            uzsakymaskitainformacija = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 14:
                        {
                            uzsakymashvkp95 = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 15:
                        {
                            uzsakymasvvkp95kietupavirsiu = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 16:
                        {
                            uzsakymasvvkp95kitupavirsiu = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 17:
                        {
                            uzsakymasobjektaididesniutiklsumu = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 18:
                        {
                            uzsakymasteritorija = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 19:
                        {
                            uzsakymasvamzdziai = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 20:
                        {
                            uzsakymasslegis = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 21:
                        {
                            uzsakymasprofiliai = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 22:
                        {
                            uzsakymasrangovas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 23:
                        {
                            uzsakymastinklaikitireikalavimai = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 24:
                        {
                            // The same culture-dependent parse as case 9, applied to the report
                            // date stored at index 24.
                            ataskaitadata = DateTime.Parse(m_AtaskaitosDuomenys[skaitliukas]);
                            break;
                        }
                    case 25:
                        {
                            ataskaitapavadinimas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 26:
                        {
                            ataskaitaplanopavadinimas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 27:
                        {
                            ataskaitazymuo = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 28:
                        {
                            ataskaitatiiisnr = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 29:
                        {
                            ataskaitamatavimudatalaikas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 30:
                        {
                            ataskaitapanaudotipunktai = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 31:
                        {
                            ataskaitairengtasgeodezinispagrindas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 32:
                        {
                            ataskaitageodeziniopagrindokoordinates = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 33:
                        {
                            ataskaitapasiektashvkp95 = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 34:
                        {
                            ataskaitapasiektasvvkp95 = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 35:
                        {
                            ataskaitastatybosleidimonr = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 36:
                        {
                            ataskaitakitatopoparengimoinfo = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                    case 37:
                        {
                            // Last recognised index. The real-customer value is stored at the end
                            // of the list, as Savybes_DuomenuSarasas writes it.
                            uzsakovastikrasisuzsakovas = m_AtaskaitosDuomenys[skaitliukas];
                            break;
                        }
                }
            }
            
        }

        /// <summary>
        /// Refills the plan-name choices for the given plan type id. The existing collection is
        /// reused, so bound views stay attached to the same instance and see the change through
        /// collection events, not PropertyChanged.
        /// </summary>
        public void GeneruokGalimusPlanoPavadinimus(int planoTipoId)
        {
            // Clearing first means the result holds only names for the new type. Without it, names
            // from earlier calls would pile up in the list.
            AtaskaitaGalimiPlanoPavadinimai.Clear();
            // Names are added one at a time in the order the lookup returns them. Each Add raises
            // its own collection event.
            foreach (string planoPavadinimai in MyCommands.DataSet.PlanoPavadinimai.GetPlanoPavadinimai(planoTipoId))
            {
                AtaskaitaGalimiPlanoPavadinimai.Add(planoPavadinimai);
            }
        }
    }
}
