using System.Collections;
using System.Reflection;
using System.Windows;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Language texts for WPF windows: a key "controlName.Property" (for example
    /// "m_ctrlApplyButton.Content") sets that property of the named control.
    /// </summary>
    public class CWPFLanguageResourceManager : CBaseLanguageResourceManager
    {
        private static readonly string[] s_translatedProperties = { "Content", "Header", "Text", "Title", "ToolTip" };

        /// <summary>Texts from a table (e.g. "_Language"): column ID is the key, every other column a language.</summary>
        private IXRIRIO.TurboDataSet.CTurboDataTable m_table;

        public event System.EventHandler languageChangedEvent;

        public CWPFLanguageResourceManager(string a_strXMLFile)
            : base(a_strXMLFile)
        {
        }

        public CWPFLanguageResourceManager(IXRIRIO.TurboDataSet.CTurboDataTable a_table)
        {
            m_table = a_table;
        }

        public override void setLanguage(string a_strLanguage)
        {
            base.setLanguage(a_strLanguage);
            if (languageChangedEvent != null)
                languageChangedEvent(this, System.EventArgs.Empty);
        }

        /// <summary>From a table, the text of the current language, else of its first language column, else the key.</summary>
        public override string getString(string a_strKey)
        {
            if (m_table == null)
                return base.getString(a_strKey);
            int nRow = m_table.findRowIndex("ID", a_strKey);
            if (nRow < 0)
                return a_strKey;
            string strLanguage = getLanguage();
            if (strLanguage != null && m_table.containsColumn(strLanguage) && !string.IsNullOrEmpty(m_table.getItem(strLanguage, nRow)))
                return m_table.getItem(strLanguage, nRow);
            foreach (string strColumn in m_table.columns)
            {
                if (strColumn != "ID" && !string.IsNullOrEmpty(m_table.getItem(strColumn, nRow)))
                    return m_table.getItem(strColumn, nRow);
            }
            return a_strKey;
        }

        /// <summary>The keys of a texts table (its ID column); a manager read from a file lists none.</summary>
        public System.Collections.Generic.IList<string> getAllDescs()
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            for (int nRow = 0; m_table != null && nRow < m_table.rowCount; nRow++)
                result.Add(m_table.getItem("ID", nRow));
            return result;
        }

        /// <summary>Sets every text of the window's named controls that the file has a key for.</summary>
        public void translateControl(DependencyObject a_control)
        {
            FrameworkElement element = a_control as FrameworkElement;
            if (element != null && !string.IsNullOrEmpty(element.Name))
            {
                foreach (string strProperty in s_translatedProperties)
                {
                    string strKey = element.Name + "." + strProperty;
                    string strText = getString(strKey);
                    PropertyInfo property = element.GetType().GetProperty(strProperty);
                    if (strText != strKey && property != null && property.CanWrite)
                        property.SetValue(element, strText, null);
                }
            }
            foreach (object child in (IEnumerable)LogicalTreeHelper.GetChildren(a_control))
            {
                if (child is DependencyObject)
                    translateControl((DependencyObject)child);
            }
        }
    }
}
