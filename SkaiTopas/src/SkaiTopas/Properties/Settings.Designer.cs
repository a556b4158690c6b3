namespace SkaiTopas.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public bool PazymetiKortele {
            get {
                return ((bool)(this["PazymetiKortele"]));
            }
            set {
                this["PazymetiKortele"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("false")]
        public bool NetworksLineWeightBold {
            get {
                return ((bool)(this["NetworksLineWeightBold"]));
            }
            set {
                this["NetworksLineWeightBold"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ORT10LT_Path")]
        public string ORT10LT_Path {
            get {
                return ((string)(this["ORT10LT_Path"]));
            }
            set {
                this["ORT10LT_Path"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ActivityDetails_CurrentDataFile")]
        public string ActivityDetails_CurrentDataFile {
            get {
                return ((string)(this["ActivityDetails_CurrentDataFile"]));
            }
            set {
                this["ActivityDetails_CurrentDataFile"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("IrenginioDuomenys_Path")]
        public string IrenginioDuomenys_Path {
            get {
                return ((string)(this["IrenginioDuomenys_Path"]));
            }
            set {
                this["IrenginioDuomenys_Path"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SavedHpBackgroundColor {
            get {
                return ((string)(this["SavedHpBackgroundColor"]));
            }
            set {
                this["SavedHpBackgroundColor"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DlgTIOproperties_Left {
            get {
                return ((double)(this["DlgTIOproperties_Left"]));
            }
            set {
                this["DlgTIOproperties_Left"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DlgTIOproperties_Top {
            get {
                return ((double)(this["DlgTIOproperties_Top"]));
            }
            set {
                this["DlgTIOproperties_Top"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DlgKortele_Left {
            get {
                return ((double)(this["DlgKortele_Left"]));
            }
            set {
                this["DlgKortele_Left"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DlgKortele_Top {
            get {
                return ((double)(this["DlgKortele_Top"]));
            }
            set {
                this["DlgKortele_Top"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DlgTopology_Left {
            get {
                return ((double)(this["DlgTopology_Left"]));
            }
            set {
                this["DlgTopology_Left"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DlgTopology_Top {
            get {
                return ((double)(this["DlgTopology_Top"]));
            }
            set {
                this["DlgTopology_Top"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DlgCheckData_Left {
            get {
                return ((double)(this["DlgCheckData_Left"]));
            }
            set {
                this["DlgCheckData_Left"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DlgCheckData_Top {
            get {
                return ((double)(this["DlgCheckData_Top"]));
            }
            set {
                this["DlgCheckData_Top"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DlgBlockAttribRefEditor_Left {
            get {
                return ((double)(this["DlgBlockAttribRefEditor_Left"]));
            }
            set {
                this["DlgBlockAttribRefEditor_Left"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DlgBlockAttribRefEditor_Top {
            get {
                return ((double)(this["DlgBlockAttribRefEditor_Top"]));
            }
            set {
                this["DlgBlockAttribRefEditor_Top"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DlgAtaskaita_Left {
            get {
                return ((double)(this["DlgAtaskaita_Left"]));
            }
            set {
                this["DlgAtaskaita_Left"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public double DlgAtaskaita_Top {
            get {
                return ((double)(this["DlgAtaskaita_Top"]));
            }
            set {
                this["DlgAtaskaita_Top"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double RoadDataDialogLeft {
            get {
                return ((double)(this["RoadDataDialogLeft"]));
            }
            set {
                this["RoadDataDialogLeft"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public double RoadDataDialogTop {
            get {
                return ((double)(this["RoadDataDialogTop"]));
            }
            set {
                this["RoadDataDialogTop"] = value;
            }
        }
    }
}
