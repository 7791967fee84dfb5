/*
 * Lets the user pick a language-string token. The constructor lists every description from the
 * resource manager except those starting with "$$", and choosing a row copies that token into the
 * text box, whose text the caller reads back through token.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using IXRIRIO.CommonWPFControls;


namespace IXRIRIO.TWizard.Editor
{
    public partial class CEditLStringTokenDlg : Window
    {
        private List<CLangTableEntry> m_entries;
        public CEditLStringTokenDlg(CWPFLanguageResourceManager a_rm)
        {
            m_entries = new List<CLangTableEntry>();
            foreach (var desc in a_rm.getAllDescs())
            {
                if (!desc.StartsWith("$$"))
                {
                    m_entries.Add(new CLangTableEntry() { rm = a_rm, token = desc});
                }
            }
            InitializeComponent();
        }

        public IList<CLangTableEntry> entries { get {  return m_entries; } }

        public String token { get { return m_ctrlTokenTextBox.Text; } }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, the text box keeps whatever token it already holds.
            if(m_ctrlListView.SelectedItem == null) return;

            m_ctrlTokenTextBox.Text = ((CLangTableEntry)m_ctrlListView.SelectedItem).token;
        }
    }
}
