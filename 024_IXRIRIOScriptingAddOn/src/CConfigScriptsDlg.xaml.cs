/*
 * Edits the script list passed in, in a modal window. Adds, removals and browsed filenames change
 * the caller's list directly, so the menu item and toolbar that share it see each edit at once,
 * with no OK or Cancel step. Each row's buttons and text box find their entry through the Tag of
 * the control that raised the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.CommonWPFControls;
using System.Diagnostics;
using Microsoft.Win32;

namespace IXRIRIO.ScriptingAddOn
{
  /// <summary>
  /// Interaction logic for CConfigScriptsDlg.xaml
  /// </summary>
  public partial class CConfigScriptsDlg : Window
  {
    public IList<CScriptFileDesc> menuScriptNames { get; private set; }

    public CConfigScriptsDlg(IList<CScriptFileDesc> a_menuScriptNames)
    {
      menuScriptNames = a_menuScriptNames;
      DataContext = this;
      InitializeComponent();
    }

    private void m_ctrlAddFile_Click(object sender, RoutedEventArgs e)
    {
      menuScriptNames.Add(new CScriptFileDesc());
    }

    private void m_ctrlRemoveFile_Click(object sender, RoutedEventArgs e)
    {
      // With no row selected, SelectedIndex is -1, so nothing is removed.
      if (m_ctrlListBox.SelectedIndex >= 0)
        menuScriptNames.RemoveAt(m_ctrlListBox.SelectedIndex);
    }

    private void BrowseButton_Click(object sender, RoutedEventArgs e)
    {
      CScriptFileDesc scriptFileDesc = (CScriptFileDesc)((Button)sender).Tag;
      // The browse result is written back through the filename setter, which raises change notices
      // so the row's bound text and name refresh.
      scriptFileDesc.filename = browseDlg(scriptFileDesc.filename);
    }

    private string browseDlg(string a_strPath)
    {
      OpenFileDialog openFileDialog = new OpenFileDialog();
      openFileDialog.Filter = "Python-Script(*.py)|*.py";
      openFileDialog.CheckFileExists = true;
      openFileDialog.FileName = a_strPath;
      // ShowDialog returns a nullable bool; a cancelled dialog gives false or null, and the
      // previous path comes back unchanged.
      if (openFileDialog.ShowDialog() == true)
        return openFileDialog.FileName;
      else
        return a_strPath;
    }

    private void TextBox_GotFocus(object sender, RoutedEventArgs e)
    {
      // Focusing a row's text box selects that row, so Remove acts on the row being edited.
      CScriptFileDesc scriptFileDesc = ((TextBox)sender).Tag as CScriptFileDesc;
      m_ctrlListBox.SelectedItem = scriptFileDesc;
    }

    private void EditButton_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        CScriptFileDesc scriptFileDesc = ((Button)sender).Tag as CScriptFileDesc;
        // An empty filename returns here, so no file is created or started.
        if (String.IsNullOrEmpty(scriptFileDesc.filename))
          return;
        // A missing file is first created empty and its writer closed, so Process.Start gets a
        // file that exists.
        if (!System.IO.File.Exists(scriptFileDesc.filename))
          System.IO.File.CreateText(scriptFileDesc.filename).Close();
        Process.Start(scriptFileDesc.filename);
      }
      catch (Exception ex)
      {
        // Errors from creating or starting the file are shown in a dialog instead of being thrown
        // to the caller.
        CHandledExceptionDlg.show(ex);
      }
    }
  }
}
