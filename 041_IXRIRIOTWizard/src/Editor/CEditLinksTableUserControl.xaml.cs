/*
 * Editor panel for the links table: init binds the grid to the table's links collection and builds
 * a resolver over the database and that same table. The buttons and the selection handler then
 * change and read that collection directly, so init must run before any of them fires.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TWizard.DataModel;

namespace IXRIRIO.TWizard.Editor
{
    /// <summary>The editor's _LINKS table: add, delete and edit links; the selected link's parameter is shown below.</summary>
    public partial class CEditLinksTableUserControl : UserControl
    {
        private CLinksTable m_linksTable;
        private CTWizardLinkResolver m_resolver;

        public CEditLinksTableUserControl()
        {
            InitializeComponent();
        }

        public void init(CLinksTable a_linksTable, IBaseDatabase a_database)
        {
            m_linksTable = a_linksTable;
            m_resolver = new CTWizardLinkResolver(a_database, a_linksTable);
            m_ctrlLinksGrid.ItemsSource = a_linksTable.links;
        }

        private void m_ctrlAddButton_Click(object sender, RoutedEventArgs e)
        {
            // Appends underscores until the name is free in linksDict: with LINK and LINK_ taken,
            // the result is LINK__.
            string strName = "LINK";
            while (m_linksTable.linksDict.ContainsKey(strName))
                strName += "_";
            // Each new link starts as "&T0".
            m_linksTable.links.Add(new CLinksTableEntry() { symbolicName = strName, link = new CTroDBLink() { rawLink = "&T0" } });
        }

        private void m_ctrlDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            CLinksTableEntry entry = m_ctrlLinksGrid.SelectedItem as CLinksTableEntry;
            // Nothing happens when no row is selected.
            if (entry != null)
                m_linksTable.links.Remove(entry);
        }

        private void m_ctrlLinksGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CLinksTableEntry entry = m_ctrlLinksGrid.SelectedItem as CLinksTableEntry;
            // The text is cleared when nothing is selected or the resolver finds no parameter for
            // the raw link.
            IBaseParameter parameter = entry == null ? null : m_resolver.getParameter(entry.link.rawLink);
            m_ctrlLinkInfo.Text = parameter == null ? "" : parameter.name + " = " + parameter.Value;
        }
    }
}
