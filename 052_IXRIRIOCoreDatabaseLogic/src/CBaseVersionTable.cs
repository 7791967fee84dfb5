using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>One database version: its number and name, the device versions it serves
	/// (minDeviceVersion..maxDeviceVersion, up to compatibleMaxDeviceVersion with reduced function),
	/// and its conversion group: values convert only between versions of one group.</summary>
	public class CVersionEntry
	{
		public int versionNr { get; set; }
		public string name { get; set; }
		public int minDeviceVersion { get; set; }
		public int maxDeviceVersion { get; set; }
		public int compatibleMaxDeviceVersion { get; set; }
		public string conversionGroup { get; set; }
	}

	/// <summary>The tables of one version.</summary>
	public class CVersionTables
	{
		public CBaseMainTable mainTable { get; set; }
		public CBaseParameterTable parameterTable { get; set; }
		public CBaseTreeTable treeTable { get; set; }
		public CBaseMenuTable menuTable { get; set; }
	}

	/// <summary>
	/// The versions of a module database and the switch between them. A concrete table lists the
	/// versions and builds the tables of a version on demand (createTables).
	/// </summary>
	public abstract class CBaseVersionTable : IBaseVersionTable
	{
		protected CBaseDatabase m_database;
		protected readonly List<CVersionEntry> m_versions = new List<CVersionEntry>();
		private int m_nCurrentVersionIndex = -1;

		public CBaseVersionTable(CBaseDatabase a_database)
		{
			m_database = a_database;
		}

		/// <summary>Builds the main, parameter, tree and menu tables of a version, parameters at their defaults.</summary>
		protected abstract CVersionTables createTables(int a_nVersionIndex);

		internal CVersionTables currentTables { get; private set; }

		public CBaseTreeTable currentTreeTable
		{
			get { return currentTables.treeTable; }
		}

		public int currentVersionIndex
		{
			get { return m_nCurrentVersionIndex; }
		}

		public int currentVersionNr
		{
			get { return m_versions[m_nCurrentVersionIndex].versionNr; }
		}

		public void setCurrentVersionIndex(int a_nIndex)
		{
			setCurrentVersionIndex(a_nIndex, true);
		}

		/// <summary>Selects a version; with a_bLoadParameterTable its tables are built anew.</summary>
		protected virtual void setCurrentVersionIndex(int a_nIndex, bool a_bLoadParameterTable)
		{
			if (a_nIndex < 0 || a_nIndex >= m_versions.Count)
			{
				throw new ArgumentOutOfRangeException("a_nIndex", "Unknown version index " + a_nIndex);
			}
			m_nCurrentVersionIndex = a_nIndex;
			if (a_bLoadParameterTable || currentTables == null)
			{
				currentTables = createTables(a_nIndex);
			}
		}

		public int getVersionCount()
		{
			return m_versions.Count;
		}

		public int getVersionNr(int a_nIndex)
		{
			return m_versions[a_nIndex].versionNr;
		}

		public string getVersionName(int a_nIndex)
		{
			return m_versions[a_nIndex].name;
		}

		public int getVersionIndexForVersionNr(int a_nVersionNr)
		{
			return m_versions.FindIndex(v => v.versionNr == a_nVersionNr);
		}

		/// <summary>True if a device of this version is served by the current database version.</summary>
		public bool isVersionInCurrentVersionRange(int a_nDeviceVersion)
		{
			CVersionEntry v = m_versions[m_nCurrentVersionIndex];
			return a_nDeviceVersion >= v.minDeviceVersion && a_nDeviceVersion <= v.maxDeviceVersion;
		}

		public bool isVersionInCurrentVersionCompatibilityRange(int a_nDeviceVersion)
		{
			CVersionEntry v = m_versions[m_nCurrentVersionIndex];
			return a_nDeviceVersion >= v.minDeviceVersion && a_nDeviceVersion <= Math.Max(v.maxDeviceVersion, v.compatibleMaxDeviceVersion);
		}

		/// <summary>The index of the version that serves a device version, -1 if none.</summary>
		public int getFittingVersionIndex(int a_nDeviceVersion)
		{
			return m_versions.FindIndex(v => a_nDeviceVersion >= v.minDeviceVersion && a_nDeviceVersion <= v.maxDeviceVersion);
		}

		/// <summary>The index of the version whose compatibility range holds a device version, -1 if none.</summary>
		public int getCompatibleVersionIndex(int a_nDeviceVersion)
		{
			return m_versions.FindIndex(v => a_nDeviceVersion >= v.minDeviceVersion && a_nDeviceVersion <= Math.Max(v.maxDeviceVersion, v.compatibleMaxDeviceVersion));
		}

		/// <summary>True if the current values can be taken into the version: both share a conversion
		/// group, or a_bValuesMayBeLost allows a switch that starts from defaults.</summary>
		public bool isVersionCompatible(int a_nIndex, bool a_bValuesMayBeLost)
		{
			return a_bValuesMayBeLost || (m_versions[a_nIndex].conversionGroup ?? "") == (m_versions[m_nCurrentVersionIndex].conversionGroup ?? "");
		}

		/// <summary>
		/// Switches to another version and takes over the values of parameters that exist in both
		/// (same id, value valid in the new version); the others keep their defaults.
		/// a_bVersionChanged tells whether the version changed. False if the versions are not compatible.
		/// </summary>
		public virtual bool convertVersion(int a_nToVersionIndex, out bool a_bVersionChanged)
		{
			a_bVersionChanged = false;
			if (a_nToVersionIndex == m_nCurrentVersionIndex)
			{
				return true;
			}
			if (a_nToVersionIndex < 0 || a_nToVersionIndex >= m_versions.Count || !isVersionCompatible(a_nToVersionIndex, false))
			{
				return false;
			}
			CBaseParameterTable oldParameters = currentTables.parameterTable;
			setCurrentVersionIndex(a_nToVersionIndex, true);
			a_bVersionChanged = true;
			currentTables.treeTable.loadDefaults(true);
			foreach (KeyValuePair<int, IBaseParameter> entry in currentTables.parameterTable.parameters)
			{
				IBaseParameter oldParameter;
				if (oldParameters.parameters.TryGetValue(entry.Key, out oldParameter) && oldParameter.GetType() == entry.Value.GetType())
				{
					string strDefault = entry.Value.Value;
					entry.Value.Value = oldParameter.Value;
					if (entry.Value.invalidFlag)
					{
						entry.Value.Value = strDefault;
					}
				}
			}
			currentTables.mainTable.globalValidate();
			return true;
		}
	}
}
