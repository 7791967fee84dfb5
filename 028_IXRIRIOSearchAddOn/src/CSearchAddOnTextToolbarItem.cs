/*
 * Provides case-insensitive search over the host's tree from a toolbar text box. Each text change
 * scans the flat node list to check for any match: with no match the box turns red and beeps, and
 * the companion button is enabled only for a non-empty, matching text. Enter, the button or the
 * Search command then walks the tree depth-first from the last hit, opens that hit's directory and
 * selects it. m_lastSearchTreeNode holds that position, and text, language, user-level, version
 * and user directory changes reset it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Media;
using System.Media;

using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.SearchAddOn
{
	public class CSearchAddOnTextToolbarItem : IAddOnToolBarItem, INotifyPropertyChanged
	{
        /// <summary>
        /// Must be set before the text box is initialized, since the Initialized handler and every
        /// button-state update cast its toolBarItem to a Button.
        /// </summary>
        public CSearchAddOnButtonToolbarItem searchAddOnButton { get; set; }		
		CInfoTextBox m_infoTextBox;
        IBaseDatabase m_database;
        private IApplicationRemoteControl m_applicationRemoteControl;
        /// <summary>
        /// Last hit; null makes the next search start from the root.
        /// </summary>
        IBaseTreeNode m_lastSearchTreeNode = null;
        /// <summary>
        /// True only when the last validateText found a match for the current non-empty text.
        /// </summary>
        private bool m_bSearchTextValid;
        CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager("SearchAddOnLanguages.xml");
        private IMessageBoxProvider m_MessageBoxProvider;
        private string m_strAppTitle = "";
        /// <summary>
        /// Set while doSearch drives the host, so a directory change event arriving meanwhile keeps
        /// the found position; it also makes a nested doSearch return at once.
        /// </summary>
        private bool m_bCurrentySearching = false;
        private int m_nGetFastNextNodeIndex;

        /// <summary>
        /// Extra searchable text per node id, set by the registered command; null until then.
        /// </summary>
        Dictionary<int, string> m_treeDict;	

		#region IAddOnToolBarItem Members

		public string toolBarName
		{
			get
			{
				return "m_ctrlSearchToolBar";
			}
		}

		public string toolBarTitle
		{
			get
			{
                return m_rm.getString("strToolBarTitle");
			}
		}

		public string nextName
		{
			get
			{
				return null;
			}
		}

		public int nextOffset
		{
			get
			{
				return 0;
			}
		}

		public int order
		{
			get
			{
				return 100;
			}
		}

		public FrameworkElement toolBarItem
		{
			get
			{
                return m_infoTextBox;
			}
		}

		#endregion

        #region INotifyPropertyChanged Members

		public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public CSearchAddOnTextToolbarItem()
        {
            m_infoTextBox = new CInfoTextBox();
            m_infoTextBox.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            m_infoTextBox.Name = "m_ctrlSearchInfoTextBox";
            m_infoTextBox.AcceptsReturn = false;

            m_infoTextBox.KeyDown += new KeyEventHandler(m_ctrlTextBox_KeyDown);
            m_infoTextBox.TextChanged += new TextChangedEventHandler(textBox_TextChanged);
            m_infoTextBox.Initialized += new EventHandler(m_ctrlTextBox_Initialized);
        }

        /// <summary>
        /// Binds Search to a search and Find to focusing the box on the main window, hooks the
        /// button click and sets the initial button state.
        /// </summary>
        void m_ctrlTextBox_Initialized(object sender, EventArgs e)
        {
            Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(NavigationCommands.Search, search, canSearch));
            Application.Current.MainWindow.CommandBindings.Add(new CommandBinding(ApplicationCommands.Find, find, canFind));
            (searchAddOnButton.toolBarItem as Button).Click += new RoutedEventHandler(CSearchAddOnTextToolbarItem_Click);
            updateButtonState();
        }

        void find(object sender, ExecutedRoutedEventArgs e)
        {
            m_infoTextBox.Focus();
        }

        void canFind(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void CSearchAddOnTextToolbarItem_Click(object sender, RoutedEventArgs e)
        {
            doSearch();
        }

        void canSearch(object sender, CanExecuteRoutedEventArgs e)
        {
            updateButtonState();
            // The Search command is available exactly when the button is enabled, recomputed on
            // every query.
            e.CanExecute = (searchAddOnButton.toolBarItem as Button).IsEnabled;
        }

        void updateButtonState()
        {
            bool bEnabledState = false;
            // An empty box always disables the button; otherwise the last validateText result
            // decides.
            if (m_infoTextBox.Text.Length > 0)
            {
                bEnabledState = m_bSearchTextValid;
            }
            (searchAddOnButton.toolBarItem as Button).IsEnabled = bEnabledState;
        }

        void m_ctrlTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter searches only when the button is enabled, that is, when the text is
                // non-empty and matched during validation.
                if ((searchAddOnButton.toolBarItem as Button).IsEnabled == true)
                {
                    doSearch();
                }
            }
        }

        void search(object sender, ExecutedRoutedEventArgs e)
        {
            doSearch();
        }

        private void doSearch()
        {
            if (m_bCurrentySearching)
                return;
            // Tells a search that ran past the last match after earlier hits from one that found
            // nothing at all.
            bool bNotFirst = m_lastSearchTreeNode != null;
            m_lastSearchTreeNode = searchInternal(m_lastSearchTreeNode, getNextNodeInOrder);
            if (m_lastSearchTreeNode == null)
            {
                // m_lastSearchTreeNode is null now, so after this message the next search starts
                // again from the root.
                if(bNotFirst)
                {
                    m_MessageBoxProvider.Show(m_rm.getString("strNothingMoreFound"), "", m_strAppTitle, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Information, ProviderMessageBoxDefaultButton.Button1);
                }
                else
                {
                    // Nothing found from the root: revalidating turns the box red and beeps.
                    validateText(true);
                }
                return;
            }
            m_bCurrentySearching = true;
            m_applicationRemoteControl.openDirectory(m_lastSearchTreeNode.parentDirectoryTreeNode as ITV4DirectoryTreeNode);
            m_applicationRemoteControl.currentSelectedTreeNodes.Clear();
            m_applicationRemoteControl.currentSelectedTreeNodes.Add(m_lastSearchTreeNode);
            m_applicationRemoteControl.ensureVisibilityOfTreeNode(m_lastSearchTreeNode);
            // put window to front
            m_applicationRemoteControl.executeCommand("View4.OpenMainWindow");
            m_bCurrentySearching = false;
        }

        delegate IBaseTreeNode getNextTreeNodeDelegate(IBaseTreeNode a_node);
        /// <summary>
        /// Steps with the given successor function from a_searchTreeNode, or from the root when
        /// null, until a node matches or the function returns null; the start node itself is never
        /// tested, so after hit A the next search tests the node following A.
        /// </summary>
        private IBaseTreeNode searchInternal(IBaseTreeNode a_searchTreeNode, getNextTreeNodeDelegate a_getNextTreeNode)
        {
            

            if (a_searchTreeNode == null)
            {
                a_searchTreeNode = m_database.currentTreeTable.rootNode;
            }
            do
            {
                a_searchTreeNode = a_getNextTreeNode(a_searchTreeNode);
            } while (a_searchTreeNode != null && !isTextInTreeNode(a_searchTreeNode));
            return a_searchTreeNode;            
        }

        /// <summary>
        /// Pre-order successor: the first child, else the next sibling of the node or of its
        /// nearest ancestor that has one, stopping at the root. Example: for root with children A
        /// (child A1) and B, A1 has no later sibling, so the walk climbs to A and returns B; from B
        /// it climbs to the root and returns null.
        /// </summary>
        private IBaseTreeNode getNextNodeInOrder(IBaseTreeNode a_TreeNode)
        {
            if (a_TreeNode.childNodes.Count > 0)
            {
                return a_TreeNode.childNodes[0];
            }
            do
            {
                int nIndex = a_TreeNode.parentTreeNode.childNodes.IndexOf(a_TreeNode);
                nIndex++;
                if (nIndex < a_TreeNode.parentTreeNode.childNodes.Count)
                {
                    return a_TreeNode.parentTreeNode.childNodes[nIndex];
                }
                else
                {
                    a_TreeNode = a_TreeNode.parentTreeNode;
                }
            } while (a_TreeNode != m_database.currentTreeTable.rootNode);
            return null;
        }

        /// <summary>
        /// Steps through the tree table's flat nodeList by index: a null argument restarts at index
        /// 0, any other advances the shared cursor by one, and null is returned past the end.
        /// validateText sets the cursor to 0 and searchInternal passes the root, so the scan tests
        /// nodeList[1] onward.
        /// </summary>
        private IBaseTreeNode getFastNextNode(IBaseTreeNode a_TreeNode)
        {
            m_nGetFastNextNodeIndex++;
            if (a_TreeNode == null)
            {
                m_nGetFastNextNodeIndex = 0;
            }
            if (m_nGetFastNextNodeIndex >= m_database.currentTreeTable.nodeList.Count)
            {
                return null;
            }
            return m_database.currentTreeTable.nodeList[m_nGetFastNextNodeIndex];
        }
        

        private bool isTextInTreeNode(IBaseTreeNode a_treeNode)
        {
            if (a_treeNode == null)
            {
                return false;
            }
            if (a_treeNode.isItemVisible == false)
            {
                return false;
            }
            // Button items and separators never match, and neither do items under a directory whose
            // type is not searchable.
            if (a_treeNode.treeItemType == TTreeItemTypes.itButton || a_treeNode.treeItemType == TTreeItemTypes.separator)
            {
                return false;
            }
            if (a_treeNode.parentDirectoryTreeNode != null)
            {
                if ((a_treeNode.parentDirectoryTreeNode as ITV4DirectoryTreeNode).directoryType.isSearchable == false)
                    return false;
            }

            // Worksheets match on name, short name or comment, and other items on their directory
            // item's name; both also match the dictionary text for their id. Matching is by
            // substring, ignoring case, so "ab" matches "CAB".
            if (a_treeNode.treeItemType == TTreeItemTypes.itWorksheet)
            {
                bool bContains = (a_treeNode.treeItemParameter as ITreeItem).name.ToLowerInvariant().Contains(m_infoTextBox.Text.ToLowerInvariant());
                bContains |= (a_treeNode.treeItemParameter as ITreeItem).shortName.ToLowerInvariant().Contains(m_infoTextBox.Text.ToLowerInvariant());
                bContains |= (a_treeNode.treeItemParameter as ITreeItem).comment.ToLowerInvariant().Contains(m_infoTextBox.Text.ToLowerInvariant());
                if (m_treeDict != null && m_treeDict.ContainsKey(a_treeNode.id))
                {
                    bContains |= m_treeDict[a_treeNode.id].ToLowerInvariant().Contains(m_infoTextBox.Text.ToLowerInvariant());
                }
                return bContains;
            }
            else
            {
                bool bContains = (a_treeNode.treeItemDirectory as ITreeItem).name.ToLower().Contains(m_infoTextBox.Text.ToLower());
                if (m_treeDict != null && m_treeDict.ContainsKey(a_treeNode.id))
                {
                    bContains |= m_treeDict[a_treeNode.id].ToLowerInvariant().Contains(m_infoTextBox.Text.ToLowerInvariant());
                }
                return bContains;
            }            
        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any edit makes the next search start again from the root.
            m_lastSearchTreeNode = null;
            validateText(true);
        }

        /// <summary>
        /// Host rebuild events pass false, so they recolor the box without a sound.
        /// </summary>
        private void validateText(bool a_bBeep)
        {
            m_bSearchTextValid = false;
            System.Windows.Media.Brush newBrush = System.Windows.SystemColors.WindowBrush;
            // Empty text keeps the window background and leaves the button disabled.
            if (m_infoTextBox.Text.Length > 0)
            {
                m_nGetFastNextNodeIndex = 0;
                if (searchInternal(null, getFastNextNode) == null)
                {
                    newBrush = Brushes.Red;
                    if (a_bBeep)
                    {
                        SystemSounds.Beep.Play();
                    }
                    m_lastSearchTreeNode = null;
                }
                else
                {
                    m_bSearchTextValid = true;
                }
            }
            m_infoTextBox.Background = newBrush;
            // Makes WPF query canSearch again so the Search command follows the new state.
            CommandManager.InvalidateRequerySuggested();
            updateButtonState();
        }

        #region Database Members

        internal void setDatabase(IBaseDatabase a_database)
        {
            m_database = a_database;
            m_database.userLevelChangedEvent += new EventHandler(m_database_userLevelChangedEvent);
            // Host services are looked up by key among the database's additional values; the
            // remote control is used at once to subscribe to its events.
            m_applicationRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
            m_applicationRemoteControl.versionChangedEvent += new EventHandler(m_applicationRemoteControl_versionChangedEvent);
            m_applicationRemoteControl.currentDirectoryChangedEvent += new EventHandler(m_applicationRemoteControl_currentDirectoryChangedEvent);
            m_database.languageChangedEvent += new EventHandler(m_database_languageChangedEvent);
            // This direct call translates the box for the current language and also clears its
            // text.
            m_database_languageChangedEvent(null, EventArgs.Empty);
            m_applicationRemoteControl.allChangedEvent += new EventHandler<CRebuildAllEventArgs>(m_applicationRemoteControl_allChangedEvent);
            m_applicationRemoteControl.parametersRebuildAndTreeVisualsEvent += new EventHandler(m_applicationRemoteControl_parametersRebuildAndTreeVisualsEvent);
            m_MessageBoxProvider = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");
            m_strAppTitle = (string)m_database.getAdditionalValue("ApplicationTitle");
            // Callers of this command supply per-node search text; each call replaces the previous
            // dictionary.
            m_applicationRemoteControl.registerCommand("SearchAddOn.RegisterSearchDict", (Action<Dictionary<int,string>>)(dict =>
                {
                    m_treeDict = dict;
                }));
        }

        void m_applicationRemoteControl_parametersRebuildAndTreeVisualsEvent(object sender, EventArgs e)
        {
            validateText(false);
        }

        void m_applicationRemoteControl_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            validateText(false);
        }

        private void m_applicationRemoteControl_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            // Directory changes made during doSearch keep the position; any other change resets
            // it.
            if (m_bCurrentySearching == false)
            {
                m_lastSearchTreeNode = null;
            }
        }

		void m_database_languageChangedEvent(object sender, EventArgs e)
		{
            m_lastSearchTreeNode = null;
			// Changing the text raises TextChanged, which revalidates with an empty box and so
			// disables the button.
			m_infoTextBox.Text = "";
            m_rm.setLanguage(m_database.language);
            m_rm.translateControl(m_infoTextBox);

			if (PropertyChanged != null)
			{
                PropertyChanged(this, new PropertyChangedEventArgs("toolBarTitle"));
			}
		}

		void m_applicationRemoteControl_versionChangedEvent(object sender, EventArgs e)
		{
			// Clears the position and the text; a non-empty box raises TextChanged and
			// revalidates.
			m_lastSearchTreeNode = null;
			m_infoTextBox.Text = "";
        }

        void m_database_userLevelChangedEvent(object sender, EventArgs e)
        {
            // Same reset as on a version change.
            m_lastSearchTreeNode = null;
            m_infoTextBox.Text = "";
        }




        #endregion
	}
}
