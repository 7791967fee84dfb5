/*
 * Renames a layout table: the caller sets layoutTable and getTableByNameCallback before showing
 * the dialog, and OK writes the name and sets DialogResult only if the check passes.
 */
using System;
using System.Windows;
using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.TWizard.Editor
{
    /// <summary>Renames a layout table; a name another table has already is refused.</summary>
    public partial class CRenameDlg : Window
    {
        private CLayoutTable m_layoutTable;

        public Func<string, CLayoutTable> getTableByNameCallback { get; set; }

        public CLayoutTable layoutTable
        {
            get { return m_layoutTable; }
            // Copies the current name into the text box; value must not be null.
            set { m_layoutTable = value; m_ctrlNameTextBox.Text = value.name; }
        }

        public CRenameDlg()
        {
            InitializeComponent();
        }

        private void m_ctrlOKButton_Click(object sender, RoutedEventArgs e)
        {
            string strName = m_ctrlNameTextBox.Text.Trim();
            CLayoutTable other = getTableByNameCallback(strName);
            // The table may keep its own name, since a match on itself is allowed; "  Page1 " is
            // saved as "Page1".
            if (strName.Length == 0 || (other != null && other != m_layoutTable))
            {
                m_ctrlErrorText.Text = "Der Name ist leer oder vergeben.";
                return;
            }
            m_layoutTable.name = strName;
            // Setting DialogResult closes a window shown with ShowDialog.
            DialogResult = true;
        }
    }
}
