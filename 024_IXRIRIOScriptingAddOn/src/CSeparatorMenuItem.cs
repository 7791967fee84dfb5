/*
 * Supplies the separator line in the options menu. Its order of 3000 is one below the Scripting...
 * entry's 3001, and both use the same parent menu item name.
 */
using System.Windows;
using System.Windows.Controls;

using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.ScriptingAddOn
{
  class CSeparatorMenuItem : IAddOnMenuItem
  {
    private Separator m_separator = new Separator { Name = "m_ctrlScriptingSeperatorMenuItem" };
    public FrameworkElement menuItem
    {
      get { return m_separator; }
    }

    public int nextOffset
    {
      get { return 0; }
    }

    public int order
    {
      get { return 3000; }
    }

    public string parentMenuItemName
    {
      get { return "m_ctrlOptionMenuItem"; }
    }

    public string nextName
    {
      get { return null; }
    }
  }
}
