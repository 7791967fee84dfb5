/*
 * Edits a wizard's main table: init binds its entries to the item list, pages offers the model's
 * page tables for choosing the start page, and a language-text button swaps in a token picked from
 * the model's texts. Call init before using pages or the button.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard.Editor
{
    /// <summary>
    /// The editor's settings of _MAIN: texts and numbers edited in place, language texts chosen
    /// from the definition's texts, the start page from the pages.
    /// </summary>
    public partial class CEditMainTableUserControl : UserControl
    {
        private CMainTable m_mainTable;

        public CEditMainTableUserControl()
        {
            InitializeComponent();
        }

        public void init(CMainTable a_mainTable)
        {
            m_mainTable = a_mainTable;
            m_ctrlEntries.ItemsSource = a_mainTable.mainTableEntries;
        }

        public IList<CPageTable> pages
        {
            // Null before init; each read builds a fresh list from the model's layout tables, so
            // pages added since show up.
            get { return m_mainTable == null ? null : m_mainTable.dataModel.layoutTables.OfType<CPageTable>().ToList(); }
        }

        private void LanguageStringButton_Click(object sender, RoutedEventArgs e)
        {
            CLanguageStringMainTableEntry entry = (CLanguageStringMainTableEntry)((Button)sender).DataContext;
            CEditLStringTokenDlg dlg = new CEditLStringTokenDlg(m_mainTable.dataModel.rm) { Owner = Window.GetWindow(this) };
            // A cancelled dialog leaves the entry unchanged; a chosen token is stored with a
            // leading "$" and the model's resource manager.
            if (dlg.ShowDialog() == true)
                entry.entryValue = new CLString("$" + dlg.token, m_mainTable.dataModel.rm);
        }
    }
}
