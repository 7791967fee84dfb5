/*
 * Toolbar control that lists the shared scripts and runs one when its button is clicked; another
 * button opens the configuration dialog on the same list. db and applicationRemoteControl are
 * assigned by the add-on's setDatabase and stay null until then.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.ScriptingAddOn
{
  /// <summary>
  /// Interaction logic for CScriptToolBarList.xaml
  /// </summary>
  public partial class CScriptToolBarList : UserControl, IAddOnToolBarItem, System.ComponentModel.INotifyPropertyChanged
  {
    internal IBaseDatabase db { get; set; }

    internal IApplicationRemoteControl applicationRemoteControl { get; set; }

    public IList<CScriptFileDesc> menuScriptNames { get; private set; }

    public CScriptToolBarList(IList<CScriptFileDesc> a_menuScriptNames)
	  {
      menuScriptNames = a_menuScriptNames;
      DataContext = this;
      InitializeComponent();
    }

    private void ExecuteScriptButton_Click(object sender, RoutedEventArgs e)
    {
      // Each run button's Tag carries its row's description, and its filename is passed on
      // unchanged, so an empty row's path goes to the executer, which shows the resulting error.
      CScriptFileDesc scriptFileDesc = ((Button)sender).Tag as CScriptFileDesc;
      CPythonScriptExecuter.doWork(db, applicationRemoteControl, scriptFileDesc.filename);
    }

    public string toolBarName
    {
      get { return "m_ctrlScrptingToolBar"; }
    }

    public string toolBarTitle
    {
      get { return "Scripting"; }
    }

    public string nextName
    {
      get { return null; }
    }

    public int nextOffset
    {
      get { return 0; }
    }

    public int order
    {
      get { return 2000; }
    }

    public FrameworkElement toolBarItem
    {
      // The control itself is the element handed to the host for placement.
      get { return this; }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    private void m_ctrlDlgButton_Click(object sender, RoutedEventArgs e)
    {
      CConfigScriptsDlg configScriptsDlg = new CConfigScriptsDlg(menuScriptNames);
      configScriptsDlg.ShowDialog();
    }

  }
}
