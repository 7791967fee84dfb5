/*
 * Connects a wizard to the host as an add-on. setDatabase finds the module's wizard settings in
 * the registry and hands the wizard file and editor switch to a CTWizardManager. Only after that
 * does it create the toolbar button, menu entry and separator. setRegistryPath must run before
 * setDatabase, since its value ends the registry path. Until the items exist the item lists are
 * empty, and the window and column lists are always null.
 */
namespace IXRIRIO.TWizard
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Win32;
    using System.IO;
    using IXRIRIO.CoreObjects;
    using IXRIRIO.TV4Interfaces;
    using System.Windows;


    public class CTWizardAddOn : ITV4AddOn
    {
        private String m_strRegistryPath;
        private IBaseDatabase m_database;

        // Made once the module's key names a wizard; a module without it gets none.
        CTWizardAddOnToolbarButton m_toolbarButton;
        CTWizardAddOnMenuEntry m_menuEntry;
        CTWizardAddOnMenuSeparator m_separator;
        CTWizardManager m_manager = new CTWizardManager();

        #region ITV4AddOn Members

        public System.Collections.Generic.IList<IAddOnWindow> addOnWindows
        {
            get { return null; }
        }

        public System.Collections.Generic.IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                if (m_menuEntry == null)
                    return new IAddOnMenuItem[0];
                // With the manager's newToolBar set, the separator is listed before the entry.
                if (m_manager.newToolBar)
                {
                    return new IAddOnMenuItem[] { this.m_separator, this.m_menuEntry };
                }
                return new IAddOnMenuItem[] { this.m_menuEntry };
            }
        }

        public System.Collections.Generic.IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get { return m_toolbarButton == null ? new IAddOnToolBarItem[0] : new IAddOnToolBarItem[] { this.m_toolbarButton }; }
        }

        public System.Collections.Generic.IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get { return null; }
        }

        public void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_manager.setDatabase(a_database);

            //Read Registry
            string strRegistryPath = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\";
            // The module key and the value from setRegistryPath are appended in turn, with the
            // fixed AddOns segment between them.
            strRegistryPath += m_database.getAdditionalValue("ModuleFullKey") as string;
            strRegistryPath += @"\AddOns\";
            strRegistryPath += this.m_strRegistryPath;

            // Reads from HKLM; a module without the key has no wizard (as the info window add-on).
            RegistryKey key = Registry.LocalMachine.OpenSubKey(strRegistryPath);
            if (key == null)
                return;

            string strWizDir = key.GetValue("WizardDir") as string;
            string strWizFile = key.GetValue("WizardFile") as string;

            // A missing Editor value counts as 0; any non-zero value enables the editor.
            m_manager.enableEditor((int)key.GetValue("Editor", 0) == 0 ? false : true);
            key.Close();

            //Append Module Directory

            strWizDir = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, strWizDir);
            // Example: module directory M, WizardDir wiz and WizardFile w.xml give M\wiz\w.xml; an
            // absolute WizardDir replaces the module directory, as Path.Combine does.
            strWizFile = Path.Combine(strWizDir, strWizFile);

            string rSrc = ((string)m_database.getAdditionalValue("ModuleFullKey"));
            // ModuleFullKey must contain a backslash; for A\B the name passed to setFile is A.
            string dname = rSrc.Substring(0, rSrc.IndexOf("\\"));

            m_manager.setFile(strWizFile, dname);
            // Items are created last, so a missing registry key leaves all three null and the menu
            // and toolbar lists empty.
            createItems();
        }

        private void createItems()
        {
            m_toolbarButton = new CTWizardAddOnToolbarButton();
            m_menuEntry = new CTWizardAddOnMenuEntry();
            m_separator = new CTWizardAddOnMenuSeparator();
            m_toolbarButton.init(m_manager);
            m_menuEntry.init(m_manager);
            m_separator.init(m_manager);
        }
        public void setRegistryPath(string a_strRegistryPath)
        {
            m_strRegistryPath = a_strRegistryPath;

        }
        public void startAddOn()
        {

        }
        public void startAddOnsCompleted()
        {

        }

        #endregion
    }
}
