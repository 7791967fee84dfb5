/*
 * Shows a docked developer panel with diagnostic details about one tree node of the database and,
 * if the node is a parameter, about that parameter. setDatabase must be called first: it stores
 * the database, takes the application remote control from it, subscribes to its selection, hover,
 * directory and rebuild events, and each of those events ends in updateInfo. updateInfo picks a
 * node through getNode, makes it the DataContext for the bound checkboxes, and fills the text
 * fields, function buttons, dependency lists and array list. The panel also holds per-node state
 * used by the rest of the application: flag overrides answered through node events, and nodes
 * whose changes pop up a call stack. Keyboard handlers let the user type a tree or item ID to
 * locate and flash a node.
 */
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
    /// <summary>
    /// Interaction logic for CParameterInfoControl.xaml
    /// </summary>
    public partial class CParameterInfoControl : UserControl, IAddOnWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Source of the selection, hover and directory events and of the calls that open
        /// directories, flash nodes and fire events; stays null until setDatabase runs, and
        /// updateInfo does nothing until then.
        /// </summary>
        private IApplicationRemoteControl m_applicationRemoteControl;
        private IBaseDatabase m_database;

        public CParameterInfoControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Forgets the remembered hover node before refreshing, so a node hovered in the previous
        /// directory is not shown again through the fallback in getNode.
        /// </summary>
        private void applicationControlManager_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            m_lastHoverTreeNode = null;
            updateInfo();
        }
        /// <summary>
        /// Same reset as the directory handler, run when everything was rebuilt; a node from before
        /// the rebuild would otherwise be offered again by getNode.
        /// </summary>
        private void allChanged(object sender, EventArgs e)
        {
            m_lastHoverTreeNode = null;
            updateInfo();
        }
        /// <summary>
        /// Same reset for a rebuild of the parameter list and tree visuals.
        /// </summary>
        private void listViewRebuildAndTreeVisuals(object sender, EventArgs e)
        {
            m_lastHoverTreeNode = null;
            updateInfo();
        }

        #region Interfaces

        #region IAddOnWindow Members
        /// <summary>
        /// Fixed identity returned by guid; being static, every instance reports the same value.
        /// </summary>
        static private Guid m_guid = new Guid("7743654E-4097-46dc-A5AB-F633EC80CBA4");
        public Guid guid
        {
            get { return m_guid; }
        }
        public TDockSituations defaultDock
        {
            get { return TDockSituations.Right; }
        }
        public TDockSituations allowedDocking
        {
            get { return TDockSituations.Left | TDockSituations.Right; }
        }
        public Guid mergeWithWindow
        {
            get { return Guid.Empty; }
        }
        public int order
        {
            get { return 1002; }
        }
        public FrameworkElement frameworkElement
        {
            get { return this; }
        }
        public string windowTitle
        {
            get { return "Parameter Info"; }
        }
        public System.Windows.Size requestedSize
        {
            get { return new Size(200, 600); }
        }

        public event EventHandler visiblityRequestedEvent;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #endregion

        #region Internal members


        /// <summary>
        /// Wires the control to a database: the remote control is read from the database's
        /// additional values, five of its events are subscribed, and a first refresh runs once
        /// m_database is set, because updateInfo and checkNewDatabaseVersion read it.
        /// </summary>
        internal void setDatabase(IBaseDatabase a_database)
        {
            m_applicationRemoteControl = a_database.getAdditionalValue("ApplicationRemoteControl") as IApplicationRemoteControl;
            m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += new EventHandler(listViewRebuildAndTreeVisuals); 
            m_applicationRemoteControl.allChangedEvent += new EventHandler<CRebuildAllEventArgs>(allChanged); 
            m_applicationRemoteControl.currentDirectoryChangedEvent += new EventHandler(applicationControlManager_currentDirectoryChangedEvent); 
            m_applicationRemoteControl.currentHoverTreeNodeChangedEvent += new EventHandler(m_applicationRemoteControl_currentHoverTreeNodeChangedEvent);
            m_applicationRemoteControl.currentSelectedTreeNodesChangedEvent += new EventHandler(m_applicationRemoteControl_currentSelectedTreeNodesChangedEvent);
            m_database = a_database;
            updateInfo();
        }

        /// <summary>
        /// A change of the selected nodes can change which node getNode returns, so the whole panel
        /// is rebuilt.
        /// </summary>
        void m_applicationRemoteControl_currentSelectedTreeNodesChangedEvent(object sender, EventArgs e)
        {
            updateInfo();
        }

        /// <summary>
        /// Hovering only matters when not exactly one node is selected, but the refresh is run
        /// every time and getNode decides.
        /// </summary>
        void m_applicationRemoteControl_currentHoverTreeNodeChangedEvent(object sender, EventArgs e)
        {
            updateInfo();
        }

        /// <summary>
        /// Rebuilds the whole panel for the node chosen by getNode; every handler that changes what
        /// is shown ends here. Non-parameter nodes still get the tree section, and parameter nodes
        /// additionally get values, functions, dependencies and array contents.
        /// </summary>
        internal void updateInfo()
        {
            // Runs first so the version-dependent layout is set even when the method returns early
            // below.
            checkNewDatabaseVersion();

            if (m_applicationRemoteControl == null)
                return;
            
            IBaseTreeNode displayNode = null;
            // With more than one selected node no single node can be shown: the panel is emptied,
            // a marker text goes into the tree ID box, and the override panels that
            // checkNewDatabaseVersion may just have made visible are collapsed again.
            if (m_applicationRemoteControl.currentSelectedTreeNodes.Count > 1)
            {
                updateEmptyInfo();
                m_ctrlTIDTextBlock.textBoxInfo = "Mehrfachauswahl";
                m_ctrlTIDTextBlock.Text = "";
                m_ctrlVisibileOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlReadOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlWriteOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlLockedOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlArrayInfoTextBlock.Text = "";
                m_ctrlArrayContentListView.ItemsSource = null;
                return;
            }
            else
                displayNode = getNode();

            if (displayNode == null)
            {
                updateEmptyInfo();
                return;
            }

            // A directory or other non-parameter node is first cleared like an empty selection;
            // the code below then fills in its tree fields and returns before the parameter part.
            if (displayNode.treeItemType != TTreeItemTypes.iTreeParameter)
                updateEmptyInfo();

            // The flag tells the monitor checkbox handlers that the check state is being set here,
            // so they do not subscribe or unsubscribe the node a second time.
            m_bInUpdateInfo = true;
            m_ctrlMonitorParameterChangesCheckBox.IsEnabled = displayNode.treeItemType == TTreeItemTypes.iTreeParameter;
            m_ctrlMonitorParameterChangesCheckBox.IsChecked = m_monitoredTreeNodes.Contains(displayNode);
            m_bInUpdateInfo = false;

            // Set before the override comboboxes below: changing their SelectedIndex raises
            // SelectionChanged, and those handlers write into the entry of the current
            // DataContext, which must be this node.
            this.DataContext = displayNode;

            // Version 4.1 or later (for example 4.1 or 5.0, not 4.0) uses overrides instead of the
            // flag checkboxes; this is the same test as in checkNewDatabaseVersion.
            if (m_database.databaseVersion.Major > 4 || (m_database.databaseVersion.Major == 4 && m_database.databaseVersion.Minor > 0))
            {
                // A node gets its four override handlers only once; membership in m_overrideDict
                // marks that, and the new int[4] of zeros means no override for any of the four
                // flags.
                if (!m_overrideDict.ContainsKey(displayNode))
                {
                    ((ITV4TreeNode)displayNode).isItemVisibleOverrideEvent += CParameterInfoControl_isItemVisibleOverrideEvent;
                    ((ITV4TreeNode)displayNode).isItemReadableOverrideEvent += CParameterInfoControl_isItemReadableOverrideEvent;
                    ((ITV4TreeNode)displayNode).isItemWriteableOverrideEvent += CParameterInfoControl_isItemWriteableOverrideEvent;
                    ((ITV4TreeNode)displayNode).isItemLockedOverrideEvent += CParameterInfoControl_isItemLockedOverrideEvent;
                    m_overrideDict.Add(displayNode, new int[4]);
                }

                // Indexes 0 to 3 hold the visible, readable, writeable and locked override,
                // matching the four event handlers below.
                m_ctrlVisibileOverrideCombobox.SelectedIndex = m_overrideDict[displayNode][0];
                m_ctrlReadOverrideCombobox.SelectedIndex = m_overrideDict[displayNode][1];
                m_ctrlWriteOverrideCombobox.SelectedIndex = m_overrideDict[displayNode][2];
                m_ctrlLockedOverrideCombobox.SelectedIndex = m_overrideDict[displayNode][3];
            }

            // UpdateTarget makes each checkbox re-read its bound value from the DataContext, so
            // flag changes show up even when the same node object stays selected.
            m_ctrlTreeVisibleCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlTreeReadCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlTreeWriteCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlTreeLockedCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();

            m_ctrlParameterVisibleCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlParameterReadCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlParameterWriteCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlParameterLockedCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlActionCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlCommunicationCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlExecuteCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlKeepUnchangedByLoadingDefaultCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlInvalidCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlLowerLimitCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlUpperLimitTextBlock.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlModifiedCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlInfoCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlDirectCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            
            m_ctrlRealVisibleCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlRealReadCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlRealWriteCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();
            m_ctrlRealLockedCheckBox.GetBindingExpression(CheckBox.IsCheckedProperty).UpdateTarget();

            m_ctrlParameterExpander.Visibility = Visibility.Visible;
            m_ctrlEffetiveExpander.Visibility = Visibility.Visible;

            // The ID is shown as the box's info text while Text is cleared, leaving the box empty
            // for typing an ID that m_ctrlTIDTextBlock_KeyDown searches for.
            m_ctrlTIDTextBlock.textBoxInfo = displayNode.id.ToString();
            m_ctrlTIDTextBlock.Text = "";
            m_ctrlParentIDTextBlock.Text = "Parent ID: " + displayNode.parentTreeNode.id.ToString();
            // The next ID is asked from the current tree table for this node.
            m_ctrlNextIDTextBlock.Text = "Next ID:" + m_database.currentTreeTable.getNextIDOfNode(displayNode).ToString();
            m_ctrlParentDirectroyIDTextBlock.Text = "ParentDirID: " + displayNode.parentDirectoryTreeNode.id;

            // The button that jumps to the linked node appears only for virtual linked parameter
            // nodes.
            if (displayNode is CVirtualLinkedParameterTreeNode)
                m_ctrlVirtualLinkedParameterButton.Visibility = Visibility.Visible;
            else
                m_ctrlVirtualLinkedParameterButton.Visibility = Visibility.Collapsed;
            
            // Non-parameter nodes stop here with the parameter section collapsed; everything below
            // needs treeItemParameter.
            if (displayNode.treeItemType != TTreeItemTypes.iTreeParameter)
            {
                m_ctrlParameterExpander.Visibility = Visibility.Collapsed;

                return;
            }
            else
            {
                m_ctrlParameterExpander.Visibility = Visibility.Visible;
                m_ctrlFullNameTextBlock.Text = "FullName:" + ((ITV4TreeNode)displayNode).fullName;
            }
            

            IBaseParameter parameter = displayNode.treeItemParameter;
            
            // Shows decimal and eight-digit lowercase hex, e.g. 26 becomes "26(0x0000001a)"; the
            // same format is used in the array and dependency lists.
            m_ctrlItemIDTextBlock.textBoxInfo = parameter.id.ToString() + "(0x" + parameter.id.ToString("x8") + ")";
            m_ctrlItemIDTextBlock.Text = "";
            m_ctrlHelpTextBlock.Text = "Help: \"" + displayNode.help + "\"";
            m_ctrlNameTextBlock.Text = "Name: \"" + parameter.name + "\"";
            m_ctrlShortNameTextBlock.Text = "ShortName: \"" + parameter.shortName + "\"";
            m_ctrlUnitTextBlock.Text = "Unit: \"" + parameter.unit + "\"";
            m_ctrlCommentTextBlock.Text = "Comment: \"" + parameter.comment + "\"";
            // The raw value box is not overwritten while it has focus, so text the user is typing
            // is kept; a null value is shown as {null} with the box disabled.
            if (!m_ctrlRawValueTextBox.IsFocused)
            {
                if (parameter.Value == null)
                {
                    m_ctrlRawValueTextBox.Text = "{null}";
                    m_ctrlRawValueTextBox.IsEnabled = false;
                }
                else
                {
                    m_ctrlRawValueTextBox.Text = parameter.Value;
                    m_ctrlRawValueTextBox.IsEnabled = true;
                }
            }
            // The processed value comes from getProcessed, next to the raw value above.
            m_ctrlProcValueTextBlock.Text =  "ProcValue: \"" + parameter.getProcessed() + "\"";
            m_ctrlRangeTextBlock.Text = "Range:" + parameter.rangeString;
            m_ctrlIconIndexTextBlock.Text = "IconIndex: " + parameter.iconIndex;

            m_ctrlStatusTextBlock.Text = "Status: " + parameter.statusFlag.ToString();
            m_ctrlHasCommEntriesTextBlock.Text = "hasComm.Entries: " + parameter.hasCommunicationEntries.ToString();
            m_ctrlIsDefaultConstTextBlock.Text = "isDefaultConst: " + parameter.isDefaultValueConst.ToString();
            m_ctrlDatasourceTextBlock.Text = "Datasource: " + ((ITV4Parameter)parameter).parameterSource;
            // Null and empty error messages are shown alike with the {Empty} marker.
            if (String.IsNullOrEmpty(parameter.errorMessage))
                m_ctrlErrorMessageTextBlock.Text = "ErrorMessage: {Empty}";
            else
                m_ctrlErrorMessageTextBlock.Text = "ErrorMessage: \"" + parameter.errorMessage + "\"";

            if (parameter.communicationItem == null)
                m_ctrlCommunicationItemTextBox.Text = "{null}";
            else
                m_ctrlCommunicationItemTextBox.Text = parameter.communicationItem;

            // The unchecked cast keeps the bit pattern of the color value even when it is negative
            // as an int. The top byte becomes alpha, then red, green and blue; for example
            // 0xFF336699 gives A=0xFF, R=0x33, G=0x66, B=0x99.
            UInt32 defaultColor = unchecked((UInt32)((ITV4Parameter)parameter).defaultColor);
            m_ctrlColorRectangle.Fill = new System.Windows.Media.SolidColorBrush(Color.FromArgb(
                unchecked((byte)(defaultColor >> 24)),
                unchecked((byte)(defaultColor >> 16)),
                unchecked((byte)(defaultColor >> 8)),
                unchecked((byte)(defaultColor))));

            // The function buttons are rebuilt on every refresh; without clearing they would pile
            // up.
            m_ctrlFunctionsStackPanel.Children.Clear();
            
            // Each of these names gets a button only when the parameter's own runtime type
            // declares that method (see addOverwrittenFunctionButton).
            string[] functionNameArray = new string[] { "preRead", "postRead", "preWrite", "postWrite", "preEdit", "postEdit" };
            foreach (string functionName in functionNameArray)
            {
                addOverwrittenFunctionButton(functionName, parameter);
            }
            // doEdit is looked up by name alone, so an inherited doEdit is found too, and its
            // button is added without the declaring-type test.
            MethodInfo doEditInfo = parameter.GetType().GetMethod("doEdit");
            addFunctionButton("doEdit", doEditInfo);

            // These three helpers read the node from DataContext, so they must run after it was
            // set above.
            updateDepList();

            updateTreeDepList();

            updateArrayInfo();
        }

        /// <summary>
        /// Fills the array section for the current node. A parameter with dimension 1 shows no
        /// element list; otherwise element i has the parameter ID id + i * dimensionIDInc, e.g. id
        /// 100, dimension 3, increment 2 gives IDs 100, 102 and 104, each read from the current
        /// parameter table.
        /// </summary>
        private void updateArrayInfo()
        {
            IBaseTreeNode displayNode = this.DataContext as IBaseTreeNode;
            if (displayNode == null)
                return;

            CBaseParameter parameter = displayNode.treeItemParameter as CBaseParameter;
            m_ctrlArrayInfoTextBlock.Text = "Array:[" + parameter.dimension + "," + parameter.dimensionIDInc + "]";
            if (parameter.dimension == 1)
            {
                m_ctrlArrayContentListView.ItemsSource = null;
                return;
            }
            List<CArrayInfoEntry> newArrayContentList = new List<CArrayInfoEntry>();
            for (int i = 0; i < parameter.dimension; i++)
            {
                IBaseParameter currentParameter = m_database.currentParameterTable.parameters[parameter.id + i * parameter.dimensionIDInc];
                newArrayContentList.Add(new CArrayInfoEntry()
                {
                    ID = currentParameter.id + "(0x" + currentParameter.id.ToString("x8") + ")",
                    Value = currentParameter.Value,
                    ParameterSource = ((ITV4Parameter)currentParameter).parameterSource.ToString(),
                });
            }
            m_ctrlArrayContentListView.ItemsSource = newArrayContentList;
        }

        /// <summary>
        /// One row of the array list view; all values are pre-formatted strings for display.
        /// </summary>
        public class CArrayInfoEntry
        {
            public String ID { get; set; }
            public String Value { get; set; }
            public String ParameterSource { get; set; }
        }
        /// <summary>
        /// Lists the parameters that depend on the shown parameter, for the source chosen in the
        /// combobox, resolved fully when the ResolveAll checkbox is ticked; each entry reads
        /// "id(0xhex):name". Rerun when the combobox or checkbox changes.
        /// </summary>
        private void updateDepList()
        {
            IBaseTreeNode displayNode = this.DataContext as IBaseTreeNode;
            if (displayNode == null)
                return;

            IBaseParameter parameter = displayNode.treeItemParameter;

            TDependencyResolveFlags dependecyResolveFlags = TDependencyResolveFlags.None;
            if (m_ctrlResolveAllCheckBox.IsChecked == true)
                dependecyResolveFlags = TDependencyResolveFlags.ResolveAll;

            m_ctrlDirectDependentParameters.ItemsSource = parameter.getDependentParameters(m_ctrlDepSourceCombobox.SelectedItem.ToString(), dependecyResolveFlags).Select<IBaseParameter, String>((p) => { return p.id.ToString() + "(0x" + p.id.ToString("x8") + "):" + p.name; });
        }

        /// <summary>
        /// Same as updateDepList, but asks the current tree table about the shown node's tree ID,
        /// using the tree-side combobox and checkbox.
        /// </summary>
        private void updateTreeDepList()
        {
            IBaseTreeNode displayNode = this.DataContext as IBaseTreeNode;
            if (displayNode == null)
                return;

            TDependencyResolveFlags dependecyResolveFlags = TDependencyResolveFlags.None;
            if (m_ctrlTreeResolveAllCheckBox.IsChecked == true)
                dependecyResolveFlags = TDependencyResolveFlags.ResolveAll;

            m_ctrlTreeDirectDependentParameters.ItemsSource = m_database.currentTreeTable.getDependentParameters(m_ctrlTreeDepSourceCombobox.SelectedItem.ToString(), displayNode.id, dependecyResolveFlags).Select<IBaseParameter, String>((p) => { return p.id.ToString() + "(0x" + p.id.ToString("x8") + "):" + p.name; });
        }

        #region Override Comboboxes
        /// <summary>
        /// Per-node override choices, keyed by node and filled by updateInfo when a node is first
        /// shown with a 4.1 or later database; entries are never removed here.
        /// </summary>
        Dictionary<IBaseTreeNode, int[]> m_overrideDict = new Dictionary<IBaseTreeNode, int[]>();

        /// <summary>
        /// Answers the node's visible query: a missing entry or value 0 leaves e.result as the node
        /// set it, 1 forces true and any other index, e.g. 2, forces false. The next three handlers
        /// do the same with slots 1, 2 and 3.
        /// </summary>
        void CParameterInfoControl_isItemVisibleOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            if (!m_overrideDict.ContainsKey((IBaseTreeNode)sender))
                return;
            int overrideType = m_overrideDict[(IBaseTreeNode)sender][0];
            if (overrideType == 0)
                return;

            e.result = overrideType == 1;
        }
        void CParameterInfoControl_isItemReadableOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            if (!m_overrideDict.ContainsKey((IBaseTreeNode)sender))
                return;
            int overrideType = m_overrideDict[(IBaseTreeNode)sender][1];
            if (overrideType == 0)
                return;

            e.result = overrideType == 1;
        }
        void CParameterInfoControl_isItemWriteableOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            if (!m_overrideDict.ContainsKey((IBaseTreeNode)sender))
                return;
            int overrideType = m_overrideDict[(IBaseTreeNode)sender][2];
            if (overrideType == 0)
                return;

            e.result = overrideType == 1;
        }
        void CParameterInfoControl_isItemLockedOverrideEvent(object sender, CIsItemOverrideEventArgs e)
        {
            if (!m_overrideDict.ContainsKey((IBaseTreeNode)sender))
                return;
            int overrideType = m_overrideDict[(IBaseTreeNode)sender][3];
            if (overrideType == 0)
                return;

            e.result = overrideType == 1;
        }

        /// <summary>
        /// Stores the chosen index for the shown node, then invalidates and fires events so the
        /// application re-evaluates the flags, which now pass through the override handlers. The
        /// next three handlers do the same for read, write and locked.
        /// </summary>
        private void m_ctrlVisibileOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext == null)
                return;
            m_overrideDict[(IBaseTreeNode)this.DataContext][0] = m_ctrlVisibileOverrideCombobox.SelectedIndex;
            m_applicationRemoteControl.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        private void m_ctrlReadOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext == null)
                return;
            m_overrideDict[(IBaseTreeNode)this.DataContext][1] = m_ctrlReadOverrideCombobox.SelectedIndex;
            m_applicationRemoteControl.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        private void m_ctrlWriteOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext == null)
                return;
            m_overrideDict[(IBaseTreeNode)this.DataContext][2] = m_ctrlWriteOverrideCombobox.SelectedIndex;
            m_applicationRemoteControl.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }

        private void m_ctrlLockedOverrideCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.DataContext == null)
                return;
            m_overrideDict[(IBaseTreeNode)this.DataContext][3] = m_ctrlLockedOverrideCombobox.SelectedIndex;
            m_applicationRemoteControl.invalidateAll();
            m_applicationRemoteControl.fireEvents();
        }
        #endregion

        /// <summary>
        /// Switches the layout by database version: from 4.1 on the tree flag checkboxes and the
        /// parameter visible and locked checkboxes are hidden, read and write are disabled, and the
        /// override panels are shown; older versions hide the override panels. A null database
        /// leaves the layout unchanged.
        /// </summary>
        private void checkNewDatabaseVersion()
        {

            if (m_database == null)
                return;
            if (m_database.databaseVersion.Major > 4 || (m_database.databaseVersion.Major == 4 && m_database.databaseVersion.Minor > 0))
            {
                m_ctrlTreeVisibleCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlTreeReadCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlTreeWriteCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlTreeLockedCheckBox.Visibility = Visibility.Collapsed;

                m_ctrlParameterVisibleCheckBox.Visibility = Visibility.Collapsed;
                m_ctrlParameterReadCheckBox.IsEnabled = false;
                m_ctrlParameterWriteCheckBox.IsEnabled = false;
                m_ctrlParameterLockedCheckBox.Visibility = Visibility.Collapsed;

                m_ctrlVisibileOverrideComboboxStackPanel.Visibility = Visibility.Visible;
                m_ctrlReadOverrideComboboxStackPanel.Visibility = Visibility.Visible;
                m_ctrlWriteOverrideComboboxStackPanel.Visibility = Visibility.Visible;
                m_ctrlLockedOverrideComboboxStackPanel.Visibility = Visibility.Visible;
            }
            else
            {
                m_ctrlVisibileOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlReadOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlWriteOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
                m_ctrlLockedOverrideComboboxStackPanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Subscribed for monitored nodes only; reports where a parameter's flags were changed.
        /// </summary>
        void treeItemParameter_parameterFlagsChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            showCallStack("Parameter(PID=" + a_sender.id + ")-Flags haben sich geändert an:");
        }

        /// <summary>
        /// Subscribed for monitored nodes only; reports where a parameter's value was changed.
        /// </summary>
        void treeItemParameter_parameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            showCallStack("Parameter(PID=" + a_sender.id + ")-Wert hat sich geändert an:");
        }

        /// <summary>
        /// True only while updateInfo sets the monitor checkbox itself.
        /// </summary>
        bool m_bInUpdateInfo;
        /// <summary>
        /// Last non-null hover node, used by getNode when nothing is hovered; the rebuild and
        /// directory handlers reset it to null.
        /// </summary>
        IBaseTreeNode m_lastHoverTreeNode;
        void m_lastTreeNode_treeFlagsChangedEvent(IBaseTreeNode a_sender, EventArgs a_args)
        {
            showCallStack("Parameter-Tree-Flags(PID=" + a_sender.id + ") haben sich geändert an:");
        }
        /// <summary>
        /// Nodes whose changes are reported; updateInfo reads it to set the monitor checkbox, and
        /// the Checked and Unchecked handlers add and remove entries.
        /// </summary>
        List<IBaseTreeNode> m_monitoredTreeNodes = new List<IBaseTreeNode>();
        
        /// <summary>
        /// StackTrace(2) skips this method and the change handler that called it, so the trace
        /// starts where the change came from. Traces longer than 2000 characters are cut to 2000
        /// and marked with "...". The message box provider is taken from the database's additional
        /// values.
        /// </summary>
        private void showCallStack(String a_strMessage)
        {
            IMessageBoxProvider messageBoxProvider = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");
            string strStackTrace = (new StackTrace(2)).ToString();
            if (strStackTrace.Length > 2000)
                strStackTrace = strStackTrace.Substring(0, 2000) + "...";
            messageBoxProvider.Show(
                    a_strMessage,
                    strStackTrace,
                    "Änderungs-Info",
                    ProviderMessageBoxButtons.OK,
                    ProviderMessageBoxIcon.Information,
                    ProviderMessageBoxDefaultButton.Button1
                );
        }
        /// <summary>
        /// Picks the node to show: exactly one selected node wins; otherwise the hover node, or the
        /// remembered last hover node. A non-null hover is remembered on every call. Nodes whose ID
        /// is not in the current tree table's dictionary give null, so nodes from a replaced tree
        /// are not shown.
        /// </summary>
        private IBaseTreeNode getNode()
        {
            IBaseTreeNode displayNode = null;
            if (m_applicationRemoteControl.currentSelectedTreeNodes.Count == 1)
                displayNode = m_applicationRemoteControl.currentSelectedTreeNodes[0];
            else
            {
                displayNode = m_applicationRemoteControl.currentHoverTreeNode;
                if (displayNode == null)
                    displayNode = m_lastHoverTreeNode;
            }

            if (m_applicationRemoteControl.currentHoverTreeNode != null)
                m_lastHoverTreeNode = m_applicationRemoteControl.currentHoverTreeNode;

            if (displayNode == null)
                return null;
            if (!m_database.currentTreeTable.nodeDictionary.ContainsKey(displayNode.id))
                return null;

            return displayNode;
        }

        /// <summary>
        /// GetMethod asks for the overload taking one IList&lt;IDelayedOperation&gt;; the
        /// DeclaringType test passes only when the parameter's own class declares it, so methods
        /// inherited from a base class get no button.
        /// </summary>
        private void addOverwrittenFunctionButton(string a_strFunction, IBaseParameter a_parameter)
        {
            Type currentType = a_parameter.GetType();
            MethodInfo methodInfo = currentType.GetMethod(a_strFunction, new Type[] { typeof(IList<IDelayedOperation>) });
            if (methodInfo != null && methodInfo.DeclaringType == currentType)
                addFunctionButton(a_strFunction, methodInfo);
        }
        /// <summary>
        /// The MethodInfo goes into the button's Tag so that one shared click handler can call
        /// whichever method the button stands for.
        /// </summary>
        private void addFunctionButton(string a_strFunction, MethodInfo a_MethodInfo)
        {
            Button newButton = new Button();
            newButton.Margin = new Thickness(2);
            newButton.Content = a_strFunction + "()";
            newButton.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            newButton.Tag = a_MethodInfo;
            newButton.Click += new RoutedEventHandler(functionButton_Click);
            m_ctrlFunctionsStackPanel.Children.Add(newButton);
        }

        /// <summary>
        /// Calls the button's method on the parameter of the node getNode returns now. Methods with
        /// one argument run as actions through the database's delay method invoker; all others get
        /// two arguments and run as edit actions for the node, and only the result field of that
        /// call is kept. A non-null result is shown, and events are fired afterwards so the
        /// application reflects the changes.
        /// </summary>
        void functionButton_Click(object sender, RoutedEventArgs e)
        {
            IBaseTreeNode displayNode = getNode();
            if (displayNode == null)
                return;

            if (displayNode.treeItemType != TTreeItemTypes.iTreeParameter)
                return;
            IBaseParameter parameter = displayNode.treeItemParameter;
            MethodInfo mInfo = (sender as Button).Tag as MethodInfo;
            object result;
                        
            if (mInfo.GetParameters().Length == 1)           
                result = ((CTV4BaseDatabase)m_database).delayMethodInvoker.invokeActionMethod((d) => { return (IActionResult)mInfo.Invoke(parameter, new object[] { d }); });
            else
                result = ((CTV4BaseDatabase)m_database).delayMethodInvoker.invokeEditActionMethod((n, d) => { return (IEditActionResult)mInfo.Invoke(parameter, new object[] { n, d }); }, displayNode).result;
            if (result != null)
            {
                CMessageBox.Show("Ergebnis:" + result.ToString());
            }
            m_applicationRemoteControl.fireEvents();
        }

        /// <summary>
        /// Resets the panel to its empty state and clears DataContext, which stops the handlers
        /// that read it. The version layout is applied first, like in updateInfo.
        /// </summary>
        private void updateEmptyInfo()
        {
            checkNewDatabaseVersion();

            this.DataContext = null;
            m_ctrlTIDTextBlock.textBoxInfo = "";
            m_ctrlTIDTextBlock.Text = "";
            m_ctrlParentIDTextBlock.Text = "Parent ID:";
            m_ctrlNextIDTextBlock.Text = "Next ID:";
            m_ctrlParentDirectroyIDTextBlock.Text = "ParentDir ID:";
            m_ctrlVirtualLinkedParameterButton.Visibility = Visibility.Collapsed;
            m_ctrlItemIDTextBlock.textBoxInfo = "";
            m_ctrlItemIDTextBlock.Text = "";
            m_ctrlHelpTextBlock.Text = "Help: ---";
            
            m_ctrlNameTextBlock.Text = "Name: ---";
            m_ctrlMonitorParameterChangesCheckBox.IsEnabled = false;
            m_ctrlParameterExpander.Visibility = Visibility.Collapsed;
            m_ctrlEffetiveExpander.Visibility = Visibility.Collapsed;
            m_ctrlArrayContentListView.ItemsSource = null;
            m_ctrlArrayInfoTextBlock.Text = "";
            m_ctrlFunctionsStackPanel.Children.Clear();
        }

        /// <summary>
        /// Takes a DataTransferEventArgs, as raised by WPF binding transfers; it publishes the
        /// change and then refreshes the panel.
        /// </summary>
        private void fireEvents(object sender, DataTransferEventArgs e)
        {
            m_applicationRemoteControl.fireEvents();
            updateInfo();
        }
        /// <summary>
        /// Return looks up the decimal tree ID typed into the box by scanning the current tree
        /// table's node list. A match opens its parent directory, clears the selection and flashes
        /// the node; a node without a parent directory only gets a message. The box is cleared in
        /// every case, and a failed lookup reports the ID, which is 0 when the text was not a
        /// number since TryParse sets 0 on failure.
        /// </summary>
        private void m_ctrlTIDTextBlock_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int tid = -1;
                bool bFound = false;
                if (int.TryParse(m_ctrlTIDTextBlock.Text, out tid))
                {
                    foreach (IBaseTreeNode treeNode in m_database.currentTreeTable.nodeList)
                    {
                        if (treeNode.id == tid)
                        {
                            bFound = true;
                            if (treeNode.parentDirectoryTreeNode != null)
                            {
                                m_applicationRemoteControl.openDirectory(treeNode.parentDirectoryTreeNode);
                                m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                                m_applicationRemoteControl.flashTreeNodes(new CFlashInfo[] { new CFlashInfo(treeNode) }, m_flashGUID);
                                break;
                            }
                            else
                            {
                                MessageBox.Show("Wurzel!");
                                break;
                            }
                        }
                    }
                }
                m_ctrlTIDTextBlock.Text = "";
                if (!bFound)
                    MessageBox.Show("Es konnte kein TREE Eintrag mit der ID:" + tid + " in dieser Version gefunden werden.");
            }
        }
        /// <summary>
        /// One flash ID per control instance, created at construction and passed with every flash
        /// request from this panel.
        /// </summary>
        private readonly Guid m_flashGUID = Guid.NewGuid();
        /// <summary>
        /// Return searches for an ID typed as decimal, or as hex after a lowercase 0x prefix, e.g.
        /// "0x1A" gives 26. The first node in list order matches if it is a parameter node with
        /// that parameter ID or a directory node with that directory ID; it is then shown and
        /// flashed like in the tree ID search.
        /// </summary>
        private void m_ctrlItemIDTextBlock_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                int pid = -1;
                bool bFound = false;
                var numberStyle = System.Globalization.NumberStyles.Integer;
                string strItemID = m_ctrlItemIDTextBlock.Text;
                
                if (strItemID.StartsWith("0x"))
                {
                    numberStyle = System.Globalization.NumberStyles.HexNumber;
                    strItemID = strItemID.Substring(2);
                }

                // The invariant culture keeps the parse independent of the user's regional
                // settings.
                if (int.TryParse(strItemID, numberStyle, CultureInfo.InvariantCulture, out pid))
                {
                    foreach (IBaseTreeNode treeNode in m_database.currentTreeTable.nodeList)
                    {
                        if (treeNode.treeItemType == TTreeItemTypes.iTreeParameter && treeNode.treeItemParameter.id == pid)
                        {
                                m_applicationRemoteControl.openDirectory(treeNode.parentDirectoryTreeNode);
                                m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                                m_applicationRemoteControl.flashTreeNodes(new CFlashInfo[] { new CFlashInfo(treeNode) }, m_flashGUID);
                            bFound = true;
                            break;
                        }
                        else if (treeNode.treeItemType == TTreeItemTypes.iTreeDirectory && ((IBaseDirectoryTreeNode)treeNode).directoryID == pid)
                        {
                                m_applicationRemoteControl.openDirectory(treeNode.parentDirectoryTreeNode);
                                m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                                m_applicationRemoteControl.flashTreeNodes(new CFlashInfo[] { new CFlashInfo(treeNode) }, m_flashGUID);
                            bFound = true;
                            break;
                        }
                    }
                }
                m_ctrlItemIDTextBlock.Text = "";
                if (!bFound)
                    MessageBox.Show("Es konnte kein Parameter oder Directory Eintrag mit der ID:" + pid + " in dieser Version gefunden werden.");
            }
        }

        /// <summary>
        /// Jumps from a virtual linked node to the node it links to: opens that node's parent
        /// directory and makes it the only selected node, which fires the selection event and
        /// refreshes this panel.
        /// </summary>
        private void m_ctrlVirtualLinkedParameterButton_Click(object sender, RoutedEventArgs e)
        {
            IBaseTreeNode displayNode = getNode();
            if (displayNode == null)
                return;

            if (displayNode is CVirtualLinkedParameterTreeNode)
            {
                IBaseTreeNode realTreeNode = ((CVirtualLinkedParameterTreeNode)displayNode).linkedTreeNode;
                
                m_applicationRemoteControl.openDirectory(realTreeNode.parentDirectoryTreeNode);
                m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
                m_applicationRemoteControl.currentSelectedTreeNodes.Add(realTreeNode);
            }
        }
        /// <summary>
        /// Writes the typed text into the parameter's value only while the box has focus; text set
        /// by updateInfo happens without focus and is therefore not written back. Each keystroke
        /// fires events and refreshes the panel.
        /// </summary>
        private void m_ctrlRawValueTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            IBaseTreeNode displayNode = getNode();
            if (displayNode == null)
                return;

            if (m_ctrlRawValueTextBox.IsFocused)
            {
                displayNode.treeItemParameter.Value = m_ctrlRawValueTextBox.Text;
                m_applicationRemoteControl.fireEvents();
                updateInfo();
            }
        }

        /// <summary>
        /// Starts monitoring the shown node: it is recorded for the checkbox state, and its tree
        /// flag changes and its parameter's value and flag changes each show a call stack.
        /// </summary>
        private void m_ctrlMonitorParameterChangesCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (m_bInUpdateInfo)
                return;

            IBaseTreeNode displayNode = getNode();
            m_monitoredTreeNodes.Add(displayNode);
            displayNode.treeFlagsChangedEvent += new TTreeFlagsChangedDelegate(m_lastTreeNode_treeFlagsChangedEvent);
            displayNode.treeItemParameter.parameterValueChangedEvent += new TParameterValueChangedDelegate(treeItemParameter_parameterValueChangedEvent);
            displayNode.treeItemParameter.parameterFlagsChangedEvent += new TParameterFlagsChangedDelegate(treeItemParameter_parameterFlagsChangedEvent);
        }

        /// <summary>
        /// Reverses the Checked handler; removing a newly created delegate works because delegates
        /// to the same target and method compare equal.
        /// </summary>
        private void m_ctrlMonitorParameterChangesCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (m_bInUpdateInfo)
                return;

            IBaseTreeNode displayNode = getNode();
            m_monitoredTreeNodes.Remove(displayNode);
            displayNode.treeFlagsChangedEvent -= new TTreeFlagsChangedDelegate(m_lastTreeNode_treeFlagsChangedEvent);
            displayNode.treeItemParameter.parameterValueChangedEvent -= new TParameterValueChangedDelegate(treeItemParameter_parameterValueChangedEvent);
            displayNode.treeItemParameter.parameterFlagsChangedEvent -= new TParameterFlagsChangedDelegate(treeItemParameter_parameterFlagsChangedEvent);
        }

        /// <summary>
        /// The dependency source changed, so only the parameter dependency list is rebuilt.
        /// </summary>
        private void m_ctrlDepSourceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateDepList();
        }
        private void m_ctrlTreeDepSourceCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            updateTreeDepList();
        }

        /// <summary>
        /// The ResolveAll choice changed, so the parameter dependency list is rebuilt with the new
        /// flag.
        /// </summary>
        private void m_ctrlResolveAllCheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            updateDepList();
        }

        /// <summary>
        /// The tree-side ResolveAll choice changed, so only the tree dependency list is rebuilt.
        /// </summary>
        private void m_ctrlTreeResolveAllCheckBox_CheckChanged(object sender, RoutedEventArgs e)
        {
            updateTreeDepList();
        }

        #endregion

    }
}
