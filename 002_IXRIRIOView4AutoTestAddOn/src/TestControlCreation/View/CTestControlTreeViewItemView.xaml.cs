/*
 * Shows an open-file dialog for XML files that allows several files to be chosen. The selected
 * full paths are stored as a string array in the Tag of the add button named in the markup, or
 * null when the dialog is not confirmed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace IXRIRIO.View4.AutoTestAddOn.TestControlCreation.View
{
    /// <summary>
    /// Interaction logic for CTestControlTreeViewItemView.xaml
    /// </summary>
    public partial class CTestControlTreeViewItemView : UserControl
    {
        public CTestControlTreeViewItemView()
        {
            InitializeComponent();
        }

        private void m_ctrlAddTestButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            try
            {
                OpenFileDialog l_ctrlOpenFileDialog = new OpenFileDialog();
                l_ctrlOpenFileDialog.Filter = "XML Files|*.xml";
                l_ctrlOpenFileDialog.Multiselect = true;

                // Call the ShowDialog method to show the dialog box.
                bool? l_bDialogResult = l_ctrlOpenFileDialog.ShowDialog();

                // Process input if the user clicked OK.
                if (l_bDialogResult == true)
                {
                    // Unlike the list view's handler, this one writes to the named
                    // m_ctrlAddTestButton field rather than to the event sender.
                    m_ctrlAddTestButton.Tag = l_ctrlOpenFileDialog.FileNames;
                }
                else
                {
                    m_ctrlAddTestButton.Tag = null;
                }
            }
            catch
            {
                throw new Exception();
            }
        }
    }
}
