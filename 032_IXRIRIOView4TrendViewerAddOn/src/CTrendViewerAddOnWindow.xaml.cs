/*
 * Hosts a set of trend viewer tabs, one per virtual directory of type singelton directly under the
 * database root, and runs them online either through the host application's online mode or through
 * a device connection of its own that a timer polls. setDatabase wires everything up: it takes the
 * database and its ApplicationRemoteControl, subscribes to host events, registers named commands
 * and then loads the saved layout. The host's allChangedEvent keeps m_tabHeaderItems and the tab
 * control's items in step with the tree, and the lookup helpers depend on that positional pairing.
 * The dependency properties isTrendViewerOnline, onlineModeType and samplingTime drive going
 * online and offline through their change callbacks, while m_currentOnlineMode records the mode
 * actually running. Layouts are saved to and restored from CTurboDataSet tables on closing and
 * across version changes, and log files can be loaded as frozen tabs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Media.Effects;
using Microsoft.Win32;
using System.Threading;
using IXRIRIO.CoreObjects;
using IXRIRIO.IGfWPF;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using System.IO;
using System.Windows.Media;
using System.Windows.Resources;
using IXRIRIO.PureBaseTools;


namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>
    /// Interaction logic for CTrendViewerAddOnWindow.xaml
    /// </summary>
    public partial class CTrendViewerAddOnWindow : UserControl, IAddOnWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Minimum gap between two clicks on the same tab name for the second click to start
        /// renaming; a quicker second click only restarts the timing (see
        /// CEditableTextBlock_PreviewMouseLeftButtonDown).
        /// </summary>
        private static readonly TimeSpan EDIT_CLICK_TIME         = new TimeSpan(0, 0, 0, 0, 500);
        /// <summary>
        /// Tick interval of the DispatcherTimer that drives individual online reads; each tick only
        /// checks whether the next read is due, and the actual pace comes from samplingTime.
        /// </summary>
        private static readonly TimeSpan ONLINE_TIMER_TIMESPAN   = new TimeSpan(0, 0, 0, 0, 100);
        /// <summary>
        /// Lower bound on the spacing of individual reads: readIndividualCallback sleeps this long
        /// when a read came back sooner than this after it started.
        /// </summary>
        private const int                MIN_SAMPLING_TIME       = 50;// ms

        /// <summary>
        /// Identity of this add-on window, returned by the guid property.
        /// </summary>
        private static readonly Guid m_guid = new Guid("ADD2DACC-DEC7-4b6c-998C-34C138BDA980");

        /// <summary>
        /// Backing delegate for isTrendViewerOnlineChangedEvent, raised by
        /// onIsTrendViewerOnlineChangedEvent before the window goes online or offline.
        /// </summary>
        private event EventHandler m_isTrendViewerOnlineChangedEvent;

        /// <summary>
        /// One header item per trend viewer tab, kept in the same order as
        /// m_ctrlMainTabControl.Items so that entry i belongs to tab item i; getTabHeaderItem and
        /// getTrendViewerControl find tabs through that shared index.
        /// </summary>
        private List<CTabHeaderItem> m_tabHeaderItems = new List<CTabHeaderItem>();

        /// <summary>
        /// Directory made by addNewTrendViewer; when its tab is created it is selected, and
        /// tabItem_Loaded clears this again. m_bEditLastCreatedDirNew says whether that tab's name
        /// opens in edit mode: true from the add button, false for loaded log files.
        /// </summary>
        private ITV4DirectoryTreeNode m_lastCreatedDir = null;
        private bool m_bEditLastCreatedDirNew = false;
        
        /// <summary>
        /// Last tab name block clicked and the time of that click, used to recognise a slow second
        /// click; DateTime.MinValue means no first click is pending.
        /// </summary>
        private CEditableTextBlock m_lastClickEditTextBlock = null;
        private DateTime           m_LastClickTime = DateTime.MinValue;

        /// <summary>
        /// Timer of the individual online mode, created anew by each successful connectCallback and
        /// stopped by goOfflineInternal.
        /// </summary>
        private DispatcherTimer m_onlineModeTimer = null;
        /// <summary>
        /// True while an individual read is in flight, so that the timer does not start another
        /// one; m_lastOnlineReadTime is when the last read started and is the base for the sampling
        /// interval.
        /// </summary>
        private bool            m_bOnlineReadWaiting = false;
        private DateTime m_lastOnlineReadTime = DateTime.MinValue;

        /// <summary>
        /// Directories this window has added to the host's online mode, so that
        /// removeSyncDirectories can withdraw exactly those.
        /// </summary>
        private List<IBaseDirectoryTreeNode> m_syncOnlineDirTreeNodes = new List<IBaseDirectoryTreeNode>();
        /// <summary>
        /// Online mode actually running, as set by goOnlineInternal; NONE while offline.
        /// checkOnlineModeType compares it with internalOnlineModeType to detect when a restart is
        /// needed.
        /// </summary>
        private TTrendViewOnlineModeType m_currentOnlineMode = TTrendViewOnlineModeType.NONE;

        /// <summary>
        /// Identifies this window's own device connection; goOnlineInternal makes a new value for
        /// each individual connection, and the same value is passed when disconnecting.
        /// </summary>
        private Guid m_connectionGuid = Guid.Empty;

        /// <summary>
        /// Cached title; updateWindowTitle raises PropertyChanged for windowTitle only when a newly
        /// built title differs from this one.
        /// </summary>
        private string m_strWindowTitle = null;
        private event EventHandler m_visiblityRequestedEvent;
        private event PropertyChangedEventHandler PropertyChangedEvent;

        /// <summary>
        /// Set by goOnlineInternal and consumed and reset by startOnlineModeInControls. It carries
        /// the request across the asynchronous connect in individual mode, where the controls are
        /// started only from connectCallback.
        /// </summary>
        private bool m_bStartOnlineInControls = false;

        /// <summary>
        /// Layout saved when the host announces a version change; it is restored if the change does
        /// not happen and dropped once the change has happened.
        /// </summary>
        private CTurboDataSet m_versionChangingBackupDataSet = null;

        /// <summary>
        /// True from the start of deleteTrendViewer until the queued delete has run on the
        /// communication thread; readIndividualDirectories starts no read in the meantime.
        /// </summary>
        private bool m_bInDelete = false;

        /// <summary>
        /// Delegate types matching the methods handed to the communication thread and registered as
        /// host commands in setDatabase.
        /// </summary>
        private delegate ITV4DirectoryTreeNode addNewTrendViewerDelegate(bool a_bEditName);
        private delegate void loadLogFileDelegate(string a_strFileName);
        private delegate void setOnlineSamplingTimeDelegate(int a_nSamplingTime);

        /// <summary>
        /// Chooses between following the host's online mode and a separate device connection; a
        /// change runs onOnlineModeTypeChanged, which also adjusts samplingTime.
        /// </summary>
        public static readonly DependencyProperty onlineModeTypeProperty = DependencyProperty.Register(
            "onlineModeType", typeof(TTrendViewOnlineModeType), typeof(CTrendViewerAddOnWindow),
            new FrameworkPropertyMetadata(TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP, FrameworkPropertyMetadataOptions.None, onlineModeTypeChanged));

        /// <summary>
        /// Sampling interval for individual online mode, and INVALID while the mode follows the
        /// host; a change may restart the online connection and rebuilds the title.
        /// </summary>
        public static readonly DependencyProperty samplingTimeProperty = DependencyProperty.Register(
            "samplingTime",     typeof(TTrendViewerSamplingTimes), typeof(CTrendViewerAddOnWindow), 
            new FrameworkPropertyMetadata(TTrendViewerSamplingTimes.INVALID, FrameworkPropertyMetadataOptions.None, samplingTimeChanged));

        /// <summary>
        /// Whether the trend viewer is meant to be online. Every change runs
        /// onIsTrendViewerOnlineChangedEvent, so commands, host events and failed reads all switch
        /// online and offline by setting this property.
        /// </summary>
        public static readonly DependencyProperty isTrendViewerOnlineProperty = DependencyProperty.Register(
            "isTrendViewerOnline",     typeof(bool), typeof(CTrendViewerAddOnWindow), 
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, isTrendViewerOnlineChanged));
        
        /// <summary>
        /// Set when the host reports an online problem while the window is online, and cleared
        /// whenever the window goes online or offline; it has no change callback.
        /// </summary>
        public static readonly DependencyProperty hasTrendViewerOnlineErrorProperty = DependencyProperty.Register(
            "hasTrendViewerOnlineError",     typeof(bool), typeof(CTrendViewerAddOnWindow),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));

        /// <summary>
        /// Mirrors applicationRemoteControl.isDeviceConnectionOpen, updated on the UI thread by the
        /// connection change handler.
        /// </summary>
        public static readonly DependencyProperty isSomeoneOnlineProperty = DependencyProperty.Register(
            "isSomeoneOnline", typeof(Boolean), typeof(CTrendViewerAddOnWindow),
            new FrameworkPropertyMetadata(false));


        /// <summary>
        /// Pushed to every trend viewer tab through updateOptimizationSetting when it changes, and
        /// saved and loaded with the online settings.
        /// </summary>
        public static readonly DependencyProperty isOptimizationEnabledProperty = DependencyProperty.Register(
            "isOptimizationEnabled", typeof(bool), typeof(CTrendViewerAddOnWindow),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, onIsOptimizationEnabledCallback));

        private static void onIsOptimizationEnabledCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CTrendViewerAddOnWindow)d).onIsOptimizationEnabledChanged();
        }

        /// <summary>
        /// Walks only the direct children of the root and updates the tab of each singelton
        /// directory; getTrendViewerControl throws if one of those directories has no tab yet.
        /// </summary>
        private void onIsOptimizationEnabledChanged()
        {
            foreach (IBaseTreeNode child in database.currentTreeTable.rootNode.childNodes)
            {
                if (child.treeItemType == TTreeItemTypes.DIRECTORY)
                {
                    ITV4DirectoryTreeNode childTV4Directory = child as ITV4DirectoryTreeNode;
                    if (childTV4Directory.directoryType == CTrendViewerDirectoryType.singelton)
                    {
                        CTrendViewerControl child_CTrendViewerControl = getTrendViewerControl(childTV4Directory);
                        child_CTrendViewerControl.updateOptimizationSetting();
                    }
                }
            }
        }

        /// <summary>
        /// Language resource manager, created in the constructor before InitializeComponent and
        /// switched to the database language by updateLanguage.
        /// </summary>
        public CWPFLanguageResourceManager rm { get; internal set; }


        /// <summary>
        /// Both stay null until setDatabase runs, so most members below must not be called before
        /// that.
        /// </summary>
        internal IBaseDatabase database { get; private set; }
        internal IApplicationRemoteControl applicationRemoteControl { get; private set; }
        
        public CTrendViewerAddOnWindow()
        {
            rm = new CWPFLanguageResourceManager("TrendViewerAddOnLanguages.xml");
            this.InitializeComponent();

            // isTrendViewerOnline is still false at this point, so only the plain title string is
            // read.
            updateWindowTitle();
        }

        /// <summary>
        /// Builds the title from the base string plus, when online, the mode name and, in
        /// individual mode, the sampling time. At EVERY_10_SEC in individual mode the result is the
        /// base string + " (" + the individual text + ", " + the sampling text + " " + the
        /// 10-second text + ")".
        /// </summary>
        private void updateWindowTitle()
        {
            String newWindowTitle = rm.getString("strTrendViewerWindowTitle");
            if (isTrendViewerOnline)
            {
                if (onlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE)
                {
                    newWindowTitle = newWindowTitle + " (" + rm.getString("strIndividualOnline") + ", " + rm.getString("strSamplingTime") + " ";

                    // Any sampling time not listed here, INVALID included, throws;
                    // onOnlineModeTypeChanged replaces INVALID with MAX whenever individual mode
                    // is chosen.
                    switch (samplingTime)
                    {
                        case TTrendViewerSamplingTimes.MAX:
                            newWindowTitle = newWindowTitle + rm.getString("strMax");
                            break;
                        case TTrendViewerSamplingTimes.EVERY_5_SEC:
                            newWindowTitle = newWindowTitle + rm.getString("str5Sec");
                            break;
                        case TTrendViewerSamplingTimes.EVERY_10_SEC:
                            newWindowTitle = newWindowTitle + rm.getString("str10Sec");
                            break;
                        case TTrendViewerSamplingTimes.EVERY_30_SEC:
                            newWindowTitle = newWindowTitle + rm.getString("str30Sec");
                            break;
                        case TTrendViewerSamplingTimes.EVERY_1_MIN:
                            newWindowTitle = newWindowTitle + rm.getString("str1Min");
                            break;
                        case TTrendViewerSamplingTimes.EVERY_5_MIN:
                            newWindowTitle = newWindowTitle + rm.getString("str5Min");
                            break;
			default:
                            throw new Exception("Unknown Sampling time:" + samplingTime);
                    }

                    newWindowTitle = newWindowTitle + ")";
                }
                else
                {
                    newWindowTitle = newWindowTitle + " (" + rm.getString("strOnlineWithMainApp") + ")";
                }
	    }

	    // Bindings are notified only on a real change of the title.
	    if (m_strWindowTitle != newWindowTitle)
	    {
		m_strWindowTitle = newWindowTitle;

		if (PropertyChangedEvent != null)
		{
		    PropertyChangedEvent(this, new PropertyChangedEventArgs("windowTitle"));
		}
	    }
        }

        /// <summary>
        /// Writes the whole layout into a_ds: the virtual tree of singelton directories first, then
        /// it removes the directories of loaded log files, then it adds tables for per-graph
        /// styles, per-tab freeze state and online settings. loadTrendViewer reads the same tables
        /// back.
        /// </summary>
        private void saveTrendViewer(CTurboDataSet a_ds)
        {
            applicationRemoteControl.saveVirtualTreeToDataset(a_ds, CTrendViewerDirectoryType.singelton);

            // Must follow saveVirtualTreeToDataset, because it edits the _TREE and
            // _DIRECTORY_LANGUAGE tables that call wrote.
            removeDummyGraphs(a_ds);

            CTurboDataTable graphSettingsTable = new CTurboDataTable("_GRAPH_SETTINGS");
            CTurboDataTable tabItemSettingsTable = new CTurboDataTable("_TAB_ITEM_SETTINGS");

            graphSettingsTable.addColumn("TabHeaderIndex");
            graphSettingsTable.addColumn("Index");
            graphSettingsTable.addColumn("LineColor");
            graphSettingsTable.addColumn("PointColor");
            graphSettingsTable.addColumn("DashStyle");
            graphSettingsTable.addColumn("DrawPointStyle");

            tabItemSettingsTable.addColumn("TabHeaderIndex");
            tabItemSettingsTable.addColumn("isForzen");

            // Counts only the tabs that are written and skips frozen tabs whose freeze cannot be
            // changed, the same directories removeDummyGraphs drops from the tree. The count
            // therefore lines up with the tab positions that loadTrendViewer indexes into after
            // the tree is loaded without them.
            int tabIndex = 0;
            foreach (IBaseTreeNode child in database.currentTreeTable.rootNode.childNodes)
            {
                if (child.treeItemType == TTreeItemTypes.DIRECTORY)
                {
                    ITV4DirectoryTreeNode childTV4Directory = child as ITV4DirectoryTreeNode;
                    if (childTV4Directory.directoryType == CTrendViewerDirectoryType.singelton)
                    {
                        CTabHeaderItem child_CTabHeaderItem = getTabHeaderItem(childTV4Directory);
                        if ((child_CTabHeaderItem.isFrozen == false) || (child_CTabHeaderItem.isFreezableChangeable == true))
                        {
                            CTrendViewerControl child_CTrendViewerControl = getTrendViewerControl(childTV4Directory);
                            tabItemSettingsTable.addRow(new String[] { 
                                        tabIndex.ToString(), 
                                        child_CTabHeaderItem.isFrozen.ToString()
                            });

                            // Position of the graph among the directory's children;
                            // loadTrendViewer maps it back through childNodes[index].
                            int index = 0;
                            foreach (IBaseTreeNode child2 in childTV4Directory.childNodes)
                            {
                                CTrendViewerGraphProperties childGraphProperties = child_CTrendViewerControl.getGraphSettings(child2);
                                Color childLineColor = (childGraphProperties.foreground as SolidColorBrush).Color;
                                // Colours are stored as "0x" followed by two hex digits each for
                                // alpha, red, green and blue, so opaque red becomes "0xFFFF0000".
                                graphSettingsTable.addRow(new String[] { 
                                        tabIndex.ToString(),
                                        index.ToString(), 
                                        "0x" + childLineColor.A.ToString("X2") + childLineColor.R.ToString("X2") + childLineColor.G.ToString("X2") + childLineColor.B.ToString("X2"),
                                        "0x" + childGraphProperties.drawPointColor.A.ToString("X2") + childGraphProperties.drawPointColor.R.ToString("X2") + childGraphProperties.drawPointColor.G.ToString("X2") + childGraphProperties.drawPointColor.B.ToString("X2"),
                                        childGraphProperties.dashStyle.ToString(), 
                                        childGraphProperties.drawPointStyle.ToString()
                                });
                                index++;
                            }
                            tabIndex++;
                        }
                    }
                }
            }
            
            a_ds.addTable(graphSettingsTable);
            a_ds.addTable(tabItemSettingsTable);

            // Table with a single row; loadTrendViewer reads row 0.
            CTurboDataTable onlineSettingsTable = new CTurboDataTable("_ONLINE_SETTINGS");
            onlineSettingsTable.addColumn("onlineModeType");
            onlineSettingsTable.addColumn("samplingTime");
            onlineSettingsTable.addColumn("isOptimizationEnabled");
            onlineSettingsTable.addRow(new String[] { 
                                        this.onlineModeType.ToString(),
                                        this.samplingTime.ToString(),
                                        this.isOptimizationEnabled.ToString()
            });
            a_ds.addTable(onlineSettingsTable);
        }

        /// <summary>
        /// Drops from the saved _TREE table every directory whose tab is frozen and cannot be
        /// unfrozen, which is how loadSingleGraphFileFormat marks log-file tabs. It also drops that
        /// directory's row in _DIRECTORY_LANGUAGE, found through LinkedID.
        /// </summary>
        private void removeDummyGraphs(CTurboDataSet a_ds)
        {
            CTurboDataTable treeTable = a_ds.getTable("_TREE");
            for (int i = 0; i < treeTable.rowCount; i++)
            {
                int id = int.Parse(treeTable.getItem("ID", i));
                // Row IDs are looked up in the live tree, so this has to run against a dataset
                // just written from that same tree.
                IBaseTreeNode node = database.currentTreeTable.nodeDictionary[id];
                if (node.treeItemType == TTreeItemTypes.DIRECTORY)
                {
                    CTabHeaderItem TabHeaderItem = getTabHeaderItem(node as ITV4DirectoryTreeNode);
                    if ((TabHeaderItem.isFreezableChangeable == false) &&
                        (TabHeaderItem.isFrozen == true))
                    {
                        string linkedID = treeTable.getItem("LinkedID", i);
                        treeTable.deleteRow(i);
                        CTurboDataTable languageTable = a_ds.getTable("_DIRECTORY_LANGUAGE");
                        int langIndex = languageTable.findRowIndex("ID", linkedID);
                        if (langIndex >= 0)
                        {
                            languageTable.deleteRow(langIndex);
                        }
                        // Deleting the row shifts the next row into position i, so the index steps
                        // back to examine it.
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the per-module folder under the local application data folder, made of a fixed
        /// subfolder plus the module's ModuleFullKey value, and creates that folder on first use.
        /// </summary>
        private String getUserFolderPath()
        {
            String configFileName = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "IXRIRIO AG\\TROVIS-VIEW 4\\" + (database.getAdditionalValue("ModuleFullKey") as String));
            if (!Directory.Exists(configFileName))
            {
                Directory.CreateDirectory(configFileName);
            }
            return configFileName;
        }

        /// <summary>
        /// File name built from the module name and the current version number: module "M" at
        /// version 3 gives "M_v3_trend.tv4TrendViewer". After a version change it names the new
        /// version's file.
        /// </summary>
        internal String getDefaultFileName()
        {
            return database.moduleName + "_v" + database.versionTable.currentVersionNr + "_trend.tv4TrendViewer";
        }

        /// <summary>
        /// Prefers the user's own saved file when a_bLoadOwnFile is true; otherwise, or if that
        /// file is missing, it takes the file of the same name in the module directory, and if
        /// neither exists nothing is loaded. Load errors go to a message box rather than being
        /// thrown, and events are fired and the first tab selected in every case.
        /// </summary>
        internal void loadDefaultTrendViewerForCurrentVersion(bool a_bLoadOwnFile)
        {
            String filename = "";
            // With a_bLoadOwnFile false the name stays empty, File.Exists returns false, and the
            // file in the module directory is tried.
            if (a_bLoadOwnFile)
            {
                filename = Path.Combine(getUserFolderPath(), getDefaultFileName());
            }
            if (!File.Exists(filename))
            {
                filename = Path.Combine(database.getAdditionalValue("ModuleDirectory") as String, getDefaultFileName());
            }
            if (File.Exists(filename))
            {
                try
                {
                    CTurboDataSet ds = new CTurboDataSet();
                    ds.readXml(filename, false);
                    loadTrendViewer(ds);
                }
                catch (Exception ex)
                {
                    IMessageBoxProvider messageBox = database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
                    messageBox.Show(ex);
                }
            }
            applicationRemoteControl.fireEvents();

            m_ctrlMainTabControl.SelectedIndex = 0;
        }

        /// <summary>
        /// Rebuilds the layout from a dataset written by saveTrendViewer. The tree is loaded and
        /// events are fired first so that the tabs exist before the tables index into
        /// m_ctrlMainTabControl.Items by TabHeaderIndex.
        /// </summary>
        private void loadTrendViewer(CTurboDataSet a_ds)
        {
            applicationRemoteControl.loadVirtualTreeFromDataset(a_ds, CTrendViewerDirectoryType.singelton);
            applicationRemoteControl.fireEvents(true);

            CTurboDataTable tabItemSettingsTable = a_ds.getTable("_TAB_ITEM_SETTINGS");
            for (int i = 0; i < tabItemSettingsTable.rowCount; i++)
            {
                int index = int.Parse(tabItemSettingsTable.getItem("TabHeaderIndex", i));
                bool isForzen = bool.Parse(tabItemSettingsTable.getItem("isForzen", i));
                CTabHeaderItem TabHeaderItem = (m_ctrlMainTabControl.Items[index] as TabItem).Header as CTabHeaderItem;
                TabHeaderItem.isFrozen = isForzen;
            }

            CTurboDataTable graphSettingsTable = a_ds.getTable("_GRAPH_SETTINGS");
            for (int i = 0; i < graphSettingsTable.rowCount; i++)
            {
                int tabIndex = int.Parse(graphSettingsTable.getItem("TabHeaderIndex", i));
                CTabHeaderItem tabHeaderItem = (m_ctrlMainTabControl.Items[tabIndex] as TabItem).Header as CTabHeaderItem;
                CTrendViewerControl trendViewerControl = getTrendViewerControl(tabHeaderItem.treeNode);
                int index = int.Parse(graphSettingsTable.getItem("Index", i));
                // Rows for graphs that the directory no longer has are skipped.
                if (index < tabHeaderItem.treeNode.childNodes.Count)
                {
                    CTrendViewerGraphProperties gp = trendViewerControl.getGraphSettings(tabHeaderItem.treeNode.childNodes[index]);
                    String colorCode = graphSettingsTable.getItem("LineColor", i);
                    // Parses the "0xAARRGGBB" form written by saveTrendViewer: the two characters
                    // after "0x" are alpha, followed by red, green and blue. "0xFF102030" gives A
                    // 255, R 16, G 32, B 48.
                    Color lineColor = Color.FromArgb(Convert.ToByte(colorCode.Substring(2, 2), 16), Convert.ToByte(colorCode.Substring(4, 2), 16), Convert.ToByte(colorCode.Substring(6, 2), 16), Convert.ToByte(colorCode.Substring(8, 2), 16));

                    colorCode = graphSettingsTable.getItem("PointColor", i);
                    Color pointColor = Color.FromArgb(Convert.ToByte(colorCode.Substring(2, 2), 16), Convert.ToByte(colorCode.Substring(4, 2), 16), Convert.ToByte(colorCode.Substring(6, 2), 16), Convert.ToByte(colorCode.Substring(8, 2), 16));

                    gp.foreground = new SolidColorBrush(lineColor);
                    gp.drawPointColor = pointColor;
                    gp.drawPointStyle = (TDrawPointStyles)Enum.Parse(typeof(TDrawPointStyles), graphSettingsTable.getItem("DrawPointStyle", i));
                    gp.dashStyle = (TDashStyle)Enum.Parse(typeof(TDashStyle), graphSettingsTable.getItem("DashStyle", i));
                    trendViewerControl.rebuildList();
                }
            }
            CTurboDataTable onlineSettingsTable = a_ds.getTable("_ONLINE_SETTINGS");
            // Setting these properties can run their change callbacks, which reconcile
            // samplingTime with the mode and may restart online operation.
            this.onlineModeType = (TTrendViewOnlineModeType)Enum.Parse(typeof(TTrendViewOnlineModeType), onlineSettingsTable.getItem("onlineModeType", 0));
            this.samplingTime = (TTrendViewerSamplingTimes)Enum.Parse(typeof(TTrendViewerSamplingTimes), onlineSettingsTable.getItem("samplingTime", 0));
            // Files without this column keep the current optimisation setting.
            if (onlineSettingsTable.containsColumn("isOptimizationEnabled"))
            {
                this.isOptimizationEnabled = bool.Parse(onlineSettingsTable.getItem("isOptimizationEnabled", 0));
            }
            
            // Called directly because the property callback runs only when the value actually
            // changes. This applies the sampling time rule of the mode, joins the host's online
            // mode and updates the title even when the loaded mode equals the current one.
            onOnlineModeTypeChanged();
        }

        /// <summary>
        /// Removes every singelton directory directly under the root. Stepping i back assumes that
        /// deleteVirtualTreeNode takes the child out of childNodes at once, so the next child moves
        /// into position i.
        /// </summary>
        internal void deleteTrendViewerTree()
        {
            for (int i = 0; i < database.currentTreeTable.rootNode.childNodes.Count; i++)
            {
                IBaseTreeNode child = database.currentTreeTable.rootNode.childNodes[i];
                if ((child.treeItemType == TTreeItemTypes.DIRECTORY) && ((child as ITV4DirectoryTreeNode).directoryType == CTrendViewerDirectoryType.singelton))
                {
		    applicationRemoteControl.deleteVirtualTreeNode(child);
		    i--;                    
                }
            }
        }

        public event EventHandler isTrendViewerOnlineChangedEvent
        {
            add { m_isTrendViewerOnlineChangedEvent += value; }
            remove { m_isTrendViewerOnlineChangedEvent -= value; }
        }

        

        public bool isOptimizationEnabled
        {
            get
            {
                return (bool)GetValue(isOptimizationEnabledProperty);
            }
            set
            {
                SetValue(isOptimizationEnabledProperty, value);
            }
        }

        public bool isSomeoneOnline
        {
            get
            {
                return (bool)GetValue(isSomeoneOnlineProperty);
            }
            set
            {
                SetValue(isSomeoneOnlineProperty, value);
            }
        }

        /// <summary>
        /// These callbacks only forward to instance methods; WPF runs them when the effective value
        /// changes, not when the same value is set again.
        /// </summary>
        private static void samplingTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CTrendViewerAddOnWindow)d).onSamplingTimeChanged();
        }

        private static void onlineModeTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CTrendViewerAddOnWindow)d).onOnlineModeTypeChanged();
        }

        public bool hasTrendViewerOnlineError
        {
            get
            {
                return (bool)GetValue(hasTrendViewerOnlineErrorProperty);
            }
            set
            {
                SetValue(hasTrendViewerOnlineErrorProperty, value);
            }
        }

        private static void isTrendViewerOnlineChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CTrendViewerAddOnWindow)d).onIsTrendViewerOnlineChangedEvent();
        }

        public bool isTrendViewerOnline
        {
            get { return (bool)GetValue(isTrendViewerOnlineProperty); }
            set { SetValue(isTrendViewerOnlineProperty, value); }
        }

        public TTrendViewOnlineModeType onlineModeType
        {
            get { return (TTrendViewOnlineModeType)GetValue(onlineModeTypeProperty); }
            set { SetValue(onlineModeTypeProperty, value); }
        }
        public TTrendViewerSamplingTimes samplingTime
        {
            get { return (TTrendViewerSamplingTimes)GetValue(samplingTimeProperty); }
            set { SetValue(samplingTimeProperty, value); }
        }

        #region IAddOnWindow Members

        public Guid guid
        {
            get { return m_guid; }
        }

        public TDockSituations defaultDock
        {
            get { return TDockSituations.RIGHT; }
        }

        public TDockSituations allowedDocking
        {
            get { return TDockSituations.TOP |
                         TDockSituations.RIGHT |
                         TDockSituations.FLOATING |
                         TDockSituations.FULLMODE; }
        }

        /// <summary>
        /// A new Guid parsed from the same fixed string on each call, so every returned value
        /// compares equal.
        /// </summary>
        public Guid mergeWithWindow
        {
            get { return new Guid("7F15F2EE-D2A6-47f9-A65E-11C3E4139314"); }
        }

        public int order
        {
            get { return 2000; }
        }

        public FrameworkElement frameworkElement
        {
            get { return this; }
        }

        public String windowTitle
        {
            get { return m_strWindowTitle; }
        }

        /// <summary>Asks the host to show this window (the menu item).</summary>
        internal void requestVisibility()
        {
            EventHandler handler = m_visiblityRequestedEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public event EventHandler visiblityRequestedEvent
        {
            add { m_visiblityRequestedEvent += value; }
            remove { m_visiblityRequestedEvent -= value; }
        }

	public event PropertyChangedEventHandler PropertyChanged
	{
            add { PropertyChangedEvent += value; }
            remove { PropertyChangedEvent -= value; }
        }

        public Size requestedSize
        {
            get { return new Size(800, 330); }
        }
        #endregion
        
        /// <summary>
        /// A change of sampling time can move the effective mode between individual and following
        /// the host, since MAX lets individual mode follow an online host. The connection is
        /// therefore checked before the title is rebuilt.
        /// </summary>
        private void onSamplingTimeChanged()
        {
            checkOnlineModeType();
            updateWindowTitle();
        }

        /// <summary>
        /// Host mode clears samplingTime to INVALID, and individual mode gets MAX if no sampling
        /// time is set; both assignments run onSamplingTimeChanged. If the effective mode then
        /// follows the host and the host is online, the window goes online; isTrendViewerOnline is
        /// only ever set to true here.
        /// </summary>
        private void onOnlineModeTypeChanged()
        {
            if (onlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
            {
                samplingTime = TTrendViewerSamplingTimes.INVALID;
            }
            else if ((onlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE) &&
                     (samplingTime == TTrendViewerSamplingTimes.INVALID))
            {
                samplingTime = TTrendViewerSamplingTimes.MAX;
            }

            if (internalOnlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
            {
                if (applicationRemoteControl.isOnlineMode)
                {
                    isTrendViewerOnline = true;
                }
            }

            checkOnlineModeType();
            updateWindowTitle();
        }

        /// <summary>
        /// Effective mode: an online window in individual mode with samplingTime MAX counts as
        /// ONLINE_WITH_MAINAPP while the host itself is online, so no second connection is opened
        /// then. In every other case, offline included, onlineModeType is returned unchanged.
        /// </summary>
        internal TTrendViewOnlineModeType internalOnlineModeType
        {
            get
            {
                if (isTrendViewerOnline == true)
                {
                    if ((onlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE) &&
                        (applicationRemoteControl.isOnlineMode == true) &&
                        (samplingTime == TTrendViewerSamplingTimes.MAX))
                    {
                        return TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP;
                    }
                }
                return onlineModeType;
            }
        }

        /// <summary>
        /// Subscribers are told first. Then the window goes online or offline, including starting
        /// or stopping the tab controls, and finally the title is updated.
        /// </summary>
        protected virtual void onIsTrendViewerOnlineChangedEvent()
        {
            if (m_isTrendViewerOnlineChangedEvent != null)
                m_isTrendViewerOnlineChangedEvent(this, EventArgs.Empty);

            if (isTrendViewerOnline == true)
            {
                goOnlineInternal(true);
            }
            else
            {
                goOfflineInternal(true);
            }
            updateWindowTitle();
        }

        /// <summary>
        /// In individual mode this opens a new device connection and returns; the controls are
        /// started and the read timer is set up later in connectCallback. Otherwise the controls
        /// start right away and the unfrozen directories are handed to the host's online mode.
        /// a_bStartOnlineOnControls is false when checkOnlineModeType or appNotClosingEvent only
        /// restart the connection while the controls keep running.
        /// </summary>
        private void goOnlineInternal(bool a_bStartOnlineOnControls)
        {
            m_bStartOnlineInControls = a_bStartOnlineOnControls;
            hasTrendViewerOnlineError = false;
            // Clears a read left pending from an earlier connection, so the first timer tick can
            // read.
            m_bOnlineReadWaiting = false;
            if (internalOnlineModeType == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE)
            {
                m_currentOnlineMode = internalOnlineModeType;
                m_connectionGuid = Guid.NewGuid();
                applicationRemoteControl.beginConnectToDevice(m_connectionGuid, connectCallback, true, null);
            }
            else
            {
                m_currentOnlineMode = internalOnlineModeType;
                startOnlineModeInControls();
                updateSyncOnlineDirectories();
            }
        }

        /// <summary>
        /// Frozen tabs are not started but are marked locked-and-online instead. The flag is reset
        /// afterwards, so a later call does nothing until goOnlineInternal asks again.
        /// </summary>
        private void startOnlineModeInControls()
        {
            if (m_bStartOnlineInControls == true)
            {
                foreach (IBaseTreeNode child in database.currentTreeTable.rootNode.childNodes)
                {
                    if (child.treeItemType == TTreeItemTypes.DIRECTORY)
                    {
                        ITV4DirectoryTreeNode childTV4Directory = child as ITV4DirectoryTreeNode;
                        if (childTV4Directory.directoryType == CTrendViewerDirectoryType.singelton)
                        {
                            CTrendViewerControl child_CTrendViewerControl = getTrendViewerControl(childTV4Directory);
                            if (getTabHeaderItem(childTV4Directory).isFrozen == false)
                            {
                                child_CTrendViewerControl.startOnline();
                                child_CTrendViewerControl.isLockedAndOnline = false;
                            }
                            else
                            {
                                child_CTrendViewerControl.isLockedAndOnline = true;
                            }
                        }
                    }
                }
            }
            m_bStartOnlineInControls = false;
        }

        /// <summary>
        /// Stops only the unfrozen tabs, since frozen ones were not started, and clears the lock
        /// flag on all of them.
        /// </summary>
        private void stopOnlineModeInControls()
        {
            foreach (IBaseTreeNode child in database.currentTreeTable.rootNode.childNodes)
            {
                if (child.treeItemType == TTreeItemTypes.DIRECTORY)
                {
                    ITV4DirectoryTreeNode childTV4Directory = child as ITV4DirectoryTreeNode;
                    if (childTV4Directory.directoryType == CTrendViewerDirectoryType.singelton)
                    {
                        CTrendViewerControl child_CTrendViewerControl = getTrendViewerControl(childTV4Directory);
                        if (getTabHeaderItem(childTV4Directory).isFrozen == false)
                        {
                            child_CTrendViewerControl.stopOnline();
                        }
                        child_CTrendViewerControl.isLockedAndOnline = false;
                    }
                }
            }
        }

        /// <summary>
        /// Restarts online operation, without touching the controls, when the effective mode has
        /// moved away from the running one. Example: the window is online in individual mode at MAX
        /// and the host goes online; internalOnlineModeType becomes ONLINE_WITH_MAINAPP, so the
        /// window's own connection is closed and its directories join the host's online mode.
        /// </summary>
        private void checkOnlineModeType()
        {
            if ((isTrendViewerOnline == true) && (internalOnlineModeType != m_currentOnlineMode))
            {
                goOfflineInternal(false);
                goOnlineInternal(false);
            }
        }

        /// <summary>
        /// Rebuilds the host's sync list from scratch, so that freeze changes and added or removed
        /// tabs are reflected.
        /// </summary>
        private void updateSyncOnlineDirectories()
        {
            removeSyncDirectories();
            addSyncDirectories();
        }

        /// <summary>
        /// Only unfrozen singelton directories are handed to the host.
        /// </summary>
        private void addSyncDirectories()
        {
            foreach (IBaseTreeNode child in database.currentTreeTable.rootNode.childNodes)
            {
                if (child.treeItemType == TTreeItemTypes.DIRECTORY)
                {
                    ITV4DirectoryTreeNode childTV4Directory = child as ITV4DirectoryTreeNode;
                    if ((childTV4Directory.directoryType == CTrendViewerDirectoryType.singelton) && (getTabHeaderItem(childTV4Directory).isFrozen == false))
                    {
                        m_syncOnlineDirTreeNodes.Add(childTV4Directory);
                        applicationRemoteControl.addDirectoryToOnlineMode(childTV4Directory);
                    }
                }
            }
        }

        private void removeSyncDirectories()
        {
            foreach (IBaseDirectoryTreeNode dirTreeNode in m_syncOnlineDirTreeNodes)
            {
                applicationRemoteControl.removeDirectoryFromOnlineMode(dirTreeNode);
            }
            m_syncOnlineDirTreeNodes.Clear();
        }

        /// <summary>
        /// Runs the result on the UI thread. A failed connection sets isTrendViewerOnline to false,
        /// which takes the offline path, and a version conversion ends here without starting the
        /// timer. On success the controls are started and a fresh timer begins polling.
        /// </summary>
        private void connectCallback(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag)
        {
            CWPFInvokeWrapper invoker = new CWPFInvokeWrapper(this);
            invoker.invoke(new MethodInvoker(delegate
                    {
                        if (a_bVersionConverted == true)
                        {
                            return;
                        }
                        if (a_bSuccessful == false)
                        {
                            isTrendViewerOnline = false;
                            return;
                        }

                        startOnlineModeInControls();
                        m_onlineModeTimer = new DispatcherTimer(ONLINE_TIMER_TIMESPAN, DispatcherPriority.Normal,
                                onlineTimerCallback, this.Dispatcher);
                        m_onlineModeTimer.Start();
                    }));
        }

        /// <summary>
        /// Each tick only checks whether a read is due; see checkNextIndividualRead.
        /// </summary>
        private void onlineTimerCallback(object sender, EventArgs args)
        {
            checkNextIndividualRead();
        }

        /// <summary>
        /// Reads all unfrozen singelton directories in one request. If they hold no graphs, nothing
        /// is sent and neither the waiting flag nor the read time changes, so the next tick tries
        /// again.
        /// </summary>
        private void readIndividualDirectories()
        {
            if (isTrendViewerOnline == false)
            {
                return;
            }

            if (m_bInDelete == true)
            {
                return;
            }

            List<IBaseTreeNode> nodes = new List<IBaseTreeNode>();
            int nodeCount = 0;
            foreach (IBaseTreeNode child in database.currentTreeTable.rootNode.childNodes)
            {
                if (child.treeItemType == TTreeItemTypes.DIRECTORY)
                {
                    ITV4DirectoryTreeNode childTV4Directory = child as ITV4DirectoryTreeNode;
                    if ((childTV4Directory.directoryType == CTrendViewerDirectoryType.singelton) && (getTabHeaderItem(childTV4Directory).isFrozen == false))
                    {
                        nodes.Add(childTV4Directory);
                        nodeCount += childTV4Directory.childNodes.Count;
                    }
                }
            }
            if (nodeCount == 0)
            {
                return;
            }
            m_lastOnlineReadTime = DateTime.Now;
            m_bOnlineReadWaiting = true;
            // The result arrives in readIndividualCallback, which clears m_bOnlineReadWaiting.
            applicationRemoteControl.beginReadTreeNodes(nodes, true, false, false, true, readIndividualCallback, null);
        }

        /// <summary>
        /// May run off the UI thread. A read that finished within MIN_SAMPLING_TIME of starting is
        /// followed by a 50 ms sleep, so consecutive reads start at least that far apart. A
        /// success, or an abort by another command, leads to the next check; any other outcome
        /// takes the window offline.
        /// </summary>
        private void readIndividualCallback(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag)
        {
            if ((DateTime.Now - m_lastOnlineReadTime).TotalMilliseconds < MIN_SAMPLING_TIME)
            {
                Thread.Sleep(MIN_SAMPLING_TIME);
            }
            MethodInvoker methodInvoker = new MethodInvoker(delegate
            {
                m_bOnlineReadWaiting = false;

                if ((a_bSuccessful == true) || (a_bAbortedByOtherCommand == true))
                {
                    checkNextIndividualRead();
                }
                else
                {
                    isTrendViewerOnline = false;
                }
            });

            CWPFInvokeWrapper invoker = new CWPFInvokeWrapper(this);
            // The work is called directly when this already runs on the UI thread.
            if (invoker.isInvokeRequired == true)
            {
                invoker.invoke(methodInvoker);
            }
            else
            {
                methodInvoker();
            }
        }

        /// <summary>
        /// Runs on each timer tick and after each completed read, and only in individual mode. The
        /// numeric value of samplingTime is taken as seconds, so a value of 10 gives 10 ×
        /// 10,000,000 ticks, which is 10 seconds. A read starts only when none is pending and that
        /// much time has passed since the last one started.
        /// </summary>
        private void checkNextIndividualRead()
        {
            if (m_currentOnlineMode != TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE)
            {
                return;
            }
            TimeSpan samplingTimeSpan = new TimeSpan((int)samplingTime * TimeSpan.TicksPerSecond);
            if ((m_bOnlineReadWaiting == false) && (DateTime.Now > (m_lastOnlineReadTime + samplingTimeSpan)))
            {
                readIndividualDirectories();
            }
            // Lets a change of host state or of settings switch the mode while polling goes on.
            checkOnlineModeType();
        }

        /// <summary>
        /// Individual mode stops the timer and closes this window's connection; host mode withdraws
        /// the directories from the host's online mode. m_currentOnlineMode becomes NONE in both
        /// cases. Controls are stopped only when asked, which restarts and app closing skip.
        /// </summary>
        private void goOfflineInternal(bool a_bStopOnlineInControls)
        {
            hasTrendViewerOnlineError = false;
            if (m_currentOnlineMode == TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE)
            {
                if (m_onlineModeTimer != null)
                {
                    m_onlineModeTimer.Stop();
                }
                applicationRemoteControl.beginDisconnectFromDevice(m_connectionGuid, null, null);
            }
            else
            {
                removeSyncDirectories();
            }
            m_currentOnlineMode = TTrendViewOnlineModeType.NONE;
            if (a_bStopOnlineInControls == true)
            {
                stopOnlineModeInControls();
            }
        }

        /// <summary>
        /// In host mode the window follows the host's online state. checkOnlineModeType then covers
        /// individual mode at MAX, whose effective mode depends on the host.
        /// </summary>
        private void applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
        {
            if (internalOnlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
            {
                isTrendViewerOnline = applicationRemoteControl.isOnlineMode;
            }
            checkOnlineModeType();
        }

        /// <summary>
        /// Must run once before the window is used. It stores the database and its
        /// ApplicationRemoteControl, subscribes to language, tree, online, version, defaults,
        /// connection and closing events, and registers the TrendViewer.* commands so the host can
        /// call them by name. It then applies the language and finally loads the saved layout.
        /// </summary>
        internal void setDatabase(IBaseDatabase a_database)
        {
            database = a_database;
            database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);

            applicationRemoteControl = database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            applicationRemoteControl.allChangedEvent += new EventHandler<CRebuildAllEventArgs>(m_applicationRemoteControl_allChangedEvent);

            applicationRemoteControl.isOnlineModeChangedEvent += new EventHandler(applicationRemoteControl_isOnlineModeChangedEvent);

            applicationRemoteControl.versionChangedEvent += new EventHandler(applicationRemoteControl_versionChangedEvent);

            applicationRemoteControl.versionChangingEvent += new EventHandler(applicationRemoteControl_versionChangingEvent);

            applicationRemoteControl.versionNotChangedEvent += new EventHandler(applicationRemoteControl_versionNotChangedEvent);

            applicationRemoteControl.onlineModeProblemEvent += new EventHandler<COnlineProblemEventArgs>(applicationRemoteControl_onlineModeProblemEvent);

            applicationRemoteControl.defaultsLoadedEvent += new EventHandler(applicationRemoteControl_defaultsLoadedEvent);

            applicationRemoteControl.isDeviceConnectionOpenChangedEvent += new EventHandler(applicationRemoteControl_isDeviceConnectionOpenChangedEvent);

            // Each command name maps to a private method, and the delegate type fixes the argument
            // the caller must pass, here a file name.
            applicationRemoteControl.registerCommand("TrendViewer.loadLogFile", new loadLogFileDelegate(loadSingleGraphFileFormat));

            applicationRemoteControl.registerCommand("TrendViewer.goOnline", new MethodInvoker(goOnline));

            applicationRemoteControl.registerCommand("TrendViewer.goOffline", new MethodInvoker(goOffline));

            applicationRemoteControl.registerCommand("TrendViewer.switchToIndividualOnlineMode", new MethodInvoker(switchToIndividualOnlineMode));

            applicationRemoteControl.registerCommand("TrendViewer.switchToOnlineWithMainAppMode", new MethodInvoker(switchToOnlineWithMainAppMode));

            applicationRemoteControl.registerCommand("TrendViewer.setOnlineSamplingTime", new setOnlineSamplingTimeDelegate(setOnlineSamplingTime));

            applicationRemoteControl.registerCommand("TrendViewer.enableOptimization", new MethodInvoker(enableOptimization));
            applicationRemoteControl.registerCommand("TrendViewer.disableOptimization", new MethodInvoker(disableOptimization));

            applicationRemoteControl.appClosingEvent += new EventHandler<CAppClosingEventArgs>(applicationRemoteControl_appClosingEvent);
            applicationRemoteControl.appNotClosingEvent += new EventHandler(applicationRemoteControl_appNotClosingEvent);

            updateLanguage();

            loadDefaultTrendViewerForCurrentVersion(true);
        }

        private void goOnline()
        {
            isTrendViewerOnline = true;
        }

        private void goOffline()
        {
            isTrendViewerOnline = false;
        }

        private void switchToIndividualOnlineMode()
        {
            onlineModeType = TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE;
        }

        private void switchToOnlineWithMainAppMode()
        {
            onlineModeType = TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP;
        }

        private void enableOptimization()
        {
            isOptimizationEnabled = true;
        }

        private void disableOptimization()
        {
            isOptimizationEnabled = false;
        }

        /// <summary>
        /// Each check runs in turn and each later one overrides the earlier ones, so 45 sets
        /// EVERY_5_SEC, then EVERY_10_SEC, then EVERY_30_SEC, and ends there. Anything below 5,
        /// negative values included, gives MAX. Each assignment that changes the value runs
        /// onSamplingTimeChanged.
        /// </summary>
        private void setOnlineSamplingTime(int a_nSamplingTime)
        {
            if (a_nSamplingTime < 5)    // 001 sec
            {
                samplingTime = TTrendViewerSamplingTimes.MAX;
            }
            if (a_nSamplingTime >= 5)   // 005 sec
            {
                samplingTime = TTrendViewerSamplingTimes.EVERY_5_SEC;
            }
            if (a_nSamplingTime >= 10)  // 010 sec
            {
                samplingTime = TTrendViewerSamplingTimes.EVERY_10_SEC;
            }
            if (a_nSamplingTime >= 30)  // 030 sec
            {
                samplingTime = TTrendViewerSamplingTimes.EVERY_30_SEC;
            }
            if (a_nSamplingTime >= 60)  // 060 sec
            {
                samplingTime = TTrendViewerSamplingTimes.EVERY_1_MIN;
            }
            if (a_nSamplingTime >= 300) // 300 sec
            {
                samplingTime = TTrendViewerSamplingTimes.EVERY_5_MIN;
            }
        }

        /// <summary>
        /// Does nothing if closing was cancelled. Otherwise the connection is closed while the
        /// controls and isTrendViewerOnline stay as they are, so that appNotClosingEvent can
        /// resume. The layout is then written to the user file for the current version, and an
        /// IOException on saving is ignored.
        /// </summary>
        private void applicationRemoteControl_appClosingEvent(object sender, CAppClosingEventArgs e)
        {
            if (e.cancelClosing == true)
            {
                return;
            }
            if (isTrendViewerOnline == true)
            {
                goOfflineInternal(false);
            }
            CTurboDataSet ds = new CTurboDataSet();
            saveTrendViewer(ds);
            String strFilename = Path.Combine(getUserFolderPath(), getDefaultFileName());
            try
            {
                ds.saveXml(strFilename);
            }
            catch (System.IO.IOException)
            {
                //READ ONLY
            }
        }

        /// <summary>
        /// Closing was called off, so the connection is reopened without restarting the controls,
        /// which were left running.
        /// </summary>
        private void applicationRemoteControl_appNotClosingEvent(object sender, EventArgs e)
        {
            if (isTrendViewerOnline == true)
            {
                goOnlineInternal(false);
            }
        }

        /// <summary>
        /// Clears recorded data in the unfrozen tabs; frozen tabs keep theirs.
        /// </summary>
        private void applicationRemoteControl_defaultsLoadedEvent(object sender, EventArgs e)
        {
            foreach (IBaseTreeNode child in database.currentTreeTable.rootNode.childNodes)
            {
                if (child.treeItemType == TTreeItemTypes.DIRECTORY)
                {
                    ITV4DirectoryTreeNode childTV4Directory = child as ITV4DirectoryTreeNode;
                    if ((childTV4Directory.directoryType == CTrendViewerDirectoryType.singelton) && (getTabHeaderItem(childTV4Directory).isFrozen == false))
                    {
                        getTrendViewerControl(childTV4Directory).clearData();
                    }
                }
            }
        }

        /// <summary>
        /// A reported problem raises the error flag only while online; going online or offline
        /// clears it again.
        /// </summary>
        private void applicationRemoteControl_onlineModeProblemEvent(object sender, COnlineProblemEventArgs e)
        {
            if (isTrendViewerOnline == true)
            {
                hasTrendViewerOnlineError = true;
            }
        }

        /// <summary>
        /// Re-invokes itself on the UI thread when called from another thread. If a device
        /// connection is open while this window follows the host and the host is not online, the
        /// connection identified by m_connectionGuid is closed.
        /// </summary>
        private void applicationRemoteControl_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            CWPFInvokeWrapper invoker = new CWPFInvokeWrapper(this);
            if (invoker.isInvokeRequired == true)
            {
                invoker.invoke(new EventHandler(applicationRemoteControl_isDeviceConnectionOpenChangedEvent), new object[] { sender, e });
                return;
            }

            isSomeoneOnline = applicationRemoteControl.isDeviceConnectionOpen;

            if ((isSomeoneOnline == true) && (onlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP) && (applicationRemoteControl.isOnlineMode == false))
            {
                applicationRemoteControl.beginDisconnectFromDevice(m_connectionGuid, null, null);
            }
        }

        /// <summary>
        /// The version change did not happen, so the layout backed up in versionChangingEvent is
        /// restored.
        /// </summary>
        private void applicationRemoteControl_versionNotChangedEvent(object sender, EventArgs e)
        {
            loadTrendViewer(m_versionChangingBackupDataSet);
            m_versionChangingBackupDataSet = null;
        }

        /// <summary>
        /// Before a version change the layout is kept in memory in case the change is cancelled and
        /// is written to the user file named for the version still current. Then all trend viewer
        /// directories are removed from the tree.
        /// </summary>
        private void applicationRemoteControl_versionChangingEvent(object sender, EventArgs e)
        {
            m_versionChangingBackupDataSet = new CTurboDataSet();
            saveTrendViewer(m_versionChangingBackupDataSet);
            string backupFilename = Path.Combine(getUserFolderPath(), getDefaultFileName());
            // Overwrites the user file of the version being left with the layout as it is now.
            m_versionChangingBackupDataSet.saveXml(backupFilename);
            deleteTrendViewerTree();
        }

        /// <summary>
        /// After a version change the backup is dropped and the layout saved for the new version,
        /// if any, is loaded; in host mode the online state is then synced with the host.
        /// </summary>
        private void applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
        {
            m_versionChangingBackupDataSet = null;
            loadDefaultTrendViewerForCurrentVersion(true);
            if (onlineModeType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
            {
                isTrendViewerOnline = applicationRemoteControl.isOnlineMode;
            }
        }

        /// <summary>
        /// Only tree changes coming from the database are handled. A first pass adds a tab for each
        /// new singelton directory under the root, and a second pass removes tabs whose directory
        /// is no longer a child of the root; then, in host mode, the host sync list is rebuilt.
        /// </summary>
        private void m_applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            if (e.byDatabaseChange == true)
            {
                foreach (IBaseTreeNode child in database.currentTreeTable.rootNode.childNodes)
                {
                    if (child.treeItemType == TTreeItemTypes.DIRECTORY)
                    {
                        ITV4DirectoryTreeNode childTV4Directory = child as ITV4DirectoryTreeNode;
                        if (childTV4Directory.directoryType == CTrendViewerDirectoryType.singelton)
                        {
                            // Set when a tab already exists for this directory, so that no second
                            // tab is made for it.
                            bool bNewChangedDir = false;
                            foreach (var tabControlItem in m_tabHeaderItems)
                            {
                                if (tabControlItem.treeNode == childTV4Directory)
                                {
                                    bNewChangedDir = true;
                                    break;
                                }
                            }

                            if (bNewChangedDir == false)
                            {

                                TabItem tabItem = new TabItem();
                                CTabHeaderItem tabHeaderItem = new CTabHeaderItem(rm);
                                tabHeaderItem.treeNode = childTV4Directory;
                                m_tabHeaderItems.Add(tabHeaderItem);
                                tabItem.Header = tabHeaderItem;
                                tabItem.Content = new CTrendViewerControl()
                                {
                                    trendViewerAddOnWindow = this,
                                    tabHeaderItem = tabHeaderItem
                                };

                                // Inserted before the last item of the tab control while the
                                // header is appended to m_tabHeaderItems, which keeps the index
                                // pairing that the lookup helpers rely on.
                                m_ctrlMainTabControl.Items.Insert(m_ctrlMainTabControl.Items.Count - 1, tabItem);

                                // Only the tab of the directory just made by addNewTrendViewer is
                                // selected, and edit mode for its name waits for its Loaded event.
                                if (m_lastCreatedDir == child)
                                {
                                    m_ctrlMainTabControl.SelectedItem = tabItem;
                                    tabItem.Loaded += new RoutedEventHandler(tabItem_Loaded);
                                }
                                // Tabs added while online start right away.
                                if (isTrendViewerOnline == true)
                                {
                                    (tabItem.Content as CTrendViewerControl).startOnline();
                                }
                            }
                        }
                    }
                }
                {
                    // Second pass: removes the tabs whose directory is gone from the root's
                    // children.
                    for (int i = 0; i < m_tabHeaderItems.Count; i++)
                    {
                        CTabHeaderItem tabHeaderItem = m_tabHeaderItems[i];
                        bool bExists = false;
                        foreach (IBaseTreeNode child in database.currentTreeTable.rootNode.childNodes)
                        {
                            if (child == tabHeaderItem.treeNode)
                            {
                                bExists = true;
                                break;
                            }
                        }

                        if (bExists == false)
                        {
                            // The control's back-reference to this window is cleared before both
                            // lists lose the entry at i, and i steps back because the next entry
                            // moves into position i.
                            getTrendViewerControl(m_tabHeaderItems[i].treeNode).trendViewerAddOnWindow = null;
                            m_ctrlMainTabControl.Items.RemoveAt(i);
                            m_tabHeaderItems.RemoveAt(i);
                            i--;
                        }
                    }

                    // The host sync list is rebuilt so that it holds only directories that still
                    // have tabs.
                    if ((isTrendViewerOnline == true) && (m_currentOnlineMode == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP))
                    {
                        updateSyncOnlineDirectories();
                    }
                }
            }
        }

        /// <summary>
        /// Runs once for the newly created tab: the handler unhooks itself, and the tab name enters
        /// edit mode when the add button asked for it.
        /// </summary>
        private void tabItem_Loaded(object sender, RoutedEventArgs e)
        {
            m_lastCreatedDir = null;
            (sender as TabItem).Loaded -= new RoutedEventHandler(tabItem_Loaded);
            CTabHeaderItem TabHeaderItem = (sender as TabItem).Header as CTabHeaderItem;
            TabHeaderItem.isInEditMode = m_bEditLastCreatedDirNew;
        }

        private void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            updateLanguage();
        }

        /// <summary>
        /// Switches the resource manager to the database language and tells header items and tab
        /// contents about it, then translates this control and rebuilds the title.
        /// </summary>
        private void updateLanguage()
        {
            rm.setLanguage(database.language);
            foreach (CTabHeaderItem item in m_tabHeaderItems)
            {
                item.signalChangedLanguage();
            }

            // Items whose content is not a trend viewer control are skipped.
            foreach (TabItem child in m_ctrlMainTabControl.Items)
            {
                CTrendViewerControl contentCTrendViewerControl = child.Content as CTrendViewerControl;
                if (contentCTrendViewerControl != null)
                {
                    contentCTrendViewerControl.signalChangedLanguage();
                }
            }
            rm.translateControl(this);

            updateWindowTitle();
        }

        /// <summary>
        /// Creates a singelton virtual directory under the root, remembers it so that its tab is
        /// selected once created, and fires the host's events. loadSingleGraphFileFormat calls
        /// getTrendViewerControl right after this, which throws unless a tab exists for the
        /// directory by then.
        /// </summary>
        private ITV4DirectoryTreeNode addNewTrendViewer(bool a_bEditName)
        {
            ITV4DirectoryTreeNode newDir = null;
            newDir = applicationRemoteControl.createVirtualDirectory((IBaseDirectoryTreeNode)database.currentTreeTable.rootNode, CTrendViewerDirectoryType.singelton);
            m_lastCreatedDir = newDir;
            m_bEditLastCreatedDirNew = a_bEditName;

            applicationRemoteControl.fireEvents(true);

            return newDir;
        }

        /// <summary>
        /// Runs addNewTrendViewer on the communication thread with a_bEditName true, so the new tab
        /// opens for naming.
        /// </summary>
        private void m_ctrlAddButton_Click(object sender, RoutedEventArgs e)
        {
            applicationRemoteControl.beginExecuteDelegateInCommunicationThread(new addNewTrendViewerDelegate(addNewTrendViewer), new object[] { true });
        }

        /// <summary>
        /// The DataContext of the delete button is the header item of its tab.
        /// </summary>
        private void m_ctrlDeleteFolderButton_Click(object sender, RoutedEventArgs e)
        {
            CTabHeaderItem tabHeaderItem = (sender as Button).DataContext as CTabHeaderItem;
            deleteTrendViewer(tabHeaderItem);
        }

        /// <summary>
        /// The directory leaves the host's online mode at once. The delete itself and the event
        /// firing are queued to the communication thread, which also clears m_bInDelete.
        /// </summary>
        internal void deleteTrendViewer(CTabHeaderItem a_TabHeaderItem)
        {
            m_bInDelete = true;
            if ((isTrendViewerOnline == true) && (m_currentOnlineMode == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP) && 
                (m_syncOnlineDirTreeNodes.Contains(a_TabHeaderItem.treeNode) == true))
            {
                m_syncOnlineDirTreeNodes.Remove(a_TabHeaderItem.treeNode);
                applicationRemoteControl.removeDirectoryFromOnlineMode(a_TabHeaderItem.treeNode);
            }
            applicationRemoteControl.beginExecuteDelegateInCommunicationThread(new MethodInvoker(delegate
            {
                applicationRemoteControl.deleteVirtualTreeNode(a_TabHeaderItem.treeNode);
                applicationRemoteControl.fireEvents();
                m_bInDelete = false;
            }));
        }

        private void RenameCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Puts the name of the selected tab into edit mode.
        /// </summary>
        private void RenameCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TabItem selTabItem = m_ctrlMainTabControl.SelectedItem as TabItem;
            CTabHeaderItem selTabHeaderItem = selTabItem.Header as CTabHeaderItem;
            selTabHeaderItem.isInEditMode = true;
        }

        /// <summary>
        /// A second click on the same name block more than EDIT_CLICK_TIME after the first starts
        /// editing. A faster click only restarts the timing, and a click on a different block
        /// clears the state without being recorded. Example: clicks at 0 ms and 300 ms restart the
        /// timing at 300; a third click at 900 ms starts editing, since it comes 600 ms later.
        /// </summary>
        private void CEditableTextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_LastClickTime != DateTime.MinValue)
            {
                if (m_lastClickEditTextBlock != sender)
                {
                    m_LastClickTime = DateTime.MinValue;
                    m_lastClickEditTextBlock = null;
                    return;
                }

                if ((DateTime.Now - m_LastClickTime) > EDIT_CLICK_TIME)
                {
                    CEditableTextBlock editableTextBlock = sender as CEditableTextBlock;
                    CTabHeaderItem editableTextBlockContext = editableTextBlock.DataContext as CTabHeaderItem;
                    editableTextBlockContext.isInEditMode = true;
                    m_LastClickTime = DateTime.MinValue;
                    m_lastClickEditTextBlock = null;
                }
                else
                {
                    m_LastClickTime = DateTime.Now;
                    m_lastClickEditTextBlock = sender as CEditableTextBlock;
                }
            }
            else
            {
                m_LastClickTime = DateTime.Now;
                m_lastClickEditTextBlock = sender as CEditableTextBlock;
            }
        }

        /// <summary>
        /// Lets the user pick a .log file and loads it as a new tab.
        /// </summary>
        internal void loadGraph()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = rm.getString("strOpenFileDialogTitle");
            ofd.Filter = "*.log|*.log";

            if (ofd.ShowDialog() == true)
            {
                loadSingleGraphFileFormat(ofd.FileName);
            }
        }

        /// <summary>
        /// Loads a log file as a new frozen tab. The _INFO table must give a COMMENT value, and
        /// _MAIN must have ID, Name, Unit, Color and DrawState columns; the other columns and the
        /// _AXES table are optional. Each _MAIN row becomes one graph whose points come from the
        /// table named by its ID. Any error is shown in a message box, and host events are fired
        /// afterwards in either case.
        /// </summary>
        private void loadSingleGraphFileFormat(String a_strFilename)
        {
            try
            {
                CTurboDataSet ds = new CTurboDataSet();
                ds.readXml(a_strFilename, false);

                CTurboDataTable infoTable = ds.getTable("_INFO");
                if (infoTable == null)
                {
                    throw new System.IO.FileFormatException("Missing _INFO Table");
                }
                if (infoTable.containsColumn("Name") == false)
                {
                    throw new System.IO.FileFormatException("Missing Name column in _INFO Table");
                }
                if (infoTable.containsColumn("Value") == false)
                {
                    throw new System.IO.FileFormatException("Missing Value column in _INFO Table");
                }
                int commentRow = infoTable.findRowIndex("Name", "COMMENT");
                if (commentRow < 0)
                {
                    throw new System.IO.FileFormatException("Missing COMMENT in _INFO Table");
                }
                String comment = infoTable.getItem("Value", commentRow);

                CTurboDataTable mainTable = ds.getTable("_MAIN");
                if (mainTable == null)
                {
                    throw new System.IO.FileFormatException("Missing _MAIN Table");
                }
                if (mainTable.containsColumn("ID") == false)
                {
                    throw new System.IO.FileFormatException("Missing ID column in _MAIN Table");
                }
                if (mainTable.containsColumn("Name") == false)
                {
                    throw new System.IO.FileFormatException("Missing Name column in _MAIN Table");
                }
                if (mainTable.containsColumn("Unit") == false)
                {
                    throw new System.IO.FileFormatException("Missing Unit column in _MAIN Table");
                }
                if (mainTable.containsColumn("Color") == false)
                {
                    throw new System.IO.FileFormatException("Missing Color column in _MAIN Table");
                }
                if (mainTable.containsColumn("DrawState") == false)
                {
                    throw new System.IO.FileFormatException("Missing DrawState column in _MAIN Table");
                }

                // Row 0 of _AXES supplies the standard values passed for every graph, and each
                // graph's YAxeID picks the row for its own y values; without the table all of them
                // stay NaN.
                CTurboDataTable axesTable = ds.getTable("_AXES");
                double standardAbsoluteMin = double.NaN;
                double standardAbsoluteRange = double.NaN;
                double standardCurrentMin = double.NaN;
                double standardCurrentRange = double.NaN;
                if (axesTable != null)
                {
                    standardAbsoluteMin = double.Parse(axesTable.getItem("absoluteMin", 0), NumberFormatInfo.InvariantInfo);
                    standardAbsoluteRange = double.Parse(axesTable.getItem("absoluteRange", 0), NumberFormatInfo.InvariantInfo);
                    standardCurrentMin = double.Parse(axesTable.getItem("currentMin", 0), NumberFormatInfo.InvariantInfo);
                    standardCurrentRange = double.Parse(axesTable.getItem("currentRange", 0), NumberFormatInfo.InvariantInfo);
                }
                // The new tab is named after the file, and it must exist before
                // getTrendViewerControl is called.
                ITV4DirectoryTreeNode newDir = addNewTrendViewer(false);
                ((ITV4Directory)newDir.treeItemDirectory).currentLanguageName = Path.GetFileName(a_strFilename);
                applicationRemoteControl.fireEvents(true);
                CTrendViewerControl trendViewerControl = getTrendViewerControl(newDir);
                trendViewerControl.comment = comment;

                for (int i = 0; i < mainTable.rowCount; i++)
                {
                    // Color holds red in the low byte, then green, then blue: 66051 (0x010203)
                    // gives R 3, G 2, B 1.
                    int colorValue = int.Parse(mainTable.getItem("Color", i));
                    Color lineColor = Color.FromRgb((Byte)(colorValue & 0xff), (Byte)((colorValue >> 8) & 0xff), (Byte)((colorValue >> 16) & 0xff));

                    TDrawPointStyles drawPointStyle = TDrawPointStyles.None;
                    // DrawState codes 0 to 3 map to point styles, and any other code leaves None.
                    // A DrawPointStyle column overrides the result.
                    switch (mainTable.getItem("DrawState", i))
                    {
                        case "0":
                            drawPointStyle = TDrawPointStyles.None;
                            break;
                        case "1":
                            drawPointStyle = TDrawPointStyles.Square;
                            break;
                        case "2":
                            drawPointStyle = TDrawPointStyles.FilledCircle;
                            break;
                        case "3":
                            drawPointStyle = TDrawPointStyles.FilledSquare;
                            break;
                    }
                    if (mainTable.containsColumn("DrawPointStyle") == true)
                    {
                        drawPointStyle = (TDrawPointStyles)System.Enum.Parse(typeof(TDrawPointStyles), mainTable.getItem("DrawPointStyle", i));
                    }

                    TDashStyle dashStyle = TDashStyle.Solid;
                    if (mainTable.containsColumn("DashStyle") == true)
                    {
                        dashStyle = (TDashStyle)System.Enum.Parse(typeof(TDashStyle), mainTable.getItem("DashStyle", i));
                    }

                    // A LineColor column in the "0xAARRGGBB" form overrides the Color value; the
                    // point colour defaults to the line colour unless PointColor is given.
                    if (mainTable.containsColumn("LineColor") == true)
                    {
                        String colorCode = mainTable.getItem("LineColor", i);
                        lineColor = Color.FromArgb(Convert.ToByte(colorCode.Substring(2, 2), 16), Convert.ToByte(colorCode.Substring(4, 2), 16), Convert.ToByte(colorCode.Substring(6, 2), 16), Convert.ToByte(colorCode.Substring(8, 2), 16));
                    }

                    Color pointColor = lineColor;
                    if (mainTable.containsColumn("PointColor") == true)
                    {
                        String colorCode = mainTable.getItem("PointColor", i);
                        pointColor = Color.FromArgb(Convert.ToByte(colorCode.Substring(2, 2), 16), Convert.ToByte(colorCode.Substring(4, 2), 16), Convert.ToByte(colorCode.Substring(6, 2), 16), Convert.ToByte(colorCode.Substring(8, 2), 16));
                    }

                    // ComboboxTable names another table whose Value column supplies one string per
                    // row; an empty name leaves the array null.
                    string[] comboboxTable = null;
                    if (mainTable.containsColumn("ComboboxTable") == true)
                    {
                        String tableName = mainTable.getItem("ComboboxTable", i);
                        if (!String.IsNullOrEmpty(tableName))
                        {
                            CTurboDataTable comboboxCTurboDataTable = ds.getTable(tableName);
                            comboboxTable = new string[comboboxCTurboDataTable.rowCount];
                            for (int k = 0; k < comboboxCTurboDataTable.rowCount; k++)
                            {
                                comboboxTable[k] = comboboxCTurboDataTable.getItem("Value", k);
                            }
                        }
                    }

                    double yAxeStandardAbsoluteMin = double.NaN;
                    double yAxeStandardAbsoluteRange = double.NaN;
                    double yAxeStandardCurrentMin = double.NaN;
                    double yAxeStandardCurrentRange = double.NaN;
                    String fixedYFormatString = "";
                    if (axesTable != null)
                    {
                        int axesRow = axesTable.findRowIndex("ID", mainTable.getItem("YAxeID", i));
                        yAxeStandardAbsoluteMin = double.Parse(axesTable.getItem("absoluteMin", axesRow), NumberFormatInfo.InvariantInfo);
                        yAxeStandardAbsoluteRange = double.Parse(axesTable.getItem("absoluteRange", axesRow), NumberFormatInfo.InvariantInfo);
                        yAxeStandardCurrentMin = double.Parse(axesTable.getItem("currentMin", axesRow), NumberFormatInfo.InvariantInfo);
                        yAxeStandardCurrentRange = double.Parse(axesTable.getItem("currentRange", axesRow), NumberFormatInfo.InvariantInfo);
                    }
                    if (mainTable.containsColumn("FixedYFormatString") == true)
                    {
                        fixedYFormatString = mainTable.getItem("FixedYFormatString", i);
                    }

                    CLoggingDataCore loggingCore = new CLoggingDataCore();

                    List<TGraphPoint> points = (List<TGraphPoint>)loggingCore.graphPoints;
                    CTurboDataTable valueTable = ds.getTable(mainTable.getItem("ID", i));
                    // A missing or empty value table leaves the graph without points.
                    if ((valueTable != null) && (valueTable.rowCount > 0))
                    {
                        if (valueTable.containsColumn("X") == false)
                        {
                            throw new System.IO.FileFormatException("Missing Column X in '" + mainTable.getItem("ID", i) + "' Table");
                        }
                        if (valueTable.containsColumn("Y") == false)
                        {
                            throw new System.IO.FileFormatException("Missing Column Y in '" + mainTable.getItem("ID", i) + "' Table");
                        }

                        points.Capacity = valueTable.rowCount;
                        for (int j = 0; j < valueTable.rowCount; j++)
                        {
                            string yValue = valueTable.getItem("Y", j);
                            // "---" marks a gap: the point is kept with y 0 and flagged invisible.
                            bool isVisible = (yValue != "---");
                            double y = 0;
                            // Without a given format, the decimals of the first value set it:
                            // "12.345" has 6 − 2 − 1 = 3 digits after the point, giving "0.000".
                            if ((j == 0) && (fixedYFormatString == "") && (yValue.IndexOf('.') >= 0))
                            {
                                int number = yValue.Length - yValue.IndexOf('.') - 1;
                                fixedYFormatString = "0." + new string('0', number);
                            }
                            if (isVisible == true)
                            {
                                y = double.Parse(yValue, NumberFormatInfo.InvariantInfo);
                            }
                            // X values are divided by 1000, so 2500 becomes 2.5.
                            points.Add(new TGraphPoint()
                            {
                                x = double.Parse(valueTable.getItem("X", j), NumberFormatInfo.InvariantInfo) / 1000,
                                y = y,
                                isVisible = isVisible
                            });
                        }
                        loggingCore.dataUpdated();
                    }

                    // A name ending in " [ text ]" yields that text as the short name, so "Speed [
                    // S1 ]" gives "S1". The bracket must not open the name and " ]" must end it;
                    // otherwise the short name stays empty.
                    String paramName = mainTable.getItem("Name", i);
                    String paramShortName = "";
                    int bracketIndex = paramName.IndexOf(" [ ");
                    if (bracketIndex > 0)
                    {
                        int lastBracketIndex = paramName.IndexOf(" ]");
                        if ((lastBracketIndex > bracketIndex) && ((lastBracketIndex + 2) == paramName.Length))
                        {
                            paramShortName = paramName.Substring(bracketIndex + 3, lastBracketIndex - bracketIndex - 3);
                        }
                    }

                    trendViewerControl.addDummyParameter(paramName, paramShortName, mainTable.getItem("Unit", i), lineColor, pointColor, drawPointStyle, dashStyle, loggingCore, comboboxTable, fixedYFormatString,
                                            standardAbsoluteMin, standardAbsoluteRange, standardCurrentMin, standardCurrentRange, yAxeStandardAbsoluteMin, yAxeStandardAbsoluteRange, yAxeStandardCurrentMin, yAxeStandardCurrentRange);
                }

                // Frozen and not changeable: the tab is never started or read online, and
                // removeDummyGraphs leaves it out of saved layouts.
                CTabHeaderItem tabHeaderItem = getTabHeaderItem(newDir);
                tabHeaderItem.isFrozen = true;
                tabHeaderItem.isFreezableChangeable = false;
            }
            catch (Exception ex)
            {
                IMessageBoxProvider messageBox = database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
                messageBox.Show(
                    rm.getString("strErrorLoadFile"),
                    ex.Message,
                    rm.getString("strError"),
                    ProviderMessageBoxButtons.OK,
                    ProviderMessageBoxIcon.Error,
                    ProviderMessageBoxDefaultButton.Button1);
            }
            applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// Finds the tab by its position in m_tabHeaderItems, relying on the pairing with
        /// m_ctrlMainTabControl.Items, and throws InvalidOperationException when the directory has
        /// no tab.
        /// </summary>
        private CTabHeaderItem getTabHeaderItem(ITV4DirectoryTreeNode a_TrendViewerDirTreeNode)
        {
            for (int i = 0; i < m_tabHeaderItems.Count; i++)
            {
                if (m_tabHeaderItems[i].treeNode == a_TrendViewerDirTreeNode)
                {
                    TabItem tabItem = m_ctrlMainTabControl.Items[i] as TabItem;
                    return tabItem.Header as CTabHeaderItem;
                }
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Same lookup as getTabHeaderItem, but returns the tab's trend viewer control.
        /// </summary>
        private CTrendViewerControl getTrendViewerControl(ITV4DirectoryTreeNode a_TrendViewerDirTreeNode)
        {
            for (int i = 0; i < m_tabHeaderItems.Count; i++)
            {
                if (m_tabHeaderItems[i].treeNode == a_TrendViewerDirTreeNode)
                {
                    TabItem tabItem = m_ctrlMainTabControl.Items[i] as TabItem;
                    return tabItem.Content as CTrendViewerControl;
                }
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Unfreezing while online restarts the tab's control and, in host mode, hands its
        /// directory back to the host. In individual mode the next read picks it up, since reads
        /// include all unfrozen directories.
        /// </summary>
        private void m_ctrlFreezeToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            if (isTrendViewerOnline == true)
            {
                CTabHeaderItem TabHeaderItem = (sender as FrameworkElement).DataContext as CTabHeaderItem;
                CTrendViewerControl trendViewerControl = getTrendViewerControl(TabHeaderItem.treeNode);
                trendViewerControl.startOnline();
                trendViewerControl.isLockedAndOnline = false;
                if (m_currentOnlineMode == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
                {
                    updateSyncOnlineDirectories();
                }
            }
        }

        /// <summary>
        /// Freezing while online stops the control and marks it locked. In host mode the sync list
        /// is rebuilt without the directory, and individual reads skip it from the next read on.
        /// </summary>
        private void m_ctrlFreezeToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            if (isTrendViewerOnline == true)
            {
                CTabHeaderItem TabHeaderItem = (sender as FrameworkElement).DataContext as CTabHeaderItem;
                CTrendViewerControl trendViewerControl = getTrendViewerControl(TabHeaderItem.treeNode);
                trendViewerControl.stopOnline();
                trendViewerControl.isLockedAndOnline = true;
                if (m_currentOnlineMode == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
                {
                    updateSyncOnlineDirectories();
                }
            }
        }

        private void m_ctrlLoadMenuItem_Click(object sender, RoutedEventArgs e)
        {
            loadGraph();
        }
    }
}
