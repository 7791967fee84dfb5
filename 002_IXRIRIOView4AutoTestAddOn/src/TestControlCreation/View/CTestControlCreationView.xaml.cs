/*
 * Code-behind for the view with two button handlers that pick a test-control XML path through a
 * file dialog. Both handlers store in the path text block's Tag a KeyValuePair. Its Key tells
 * whether the dialog was confirmed and its Value holds the dialog's file name. Only a confirmed
 * dialog also changes the visible Text. Save As fills in the file name from the first child of the
 * view model in DataContext. Any exception in either handler is replaced by a new plain Exception.
 */
using Microsoft.Win32;

using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.View4.AutoTestAddOn.TestControlCreation.ViewModel;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOn.TestControlCreation.Model;
using System;

namespace IXRIRIO.View4.AutoTestAddOn.TestControlCreation.View
{
  /// <summary>
  /// Interaction logic for CTestControlCreationView.xaml
  /// </summary>
  public partial class CTestControlCreationView : UserControl
  {
    public CTestControlCreationView()
    {
      InitializeComponent();
    }

    private void m_ctrlLoadFileButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
    {
      try
      {
        OpenFileDialog ofDialog = new OpenFileDialog();
        ofDialog.Filter = "XML Files|*.xml";
        // ShowDialog returns a nullable bool, and only true counts as confirmed; false and null
        // both take the else branch.
        bool? bInput = ofDialog.ShowDialog();
        if (bInput == true)
        {
          m_ctrlTestControlPathTextBlock.Text = ofDialog.FileName;
          m_ctrlTestControlPathTextBlock.Tag = new KeyValuePair<bool, string>(true, ofDialog.FileName);
        }
        else
        {
          // On cancel the visible Text is left as it was, but the Tag's Key is false, so code
          // reading the Tag can tell that nothing was chosen.
          m_ctrlTestControlPathTextBlock.Tag = new KeyValuePair<bool, string>(false, ofDialog.FileName);
        }
      }
      catch
      {
        throw new Exception();
      }
    }

    private void m_ctrlSaveAsFileButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
    {

      try
      {
        CTestControlViewModel viewModel = this.DataContext as CTestControlViewModel;
        string strTestControlName = string.Empty;

        if(viewModel != null)
        {
          // Needs children to hold at least one entry that is a CTestControlViewModel; otherwise
          // the index or the cast throws. If DataContext is not a CTestControlViewModel, the
          // suggested name stays empty.
          strTestControlName = ((CTestControlViewModel)viewModel.children[0]).name;            
        }
       
        SaveFileDialog saveFileDialog = new SaveFileDialog() { Filter = "XML Files|*.xml", FileName = strTestControlName };
        bool? bInput = saveFileDialog.ShowDialog();
        if (bInput == true)
        {
          m_ctrlTestControlPathTextBlock.Text = saveFileDialog.FileName;
          m_ctrlTestControlPathTextBlock.Tag = new KeyValuePair<bool, string>(true, saveFileDialog.FileName);
        }
        else
        {
          m_ctrlTestControlPathTextBlock.Tag = new KeyValuePair<bool, string>(false, saveFileDialog.FileName);
        }
      }
      catch
      {
        throw new Exception();
      }
    }
  }
}
