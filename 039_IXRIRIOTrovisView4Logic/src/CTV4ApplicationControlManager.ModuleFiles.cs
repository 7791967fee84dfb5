using System.IO;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.TrovisView4Logic
{
	public partial class CTV4ApplicationControlManager
	{
		/// <summary>The current module's folder under the user's local files (&lt;local files&gt;\&lt;family\module&gt;).</summary>
		public string localModuleFilesPath
		{
			get { return Path.Combine(CSettingsManager.trovisViewLocalFilesPath, m_Database.moduleFullKey); }
		}
	}
}
