using System.Configuration;

namespace IXRIRIO.Trovis500x_TV4
{
	/// <summary>The module's user settings: the directory a tank or medium database was last opened from.</summary>
	internal sealed class Trovis500x : ApplicationSettingsBase
	{
		[UserScopedSetting]
		[DefaultSettingValue("")]
		public string LastSavedDirectoryPath
		{
			get { return (string)this["LastSavedDirectoryPath"]; }
			set { this["LastSavedDirectoryPath"] = value; }
		}
	}
}
