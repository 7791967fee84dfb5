/*
 * Reads and writes per-user application settings in the current user's registry hive. Language and
 * last-used module live under a Settings key, and per-module passwords and filename-format options
 * live under a Modules key with one subkey per module. Each accessor asks getRegistryKey for the
 * base key, which is created if it is missing, then reads or writes one named value. The
 * properties go to the registry on every get and set, so the class caches no state. Module subkeys
 * are created on write, and a read of a module that was never written returns null.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace IXRIRIO.TrovisView4SettingsManager
{
	class CCurrentUserTrovisRegistry
	{
		/// <summary>
		/// Both paths share one application folder; getRegistryKey rewrites that folder name for
		/// nightly builds, so the two base keys always stay siblings.
		/// </summary>
		private const string CURRENT_USER_TROVIS_SETTINGS_REGISTRY = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Settings";
		private const string CURRENT_USER_TROVIS_MODULES_REGISTRY = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules";

		/// <summary>
		/// Reading returns null until a value has been written, because a missing Settings key is
		/// created empty rather than reported as absent.
		/// </summary>
		public string languageDefault
		{
			get { return readLanguageDefault(); }
			set { writeLanguageDefault(value); }
		}

		public string lastUsedModule
		{
			get { return readLastUsedModule(); }
			set { writeLastUsedModule(value); }
		}

		//****************************************************************************************************

		private static RegistryKey getRegistryKey(TCurrentUserTrovisRegistryKeys a_RegistryKey, bool a_bOpenWriteable)
		{
			// Maps the enum choice to a path relative to the current user hive; the two ifs are
			// independent, so only the matching one sets szKeyPath.
			RegistryKey registryKey = Registry.CurrentUser;
			string      szKeyPath  = null;

			if (a_RegistryKey == TCurrentUserTrovisRegistryKeys.Modules)
			{
				szKeyPath = CURRENT_USER_TROVIS_MODULES_REGISTRY;
			}

			if (a_RegistryKey == TCurrentUserTrovisRegistryKeys.Settings)
			{
				szKeyPath = CURRENT_USER_TROVIS_SETTINGS_REGISTRY;
			}

			// In nightly-build app domains, " Nightly" is appended to the product folder name, so
			// nightly and release builds keep separate settings trees.
			if (PureBaseTools.BetaVersionAttribute.isNightlyBuildAppDomain())
			{
				szKeyPath = szKeyPath.Replace("TROVIS-VIEW 4", "TROVIS-VIEW 4 Nightly");
			}


			RegistryKey _registryKey = registryKey.OpenSubKey(szKeyPath, a_bOpenWriteable);
			// A missing key is created rather than returned as null, so read callers get an empty
			// key and see null values instead of a null key.
			if (_registryKey == null)
			{
				_registryKey = registryKey.CreateSubKey(szKeyPath);
			}
			return _registryKey;
		}

		//****************************************************************************************************

		private static void writeLanguageDefault(string a_strLanguage)
		{
			RegistryKey registryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Settings, true);

			registryKey.SetValue("LanguageDefault", a_strLanguage);

			registryKey.Close();
		}

		//****************************************************************************************************

		private static string readLanguageDefault()
		{
			RegistryKey registryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Settings, false);

			var szDefaultLanguage = registryKey.GetValue("LanguageDefault");

			registryKey.Close();

			// The cast gives null when the value is absent; a stored value that is not a string
			// makes the cast throw.
			return (string)szDefaultLanguage;
		}

		//****************************************************************************************************

		private static void writeLastUsedModule(string a_strModule)
		{
			RegistryKey registryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Settings, true);

			registryKey.SetValue("lastUsedModule", a_strModule);

			registryKey.Close();
		}

		//****************************************************************************************************

		private static string readLastUsedModule()
		{
			RegistryKey registryKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Settings, false);

			var szDefaultLanguage = registryKey.GetValue("lastUsedModule");

			registryKey.Close();

			return (string)szDefaultLanguage;
		}


		//************************************************************************************

		internal void writeUserLevelPassword(string a_strModuleRegistryKey, int a_nUserLevel, string a_strPassword)
		{
			RegistryKey ModulesKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, true);
			// The module path is relative to the Modules key and may hold backslashes for nested
			// levels; a missing module subkey is created on first write.
			RegistryKey key = ModulesKey.OpenSubKey(a_strModuleRegistryKey, true);
			if (key == null)
			{
				key = ModulesKey.CreateSubKey(a_strModuleRegistryKey);
			}

			// The value name is "Level" followed by the level number, e.g. level 2 is stored as
			// Level2, so each level keeps its own value under the module.
			key.SetValue("Level" + a_nUserLevel, a_strPassword);

			ModulesKey.Close();
			key.Close();
		}

		//************************************************************************************

		internal string readUserLevelPassword(string a_strModuleRegistryKey, int a_nUserLevel)
		{
			RegistryKey ModulesKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
			RegistryKey key = ModulesKey.OpenSubKey(a_strModuleRegistryKey);
			// Unlike the base key, a missing module subkey is not created on read; the method just
			// returns null.
			if (key == null)
			{
				ModulesKey.Close();
				return null;
			}

			object oUserLevelPassword = key.GetValue("Level" + a_nUserLevel);
			if (oUserLevelPassword == null)
			{
				ModulesKey.Close();
				key.Close();
				return null;
			}

			ModulesKey.Close();
			key.Close();

			// ToString returns the stored value as text, whatever registry type it was written
			// with.
			return oUserLevelPassword.ToString();
		}


		//************************************************************************************

		// Returns null if this version is not a key in strFilenameFormat,
		// else returns the stored filename format string.
		//
		internal string readFilenameFormatString(string a_strModuleRegistryKey, string a_strVersion)
		{
			RegistryKey ModulesKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
			RegistryKey key = ModulesKey.OpenSubKey(a_strModuleRegistryKey);
			if (key == null)
			{
				ModulesKey.Close();
				return null;
			}

			// The version string is appended verbatim, e.g. version 3.1 reads
			// strFilenameFormat_V3.1, so each module version keeps its own format.
			object oFilenameFormat = key.GetValue("strFilenameFormat_V" + a_strVersion);
			if (oFilenameFormat == null)
			{
				ModulesKey.Close();
				key.Close();
				return null;
			}

			ModulesKey.Close();
			key.Close();

			return oFilenameFormat.ToString();
		}

		//************************************************************************************


		internal void writeFilenameFormatString(string a_strModuleRegistryKey, string a_strVersion, string a_strFilenameFormat)
		{
			RegistryKey ModulesKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, true);
			RegistryKey key = ModulesKey.OpenSubKey(a_strModuleRegistryKey, true);
			if (key == null)
			{
				key = ModulesKey.CreateSubKey(a_strModuleRegistryKey);
			}

			key.SetValue("strFilenameFormat_V" + a_strVersion, a_strFilenameFormat);

			ModulesKey.Close();
			key.Close();
		}

		//************************************************************************************


		// Returns null if this module is not a key in "enableFilenameFormat",
		// else returns the stored setting.
		//
		internal bool? readFilenameFormatEnabled(string a_strModuleRegistryKey)
		{
			RegistryKey ModulesKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
			RegistryKey key = ModulesKey.OpenSubKey(a_strModuleRegistryKey);
			if (key == null)
			{
				ModulesKey.Close();
				return null;
			}

			// Tri-state result: null means not configured, otherwise any nonzero value means
			// enabled.
			object oEnableFilenameFormat = key.GetValue("enableFilenameFormat");
			if (oEnableFilenameFormat == null)
			{
				ModulesKey.Close();
				key.Close();
				return null;
			}

			ModulesKey.Close();
			key.Close();

			// The unboxing cast expects the 32-bit integer that writeFilenameFormatEnabled stores.
			return ((Int32) oEnableFilenameFormat != 0);
		}

		//************************************************************************************

		internal void writeFilenameFormatEnabled(string a_strModuleRegistryKey, bool a_bEnabled)
		{
			RegistryKey ModulesKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, true);
			RegistryKey key = ModulesKey.OpenSubKey(a_strModuleRegistryKey, true);
			if (key == null)
			{
				key = ModulesKey.CreateSubKey(a_strModuleRegistryKey);
			}

			// The flag is stored as an Int32 of 1 or 0, so the registry holds a DWORD that the
			// reader can unbox.
			Int32 nEnabled = 0;
			if (a_bEnabled)
			{
				nEnabled = 1;
			}
			key.SetValue("enableFilenameFormat", nEnabled);

			ModulesKey.Close();
			key.Close();
		}

		//************************************************************************************

		internal string readModuleDirectory(string a_strModuleKey)
		{
			RegistryKey ModulesKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
			if (ModulesKey != null)
			{
				try
				{
					// The module key is opened relative to the Modules key, and a missing subkey
					// gives a null result.
					RegistryKey _key = ModulesKey.OpenSubKey(a_strModuleKey);
					if (_key == null)
					{
						return null;
					}
					var objectValueDirectory = _key.GetValue("Directory");
					ModulesKey.Close();
					_key.Close();
					return (string)objectValueDirectory;
				}
				catch (NullReferenceException)
				{
					return null;
				}
			}
			return null;
		}

		//************************************************************************************

		internal string readModuleDatabaseName(string a_strModuleKey)
		{
			// Same lookup as readModuleDirectory, but it reads the Database value instead.
			RegistryKey modulesKey = getRegistryKey(TCurrentUserTrovisRegistryKeys.Modules, false);
			if (modulesKey != null)
			{
				try
				{
					RegistryKey _key = modulesKey.OpenSubKey(a_strModuleKey);
					if (_key == null)
					{
						return null;
					}
					var objectValueDatabase = _key.GetValue("Database");
					modulesKey.Close();
					_key.Close();
					return (string)objectValueDatabase;
				}
				catch (NullReferenceException)
				{
					return null;
				}
			}
			return null;
		}
		//************************************************************************************


	}
}
