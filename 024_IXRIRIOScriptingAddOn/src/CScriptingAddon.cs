/*
 * Connects scripting to the host application. It owns one observable list of script descriptions,
 * shared with the menu item and the toolbar, and keeps that list in the current user's registry,
 * one value per database version. It also runs scripts named on the command line once the
 * application has started. setDatabase supplies the database and remote control that loading,
 * saving and running rely on. On a version change the outgoing list is saved under the old number
 * before the new version's list is loaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using Microsoft.Win32;

namespace IXRIRIO.ScriptingAddOn
{
  public class CScriptingAddOn :
    ITV4AddOn, IDisposable
  {

    public IList<IAddOnWindow> addOnWindows
    {
      get
      {
        return null;
      }
    }

    public IList<IAddOnMenuItem> addOnMenuItems
    {
      get { return new IAddOnMenuItem[2] { m_ctrlSepMenuItem, m_ctrlMenuItem }; }
    }

    public IList<IAddOnToolBarItem> addOnToolBarItems
    {
      get { return new IAddOnToolBarItem[1] { m_ctrlScriptingToolBar }; }
    }

    public IList<IAddOnListViewColumn> addOnListViewColumns
    {
      get { return null; }
    }

    public CScriptingAddOn()
    {
      // Both controls get the same collection instance, so edits made from either one's dialog
      // appear in the other and are what saveScriptsToRegistry writes.
      m_ctrlMenuItem = new CScriptingMenuItem(m_menuScriptNames);
      m_ctrlScriptingToolBar = new CScriptToolBarList(m_menuScriptNames);
    }

    private ObservableCollection<CScriptFileDesc> m_menuScriptNames = new ObservableCollection<CScriptFileDesc>();
    private CScriptingMenuItem m_ctrlMenuItem;
    private CSeparatorMenuItem m_ctrlSepMenuItem = new CSeparatorMenuItem();
    private CScriptToolBarList m_ctrlScriptingToolBar;

    private IApplicationRemoteControl m_applicationRemoteControl;
    private IBaseDatabase m_db;
    // The version whose script list m_menuScriptNames holds.
    private int m_nVersionNr;

    public void setDatabase(IBaseDatabase a_database)
    {
      m_db = a_database;
      // The remote control comes from the database's additional values under
      // "ApplicationRemoteControl"; the cast throws if that value has another type.
      m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
      m_applicationRemoteControl.appStartedEvent += new EventHandler(applicationRemoteControl_appStartedEvent);
      m_applicationRemoteControl.versionChangedEvent += new EventHandler(applicationRemoteControl_versionChangedEvent);

      m_ctrlScriptingToolBar.db = m_db;
      m_ctrlScriptingToolBar.applicationRemoteControl = m_applicationRemoteControl;
      try
      {
        // Any load failure is swallowed here, leaving the list empty.
        loadScriptsFromRegistry();
      }
      catch { }
    }

    private void loadScriptsFromRegistry()
    {
      // The version number is recorded before the key is opened, so a later save writes under this
      // version even when the key does not exist yet.
      m_nVersionNr = m_db.versionTable.currentVersionNr;
      RegistryKey reg = Registry.CurrentUser.OpenSubKey("Software\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\" + m_db.getAdditionalValue("ModuleFullKey") + "\\AddOns\\ScriptingAddOn");
      if (reg == null)
        return;
      try
      {
        // Each version's list is a string array stored under the version number as value name, so
        // version 5 reads value "5". A version with no stored value ends in the callers' catch
        // with an empty list.
        string[] fileNames = (string[])reg.GetValue(m_nVersionNr.ToString());
        foreach (string fileName in fileNames)
        {
          m_menuScriptNames.Add(new CScriptFileDesc {filename = fileName});
        }
      }
      finally
      {
        // The key is closed even when reading throws.
        reg.Close();
      }
    }

    private void saveScriptsToRegistry()
    {
      // CreateSubKey opens the key or creates it, so the first save for a module also works.
      RegistryKey reg = Registry.CurrentUser.CreateSubKey("Software\\IXRIRIO AG\\Trovis 6661 TROVIS-VIEW 4\\Modules\\" + m_db.getAdditionalValue("ModuleFullKey") + "\\AddOns\\ScriptingAddOn");
      if (reg == null)
        return;
      // Filenames are copied in list order, so the order of scripts is kept between sessions.
      string[] names = new string[m_menuScriptNames.Count];
      for (int i = 0; i < names.Length; i++)
        names[i] = m_menuScriptNames[i].filename;

      reg.SetValue(m_nVersionNr.ToString(), names);
      reg.Close();
    }

    private void applicationRemoteControl_appStartedEvent(object sender, EventArgs e)
    {
      string strFileName;
      // The first argument is the program path, which fails the prefix test, so only /script:
      // arguments run.
      string[] args = Environment.GetCommandLineArgs();
      foreach (string arg in args)
      {
        // The test ignores case, and Substring(8) drops the eight characters of "/script:", so
        // "/SCRIPT:run.py" runs "run.py"; several such arguments run in command-line order.
        if (arg.ToLowerInvariant().StartsWith("/script:"))
        {
          strFileName = arg.Substring(8);
          CPythonScriptExecuter.doWork(m_db, m_applicationRemoteControl, strFileName);
        }
      }
    }

    /// <summary>The list of the version left is saved under that version; the new version's list is loaded.</summary>
    private void applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
    {
      saveScriptsToRegistry();
      // Clearing happens after the save, so the outgoing list is stored before it is discarded.
      m_menuScriptNames.Clear();
      try
      {
        loadScriptsFromRegistry();
      }
      catch { }
    }

    public void setRegistryPath(string a_strRegistryPath)
    {
    }

    public void startAddOn()
    {
    }

    public void startAddOnsCompleted()
    {
    }

    public void Dispose()
    {
      // Saves under the version whose list was loaded.
      saveScriptsToRegistry();
    }
  }
}
