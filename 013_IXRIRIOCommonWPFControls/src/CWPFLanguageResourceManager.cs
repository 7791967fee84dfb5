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

        public CWPFLanguageResourceManager(string a_strXMLFile)
            : base(a_strXMLFile)
        {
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
