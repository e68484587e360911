namespace Nova.Integrity.Properties {
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.12.0.0")]
    internal sealed class SettingsEnglish : global::System.Configuration.ApplicationSettingsBase {
        
        private static SettingsEnglish defaultInstance = ((SettingsEnglish)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new SettingsEnglish())));
        
        public static SettingsEnglish Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public byte IndexerConfiguration {
            get {
                return ((byte)(this["IndexerConfiguration"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ASIS-fighter")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string DbName {
            get {
                return ((string)(this["DbName"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DEV\\SQLEXPRESS2008")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string DbServer {
            get {
                return ((string)(this["DbServer"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("jdoe")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string DbUser {
            get {
                return ((string)(this["DbUser"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<db-password>")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string DbPassword {
            get {
                return ((string)(this["DbPassword"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public int DbType {
            get {
                return ((int)(this["DbType"]));
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("12")]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public int Language {
            get {
                return ((int)(this["Language"]));
            }
        }
    }
}
