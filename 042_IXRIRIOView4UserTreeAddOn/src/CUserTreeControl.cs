using System;
using System.Windows;
using System.Windows.Input;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.CommonTreeAddOn;
using IXRIRIO.TurboDataSet;
using System.Collections.Generic;
using System.Windows.Media;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Win32;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace IXRIRIO.View4.UserTreeAddOn
{
    /// <summary>
    ///  User Tree Control
    /// </summary>
    public partial class CUserTreeControl : CCommonBaseTreeControl
    {
        /// <summary>
        /// Up-to-3 most recently loaded and saved user trees are memorized by the user tree add-on.
        /// </summary>
         private const int MAX_RECENT_FILES_COUNT = 3;
        /// <summary>
        /// When dragging something onto the a directory in the tree, this directory automatically expands after some time - to make
        /// it always possible to access to sub directories even when they are not visible because their parent directory is invisible.
        /// </summary>
        private const int EXPEND_SUB_DIRECTORY_TIME = 1000;
        /// <summary>
        /// When dragging something in an scrollviewer, then it scrolls. Tis is the area size (in all 4 directions) where it is active.
        /// </summary>
        private const int SCROLL_AREA_SIZE = 20;
        /// <summary>
        /// GUID of this add-on
        /// </summary>
        private static readonly Guid GUID = new Guid("B86C19F6-7CE2-45c8-9D55-7FDEF2BDBF1C");
        private static readonly TimeSpan EDIT_CLICK_TIME = new TimeSpan(0,0,0,0,500);

        /// <summary>
        /// The fixed tree entry resource manager
        /// </summary>
        private CWPFLanguageResourceManager m_fixedTreeEntryRM = null;

        /// <summary>
        /// When the database version is changed, the tree is unloaded and reloaded.
        /// When the user cancels the adaption of the clipboard and changes back the version to the old value, then
        /// the original tree content cannot be restored from the database connection.
        /// Therefore, a TurboDataSet backup of the content is made when changing the database version and the content
        /// is reloaded from this backup If the version is changed back.
        /// </summary>
        private CTurboDataSet m_versionChangingBackupDataSet = null;

        ///<summary>
        /// When dragging something onto the a directory in the tree, this directory automatically expands. This is the directory.
        ///</summary>
        private TreeViewItem m_DragDropExpandItem = null;
        /// <summary>
        /// Time the mouse button for dragging and dropping was pressed
        /// </summary>
        private DateTime m_DragDropExpandTime = DateTime.MinValue;
        private DateTime m_LastClickTime = DateTime.MinValue;
        private ObservableCollection<object> m_combinedRecentTreesList = new ObservableCollection<object>();
        public IList<object> combinedRecentTreesList { get { return m_combinedRecentTreesList; } }
        /// <summary>
        /// All predefined calculation FileNameEntries
        /// </summary>
        private List<CFileNameEntry> m_fixedTreeFileNames = new List<CFileNameEntry>();
        /// <summary>
        /// All recent used UserTrees Filename entries
        /// </summary>        
        private List<CFileNameEntry> m_rectentTreeFileNames = new List<CFileNameEntry>();
        /// <summary>
        /// List of all default fixed tree file names, for each version one file name
        /// </summary>
        private Dictionary<int, CFileNameEntry> m_defaultFixedTreeFileNameEntry = new Dictionary<int, CFileNameEntry>();
        /// <summary>
        /// The hover tree view item
        /// </summary>
        private TreeViewItem m_hoverTreeViewItem = null;

        /// <summary>
        /// Just created directory. To set it in rename mode when loaded.
        /// </summary>
        private ITV4DirectoryTreeNode m_lastCreatedDirectory = null;

        /// <summary>
        /// Flag to not handle user tree selection changed by the recent file name combobox. This is if the
        /// selection change is caused by the programm itself.
        /// </summary>
        private bool m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
        //Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public CUserTreeControl()
        {   
            InitializeComponent();

            //Make it focusable
            this.Focusable = true;
            ////// Create the resource manager
            m_rm = new CWPFLanguageResourceManager("UserTreeAddOnLanguages.xml");

            // translate the control
            m_rm.translateControl(this);

            m_ctrlTree = m_ctrlUserTree;
            m_bExpandTreeAtStart = false;

            init();

            
            m_ctrlTree.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut,
                                                                        new ExecutedRoutedEventHandler(CutCommandBinding_Executed),
                                                                        new CanExecuteRoutedEventHandler(CutCommandBinding_CanExecute)));
            m_ctrlTree.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste,
                                                                        new ExecutedRoutedEventHandler(PasteCommandBinding_Executed),
                                                                        new CanExecuteRoutedEventHandler(PasteCommandBinding_CanExecute)));


            //Register Drop management
            m_ctrlTree.DragEnter += new System.Windows.DragEventHandler(m_ctrlTree_Dragging);
            m_ctrlTree.DragOver += new System.Windows.DragEventHandler(m_ctrlTree_Dragging);
            m_ctrlTree.Drop += new System.Windows.DragEventHandler(m_ctrlTree_Drop);

            

            // The folder images are set on the shared directory type, so every user tree folder
            // shown anywhere uses these images.
            CUserTreeDirectoryType.singelton.closedFolderImage = this.FindResource("closedUserFolderImage") as ImageSource;
            CUserTreeDirectoryType.singelton.openFolderImage = this.FindResource("openUserFolderImage") as ImageSource;
        }

        /// <summary>
        /// Set the database
        /// </summary>
        /// <param name="a_database"></param>
        public override void setDatabase(IBaseDatabase a_database)
        {            
            base.setDatabase(a_database);

            m_applicationRemoteControl.versionChangingEvent += new EventHandler(m_applicationRemoteControl_versionChangingEvent);
            m_applicationRemoteControl.versionNotChangedEvent += new EventHandler(m_applicationRemoteControl_versionNotChangedEvent);
            m_applicationRemoteControl.versionChangedEvent += new EventHandler(m_applicationRemoteControl_versionChangedEvent);
            m_applicationRemoteControl.appStartedEvent += new EventHandler(m_applicationRemoteControl_appStartedEvent);
            m_applicationRemoteControl.isOnlineModeChangedEvent += new EventHandler(m_applicationRemoteControl_isOnlineModeChangedEvent);
            m_applicationRemoteControl.allChangedEvent += new EventHandler<CRebuildAllEventArgs>(m_applicationRemoteControl_allChangedEvent);
            m_database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);
        }

        void m_applicationRemoteControl_appStartedEvent(object sender, EventArgs e)
        {
            loadRecentFileList();
            loadFixTreeConfig();
            // On startup the user's own saved tree for this version is preferred over the fixed
            // default.
            loadDefaultUserTreeForCurrentVersion(true);
        }

        void m_database_languageChangedEvent(object sender, EventArgs e)
        {
            if (m_fixedTreeEntryRM != null)
            {
                m_fixedTreeEntryRM.setLanguage(m_database.language);
            }
        }

        /// <summary>
        /// Load the fixed tree config
        /// </summary>
        private void loadFixTreeConfig()
        {
            // ModuleDirectory is expected to be set; a null value makes Path.Combine throw,
            // outside the try block.
            string fixedTreeConfigFile = m_database.getAdditionalValue("ModuleDirectory") as string;
            fixedTreeConfigFile = Path.Combine(fixedTreeConfigFile, m_database.moduleName + "_fixedTreeConfig.xml");
            
            if (File.Exists(fixedTreeConfigFile))
            {
                try
                {
                    CTurboDataSet dataset = new CTurboDataSet();
                    dataset.readXml(fixedTreeConfigFile);

                    CTurboDataTable languageTable = dataset.getTable("_Language");
                    if (languageTable == null)
                    {
                        // Missing tables or columns are raised as exceptions so that the single
                        // catch below reports them in one dialog.
                        throw new Exception("Missing Table _Language in " + fixedTreeConfigFile);
                    }
                    else
                    {
                        m_fixedTreeEntryRM = new CWPFLanguageResourceManager(languageTable);
                        m_fixedTreeEntryRM.setLanguage(m_database.language);
                    }


                    CTurboDataTable fixTreeTable = dataset.getTable("FixedTrees");
                    if (fixTreeTable == null)
                    {
                        throw new Exception("Missing Table FixedTrees in " + fixedTreeConfigFile);
                    }

                    if (!fixTreeTable.containsColumn("ID"))
                    {
                        throw new Exception("Missing ID column in " + fixedTreeConfigFile);
                    }
                    if (!fixTreeTable.containsColumn("FileName"))
                    {
                        throw new Exception("Missing FileName column in " + fixedTreeConfigFile);
                    }
                    if (!fixTreeTable.containsColumn("Default"))
                    {
                        throw new Exception("Missing Default column in " + fixedTreeConfigFile);
                    }
                    if (!fixTreeTable.containsColumn("Version"))
                    {
                        throw new Exception("Missing Version column in " + fixedTreeConfigFile);
                    }



                    for (int rowNr = 0; rowNr < fixTreeTable.rowCount; rowNr++)
                    {
                        CFileNameEntry fileNameEntry = new CFileNameEntry(m_fixedTreeEntryRM) { isRecentFileNameEntry = false };
                        
                        fileNameEntry.fullFileName = fixTreeTable.getItem("FileName", rowNr);
                        // A non-numeric Version cell throws here; the catch below reports it, and
                        // rows read before it stay in the list.
                        fileNameEntry.version = Int32.Parse(fixTreeTable.getItem("Version", rowNr));

                        // The Default cell is compared against the exact text "True"; any other
                        // value, casing included, leaves the entry out of the defaults. A later
                        // default row for the same version replaces an earlier one.
                        if (fixTreeTable.getItem("Default", rowNr) == "True")
                        {
                            m_defaultFixedTreeFileNameEntry[fileNameEntry.version] = fileNameEntry;
                        }

                        m_fixedTreeFileNames.Add(fileNameEntry);
                    }

                }
                catch (Exception e)
                {
                    CHandledExceptionDlg.show(e);
                }


            }

            // The combined list is rebuilt even after a failed parse, so any rows read before
            // the error still show up.
            rebuildCombinedRecentTreeList();
        }

        private void rebuildCombinedRecentTreeList()
        {
            // Clearing the collection and resetting SelectedItem both raise SelectionChanged; the
            // flag keeps those events from loading a file.
            m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
            m_combinedRecentTreesList.Clear();
            //Only add those with the current version selected
            foreach (CFileNameEntry fileName in m_fixedTreeFileNames)
            {
                // Only fixed trees for the current database version are offered; recent trees are
                // listed whatever their version.
                if (fileName.version == m_database.versionTable.currentVersionNr)
                {
                    m_combinedRecentTreesList.Add(fileName);
                }
            }

            //Add a separator between those groups
            if (m_combinedRecentTreesList.Count > 0 && m_rectentTreeFileNames.Count > 0)
            {
                m_combinedRecentTreesList.Add(new System.Windows.Controls.Separator());
            }

            //Add the recent tree entries
            foreach (CFileNameEntry fileName in m_rectentTreeFileNames)
            {
                m_combinedRecentTreesList.Add(fileName);
            }
            m_ctrlRecentTreeCombobox.SelectedItem = null;
            m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
        }

        void m_applicationRemoteControl_isOnlineModeChangedEvent(object sender, EventArgs e)
        {
            // The file buttons are turned off in online mode, matching the other editing actions,
            // which are all blocked while online.
            m_ctrlNewButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
            m_ctrlOpenButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
            m_ctrlSaveAsButton.IsEnabled = !m_applicationRemoteControl.isOnlineMode;
        }

        /// <summary>
        /// This Event is fired, when the user attempted to close the main window (X-Button)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Another handler has already cancelled the close, so nothing is saved because the
            // window stays open.
            if (e.Cancel == true)
            {
                return;
            }

            CTurboDataSet dataSet = new CTurboDataSet();
            // On close the user tree is stored in the per-version own file so that it is reloaded
            // at the next start.
            m_applicationRemoteControl.saveVirtualTreeToDataset(dataSet, CUserTreeDirectoryType.singelton);
            string userFolderPath = Path.Combine(getUserFolderPath(), getDefaultFileName());

            try
            {
                dataSet.saveXml(userFolderPath);
            }
            catch (IOException)
            {
                
            }

            saveRecentTreeComboboxSelection();
            saveRecentFileList();
        }


        /// <summary>
        /// Database version changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
        {
            // After a completed change the old version's backup is no longer needed; the new
            // version's tree is loaded from its own file or from a fixed default.
            m_versionChangingBackupDataSet = null;
            // The recent list is stored per version (getRecentFilesFileName adds the version
            // number), so it must be reloaded before the combined list is rebuilt.
            loadRecentFileList();
            rebuildCombinedRecentTreeList();
            loadDefaultUserTreeForCurrentVersion(true);
        }

        
        private string getUserFolderPath()
        {
            // Each module gets its own folder under local application data, named after its
            // ModuleFullKey.
            string userFolderPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"IXRIRIO AG\TROVIS-VIEW 4\" + (m_database.getAdditionalValue("ModuleFullKey") as string));
            if (!Directory.Exists(userFolderPath))
            {
                Directory.CreateDirectory(userFolderPath);
            }

            return userFolderPath;
        }

        /// <summary>
        /// Load User Tree Default
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void loadDefaultMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (checkSave(false) == false)
            {
                return;
            }

            deleteUserTree();
            loadDefaultUserTreeForCurrentVersion(false);
        }

        private void loadDefaultUserTreeForCurrentVersion(bool a_bLoadOwnFile)
        {
            //Assume we have no own version
            string fileName = "";
            bool bSelectLastSelectedUserTree = false;
            if (a_bLoadOwnFile)
            {
                bSelectLastSelectedUserTree = true;
                //We do have an own version, try to load it
                fileName = Path.Combine(getUserFolderPath(), getDefaultFileName());
            }

            CFileNameEntry fixedFileNameEntry = null;
            // When no own file is wanted, fileName stays empty and File.Exists returns false for
            // it, so the fixed default for the version, or the module default file, is used
            // instead.
            if (!File.Exists(fileName))
            {
                //Check if the modul has a default fixed user tree for the current database version
                if (m_defaultFixedTreeFileNameEntry.ContainsKey(m_database.versionTable.currentVersionNr))
                {
                    fixedFileNameEntry = m_defaultFixedTreeFileNameEntry[m_database.versionTable.currentVersionNr];
                    fileName = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, fixedFileNameEntry.fullFileName);
                }
                else
                {
                    fileName = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, getDefaultFileName());
                }

            }

            if (File.Exists(fileName))
            {
                try
                {
                    CTurboDataSet dataset = new CTurboDataSet();
                    dataset.readXml(fileName, false);


                    m_applicationRemoteControl.loadVirtualTreeFromDataset(dataset, CUserTreeDirectoryType.singelton);
                }
                catch (Exception exception)
                {
                    IMessageBoxProvider messageBoxProvider = m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
                    messageBoxProvider.Show(exception.Message, "", m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                }
            }
            // fireEvents runs even when nothing was loaded so the view reflects a tree emptied
            // earlier.
            m_applicationRemoteControl.fireEvents();

            //The fixed tree selection should always be visible in the combo box
            if (fixedFileNameEntry != null)
            {
                m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
                m_ctrlRecentTreeCombobox.SelectedItem = fixedFileNameEntry;
                m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
            }

            // The selection restored from the registry is applied after the fixed default
            // selection, so a stored user choice takes priority.
            if (bSelectLastSelectedUserTree)
            {
                //This updates the combo box to select a user tree file name from the registry
                restoreRecentTreeComboboxSelection();
            }
        }

        private string getDefaultFileName()
        {
            // Example: module "M" at version 3 gives "M_v3_UserTree.TroUserTree". Both the own
            // file and the module default file use this name.
            return m_database.moduleName + "_v" + m_database.versionTable.currentVersionNr + "_UserTree.TroUserTree";
        }

        /// <summary>
        /// User cancelled version change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_applicationRemoteControl_versionNotChangedEvent(object sender, EventArgs e)
        {
            // This assumes versionChangingEvent ran first and filled the backup dataset.
            m_applicationRemoteControl.loadVirtualTreeFromDataset(m_versionChangingBackupDataSet, CUserTreeDirectoryType.singelton);
            m_versionChangingBackupDataSet = null;
        }

        /// <summary>
        /// The user attempts to change the database version
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_applicationRemoteControl_versionChangingEvent(object sender, EventArgs e)
        {
            // The backup must be taken before deleteUserTree further down; versionNotChangedEvent
            // reloads the tree from it, and that is the only copy once the folders are gone.
            m_versionChangingBackupDataSet = new CTurboDataSet();
            m_applicationRemoteControl.saveVirtualTreeToDataset(m_versionChangingBackupDataSet, CUserTreeDirectoryType.singelton);

            string userFolderPath = Path.Combine(getUserFolderPath(), getDefaultFileName());            
            // The same content is also written to the per-version own file, so switching back to
            // this version later reloads it through loadDefaultUserTreeForCurrentVersion(true).
            m_versionChangingBackupDataSet.saveXml(userFolderPath);

            saveRecentTreeComboboxSelection();
            saveRecentFileList();

            //Only delete the user tree, leave the Ixririo Tree untouched
            deleteUserTree();
        }
        
        /// <summary>
        /// Directory Change timer callback
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_args"></param>
        protected override void directoryChangedTimerCallback(object a_sender, EventArgs a_args)
        {            
            base.directoryChangedTimerCallback(a_sender, a_args);

            //Are we currently hoovering over a subtree which is not expanded?
            if (m_DragDropExpandItem != null)
            {
                //Is it time to expand it?
                if ((DateTime.Now - m_DragDropExpandTime).TotalMilliseconds > EXPEND_SUB_DIRECTORY_TIME)
                {
                    //Expand it and stop dragging + dropping
                    m_DragDropExpandTime = DateTime.MinValue;
                    m_DragDropExpandItem.IsExpanded = true;
                    m_DragDropExpandItem = null;
                }
            }
        }


        /// <summary>
        /// Dragging something on the whole tree
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ctrlTree_Dragging(object sender, System.Windows.DragEventArgs e)
        {
            e.Effects = System.Windows.DragDropEffects.None;

            // Only the first data format is read; any other drag payload gives null and the drop
            // is refused.
            List<IBaseTreeNode> nodes = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            if (nodes != null &&
                 m_applicationRemoteControl.isOnlineMode == false)
            {
                e.Effects = System.Windows.DragDropEffects.Copy;

                foreach (IBaseTreeNode node in nodes)
                {
                    //The whole tree only accepts directories
                    if (node.treeItemType != TTreeItemTypes.itiDirectory)
                    {
                        e.Effects = System.Windows.DragDropEffects.None;
                        break;
                    }
                    
                    //It does also not accept root
                    if(node.parentTreeNode == null)
                    {
                        e.Effects = System.Windows.DragDropEffects.None;
                        break;
                    }
                }
            }


            
            checkTreeDraggingScrolling(e);

            e.Handled = true;
        }

        /// <summary>
        /// Draging something over a tree view item.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_Dragging(object sender, System.Windows.DragEventArgs e)
        {
            removeHoverItem();

            List<IBaseTreeNode> nodes = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            if (nodes != null &&
                m_applicationRemoteControl.isOnlineMode == false)
            {
                e.Effects = System.Windows.DragDropEffects.Copy;

                TreeViewItem viewItem = findTreeViewItem(e.Source as DependencyObject);
                if (viewItem != null)
                {
                    //Shall it be expand?
                    if (viewItem != m_DragDropExpandItem)
                    {
                        if (viewItem.HasItems && viewItem.IsExpanded == false)
                        {
                            m_DragDropExpandItem = viewItem;
                            m_DragDropExpandTime = DateTime.Now;
                        }
                        else
                        {
                            m_DragDropExpandItem = null;
                            m_DragDropExpandTime = DateTime.MinValue;
                        }
                    }

                    foreach(IBaseTreeNode node in nodes)
                    {
                        //No, forbidden!
                        if(node.treeItemType == TTreeItemTypes.itiDirectory)
                        {                            
                            //Is it allowed to drop it here?                            
                            if (dropTargetIsInSource(viewItem.Tag as ITV4DirectoryTreeNode, node as ITV4DirectoryTreeNode))
                            {
                                e.Effects = System.Windows.DragDropEffects.None;
                                break;
                            }
                        }
                    }
                    
                    //Hoover it
                    m_hoverTreeViewItem = viewItem;                    
                    viewItem.Background = new LinearGradientBrush( new GradientStopCollection(new GradientStop[]{ new GradientStop(SystemColors.WindowColor, 0), new GradientStop(Colors.LightBlue, 0.45), new GradientStop(Colors.LightBlue,0.55), new GradientStop(SystemColors.WindowColor, 1)})){StartPoint = new System.Windows.Point(0,1), EndPoint = new System.Windows.Point(0,0)};
                    
                }
            }
            else
            {
                e.Effects = System.Windows.DragDropEffects.None;
            }


            checkTreeDraggingScrolling(e);
                        
            e.Handled = true;
        }

        /// <summary>
        /// Check if the mouse position is in the scroll area -> scrolling needed
        /// </summary>
        /// <param name="a_args"></param>
        private void checkTreeDraggingScrolling(System.Windows.DragEventArgs a_args)
        {
            //Check if we have to scroll
            Point mousePos = a_args.GetPosition(m_ctrlTree);
            ScrollViewer viewer = m_ctrlTree.getVisualChildByType(typeof(ScrollViewer)) as ScrollViewer;

            int horizontalScrollBarHeight = 0;
            if (viewer.ComputedHorizontalScrollBarVisibility != System.Windows.Visibility.Collapsed)
            {
                horizontalScrollBarHeight = 18;
            }
            // The bottom scroll zone is moved up by 18 pixels when a horizontal scroll bar is
            // shown, so the zone does not sit under the bar. Example: ActualHeight 300 with the
            // bar gives a zone starting at Y > 262.
            if (mousePos.Y > m_ctrlTree.ActualHeight - SCROLL_AREA_SIZE - horizontalScrollBarHeight && viewer != null)
            {
                // The scroll step grows with how far the pointer is inside the zone, so scrolling
                // speeds up toward the edge.
                viewer.ScrollToVerticalOffset(viewer.VerticalOffset + (mousePos.Y - m_ctrlTree.ActualHeight + SCROLL_AREA_SIZE + horizontalScrollBarHeight));

                //Apparently you need tis a moment to really update...
                System.Threading.Thread.Sleep(50);
            }

            // At the top, Y = 5 scrolls up by 15 units, and Y = 0 by SCROLL_AREA_SIZE.
            if (mousePos.Y < SCROLL_AREA_SIZE && viewer != null)
            {
                viewer.ScrollToVerticalOffset(viewer.VerticalOffset - (SCROLL_AREA_SIZE - mousePos.Y));

                //Apparently you need tis a moment to really update...
                System.Threading.Thread.Sleep(50);
            }


        }

        /// <summary>
        /// Check if the drop target is within the source tree
        /// </summary>
        /// <param name="a_dropTargetNode">The drop target node</param>
        /// <param name="a_dropSourceNode">The node that is just dragged and dropped up on the target</param>
        /// <returns>true - the dro target node is within the source node, false - the target is somewhere else</returns>
        private bool dropTargetIsInSource(ITV4DirectoryTreeNode a_dropTargetNode, ITV4DirectoryTreeNode a_dropSourceNode)
        {
            // The target itself and its ancestors are checked; the loop stops
            // at the root, which has no parent.
            if (a_dropTargetNode == a_dropSourceNode)
            {
                return true;
            }
            while (a_dropTargetNode.parentTreeNode != null)
            {
                a_dropTargetNode = a_dropTargetNode.parentDirectoryTreeNode as ITV4DirectoryTreeNode;
                if (a_dropTargetNode == a_dropSourceNode)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Draging and dropping over, left the item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_PreviewDragLeave(object sender, System.Windows.DragEventArgs e)
        {
            //No backgound color
            removeHoverItem();

            //Disable subtree expanding
            m_DragDropExpandTime = DateTime.MinValue;
            m_DragDropExpandItem = null;

            e.Handled = true;
        }

        /// <summary>
        /// Abort the hover
        /// </summary>
        private void removeHoverItem()
        {
            if (m_hoverTreeViewItem != null)
            {
                m_hoverTreeViewItem.ClearValue(TreeViewItem.BackgroundProperty);
                m_hoverTreeViewItem = null;
            }
        }

        /// <summary>
        /// Something was dropped on a tree view item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeViewItem_Drop(object sender, System.Windows.DragEventArgs e)
        {
            removeHoverItem();

            List<IBaseTreeNode> nodes = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            TreeViewItem viewItem = findTreeViewItem(e.Source as DependencyObject);
            if (viewItem == null)
            {
                return;
            }

            ITV4DirectoryTreeNode currentNode = viewItem.Tag as ITV4DirectoryTreeNode;
            
            // Items are added only to folders whose individualFlag is set; anything else drops
            // nothing but still refreshes the view.
            if (currentNode.treeItemDirectory.individualFlag)
            {
                m_applicationRemoteControl.addVirtualTreeNodesWithSubParameters(currentNode, nodes, CUserTreeDirectoryType.singelton);
            }
                        
            m_applicationRemoteControl.fireEvents();

            e.Handled = true;
        }

        private void m_ctrlTree_Drop(object sender, System.Windows.DragEventArgs e)
        {
            List<IBaseTreeNode> nodes = e.Data.GetData(e.Data.GetFormats()[0]) as List<IBaseTreeNode>;
            
            
            m_applicationRemoteControl.addVirtualTreeNodesWithSubParameters(m_database.currentTreeTable.rootNode as ITV4DirectoryTreeNode, nodes, CUserTreeDirectoryType.singelton);

            m_applicationRemoteControl.fireEvents();

            e.Handled = true;
        }

       

        
        
        /// <summary>
        /// Translate the control to the current language
        /// </summary>
        protected override void updatedLanguage()
        {
            base.updatedLanguage();
            m_rm.translateControl(this);
        }


        /// <summary>
        /// Check if this node is an item of the user tree
        /// </summary>
        /// <param name="a_Node">The node in question</param>
        /// <returns>true - is part of user tree, false - something else</returns>
        protected override bool isItemPartOfTree(IBaseTreeNode a_Node)
        {
            //a folder? Check the folder's directory type
            if (a_Node.treeItemType == TTreeItemTypes.itiDirectory)
            {
                if ((a_Node as ITV4DirectoryTreeNode).directoryType != CUserTreeDirectoryType.singelton)
                {
                    return false;
                }
            }

            if (a_Node.treeItemType == TTreeItemTypes.itiItem)
            {
                if ((a_Node.parentDirectoryTreeNode as ITV4DirectoryTreeNode).directoryType != CUserTreeDirectoryType.singelton)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// GUID used by Factory
        /// </summary>
        public override Guid guid
        {
            get { return GUID; }
        }

        /// <summary>
        /// Order, used by factory
        /// </summary>
        public override int order
        {
            get { return 110; }
        }

        /// <summary>
        /// When a context menu is opened, then the calling user can add anything todo
        /// </summary>
        /// <param name="sender">ContextMenu tha called</param>
        /// <param name="e">Not used here</param>
        protected override void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            base.ContextMenu_Opened(sender, e);

            ContextMenu menu = (ContextMenu)e.Source;
            ITV4DirectoryTreeNode currentNode = (menu.DataContext as CTreeViewEntry).treeNode;


            //Seperator
            menu.Items.Add(new System.Windows.Controls.Separator());

            //Delete Folder
            MenuItem menuItem = new MenuItem() { Header = m_rm.getString("strDeleteFolderMenuItem") };
            menuItem.Command = ApplicationCommands.Delete;

            //m_ctrlAddFolderMenuItem
            MenuItem addFolderMenuItem = new MenuItem() { Header = m_rm.getString("m_ctrlAddRootMenuItem.Header") };
            addFolderMenuItem.Click += new RoutedEventHandler(addFolderMenuItem_Click);
            addFolderMenuItem.Tag = currentNode;
            addFolderMenuItem.IsEnabled = false;
            if (!m_applicationRemoteControl.isOnlineMode && currentNode.treeItemDirectory.individualFlag)
            {
                addFolderMenuItem.IsEnabled = true;
            }

            
            //m_ctrlRenameFolderMenuItem
            MenuItem renameFolderMenuItem = new MenuItem() { Header = m_rm.getString("strRenameFolderMenuItem") };
            renameFolderMenuItem.Command = CEditableTextBlock.renameCommand;
            
            

            menu.Items.Add(addFolderMenuItem);
            menu.Items.Add(menuItem);
            menu.Items.Add(renameFolderMenuItem);

            //-------------------
            //Add-On Interface: Context Menu is being opened
            CContextMenuPopupEventArgs popupEventArgs = new CContextMenuPopupEventArgs(menu, TContextMenuPopupSource.cmpsTreeView);
            popupEventArgs.cancelPopup = false;
            popupEventArgs.addOnName = "UserTreeAddOn";
            popupEventArgs.popupSituation = currentNode; //where was it opened
            m_applicationRemoteControl.onContextMenuPopup(this, popupEventArgs);

            if (popupEventArgs.cancelPopup == true)
            {
                // A cancelled popup is reported by throwing from the Opened handler; this relies
                // on the caller further up catching it.
                throw new NotSupportedException();
            }
        }

        
        /// <summary>
        /// Eventhandler to the Root ContextMenu, which is opened at a spare place within the tree.
        /// </summary>
        private void RootContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            //Except the row of the root node there is no rowcontainer, so that opening of the menu was not handled by
            //the commenobasetreecontrol. so we need to split the events
            ContextMenu menu = (ContextMenu)e.Source;
            // The spare-area menu is built fresh on each opening, so items from earlier openings
            // are removed first.
            menu.Items.Clear();
            
            MenuItem menuItem = new MenuItem() { Header = m_rm.getString("m_ctrlAddRootMenuItem.Header") };
            menuItem.Click += new RoutedEventHandler(m_ctrlAddRootMenuItem_Click);
            menuItem.IsEnabled = false;
            if (!m_applicationRemoteControl.isOnlineMode)
            {
                menuItem.IsEnabled = true;
            }

            MenuItem loadDefaultMenuItem = new MenuItem() { Header = m_rm.getString("m_ctrlLoadDefaultMenuItem.Header") };
            loadDefaultMenuItem.Click += new RoutedEventHandler(loadDefaultMenuItem_Click);
            loadDefaultMenuItem.IsEnabled = false;
            if (!m_applicationRemoteControl.isOnlineMode)
            {                
                string fileName = null;                
                if (m_defaultFixedTreeFileNameEntry.ContainsKey(m_database.versionTable.currentVersionNr))
                {
                    fileName = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, m_defaultFixedTreeFileNameEntry[m_database.versionTable.currentVersionNr].fullFileName);
                }
                else
                {
                    fileName = Path.Combine(m_database.getAdditionalValue("ModuleDirectory") as string, getDefaultFileName());
                }

                // Load default is offered only when the file it would load exists, which is the
                // same file loadDefaultUserTreeForCurrentVersion(false) picks.
                if (File.Exists(fileName))
                {
                    loadDefaultMenuItem.IsEnabled = true;
                }
            }                       
            
            
            menu.Items.Add(menuItem);
            menu.Items.Add(new System.Windows.Controls.Separator());
            menu.Items.Add(loadDefaultMenuItem);

            //-------------------
            //Add-On Interface: Context Menu is being opened
            CContextMenuPopupEventArgs popupEventArgs = new CContextMenuPopupEventArgs(menu, TContextMenuPopupSource.cmpsTreeView);
            popupEventArgs.cancelPopup = false;
            popupEventArgs.addOnName = "UserTreeAddOn";
            popupEventArgs.popupSituation = null; //where was it opened
            m_applicationRemoteControl.onContextMenuPopup(this, popupEventArgs);

            if (popupEventArgs.cancelPopup == true)
            {
                throw new NotSupportedException();
            }
        }

        private void addFolderMenuItem_Click(object sender, RoutedEventArgs e)
        {
            IBaseDirectoryTreeNode currentNode = (e.Source as MenuItem).Tag as IBaseDirectoryTreeNode;
            addSubFolder(currentNode);
        }

        private void addSubFolder(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            if (a_directoryTreeNode.treeItemDirectory.individualFlag == false                || m_applicationRemoteControl.isOnlineMode == true)
            {
                return;
            }

            // The new folder is remembered so that CEditableTextBlock_Loaded can switch it into
            // rename mode once its item has been created.
            m_lastCreatedDirectory =  m_applicationRemoteControl.createVirtualDirectory(a_directoryTreeNode, CUserTreeDirectoryType.singelton);
            m_applicationRemoteControl.fireEvents();
            m_applicationRemoteControl.openDirectory(m_lastCreatedDirectory);
        }


        /// <summary>
        /// Add final folder button bar button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ctrlAddRootMenuItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {   
            addRootFolder();
        }

        private void addRootFolder()
        {

            if (!m_applicationRemoteControl.isOnlineMode)
            {
                
                m_lastCreatedDirectory =  m_applicationRemoteControl.createVirtualDirectory(m_database.currentTreeTable.rootNode as IBaseDirectoryTreeNode, CUserTreeDirectoryType.singelton);

                m_applicationRemoteControl.fireEvents();

                m_applicationRemoteControl.openDirectory(m_lastCreatedDirectory);
            }
        }

        /// <summary>
        /// Find the treeviewitem in the object tree tree, starting at the given element
        /// </summary>
        /// <param name="a_depObject">The element that built the ovject tree</param>
        /// <returns>The corresponding TreeViewItem</returns>
        private TreeViewItem findTreeViewItem(DependencyObject a_depObject)
        {
            while (!(a_depObject is TreeViewItem))
            {
                a_depObject = System.Windows.Media.VisualTreeHelper.GetParent(a_depObject);
                if (a_depObject == null)
                {
                    return null;
                }
            }

            return (TreeViewItem)a_depObject;
        }

        /// <summary>
        /// When a new folder is created, then we set it automatically in edit mode
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CEditableTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            if (m_lastCreatedDirectory == null)
            {
                return;
            }

            TreeViewItem viewItem = findTreeViewItem(sender as DependencyObject);
            if(viewItem == null)
            {
                return;
            }  

            
            // Only the item showing the new folder enters edit mode, and the reference is cleared
            // so that later loads, such as scrolling items back in, do not start editing again.
            if(viewItem.Tag == m_lastCreatedDirectory)
            {
                (sender as CEditableTextBlock).IsInEditMode= true;
                m_lastCreatedDirectory = null;
            }
            

            
        }

        private void CEditableTextBlock_KeyUp(object sender, KeyEventArgs e)
        {
            CEditableTextBlock ctrl_editableTextBlock = sender as CEditableTextBlock;

            // While the text is being edited, keys are handled here so Insert typed in the name
            // box does not create a folder.
            if(ctrl_editableTextBlock.IsInEditMode == true)
            {
                e.Handled = true;
                return;
            }

            TreeViewItem viewItem = findTreeViewItem(ctrl_editableTextBlock);
            if (viewItem == null)
            {
                return;
            }

            if(e.Key == Key.Insert)
            {
                addSubFolder(viewItem.Tag as IBaseDirectoryTreeNode);
                e.Handled = true;
            }
        }

        private void m_ctrlUserTree_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Insert)
            {
                if(m_ctrlTree.SelectedItem != null)
                {
                    addSubFolder((m_ctrlTree.SelectedItem as TreeViewItem).Tag as IBaseDirectoryTreeNode);
                }
                else
                {
                    addRootFolder();
                }

            }
        }

        /// <summary>
        /// Rename Command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RenameCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if(m_ctrlTree.SelectedItem != null)
            {
                ITV4DirectoryTreeNode directory = (m_ctrlTree.SelectedItem as TreeViewItem).Tag as ITV4DirectoryTreeNode;
                if (directory != null &&
                     directory.directoryType == CUserTreeDirectoryType.singelton &&
                     m_applicationRemoteControl.isOnlineMode == false)
                {
                    e.CanExecute = true;
                }
            }
            
        }

        private void RenameCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            //Exactly one was selected
            ITV4DirectoryTreeNode directory = (m_ctrlTree.SelectedItem as TreeViewItem).Tag as ITV4DirectoryTreeNode;

            TreeViewItem item = m_directoryTreeNodesDict[directory] as TreeViewItem;

            m_selectedTreeViewItemBeforeContextMenu = null;
            m_applicationRemoteControl.openDirectory(directory);

            CEditableTextBlock ctrl_editText = item.getVisualChildByName("m_ctrlEditableTextBlock") as CEditableTextBlock;
            ctrl_editText.IsInEditMode = true;
        }

        private void m_ctrlUserTree_endEdit(object sender, RoutedEventArgs e)
        {
            m_applicationRemoteControl.fireEvents();
        }


        protected override void m_ctrlTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            base.m_ctrlTree_SelectedItemChanged(sender, e);
            // The click timer is reset on selection, expand and collapse so those clicks never
            // count as the first half of a rename click.
            m_LastClickTime = DateTime.MinValue;
        }

        protected override void TreeViewItem_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            base.TreeViewItem_MouseLeftButtonDown(sender, e);

            TreeViewItem item = sender as TreeViewItem;
            
            //Not the current directory? Then no editing
            if (item.Tag != m_applicationRemoteControl.currentDirectory)
            {
                return;
            }

            //Don't edit in online mode
            if (m_applicationRemoteControl.isOnlineMode)
            {
                return;
            }

            // Renaming starts on a second click on the already current folder, and only when more
            // than EDIT_CLICK_TIME (500 ms) has passed since the first; a quicker click only
            // restarts the timer, which keeps double clicks from opening the editor.
            if (m_LastClickTime != DateTime.MinValue)
            {
                //So this was an edit click?
                if (DateTime.Now - m_LastClickTime > EDIT_CLICK_TIME)
                {                    
                    //Find the editable text block
                    CEditableTextBlock ctrl_editableTextBlock = item.getVisualChildByName("m_ctrlEditableTextBlock") as CEditableTextBlock;
                    ctrl_editableTextBlock.IsInEditMode = true;
                    m_LastClickTime = DateTime.MinValue;
                }
                else
                {
                    m_LastClickTime = DateTime.Now;
                    return;
                }
            }
            else
            {
                m_LastClickTime = DateTime.Now;
            }
        }

        
        /// <summary>
        /// Delete Command
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (m_ctrlTree.SelectedItem != null)
            {
                ITV4DirectoryTreeNode directory = (m_ctrlTree.SelectedItem as TreeViewItem).Tag as ITV4DirectoryTreeNode;
                if (directory.directoryType == CUserTreeDirectoryType.singelton &&
                    directory.treeItemDirectory.individualFlag == true &&
                     m_applicationRemoteControl.isOnlineMode == false)
                {
                    e.CanExecute = true;
                }
            }
        }

        private void DeleteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (m_ctrlTree.SelectedItem != null)
            {
                ITV4DirectoryTreeNode directory = (m_ctrlTree.SelectedItem as TreeViewItem).Tag as ITV4DirectoryTreeNode;
                if (directory.directoryType == CUserTreeDirectoryType.singelton)
                {
                    // The base class's pending delayed folder change is cleared first so the timer
                    // does not reopen the folder that is about to be deleted.
                    m_lastDirectoryChanged = null;
                    m_lastDirectoryChangedTime = DateTime.MinValue;
                    m_bDirectoryChangedDelayedByContextMenu = false;

                    deleteFolder(directory);
                }
            }

            m_applicationRemoteControl.fireEvents();
        }

        private void deleteFolder(ITV4DirectoryTreeNode a_directoryTreeNode)
        {
            // The parent folder is opened before deleting; if it cannot be opened, the folder is
            // left in place so the current directory never points at a deleted node.
            if (m_applicationRemoteControl.openDirectory(a_directoryTreeNode.parentDirectoryTreeNode as ITV4DirectoryTreeNode) == false)
            {
                return;
            }
            m_applicationRemoteControl.deleteVirtualTreeNode(a_directoryTreeNode);
        }

        private void CutCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (m_ctrlTree.SelectedItem != null)
            {
                ITV4DirectoryTreeNode directory = (m_ctrlTree.SelectedItem as TreeViewItem).Tag as ITV4DirectoryTreeNode;
                if (directory.directoryType == CUserTreeDirectoryType.singelton &&
                    directory.treeItemDirectory.individualFlag == true &&
                     m_applicationRemoteControl.isOnlineMode == false)
                {
                    e.CanExecute = true;
                }
            }
        }

        private void CutCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cut copies and then deletes, so the clipboard already holds the nodes when the
            // folder is removed.
            CopyCommandBinding_Executed(sender, e);
            DeleteCommandBinding_Executed(sender, e);
        }


        private void PasteCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is offered whenever the clipboard has data, whatever the selection; without a
            // selection, the data goes under the root.
            e.CanExecute = m_applicationRemoteControl.clipboardData.Count > 0;
        }

        private void PasteCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {            
            if (m_ctrlTree.SelectedItem != null)
            {
                ITV4DirectoryTreeNode directory = (m_ctrlTree.SelectedItem as TreeViewItem).Tag as ITV4DirectoryTreeNode;
                m_applicationRemoteControl.addVirtualTreeNodesWithSubParameters(directory, m_applicationRemoteControl.clipboardData, CUserTreeDirectoryType.singelton);
            }
            else
            {
                m_applicationRemoteControl.addVirtualTreeNodesWithSubParameters(m_database.currentTreeTable.rootNode as ITV4DirectoryTreeNode, m_applicationRemoteControl.clipboardData, CUserTreeDirectoryType.singelton);
            }

            m_applicationRemoteControl.fireEvents();

        }

        private void m_ctrlNewButton_Click(object sender, RoutedEventArgs e)
        {
            if (checkSave(false))
            {
                deleteUserTree();
                m_applicationRemoteControl.fireEvents();
            }
        }

        /// <summary>
        /// Check if the root contains any folder of the user tree
        /// </summary>
        private bool isUserTreeEmpty()
        {
            for (int childIndex = 0; childIndex < m_database.currentTreeTable.rootNode.childNodes.Count; childIndex++)
            {
                IBaseTreeNode childNode = m_database.currentTreeTable.rootNode.childNodes[childIndex];
                if (childNode.treeItemType == TTreeItemTypes.itiDirectory)
                {
                    if ((childNode as ITV4DirectoryTreeNode).directoryType == CUserTreeDirectoryType.singelton)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        
        /// <summary>
        /// Delete the entire user tree
        /// </summary>
        private void deleteUserTree()
        {
            // The root is opened first whenever the current directory belongs to the user tree, so
            // deleting the folders never leaves a deleted folder open.
            if (m_applicationRemoteControl.currentDirectory != null &&
                m_applicationRemoteControl.currentDirectory.directoryType == CUserTreeDirectoryType.singelton)
            {
                m_applicationRemoteControl.openDirectory(m_database.currentTreeTable.rootNode as ITV4DirectoryTreeNode);
            }

            for (int childIndex = 0; childIndex < m_database.currentTreeTable.rootNode.childNodes.Count; childIndex++)
            {
                IBaseTreeNode childNode = m_database.currentTreeTable.rootNode.childNodes[childIndex];
                if (childNode.treeItemType == TTreeItemTypes.itiDirectory)
                {
                    if ((childNode as ITV4DirectoryTreeNode).directoryType == CUserTreeDirectoryType.singelton)
                    {
                        m_applicationRemoteControl.deleteVirtualTreeNode(childNode);
                        // Walking the index back after each deletion keeps the loop from skipping
                        // the next sibling, because deleteVirtualTreeNode is expected to remove
                        // the child from rootNode.childNodes and shift the later ones down by one.
                        childIndex--;
                    }
                }
            }
        }

        private void m_ctrlOpenButton_Click(object sender, RoutedEventArgs e)
        {
            if (checkSave(false) == false)
            {
                return;
            }

            OpenFileDialog openFileDialog = new OpenFileDialog();
            
            
            String filterString = m_rm.getString("strTroUserTreeFilesFilter");
            openFileDialog.Filter = filterString + "|*.TroUserTree";

            if (openFileDialog.ShowDialog() == true)
            {
                CTurboDataSet dataset = new CTurboDataSet();



                // The backup stays null until the new file has been read, so a file that cannot be
                // parsed fails before the current tree is touched and no restore is needed.
                CTurboDataSet backupDataSet = null;
                try
                {

                    dataset.readXml(openFileDialog.FileName, false);
                    backupDataSet = new CTurboDataSet();
                    m_applicationRemoteControl.saveVirtualTreeToDataset(backupDataSet, CUserTreeDirectoryType.singelton);
                    
                    deleteUserTree();

                    m_applicationRemoteControl.loadVirtualTreeFromDataset(dataset, CUserTreeDirectoryType.singelton);

                    m_applicationRemoteControl.fireEvents();

                    updateRecentFileListWithNewFile(openFileDialog.FileName);
                }
                catch (Exception except)
                {
                    // Failures raised through reflection arrive wrapped, so the innermost
                    // exception is unwrapped to show the real message to the user.
                    while (except is TargetInvocationException && except.InnerException != null)
                    {
                        except = except.InnerException;
                    }
                    IMessageBoxProvider messageBoxProvider = m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
                    messageBoxProvider.Show(m_rm.getString("strErrorLoadFile"), except.Message,
                       m_rm.getString("strError"), ProviderMessageBoxButtons.mbbOK, ProviderMessageBoxIcon.mbiError, ProviderMessageBoxDefaultButton.mbdbOK);

                    try
                    {
                        // The restore runs only when a backup was actually taken and holds tables,
                        // so an empty tree is not reloaded over whatever is left after a failed
                        // load.
                        if (backupDataSet != null && backupDataSet.tableCount > 0)
                        {
                            deleteUserTree();
                            m_applicationRemoteControl.loadVirtualTreeFromDataset(backupDataSet, CUserTreeDirectoryType.singelton);
                        }
                    }
                    catch
                    {
                    }

                    //We might have removed the user tree....
                    m_applicationRemoteControl.fireEvents();
                }
            }
        }


        /// <summary>
        /// Update the recent file coombobox with a new filen, because is was loaded or saved
        /// </summary>
        /// <param name="a_strFileName">The file just opend or saved</param>
        private void updateRecentFileListWithNewFile(string a_strFileName)
        {
            CFileNameEntry recentFileNameEntry = new CFileNameEntry(null) { fullFileName = a_strFileName, isRecentFileNameEntry = true};
            //does it already exist? Then just update is poistion to be on top
            if (m_rectentTreeFileNames.Contains(recentFileNameEntry))
            {
                m_rectentTreeFileNames.Remove(recentFileNameEntry);
            }

            m_rectentTreeFileNames.Add(recentFileNameEntry);

            // The list is kept oldest first, so removing index 0 drops the oldest entry. With
            // MAX_RECENT_FILES_COUNT = 3 and files A, B, C, adding D leaves B, C, D.
            if (m_rectentTreeFileNames.Count > MAX_RECENT_FILES_COUNT)
            {
                m_rectentTreeFileNames.RemoveAt(0);
            }

            rebuildCombinedRecentTreeList();

            m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
            m_ctrlRecentTreeCombobox.SelectedItem = recentFileNameEntry;
            m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
            
        }

        /// <summary>
        /// This event is fired when the user selects a completely different views, CDBObject or some other major selection change
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void m_applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            if (m_bInProgramInternalRecentTreeComboboxSelectionChanged)
            {
                return;
            }

            if (e.byDatabaseChange == true)
            {
                m_ctrlRecentTreeCombobox.SelectedItem = null;
            }
        }

        private void m_ctrlSaveAsButton_Click(object sender, RoutedEventArgs e)
        {
            saveAs();
        }

        private bool saveAs()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = getDefaultFileName();

            String filterString = m_rm.getString("strTroUserTreeFilesFilter");
            saveFileDialog.Filter = filterString + "|*.TroUserTree";

            if (saveFileDialog.ShowDialog() == true)
            {
                CTurboDataSet dataset = new CTurboDataSet();

                try
                {
                    m_applicationRemoteControl.saveVirtualTreeToDataset(dataset, CUserTreeDirectoryType.singelton);
                    dataset.saveXml(saveFileDialog.FileName);
                    updateRecentFileListWithNewFile(saveFileDialog.FileName);
                    return true;
                }
                catch (Exception exception)
                {
                    IMessageBoxProvider messageBoxProvider = m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
                    messageBoxProvider.Show(m_rm.getString("strErrorSaveFile"), exception.Message,
                       m_rm.getString("strError"), ProviderMessageBoxButtons.mbbOK, ProviderMessageBoxIcon.mbiError, ProviderMessageBoxDefaultButton.mbdbOK);
                }
            }

            return false;
        }


        /// <summary>
        /// Check if the current user tree is saved in the selected file of the combo box.
        /// </summary>
        /// <param name="a_bIgnoreSelection">Ignore the selection</param>
        /// <returns></returns>
        private bool checkSave(bool a_bIgnoreSelection)
        {
            if (!isUserTreeEmpty())
            {
                //New selection? Do not ignor selection
                if (m_ctrlRecentTreeCombobox.SelectedItem == null || a_bIgnoreSelection == true)
                {
                    IMessageBoxProvider messageBoxProvider = m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
                    //"Would you like to save your User Tree?"
                    //"If you click On Save, then the changes will be exported to an Savable file. If you " +
                    // "click Don't Save then will you lose the changes that you made."
                    ProviderMessageBoxResultEx result = messageBoxProvider.Show(m_rm.getString("strCheckSave"), m_rm.getString("strCheckSaveDesc"), m_database.getAdditionalValue("ApplicationTitle").ToString(), ProviderMessageBoxButtons.YesNoCancel, ProviderMessageBoxIcon.mbiQuestion, ProviderMessageBoxDefaultButton.Button1);
                    if (result == ProviderMessageBoxResultEx.mbrSave)
                    {
                        // Choosing save continues only if the save really succeeded; a cancelled
                        // file dialog stops the action as well.
                        return saveAs();
                    }
                    else if (result == ProviderMessageBoxResultEx.mbrNoSave)
                    {
                        return true;
                    }
                    else if (result == ProviderMessageBoxResultEx.mbrCancel)
                    {
                        return false;
                    }

                }
            }
            return true;
        }
        

        protected override void onTreeViewItemExpanded(object sender, RoutedEventArgs e)
        {
            m_LastClickTime = DateTime.MinValue;
        }

        protected override void onTreeViewItemCollapsed(object sender, RoutedEventArgs e)
        {
            m_LastClickTime = DateTime.MinValue;
        }

        private void m_ctrlRecentTreeCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_bInProgramInternalRecentTreeComboboxSelectionChanged)
            {
                return;
            }

            if (m_ctrlRecentTreeCombobox.SelectedItem != null)
            {
                if (e.AddedItems.Count==1)
                {
                    // A selection with no previous item removed is treated as a fresh choice, and
                    // only then is the user asked to save the current tree; switching from one
                    // entry to another loads without asking.
                    if ((e.RemovedItems == null || e.RemovedItems.Count == 0))
                    {
                        //This is for the initialization that is causing a selection change. When the application starts is should not come up always like if the 
                        //user wants to change. 
                        if (checkSave(true) == false)
                        {
                            // Cancelling the save prompt drops the selection, which re-enters this
                            // handler with a null item and does nothing there.
                            m_ctrlRecentTreeCombobox.SelectedItem = null;
                            return;
                        }
                    }
                }

                saveRecentTreeComboboxSelection();

                CFileNameEntry fileNameEntry = (CFileNameEntry)m_ctrlRecentTreeCombobox.SelectedItem;
                string fileName;
                if (fileNameEntry.isRecentFileNameEntry)
                {
                    fileName = fileNameEntry.fullFileName;
                }
                else
                {
                    fileName = Path.Combine(m_database.getAdditionalValue("ModuleDirectory").ToString(), fileNameEntry.fullFileName);
                }

                if (System.IO.File.Exists(fileName))
                {
                    try
                    {
                        CTurboDataSet dataset = new CTurboDataSet();
                        dataset.readXml(fileName, false);

                        deleteUserTree();


                        m_applicationRemoteControl.loadVirtualTreeFromDataset(dataset, CUserTreeDirectoryType.singelton);
                        
                    }
                    catch (Exception exception)
                    {
                        IMessageBoxProvider messageBoxProvider = m_database.getAdditionalValue("MessageBoxProvider") as IMessageBoxProvider;
                        messageBoxProvider.Show(exception.Message, "", m_rm.getString("strError"), ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
                    }

                }

                // The flag is raised before fireEvents(true) because that call can raise
                // allChangedEvent, whose handler would otherwise clear the combo box selection
                // that is restored on the next line.
                m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;

                //The Ixririo Tree Does not change, but it is the only way
                //to make the tree update itself and make ALL the nodes unseleted.
                m_applicationRemoteControl.fireEvents(true);
                // The selection is set again after the rebuild so the loaded file stays shown in
                // the combo box even if the event round trip cleared it.
                m_ctrlRecentTreeCombobox.SelectedItem = fileNameEntry;
                m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
            }
        }

        /// <summary>
        /// Saves the current selection in the recen tree combobox
        /// </summary>
        private void saveRecentTreeComboboxSelection()
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + m_database.getAdditionalValue("ModuleFullKey") + @"\AddOns\UserTreeAddOn");
            string fileName = "";
            //when no file is selected, then the name stays empty
            if (m_ctrlRecentTreeCombobox.SelectedItem != null)
            {
                fileName = (m_ctrlRecentTreeCombobox.SelectedItem as CFileNameEntry).fullFileName;
            }

            // The selection is stored under a value named after the version number, so every
            // version remembers its own choice; an empty string means nothing was selected.
            key.SetValue(m_database.versionTable.currentVersionNr.ToString(), fileName);
            key.Close();
        }

        /// <summary>
        /// Restores the last selection of th user tree file name combobo
        /// </summary>
        private void restoreRecentTreeComboboxSelection()
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + m_database.getAdditionalValue("ModuleFullKey") + @"\AddOns\UserTreeAddOn");
            if (key == null)
            {
                return;
            }

            string selectedFileName = key.GetValue(m_database.versionTable.currentVersionNr.ToString()) as string;
            key.Close();

            // The whole list is scanned, so if two entries share the name, the last one ends up
            // selected.
            foreach(object item in m_combinedRecentTreesList)
            {
                if(item is CFileNameEntry && (item as CFileNameEntry).fullFileName == selectedFileName)
                {
                    m_bInProgramInternalRecentTreeComboboxSelectionChanged = true;
                    m_ctrlRecentTreeCombobox.SelectedItem = item;
                    m_bInProgramInternalRecentTreeComboboxSelectionChanged = false;
                }
            }
            
        }
        
        /// <summary>
        /// Save the recent file name list
        /// </summary>
        private void saveRecentFileList()
        {
            
            try
            {
                IsolatedStorageFile isoFile = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
                IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(getRecentFilesFileName(), FileMode.Create, FileAccess.Write, isoFile);
                StreamWriter writer = new StreamWriter(isoStream);

                foreach(CFileNameEntry entry in m_rectentTreeFileNames)
                {
                    writer.WriteLine(entry.fullFileName);
                }
                writer.Close();
            }
            catch (IOException ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Load the recent file name list
        /// </summary>
        private void loadRecentFileList()
        {
            m_rectentTreeFileNames.Clear();
            try
            {
                IsolatedStorageFile isoFile = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
                IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(getRecentFilesFileName(), FileMode.Open, FileAccess.Read, isoFile);
                StreamReader reader = new StreamReader(isoStream);

                string fileName;
                while ((fileName = reader.ReadLine()) != null)
                {
                    //Skip empty lines and anything that can not be a file name
                    if (fileName.Length == 0 || fileName.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                    {
                        continue;
                    }
                    m_rectentTreeFileNames.Add(new CFileNameEntry(null) { fullFileName = fileName, isRecentFileNameEntry = true});
                }

                reader.Close();
            }
            catch (Exception)
            {
            }
        }

        private string getRecentFilesFileName()
        {
            // Backslashes in the module key become underscores so the result is a flat isolated
            // storage file name; the version number is appended directly, with no separator.
            return "RecentUserTrees_" + ((string)m_database.getAdditionalValue("ModuleFullKey")).Replace(@"\", "_") + m_database.versionTable.currentVersionNr.ToString();
        }

        
    }

    
}
