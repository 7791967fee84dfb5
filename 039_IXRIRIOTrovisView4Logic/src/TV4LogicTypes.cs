using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
	/// <summary>
	/// The result of a communication step. The thread sets success as NO_ERROR, the commands test
	/// it as OK: both names are one value.
	/// </summary>
	public enum CommunicationResultType
	{
		NO_ERROR = 0,
		OK = NO_ERROR,
		ERROR,
		VERSION_CONVERTED,
		DATABASE_LOCKED
	}

	/// <summary>How much of the views must be rebuilt after the database changed.</summary>
	public enum TRebuildView
	{
		RebuildNothing,
		RebuildParametersAndTreeVisuals,
		RebuildAll
	}

	/// <summary>What the kernel needs from the platform: loading SDC and SIF assemblies, help files, new instances, versions and settings.</summary>
	internal interface ITrovisView4LogicProvider
	{
		ISdcBaseGUI createCommunicationInterface(string a_strLibrary);
		int onlineTimerPeriod { get; }
		int onlineReactivationTime { get; }
		CTV4VersionInfo getVersionInfo();
		IfSIF4DataCore createSIFDataCore(string a_strCoreTypeName, string a_strAssemblyName);
		IEnumerable<string> helpFileDirectories { get; }
		bool isHelpFileAvailable(string a_strPathOrName);
		void newFile(string a_strModuleKey, int a_nVersionNr, params string[] a_strAddCommandLineArgs);
		bool isFilenameFormatEnabled { get; set; }
		string filenameFormatString { get; set; }
		string lastUsedModule { get; set; }
	}

	/// <summary>The tree nodes the user copied; they stay until the next copy or version change.</summary>
	public class CTV4Clipboard
	{
		public static CTV4Clipboard clipboard { get; } = new CTV4Clipboard();

		public List<IBaseTreeNode> data { get; } = new List<IBaseTreeNode>();
	}
}
