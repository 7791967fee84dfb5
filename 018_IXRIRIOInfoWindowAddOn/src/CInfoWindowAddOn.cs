using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.InfoWindowAddOn
{
    /// <summary>
    /// Add-on entry: a module that has info windows names them in HKLM under
    /// ...\Modules\&lt;ModuleFullKey&gt;\AddOns\&lt;registry name&gt;: InfoWindowDir (relative to the module
    /// directory) and InfoWindowFile (one or more definition files, separated by ';'). A module
    /// without that key has no info window.
    /// </summary>
    public class CInfoWindowAddOn : ITV4AddOn
    {
        private string m_strRegistryPath;
        private List<IAddOnWindow> m_windows = new List<IAddOnWindow>();

        public IList<IAddOnWindow> addOnWindows { get { return m_windows; } }
        public IList<IAddOnMenuItem> addOnMenuItems { get { return null; } }
        public IList<IAddOnToolBarItem> addOnToolBarItems { get { return null; } }
        public IList<IAddOnListViewColumn> addOnListViewColumns { get { return null; } }

        public void setRegistryPath(string a_strRegistryPath)
        {
            m_strRegistryPath = a_strRegistryPath;
        }

        public void setDatabase(IBaseDatabase a_database)
        {
            string strKey = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + a_database.getAdditionalValue("ModuleFullKey") + @"\AddOns\" + m_strRegistryPath;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(strKey))
            {
                if (key == null)
                    return;
                string strDir = Path.Combine(a_database.getAdditionalValue("ModuleDirectory") as string, key.GetValue("InfoWindowDir", "") as string);
                foreach (string strFile in (key.GetValue("InfoWindowFile", "") as string).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                    m_windows.Add(new CInfoWindow(a_database, Path.Combine(strDir, strFile.Trim())));
            }
        }

        public void startAddOn()
        {
        }

        public void startAddOnsCompleted()
        {
        }
    }
}
