/*
 * Provides a WPF window in which a user builds an automated test configuration and loads it from
 * or saves it to XML through a CTestConfiguration. The configuration has three parameter lists
 * (start, preconfiguration and monitoring) plus general data. init must run before any handler: it
 * creates the configuration and the design data bound to the general-information panel, and it
 * subscribes to the database language event and the host's context-menu event. Parameters reach
 * the lists by dragging main-tree nodes or list rows, or through the context-menu entries added to
 * the tree. Every list change is followed by rebuildListView, which renumbers ids to list
 * positions and wraps each parameter in a list view entry. Combo-type parameters are edited
 * through combo boxes and multi-select controls, which map visible positions back to rows of the
 * parameter's linked table while skipping empty names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOn.Controls;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.ViewModel;
using Microsoft.Win32;


namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.View {
    /// <summary>
    /// Interaktionslogik für CDesignAutoTestControl.xaml
    /// </summary>
    public partial class CDesignAutoTestControl : UserControl, IAddOnWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// One combobox entry. index holds the value string that is written to the row entry's raw
        /// value and compared by selectComboBoxItemByValue, name is the displayed text, and
        /// hasImage reports whether image is set.
        /// </summary>
        public class CComboBoxItem {
            
            public bool hasImage => image != null;
            public ImageSource image { get; set; }
            public string index { get; set; }
            public string name { get; set; }
        }

        /// <summary>
        /// Backing store for isDisplayCheckEnabled, default false. The protocol-type combobox
        /// handler sets it to true while the design data holds a non-empty display protocol type.
        /// </summary>
        private static readonly DependencyProperty isDisplayCheckEnabledProperty = DependencyProperty.Register(
    "isDisplayCheckEnabled",
    typeof(bool),            
    typeof(CDesignAutoTestControl),
    new PropertyMetadata(false));

        /// <summary>
        /// Backing store for isSaveButtonEnabled, default false. It becomes true only when the
        /// configuration's file path names an existing file, and it is recomputed on file-name text
        /// changes and after the Save As dialog.
        /// </summary>
        private static readonly DependencyProperty isSaveButtonEnabledProperty = DependencyProperty.Register(
    "isSaveButtonEnabled",
    typeof(bool), // define property type
    typeof(CDesignAutoTestControl), // define property owner type
    new PropertyMetadata(false));

        /// <summary>
        /// Result of the latest UpdateEmailText run. saveAsXMLFile refuses to save while it is
        /// false. It is a plain property and raises no change notification.
        /// </summary>
        public bool areEmailAddressesValid { get; set; }

        public bool isDisplayCheckEnabled
        {
            get { return (bool) GetValue(isDisplayCheckEnabledProperty); }
            set { SetValue(isDisplayCheckEnabledProperty, value); }
        }
        public bool isSaveButtonEnabled
        {
            get { return (bool)GetValue(isSaveButtonEnabledProperty); }
            set { SetValue(isSaveButtonEnabledProperty, value); }
        }

        /// <summary>
        /// Set once in init; it decides whether the top-level entry this control adds to the tree
        /// context menu is enabled.
        /// </summary>
        public bool isTestCreationEnabled { get; private set; }

        /// <summary>
        /// Selects which parameter item type, list view entry type and target list a helper works
        /// on. Each switch over it throws ArgumentException for any other value.
        /// </summary>
        private enum EAutoTestAddonParameterType
        {
            ConfigurationParameter,
            MonitoringParameter,
            StartParameter
        }

        /// <summary>
        /// Obtained in init from the database's additional value "ApplicationRemoteControl"; it
        /// supplies the current tree selection and raises the context-menu popup event.
        /// </summary>
        private IApplicationRemoteControl m_applicationRemoteControl;
        /// <summary>
        /// List view in which the left button last went down on a row, or null after mouse up or a
        /// handled drop. The add helpers compare it with the drop target: equal means reorder
        /// inside one list, different means convert and copy in.
        /// </summary>
        private ListView m_dragStartListView;
        private IBaseDatabase m_dataBase;
        /// <summary>
        /// Wraps m_testConfiguration for data binding. It is the DataContext of the
        /// general-information panel and the source that refreshConfigurationGui copies into the
        /// controls.
        /// </summary>
        private CDesignAutoTestData m_designData;
        /// <summary>
        /// Press position in the coordinates of m_dragStartListView; ListView_MouseMove measures
        /// the drag distance from it.
        /// </summary>
        private Point m_dragStartPoint;        
        /// <summary>
        /// Set by a row-level Drop handler so that the list-level Drop, which runs next for the
        /// same drop, returns without adding the parameters a second time.
        /// </summary>
        private bool m_IsDragHandled = false;
        /// <summary>
        /// Model holding the three lists, the general data and FailText. Only init replaces it;
        /// clearTestConfiguration empties it in place, so list references taken from it stay valid.
        /// </summary>
        private CTestConfiguration m_testConfiguration;

        /// <summary>
        /// Language resources loaded from the add-on language file. They translate control texts
        /// and supply every message string shown by this control.
        /// </summary>
        protected CWPFLanguageResourceManager m_rm;

        #region Constructor

        /// <summary>
        /// Translates the XAML controls right after they are created; everything that needs the
        /// database waits for init.
        /// </summary>
        public CDesignAutoTestControl() {
            InitializeComponent();
            m_rm = new CWPFLanguageResourceManager("AutoTestAddOnLanguages.xml");
            m_rm.translateControl(this);
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Fills the active-values multi-select of a monitoring row with the non-empty names of the
        /// linked table, pre-selecting the names found in the row's comma-separated
        /// processedActiveValues. The row entry arrives through Tag.
        /// </summary>
        private void ActiveValuesMultiSelectControl_Loaded(object a_sender, RoutedEventArgs a_routedEventArgs) {
            var multiSelectControl = a_sender as CMultiSelectControl;
            var autoTestAddOnListViewEntry = multiSelectControl.Tag as CMonitoringListViewEntry;
            // set items to select from
            initMultiSelectControl(multiSelectControl, autoTestAddOnListViewEntry, autoTestAddOnListViewEntry.processedActiveValues);
        }
        /// <summary>
        /// Each selected index is a position among the non-empty names only.
        /// getTableIndexForPosition turns it into a table row, and that row's value, as a string,
        /// goes into rawActiveValues. Example: names {"A", "", "B"} and selected position 1 give
        /// row 2.
        /// </summary>
        private void ActiveValuesMultiSelectControl_SelectionChanged(object a_sender, RoutedEventArgs a_routedEventArgs) {
            CMultiSelectControl avmsc = (CMultiSelectControl)a_sender;
            // update the TestConfiguration binding
            CMonitoringListViewEntry el = (CMonitoringListViewEntry)avmsc.Tag;
            CComboParameter param = el.treeNode.treeItemParameter as CComboParameter;
            IList<string> csv = new List<string>();
            // The names are read again here so that positions are filtered the same way as in
            // initMultiSelectControl, which built the option list.
            string[] names = param.getLinkedTable().getCurrentNameColumn(param.id, param.getValueColumn(), param.getNameColumn(), param.rangeString);
            foreach (int index in avmsc.selectedIndices) {
                csv.Add(param.getLinkedTable().getValueForIndex(param.id, param.getValueColumn(), getTableIndexForPosition(names, index)).ToString());
            }
            el.rawActiveValues = csv;
        }
        /// <summary>
        /// Free-text counterpart of the multi-select; the text goes unchanged to
        /// processedActiveValues, and any parsing happens in the entry.
        /// </summary>
        private void ActiveValuesTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs) {
            TextBox tb = (TextBox)a_sender;
            CMonitoringListViewEntry el = (CMonitoringListViewEntry)tb.Tag;
            el.processedActiveValues = tb.Text;
        }
        /// <summary>
        /// Runs once per combobox in a row template. It links the combobox to its row entry, lists
        /// one item per non-empty table name, appends a raw-value item, selects the item matching
        /// the entry's raw value, and only then attaches SelectionChanged, so the initial selection
        /// triggers no edit dialog.
        /// </summary>
        private void ComboBox_Initialized(object a_sender, EventArgs a_eventArgs) {
            ComboBox comboBox = a_sender as ComboBox;
            // if drag result from dropping to mainTreeview, there could be more extra infos
            IAutoTestAddOnListViewEntry boundObj = comboBox.Tag as IAutoTestAddOnListViewEntry;

            // The entry keeps a reference back to its combobox.
            boundObj.frameworkElement = comboBox;

            // initialize combobox with items of database
            CComboParameter treeParameter = (CComboParameter)(m_dataBase.currentTreeTable.nodeDictionary[boundObj.parameter.treeId].treeItemParameter);
            IBaseUserTable dataTable = treeParameter.getLinkedTable();
            // Without a linked table the combobox stays empty and SelectionChanged is never
            // attached, so the raw value cannot be edited here.
            if (dataTable == null)
                return;
            string[] names = dataTable.getCurrentNameColumn(treeParameter.id, treeParameter.getValueColumn(), treeParameter.getNameColumn(), treeParameter.rangeString);
            int[] icons = dataTable.getAllIcons(treeParameter.id);
            for (int i = 0; i < names.Length; i++) {
                if (!string.IsNullOrEmpty(names[i])) {
                    // index holds the table value of row i, not the combobox position. Because
                    // empty names are skipped, position and row differ whenever a name is empty.
                    CComboBoxItem item = new CComboBoxItem() { index = dataTable.getValueForIndex(treeParameter.id, treeParameter.getValueColumn(), i).ToString(), name = names[i] };
                    if (icons != null && icons[i] >= 0) {
                        m_dataBase.currentMainTable.getIconFilename(icons[i]);
                    }
                    comboBox.Items.Add(item);
                }
            }

            // add item which contains the raw value (which can include a combobox state which does not exist in the database)
            comboBox.Items.Add(
                new CComboBoxItem() {
                    index = boundObj.rawValue,
                    name = "RawValue: " + boundObj.rawValue
                });

            // select item which represents the rawValue
            selectComboBoxItemByValue(comboBox, boundObj.rawValue);
            // add event using index, because selection changed will be raised after initialization
            comboBox.SelectionChanged += ComboBox_SelectionChanged;
        }
        /// <summary>
        /// Clicking the item that is already selected raises no SelectionChanged, so this preview
        /// handler opens the edit dialog when the raw-value item is clicked again. The check is
        /// that the clicked item is the selected one and that the selected position maps to no
        /// table value (NaN).
        /// </summary>
        private void ComboBoxItem_PreviewMouseDown(object a_sender, MouseButtonEventArgs a_mouseButtonEventArgs) {
            ComboBoxItem comboBoxItem = (ComboBoxItem)a_sender;
            CComboBoxItem customComboBoxItem = (CComboBoxItem)comboBoxItem.Content;
            ComboBox comboBox = ItemsControl.ItemsControlFromItemContainer(comboBoxItem) as ComboBox;
            IAutoTestAddOnListViewEntry el = (IAutoTestAddOnListViewEntry)comboBox.Tag;
            CComboParameter param = el.treeNode.treeItemParameter as CComboParameter;
            string[] names = param.getLinkedTable().getCurrentNameColumn(param.id, param.getValueColumn(), param.getNameColumn(), param.rangeString);
            // The raw-value item sits after all table items, so its position maps to -1 and
            // attribVal1 becomes NaN.
            int tableIndex = getTableIndexForPosition(names, comboBox.SelectedIndex);
            var attribVal1 = tableIndex >= 0 ? param.getLinkedTable().getValueForIndex(param.id, param.getValueColumn(), tableIndex) : double.NaN;
            // edit custom rawValue string
            if (customComboBoxItem == comboBox.SelectedItem && double.IsNaN(attribVal1)) {
                CEditStringDialog stringDialog = new CEditStringDialog() {
                    Title = "Bearbeitungsdialog",
                    stringValue = customComboBoxItem.index,
                    Owner = Application.Current.MainWindow
                };
                if (stringDialog.ShowDialog() == true) {
                    customComboBoxItem.index = stringDialog.stringValue;
                    customComboBoxItem.name = "RawValue: " + stringDialog.stringValue;
                    // The edited text becomes both the item's index and the entry's raw value,
                    // keeping later selectComboBoxItemByValue calls consistent.
                    el.rawValue = customComboBoxItem.index;
                    // somehow needed to display the updated value..
                    comboBox.Items.Refresh();
                }
            }
        }
        /// <summary>
        /// Writes the chosen value to the entry. A table item stores its table value as a string.
        /// The raw-value item opens the edit dialog when selection moved to it from another item,
        /// then stores the edited or unchanged index. Either way the last item's label is updated
        /// to show the entry's new raw value.
        /// </summary>
        private void ComboBox_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs) {
            ComboBox comboBox = (ComboBox)a_sender;

            IAutoTestAddOnListViewEntry el = (IAutoTestAddOnListViewEntry)comboBox.Tag;
            // Defaults to the last item, which is the raw-value item, so its label follows every
            // chosen value. Example: picking a table item with value 3 relabels the last item
            // "RawValue: 3".
            CComboBoxItem customComboBoxItem = (CComboBoxItem)comboBox.Items[comboBox.Items.Count - 1];
            CComboParameter param = el.treeNode.treeItemParameter as CComboParameter;
            // Returning here covers a cleared selection, where there is no value to store.
            if (comboBox.SelectedItem == null) {
                return;
            }

            string[] names = param.getLinkedTable().getCurrentNameColumn(param.id, param.getValueColumn(), param.getNameColumn(), param.rangeString);
            double attribVal = Double.NaN;
            // The selected position is mapped to its table index; the raw-value item has none,
            // so NaN marks it.
            int tableIndex = getTableIndexForPosition(names, comboBox.SelectedIndex);
            if (tableIndex >= 0) {
                attribVal = param.getLinkedTable().getValueForIndex(param.id, param.getValueColumn(), tableIndex);
            }
            if (Double.IsNaN(attribVal)) {
                customComboBoxItem = comboBox.SelectedItem as CComboBoxItem;
                // RemovedItems is empty when nothing was selected before, so the dialog opens only
                // on a switch from another item.
                if (a_selectionChangedEventArgs.RemovedItems.Count != 0) {
                    CEditStringDialog stringDialog = new CEditStringDialog() {
                        Title = "Bearbeitungsdialog",
                        stringValue = customComboBoxItem.index,
                        Owner = Application.Current.MainWindow
                    };
                    if (stringDialog.ShowDialog() == true) {
                        customComboBoxItem.index = stringDialog.stringValue;
                        customComboBoxItem.name = "RawValue: " + stringDialog.stringValue;
                    }
                }
                el.rawValue = customComboBoxItem.index;                
            } else {
                // The row value is read again from the linked table, so the stored raw value is
                // the table value, not the displayed name.
                el.rawValue = param.getLinkedTable().getValueForIndex(param.id, param.getValueColumn(), tableIndex).ToString();
            }
            customComboBoxItem.name = "RawValue: " + el.rawValue;
            // somehow needed to display the updated value..
            comboBox.Items.Refresh();
            // Marks the routed event handled so that it stops bubbling into the enclosing list
            // view's own SelectionChanged handling.
            a_selectionChangedEventArgs.Handled = true;
        }
        /// <summary>
        /// The clicked header chooses the target list. The monitoring entry appends every selected
        /// parameter node. The preconfiguration entry appends only writeable parameters and warns
        /// only when a single node was selected. The start entry needs exactly one node left after
        /// filtering and replaces the whole start list with it.
        /// </summary>
        private void contextMenuMenuItem_Click(object a_sender, RoutedEventArgs a_routedEventArgs) {
            MenuItem menuItem = (MenuItem)a_sender;
            List<IBaseTreeNode> treeNodeList = new List<IBaseTreeNode>();

            if (menuItem.Header.ToString() == "Beobachtungswerte") {
                foreach (IBaseTreeNode treeNode in m_applicationRemoteControl.currentSelectedTreeNodes) {
                    if (treeNode.treeItemType == TTreeItemTypes.parameter) {
                        treeNodeList.Add(treeNode);
                    }
                }
                // Passing false appends; new ids continue from the last id in the list, and
                // rebuildListView renumbers them to positions right after.
                addTreeNodesToList(treeNodeList, m_testConfiguration.monitoringParameterList, EAutoTestAddonParameterType.MonitoringParameter, false);
                rebuildListView(m_ctrlMonitoringListView, m_testConfiguration.monitoringParameterList, EAutoTestAddonParameterType.MonitoringParameter);

            } else if (menuItem.Header.ToString() == "Vorkonfiguration") {
                foreach (IBaseTreeNode treeNode in m_applicationRemoteControl.currentSelectedTreeNodes) {
                    if (treeNode.treeItemType == TTreeItemTypes.parameter && treeNode.isItemWriteable) {
                        treeNodeList.Add(treeNode);
                    } else if (m_applicationRemoteControl.currentSelectedTreeNodes.Count == 1) {
                        // With several nodes selected, invalid ones are skipped silently; the
                        // message appears only for a lone invalid selection.
                        MessageBox.Show(m_rm.getString("strInvalidParamCfg"));
                    }
                }
                addTreeNodesToList(treeNodeList, m_testConfiguration.configurationList, EAutoTestAddonParameterType.ConfigurationParameter, false);
                rebuildListView(m_ctrlConfigurationListView, m_testConfiguration.configurationList, EAutoTestAddonParameterType.ConfigurationParameter);

            } else if (menuItem.Header.ToString() == "Startparameter") {
                // When several nodes are selected, nodes whose parent is a parameter and invisible
                // nodes are dropped, so a parameter selected together with its child nodes counts
                // as one.
                treeNodeList = new List<IBaseTreeNode>(m_applicationRemoteControl.currentSelectedTreeNodes);
                if (treeNodeList.Count > 1) {
                    treeNodeList.RemoveAll(treeNode => treeNode.parentTreeNode.treeItemType == TTreeItemTypes.parameter);
                    treeNodeList.RemoveAll(treeNode => !treeNode.isItemVisible);
                }
                if (treeNodeList.Count == 1) {
                    if (treeNodeList[0].treeItemType == TTreeItemTypes.parameter && treeNodeList[0].isItemWriteable) {
                        // Passing true clears the start list first, so it holds at most the one
                        // parameter just chosen.
                        addTreeNodesToList(treeNodeList, m_testConfiguration.startParameterList, EAutoTestAddonParameterType.StartParameter, true);
                        rebuildListView(m_ctrlStartListView, m_testConfiguration.startParameterList, EAutoTestAddonParameterType.StartParameter);
                    } else {
                        MessageBox.Show(m_rm.getString("strInvalidParam"));
                    }
                } else {
                    MessageBox.Show(m_rm.getString("strOneStartParam"));
                }
            }
        }
        /// <summary>
        /// Fills the expected-values multi-select from the linked table, pre-selecting names listed
        /// in processedExpectedValues; it follows the same path as the active-values variant.
        /// </summary>
        private void ExpectedValuesMultiSelectControl_Loaded(object a_sender, RoutedEventArgs a_routedEventArgs) {
            var multiSelectControl = a_sender as CMultiSelectControl;
            var autoTestAddOnListViewEntry = multiSelectControl.Tag as CMonitoringListViewEntry;
            // set items to select from
            initMultiSelectControl(multiSelectControl, autoTestAddOnListViewEntry, autoTestAddOnListViewEntry.processedExpectedValues);
        }
        /// <summary>
        /// Maps selected positions to table values, as in the active-values handler, and stores
        /// them in rawExpectedValues.
        /// </summary>
        private void ExpectedValuesMultiSelectControl_SelectionChanged(object a_sender, RoutedEventArgs a_routedEventArgs) {
            CMultiSelectControl evmsc = (CMultiSelectControl)a_sender;
            // update the TestConfiguration binding
            CMonitoringListViewEntry el = (CMonitoringListViewEntry)evmsc.Tag;
            CComboParameter param = el.treeNode.treeItemParameter as CComboParameter;
            IList<string> csv = new List<string>();
            string[] names = param.getLinkedTable().getCurrentNameColumn(param.id, param.getValueColumn(), param.getNameColumn(), param.rangeString);
            foreach (int index in evmsc.selectedIndices) {
                csv.Add(param.getLinkedTable().getValueForIndex(param.id, param.getValueColumn(), getTableIndexForPosition(names, index)).ToString());
            }
            el.rawExpectedValues = csv;
        }
        /// <summary>
        /// Free-text counterpart for expected values; the text goes unchanged into
        /// processedExpectedValues.
        /// </summary>
        private void ExpectedValuesTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs) {
            TextBox tb = (TextBox)a_sender;
            CMonitoringListViewEntry el = (CMonitoringListViewEntry)tb.Tag;
            el.processedExpectedValues = tb.Text;
        }
        /// <summary>
        /// Starts a drag once the button is still down and the pointer has moved farther than the
        /// system minimum drag distance from the recorded press point. The payload is a
        /// List&lt;IAutoTestAddOnParameter&gt;, which the DragOver and Drop handlers tell apart
        /// from the List&lt;IBaseTreeNode&gt; that comes from the main tree.
        /// </summary>
        private void ListView_MouseMove(object a_sender, MouseEventArgs a_mouseEventArgs) {
            ListView listView = (ListView)a_sender;
            if (a_mouseEventArgs.LeftButton == MouseButtonState.Pressed && m_dragStartListView != null) {
                Point position = a_mouseEventArgs.GetPosition(listView);

                if (Math.Abs(m_dragStartPoint.X - position.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(m_dragStartPoint.Y - position.Y) > SystemParameters.MinimumVerticalDragDistance) {
                    if (listView.SelectedItems.Count > 0) {
                        List<IAutoTestAddOnParameter> parameterItemList = new List<IAutoTestAddOnParameter>();
                        foreach (IAutoTestAddOnListViewEntry listViewEntry in listView.SelectedItems) {
                            parameterItemList.Add(listViewEntry.parameter);
                        }
                        // DoDragDrop blocks until the drop completes, so the Drop handlers have
                        // already run when it returns.
                        DragDrop.DoDragDrop(listView, parameterItemList, DragDropEffects.Copy);
                    }
                }
            }
        }
        /// <summary>
        /// Ends any drag gesture, clearing the source list and the handled flag so that a later
        /// drop from the tree is not taken as a reorder.
        /// </summary>
        private void ListView_PreviewMouseUp(object a_sender, MouseButtonEventArgs a_mouseButtonEventArgs) {
            m_dragStartListView = null;
            m_IsDragHandled = false;            
        }
        /// <summary>
        /// Records the press point and source list on every left press on a row, including plain
        /// clicks; MouseMove decides whether a drag follows.
        /// </summary>
        private void ListViewItem_PreviewMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_mouseButtonEventArgs) {
            ListView listView = ItemsControl.ItemsControlFromItemContainer((ListViewItem)a_sender) as ListView;
            m_dragStartPoint = a_mouseButtonEventArgs.GetPosition(listView);
            m_dragStartListView = listView;
        }
        /// <summary>
        /// Adds an auto-test submenu to the host's context menu, but only when the menu opens over
        /// the tree view. Each of its three entries is enabled only when the selection fits. Start
        /// needs exactly one writeable parameter once nodes with non-directory parents are removed,
        /// preconfiguration needs every node to be a writeable parameter, and monitoring needs
        /// every node to be a parameter without executeFlag.
        /// </summary>
        private void m_applicationRemoteControl_contextMenuPopupEvent(object a_sender, CContextMenuPopupEventArgs a_CContextMenuPopupEventArgs) {
            ContextMenu contextMenu = a_CContextMenuPopupEventArgs.contextMenu as ContextMenu;

            if (a_CContextMenuPopupEventArgs.contextMenuPopupSource == TContextMenuPopupSource.TreeView) {


                // The parent entry is disabled as a whole when test creation is not enabled,
                // whatever the state of its children.
                MenuItem menuItem1 = new MenuItem() { Header = "Hinzufügen zu AutoTest", IsEnabled = isTestCreationEnabled };

                MenuItem autoTestMenuItemStartParameter = new MenuItem() { Header = "Startparameter" };
                autoTestMenuItemStartParameter.Click += contextMenuMenuItem_Click;
                List<IBaseTreeNode> treeNodeList = new List<IBaseTreeNode>(m_applicationRemoteControl.currentSelectedTreeNodes);
                if (treeNodeList.Count > 1) {
                    // With several nodes selected, only those directly under a directory are
                    // counted. The type and writeable checks below still read the first node of
                    // the unfiltered selection.
                    treeNodeList = treeNodeList.FindAll(treeNode => treeNode.parentTreeNode.treeItemType == TTreeItemTypes.directory);
                }
                if (treeNodeList.Count != 1 ||
                        m_applicationRemoteControl.currentSelectedTreeNodes[0].treeItemType != TTreeItemTypes.parameter ||
                        !m_applicationRemoteControl.currentSelectedTreeNodes[0].isItemWriteable) {
                    autoTestMenuItemStartParameter.IsEnabled = false;
                }

                MenuItem autoTestMenuItemConfigParameter = new MenuItem() { Header = "Vorkonfiguration" };
                autoTestMenuItemConfigParameter.Click += contextMenuMenuItem_Click;
                foreach (IBaseTreeNode treeNode in m_applicationRemoteControl.currentSelectedTreeNodes) {
                    if (treeNode.treeItemType != TTreeItemTypes.parameter || !treeNode.isItemWriteable) {
                        autoTestMenuItemConfigParameter.IsEnabled = false;
                        break;
                    }
                }

                MenuItem autoTestMenuItemObservedParameter = new MenuItem() { Header = "Beobachtungswerte" };
                autoTestMenuItemObservedParameter.Click += contextMenuMenuItem_Click;
                foreach (IBaseTreeNode treeNode in m_applicationRemoteControl.currentSelectedTreeNodes) {
                    if (treeNode.treeItemType != TTreeItemTypes.parameter || treeNode.treeItemParameter.executeFlag) {
                        autoTestMenuItemObservedParameter.IsEnabled = false;
                        break;
                    }
                }
                menuItem1.Items.Add(autoTestMenuItemStartParameter);
                menuItem1.Items.Add(autoTestMenuItemConfigParameter);
                menuItem1.Items.Add(autoTestMenuItemObservedParameter);

                // A separator is added only when the host menu already has items, so an otherwise
                // empty menu does not start with one.
                if (contextMenu.Items.Count > 0) {
                    contextMenu.Items.Add(new Separator());
                }
                contextMenu.Items.Add(menuItem1);
                // Clears cancelPopup so the host shows the menu.
                a_CContextMenuPopupEventArgs.cancelPopup = false;
            }
        }
        /// <summary>
        /// Reads the protocol type from the design data bound to this combobox, not from the event
        /// arguments.
        /// </summary>
        private void m_ctrlDisplayDataProtocolTypeComboBox_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
        {
            isDisplayCheckEnabled = !String.IsNullOrEmpty(m_designData.displayDataProtocolType);
        }
        private void m_ctrlEmailAddressTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs)
        {
            UpdateEmailText();
        }
        private void UpdateEmailText()
        {
            // Spaces are turned into commas so that they split too; RemoveEmptyEntries drops empty
            // pieces, so text made only of separators yields zero tokens and the no-address
            // message.
            string[] emailTokens = m_ctrlEmailAddressTextBox.Text.Replace(' ', ',').Split(new string[] { ",", ";", ".," }, StringSplitOptions.RemoveEmptyEntries);
            if (emailTokens.Length == 0)
            {
                m_testConfiguration.FailText = m_rm.getString("strNoEmailAddr");
                areEmailAddressesValid = false;
                return;
            }

            foreach (string emailAddress in emailTokens)
            {
                string[] splitAdress = emailAddress.Split('@');
                if (splitAdress.Length != 2)
                {
                    m_testConfiguration.FailText = m_rm.getString("strMoreInvalidEmail");
                    areEmailAddressesValid = false;
                    return;
                }

                if (splitAdress[0].StartsWith(".", StringComparison.Ordinal) || splitAdress[0].EndsWith(".", StringComparison.Ordinal))
                {
                    m_testConfiguration.FailText = m_rm.getString("strEmailWithDot");
                    areEmailAddressesValid = false;
                    return;
                }
            }
            // A successful check leaves FailText as it was and only sets the flag.
            areEmailAddressesValid = true;
        }
        /// <summary>
        /// The save button state depends on the configuration's stored file path, not on the typed
        /// text; typing only triggers the recheck.
        /// </summary>
        private void m_ctrlFileNameTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs)
        {
            isSaveButtonEnabled = File.Exists(m_testConfiguration.filePathName) ? true : false;

            // super awesome surpise :D
            TextBox tb = (TextBox)a_sender;
            // A 50 ms swing from -5 to 5 degrees. With AutoReverse and a 10-second repeat, the
            // single RotateTransform shared by the listed controls makes them all wobble together
            // when the box holds exactly the trigger text. FillBehavior.Stop returns the angle to
            // its base value afterwards.
            DoubleAnimation da = new DoubleAnimation(-5.0, 5.0, new Duration(new TimeSpan(0, 0, 0, 0, 50)), FillBehavior.Stop);
            if (tb.Text == "Do the harlem shake")
            {
                RotateTransform rotateTransform = new RotateTransform();
                da.AutoReverse = true;
                da.RepeatBehavior = new RepeatBehavior(new TimeSpan(0, 0, 10));

                m_ctrlNewButton.RenderTransform = rotateTransform;
                m_ctrlOpenXmlButton.RenderTransform = rotateTransform;
                m_ctrlSaveAsXmlButton.RenderTransform = rotateTransform;
                m_ctrlSaveXmlButton.RenderTransform = rotateTransform;

                m_ctrlDataLoggerIdTextBox.RenderTransform = rotateTransform;
                m_ctrlDescriptionTextBox.RenderTransform = rotateTransform;
                m_ctrlDisplayAddressesTextBox.RenderTransform = rotateTransform;
                m_ctrlDeviceTypeComboBox.RenderTransform = rotateTransform;
                m_ctrlDisplayDataProtocolTypeComboBox.RenderTransform = rotateTransform;
                m_ctrlEmailAddressTextBox.RenderTransform = rotateTransform;
                m_ctrlFileNameTextBox.RenderTransform = rotateTransform;
                m_ctrlMantisEntriesTextBox.RenderTransform = rotateTransform;
                m_ctrlRequirementsTextBox.RenderTransform = rotateTransform;
                m_ctrlSearchDataloggerDirectoryTextBox.RenderTransform = rotateTransform;

                rotateTransform.BeginAnimation(RotateTransform.AngleProperty, da);
            }
        }
        /// <summary>
        /// Lets Space, top-row digits, numpad digits, semicolon, period and comma through, and
        /// marks every other key, navigation and editing keys included, as handled.
        /// </summary>
        private void m_ctrlListViewParamTextBox_KeyDown(object a_sender, KeyEventArgs a_keyEventArgs)
        {
            a_keyEventArgs.Handled = false;
            if (a_keyEventArgs.Key != Key.Space)
            {
                if (a_keyEventArgs.Key < Key.D0 || a_keyEventArgs.Key > Key.D9)
                {
                    if (a_keyEventArgs.Key < Key.NumPad0 || a_keyEventArgs.Key > Key.NumPad9)
                    {
                        if (a_keyEventArgs.Key != Key.OemSemicolon && a_keyEventArgs.Key != Key.OemPeriod && a_keyEventArgs.Key != Key.OemComma)
                        {
                            a_keyEventArgs.Handled = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Accepts a drop on the monitoring list in two cases: data in the first advertised format
        /// is a tree-node list whose nodes are all parameters without executeFlag, or it is a list
        /// of add-on parameters whose tree nodes lack executeFlag. Otherwise the effect stays None.
        /// </summary>
        private void m_ctrlMonitoringListView_DragOver(object a_sender, DragEventArgs a_dragEventArgs)
        {
            ListView monitoringListView = (ListView)a_sender;
            a_dragEventArgs.Effects = DragDropEffects.None;
            // Only the first advertised format is examined, for both the presence check and the
            // payload read.
            if (a_dragEventArgs.Data.GetDataPresent(a_dragEventArgs.Data.GetFormats()[0]))
            {
                List<IBaseTreeNode> draggedMainTreeNodes = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IBaseTreeNode>;
                if (draggedMainTreeNodes != null)
                {
                    foreach (IBaseTreeNode draggedMainTreeNode in draggedMainTreeNodes)
                    {
                        if (draggedMainTreeNode.treeItemType != TTreeItemTypes.parameter || draggedMainTreeNode.treeItemParameter.executeFlag)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    var draggedParameters = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IAutoTestAddOnParameter>;
                    if (draggedParameters == null)
                    {
                        return;
                    }
                    foreach (IAutoTestAddOnParameter parameterItem in draggedParameters)
                    {
                        if (m_dataBase.currentTreeTable.nodeDictionary[parameterItem.treeId].treeItemParameter.executeFlag)
                        {
                            return;
                        }
                    }
                }
                a_dragEventArgs.Effects = DragDropEffects.Move | DragDropEffects.Copy;
            }
            // Handled is set on every path that reaches here, so WPF does not apply its default
            // effect.
            a_dragEventArgs.Handled = true;
        }
        private void m_ctrlMonitoringListView_Drop(object a_sender, DragEventArgs a_dragEventArgs)
        {
            // A drop on a row is handled by the row's Drop handler first, which sets
            // m_IsDragHandled; this list-level handler then only resets the drag source and the
            // flag so the block is not appended a second time.
            if (m_IsDragHandled)
            {
                m_dragStartListView = null;
                m_IsDragHandled = false;
                return;
            }
            
            // A drop on empty list space appends. Parameters from a list are used as they are, and
            // tree nodes are first turned into new monitoring items.
            ListView monitoringListView = (ListView)a_sender;
            var draggedParameters = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IAutoTestAddOnParameter>;
            if (draggedParameters == null)
            {
                // Items created from tree nodes are numbered from 0; the rebuild renumbers them to
                // list positions.
                draggedParameters = createParametersFromTreeNodes(a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IBaseTreeNode>, EAutoTestAddonParameterType.MonitoringParameter);
            }
            addParametersToList(monitoringListView, m_testConfiguration.monitoringParameterList, draggedParameters, EAutoTestAddonParameterType.MonitoringParameter);
            rebuildListView(m_ctrlMonitoringListView, m_testConfiguration.monitoringParameterList, EAutoTestAddonParameterType.MonitoringParameter);
        }
        /// <summary>
        /// A drop on a row inserts the dragged block right after that row. The Drop event then
        /// bubbles to the list handler, which sees m_IsDragHandled and returns.
        /// </summary>
        private void m_ctrlMonitoringListViewItem_Drop(object a_sender, DragEventArgs a_dragEventArgs)
        {
            ListViewItem listViewItem = (ListViewItem)a_sender;

            var draggedParameters = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IAutoTestAddOnParameter>;
            if (draggedParameters == null)
            {
                draggedParameters = createParametersFromTreeNodes(a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IBaseTreeNode>, EAutoTestAddonParameterType.MonitoringParameter);
            }
            addParametersToListOnTarget(listViewItem, m_testConfiguration.monitoringParameterList, draggedParameters, EAutoTestAddonParameterType.MonitoringParameter);
            m_IsDragHandled = true;
            rebuildListView(m_ctrlMonitoringListView, m_testConfiguration.monitoringParameterList, EAutoTestAddonParameterType.MonitoringParameter);
        }
        /// <summary>
        /// Delete removes every selected row's parameter from the monitoring list and rebuilds the
        /// view.
        /// </summary>
        private void m_ctrlMonitoringListViewItem_KeyDown(object a_sender, KeyEventArgs a_keyEventArgs)
        {
            if (a_sender == null)
                return;
            var monitoringListView = m_ctrlMonitoringListView;
            if (a_keyEventArgs.Key == Key.Delete)
            {
                foreach (CMonitoringListViewEntry monitoringListViewEntry in monitoringListView.SelectedItems)
                {
                    m_testConfiguration.monitoringParameterList.Remove(monitoringListViewEntry.baseParameter);
                }
                rebuildListView(m_ctrlMonitoringListView, m_testConfiguration.monitoringParameterList, EAutoTestAddonParameterType.MonitoringParameter);
            }
        }
        /// <summary>
        /// Clears everything only after the user confirms with OK.
        /// </summary>
        private void m_ctrlNewButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            if (MessageBox.Show(m_rm.getString("strCurrentChangesCfg"), m_rm.getString("strWarning"), MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                clearTestConfiguration();
            }
        }
        /// <summary>
        /// Loads the chosen XML into a cleared configuration. The GUI refresh and list rebuilds run
        /// even when the dialog is cancelled, and the fail text is shown when loading reports
        /// invalid inputs.
        /// </summary>
        private void m_ctrlOpenXmlButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".xml";
            openFileDialog.Filter = "XML documents (.xml)|*.xml";
            openFileDialog.Multiselect = false;
            openFileDialog.CheckPathExists = true;
            if (openFileDialog.ShowDialog() == true)
            {
                clearTestConfiguration();
                m_testConfiguration.filePathName = openFileDialog.FileName;
                m_testConfiguration.loadTestConfiguration(m_testConfiguration.filePathName);
            }
            refreshConfigurationGui();
            rebuildListView(m_ctrlConfigurationListView, m_testConfiguration.configurationList, EAutoTestAddonParameterType.ConfigurationParameter);
            rebuildListView(m_ctrlMonitoringListView, m_testConfiguration.monitoringParameterList, EAutoTestAddonParameterType.MonitoringParameter);
            rebuildListView(m_ctrlStartListView, m_testConfiguration.startParameterList, EAutoTestAddonParameterType.StartParameter);

            // display failtext if there are invalid inputs
            if (m_testConfiguration.generateSuccesfull == false)
            {
                var result = MessageBox.Show(m_testConfiguration.FailText, m_rm.getString("strIncorrectTestData"), MessageBoxButton.YesNo);
                if (result == MessageBoxResult.No)
                    MessageBox.Show(m_rm.getString("strYesItIs"), "strWrong");
            }
        }
        /// <summary>
        /// Same acceptance scheme as the monitoring list, except that dragged tree nodes only need
        /// to be parameters; executeFlag is checked only for parameters dragged from a list.
        /// </summary>
        private void m_ctrlConfigurationListView_DragOver(object a_sender, DragEventArgs a_dragEventArgs)
        {
            ListView configListView = (ListView)a_sender;
            a_dragEventArgs.Effects = DragDropEffects.None;
            if (a_dragEventArgs.Data.GetDataPresent(a_dragEventArgs.Data.GetFormats()[0]))
            {
                List<IBaseTreeNode> draggedMainTreeNodes = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IBaseTreeNode>;
                if (draggedMainTreeNodes != null)
                {
                    foreach (IBaseTreeNode draggedMainTreeNode in draggedMainTreeNodes)
                    {
                        if (draggedMainTreeNode.treeItemType != TTreeItemTypes.parameter)
                        {
                            return;
                        }
                    }
                }
                else
                {
                    var draggedParameters = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IAutoTestAddOnParameter>;
                    if (draggedParameters == null)
                    {
                        return;
                    }
                    foreach (IAutoTestAddOnParameter parameterItem in draggedParameters)
                    {
                        if (m_dataBase.currentTreeTable.nodeDictionary[parameterItem.treeId].treeItemParameter.executeFlag)
                        {
                            return;
                        }
                    }
                }
                a_dragEventArgs.Effects = DragDropEffects.Move | DragDropEffects.Copy;
            }
            a_dragEventArgs.Handled = true;
        }
        /// <summary>
        /// Same two-step drop as the monitoring list: skipped after a row drop, otherwise the
        /// dragged parameters are appended to the configuration list.
        /// </summary>
        private void m_ctrlConfigurationListView_Drop(object a_sender, DragEventArgs a_dragEventArgs)
        {
            if (m_IsDragHandled)
            {
                m_dragStartListView = null;
                m_IsDragHandled = false;
                return;
            }

            ListView configListView = (ListView)a_sender;
            var draggedParameters = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IAutoTestAddOnParameter>;
            if (draggedParameters == null)
            {
                draggedParameters = createParametersFromTreeNodes(a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IBaseTreeNode>, EAutoTestAddonParameterType.ConfigurationParameter);
            }
            addParametersToList(configListView, m_testConfiguration.configurationList, draggedParameters, EAutoTestAddonParameterType.ConfigurationParameter);
            rebuildListView(m_ctrlConfigurationListView, m_testConfiguration.configurationList, EAutoTestAddonParameterType.ConfigurationParameter);
        }
        /// <summary>
        /// Inserts the dragged block after the target row and flags the drop as handled for the
        /// list-level handler that follows.
        /// </summary>
        private void m_ctrlConfigurationListViewItem_Drop(object a_sender, DragEventArgs a_dragEventArgs)
        {
            ListViewItem listViewItem = (ListViewItem)a_sender;
            var draggedParameters = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IAutoTestAddOnParameter>;
            if (draggedParameters == null)
            {
                draggedParameters = createParametersFromTreeNodes(a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IBaseTreeNode>, EAutoTestAddonParameterType.ConfigurationParameter);
            }
            addParametersToListOnTarget(listViewItem, m_testConfiguration.configurationList, draggedParameters, EAutoTestAddonParameterType.ConfigurationParameter);
            m_IsDragHandled = true;
            
            rebuildListView(m_ctrlConfigurationListView, m_testConfiguration.configurationList, EAutoTestAddonParameterType.ConfigurationParameter);
        }
        /// <summary>
        /// Delete removes every selected row's parameter from the configuration list and rebuilds
        /// the view.
        /// </summary>
        private void m_ctrlConfigurationListViewItem_KeyDown(object a_sender, KeyEventArgs a_keyEventArgs)
        {
            if (a_sender == null)
                return;
            if (a_keyEventArgs.Key == Key.Delete)
            {
                foreach (CConfigurationListViewEntry confListViewEntry in m_ctrlConfigurationListView.SelectedItems)
                {
                    m_testConfiguration.configurationList.Remove(confListViewEntry.baseParameter);
                }
                rebuildListView(m_ctrlConfigurationListView, m_testConfiguration.configurationList, EAutoTestAddonParameterType.ConfigurationParameter);
            }
        }
        /// <summary>
        /// Save As always opens the file dialog.
        /// </summary>
        private void m_ctrlSaveAsXmlButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            saveAsXMLFile(true);
        }
        /// <summary>
        /// Save first tries the current path and falls back to the dialog when that fails.
        /// </summary>
        private void m_ctrlSaveXmlButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            saveAsXMLFile(false);
        }
        /// <summary>
        /// Finds the first directory node whose name matches the search text, ignoring case, and
        /// writes its node key into the data-logger id box. The dictionary's enumeration order
        /// decides which one wins when names repeat.
        /// </summary>
        private void m_ctrlSearchDataloggerDirectoryButton_Click(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            string searchedDirectory = m_ctrlSearchDataloggerDirectoryTextBox.Text;
            foreach (KeyValuePair<int, IBaseTreeNode> directoryNode in m_dataBase.currentTreeTable.nodeDictionary)
            {
                if (directoryNode.Value.treeItemType == TTreeItemTypes.directory && directoryNode.Value.treeItemDirectory.name.ToLower() == searchedDirectory.ToLower())
                {
                    m_ctrlDataLoggerIdTextBox.Text = directoryNode.Key.ToString();
                    return;
                }
            }
            MessageBox.Show(m_rm.getString("strNoSuitableDirect") + searchedDirectory + m_rm.getString("strFound"), m_rm.getString("strNote"));
        }
        /// <summary>
        /// Accepts only a single writeable parameter. Dragged tree nodes are first narrowed to
        /// those under a directory when there are several; a list payload must hold exactly one
        /// parameter whose tree node is writeable.
        /// </summary>
        private void m_ctrlStartListView_DragOver(object a_sender, DragEventArgs a_dragEventArgs)
        {
            ListView startListView = (ListView)a_sender;
            a_dragEventArgs.Effects = DragDropEffects.None;
            if (a_dragEventArgs.Data.GetDataPresent(a_dragEventArgs.Data.GetFormats()[0]))
            {
                List<IBaseTreeNode> draggedMainTreeNodes = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IBaseTreeNode>;
                if (draggedMainTreeNodes != null)
                {
                    if (draggedMainTreeNodes.Count > 1)
                    {
                        draggedMainTreeNodes = draggedMainTreeNodes.FindAll(treeNode => treeNode.parentTreeNode.treeItemType == TTreeItemTypes.directory);
                    }

                    if (draggedMainTreeNodes.Count == 1 && draggedMainTreeNodes[0].treeItemType == TTreeItemTypes.parameter && draggedMainTreeNodes[0].isItemWriteable)
                    {
                        a_dragEventArgs.Effects = DragDropEffects.Move | DragDropEffects.Copy;
                    }
                }
                else
                {
                    var draggedParameters = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IAutoTestAddOnParameter>;
                    if (draggedParameters == null)
                    {
                        return;
                    }
                    IBaseTreeNode draggedMainTreeNode = m_dataBase.currentTreeTable.nodeDictionary[draggedParameters[0].treeId];
                    if (draggedParameters.Count == 1 && draggedMainTreeNode.isItemWriteable)
                    {
                        a_dragEventArgs.Effects = DragDropEffects.Move | DragDropEffects.Copy;
                    }
                }
            }
            a_dragEventArgs.Handled = true;
        }
        /// <summary>
        /// No row-level handling exists for this list. Tree nodes become items with
        /// ignoreParameterChildren set. addParametersToList is called with clearing on, so the drop
        /// replaces the start list. When the drag did not start in this list view,
        /// convertParameterList turns the created items into start items.
        /// </summary>
        private void m_ctrlStartListView_Drop(object a_sender, DragEventArgs a_dragEventArgs)
        {
            ListView startListView = (ListView)a_sender;
            var draggedParameters = a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IAutoTestAddOnParameter>;
            if (draggedParameters == null)
            {
                draggedParameters = createParametersFromTreeNodes(a_dragEventArgs.Data.GetData(a_dragEventArgs.Data.GetFormats()[0]) as List<IBaseTreeNode>, EAutoTestAddonParameterType.ConfigurationParameter, true);
            }
            addParametersToList(startListView, m_testConfiguration.startParameterList, draggedParameters, EAutoTestAddonParameterType.StartParameter, true);
            rebuildListView(m_ctrlStartListView, m_testConfiguration.startParameterList, EAutoTestAddonParameterType.StartParameter);
        }
        /// <summary>
        /// Delete removes every selected row's parameter from the start list and rebuilds the view.
        /// </summary>
        private void m_ctrlStartListViewItem_KeyDown(object a_sender, KeyEventArgs a_keyEventArgs)
        {
            if (a_sender == null)
                return;
            if (a_keyEventArgs.Key == Key.Delete)
            {
                foreach (CStartListViewEntry startListViewEntry in m_ctrlStartListView.SelectedItems)
                {
                    m_testConfiguration.startParameterList.Remove(startListViewEntry.baseParameter);
                }
                rebuildListView(m_ctrlStartListView, m_testConfiguration.startParameterList, EAutoTestAddonParameterType.StartParameter);
            }
        }
        /// <summary>
        /// Fills the pre-values multi-select from the linked table, pre-selecting names listed in
        /// processedPreValues.
        /// </summary>
        private void PreValuesMultiSelectControl_Loaded(object a_sender, RoutedEventArgs a_routedEventArgs) {
            var multiSelectControl = a_sender as CMultiSelectControl;
            var autoTestAddOnListViewEntry = multiSelectControl.Tag as CMonitoringListViewEntry;
            // set items to select from
            initMultiSelectControl(multiSelectControl, autoTestAddOnListViewEntry, autoTestAddOnListViewEntry.processedPreValues);
        }
        /// <summary>
        /// Maps selected positions to table values, as the other multi-select handlers do, and
        /// stores them in rawPreValues.
        /// </summary>
        private void PreValuesMultiSelectControl_SelectionChanged(object a_sender, RoutedEventArgs a_routedEventArgs) {
            CMultiSelectControl prevmsc = (CMultiSelectControl)a_sender;
            // update the TestConfiguration binding
            CMonitoringListViewEntry el = (CMonitoringListViewEntry)prevmsc.Tag;
            CComboParameter param = el.treeNode.treeItemParameter as CComboParameter;
            IList<string> csv = new List<string>();
            string[] names = param.getLinkedTable().getCurrentNameColumn(param.id, param.getValueColumn(), param.getNameColumn(), param.rangeString);
            foreach (int index in prevmsc.selectedIndices) {
                csv.Add(param.getLinkedTable().getValueForIndex(param.id, param.getValueColumn(), getTableIndexForPosition(names, index)).ToString());
            }
            el.rawPreValues = csv;
        }
        /// <summary>
        /// Free-text counterpart for pre-values; the text goes unchanged into processedPreValues.
        /// </summary>
        private void PreValuesTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs) {
            TextBox tb = (TextBox)a_sender;
            CMonitoringListViewEntry el = (CMonitoringListViewEntry)tb.Tag;
            el.processedPreValues = tb.Text;
        }
        /// <summary>
        /// Assigns the text on focus loss as well. A setter that throws leads to the invalid-value
        /// message box, while TextChanged only colours the box.
        /// </summary>
        private void ValueTextBox_LostFocus(object a_sender, RoutedEventArgs a_routedEventArgs) {
            TextBox tb = (TextBox)a_sender;
            IAutoTestAddOnListViewEntry el = (IAutoTestAddOnListViewEntry)tb.Tag;
            try {
                el.processedValue = tb.Text;
            } catch {
                MessageBox.Show(m_rm.getString("strInvalidValue"));
            }
        }
        /// <summary>
        /// Checks each keystroke by assigning the text to processedValue: white background when the
        /// setter accepts it, red when it throws.
        /// </summary>
        private void ValueTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs) {
            TextBox tb = (TextBox)a_sender;
            IAutoTestAddOnListViewEntry el = (IAutoTestAddOnListViewEntry)tb.Tag;
            try {
                el.processedValue = tb.Text;
                tb.Background = Brushes.White;
            } catch {
                tb.Background = Brushes.Red;
            }
        }
        /// <summary>
        /// Same per-keystroke check for the cross-reference text of a configuration row.
        /// </summary>
        private void CrossReferenceValueTextBox_TextChanged(object a_sender, TextChangedEventArgs a_textChangedEventArgs)
        {
            TextBox tb = (TextBox)a_sender;
            CConfigurationListViewEntry el = (CConfigurationListViewEntry)tb.Tag;
            try
            {
                el.crossReferenceParameter = tb.Text;
                tb.Background = Brushes.White;
            }
            catch
            {
                tb.Background = Brushes.Red;
            }
        }

        /// <summary>
        /// Repeats the assignment on focus loss and reports a rejected value with a message box.
        /// </summary>
        private void CrossReferenceValueTextBox_LostFocus(object a_sender, RoutedEventArgs a_routedEventArgs)
        {
            TextBox tb = (TextBox)a_sender;
            CConfigurationListViewEntry el = (CConfigurationListViewEntry)tb.Tag;
            try
            {
                el.crossReferenceParameter = tb.Text;
            }
            catch
            {
                MessageBox.Show(m_rm.getString("strInvalidValue"));
            }
        }
        #endregion

        #region IAddOnWindow

        /// <summary>
        /// Fixed identity of this add-on window toward the host; a new Guid is built from the same
        /// string on every read.
        /// </summary>
        public Guid guid { get { return new Guid("59A27939-9727-4BA8-9DDE-182891B47765"); } }
        public TDockSituations defaultDock { get { return TDockSituations.right; } }
        /// <summary>
        /// Any edge, floating or merge is allowed; mergeWithWindow is Guid.Empty, and defaultDock
        /// places the window on the right.
        /// </summary>
        public TDockSituations allowedDocking { get { return TDockSituations.bottom | TDockSituations.top | TDockSituations.left | TDockSituations.right | TDockSituations.floating | TDockSituations.merge; } }
        public Guid mergeWithWindow { get { return Guid.Empty; } }
        public int order { get { return 0; } }
        public FrameworkElement frameworkElement { get { return this; } }
        /// <summary>
        /// Read from the resources on each access; updatedLanguage raises PropertyChanged for it so
        /// the host can pick up the new title.
        /// </summary>
        public string windowTitle { get { return m_rm.getString("strAutoTestDesignWindowTitle"); } }
        public Size requestedSize { get { return new Size(500, 500); } }

        /// <summary>
        /// Raised by openXMLForEditing when the caller asks for the add-on to be shown.
        /// </summary>
        public event EventHandler visiblityRequestedEvent;

        #endregion
        #region Methods

        /// <summary>
        /// Appends without clearing the target list first.
        /// </summary>
        private void addParametersToList(ListView a_listView, IList<IAutoTestAddOnParameter> a_targetParameterList, IList<IAutoTestAddOnParameter> a_draggedParameters, EAutoTestAddonParameterType a_parameterType)
        {
            addParametersToList(a_listView, a_targetParameterList, a_draggedParameters, a_parameterType, false);
        }

        /// <summary>
        /// adds parameters to specified configuration, monitoring or start list
        /// </summary>
        /// <param name="a_listView">list of the dragged parameters</param>
        /// <param name="a_targetParameterList">target parameter list</param>
        /// <param name="a_draggedParameters">dragged parameter list</param>
        /// <param name="a_parameterType">target data list, eg configuration</param> 
        /// <param name="a_bClearList">clears list before adding</param>
        private void addParametersToList(ListView a_listView, IList<IAutoTestAddOnParameter> a_targetParameterList, IList<IAutoTestAddOnParameter> a_draggedParameters, EAutoTestAddonParameterType a_parameterType, bool a_bClearList)
        {
            // Clearing first is used for the start list, which holds at most one parameter.
            if (a_bClearList)
            {
                a_targetParameterList.Clear();
            }
            // Sorting by id, which rebuildListView keeps equal to list position, preserves source
            // order whatever order the rows were selected in. Example: rows selected 3 then 1 are
            // added as 1, 3.
            a_draggedParameters = a_draggedParameters.OrderBy(param => param.id).ToList();

            // From another list or from the tree, the items are converted to the target's item
            // type and appended. Within the same list, each item is removed and re-appended, which
            // moves the block to the end.
            if (m_dragStartListView != a_listView)
            {
                a_draggedParameters = convertParameterList(a_draggedParameters, a_parameterType);
                foreach (IAutoTestAddOnParameter draggedParameter in a_draggedParameters)
                {
                    a_targetParameterList.Add(draggedParameter);
                }
            }
            else
            {
                foreach (IAutoTestAddOnParameter draggedParameter in a_draggedParameters)
                {
                    a_targetParameterList.Remove(draggedParameter);
                    a_targetParameterList.Add(draggedParameter);
                }
            }
        }

        /// <summary>
        /// drops parameters at specific position in configuration, monitoring or start list
        /// </summary>
        /// <param name="a_listViewItem">item to insert the dragged parameters</param>
        /// <param name="a_targetParameterList">target parameter list</param>
        /// <param name="a_draggedParameters">dragged parameter list</param>
        /// <param name="a_parameterType">target data list, eg configuration</param>
        private void addParametersToListOnTarget(ListViewItem a_listViewItem, IList<IAutoTestAddOnParameter> a_targetParameterList, IList<IAutoTestAddOnParameter> a_draggedParameters, EAutoTestAddonParameterType a_parameterType)
        {
            // sort parameter
            ListView listView = ItemsControl.ItemsControlFromItemContainer(a_listViewItem) as ListView;
            // The target row's parameter gives the insert position; the dragged block is sorted by
            // id so it keeps its source order.
            IAutoTestAddOnListViewEntry targetParameter = a_listViewItem.DataContext as IAutoTestAddOnListViewEntry;
            a_draggedParameters = a_draggedParameters.OrderBy(param => param.id).ToList();

            // index in configuration data of dragged parameters
            int targetIndex = a_targetParameterList.IndexOf(targetParameter.parameter);

            // inserts at end position to not mess up indexOf-function
            if (m_dragStartListView != listView)
            {
                // Foreign items are inserted one after another right behind the target. Example:
                // target at index 2 with two items places them at 3 and 4.
                a_draggedParameters = convertParameterList(a_draggedParameters, a_parameterType);
                foreach (IAutoTestAddOnParameter draggedParameter in a_draggedParameters)
                {
                    targetIndex++;
                    a_targetParameterList.Insert(targetIndex, draggedParameter);
                }
            }
            else
            {
                // Within the same list, the positions of the first and last dragged items bound
                // the block being moved.
                int firstDragIndex = a_targetParameterList.IndexOf(a_draggedParameters.First());
                int lastDragIndex = a_targetParameterList.IndexOf(a_draggedParameters.Last());
                // if target is inside drag area dont move
                if (targetIndex > firstDragIndex && targetIndex < lastDragIndex)
                {
                    // A target strictly inside the block leaves the list unchanged. A target equal
                    // to the first or last index matches neither branch below either, so nothing
                    // moves in that case too.
                    m_IsDragHandled = true;
                    return;
                }

                // Moving down: each item is inserted behind the target and its old copy at
                // firstDragIndex is removed. Example: [A,B,C,D,E], dragging B,C onto D gives
                // [A,C,D,B,E], then [A,D,B,C,E].
                if (lastDragIndex < targetIndex)
                {
                    foreach (IAutoTestAddOnParameter draggedParameter in a_draggedParameters)
                    {
                        a_targetParameterList.Insert(targetIndex + 1, draggedParameter);
                        a_targetParameterList.RemoveAt(firstDragIndex);
                    }
                }
                else if (targetIndex < firstDragIndex)
                {
                    // Moving up: items are inserted behind the target in turn, and the old copy,
                    // which has shifted right by the inserts, is removed. Example: [A,B,C,D,E],
                    // dragging D,E onto B gives [A,B,D,C,E], then [A,B,D,E,C].
                    int shift = 0;
                    foreach (IAutoTestAddOnParameter draggedParameter in a_draggedParameters)
                    {
                        shift++;
                        a_targetParameterList.Insert(targetIndex + shift, draggedParameter);
                        a_targetParameterList.RemoveAt(firstDragIndex + shift);
                    }
                }
            }
        }

        /// <summary>
        /// adds maintree nodes to configuration, monitoring or start parameter list
        /// </summary>
        /// <param name="a_treeNodes">maintreeNodes</param>
        /// <param name="a_list">target parameter list</param>
        /// <param name="a_parameterType">target data list, eg configuration</param>
        /// <param name="a_nClearList">clears list before adding</param>
        private void addTreeNodesToList(List<IBaseTreeNode> a_treeNodes, IList<IAutoTestAddOnParameter> a_list, EAutoTestAddonParameterType a_parameterType, bool a_nClearList)
        {
            // Each new id is one above the last item's id, or 0 for an empty list; rebuildListView
            // later renumbers all ids to positions.
            if (a_nClearList)
            {
                a_list.Clear();
            }
            foreach (IBaseTreeNode treeNode in a_treeNodes)
            {
                int newId = (a_list.Count != 0) ? a_list[a_list.Count - 1].id + 1 : 0;
                IAutoTestAddOnParameter newParameter;
                switch (a_parameterType)
                {
                    case EAutoTestAddonParameterType.ConfigurationParameter:
                        // Item constructors take the list id, the parameter id, the tree node id
                        // and the parameter name.
                        newParameter = new CConfigurationParameterItem(newId, treeNode.treeItemParameter.id, treeNode.id, treeNode.treeItemParameter.name);
                        break;
                    case EAutoTestAddonParameterType.MonitoringParameter:
                        newParameter = new CMonitoringParameterItem(newId, treeNode.treeItemParameter.id, treeNode.id, treeNode.treeItemParameter.name);
                        break;
                    case EAutoTestAddonParameterType.StartParameter:
                        newParameter = new CStartParameterItem(newId, treeNode.treeItemParameter.id, treeNode.id, treeNode.treeItemParameter.name);
                        break;
                    default:
                        throw new ArgumentException();
                }
                a_list.Add(newParameter);
            }
        }

        /// <summary>
        /// converts parameterlist to specific parameter list
        /// </summary>
        /// <param name="a_parameters">list to convert</param>
        /// <param name="a_targetType">target type</param>
        /// <returns>converted list</returns>
        private IList<IAutoTestAddOnParameter> convertParameterList(IList<IAutoTestAddOnParameter> a_parameters, EAutoTestAddonParameterType a_targetType)
        {
            // Builds new items with the same id, itemId, treeId and name; the originals stay in
            // their source list, so a drag between lists copies rather than moves.
            List<IAutoTestAddOnParameter> targetParameterList = new List<IAutoTestAddOnParameter>();
            foreach (IAutoTestAddOnParameter param in a_parameters)
            {
                IAutoTestAddOnParameter newParam;
                switch (a_targetType)
                {
                    case EAutoTestAddonParameterType.ConfigurationParameter:
                        newParam = new CConfigurationParameterItem(param.id, param.itemId, param.treeId, param.name);
                        break;
                    case EAutoTestAddonParameterType.MonitoringParameter:
                        newParam = new CMonitoringParameterItem(param.id, param.itemId, param.treeId, param.name);
                        break;
                    case EAutoTestAddonParameterType.StartParameter:
                        newParam = new CStartParameterItem(param.id, param.itemId, param.treeId, param.name);
                        break;
                    default:
                        throw new ArgumentException();
                }
                targetParameterList.Add(newParam);
            }
            return targetParameterList;
        }

        /// <summary>
        /// clears the whole test configuration
        /// </summary>
        private void clearTestConfiguration()
        {
            // Resets the text fields to empty and restores the default flags.
            // Parameter-documentation starts on and the others off, and requirements and entry
            // arrays hold one empty string. The lists are cleared in place, and then the controls
            // and all three list views are refreshed from the emptied model.
            m_testConfiguration.description = String.Empty;
            m_testConfiguration.mailAdresses = String.Empty;
            m_testConfiguration.filePathName = String.Empty;
            m_testConfiguration.Device = String.Empty;
            m_ctrlDeviceTypeComboBox.SelectedIndex = -1;
            m_testConfiguration.DisplayAdresses = String.Empty;
            m_testConfiguration.HowToCheckDisplay = String.Empty;
            m_ctrlDeviceTypeComboBox.SelectedIndex = -1;
            m_testConfiguration.requirements = new string[] { String.Empty };
            m_testConfiguration.mantisEntries = new string[] { String.Empty };
            m_testConfiguration.dataLoggerId = 0;
            m_testConfiguration.saveDataLoggerData = false;
            m_testConfiguration.DocumentateParamLists = true;
            m_testConfiguration.stopIfFailed = false;
            m_testConfiguration.startParameterList.Clear();
            m_testConfiguration.configurationList.Clear();
            m_testConfiguration.monitoringParameterList.Clear();
            refreshConfigurationGui();
            rebuildListView(m_ctrlConfigurationListView, m_testConfiguration.configurationList, EAutoTestAddonParameterType.ConfigurationParameter);
            rebuildListView(m_ctrlMonitoringListView, m_testConfiguration.monitoringParameterList, EAutoTestAddonParameterType.MonitoringParameter);
            rebuildListView(m_ctrlStartListView, m_testConfiguration.startParameterList, EAutoTestAddonParameterType.StartParameter);
        }
        /// <summary>
        /// creates a list of parameters, each with a copy of the dragged treeNodes
        /// </summary>
        /// <param name="a_treeNodes">list of the dragged trreNodes</param>
        /// <param name="a_parameterType">target data list, eg configuration</param>
        /// <returns></returns>
        private List<IAutoTestAddOnParameter> createParametersFromTreeNodes(List<IBaseTreeNode> a_treeNodes, EAutoTestAddonParameterType a_parameterType)
        {
            // Creates items without the special handling of parameter children.
            return createParametersFromTreeNodes(a_treeNodes, a_parameterType, false);
        }

        /// <summary>
        /// Creates one new item per visible node, numbered by its position in the result. When
        /// ignoreParameterChildren is set and more than one node was dragged, nodes whose parent is
        /// a parameter are skipped. Example: dragging a parameter together with its two child nodes
        /// to the start list yields only the parameter. A single dragged node is kept whenever it
        /// is visible.
        /// </summary>
        private List<IAutoTestAddOnParameter> createParametersFromTreeNodes(List<IBaseTreeNode> a_treeNodes, EAutoTestAddonParameterType a_parameterType, bool a_ignoreParameterChildren)
        {
            List<IAutoTestAddOnParameter> parameterItems = new List<IAutoTestAddOnParameter>();

            foreach (IBaseTreeNode treeNode in a_treeNodes)
            {
                if (treeNode.isItemVisible)
                {
                    if (!(a_treeNodes.Count != 1 && a_ignoreParameterChildren) || treeNode.parentTreeNode.treeItemType != TTreeItemTypes.parameter)
                    {
                        IAutoTestAddOnParameter newParameter;
                        switch (a_parameterType)
                        {
                            case EAutoTestAddonParameterType.ConfigurationParameter:
                                newParameter = new CConfigurationParameterItem(parameterItems.Count, treeNode.treeItemParameter.id, treeNode.id, treeNode.treeItemParameter.name);
                                break;
                            case EAutoTestAddonParameterType.MonitoringParameter:
                                newParameter = new CMonitoringParameterItem(parameterItems.Count, treeNode.treeItemParameter.id, treeNode.id, treeNode.treeItemParameter.name);
                                break;
                            case EAutoTestAddonParameterType.StartParameter:
                                newParameter = new CStartParameterItem(parameterItems.Count, treeNode.treeItemParameter.id, treeNode.id, treeNode.treeItemParameter.name);
                                break;
                            default:
                                throw new ArgumentException(m_rm.getString("strUnknownParam") + a_parameterType);
                        }
                        parameterItems.Add(newParameter);
                    }
                }
            }
            
            return parameterItems;
        }

        /// <summary>
        /// Order matters here. The configuration, design data and database must exist before
        /// setLanguage, because updatedLanguage uses m_designData and UpdateEmailText writes to
        /// m_testConfiguration. The remote-control cast throws if the additional value has another
        /// type.
        /// </summary>
        public void init(IBaseDatabase a_dataBase, bool a_isTestCreationEnabled) {
            m_testConfiguration = new CTestConfiguration(a_dataBase);
            m_testConfiguration.SetLanguageResourceManager(m_rm);
            m_designData = new CDesignAutoTestData(m_testConfiguration);
            m_dataBase = a_dataBase;            
            isTestCreationEnabled = a_isTestCreationEnabled;
            m_dataBase.languageChangedEvent += m_dataBase_languageChangedEvent;            
            setLanguage(m_dataBase.language);

            // Binds the general-information controls to the design data; the three lists are
            // filled in code instead.
            m_ctrlGeneralInformationStackPanel.DataContext = m_designData;

            m_applicationRemoteControl = (IApplicationRemoteControl)a_dataBase.getAdditionalValue("ApplicationRemoteControl");
            m_applicationRemoteControl.contextMenuPopupEvent += m_applicationRemoteControl_contextMenuPopupEvent;

            // Replaces the no-address text left by the UpdateEmailText call inside setLanguage.
            // areEmailAddressesValid stays false from that call, so saving is refused until valid
            // addresses are entered.
            m_testConfiguration.FailText = m_rm.getString("strNoTestData");

            rebuildListView(m_ctrlConfigurationListView, m_testConfiguration.configurationList, EAutoTestAddonParameterType.ConfigurationParameter);
            rebuildListView(m_ctrlMonitoringListView, m_testConfiguration.monitoringParameterList, EAutoTestAddonParameterType.MonitoringParameter);
            rebuildListView(m_ctrlStartListView, m_testConfiguration.startParameterList, EAutoTestAddonParameterType.StartParameter);
        }
        /// <summary>
        /// Follows database language switches with the same path init uses.
        /// </summary>
        private void m_dataBase_languageChangedEvent(object sender, EventArgs e)
        {
            setLanguage(m_dataBase.language);
        }
        /// <summary>
        /// Maps a position among the non-empty names to the array index. It returns -1 when the
        /// position is past the last non-empty name or is negative. Example: names {"", "A", "",
        /// "B"}; position 1 gives 3, position 2 gives -1, and -1 is never decremented to 0, so it
        /// also gives -1.
        /// </summary>
        private static int getTableIndexForPosition(string[] a_names, int a_position) {
            for (int i = 0; i < a_names.Length; i++) {
                if (!string.IsNullOrEmpty(a_names[i])) {
                    if (a_position == 0)
                        return i;
                    a_position--;
                }
            }
            return -1;
        }
        /// <summary>
        /// Builds the option list from the non-empty names and marks an option selected when its
        /// name equals a comma-separated token of the processed string exactly. There is no
        /// trimming or case folding, so in "A, B" the token " B" selects nothing. Without a linked
        /// table the control is left untouched.
        /// </summary>
        private void initMultiSelectControl(CMultiSelectControl a_control, CMonitoringListViewEntry a_entry, string a_strProcessedValues) {
            CComboParameter param = (CComboParameter)(m_dataBase.currentTreeTable.nodeDictionary[a_entry.baseParameter.treeId].treeItemParameter);
            IBaseUserTable dataTable = param.getLinkedTable();
            if (dataTable == null)
                return;
            string[] names = dataTable.getCurrentNameColumn(param.id, param.getValueColumn(), param.getNameColumn(), param.rangeString);
            IList<CMultiSelectItem> items = new System.Collections.ObjectModel.ObservableCollection<CMultiSelectItem>();
            for (int i = 0; i < names.Length; i++) {
                if (!string.IsNullOrEmpty(names[i])) {
                    CMultiSelectItem item = new CMultiSelectItem() {text = names[i] };
                    items.Add(item);
                }
            }
            // On an empty processed string, Split yields one empty token, which matches no option
            // because empty names were skipped.
            foreach (string str in a_strProcessedValues.Split(',')) {
                for (int i = 0; i < items.Count; i++) {
                    if (str.Equals(items[i].text)) {
                        items[i].isSelected = true;
                    }
                }
            }
            a_control.entries = items;
        }
        /// <summary>
        /// Entry point for the host to open a file directly: it clears, loads and refreshes like
        /// the open button, but shows no fail text. It raises visiblityRequestedEvent only when
        /// asked to.
        /// </summary>
        public void openXMLForEditing(string a_FilePathName, bool a_bOpenAddOn)
        {
            clearTestConfiguration();
            m_testConfiguration.filePathName = a_FilePathName;
            m_testConfiguration.loadTestConfiguration(m_testConfiguration.filePathName);
            refreshConfigurationGui();
            rebuildListView(m_ctrlConfigurationListView, m_testConfiguration.configurationList, EAutoTestAddonParameterType.ConfigurationParameter);
            rebuildListView(m_ctrlMonitoringListView, m_testConfiguration.monitoringParameterList, EAutoTestAddonParameterType.MonitoringParameter);
            rebuildListView(m_ctrlStartListView, m_testConfiguration.startParameterList, EAutoTestAddonParameterType.StartParameter);

            if (a_bOpenAddOn)
            {
                if (visiblityRequestedEvent != null)
                    visiblityRequestedEvent(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Discards all view rows and builds a new entry for each parameter, setting param.id to
        /// the row position (0 to n-1), which the id sorting in the add helpers relies on. The cast
        /// to the item type throws InvalidCastException when an item does not match the list type.
        /// </summary>
        private void rebuildListView(ListView a_listView, IList<IAutoTestAddOnParameter> a_parameterList, EAutoTestAddonParameterType a_parameterType)
        {
            a_listView.Items.Clear();

            foreach (IAutoTestAddOnParameter param in a_parameterList)
            {
                // Setting the id before the entry is created makes ids gap-free after every add,
                // delete or reorder.
                param.id = a_listView.Items.Count;
                IAutoTestAddOnListViewEntry listViewEntry;
                switch (a_parameterType)
                {
                    case EAutoTestAddonParameterType.ConfigurationParameter:
                        listViewEntry = new CConfigurationListViewEntry(m_dataBase.currentTreeTable.nodeDictionary[param.treeId], (CConfigurationParameterItem)param);
                        break;
                    case EAutoTestAddonParameterType.MonitoringParameter:
                        listViewEntry = new CMonitoringListViewEntry(m_dataBase.currentTreeTable.nodeDictionary[param.treeId], (CMonitoringParameterItem)param);
                        break;
                    case EAutoTestAddonParameterType.StartParameter:
                        listViewEntry = new CStartListViewEntry(m_dataBase.currentTreeTable.nodeDictionary[param.treeId], (CStartParameterItem)param);
                        break;
                    default:
                        throw new ArgumentException(m_rm.getString("strUnknownParam") + a_parameterType);
                }
                a_listView.Items.Add(listViewEntry);
            }
        }
        /// <summary>
        /// Copies the design data into the controls. Setting a text box text raises TextChanged
        /// when the text differs, which reruns the address check and the save-button check. For the
        /// combos, the item whose key matches is selected; with no match the previous selection
        /// stays.
        /// </summary>
        private void refreshConfigurationGui()
        {
            m_ctrlFileNameTextBox.Text = m_designData.testName;
            m_ctrlDescriptionTextBox.Text = m_designData.description;
            m_ctrlEmailAddressTextBox.Text = m_designData.mailAddresses;
            m_ctrlDisplayAddressesTextBox.Text = m_designData.displayAddresses;
            m_ctrlRequirementsTextBox.Text = m_designData.requirements;
            m_ctrlMantisEntriesTextBox.Text = m_designData.mantisEntries;
            m_ctrlSaveDataLoggerDataCheckBox.IsChecked = m_designData.saveDataLoggerData;
            m_ctrlSaveParamsToDocuCheckBox.IsChecked = m_designData.saveParamsToDocu;
            m_ctrlStopIfFailedCheckBox.IsChecked = m_designData.stopIfFailed;
            m_ctrlDataLoggerIdTextBox.Text = m_designData.dataLoggerId.ToString();

            foreach (KeyValuePair<string, string> protocolType in m_designData.protocolTypeCollection)
            {
                if (protocolType.Key == m_designData.displayDataProtocolType)
                {
                    m_ctrlDisplayDataProtocolTypeComboBox.SelectedItem = protocolType;
                    break;
                }
            }

            foreach (KeyValuePair<string, string> deviceType in m_designData.deviceTypeCollection)
            {
                if (deviceType.Key == m_designData.deviceType)
                {
                    m_ctrlDeviceTypeComboBox.SelectedItem = deviceType;
                    break;
                }
            }
        }

        /// <summary>
        /// Refuses to save while the addresses are invalid and shows FailText instead. A plain save
        /// tries the current path first; when saveAsXml reports failure, a notice is shown and the
        /// dialog opens. The dialog proposes the file-name text plus ".xml".
        /// </summary>
        private void saveAsXMLFile(bool a_bFileDialogueEnable)
        {
            if (areEmailAddressesValid)
            {
                if (!a_bFileDialogueEnable && !m_testConfiguration.saveAsXml(m_testConfiguration.filePathName))
                {
                    MessageBox.Show("Thomas meinte er sollte hier informieren,\n dass der angegebene Pfad nicht mehr vorhanden ist und man deshalb zu einem FileOpen-Dialog kommt.");
                    a_bFileDialogueEnable = true;
                }

                if (a_bFileDialogueEnable)
                {
                    SaveFileDialog saveFileDialog = new SaveFileDialog();
                    saveFileDialog.DefaultExt = ".xml";
                    saveFileDialog.Filter = "XML documents (.xml)|*.xml";
                    saveFileDialog.CheckPathExists = true;
                    saveFileDialog.FileName = m_ctrlFileNameTextBox.Text + ".xml";

                    if (saveFileDialog.ShowDialog() == true)
                    {
                        m_testConfiguration.filePathName = saveFileDialog.FileName;
                        m_testConfiguration.saveAsXml(m_testConfiguration.filePathName);
                    }
                    // Recomputed even when the dialog was cancelled, so it reflects whatever path
                    // the configuration now holds.
                    isSaveButtonEnabled = File.Exists(m_testConfiguration.filePathName) ? true : false;
                }
            }
            else
            {
                MessageBox.Show(m_rm.getString("strFollowingErrors") + m_testConfiguration.FailText);
            }
        }

        /// <summary>
        /// Re-posts itself through the Dispatcher when called off the UI thread; otherwise it
        /// selects the first item whose index equals the value.
        /// </summary>
        internal void selectComboBoxItemByValue(ComboBox a_ctrlComboBox, string a_strValue) {
            if (a_ctrlComboBox.Dispatcher.CheckAccess()) {
                for (int i = 0; i < a_ctrlComboBox.Items.Count; i++) {
                    if (((CComboBoxItem)a_ctrlComboBox.Items[i]).index == a_strValue) {                        
                        a_ctrlComboBox.SelectedIndex = i;
                        return;
                    }
                }
                // Falls back to the first item when nothing matches. From ComboBox_Initialized a
                // match always exists, because the last item carries the raw value itself.
                a_ctrlComboBox.SelectedIndex = 0;
            } else {
                a_ctrlComboBox.Dispatcher.BeginInvoke(new Action<ComboBox, string>(selectComboBoxItemByValue), a_ctrlComboBox, a_strValue);
            }
        }

        /// <summary>
        /// Notifies that windowTitle changed, retranslates the controls and the design data, and
        /// reruns the address check so that FailText appears in the new language.
        /// </summary>
        protected virtual void updatedLanguage()
        {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs("windowTitle"));
            }
            m_rm.translateControl(this);
            m_designData.updateLanguage(m_rm);
            UpdateEmailText();
        }
        /// <summary>
        /// Switches the resource language and then pushes it into every dependent text.
        /// </summary>
        private void setLanguage(string a_strLanguage) {
            m_rm.setLanguage(a_strLanguage);
            updatedLanguage();
        }
        #endregion

        /// <summary>
        /// Raised only for windowTitle, from updatedLanguage.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void m_ctrlConfigurationListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
