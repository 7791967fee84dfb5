/*
 * Lets the user pick XML files in a standard open-file dialog and leaves the chosen full paths in
 * the Tag of the button that was clicked. The add handler allows several files and the edit
 * handler only one. Both store a string array of paths, or null when the dialog is cancelled or
 * closed, so the Tag always reflects only the most recent dialog.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOn.TestControlCreation.View
    {
    /// <summary>
    /// Interaction logic for CTestControlListView.xaml
    /// </summary>
    public partial class CTestControlListView : UserControl
        {
        public CTestControlListView()
            {
            InitializeComponent();
            }

        private void m_ctrlAddTestButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
            {
            // The handler works on whichever button raised the event, so one method can serve more
            // than one button.
            Button l_ctrlClicked = a_sender as Button;

            try
                {
                OpenFileDialog l_ctrlOpenFileDialog = new OpenFileDialog();
                l_ctrlOpenFileDialog.Filter = "XML Files|*.xml";
                // Several files may be chosen at once, and every chosen path ends up in the Tag.
                l_ctrlOpenFileDialog.Multiselect = true;

                // Call the ShowDialog method to show the dialog box.
                bool? l_bDialogResult = l_ctrlOpenFileDialog.ShowDialog();

                // Process input if the user clicked OK.
                if (l_bDialogResult == true)
                    {
                    l_ctrlClicked.Tag = l_ctrlOpenFileDialog.FileNames;
                    }
                else
                    {
                    // Clearing the Tag on cancel keeps paths from an earlier pick from being read
                    // again.
                    l_ctrlClicked.Tag = null;
                    }
                }
            catch
                {
                throw new Exception();
                }
            }

        private void m_ctrlEditTestButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
            {
            Button l_ctrlClicked = a_sender as Button;

            try
                {
                OpenFileDialog l_ctrlOpenFileDialog = new OpenFileDialog();
                l_ctrlOpenFileDialog.Filter = "XML Files|*.xml";
                // Only one file may be picked, but FileNames is still stored, so the Tag holds a
                // one-element string array, the same type the add handler stores.
                l_ctrlOpenFileDialog.Multiselect = false;

                // Call the ShowDialog method to show the dialog box.
                bool? l_bDialogResult = l_ctrlOpenFileDialog.ShowDialog();

                // Process input if the user clicked OK.
                if (l_bDialogResult == true)
                    {
                    l_ctrlClicked.Tag = l_ctrlOpenFileDialog.FileNames;
                    }
                else
                    {
                    l_ctrlClicked.Tag = null;
                    }
                }
            catch
                {
                throw new Exception();
                }
            }
        }
    }
