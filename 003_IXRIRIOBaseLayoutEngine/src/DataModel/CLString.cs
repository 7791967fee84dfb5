using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// A text as a layout table holds it: either plain text or "$key" for a language text. The raw
    /// form is what is saved; value gives the text in the current language.
    /// </summary>
    public class CLString
    {
        private CWPFLanguageResourceManager m_rm;

        public string rawValue { get; private set; }

        public CLString(string a_strRawValue, CWPFLanguageResourceManager a_rm)
        {
            rawValue = a_strRawValue ?? "";
            m_rm = a_rm;
        }

        public string value
        {
            get { return (rawValue.StartsWith("$") && m_rm != null) ? m_rm.getString(rawValue.Substring(1)) : rawValue; }
        }

        public override string ToString()
        {
            return value;
        }
    }
}
