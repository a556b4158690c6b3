using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace SkaiTopas
{
    /// <summary>
    /// Veiklos duomenys: the surveyor's company (or individual activity) details and specialists,
    /// kept in a JSON file. The current file is remembered in the ActivityDetails_CurrentDataFile
    /// setting. Same pattern as EvleTec.CoordExSettingsData.
    /// </summary>
    public class ActivityDetails : INotifyPropertyChanged
    {
        // Vadovo pareigos and their dative form (naudininkas)
        private static readonly Dictionary<string, string> m_VadovoPareigos = new Dictionary<string, string>
        {
            { "gen. direktorius", "gen. direktoriui" },
            { "gen. direktorė", "gen. direktorei" },
            { "direktorius", "direktoriui" },
            { "direktorė", "direktorei" },
            { "vedėjas", "vedėjui" },
            { "vedėja", "vedėjai" },
            { "viršininkas", "viršininkui" },
            { "viršininkė", "viršininkei" },
            { "administratorius", "administratoriui" },
            { "administratorė", "administratorei" },
        };

        // current file location and name; null until a file is opened or saved
        private string m_CurrentDataFile;

        private string pavadinimas = "";
        private string pavadinimaskilmininkas = "";
        private string vadovopareigos = "";
        private string vadovopareigosnaudininkas = "";
        private string vadovovardaspavarde = "";
        private string vadovovardaspavardenaudininkas = "";
        private string kodas = "";
        private string adresas = "";
        private string elpastas = "";
        private string elpastassaskaitai = "";
        private string telefonas = "";
        private string bankosaskaita = "";
        private string sudarymovieta = "";
        private bool yraimone = true;
        private string geodeziniaiinstrumentai = "";

        public ActivityDetails()
        {
            Specialistai = new ObservableCollection<Specialistas>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Pavadinimas { get { return pavadinimas; } set { Set(ref pavadinimas, value); } }
        public string PavadinimasKilmininkas { get { return pavadinimaskilmininkas; } set { Set(ref pavadinimaskilmininkas, value); } }
        public string VadovoPareigos { get { return vadovopareigos; } set { Set(ref vadovopareigos, value); } }
        public string VadovoPareigosNaudininkas { get { return vadovopareigosnaudininkas; } set { Set(ref vadovopareigosnaudininkas, value); } }
        public string VadovoVardasPavarde { get { return vadovovardaspavarde; } set { Set(ref vadovovardaspavarde, value); } }
        public string VadovoVardasPavardeNaudininkas { get { return vadovovardaspavardenaudininkas; } set { Set(ref vadovovardaspavardenaudininkas, value); } }
        public string Kodas { get { return kodas; } set { Set(ref kodas, value); } }
        public string Adresas { get { return adresas; } set { Set(ref adresas, value); } }
        public string ElPastas { get { return elpastas; } set { Set(ref elpastas, value); } }
        public string ElPastasSaskaitai { get { return elpastassaskaitai; } set { Set(ref elpastassaskaitai, value); } }
        public string Telefonas { get { return telefonas; } set { Set(ref telefonas, value); } }
        public string BankoSaskaita { get { return bankosaskaita; } set { Set(ref bankosaskaita, value); } }
        public string SudarymoVieta { get { return sudarymovieta; } set { Set(ref sudarymovieta, value); } }
        public bool YraImone { get { return yraimone; } set { Set(ref yraimone, value); } }
        public string GeodeziniaiInstrumentai { get { return geodeziniaiinstrumentai; } set { Set(ref geodeziniaiinstrumentai, value); } }

        /// <summary>
        /// Kept as one collection for the life of the object, so a bound grid follows Open.
        /// </summary>
        public ObservableCollection<Specialistas> Specialistai { get; }

        /// <summary>
        /// One placeholder specialist, kept until a data file is opened.
        /// </summary>
        public void InitializeDefaultSpecialistai()
        {
            Specialistai.Clear();
            Specialistai.Add(new Specialistas { Pareigos = "matininkas", VardasPavarde = "Vardenis Pavardenis", AtliktiDarbai = "topografinė nuotrauka", KvalPazNr = "" });
        }

        /// <summary>
        /// Opens the given file. A file that does not exist (such as the setting's default value)
        /// or is not valid JSON leaves the current details and the current file unchanged, so a
        /// bad file cannot stop the plug-in from loading.
        /// </summary>
        public void Open(string DataFile)
        {
            if (File.Exists(DataFile))
            {
                try
                {
                    Read(DataFile);
                    m_CurrentDataFile = DataFile;
                }
                catch (JsonException)
                {
                }
            }
        }

        // Open activity details file chosen in a file dialog
        public void Open()
        {
            OpenFileDialog Dialog = new OpenFileDialog();
            Dialog.CheckFileExists = true;
            Dialog.Multiselect = false;
            Dialog.Filter = "Veiklos duomenų failas|*.json";
            Dialog.Title = "Atverti veiklos duomenis";
            if (File.Exists(m_CurrentDataFile))
            {
                Dialog.InitialDirectory = Path.GetDirectoryName(m_CurrentDataFile);
            }
            if (Dialog.ShowDialog() == DialogResult.OK)
            {
                Read(Dialog.FileName);
                m_CurrentDataFile = Dialog.FileName;
                Properties.Settings.Default.ActivityDetails_CurrentDataFile = m_CurrentDataFile;
            }
        }

        // Save As activity details to a file chosen in a file dialog
        public void SaveAs()
        {
            SaveFileDialog Dialog = new SaveFileDialog();
            Dialog.Filter = "Veiklos duomenų failas|*.json";
            Dialog.Title = "Išsaugoti veiklos duomenis";
            if (Dialog.ShowDialog() == DialogResult.OK)
            {
                Write(Dialog.FileName);
            }
        }

        /// <summary>
        /// Saves to the current file; with no current file yet it asks for one as SaveAs does.
        /// </summary>
        public void Save()
        {
            if (string.IsNullOrEmpty(m_CurrentDataFile))
            {
                SaveAs();
            }
            else
            {
                Write(m_CurrentDataFile);
            }
        }

        // get file name (null while no file has been opened or saved)
        public string GetFileName()
        {
            return Path.GetFileName(m_CurrentDataFile);
        }

        /// <summary>
        /// Dative form of a known position, null for any other text.
        /// </summary>
        public string GetVadovoPareigosNaudininkas(string VadovoPareigos)
        {
            return m_VadovoPareigos.TryGetValue(VadovoPareigos, out string naudininkas) ? naudininkas : null;
        }

        /// <summary>
        /// Fills the licence buyer details from these details.
        /// </summary>
        public void SetBuyerData(ref JalveBex.BuyerData Buyer)
        {
            Buyer.Pavadinimas = Pavadinimas;
            Buyer.Adresas = Adresas;
            Buyer.Kodas = Kodas;
            Buyer.ElPastas = ElPastas;
            Buyer.Telefonas = Telefonas;
            Buyer.ElPastasSaskaitai = ElPastasSaskaitai;
        }

        // Reads the file into this object through the setters, so bound views refresh. Keys
        // missing from the file take the constructor defaults; an empty file changes nothing.
        private void Read(string DataFile)
        {
            ActivityDetails source = JsonConvert.DeserializeObject<ActivityDetails>(File.ReadAllText(DataFile, System.Text.Encoding.UTF8));
            if (source == null) return;
            Pavadinimas = source.Pavadinimas;
            PavadinimasKilmininkas = source.PavadinimasKilmininkas;
            VadovoPareigos = source.VadovoPareigos;
            VadovoPareigosNaudininkas = source.VadovoPareigosNaudininkas;
            VadovoVardasPavarde = source.VadovoVardasPavarde;
            VadovoVardasPavardeNaudininkas = source.VadovoVardasPavardeNaudininkas;
            Kodas = source.Kodas;
            Adresas = source.Adresas;
            ElPastas = source.ElPastas;
            ElPastasSaskaitai = source.ElPastasSaskaitai;
            Telefonas = source.Telefonas;
            BankoSaskaita = source.BankoSaskaita;
            SudarymoVieta = source.SudarymoVieta;
            YraImone = source.YraImone;
            GeodeziniaiInstrumentai = source.GeodeziniaiInstrumentai;
            Specialistai.Clear();
            foreach (Specialistas specialistas in source.Specialistai) Specialistai.Add(specialistas);
        }

        // Writes this object to the file, which becomes the current file
        private void Write(string DataFile)
        {
            File.WriteAllText(DataFile, JsonConvert.SerializeObject(this, Formatting.Indented), System.Text.Encoding.UTF8);
            m_CurrentDataFile = DataFile;
            Properties.Settings.Default.ActivityDetails_CurrentDataFile = m_CurrentDataFile;
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// One specialist of the activity, a row of the dialog's grid.
    /// </summary>
    public class Specialistas
    {
        public string Pareigos { get; set; } = "";
        public string VardasPavarde { get; set; } = "";
        public string AtliktiDarbai { get; set; } = "";
        public string KvalPazNr { get; set; } = "";
    }
}
