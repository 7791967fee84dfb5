using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.CommonTreeAddOn
{
	/// <summary>
	/// The base of an add-on's dockable tree window: it shows the host's folders that isItemPartOfTree
	/// accepts, rebuilt when the host rebuilds its tree, follows the host's current directory, and opens
	/// a folder the user selects after a short delay (so stepping through the tree with the keys does not
	/// open every folder on the way, and a context menu does not open it at all). The subclass sets m_rm
	/// and m_ctrlTree, then calls init().
	/// </summary>
	public class CCommonBaseTreeControl : UserControl, IAddOnWindow
	{
		private static readonly TimeSpan DIRECTORY_CHANGE_DELAY = TimeSpan.FromMilliseconds(300);

		protected CWPFLanguageResourceManager m_rm;
		protected TreeView m_ctrlTree;
		protected bool m_bExpandTreeAtStart = true;
		protected IBaseDatabase m_database;
		protected IApplicationRemoteControl m_applicationRemoteControl;
		protected Dictionary<IBaseTreeNode, TreeViewItem> m_directoryTreeNodesDict = new Dictionary<IBaseTreeNode, TreeViewItem>();
		protected TreeViewItem m_selectedTreeViewItemBeforeContextMenu;
		protected ITV4DirectoryTreeNode m_lastDirectoryChanged;
		protected DateTime m_lastDirectoryChangedTime = DateTime.MinValue;
		protected bool m_bDirectoryChangedDelayedByContextMenu;

		private DispatcherTimer m_directoryChangedTimer;
		private bool m_bSelectingByProgram;
		private bool m_bMainWindowHooked;
		private bool m_bTreeBuilt;

		public event EventHandler visiblityRequestedEvent;

		/// <summary>Registers Copy on the tree and starts the timer of the delayed folder change.</summary>
		protected void init()
		{
			m_ctrlTree.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, CopyCommandBinding_Executed, CopyCommandBinding_CanExecute));
			m_directoryChangedTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
			m_directoryChangedTimer.Tick += directoryChangedTimerCallback;
			m_directoryChangedTimer.Start();
		}

		public virtual void setDatabase(IBaseDatabase a_database)
		{
			m_database = a_database;
			m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
			m_applicationRemoteControl.allChangedEvent += (sender, e) => rebuildTree();
			m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += (sender, e) => rebuildTree();
			m_applicationRemoteControl.currentDirectoryChangedEvent += (sender, e) => selectCurrentDirectory();
			m_database.languageChangedEvent += (sender, e) => updatedLanguage();
			updatedLanguage();
		}

		// ------------------------------------------------------------ IAddOnWindow

		public virtual Guid guid
		{
			get { return Guid.Empty; }
		}

		public virtual int order
		{
			get { return 0; }
		}

		public TDockSituations defaultDock
		{
			get { return TDockSituations.left; }
		}

		public TDockSituations allowedDocking
		{
			get { return TDockSituations.All; }
		}

		public Guid mergeWithWindow
		{
			get { return Guid.Empty; }
		}

		public FrameworkElement frameworkElement
		{
			get { return this; }
		}

		public string windowTitle
		{
			get { return m_rm.getString("strWindowTitle"); }
		}

		public Size requestedSize
		{
			get { return new Size(250, 400); }
		}

		/// <summary>Asks the host to bring this window to the front.</summary>
		protected void requestVisibility()
		{
			if (visiblityRequestedEvent != null)
				visiblityRequestedEvent(this, EventArgs.Empty);
		}

		// ------------------------------------------------------------ what a subclass decides

		/// <summary>Whether a node belongs in this tree; the base shows every folder.</summary>
		protected virtual bool isItemPartOfTree(IBaseTreeNode a_Node)
		{
			return true;
		}

		/// <summary>The main window is closing (after the other handlers; e.Cancel tells whether it stays open).</summary>
		protected virtual void MainWindow_Closing(object sender, CancelEventArgs e)
		{
		}

		/// <summary>The database's language changed (and once at setDatabase): texts and folder names follow it.</summary>
		protected virtual void updatedLanguage()
		{
			m_rm.setLanguage(m_database.language);
			foreach (TreeViewItem item in m_directoryTreeNodesDict.Values)
			{
				((CTreeViewEntry)item.Header).refresh();
			}
		}

		protected virtual void onTreeViewItemExpanded(object sender, RoutedEventArgs e)
		{
		}

		protected virtual void onTreeViewItemCollapsed(object sender, RoutedEventArgs e)
		{
		}

		protected virtual void TreeViewItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
		}

		// ------------------------------------------------------------ the tree

		/// <summary>Builds the tree again from the host's nodes, keeping which folders were open.</summary>
		protected void rebuildTree()
		{
			if (m_database == null || m_ctrlTree == null)
				return;
			HashSet<IBaseTreeNode> expanded = new HashSet<IBaseTreeNode>();
			foreach (KeyValuePair<IBaseTreeNode, TreeViewItem> pair in m_directoryTreeNodesDict)
			{
				if (pair.Value.IsExpanded)
					expanded.Add(pair.Key);
			}
			bool bFirstBuild = !m_bTreeBuilt;
			m_bTreeBuilt = true;
			m_bSelectingByProgram = true;
			m_ctrlTree.Items.Clear();
			m_directoryTreeNodesDict.Clear();
			addChildren(m_database.currentTreeTable.rootNode, m_ctrlTree.Items, expanded, bFirstBuild);
			m_bSelectingByProgram = false;
			selectCurrentDirectory();
		}

		private void addChildren(IBaseTreeNode a_parent, ItemCollection a_items, HashSet<IBaseTreeNode> a_expanded, bool a_bFirstBuild)
		{
			foreach (IBaseTreeNode node in a_parent.childNodes)
			{
				ITV4DirectoryTreeNode directory = node as ITV4DirectoryTreeNode;
				if (directory == null || node.treeItemType != TTreeItemTypes.directory || !node.isItemVisible || !isItemPartOfTree(node))
					continue;
				TreeViewItem item = new TreeViewItem { Header = new CTreeViewEntry(directory), Tag = directory };
				item.IsExpanded = a_bFirstBuild ? m_bExpandTreeAtStart : a_expanded.Contains(node);
				item.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(treeViewItem_MouseLeftButtonDown), true);
				m_directoryTreeNodesDict[node] = item;
				a_items.Add(item);
				addChildren(node, item.Items, a_expanded, a_bFirstBuild);
			}
		}

		/// <summary>Passes a click on to the item that was clicked, not to the folders around it.</summary>
		private void treeViewItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			DependencyObject source = e.OriginalSource as DependencyObject;
			while (source != null && !(source is TreeViewItem))
			{
				source = VisualTreeHelper.GetParent(source);
			}
			if (source == sender)
				TreeViewItem_MouseLeftButtonDown(sender, e);
		}

		/// <summary>Selects the host's current directory when this tree shows it, else nothing.</summary>
		private void selectCurrentDirectory()
		{
			m_bSelectingByProgram = true;
			TreeViewItem item;
			if (m_applicationRemoteControl.currentDirectory != null && m_directoryTreeNodesDict.TryGetValue(m_applicationRemoteControl.currentDirectory, out item))
			{
				item.IsSelected = true;
				item.BringIntoView();
			}
			else if (m_ctrlTree.SelectedItem is TreeViewItem)
			{
				((TreeViewItem)m_ctrlTree.SelectedItem).IsSelected = false;
			}
			m_bSelectingByProgram = false;
		}

		protected virtual void m_ctrlTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			TreeViewItem item = e.NewValue as TreeViewItem;
			if (m_bSelectingByProgram || item == null)
				return;
			m_lastDirectoryChanged = item.Tag as ITV4DirectoryTreeNode;
			m_lastDirectoryChangedTime = DateTime.Now;
		}

		/// <summary>Opens the folder the user selected once the delay has passed and no context menu is open.</summary>
		protected virtual void directoryChangedTimerCallback(object a_sender, EventArgs a_args)
		{
			if (m_lastDirectoryChanged == null || m_bDirectoryChangedDelayedByContextMenu || DateTime.Now - m_lastDirectoryChangedTime < DIRECTORY_CHANGE_DELAY)
				return;
			ITV4DirectoryTreeNode directory = m_lastDirectoryChanged;
			m_lastDirectoryChanged = null;
			m_lastDirectoryChangedTime = DateTime.MinValue;
			if (directory != m_applicationRemoteControl.currentDirectory && !m_applicationRemoteControl.openDirectory(directory))
			{
				selectCurrentDirectory();
			}
		}

		protected void m_ctrlTree_Loaded(object sender, RoutedEventArgs e)
		{
			if (!m_bMainWindowHooked && Application.Current != null && Application.Current.MainWindow != null)
			{
				m_bMainWindowHooked = true;
				Application.Current.MainWindow.Closing += (s, args) => MainWindow_Closing(s, args);
			}
			if (!m_bTreeBuilt)
				rebuildTree();
		}

		// ------------------------------------------------------------ context menu and copy

		/// <summary>
		/// A folder's menu opens: the folder is selected while the menu is open (so the commands act on
		/// it) without being opened, and the menu starts with Copy; the subclass adds its entries.
		/// </summary>
		protected virtual void ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			ContextMenu menu = (ContextMenu)e.Source;
			m_selectedTreeViewItemBeforeContextMenu = m_ctrlTree.SelectedItem as TreeViewItem;
			m_bDirectoryChangedDelayedByContextMenu = true;
			CTreeViewEntry entry = menu.DataContext as CTreeViewEntry;
			TreeViewItem item;
			if (entry != null && m_directoryTreeNodesDict.TryGetValue(entry.treeNode, out item))
			{
				item.IsSelected = true;
			}
			menu.Items.Clear();
			menu.Items.Add(new MenuItem { Header = m_rm.getString("strCopyMenuItem"), Command = ApplicationCommands.Copy, CommandTarget = m_ctrlTree });
		}

		/// <summary>The menu closed: the folder selected before it is selected again, unless a command changed the folder.</summary>
		protected void ContextMenu_Closed(object sender, RoutedEventArgs e)
		{
			m_bDirectoryChangedDelayedByContextMenu = false;
			m_lastDirectoryChanged = null;
			if (m_selectedTreeViewItemBeforeContextMenu != null)
			{
				m_bSelectingByProgram = true;
				m_selectedTreeViewItemBeforeContextMenu.IsSelected = true;
				m_bSelectingByProgram = false;
				m_selectedTreeViewItemBeforeContextMenu = null;
			}
			else
			{
				selectCurrentDirectory();
			}
		}

		private void CopyCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = m_ctrlTree.SelectedItem is TreeViewItem;
		}

		/// <summary>Puts the selected folder on the host's clipboard.</summary>
		protected void CopyCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			TreeViewItem item = m_ctrlTree.SelectedItem as TreeViewItem;
			if (item == null)
				return;
			m_applicationRemoteControl.clipboardData.Clear();
			m_applicationRemoteControl.clipboardData.Add((IBaseTreeNode)item.Tag);
		}
	}
}
