/*
 * Supplies the Scripting... entry under the options menu. Clicking it opens the configuration
 * dialog modally on the shared script list, so edits made there change the same list the toolbar
 * shows and the add-on saves.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using IXRIRIO.TV4Interfaces;
using System.Windows;

namespace IXRIRIO.ScriptingAddOn
{
  public class CScriptingMenuItem : IAddOnMenuItem
  {
    private IList<CScriptFileDesc> m_menuScriptNames;
    public CScriptingMenuItem(IList<CScriptFileDesc> a_menuScriptNames)
    {
      m_menuScriptNames = a_menuScriptNames;
      // The handler is attached once, when the item is built, so each click creates a new dialog.
      m_ctrlMenuItem.Click += new RoutedEventHandler(m_ctrlMenuItem_Click);
    }

    void m_ctrlMenuItem_Click(object sender, RoutedEventArgs e)
    {
      CConfigScriptsDlg configScriptsDlg = new CConfigScriptsDlg(m_menuScriptNames);
      configScriptsDlg.ShowDialog();
    }

    public FrameworkElement menuItem
    {
      get { return m_ctrlMenuItem; }
    }

    public int nextOffset
    {
      get { return 0; }
    }

    public int order
    {
      // Order 3001 is one above the separator's 3000 under the same parent name.
      get { return 3001; }
    }

    public string parentMenuItemName
    {
      get { return "m_ctrlOptionMenuItem"; }
    }

    public string nextName
    {
      get { return null; }
    }

    MenuItem m_ctrlMenuItem = new MenuItem { Name = "m_ctrlScriptingMenuItem", Header = "Scripting..." };
  }
}
