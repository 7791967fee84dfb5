using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace IXRIRIO.BaseResourceManager
{
	/// <summary>
	/// Texts by key in several languages, read from a language file:
	/// &lt;languages&gt;&lt;language id="eng"&gt;&lt;text key="strX"&gt;...&lt;/text&gt;...&lt;/language&gt;...&lt;/languages&gt;
	/// Languages are three-letter ISO names ("eng", "deu"); the first in the file is the
	/// default. A key missing in the current language is taken from the default one, and a key
	/// missing there too is returned as it is.
	/// </summary>
	public class CBaseLanguageResourceManager
	{
		private Dictionary<string, Dictionary<string, string>> m_texts = new Dictionary<string, Dictionary<string, string>>();
		private string m_strDefaultLanguage = null;
		private string m_strLanguage = null;

		public CBaseLanguageResourceManager()
		{
		}

		public CBaseLanguageResourceManager(string a_strXMLFile)
		{
			loadFromXMLFile(a_strXMLFile);
		}

		/// <summary>
		/// A relative name that is not found from the current directory is looked for beside
		/// this assembly, where the build puts the language files.
		/// </summary>
		public void loadFromXMLFile(string a_strXMLFile)
		{
			string strPath = a_strXMLFile;
			if (!File.Exists(strPath) && !Path.IsPathRooted(strPath))
			{
				strPath = Path.Combine(Path.GetDirectoryName(typeof(CBaseLanguageResourceManager).Assembly.Location), a_strXMLFile);
			}
			XmlDocument doc = new XmlDocument();
			doc.Load(strPath);
			m_texts.Clear();
			m_strDefaultLanguage = null;
			foreach (XmlElement language in doc.DocumentElement.SelectNodes("language"))
			{
				string strId = language.GetAttribute("id");
				Dictionary<string, string> texts = new Dictionary<string, string>();
				foreach (XmlElement text in language.SelectNodes("text"))
				{
					texts[text.GetAttribute("key")] = text.InnerText;
				}
				m_texts[strId] = texts;
				if (m_strDefaultLanguage == null)
				{
					m_strDefaultLanguage = strId;
				}
			}
			if (m_strLanguage == null)
			{
				m_strLanguage = m_strDefaultLanguage;
			}
		}

		public virtual void setLanguage(string a_strLanguage)
		{
			m_strLanguage = a_strLanguage;
		}

		public string getLanguage()
		{
			return m_strLanguage;
		}

		public string currentLanguage
		{
			get { return getLanguage(); }
		}

		public virtual string getString(string a_strKey)
		{
			Dictionary<string, string> texts;
			string strText;
			if (m_strLanguage != null && m_texts.TryGetValue(m_strLanguage, out texts) && texts.TryGetValue(a_strKey, out strText))
			{
				return strText;
			}
			if (m_strDefaultLanguage != null && m_texts[m_strDefaultLanguage].TryGetValue(a_strKey, out strText))
			{
				return strText;
			}
			return a_strKey;
		}

		/// <summary>
		/// The languages of the file that name a known culture.
		/// </summary>
		public IEnumerable<CultureInfo> getAvailableLanguages()
		{
			CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.NeutralCultures);
			return m_texts.Keys.Select(id => cultures.FirstOrDefault(c => c.ThreeLetterISOLanguageName == id)).Where(c => c != null).ToList();
		}
	}
}
