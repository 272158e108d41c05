namespace ADClassListShim.Properties {
    // The application settings of App.config, as the settings designer generates them.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        public string ADClassListShim_Sample_CLWSLibrary {
            get {
                return ((string)(this["ADClassListShim_Sample_CLWSLibrary"]));
            }
        }
    }
}
