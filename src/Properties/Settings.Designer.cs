namespace WM_SportQuantum.Properties
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.13.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Wettkampf
        {
            get
            {
                return ((string)(this["Wettkampf"]));
            }
            set
            {
                this["Wettkampf"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Users\\Public\\Documents\\DORTATIA-Shot\\Import\\SQ")]
        public string Importpfad
        {
            get
            {
                return ((string)(this["Importpfad"]));
            }
            set
            {
                this["Importpfad"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Users\\Public\\Documents\\DORTATIA-Shot\\Export\\SQ")]
        public string Exportpfad
        {
            get
            {
                return ((string)(this["Exportpfad"]));
            }
            set
            {
                this["Exportpfad"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Users\\Public\\Documents\\DORTATIA-Shot\\Import\\SQ\\Backup")]
        public string Backuppfad
        {
            get
            {
                return ((string)(this["Backuppfad"]));
            }
            set
            {
                this["Backuppfad"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool OpenExportPfad
        {
            get
            {
                return ((bool)(this["OpenExportPfad"]));
            }
            set
            {
                this["OpenExportPfad"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Setting
        {
            get
            {
                return ((string)(this["Setting"]));
            }
            set
            {
                this["Setting"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutostartImportExport
        {
            get
            {
                return ((bool)(this["AutostartImportExport"]));
            }
            set
            {
                this["AutostartImportExport"] = value;
            }
        }
    }
}
