using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace IXRIRIO.TrovisView4SettingsManager
{
	/// <summary>
	/// The built-in list of module families and their modules, read once from TV4Families.xml beside
	/// this assembly. A module's full key is "family\module"; its directory is taken relative to the
	/// file. Registry entries (HKCU, HKLM) are merged in by CSettingsManager.
	/// </summary>
	public class CFamilyConfig
	{
		internal const string CONFIG_FILE = "TV4Families.xml";

		private static Dictionary<string, CFamilyConfig> s_families;
		private readonly XElement m_element;

		public static Dictionary<string, CFamilyConfig> families
		{
			get
			{
				if (s_families == null)
				{
					// Filled before it is published, so a caller on another thread never sees it half read.
					Dictionary<string, CFamilyConfig> families = new Dictionary<string, CFamilyConfig>();
					XElement root = configRoot;
					if (root != null)
					{
						foreach (XElement family in root.Elements("family"))
						{
							families[(string)family.Attribute("name")] = new CFamilyConfig(family);
						}
					}
					s_families = families;
				}
				return s_families;
			}
		}

		internal static string configDirectory
		{
			get { return Path.GetDirectoryName(new Uri(typeof(CFamilyConfig).Assembly.CodeBase).LocalPath); }
		}

		internal static XElement configRoot
		{
			get
			{
				string strFile = Path.Combine(configDirectory, CONFIG_FILE);
				return File.Exists(strFile) ? XDocument.Load(strFile).Root : null;
			}
		}

		private CFamilyConfig(XElement a_element)
		{
			m_element = a_element;
			name = (string)a_element.Attribute("name");
			usesLocalPathConfig = (bool?)a_element.Attribute("usesLocalPathConfig") ?? false;
			modules = a_element.Elements("module").ToDictionary(m => name + "\\" + (string)m.Attribute("key"), m => new CModuleConfig(m));
		}

		public string name { get; private set; }

		public bool usesLocalPathConfig { get; private set; }

		public Dictionary<string, CModuleConfig> modules { get; private set; }

		public IEnumerable<string> moduleFullKeys
		{
			get { return modules.Keys; }
		}

		public string getDirectory(string a_strModuleKey)
		{
			return Path.GetFullPath(Path.Combine(configDirectory, modules[name + "\\" + a_strModuleKey].directory));
		}

		public string getDatabaseName(string a_strModuleKey)
		{
			return modules[name + "\\" + a_strModuleKey].database;
		}

		/// <summary>The family's name in the given language (ISO 639-2, e.g. "ger"), else the English one, else its key.</summary>
		public string getTranslatedFamilyName(string a_strLanguage)
		{
			XElement text = m_element.Elements("name").FirstOrDefault(e => (string)e.Attribute("lang") == a_strLanguage)
			             ?? m_element.Elements("name").FirstOrDefault(e => (string)e.Attribute("lang") == "eng");
			return text != null ? text.Value : name;
		}
	}

	/// <summary>One module of a family as TV4Families.xml describes it.</summary>
	public class CModuleConfig
	{
		private readonly XElement m_element;

		internal CModuleConfig(XElement a_element)
		{
			m_element = a_element;
		}

		internal XElement element
		{
			get { return m_element; }
		}

		public string directory
		{
			get { return (string)m_element.Attribute("directory"); }
		}

		public string database
		{
			get { return (string)m_element.Attribute("database"); }
		}

		public string version
		{
			get { return (string)m_element.Attribute("version"); }
		}

		public bool usesLocalPathConfig
		{
			get { return (bool?)m_element.Attribute("usesLocalPathConfig") ?? false; }
		}

		public bool isFilenameFormatEnabled
		{
			get { return (bool?)m_element.Attribute("filenameFormatEnabled") ?? false; }
		}

		public string getFilenameFormatString(string a_strVersion)
		{
			return (string)m_element.Attribute("filenameFormat") ?? "";
		}

		/// <summary>The built-in password of a user level, null when the file names none.</summary>
		public string getUserLevelPassword(int a_nUserLevel)
		{
			return (string)m_element.Attribute("level" + a_nUserLevel + "Password");
		}
	}

	/// <summary>The add-ons TV4Families.xml lists: those under the root load for every module, those under a module for it alone.</summary>
	public static class CApplicationConfig
	{
		public static List<TAddOnDesc> getInstalledAddOns(string a_strModuleFullKey)
		{
			List<TAddOnDesc> addOns = new List<TAddOnDesc>();
			XElement root = CFamilyConfig.configRoot;
			if (root == null)
			{
				return addOns;
			}
			IEnumerable<XElement> elements = root.Elements("addOn");
			CFamilyConfig family;
			CModuleConfig module;
			if (CFamilyConfig.families.TryGetValue(a_strModuleFullKey.Split('\\')[0], out family) && family.modules.TryGetValue(a_strModuleFullKey, out module))
			{
				elements = elements.Concat(module.element.Elements("addOn"));
			}
			foreach (XElement e in elements)
			{
				addOns.Add(new TAddOnDesc
				{
					assembly = (string)e.Attribute("assembly"),
					type = (string)e.Attribute("type"),
					versionFilter = (string)e.Attribute("versionFilter"),
					userLevelFilter = (string)e.Attribute("userLevelFilter"),
					registryName = (string)e.Attribute("registryName")
				});
			}
			return addOns;
		}
	}
}
