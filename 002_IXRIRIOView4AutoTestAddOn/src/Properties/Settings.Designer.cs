namespace IXRIRIO.View4.AutoTestAddOn.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.1.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://203.0.113.10:8080/contour/ws/v3/soap/ContourSoapService")]
        public string AutoTestAddOn_JamaWebReference1_ContourSoapServiceV3 {
            get {
                return ((string)(this["AutoTestAddOn_JamaWebReference1_ContourSoapServiceV3"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://203.0.113.20/mantis/api/soap/mantisconnect.php")]
        public string AutoTestAddOn_MantisWebReference1_MantisConnect {
            get {
                return ((string)(this["AutoTestAddOn_MantisWebReference1_MantisConnect"]));
            }
        }
    }
}
