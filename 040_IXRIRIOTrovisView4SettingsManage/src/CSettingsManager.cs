/*
 * Resolves TROVIS-VIEW 4 settings for modules and families by layering sources. Per-user values
 * from the current-user registry wrapper come first, then the built-in family configuration in
 * CFamilyConfig.families, and last the local-machine registry wrapper. Module keys have the form
 * family\module: the part before the first backslash selects the family, and the whole key or its
 * second part selects the module. Nightly builds, detected through BetaVersionAttribute, leave the
 * local-machine registry out of the lists, and looking up a family missing from the configuration
 * throws NotSupportedException there. All state lives in two static wrapper instances, so no setup
 * call is needed.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using IXRIRIO.PureBaseTools;



namespace IXRIRIO.TrovisView4SettingsManager
{
	public class CSettingsManager
	{
		#region ***  static methods  ***************************************************************

		/// <summary>
		/// The user's default language, read from and written straight through to the current-user
		/// registry wrapper.
		/// </summary>
		public static string languageDefault
		{
			get { return m_CurrentUserTrovisRegistry.languageDefault; }
			set { m_CurrentUserTrovisRegistry.languageDefault = value; }
		}

		public static string lastUsedModule
		{
			get { return m_CurrentUserTrovisRegistry.lastUsedModule; }
			set { m_CurrentUserTrovisRegistry.lastUsedModule = value; }
		}

		#endregion  ***********************************************************************************

		//**************************************************************************************************
		// Own properties: static
		//**************************************************************************************************
		#region ***  Own properties: static  *******************************************************

		public static string trovisViewInstallPath
		{
			// Recomputed from the running executable's location on every access; it is not read
			// from the registry.
			get { return getTrovisViewInstallPath(); }
		}

		public static string trovisViewLocalFilesPath
		{
			get
			{
				string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
				                           @"IXRIRIO AG\TROVIS-VIEW 4");

				// A nightly build uses a folder ending in "TROVIS-VIEW 4 Nightly", which keeps its
				// local files apart from a regular build's.
				if (PureBaseTools.BetaVersionAttribute.isNightlyBuildAppDomain())
				{
					path += " Nightly";
				}

				return path;
			}
		}

		public static string[] installedModulesKeys
		{
			get { return getInstalledModulesFullKeys(); }
		}

		public static string[] installedFamilies
		{
			get { return getInstalledFamilies(); }
		}

		#endregion  ***********************************************************************************

		//**************************************************************************************************
		// Public static methods
		//**************************************************************************************************
		#region ***  public static methods  ********************************************************

		public static List<TAddOnDesc> getInstalledAddOns(string a_strModuleFullKey)
		{
			return CApplicationConfig.getInstalledAddOns(a_strModuleFullKey);
		}

		public static bool isFamilyConfigInLocalPath(string a_strModuleFullKey)
		{
			// For "Fam\Mod" this gives "Fam". The family must exist in the configuration, because
			// no registry fallback is tried here.
			string[] strModuleFullKeySplit = a_strModuleFullKey.Split('\\');
			return CFamilyConfig.families[strModuleFullKeySplit[0]].usesLocalPathConfig;
		}

		public static bool isModuleConfigInLocalPath(string a_strModuleFullKey)
		{
			string[] strModuleFullKeySplit = a_strModuleFullKey.Split('\\');
			// The modules collection is indexed by the full key here, while getModuleDirectory
			// passes only the module part to the family.
			return CFamilyConfig.families[strModuleFullKeySplit[0]].modules[a_strModuleFullKey].usesLocalPathConfig;
		}

		#endregion  ***********************************************************************************

		//**************************************************************************************************
		// My static methods
		//**************************************************************************************************
		#region ***  my static methods  ************************************************************

		private static CCurrentUserTrovisRegistry m_CurrentUserTrovisRegistry = new CCurrentUserTrovisRegistry();
		/// <summary>
		/// Both wrappers are created once at type initialization and shared by every call. The
		/// current-user one holds overrides and receives all writes, and the local-machine one is
		/// only read here.
		/// </summary>
		private static CLocalMachineTrovisRegistry m_LocalMachineTrovisRegistry = new CLocalMachineTrovisRegistry();


		/// <summary>
		/// Returns the expected path to the Trovis V4 installation, something like "C:\Program Files\Ixririo AG\Trovis 6661\"
		/// </summary>
		/// <returns>e.g. "C:\Program Files\Ixririo AG\Trovis 6661\"</returns>
		private static string getTrovisViewInstallPath()
		{
			// Get the path from current .exe filename
			//
			string dir = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);

			// For Debug versions, we are in bin\Debug directory, so our install path is two levels up
			//
			if (dir.ToLowerInvariant().EndsWith(@"\bin\debug"))
			{
				// Ten characters is the length of "\bin\debug". The test runs on a lower-cased
				// copy but the cut is made on the original, so "C:\Src\App\bin\Debug" becomes
				// "C:\Src\App" with its case kept; bin\Release and other directories are returned
				// unchanged.
				dir = dir.Substring(0, dir.Length - 10);
			}
			
			return dir;
		}


		//**************************************************************************************************

		private static string[] getInstalledModulesFullKeys()
		{
			// Starting from an empty sequence lets Concat chain each family's keys; the chain is
			// lazy and is only materialized by ToArray.
			IEnumerable<string> inKeysByCFamilyConfig = new string[] { };

			// get installed modules by "enumerating all known TROVIS-VIEW families" (which provide this information)
			foreach (CFamilyConfig family in CFamilyConfig.families.Values)
			{
				inKeysByCFamilyConfig = inKeysByCFamilyConfig.Concat(family.moduleFullKeys);
			}

			// Nightly builds, or a machine whose registry gives a null list, use the family
			// configuration alone.
			if (PureBaseTools.BetaVersionAttribute.isNightlyBuildAppDomain() ||
			    (m_LocalMachineTrovisRegistry.installedModulesKeys == null))
			{
				return inKeysByCFamilyConfig.ToArray();
			}

			// else Debug or Release versions!

			// Merge registry keys and built-in list. Beware of duplicates!
			return inKeysByCFamilyConfig.Concat(m_LocalMachineTrovisRegistry.installedModulesKeys).Distinct().ToArray();
		}

		//**************************************************************************************************

		private static string[] getInstalledFamilies()
		{
			// Registry families come first here, so registry {"B","A"} and configuration {"A","C"}
			// give B, A, C, because Distinct keeps the first occurrence.
			if (PureBaseTools.BetaVersionAttribute.isNightlyBuildAppDomain() ||
			    (m_LocalMachineTrovisRegistry.installedFamilies == null))
			{
				return CFamilyConfig.families.Keys.ToArray<string>();
			}

			// beware of duplicates
			return m_LocalMachineTrovisRegistry.installedFamilies.Concat(CFamilyConfig.families.Keys).Distinct().ToArray();
		}

		//**************************************************************************************************

		public static void setUserLevelPassword(string a_strModuleFullKey, int a_nUserLevel, string a_strPassword)
		{
			// Stored per user; getUserLevelPassword returns it in preference to the configured
			// default.
			m_CurrentUserTrovisRegistry.writeUserLevelPassword(a_strModuleFullKey, a_nUserLevel, a_strPassword);
		}

		public static string getUserLevelPassword(string a_strModuleFullKey, int a_nUserLevel)
		{
			string strLevelPassword = m_CurrentUserTrovisRegistry.readUserLevelPassword(a_strModuleFullKey, a_nUserLevel);
			// Only null falls back to the configuration, so an empty per-user password is returned
			// as is. Directory and database lookups instead treat empty like absent.
			if (strLevelPassword != null)
			{
				return strLevelPassword;
			}
			// The family must be configured and must list the full key, since no registry fallback
			// exists for passwords.
			return CFamilyConfig.families[a_strModuleFullKey.Split('\\')[0]].modules[a_strModuleFullKey].getUserLevelPassword(a_nUserLevel);
		}

		//**************************************************************************************************

		public static string getModuleDirectory(string a_strModuleFullKey, bool a_bSearchCurrentUserAlso)
		{
			// With the flag false, a per-user directory is ignored and only configured or
			// machine-wide values count.
			if (a_bSearchCurrentUserAlso == true)
			{
				string strModuleDirectoryCurrentUser = m_CurrentUserTrovisRegistry.readModuleDirectory(a_strModuleFullKey);

				// Null and empty both count as no per-user setting, so an empty registry value
				// falls through to the next source.
				if (!String.IsNullOrEmpty(strModuleDirectoryCurrentUser))
				{
					return strModuleDirectoryCurrentUser;
				}
			}



			// The key must contain a backslash, because element [1] is passed to the family as the
			// module name without its prefix; for "Fam\Mod" that is "Mod".
			string[] strModuleFullKeySplit = a_strModuleFullKey.Split('\\');
			string szFamily = strModuleFullKeySplit[0];
			if (CFamilyConfig.families.ContainsKey(szFamily) == true)
			{
				return CFamilyConfig.families[szFamily].getDirectory(strModuleFullKeySplit[1]);
			}
			else
			{
				// A family missing from the configuration is served from the machine registry only
				// outside nightly builds; nightly builds throw instead.
				if (PureBaseTools.BetaVersionAttribute.isNightlyBuildAppDomain())
				{
					throw new System.NotSupportedException();
				}

				return m_LocalMachineTrovisRegistry.readModuleDirectory(a_strModuleFullKey);
			}
		}

		//**************************************************************************************************

		public static string getModuleDatabaseName(string a_strModuleFullKey)
		{
			// Same three-step lookup as getModuleDirectory, except the per-user override is always
			// consulted.
			string szDatabaseName = m_CurrentUserTrovisRegistry.readModuleDatabaseName(a_strModuleFullKey);

			if (!String.IsNullOrEmpty(szDatabaseName))
			{
				return szDatabaseName;
			}

			string[] strModuleFullKeySplit = a_strModuleFullKey.Split('\\');

			string szFamily = strModuleFullKeySplit[0];
			if (CFamilyConfig.families.ContainsKey(szFamily) == true)
			{
				return CFamilyConfig.families[szFamily].getDatabaseName(strModuleFullKeySplit[1]);
			}
			else
			{
				if (PureBaseTools.BetaVersionAttribute.isNightlyBuildAppDomain())
				{
					throw new System.NotSupportedException();
				}

				return m_LocalMachineTrovisRegistry.readModuleDatabaseName(a_strModuleFullKey);
			}
		}

		//**************************************************************************************************

		public static string getTranslatedFamilyName(string a_strFamily, string a_strLanguage)
		{
			// There is no per-user layer here: the family configuration answers first, then the
			// machine registry outside nightly builds.
			if (CFamilyConfig.families.ContainsKey(a_strFamily) == true)
			{
				return CFamilyConfig.families[a_strFamily].getTranslatedFamilyName(a_strLanguage);
			}
			else
			{
				if (PureBaseTools.BetaVersionAttribute.isNightlyBuildAppDomain())
				{
					throw new System.NotSupportedException();
				}

				return m_LocalMachineTrovisRegistry.readTranslatedFamilyName(a_strFamily, a_strLanguage);
			}
		}

		//**************************************************************************************************

		public static string getFilenameFormatString(string a_strModuleFullKey, string a_strVersion)
		{
			string strFilenameFormat = m_CurrentUserTrovisRegistry.readFilenameFormatString(a_strModuleFullKey, a_strVersion);
			// Null means no per-user value; any other string, including an empty one, is returned.
			if (strFilenameFormat != null)
			{
				return strFilenameFormat;
			}

			// a module only in the registry gets what the family config gives for an absent value
			CModuleConfig module = findModuleConfig(a_strModuleFullKey);
			// For a module absent from the family configuration the result is the empty string.
			return module != null ? module.getFilenameFormatString(a_strVersion) : "";
		}

		public static void setFilenameFormatString(string a_strModuleFullKey, string a_strVersion, string a_strFilenameFormat)
		{
			m_CurrentUserTrovisRegistry.writeFilenameFormatString(a_strModuleFullKey, a_strVersion, a_strFilenameFormat);
		}

		public static bool isFilenameFormatEnabled(string a_strModuleFullKey)
		{
			// The nullable result keeps three states apart: explicitly true, explicitly false and
			// not set.
			bool? nbIsFilenameFormatEnabled = m_CurrentUserTrovisRegistry.readFilenameFormatEnabled(a_strModuleFullKey);
			if (nbIsFilenameFormatEnabled != null)
			{
				return (bool)nbIsFilenameFormatEnabled;
			}

			// a module only in the registry gets what the family config gives for an absent value
			CModuleConfig module = findModuleConfig(a_strModuleFullKey);
			// With no per-user value and no configured module, the feature counts as disabled.
			return module != null && module.isFilenameFormatEnabled;
		}

		/// <summary>
		/// The installed program version of a module (a packed number such as "1020034"): from the family
		/// config, else the HKLM module key's "Version" value; null when neither has one.
		/// </summary>
		public static string getModuleVersion(string a_strModuleFullKey)
		{
			CModuleConfig module = findModuleConfig(a_strModuleFullKey);
			// The HKLM wrapper is asked only when the configuration lacks the module, and this
			// holds in nightly builds as well, unlike the lookups above that throw there.
			return module != null ? module.version : m_LocalMachineTrovisRegistry.readModuleVersion(a_strModuleFullKey);
		}

		/// <summary>The family config's entry of a module, null for a module it doesn't list.</summary>
		private static CModuleConfig findModuleConfig(string a_strModuleFullKey)
		{
			CFamilyConfig family;
			CModuleConfig module;
			// TryGetValue on both levels returns null instead of throwing for unknown keys. The &&
			// short-circuit reads module only after both lookups succeed, which also satisfies
			// definite assignment.
			return CFamilyConfig.families.TryGetValue(a_strModuleFullKey.Split('\\')[0], out family) && family.modules.TryGetValue(a_strModuleFullKey, out module) ? module : null;
		}

		public static void setFilenameFormatEnabled(string a_strModuleFullKey, bool a_bEnabled)
		{
			// Writes touch only the current-user layer and take effect through
			// isFilenameFormatEnabled without changing the configuration.
			m_CurrentUserTrovisRegistry.writeFilenameFormatEnabled(a_strModuleFullKey, a_bEnabled);
		}

		#endregion  ***********************************************************************************
	}
}
