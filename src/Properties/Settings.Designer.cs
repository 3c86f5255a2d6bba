namespace VelnoVo.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool NotBasDurumu {
            get {
                return ((bool)(this["NotBasDurumu"]));
            }
            set {
                this["NotBasDurumu"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool OtomatikYazdirDurumu {
            get {
                return ((bool)(this["OtomatikYazdirDurumu"]));
            }
            set {
                this["OtomatikYazdirDurumu"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int SelectionWidth {
            get {
                return ((int)(this["SelectionWidth"]));
            }
            set {
                this["SelectionWidth"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("100")]
        public int SelectionHeight {
            get {
                return ((int)(this["SelectionHeight"]));
            }
            set {
                this["SelectionHeight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int SelectionBorder {
            get {
                return ((int)(this["SelectionBorder"]));
            }
            set {
                this["SelectionBorder"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Normal")]
        public string PrintMode {
            get {
                return ((string)(this["PrintMode"]));
            }
            set {
                this["PrintMode"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedPrinter {
            get {
                return ((string)(this["SelectedPrinter"]));
            }
            set {
                this["SelectedPrinter"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PdfOutputPath {
            get {
                return ((string)(this["PdfOutputPath"]));
            }
            set {
                this["PdfOutputPath"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TikTokUsername {
            get {
                return ((string)(this["TikTokUsername"]));
            }
            set {
                this["TikTokUsername"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FiyatZorunlu {
            get {
                return ((bool)(this["FiyatZorunlu"]));
            }
            set {
                this["FiyatZorunlu"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PrintMarginLeft {
            get {
                return ((int)(this["PrintMarginLeft"]));
            }
            set {
                this["PrintMarginLeft"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PrintMarginRight {
            get {
                return ((int)(this["PrintMarginRight"]));
            }
            set {
                this["PrintMarginRight"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PrintMarginTop {
            get {
                return ((int)(this["PrintMarginTop"]));
            }
            set {
                this["PrintMarginTop"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int PrintMarginBottom {
            get {
                return ((int)(this["PrintMarginBottom"]));
            }
            set {
                this["PrintMarginBottom"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        public int PrintFontSize {
            get {
                return ((int)(this["PrintFontSize"]));
            }
            set {
                this["PrintFontSize"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Arial")]
        public string PrintFontFamily {
            get {
                return ((string)(this["PrintFontFamily"]));
            }
            set {
                this["PrintFontFamily"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        public int DataGridFontSize {
            get {
                return ((int)(this["DataGridFontSize"]));
            }
            set {
                this["DataGridFontSize"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintFontBold {
            get {
                return ((bool)(this["PrintFontBold"]));
            }
            set {
                this["PrintFontBold"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintFontItalic {
            get {
                return ((bool)(this["PrintFontItalic"]));
            }
            set {
                this["PrintFontItalic"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintFontUnderline {
            get {
                return ((bool)(this["PrintFontUnderline"]));
            }
            set {
                this["PrintFontUnderline"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrintSiparisNumarasi {
            get {
                return ((bool)(this["PrintSiparisNumarasi"]));
            }
            set {
                this["PrintSiparisNumarasi"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OtomatikKodlar {
            get {
                return ((string)(this["OtomatikKodlar"]));
            }
            set {
                this["OtomatikKodlar"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string KullanilanOtomatikKodlar {
            get {
                return ((string)(this["KullanilanOtomatikKodlar"]));
            }
            set {
                this["KullanilanOtomatikKodlar"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int SonYayinNo {
            get {
                return ((int)(this["SonYayinNo"]));
            }
            set {
                this["SonYayinNo"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.instagram.com")]
        public string InstagramDefaultUrl {
            get {
                return ((string)(this["InstagramDefaultUrl"]));
            }
            set {
                this["InstagramDefaultUrl"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.instagram.com")]
        public string InstagramTxtDefaultUrl {
            get {
                return ((string)(this["InstagramTxtDefaultUrl"]));
            }
            set {
                this["InstagramTxtDefaultUrl"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.facebook.com")]
        public string FacebookDefaultUrl {
            get {
                return ((string)(this["FacebookDefaultUrl"]));
            }
            set {
                this["FacebookDefaultUrl"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.tiktok.com")]
        public string TikTokDefaultUrl {
            get {
                return ((string)(this["TikTokDefaultUrl"]));
            }
            set {
                this["TikTokDefaultUrl"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://www.youtube.com")]
        public string YouTubeDefaultUrl {
            get {
                return ((string)(this["YouTubeDefaultUrl"]));
            }
            set {
                this["YouTubeDefaultUrl"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool KayitliKullaniciKontrolu {
            get {
                return ((bool)(this["KayitliKullaniciKontrolu"]));
            }
            set {
                this["KayitliKullaniciKontrolu"] = value;
            }
        }
    }
}
