using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;

namespace EvleTec
{
    // Class for storing Coordinate extractor settings
    public class CoordExSettingsData : INotifyPropertyChanged
    {
        // default file location and name
        private string m_DefaultSettingsFile;
        // current file location and name
        private string m_CurrentSettingsFile;
        // possible settings for stationing on axis
        public List<string> PosibleStationingStyles { get; set; }

        // import points layer
        private string layer;
        // import points block name
        private string blockname;
        // points settings - ID tag
        private string idtag;
        // points settings - ID on axis Precission
        private int idonaxisprecision;
        // points settings - Code tag
        private string codetag;
        // points settings - Code visible
        private bool codevisible;
        // points settings - Station on axis tag
        private string stationonaxistag;
        // points settings - Station on axis visible
        private bool stationonaxisvisible;
        // stationing style
        private string stationingstyle;
        // points settings - Station on axis multiplier
        private double stationonaxismultiplier;
        // points settings - Station on axis precision
        private int stationonaxisprecision;

        // block scale
        private double blockrefscale;
        // table scale
        private double tablescale;
        // table style name
        private string tablestylename;
        // table text height
        private double tabletextheight;
        // table columns structure
        private string tablecolumsorderheight;
        // table title
        private string tabletitle;
        // table header
        private string tableheader;
        // table header - id
        private string tableheaderid;
        // table header - x
        private string tableheaderx;
        // table header - y
        private string tableheadery;
        // table header -z
        private string tableheaderz;
        // table header - s
        private string tableheaders;
        // table header - c
        private string tableheaderc;
        // table decimal symbol
        private string tabledecimalsymbol;

        // text file - gsi16 swap XY
        private bool gsi16swapxy;
        // text file - delimiter
        private string textfiledelimiter;
        // text file - columns
        private string textfilecolumnsorder;
        // text file - decimal symbol
        private string textfiledecimalsymbol;


        /// <summary>
        /// Sets every setting to its default and fixes the default file path. The current file
        /// stays null until Open or SaveAs runs, so Save needs one of them first. Newtonsoft calls
        /// this constructor when deserializing, since there is no parameterless one, and passes a
        /// null directory. Settings absent from a JSON file therefore keep these defaults.
        /// </summary>
        public CoordExSettingsData(string defaultSettingsFileDirectory)
        {
            // possible stationing styles
            PosibleStationingStyles = new List<string>();
            // The style list is serialized with the settings, but CopyProperties never copies it,
            // so a loaded file cannot change these two entries.
            PosibleStationingStyles.Add("0+00");
            PosibleStationingStyles.Add("0+000");

            // default import points layer
            layer = "_CoordExLayer";
            // default import points block name
            blockname = "CoordExPos";
            // default points settings - ID tag
            idtag = "ID";
            // default points settings - ID on axis Precission
            idonaxisprecision = 0;
            // default points settings - Code tag
            codetag = "CODE";
            // default points settings - Code visible
            codevisible = false;
            // default points settings - Station on axis tag
            stationonaxistag = "KM";
            // default stationing style
            stationingstyle = "0+00";
            // default points settings - Station on axis visible
            stationonaxisvisible = false;
            // default points settings - Station on axis multiplier
            stationonaxismultiplier = 0.001;
            // default points settings - Station on axis precision
            stationonaxisprecision = 3;


            // default block scale
            blockrefscale = 0.5;
            // default table scale
            tablescale = 1;
            // default table style name
            tablestylename = "CoordExTable";
            // default table text height
            tabletextheight = 2;
            // default table columns structure
            tablecolumsorderheight = "ID_8/S_8/Y_18/X_18/Z_11/C_9";
            // default table title
            tabletitle = "List of coordinates";
            // default table header
            tableheader = "Road axis";
            // default table header - id
            tableheaderid = "No.";
            // default table header - x
            tableheaderx = "Y";
            // default table header - y
            tableheadery = "X";
            // default table header -z
            tableheaderz = "H";
            // default table header - s
            tableheaders = "Station, km";;
            // default table header - c
            tableheaderc = "Code";
            // default table decimal symbol
            tabledecimalsymbol = ",";

            // text file - gsi16 swap XY
            gsi16swapxy = false;
            // default text file - delimiter
            textfiledelimiter = ",";
            // default text file - columns
            textfilecolumnsorder = "ID/Y/X/Z/C";
            // default text file - decimal symbol
            textfiledecimalsymbol = ".";

            // Default file name
            this.m_DefaultSettingsFile = defaultSettingsFileDirectory +"\\CoordExDefaultSettings.json";
        }

        // Open settings to file (current settings file)
        public void Open()
        {

            // Open file dialog window
            System.Windows.Forms.OpenFileDialog Dialog = new OpenFileDialog();
            // Only an existing single .json file can be picked. The dialog starts in the current
            // file's folder only while that file still exists.
            Dialog.CheckFileExists = true;
            Dialog.Multiselect = false;
            Dialog.Filter = "Coordinate Extractor settings file|*.json";
            Dialog.Title = "Import Coordinate Extractor settings";
            // check if current file exists
            if (File.Exists(m_CurrentSettingsFile))
            {
                // get current file directory
                Dialog.InitialDirectory = Path.GetDirectoryName(m_CurrentSettingsFile);
            }

            // check if OK clicked
            if (Dialog.ShowDialog() == DialogResult.OK)
            {
                // Set current file as selected file
                m_CurrentSettingsFile = Dialog.FileName;

                // read content of the current file
                using (StreamReader sr = new StreamReader(m_CurrentSettingsFile, System.Text.Encoding.UTF8))
                {
                    // Reads into a separate instance and copies across, so views bound to this
                    // instance stay attached and get PropertyChanged for each value that differs.
                    // The current path already points at the chosen file, so after a read failure
                    // a later Save writes there. An empty file deserializes to null, and
                    // CopyProperties then throws.
                    CoordExSettingsData JSSettings = JsonConvert.DeserializeObject<CoordExSettingsData>(sr.ReadToEnd());
                    // Copy properties
                    CopyProperties(JSSettings);
                }
            }
        }

        // Open settings to file
        public void Open(string SettingsFile)
        {
            // check if selected file settings file exits 
            if (File.Exists(SettingsFile))
            {
                // Set current file as selected file
                m_CurrentSettingsFile = SettingsFile;
            }
            else
            {
                // Set current file as default file
                m_CurrentSettingsFile = m_DefaultSettingsFile;
            }

            // read content of the current file
            if (File.Exists(m_CurrentSettingsFile))
            {
                // Falls back to the default file when the given one is missing. If neither exists,
                // the settings stay unchanged but the current path still becomes the default, so a
                // later Save creates that file.
                using (StreamReader sr = new StreamReader(m_CurrentSettingsFile, System.Text.Encoding.UTF8))
                {
                    // Keys missing from the file reset the matching settings to the constructor
                    // defaults, not to the values held before the load.
                    CoordExSettingsData JSSettings = JsonConvert.DeserializeObject<CoordExSettingsData>(sr.ReadToEnd());
                    // Copy properties
                    CopyProperties(JSSettings);
                }
            }                
        }

        // Save As settings to file
        public void SaveAs()
        {

            // Save file dialog window
            System.Windows.Forms.SaveFileDialog Dialog = new SaveFileDialog();
            // The current file switches to the new name only after the write succeeds, so a failed
            // write leaves Save pointing at the previous file.
            Dialog.Filter = "Coordinate Extractor settings file|*.json";
            Dialog.Title = "Export Coordinate Extractor settings";
            // check if OK clicked
            if (Dialog.ShowDialog() == DialogResult.OK)
            {
                // serialize this settings class to JSON
                string json = JsonConvert.SerializeObject(this);

                // save as file
                File.WriteAllText(Dialog.FileName, json, System.Text.Encoding.UTF8);
                // set current file settings
                m_CurrentSettingsFile = Dialog.FileName;
                // update default settings file
                Properties.Settings.Default.CoordEx_CurrentSettingsFile = m_CurrentSettingsFile;
            }
        }

        // Save settings to file (current settings file)
        public void Save()
        {
            // serialize this settings class to JSON
            string json = JsonConvert.SerializeObject(this);

            // save file
            File.WriteAllText(m_CurrentSettingsFile, json, System.Text.Encoding.UTF8);
            // update default settings file
            Properties.Settings.Default.CoordEx_CurrentSettingsFile = m_CurrentSettingsFile;
        }

        // get file name
        public string GetFileName()
        {
            // Returns null while no file has been opened or saved.
            return Path.GetFileName(m_CurrentSettingsFile);
        }

        // Copy all properities from another JS settings file
        private void CopyProperties(CoordExSettingsData source)
        {
            // Goes through the property setters so each changed value raises its own
            // PropertyChanged. PosibleStationingStyles is left as it is.
            Layer = source.Layer;
            BlockName = source.BlockName;
            IDTag = source.IDTag;
            IDOnAxisPrecision = source.IDOnAxisPrecision;
            CodeTag = source.CodeTag;
            CodeVisible = source.CodeVisible;
            StationOnAxisTag = source.StationOnAxisTag;
            StationOnAxisVisible = source.StationOnAxisVisible;
            StationingStyle = source.stationingstyle;
            StationOnAxisMultiplier = source.StationOnAxisMultiplier;
            StationOnAxisPrecision = source.StationOnAxisPrecision;
            BlockRefScale = source.BlockRefScale;
            TableScale = source.TableScale;
            TableStyleName = source.TableStyleName;
            TableTextHeight = source.TableTextHeight;
            TableColumnsOrderHeight = source.TableColumnsOrderHeight;
            TableTitle = source.TableTitle;
            TableHeader = source.TableHeader;
            TableHeaderID = source.TableHeaderID;
            TableHeaderX = source.TableHeaderX;
            TableHeaderY = source.TableHeaderY;
            TableHeaderZ = source.TableHeaderZ;
            TableHeaderS = source.TableHeaderS;
            TableHeaderC = source.TableHeaderC;
            TableDecimalSymbol = source.TableDecimalSymbol;
            GSI16swapXY = source.GSI16swapXY;
            TextFileDelimiter = source.TextFileDelimiter;
            TextFileColumnsOrder = source.TextFileColumnsOrder;
            TextFileDecimalSymbol = source.TextFileDecimalSymbol;
        }

        // Notify participant on change event
        public event PropertyChangedEventHandler PropertyChanged;

        // Setting - Layer
        public string Layer
        {
            get { return layer; }
            set
            {
                // Setting an equal value raises no event. Strings compare by value, and doubles
                // and ints compare exactly, so 0.5 to 0.5 is silent but 0.5 to 0.50000001
                // notifies. Every setter below follows this pattern.
                if (layer != value)
                {
                    layer = value;
                    // The name passed must match the property name exactly, or bound views will
                    // not refresh. Keep it in step when renaming a property.
                    this.NotifyPropertyChanged("Layer");
                }
            }
        }
        // Setting - Block name
        public string BlockName
        {
            get { return blockname; }
            set
            {
                if (blockname != value)
                {
                    blockname = value;
                    this.NotifyPropertyChanged("BlockName");
                }
            }
        }

        // Setting - ID Tag
        public string IDTag
        {
            get { return idtag; }
            set
            {
                if (idtag != value)
                {
                    idtag = value;
                    this.NotifyPropertyChanged("IDTag");
                }
            }
        }

        // Setting - ID On axis precission for large numbers
        public int IDOnAxisPrecision
        {
            get { return idonaxisprecision; }
            set
            {
                if (idonaxisprecision != value)
                {
                    idonaxisprecision = value;
                    this.NotifyPropertyChanged("IDOnAxisPrecision");
                }
            }
        }

        // Setting - Code Tag
        public string CodeTag
        {
            get { return codetag; }
            set
            {
                if (codetag != value)
                {
                    codetag = value;
                    this.NotifyPropertyChanged("CodeTag");
                }
            }
        }

        // Setting - Code visible
        public bool CodeVisible
        {
            get { return codevisible; }
            set
            {
                if (codevisible != value)
                {
                    codevisible = value;
                    this.NotifyPropertyChanged("CodeVisible");
                }
            }
        }

        // Setting - Station on axis Tag
        public string StationOnAxisTag
        {
            get { return stationonaxistag; }
            set
            {
                if (stationonaxistag != value)
                {
                    stationonaxistag = value;
                    this.NotifyPropertyChanged("StationOnAxisTag");
                }
            }
        }

        // Setting - Station on axis visible
        public bool StationOnAxisVisible
        {
            get { return stationonaxisvisible; }
            set
            {
                if (stationonaxisvisible != value)
                {
                    stationonaxisvisible = value;
                    this.NotifyPropertyChanged("StationOnAxisVisible");
                }
            }
        }

        // Setting - Stationing style
        public string StationingStyle
        {
            get { return stationingstyle; }
            set
            {
                // Any string is accepted here, including one not listed in
                // PosibleStationingStyles.
                if (stationingstyle != value)
                {
                    stationingstyle = value;
                    this.NotifyPropertyChanged("StationingStyle");
                }
            }
        }

        // Setting - StationOnAxisMultiplier
        public double StationOnAxisMultiplier
        {
            get { return stationonaxismultiplier; }
            set
            {
                if (stationonaxismultiplier != value)
                {
                    stationonaxismultiplier = value;
                    this.NotifyPropertyChanged("StationOnAxisMultiplier");
                }
            }
        }

        // Setting - StationOnAxisPrecision
        public int StationOnAxisPrecision
        {
            get { return stationonaxisprecision; }
            set
            {
                if (stationonaxisprecision != value)
                {
                    stationonaxisprecision = value;
                    this.NotifyPropertyChanged("StationOnAxisPrecision");
                }
            }
        }

        // Setting - block scale
        public double BlockRefScale
        {
            get { return blockrefscale; }
            set
            {
                if (blockrefscale != value)
                {
                    blockrefscale = value;
                    this.NotifyPropertyChanged("BlockRefScale");
                }
            }
        }

        // Setting - table scale
        public double TableScale
        {
            get { return tablescale; }
            set
            {
                if (tablescale != value)
                {
                    tablescale = value;
                    this.NotifyPropertyChanged("TableScale");
                }
            }
        }

        // Setting - table style name
        public string TableStyleName
        {
            get { return tablestylename; }
            set
            {
                if (tablestylename != value)
                {
                    tablestylename = value;
                    this.NotifyPropertyChanged("TableStyleName");
                }
            }
        }

        // Setting - table text height
        public double TableTextHeight
        {
            get { return tabletextheight; }
            set
            {
                if (tabletextheight != value)
                {
                    tabletextheight = value;
                    this.NotifyPropertyChanged("TableTextHeight");
                }
            }
        }

        // Setting - table columns order
        public string TableColumnsOrderHeight
        {
            get { return tablecolumsorderheight; }
            set
            {
                if (tablecolumsorderheight != value)
                {
                    tablecolumsorderheight = value;
                    this.NotifyPropertyChanged("TableColumnsOrderHeight");
                }
            }
        }

        // Setting - table title
        public string TableTitle
        {
            get { return tabletitle; }
            set
            {
                if (tabletitle != value)
                {
                    tabletitle = value;
                    this.NotifyPropertyChanged("TableTitle");
                }
            }
        }

        // Setting - table header
        public string TableHeader
        {
            get { return tableheader; }
            set
            {
                if (tableheader != value)
                {
                    tableheader = value;
                    this.NotifyPropertyChanged("TableHeader");
                }
            }
        }

        // Setting - table header - id
        public string TableHeaderID
        {
            get { return tableheaderid; }
            set
            {
                if (tableheaderid != value)
                {
                    tableheaderid = value;
                    this.NotifyPropertyChanged("TableHeaderID");
                }
            }
        }

        // Setting - table header - x
        public string TableHeaderX
        {
            get { return tableheaderx; }
            set
            {
                if (tableheaderx != value)
                {
                    tableheaderx = value;
                    this.NotifyPropertyChanged("TableHeaderX");
                }
            }
        }

        // Setting - table header - y
        public string TableHeaderY
        {
            get { return tableheadery; }
            set
            {
                if (tableheadery != value)
                {
                    tableheadery = value;
                    this.NotifyPropertyChanged("TableHeaderY");
                }
            }
        }

        // Setting - table header - Z
        public string TableHeaderZ
        {
            get { return tableheaderz; }
            set
            {
                if (tableheaderz != value)
                {
                    tableheaderz = value;
                    this.NotifyPropertyChanged("TableHeaderZ");
                }
            }
        }

        // Setting - table header - S
        public string TableHeaderS
        {
            get { return tableheaders; }
            set
            {
                if (tableheaders != value)
                {
                    tableheaders = value;
                    this.NotifyPropertyChanged("TableHeaderS");
                }
            }
        }

        // Setting - table header - C
        public string TableHeaderC
        {
            get { return tableheaderc; }
            set
            {
                if (tableheaderc != value)
                {
                    tableheaderc = value;
                    this.NotifyPropertyChanged("TableHeaderC");
                }
            }
        }

        // Setting - table decimal symbol
        public string TableDecimalSymbol
        {
            get { return tabledecimalsymbol; }
            set
            {
                if (tabledecimalsymbol != value)
                {
                    tabledecimalsymbol = value;
                    this.NotifyPropertyChanged("TableDecimalSymbol");
                }
            }
        }


        // text file - GSI16 swap XY
        public bool GSI16swapXY
        {
            get { return gsi16swapxy; }
            set
            {
                if (gsi16swapxy != value)
                {
                    gsi16swapxy = value;
                    this.NotifyPropertyChanged("GSI16swapXY");
                }
            }
        }

        // text file - delimiter
        public string TextFileDelimiter
        {
            get { return textfiledelimiter; }
            set
            {
                if (textfiledelimiter != value)
                {
                    textfiledelimiter = value;
                    this.NotifyPropertyChanged("TextFileDelimiter");
                }
            }
        }

        // text file - columns
        public string TextFileColumnsOrder
        {
            get { return textfilecolumnsorder; }
            set
            {
                if (textfilecolumnsorder != value)
                {
                    textfilecolumnsorder = value;
                    this.NotifyPropertyChanged("TextFileColumnsOrder");
                }
            }
        }

        // text file - decimal symbol
        public string TextFileDecimalSymbol
        {
            get { return textfiledecimalsymbol; }
            set
            {
                if (textfiledecimalsymbol != value)
                {
                    textfiledecimalsymbol = value;
                    this.NotifyPropertyChanged("TextFileDecimalSymbol");
                }
            }
        }

        // Notify participant on change event
        public void NotifyPropertyChanged(string propName)
        {
            // Does nothing when no view has subscribed. The method is public, so a change can also
            // be announced by name from outside the setters.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
