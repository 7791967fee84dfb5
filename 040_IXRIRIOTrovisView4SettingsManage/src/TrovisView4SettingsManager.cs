/*
 * Defines two plain data holders: a language entry pairing a code string with an integer level,
 * and an add-on descriptor made of five strings.
 */
namespace IXRIRIO.TrovisView4SettingsManager
{
    public class CLanguageSetting
    {
        private string m_strISO;
        private int m_nLevel;
        public string isoCode
        {
            get { return m_strISO; }
            set { m_strISO = value; }
        }

        public int level
        {
            get { return m_nLevel; }
            set { m_nLevel = value; }
        }

        /// <summary>
        /// Stores both arguments as given, without checking for null or range.
        /// </summary>
        public CLanguageSetting(string a_strLanguageISO, int a_nLevel)
        {
            m_strISO = a_strLanguageISO;
            m_nLevel = a_nLevel;
        }
    }

    /// <summary>
    /// Setters are internal, so only this assembly can fill the fields, and a default instance
    /// leaves all five null.
    /// </summary>
    public struct TAddOnDesc
    {
        public string assembly { get; internal set; }
        public string type { get; internal set; }
        public string versionFilter { get; internal set; }
        public string userLevelFilter { get; internal set; }
        public string registryName { get; internal set; }
    }
}
