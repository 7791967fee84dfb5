/*
 * Lets the user pick one installed module version from a family, module and version tree, and
 * optionally switch the UI language first. On load, the buttons are translated and the language
 * list is filled. The module tree is built only in the language list's selection handler, so every
 * language change rebuilds it with freshly translated names. Before showing the dialog, the caller
 * can set family, moduleKey and versionNrsShow to narrow the tree or disable versions. After OK or
 * a double click, the same family and moduleKey properties, plus version, hold the chosen entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

//For custom Logic
using IXRIRIO.TrovisView4Logic;

using IXRIRIO.BaseResourceManager;
using System.Globalization;
using System.Windows.Markup;
using IXRIRIO.CommonWPFControls;
using System.Windows.Media;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.CommonWPF4Controls;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Display item for one row of the language list. It pairs a flag image with the language's
    /// native name.
    /// </summary>
    public class CMyCultureInfo
    {
        #region Properties
        /// <summary>
        /// Looked up as a window resource keyed by the language's three-letter code, so it is null
        /// when no loaded dictionary defines that key.
        /// </summary>
        public ImageSource image { get; set; }
        #endregion
        public string displayName { get; set; }
    }

    /// <summary>
    /// Header object for a family node in the tree.
    /// </summary>
    public class CFamilyItem
    {
        public string familyName { get; set; }

        /// <summary>
        /// Computed on every read from the current GUI language, so reading it after a language
        /// switch gives the new translation.
        /// </summary>
        public string familyNameTranslated
        {
            get
            {
                return CSettingsManager.getTranslatedFamilyName(this.familyName, CGUIResourceManager.language);
            }
        }
    }

    /// <summary>
    /// Header object for a module node in the tree.
    /// </summary>
    public class CModuleItem
    {
        public string moduleName { get; set; }

        /// <summary>
        /// Returns moduleName unchanged, because the name stored there is already translated by the
        /// version parser and may end in "*".
        /// </summary>
        public string moduleNameTranslated
        {
            get
            {
                return this.moduleName;
            }
        }
    }

    /// <summary>
    /// Interaction logic for CChooseModuleDlg.xaml
    /// </summary>
    public partial class CChooseModuleDlg : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Translates the window's static texts before it is shown and turns both language options
        /// on by default.
        /// </summary>
        public CChooseModuleDlg()
        {
            this.InitializeComponent();

            CGUIResourceManager.resourceManager.translateControl(this);

            this.showLanguageSelection = true;
            this.showLanguageInfoFooter = true;
        }

        private bool m_bShowLanguageSelection = false;
        /// <summary>
        /// When false, the language list's selection handler ignores the chosen item and only
        /// rebuilds the tree in the current language.
        /// </summary>
        public bool showLanguageSelection
        {
            get
            {
                return m_bShowLanguageSelection;
            }

            set
            {
                m_bShowLanguageSelection = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("showLanguageSelection"));
                }
            }
        }

        private bool m_bShowLanguageInfoFooter = false;
        /// <summary>
        /// Only stored here and announced through PropertyChanged.
        /// </summary>
        public bool showLanguageInfoFooter
        {
            get
            {
                return m_bShowLanguageInfoFooter;
            }

            set
            {
                m_bShowLanguageInfoFooter = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("showLanguageInfoFooter"));
                }
            }
        }

        #region Events
        #region Inherited events
        public event PropertyChangedEventHandler PropertyChanged; 
        #endregion

        /// <summary>
        /// Translates the buttons and then fills the language list, whose preselected item leads on
        /// to the tree being built.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.m_ctrlOKButton.translate();
            this.m_ctrlCancelButton.translate();
            
            this.initLanguagesList();
        }

        /// <summary>
        /// Builds the tree from the installed families and keys. A key such as "FamA\Mod1" splits
        /// into ["FamA","Mod1"] and is placed under FamA; if moduleKey is set, it must equal
        /// "Mod1". Modules whose version file fails to parse are skipped silently. Modules without
        /// versions and families without modules are left out.
        /// </summary>
        private void initModuleList()
        {
            string[] families = CSettingsManager.installedFamilies;
            string[] moduleKeys = CSettingsManager.installedModulesKeys;

            // Cleared first because this runs again on every language change.
            this.m_ctrlTreeView.Items.Clear();
            if (families == null)
            {
                return;
            }
            foreach (string family in families)
            {
                // A non-null family limits the tree to that one family.
                if(this.family != null && this.family != family)continue;
                TreeViewItem tviFamily = new TreeViewItem();
                tviFamily.Header = new CFamilyItem { familyName = family };
                foreach (string _moduleKey in moduleKeys)
                {
                    string[] splitString = _moduleKey.Split('\\');
                    if(this.moduleKey != null && this.moduleKey != splitString[1])continue;
                    if (splitString[0] == family)
                    {
                        try
                        {
                            CVersionXMLParser versionXMLParser = new CVersionXMLParser(_moduleKey, CGUIResourceManager.language);
                            TreeViewItem tviModule = new TreeViewItem();
                            CModuleItem moduleItem = new CModuleItem { moduleName = versionXMLParser.translatedModuleName };
                            // A "*" marks modules whose version data has no text in the current
                            // language.
                            if (!versionXMLParser.languageSupported)
                            {
                                moduleItem.moduleName += "*";
                            }
                            tviModule.Header = moduleItem;
                            foreach (CVersionInfo verInfo in versionXMLParser.versionInfos)
                            {
                                TreeViewItem tviVersion = new TreeViewItem();
                                // A null versionNrsShow leaves every version enabled; otherwise
                                // versions not listed stay visible but disabled.
                                if (this.versionNrsShow != null && !this.versionNrsShow.Contains(verInfo.version))
                                {
                                    tviVersion.IsEnabled = false;
                                }
                                // Stores only the module part of the key, which the OK handler
                                // copies back into moduleKey.
                                tviVersion.Tag = splitString[1];
                                tviVersion.Header = verInfo;
                                tviModule.Items.Add(tviVersion);
                            }
                            if (tviModule.Items.Count > 0)
                            {
                                tviFamily.Items.Add(tviModule);
                                tviModule.IsExpanded = true;
                            }
                        }
                        catch (Exception) { }
                    }
                }
                if (tviFamily.Items.Count > 0)
                {
                    tviFamily.IsExpanded = true;
                    this.m_ctrlTreeView.Items.Add(tviFamily);
                }
            }
        }

        /// <summary>
        /// Lists only languages that have a "&lt;code&gt;.xaml" file in the install path. That file
        /// is merged into the window resources so its flag image can be found by the same
        /// three-letter code. Each item's Tag keeps the CultureInfo for later use.
        /// </summary>
        private void initLanguagesList()
        {
            foreach (CultureInfo c in ((CBaseLanguageResourceManager)CGUIResourceManager.resourceManager).getAvailableLanguages())
            {
                string themeFilePath = Path.Combine(CSettingsManager.trovisViewInstallPath, c.ThreeLetterISOLanguageName + ".xaml");
                if (File.Exists(themeFilePath))
                {
                    
                    using(FileStream fs = File.OpenRead(themeFilePath))
                    {
                        System.Windows.ResourceDictionary l = XamlReader.Load(fs) as ResourceDictionary;
                        this.Resources.MergedDictionaries.Add(l);
                    }

                    CMyCultureInfo cci = new CMyCultureInfo { image = this.TryFindResource(c.ThreeLetterISOLanguageName) as ImageSource, displayName = c.NativeName };
                    ListBoxItem listItem = new ListBoxItem();
                    listItem.Content = cci;
                    listItem.Tag = (CultureInfo)c;
                    // Preselects the language that is currently active.
                    if (c.ThreeLetterISOLanguageName == CGUIResourceManager.language)
                    {
                        listItem.IsSelected = true;
                    }
                    this.m_ctrlLanguageListBox.Items.Add(listItem);
                }
            }
            //common fallback: select English when the current language is not in selection
            if (this.m_ctrlLanguageListBox.SelectedIndex < 0)
            {
                // If the current language was not listed, English is chosen. If English is missing
                // too, nothing is selected.
                foreach (ListBoxItem i in this.m_ctrlLanguageListBox.Items)
                {
                    if (((CultureInfo)i.Tag).ThreeLetterISOLanguageName == "eng")
                    {
                        i.IsSelected = true;
                        break;
                    }
                }
            }
        } 
        #endregion

        #region Public Data
        /// <summary>
        /// Acts as an input filter for the tree and, after OK, holds the family of the chosen
        /// version.
        /// </summary>
        public string family { get; set; }

        /// <summary>
        /// Acts as an input filter on the module part of each key and, after OK, holds the chosen
        /// module part.
        /// </summary>
        public string moduleKey { get; set; }

        /// <summary>
        /// Set only by the OK handler.
        /// </summary>
        public int version { get; private set; }

        public IList<int> versionNrsShow { get; set; }
        #endregion

        #region Events Handler
        /// <summary>
        /// When language selection is allowed, applies the chosen language to both resource
        /// managers, stores it as the default for other dialogs, retranslates the window and
        /// buttons, and rebuilds the tree.
        /// </summary>
        private void m_ctrlLanguageListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //do not allow language selection
            if (!showLanguageSelection)
            {
                initModuleList();
                return;
            }

            if (this.m_ctrlLanguageListBox.SelectedItem != null)
            {
                ListBoxItem li = this.m_ctrlLanguageListBox.SelectedItem as ListBoxItem;
                if (li != null)
                {
                    ((CBaseLanguageResourceManager)CGUIResourceManager.resourceManager).setLanguage(((CultureInfo)li.Tag).ThreeLetterISOLanguageName);
                    CGUIResourceManager.resourceManager.translateControl(this);
                    ((CBaseLanguageResourceManager)CWPFCommonLanguages.rm).setLanguage(CGUIResourceManager.language);

                    //the default language, at which various dialogs start up, is set here
                    CSettingsManager.languageDefault = CGUIResourceManager.language;

                    this.m_ctrlOKButton.translate();
                    this.m_ctrlCancelButton.translate();

                    this.initModuleList();
                }
            }
        }

        /// <summary>
        /// Opens the zoom dialog seeded with the current global zoom factor and text option.
        /// </summary>
        private void m_ctrlAppZoomButton_Click(object sender, RoutedEventArgs e)
        {
            CZoomDlgEx zd = new CZoomDlgEx { zoomFactor = CZoomFactor.globalZoomFactor, textOption = CTextOption.globalTextOption };
            zd.ShowDialog();
        }
        #endregion

        /// <summary>
        /// Enables OK only for version leaves, whose header is a CVersionInfo; family and module
        /// nodes leave it disabled.
        /// </summary>
        private void m_ctrlTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            bool bEnableOKBtn = false;
            if (this.m_ctrlTreeView.SelectedItem != null)
            {
                TreeViewItem twi = this.m_ctrlTreeView.SelectedItem as TreeViewItem;
                if (twi != null)
                {
                    if (twi.Header is CVersionInfo)
                    {
                        bEnableOKBtn = true;
                    }
                }
            }
            this.m_ctrlOKButton.IsEnabled = bEnableOKBtn;
        }

        /// <summary>
        /// Walks up from the version node through its module node to the family node and reads the
        /// family name from that node's header. Closing the dialog is left to the caller.
        /// </summary>
        private void m_ctrlOKButton_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem twi = this.m_ctrlTreeView.SelectedItem as TreeViewItem;
            this.version = ((CVersionInfo)twi.Header).version;
            this.moduleKey = twi.Tag.ToString();
            CFamilyItem fItem = ((TreeViewItem)((TreeViewItem)twi.Parent).Parent).Header as CFamilyItem;
            this.family = fItem.familyName;
        }

        /// <summary>
        /// A double click acts like OK, but only when a version leaf is selected.
        /// </summary>
        private void m_ctrlTreeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.m_ctrlOKButton.IsEnabled == true)
            {
                m_ctrlOKButton_Click(this, e);
                // Setting DialogResult to true closes the modal dialog and reports success to the
                // ShowDialog caller.
                this.DialogResult = true;
            }
        }
    }
}
