/*
 * Reads module installation data from the local machine registry hive, under a Modules key
 * organised as family subkeys that contain module subkeys. getRegistryKey opens that key only as
 * asked and never creates it, and each reader returns null when the key is absent. Callers can
 * list families or family\module paths, then pass such a path to the per-module readers for
 * directory, database name, version or translated family name.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXRIRIO.TrovisView4SettingsManager
{
	class CLocalMachineTrovisRegistry
	{
		/// <summary>
		/// Unlike the current-user path, this path has no nightly variant.
		/// </summary>
		private const string LOCAL_MACHINE_TROVIS_MODULES_REGISTRY = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules";


		public string[] installedModulesKeys
		{
			get { return readInstalledModulesKeys(); }
		}

		public string[] installedFamilies
		{
			get { return readInstalledFamilies(); }
		}

		//****************************************************************************************************

		private static RegistryKey getRegistryKey(TLocalMachineTrovisRegistryKeys a_RegistryKeyPath, bool a_bOpenWriteable)
		{
			string szKeyPath = null;

			if (a_RegistryKeyPath == TLocalMachineTrovisRegistryKeys.Modules)
			{
				szKeyPath = LOCAL_MACHINE_TROVIS_MODULES_REGISTRY;
			}

			// OpenSubKey returns null for a missing key; nothing is created in the machine hive.
			return Registry.LocalMachine.OpenSubKey(szKeyPath, a_bOpenWriteable);
		}

		//************************************************************************************

		private string[] readInstalledFamilies()
		{
			RegistryKey ModulesKey = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
			if (ModulesKey != null)
			{
				// Only the first level is listed, which gives the family names without their
				// modules.
				string[] InstalledFamiliesKey = ModulesKey.GetSubKeyNames();
				ModulesKey.Close();
				return InstalledFamiliesKey;
			}
			return null;
		}
		//************************************************************************************
		private string[] readInstalledModulesKeys()
		{
			RegistryKey ModulesKey = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
			if (ModulesKey != null)
			{
				string[] InstalledFamiliesKeys = ModulesKey.GetSubKeyNames();

				List<string> moduleVersionKeys = new List<string>();
				// Flattens two levels into relative paths, e.g. family A with modules X and Y
				// yields A\X and A\Y; these are paths that the module readers can open.
				foreach (string szFamilyKey in InstalledFamiliesKeys)
				{
					RegistryKey _modulesKeys = ModulesKey.OpenSubKey(szFamilyKey);
					// A family that cannot be opened is skipped, so the result can be shorter than
					// the full tree.
					if (_modulesKeys != null)
					{
						foreach (string szModuleKey in _modulesKeys.GetSubKeyNames())
						{
							moduleVersionKeys.Add(szFamilyKey + "\\" + szModuleKey);
						}
						_modulesKeys.Close();
					}
				}

				ModulesKey.Close();
				return moduleVersionKeys.ToArray();
			}
			return null;
		}

		//************************************************************************************

		internal string readModuleDirectory(string a_strModuleKey)
		{
			RegistryKey ModulesKey = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
			if (ModulesKey != null)
			{
				try
				{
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
			RegistryKey ModulesKey = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
			if (ModulesKey != null)
			{
				try
				{
					RegistryKey _key = ModulesKey.OpenSubKey(a_strModuleKey);
					// A missing module subkey leaves _key null, so GetValue throws and the catch
					// below returns null.
					object objectValueDatabase = _key.GetValue("Database");
					ModulesKey.Close();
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

		internal string readTranslatedFamilyName(string a_strFamily, string a_strLanguage)
		{
			RegistryKey ModulesKey = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
			if (ModulesKey != null)
			{
				try
				{
					RegistryKey _key = ModulesKey.OpenSubKey(a_strFamily);

					if (_key != null)
					{
						// Tries the language-specific value first, e.g. deu reads Family_deu, then
						// falls back to Family_eng; the result is null when neither exists.
						var objectTranslatedFamilyName = _key.GetValue("Family_" + a_strLanguage);
						if (objectTranslatedFamilyName != null)
							return objectTranslatedFamilyName.ToString();
						objectTranslatedFamilyName = _key.GetValue("Family_eng");
						if (objectTranslatedFamilyName != null)
							return objectTranslatedFamilyName.ToString();

						_key.Close();
					}


					ModulesKey.Close();
				}
				catch (NullReferenceException)
				{
					return null;
				}
			}
			return null;
		}

		internal string readModuleVersion(string a_strModuleKey)
		{
			RegistryKey ModulesKey = getRegistryKey(TLocalMachineTrovisRegistryKeys.Modules, false);
			// The null-conditional chain returns null when the Modules key, the module subkey or
			// the Version value is missing.
			RegistryKey _key = ModulesKey?.OpenSubKey(a_strModuleKey);
			object objectValueVersion = _key?.GetValue("Version");
			_key?.Close();
			ModulesKey?.Close();
			return objectValueVersion?.ToString();
		}

		//************************************************************************************

	}
}
