/*
 * Chooses the template for a main-table row from the item's own type. Language-string and
 * page-link entries get their own templates, and any other item, null included, gets
 * defaultDataTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard.Editor
{
    public class CMainTableValueTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // This tests the item itself, unlike the layout selector, which tests the entry's
            // Value.
            if (item is CLanguageStringMainTableEntry)
            {
                return this.languageStringDataTemplate;
            }
            else if (item is CPageTableLinkMainTableEntry)
            {
                return this.pageLinkDataTemplate;
            }
            else
            {
                return this.defaultDataTemplate;
            }
        }

        public DataTemplate defaultDataTemplate { get; set; }
        public DataTemplate languageStringDataTemplate { get; set; }
        public DataTemplate pageLinkDataTemplate { get; set; }
        

    }
}
