/*
 * Loads a per-version table mapping tree node ids to address strings from an XML file and hands it
 * to the address column and to a search command. setDatabase must run first: it stores the module
 * directory, database and remote control, and subscribes to version changes so the table reloads
 * for each new version. The first load happens in startAddOnsCompleted. The menu, toolbar and
 * window hooks return null, and the setting hooks do nothing.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;

namespace IXRIRIO.View4.MibeTo
{
    public class CMibeTo : TV4Interfaces.ITV4AddOn
    {
        private CAddressListViewColumn m_addressColumn = new CAddressListViewColumn();
        private string m_strPath;
        private IBaseDatabase m_database;
        private IApplicationRemoteControl m_appRemote;

        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get
            {
                // A new array is built on each call, but it always holds the same column instance.
                return new IAddOnListViewColumn[] { m_addressColumn };
            }
        }

        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                return null;
            }
        }

        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get
            {
                return null;
            }
        }

        public IList<IAddOnWindow> addOnWindows
        {
            get
            {
                return null;
            }
        }

        public void setDatabase(IBaseDatabase a_database)
        {
            m_strPath = a_database.getAdditionalValue("ModuleDirectory").ToString();
            m_database = a_database;
            m_appRemote = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
            // Every version change reloads the file for the then current version number.
            m_appRemote.versionChangedEvent += (s, e) => loadFile();
        }

        private void loadFile()
        {
            CTurboDataSet dataSet = new CTurboDataSet();
            // For version number 3 this is TreeAddresses_3.xml inside the module directory.
            string fileName = System.IO.Path.Combine(m_strPath, "TreeAddresses" + "_" + m_database.versionTable.currentVersionNr + ".xml");
            if (!System.IO.File.Exists(fileName))
            {
                // A null table hides the column and removes it from exports; the search stops matching codes.
                m_addressColumn.treeDict = null;
                m_appRemote.executeCommand("SearchAddOn.RegisterSearchDict", new object[] { null });
                return;
            }
            dataSet.readXml(fileName);
            CTurboDataTable funcTable = dataSet.getTable("_TREE");
            Dictionary<int, string> tempTreeDict = new Dictionary<int, string>();
            for (int i = 0; i < funcTable.getRowCount(); i++)
            {
                // IDs are parsed as hexadecimal, so "1A" becomes 26; a duplicate ID makes Add
                // throw, which leaves the previous table in place.
                tempTreeDict.Add(Convert.ToInt32(funcTable.getItem("ID", i), 16), funcTable.getItem("Address", i));
            }
            // The column receives the table before the search command is sent the same dictionary.
            m_addressColumn.treeDict = tempTreeDict;
            m_appRemote.executeCommand("SearchAddOn.RegisterSearchDict", new object[] { tempTreeDict });
        }

        /// <summary>The address files need no registry settings.</summary>
        public void setRegistryPath(string a_strRegistryPath)
        {
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {

        }

        public void startAddOn()
        {

        }

        public void startAddOnsCompleted()
        {
            // This is the first load; later loads come from version change events.
            loadFile();
        }
    }
}
