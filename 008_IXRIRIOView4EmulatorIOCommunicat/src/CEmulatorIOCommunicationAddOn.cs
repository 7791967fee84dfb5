/*
 * Plugs one communication window into the host as an add-on, passing the database, registry path
 * and start signal it receives straight on to that window.
 */
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.EmulatorIOCommunicationAddOn
{
  public class CEmulatorIOCommunicationAddOn : ITV4AddOn
  {
    /// <summary>
    /// Created along with the add-on, so every property and call below works on this single window
    /// instance.
    /// </summary>
    private CEmulatorIOCommunicationAddOnWindow m_ctrlEmulatorIOCommunicationAddOnWindow = new CEmulatorIOCommunicationAddOnWindow();

    public CEmulatorIOCommunicationAddOn()
    { 
    }

    public System.Collections.Generic.IList<IAddOnWindow> addOnWindows 
    {
      get
      {
        // Builds a new one-element array on each read, but it always holds the same window.
        return new IAddOnWindow[] { m_ctrlEmulatorIOCommunicationAddOnWindow };
      }
    }

    public System.Collections.Generic.IList<IAddOnMenuItem> addOnMenuItems 
    { 
      get 
      {
        // Returns null rather than an empty list; the toolbar and list-view column properties do
        // the same.
        return null;
      } 
    }

    public System.Collections.Generic.IList<IAddOnToolBarItem> addOnToolBarItems 
    { 
      get 
      {
        return null;
      } 
    }

    public System.Collections.Generic.IList<IAddOnListViewColumn> addOnListViewColumns 
    {
      get
      {
        return null;
      }
    }

    public void setDatabase(IBaseDatabase a_database)
    {
      m_ctrlEmulatorIOCommunicationAddOnWindow.setDatabase(a_database);
    }

    public void setRegistryPath(string a_strRegistryPath)
    {
      m_ctrlEmulatorIOCommunicationAddOnWindow.setRegistryPath(a_strRegistryPath);
    }

    public void startAddOn()
    {
      m_ctrlEmulatorIOCommunicationAddOnWindow.startAddOn();
    }

    /// <summary>
    /// Does nothing once all add-ons have started.
    /// </summary>
    public void startAddOnsCompleted()
    {
    }
  }
}
