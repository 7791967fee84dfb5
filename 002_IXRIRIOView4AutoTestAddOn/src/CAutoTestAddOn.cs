using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Win32;

using IXRIRIO.TV4Interfaces;
using IXRIRIO.TroFileManager;
using IXRIRIO.CoreObjects;
using System.Collections;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.View;
using IXRIRIO.View4.AutoTestAddOn.TestControlCreation;


namespace IXRIRIO.View4.AutoTestAddOn
{
    /// <summary>
    /// Implementierung des AddOns: AutoTestAddOn
    /// </summary>
    class CAutoTestAddOn : ITV4AddOn
    {
        private CAutoTestAddOnWindow m_window;
        /// <summary>
        /// Static, so every add-on instance shares the same design and test-control windows.
        /// </summary>
        internal static CDesignAutoTestControl m_designAutoTestWindow = new CDesignAutoTestControl();
        internal static TestControlCreation.CTestControlCreationWindow m_testControlWindow = new TestControlCreation.CTestControlCreationWindow();
        private bool m_bIsTestCreationEnabled;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="CAutoTestAddOn"/>-Klasse.
        /// </summary>
        public CAutoTestAddOn()
        {
            // The main window receives the shared windows at construction, before any database is
            // set.
            m_window = new CAutoTestAddOnWindow(m_designAutoTestWindow, m_testControlWindow);
        }

        #region ITV4AddOn Members

        /// <summary>
        /// Gets the arguments.
        /// </summary>
        /// <value>The arguments.</value>
        public string[] args { get; private set; }

        /// <summary>
        /// Liste der windows die von diesem AddOn angezeit werden soll.
        /// </summary>
        public IList<IAddOnWindow> addOnWindows
        {
            get 
            {
                // A new array is built on every get; the extra windows are listed only when test
                // creation is enabled.
                if (m_bIsTestCreationEnabled)
                {
                    return new IAddOnWindow[]
                            {
                                m_window,
                                m_designAutoTestWindow,
                                m_testControlWindow
                            };
                }
                else
                {
                    return new IAddOnWindow[]
                            {
                                m_window
                            };
                }
            }
        }


        /// <summary>
        /// Liste der <see cref="IAddOnMenuItem"/> die vom diesem AddOn in View4 angezeigt werden sollen.
        /// </summary>
        public IList<IAddOnMenuItem> addOnMenuItems { get { return null; } }

        /// <summary>
        /// Liste der <see cref="IAddOnToolBarItem"/> die vom dieser AddOn Proviederst in 
        /// der MainToolBar angezeigt werden sollen
        /// </summary>
        public IList<IAddOnToolBarItem> addOnToolBarItems { get { return null; } }

        /// <summary>
        /// Liste der <see cref="IAddOnListViewColumn"/> die vom dieser AddOn Proviederst 
        /// für den Indexselector angezeigt werden sollen
        /// </summary>
        public IList<IAddOnListViewColumn> addOnListViewColumns { get { return null; } }

        /// <summary>
        /// Database was opened.
        /// </summary>
        /// <param name="a_database">Database handle.</param>
        public void setDatabase(IBaseDatabase a_database)
        {
            string isTestCreationDisabledSetting;
            // A host that hands no other settings leaves the add-on its own registry key.
            if (m_otherSettings == null)
            {
                m_otherSettings = CAutoTestAddOnSettings.read(a_database, m_strRegistryPath);
            }
            m_otherSettings.TryGetValue("TestCreationDisabled", out isTestCreationDisabledSetting);
            if (String.IsNullOrEmpty(isTestCreationDisabledSetting))
            {
                // A missing or empty setting counts as "1", so test creation is off by default.
                isTestCreationDisabledSetting = "1";
            }
            // Only the value 0 enables test creation; a non-numeric value makes int.Parse throw a
            // FormatException.
            m_bIsTestCreationEnabled = int.Parse(isTestCreationDisabledSetting) == 0;

            // The enable flag has to be worked out first, because the design window's init takes
            // it.
            m_window.setDatabase(a_database);
            m_designAutoTestWindow.init(a_database, m_bIsTestCreationEnabled);
            m_testControlWindow.setDatabase(a_database);
            
        }

        private Dictionary<string, string> m_otherSettings;
        private string m_strRegistryPath;
        /// <summary>
        /// The add-on's registry name; setDatabase reads its settings from that key of the module.
        /// </summary>
        public void setRegistryPath(string a_strRegistryPath)
        {
            m_strRegistryPath = a_strRegistryPath;
        }

        public void setOtherSettings(Dictionary<string, string> a_otherSettings)
        {
            m_otherSettings = a_otherSettings;
        }

        /// <summary>
        /// Start the addon, probably stub.
        /// </summary>
        public void startAddOn()
        {
        }

        /// <summary>
        /// All AddOns ("IAdminTestAddOn", "ITestAddOn" and also this "IDataAddOn") are stared.
        /// </summary>
        public void startAddOnsCompleted()
        {
            // Uses the flag set in setDatabase, so it is false if no database was set.
            m_window.startAddOnsCompleted(m_bIsTestCreationEnabled);
        }

        #endregion // ITV4AddOn Members

    }  // end CAutoTestAddOn

    /// <summary>
    /// The add-on's settings, kept as 024 keeps its script lists: the values of
    /// HKCU\Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\&lt;ModuleFullKey&gt;\AddOns\&lt;registry name&gt;.
    /// </summary>
    internal static class CAutoTestAddOnSettings
    {
        internal static Dictionary<string, string> read(IBaseDatabase a_database, string a_strRegistryName)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + a_database.getAdditionalValue("ModuleFullKey") + @"\AddOns\" + a_strRegistryName))
            {
                if (key != null)
                {
                    foreach (string strName in key.GetValueNames())
                    {
                        settings[strName] = key.GetValue(strName).ToString();
                    }
                }
            }
            return settings;
        }
    }
}  // end namespace
