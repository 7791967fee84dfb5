namespace IXRIRIO.View4.LorraVia.Properties {
	
	
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.8.0.0")]
	internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
		
		private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
		
		public static Settings Default {
			get {
				return defaultInstance;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked {
			get {
				return ((bool)(this["IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked"]));
			}
			set {
				this["IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked"] = value;
			}
		}
		
		[global::System.Configuration.UserScopedSettingAttribute()]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Configuration.DefaultSettingValueAttribute("False")]
		public bool ShouldOnlyCompleteDataRecordsBeShown {
			get {
				return ((bool)(this["ShouldOnlyCompleteDataRecordsBeShown"]));
			}
			set {
				this["ShouldOnlyCompleteDataRecordsBeShown"] = value;
			}
		}
	}
}
