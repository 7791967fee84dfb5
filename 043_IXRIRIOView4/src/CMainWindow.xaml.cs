using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4DatabasePrinter;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
	/// <summary>
	/// The main window: the parameter tree of the current version with the kernel's context menu, the
	/// list of the current directory, the directory's SIF view, the add-ons' windows, menu items,
	/// toolbar items and list columns, and the kernel's commands.
	/// </summary>
	public partial class CMainWindow : Window
	{
		private CTV4ApplicationControlManager m_manager = CProgramm.applicationControlManager;
		private List<IAddOnListViewColumn> m_addOnColumns = new List<IAddOnListViewColumn>();
		private CWPF_SIFWrapper m_shownSIF;
		private CHelpPopup m_helpPopup = new CHelpPopup();

		public CMainWindow()
		{
			InitializeComponent();
			Title = CProgramm.database.applicationTitle + " - " + CProgramm.database.moduleName;

			foreach (ITV4AddOn addOn in m_manager.addOns)
			{
				// An add-on that returns null for a collection adds nothing of that kind. Items
				// are sorted by order only within one add-on.
				foreach (IAddOnWindow window in (addOn.addOnWindows ?? new IAddOnWindow[0]).OrderBy(w => w.order))
				{
					TabItem tab = new TabItem { Header = window.windowTitle, Content = window.frameworkElement };
					window.visiblityRequestedEvent += (s, e) => tab.IsSelected = true;
					m_ctrlAddOnTabControl.Items.Add(tab);
				}
				foreach (IAddOnMenuItem item in (addOn.addOnMenuItems ?? new IAddOnMenuItem[0]).OrderBy(i => i.order))
				{
					// parentMenuItemName must name an ItemsControl in this window; any other
					// element makes the cast throw.
					insert((ItemsControl)FindName(item.parentMenuItemName), item.nextName, item.nextOffset, item.menuItem);
				}
				foreach (IAddOnToolBarItem item in (addOn.addOnToolBarItems ?? new IAddOnToolBarItem[0]).OrderBy(i => i.order))
				{
					// Toolbars are matched by Name. The first item with a new name creates the bar
					// with its toolBarTitle, and later items with that name reuse it, so their
					// title is not used.
					ToolBar toolBar = m_ctrlToolBarTray.ToolBars.FirstOrDefault(t => t.Name == item.toolBarName);
					if (toolBar == null)
					{
						toolBar = new ToolBar { Name = item.toolBarName, Header = item.toolBarTitle };
						m_ctrlToolBarTray.ToolBars.Add(toolBar);
					}
					insert(toolBar, item.nextName, item.nextOffset, item.toolBarItem);
				}
				m_addOnColumns.AddRange(addOn.addOnListViewColumns ?? new IAddOnListViewColumn[0]);
			}
			// Columns of all add-ons are sorted together, so order works across add-ons. An
			// insertIndex past the end appends: with 4 columns, index 10 inserts at 4.
			foreach (IAddOnListViewColumn column in m_addOnColumns.OrderBy(c => c.order))
			{
				m_ctrlGridView.Columns.Insert(Math.Min(column.insertIndex, m_ctrlGridView.Columns.Count), column.column);
				column.refreshColumnContentEvent += (s, e) => m_ctrlListView.Items.Refresh();
			}
			if (m_ctrlAddOnTabControl.Items.Count == 0)
			{
				m_ctrlAddOnTabControl.Visibility = Visibility.Collapsed;
			}

			foreach (CultureInfo culture in CGUIResourceManager.resourceManager.getAvailableLanguages())
			{
				// Declared inside the loop so each language item captures its own code.
				string strLanguage = culture.ThreeLetterISOLanguageName;
				m_ctrlLanguageMenuItem.Items.Add(menuItem(culture.NativeName, () =>
				{
					CGUIResourceManager.resourceManager.setLanguage(strLanguage);
					CWPFCommonLanguages.rm.setLanguage(strLanguage);
					// Retranslated after both resource managers switch, so the texts come from the
					// new language.
					CGUIResourceManager.resourceManager.translateControl(this);
					CProgramm.database.language = strLanguage;
				}));
			}
			foreach (CHelpEntry entry in new CHelpFileManager(CProgramm.database).getHelpEntries())
			{
				m_ctrlHelpMenuItem.Items.Add(menuItem(entry.name, () => Process.Start(entry.pathOrUrl)));
			}
			// No action, so this version line is a disabled item.
			m_ctrlHelpMenuItem.Items.Add(menuItem(m_manager.getVersionInfo().tv4VersionText, null));

			m_manager.registerCommand("View4.OpenMainWindow", new Action(() => Activate()));
			m_manager.currentDirectoryChangedEvent += (s, e) => fillList();
			m_manager.parametersRebuildAndTreeVisualsEvent += (s, e) => m_ctrlListView.Items.Refresh();
			m_manager.allChangedEvent += (s, e) => fillTree();
			m_manager.versionChangedEvent += (s, e) => fillTree();
			// Keeps the toolbar button and the menu item checked alike.
			m_manager.isOnlineModeChangedEvent += (s, e) => m_ctrlOnlineModeToolbarButton.IsChecked = m_ctrlOnlineMenuItem.IsChecked = m_manager.isOnlineMode;
			// Both callbacks find the node's entry in the current list; a node not listed gives
			// null.
			m_manager.ensureVisibilityOfTreeNodeCallback = a_node => m_ctrlListView.ScrollIntoView(m_ctrlListView.Items.Cast<CListViewEntry>().FirstOrDefault(l => l.treeNode == a_node));
			m_manager.focusTreeNodeCallback = a_node => m_ctrlListView.SelectedItem = m_ctrlListView.Items.Cast<CListViewEntry>().FirstOrDefault(l => l.treeNode == a_node);
			m_manager.printViewContentCallback = a_node =>
			{
				// a directory's view: its SIF, else the list that shows it
				CTV4Directory directory = (CTV4Directory)a_node.treeItemDirectory;
				if (directory.hasSIF)
					new CTV4DatabasePrinter().print(directory, CProgramm.database, TPrintOptions.DEFAULT);
				else if (m_manager.openDirectory(a_node))
					new CTV4DatabasePrinter().print(m_ctrlListView, CProgramm.database, TPrintOptions.DEFAULT);
			};
			// fillTree leaves exactly one root item, and selecting it opens the root directory
			// through SelectedItemChanged. The translation comes last so it also covers the add-on
			// items inserted above.
			fillTree();
			((TreeViewItem)m_ctrlTree.Items[0]).IsSelected = true;
			CGUIResourceManager.resourceManager.translateControl(this);
		}

		private static void insert(ItemsControl a_parent, string a_strNextName, int a_nNextOffset, FrameworkElement a_item)
		{
			// The new item goes at the index of the element named a_strNextName plus
			// a_nNextOffset, kept within 0..Count. Next at 3 with offset 0 inserts before it, with
			// 1 after it. With no such element the item is appended.
			int nIndex = a_parent.Items.Cast<object>().ToList().FindIndex(i => i is FrameworkElement && ((FrameworkElement)i).Name == a_strNextName);
			a_parent.Items.Insert(nIndex < 0 ? a_parent.Items.Count : Math.Max(0, Math.Min(nIndex + a_nNextOffset, a_parent.Items.Count)), a_item);
		}

		private static MenuItem menuItem(string a_strHeader, Action a_action)
		{
			// A null action gives a disabled item, which WPF never clicks, so a_action is not
			// called while null.
			MenuItem item = new MenuItem { Header = a_strHeader, IsEnabled = a_action != null };
			item.Click += (s, e) => a_action();
			return item;
		}

		/// <summary>The visible directories of the current version, its versions in the version menu and the module's menu entries (MENU rows).</summary>
		private void fillTree()
		{
			m_ctrlModuleMenuItem.Items.Clear();
			// Called for allChanged and versionChanged, so every part is cleared and rebuilt.
			for (int i = 0; i < CProgramm.database.currentMenuTable.names.Length; i++)
			{
				// The for variable is shared by all iterations; without this copy every lambda
				// would see the final i.
				int nIndex = i;
				m_ctrlModuleMenuItem.Items.Add(menuItem(CProgramm.database.currentMenuTable.names[i], () => m_manager.executeMENUEntryFunction(nIndex)));
			}
			m_ctrlModuleMenuItem.Visibility = m_ctrlModuleMenuItem.Items.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
			m_ctrlTree.Items.Clear();
			m_ctrlTree.Items.Add(treeItem(CProgramm.database.currentTreeTable.rootNode));
			m_ctrlVersionMenuItem.Items.Clear();
			for (int i = 0; i < CProgramm.database.versionTable.getVersionCount(); i++)
			{
				int nIndex = i;
				MenuItem item = menuItem(CProgramm.database.versionTable.getVersionName(i), () =>
				{
					// The version changes only if checkSaveRequired returns true.
					if (m_manager.checkSaveRequired())
						m_manager.setVersion(nIndex);
				});
				item.IsChecked = i == CProgramm.database.versionTable.currentVersionIndex;
				m_ctrlVersionMenuItem.Items.Add(item);
			}
			fillList();
		}

		private TreeViewItem treeItem(IBaseTreeNode a_node)
		{
			// Only the root is expanded. Only visible directory children get tree items, and this
			// continues down every level.
			TreeViewItem item = new TreeViewItem { Header = a_node.treeItemDirectory.name, Tag = a_node, IsExpanded = a_node.parentTreeNode == null };
			foreach (IBaseTreeNode child in a_node.childNodes.Where(c => c.treeItemType == TTreeItemTypes.directory && c.isItemVisible))
			{
				item.Items.Add(treeItem(child));
			}
			return item;
		}

		/// <summary>The visible nodes of the current directory, and its SIF.</summary>
		private void fillList()
		{
			ITV4DirectoryTreeNode directory = m_manager.currentDirectory;
			// Each entry gets the add-on columns so they can fill its cells.
			m_ctrlListView.ItemsSource = directory == null ? null : directory.childNodes.Where(n => n.isItemVisible).Select(n => new CListViewEntry(n, m_addOnColumns)).ToList();
			// The previous SIF is hidden before the next is shown, so m_ctrlSIFContent holds at
			// most one.
			if (m_shownSIF != null)
			{
				m_shownSIF.hide();
				m_shownSIF = null;
			}
			if (directory != null && directory.treeItemDirectory.hasSIF)
			{
				m_shownSIF = ((CTV4Directory)directory.treeItemDirectory).sifGUI;
				m_shownSIF.show(m_ctrlSIFContent);
			}
		}

		private IBaseDirectoryTreeNode selectedDirectory
		{
			// With no tree selection this falls back to the root node.
			get { return m_ctrlTree.SelectedItem == null ? (IBaseDirectoryTreeNode)CProgramm.database.currentTreeTable.rootNode : (IBaseDirectoryTreeNode)((TreeViewItem)m_ctrlTree.SelectedItem).Tag; }
		}

		private void m_ctrlTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// SelectedItem is null while fillTree clears the tree; then nothing is opened.
			if (m_ctrlTree.SelectedItem != null)
			{
				m_manager.openDirectory(selectedDirectory);
			}
		}

		/// <summary>The kernel's context menu of the tree: its items, which the add-ons may change or cancel.</summary>
		private void m_ctrlTree_ContextMenuOpening(object sender, ContextMenuEventArgs e)
		{
			IBaseDirectoryTreeNode node = selectedDirectory;
			ContextMenu menu = m_ctrlTree.ContextMenu;
			// Rebuilt on every opening from the kernel's current items for this node and mode.
			menu.Items.Clear();
			m_manager.createTreeViewContextMenuItems((ITV4DirectoryTreeNode)node, m_manager.isOnlineMode);
			foreach (CTV4ContextMenuItem entry in m_manager.treeViewContextMenuItems)
			{
				Action action = contextMenuAction(entry.contextMenuType, node);
				// Entry types whose name contains "Separator" become separators. Other entries
				// appear only if contextMenuAction knows them. The header is the name after the
				// first '_': cmtContextMenu_Print gives "Print". A disabled entry gets a disabled
				// item.
				if (entry.contextMenuType.ToString().Contains("Separator"))
					menu.Items.Add(new Separator());
				else if (action != null)
					menu.Items.Add(menuItem(entry.contextMenuType.ToString().Substring(entry.contextMenuType.ToString().IndexOf('_') + 1), entry.enabled ? action : null));
			}
			CContextMenuPopupEventArgs args = new CContextMenuPopupEventArgs(menu, TContextMenuPopupSource.cmpsTreeView);
			// Called after the kernel items are added, so add-ons see the full menu.
			m_manager.onContextMenuPopup(this, args);
		}

		private Action contextMenuAction(CTV4ContextMenuItem.TContextMenuEntryType a_type, IBaseDirectoryTreeNode a_node)
		{
			switch (a_type)
			{
				case CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_ResetToDefault:
					return () => m_manager.setTreeNodesToDefault(new List<IBaseTreeNode> { a_node });
				case CTV4ContextMenuItem.TContextMenuEntryType.cmtContextMenu_ExportToFile:
					return () => m_manager.exportFileDialog(a_node);
				case CTV4ContextMenuItem.TContextMenuEntryType.cmtContextMenu_ImportFromFile:
					return () => m_manager.loadFile();
				case CTV4ContextMenuItem.TContextMenuEntryType.cmtContextMenu_Print:
					return () => m_manager.printDirectory(a_node);
				case CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_Copy:
					// The clipboard then holds only this node.
					return () => { m_manager.clipboardData.Clear(); m_manager.clipboardData.Add(a_node); };
			}
			return null;
		}

		private void m_ctrlListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The manager's selection always mirrors the list's selection.
			m_manager.currentSelectedTreeNodes.Clear();
			foreach (CListViewEntry entry in m_ctrlListView.SelectedItems)
			{
				m_manager.currentSelectedTreeNodes.Add(entry.treeNode);
			}
		}

		private void m_ctrlListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			m_manager.editCurrentSelectedTreeNodes();
		}

		private void m_ctrlListView_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.F1 && m_ctrlListView.SelectedItem != null)
			{
				m_helpPopup.setLVE((CListViewEntry)m_ctrlListView.SelectedItem);
				m_helpPopup.PlacementTarget = m_ctrlListView;
				m_helpPopup.IsOpen = true;
			}
			else if (e.Key == Key.Enter)
			{
				m_manager.editCurrentSelectedTreeNodes();
			}
		}

		private void m_ctrlOpenMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_manager.loadFile();
		}

		private void m_ctrlSaveMenuItem_Click(object sender, RoutedEventArgs e)
		{
			// Saving always covers the whole current tree from its root.
			m_manager.saveFile((IBaseDirectoryTreeNode)CProgramm.database.currentTreeTable.rootNode);
		}

		private void m_ctrlSaveAsMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_manager.saveFileAs((IBaseDirectoryTreeNode)CProgramm.database.currentTreeTable.rootNode);
		}

		private void m_ctrlExportMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_manager.exportFileDialog((IBaseDirectoryTreeNode)CProgramm.database.currentTreeTable.rootNode);
		}

		private void m_ctrlReadMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_manager.beginReadCompleteDevice(null, null);
		}

		private void m_ctrlWriteMenuItem_Click(object sender, RoutedEventArgs e)
		{
			m_manager.beginWriteCompleteDevice(null, null, false);
		}

		private void online_Click(object sender, RoutedEventArgs e)
		{
			if (m_manager.isOnlineMode)
				m_manager.goOffline();
			else
				m_manager.goOnline();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Closing is cancelled when appClosing returns false.
			e.Cancel = !m_manager.appClosing();
		}
	}
}
