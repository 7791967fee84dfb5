using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// The database of one device module: its versions and, for the current version, the main,
	/// parameter, tree and menu tables, plus the directories and separators all versions share.
	/// A concrete database fills versionTable, directoryTable and separatorTable and selects a version.
	/// </summary>
	public abstract class CBaseDatabase : IBaseDatabase, IApplicationInfo
	{
		private int m_nUserLevel;

		public CBaseDatabase()
		{
			directoryTable = new CBaseDirectoryTable();
			separatorTable = new CBaseSeparatorTable();
		}

		public virtual string applicationTitle { get; set; }

		public virtual string language { get; set; }

		/// <summary>The module's text of a text id; the base has no texts and answers "$id".</summary>
		public virtual string translateString(int a_nID)
		{
			return "$" + a_nID;
		}

		public virtual object getAdditionalValue(string a_strKey)
		{
			return null;
		}

		public virtual void setAdditionalValue(string a_strKey, object a_value)
		{
		}

		public IBaseDatabase getDatabase()
		{
			return this;
		}

		public event EventHandler userLevelChangedEvent;

		public event EventHandler languageChangedEvent;

		public int userLevel
		{
			get { return m_nUserLevel; }
			set
			{
				if (m_nUserLevel != value)
				{
					m_nUserLevel = value;
					onUserLevelChanged();
				}
			}
		}

		protected virtual void onUserLevelChanged()
		{
			userLevelChangedEvent?.Invoke(this, EventArgs.Empty);
		}

		protected void onLanguageChanged()
		{
			languageChangedEvent?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>The module's database name, e.g. "Trovis5007"; module files are named after it.</summary>
		public string moduleName { get; set; }

		public bool isVersion42OrNewer { get; set; }

		/// <summary>The database format: 4.2 for a database of version 4.2 or newer, else 4.0.</summary>
		public Version databaseVersion
		{
			get { return isVersion42OrNewer ? new Version(4, 2) : new Version(4, 0); }
		}

		public IDelayMethodInvoker delayMethodInvoker { get; set; }

		public CBaseVersionTable versionTable { get; protected set; }

		IBaseVersionTable IBaseDatabase.versionTable
		{
			get { return versionTable; }
		}

		public CBaseVersionTable versionTableInternal
		{
			get { return versionTable; }
		}

		public CBaseDirectoryTable directoryTable { get; protected set; }

		public CBaseSeparatorTable separatorTable { get; protected set; }

		public CBaseTreeTable currentTreeTable
		{
			get { return versionTable.currentTables.treeTable; }
		}

		public CBaseParameterTable currentParameterTable
		{
			get { return versionTable.currentTables.parameterTable; }
		}

		public CBaseMainTable currentMainTable
		{
			get { return versionTable.currentTables.mainTable; }
		}

		public CBaseMenuTable currentMenuTable
		{
			get { return versionTable.currentTables.menuTable; }
		}

		IBaseMainTable IBaseDatabase.currentMainTable
		{
			get { return currentMainTable; }
		}

		IBaseTreeTable IBaseDatabase.currentTreeTable
		{
			get { return currentTreeTable; }
		}

		IBaseParameterTable IBaseDatabase.currentParameterTable
		{
			get { return currentParameterTable; }
		}

		/// <summary>The user levels; a concrete database fills it from its module.</summary>
		public CBaseLevelTable currentLevelTable { get; protected set; } = new CBaseLevelTable();

		IBaseLevelTable IBaseDatabase.currentLevelTable
		{
			get { return currentLevelTable; }
		}
	}

	public class CBaseDirectoryTable
	{
		public IDictionary<int, IBaseDirectory> directories { get; } = new SortedDictionary<int, IBaseDirectory>();
	}

	public class CBaseSeparatorTable
	{
		public IDictionary<int, IBaseSeparator> separators { get; } = new SortedDictionary<int, IBaseSeparator>();
	}

	/// <summary>The module's menu entries (MENU functions): their names, whether they talk to the device, and their action.</summary>
	public class CBaseMenuTable
	{
		public string[] names { get; set; } = new string[0];

		public bool[] needsCommunication { get; set; } = new bool[0];

		/// <summary>Runs entry a_nIndex; a concrete table calls the module's function, the base does nothing.</summary>
		public virtual IActionResult executeEntry(int a_nIndex, IList<IDelayedOperation> a_delayedOperations)
		{
			return (CSimpleActionResult)true;
		}
	}

	/// <summary>One communication protocol of the module: the SDC library that speaks it and its parameters.</summary>
	public class CBaseSdcTable : IBaseSdcTable
	{
		public string protocolName { get; set; }
		public string library { get; set; }
		public string dataSource { get; set; }
		public SortedList<string, string> communicationParameters { get; } = new SortedList<string, string>();

		public string[] getCommunicationParameterNames()
		{
			return new List<string>(communicationParameters.Keys).ToArray();
		}

		public string getCommunicationParameterValue(string a_strName)
		{
			string strValue;
			return communicationParameters.TryGetValue(a_strName, out strValue) ? strValue : null;
		}
	}

	/// <summary>The _MAIN table of a version: protocols, version and address parameters, help files, file-name parameters.</summary>
	public class CBaseMainTable : IBaseMainTable
	{
		private int m_nSdcCurrentProtocolIndex;
		private readonly CBaseDatabase m_database;

		public CBaseMainTable(CBaseDatabase a_database)
		{
			m_database = a_database;
		}

		public List<CBaseSdcTable> sdcProtocolTables { get; } = new List<CBaseSdcTable>();

		/// <summary>Values closer than this count as equal (trend logging of parameters without decimals of their own).</summary>
		public double precision { get; set; } = 0.001;

		public IEnumerable<IBaseSdcTable> sdcProtcolTables
		{
			get { return sdcProtocolTables; }
		}

		public event EventHandler sdcCurrentProtocolIndexChanged;

		public int sdcCurrentProtocolIndex
		{
			get { return m_nSdcCurrentProtocolIndex; }
			set
			{
				// Every set raises the event, the same index too: the host sets it to load the SDC
				// library of the protocol after a version switch or at its start.
				m_nSdcCurrentProtocolIndex = value;
				sdcCurrentProtocolIndexChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public CBaseSdcTable currentSdcProtocolTable
		{
			get { return sdcProtocolTables[m_nSdcCurrentProtocolIndex]; }
		}

		IBaseSdcTable IBaseMainTable.currentSdcProtocolTable
		{
			get { return currentSdcProtocolTable; }
		}

		public IBaseParameter versionParameter { get; set; }
		public IBaseParameter address { get; set; }
		public string invalidVersion { get; set; }
		public string[] helpFiles { get; set; } = new string[0];
		public string[] helpGroups { get; set; } = new string[0];
		public string[] helpNames { get; set; } = new string[0];
		public bool autoTreeDep { get; set; }
		public IBaseParameter[] fileNameParameters { get; set; } = new IBaseParameter[0];

		/// <summary>The module's icon files; an icon index is a position in this list.</summary>
		public string[] iconFilenames { get; set; } = new string[0];

		public string getIconFilename(int a_nIconIndex)
		{
			return a_nIconIndex >= 0 && a_nIconIndex < iconFilenames.Length ? iconFilenames[a_nIconIndex] : null;
		}

		/// <summary>Re-checks every parameter's validity and every tree node's rights after values changed.</summary>
		public void globalValidate()
		{
			m_database.currentTreeTable.validate();
		}
	}
}
