using System.IO;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.TrovisView4Logic
{
	public partial class CTV4ApplicationControlManager
	{
		/// <summary>The user's local files folder of the program.</summary>
		public string localFilesPath
		{
			get { return CSettingsManager.trovisViewLocalFilesPath; }
		}

		/// <summary>The local files folder of the loaded module's family (the first part of "Family\Module").</summary>
		public string localFamilyFilesPath
		{
			get { return Path.Combine(localFilesPath, m_Database.moduleFullKey.Split('\\')[0]); }
		}

		/// <summary>The local files folder of the loaded module ("Family\Module"), where a module keeps its user's copies.</summary>
		public string localModuleFilesPath
		{
			get { return Path.Combine(localFilesPath, m_Database.moduleFullKey); }
		}
	}
}
