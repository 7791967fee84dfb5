using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.CommunicationUtils;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Class to manage the virtual parts of a database.
    /// Every modification of the tree which should be used in other databases should be done by this class.
    /// </summary>
    internal class CVirtualTreeManager
    {
        /// <summary>
        /// Database which owns this virtual tree manager
        /// </summary>
        private CTV4BaseDatabase m_database;

        /// <summary>
        /// ID for virtual directories.
        /// </summary>
        private int m_nNextVirDirectoryID;

        /// <summary>
        /// ID for virtual tree nodes.
        /// </summary>
        private int m_nNextVirTreeNodeID;

        /// <summary>
        /// ID for virtual separators.
        /// </summary>
        private int m_nNextVirSeparatorID;

        /// <summary>
        /// Current tree table of database
        /// </summary>
        private IBaseTreeTable m_currentTreeTable;

        /// <summary>
        /// Current parameter table of database
        /// </summary>
        private IBaseParameterTable m_currentParameterTable;

        /// <summary>
        /// Dictionary with virtual Directories
        /// </summary>
        private Dictionary<CVirtualDirectory, int> m_virtualDirectoryDict = new Dictionary<CVirtualDirectory, int>();

        /// <summary>
        /// Dictonary with virtual Separators
        /// </summary>
        private Dictionary<CVirtualSeparator, int> m_virtualSeparatorDict = new Dictionary<CVirtualSeparator, int>();

        /// <summary>
        /// Dictionary with Value Parameters
        /// </summary>
        private Dictionary<CVirtualValueParameter, int> m_virtualValueParameterDict = new Dictionary<CVirtualValueParameter, int>();


        /// <summary>
        /// Dictionary with virtual directory tree nodes
        /// </summary>
        private Dictionary<int, CVirtualDirectoryTreeNode> m_virtualDirectoryTreeNodeDict = new Dictionary<int, CVirtualDirectoryTreeNode>();

        /// <summary>
        /// Dictionary with virtual linked directory tree nodes
        /// </summary>
        private Dictionary<int, CVirtualLinkedDirectoryTreeNode> m_virtualLinkedDirectoryTreeNodeDict = new Dictionary<int, CVirtualLinkedDirectoryTreeNode>();

        /// <summary>
        /// Dictionary with virtual parameter tree nodes
        /// </summary>
        private Dictionary<int, CVirtualParameterTreeNode> m_virtualParameterTreeNodeDict = new Dictionary<int, CVirtualParameterTreeNode>();
        /// <summary>
        /// Dictionary with virtual linked parameter tree nodes
        /// </summary>
        private Dictionary<int, CVirtualLinkedParameterTreeNode> m_virtualLinkedParameterTreeNodeDict = new Dictionary<int, CVirtualLinkedParameterTreeNode>();

        /// <summary>
        /// Dictionary with virtual separator tree nodes
        /// </summary>
        private Dictionary<int, CVirtualSeparatorTreeNode> m_virtualSeparatorTreeNodeDict = new Dictionary<int, CVirtualSeparatorTreeNode>();
        /// <summary>
        /// Dictionary with virtual linked separator tree nodes
        /// </summary>
        private Dictionary<int, CVirtualLinkedSeparatorTreeNode> m_virtualLinkedSeparatorTreeNodeDict = new Dictionary<int, CVirtualLinkedSeparatorTreeNode>();

        /// <summary>
        /// Constructor of CVirtualTreeManager
        /// </summary>
        /// <param name="a_database">database that owns this virtual tree manager</param>
        public CVirtualTreeManager(CTV4BaseDatabase a_database)
        {
            // Next IDs are computed from the database's existing tables, so virtual entries never
            // reuse an ID already present.
            m_database = a_database;

            detectNextVirDirectoryID();
            detectNextVirSeparatorID();
            detectNextVirTreeNodeID();
        }

        /// <summary>
        /// Updates references to the current tree table and parameter table
        /// </summary>
        private void updateCurrentTables()
        {
            // The cached tables are only set here, and clearAll relies on them. Until the first
            // add or load they stay null and clearAll does nothing.
            m_currentParameterTable = m_database.currentParameterTable;
            m_currentTreeTable = m_database.currentTreeTable;
        }

        /// <summary>
        /// Calculates the next free ID for a virtual Separator
        /// </summary>
        private void detectNextVirSeparatorID()
        {
            // The next ID is one above the highest separator key. Keys 3, 7 and 12 give 13, and an
            // empty table gives 1.
            m_nNextVirSeparatorID = 0;

            foreach (KeyValuePair<int, IBaseSeparator> separatorEntity in m_database.separatorTable.separators)
            {
                if (separatorEntity.Key > m_nNextVirSeparatorID)
                {
                    m_nNextVirSeparatorID = separatorEntity.Key;
                }
            }

            m_nNextVirSeparatorID++;
        }

        /// <summary>
        /// Calculates the next free ID for a virtual tree node
        /// </summary>
        private void detectNextVirTreeNodeID()
        {
            // Same rule for tree nodes: the highest key plus one, or 1 when the dictionary is
            // empty.
            m_nNextVirTreeNodeID = 0;

            foreach (KeyValuePair<int, IBaseTreeNode> kvPair in m_database.currentTreeTable.nodeDictionary)
            {
                if (kvPair.Key > m_nNextVirTreeNodeID)
                {
                    m_nNextVirTreeNodeID = kvPair.Key;
                }
            }

            m_nNextVirTreeNodeID++;
        }

        /// <summary>
        /// Calculates the next free ID for a virtual directory
        /// </summary>
        private void detectNextVirDirectoryID()
        {
            // Same rule for directories: the highest key plus one, or 1 when there are none.
            m_nNextVirDirectoryID = 0;

            foreach (KeyValuePair<int, IBaseDirectory> kvPair in m_database.directoryTable.directories)
            {
                if (kvPair.Key > m_nNextVirDirectoryID)
                {
                    m_nNextVirDirectoryID = kvPair.Key;
                }
            }

            m_nNextVirDirectoryID++;
        }

        /// <summary>
        /// Adds a virtual linked directory
        /// </summary>
        /// <param name="a_parentDirTreeNode">Parent of the new virtual Directory</param>
        /// <param name="a_OrgDirectoryTreeNode">Directory which should be linked</param>
        /// <param name="a_directoryType">Directory type of linked directory</param>
        public CVirtualLinkedDirectoryTreeNode addVirtualLinkedDirectory(
            ITV4DirectoryTreeNode a_parentDirTreeNode,
            ITV4DirectoryTreeNode a_OrgDirectoryTreeNode,
            IDirectoryType        a_directoryType)
        {
            // A linked directory gets its own directory object and directory ID that wraps the
            // original, while the original stays untouched.
            updateCurrentTables();

            CVirtualLinkedDirectory virtualDirectory = new CVirtualLinkedDirectory(m_database, (CTV4Directory)a_OrgDirectoryTreeNode.treeItemDirectory);

            int nVirID = m_nNextVirDirectoryID;
            m_nNextVirDirectoryID++;

            // The directory object is the key so that deletion can recover its directory ID from
            // treeItemDirectory.
            m_virtualDirectoryDict.Add(virtualDirectory, nVirID); 
            m_database.directoryTable.directories.Add(nVirID, virtualDirectory);

            int nVirTreeNodeID = m_nNextVirTreeNodeID;
            m_nNextVirTreeNodeID++;

            CVirtualLinkedDirectoryTreeNode virtualDirectoryTreeNode = new CVirtualLinkedDirectoryTreeNode(nVirTreeNodeID, 
                                                                                                           a_parentDirTreeNode.id, 
                                                                                                           nVirID, 
                                                                                                           (CTV4DirectoryTreeNode) a_OrgDirectoryTreeNode, 
                                                                                                           m_database, 
                                                                                                           virtualDirectory, a_directoryType);

            // The node is registered in the dictionary and the list before it is attached to its
            // parent.
            m_database.currentTreeTable.nodeDictionary.Add(nVirTreeNodeID, virtualDirectoryTreeNode);
            m_database.currentTreeTable.nodeList.Add(virtualDirectoryTreeNode);

            virtualDirectoryTreeNode.setParentTreeNode(a_parentDirTreeNode);

            // Tracked here so that clearAll and save can tell a linked directory from a plain
            // virtual one.
            m_virtualLinkedDirectoryTreeNodeDict.Add(nVirTreeNodeID, virtualDirectoryTreeNode);

            return virtualDirectoryTreeNode;
        }

        /// <summary>
        /// Adds a virtual directory
        /// </summary>
        /// <param name="a_strName">Name of the virtual Directory</param>
        /// <param name="a_parentDirTreeNode">Parent of the new virtual Directory</param>
        /// <param name="a_directoryType">Directory type of new directory</param>
        public CVirtualDirectoryTreeNode createVirtualDirectory(
            string              a_strName, 
            ITV4DirectoryTreeNode a_parentDirTreeNode,
            IDirectoryType        a_directoryType)
        {
            updateCurrentTables();

            CVirtualDirectory virtualDirectory = new CVirtualDirectory(m_database, a_strName);

            int nVirID = m_nNextVirDirectoryID;
            m_nNextVirDirectoryID++;

            m_virtualDirectoryDict.Add(virtualDirectory, nVirID);
            m_database.directoryTable.directories.Add(nVirID, virtualDirectory);

            int nVirTreeNodeID = m_nNextVirTreeNodeID;
            m_nNextVirTreeNodeID++;

            CVirtualDirectoryTreeNode virtualDirectoryTreeNode = new CVirtualDirectoryTreeNode(nVirTreeNodeID, a_parentDirTreeNode.id, nVirID, m_database, virtualDirectory, a_directoryType);

            m_database.currentTreeTable.nodeDictionary.Add(nVirTreeNodeID, virtualDirectoryTreeNode);
            m_database.currentTreeTable.nodeList.Add(virtualDirectoryTreeNode);

            virtualDirectoryTreeNode.setParentTreeNode(a_parentDirTreeNode);

            m_virtualDirectoryTreeNodeDict.Add(nVirTreeNodeID, virtualDirectoryTreeNode);

            return virtualDirectoryTreeNode;
        }

        /// <summary>
        /// Adds a linked virtual separator
        /// </summary>
        /// <param name="a_parentDirTreeNode">Parent of the new virtual Directory</param>
        /// <param name="a_OrgSeparatorTreeNode">Separator which should be linked</param>
        public CVirtualLinkedSeparatorTreeNode addVirtualLinkedSeparator(
            ITV4DirectoryTreeNode a_parentDirTreeNode,
            IBaseTreeNode        a_OrgSeparatorTreeNode)
        {
            updateCurrentTables();

            // The original is cast to CTV4Separator, so only non-virtual separators can be linked
            // here.
            CVirtualLinkedSeparator virtualSeparator = new CVirtualLinkedSeparator(m_database, (CTV4Separator)a_OrgSeparatorTreeNode.treeItemSeparator);

            int nVirID = m_nNextVirSeparatorID;
            m_nNextVirSeparatorID++;

            m_virtualSeparatorDict.Add(virtualSeparator, nVirID);
            m_database.separatorTable.separators.Add(nVirID, virtualSeparator);

            int nVirTreeNodeID = m_nNextVirTreeNodeID;
            m_nNextVirTreeNodeID++;

            CVirtualLinkedSeparatorTreeNode virtualSeparatorTreeNode =
                new CVirtualLinkedSeparatorTreeNode(nVirTreeNodeID, a_parentDirTreeNode.id, nVirID, 
                                              (CTV4SeparatorTreeNode)a_OrgSeparatorTreeNode, m_database, virtualSeparator);

            m_database.currentTreeTable.nodeDictionary.Add(nVirTreeNodeID, virtualSeparatorTreeNode);
            m_database.currentTreeTable.nodeList.Add(virtualSeparatorTreeNode);

            virtualSeparatorTreeNode.setParentTreeNode(a_parentDirTreeNode);

            m_virtualLinkedSeparatorTreeNodeDict.Add(nVirTreeNodeID, virtualSeparatorTreeNode);

            return virtualSeparatorTreeNode;
        }

        /// <summary>
        /// Adds a virtual separator
        /// </summary>
        /// <param name="a_strName">Name of the virtual Separator</param>
        /// <param name="a_parentDirTreeNode">Parent of the new virtual Separator</param>
        public CVirtualSeparatorTreeNode createVirtualSeparator(string a_strName, ITV4DirectoryTreeNode a_parentDirTreeNode)
        {
            updateCurrentTables();

            CVirtualSeparator virtualSeparator = new CVirtualSeparator(m_database, a_strName);

            int nVirID = m_nNextVirSeparatorID;
            m_nNextVirSeparatorID++;

            m_virtualSeparatorDict.Add(virtualSeparator, nVirID);
            m_database.separatorTable.separators.Add(nVirID, virtualSeparator);

            int nVirTreeNodeID = m_nNextVirTreeNodeID;
            m_nNextVirTreeNodeID++;

            CVirtualSeparatorTreeNode virtualSeparatorTreeNode =
                new CVirtualSeparatorTreeNode(nVirTreeNodeID, a_parentDirTreeNode.id, nVirID, 
                                              m_database, virtualSeparator);

            m_database.currentTreeTable.nodeDictionary.Add(nVirTreeNodeID, virtualSeparatorTreeNode);
            m_database.currentTreeTable.nodeList.Add(virtualSeparatorTreeNode);

            virtualSeparatorTreeNode.setParentTreeNode(a_parentDirTreeNode);

            m_virtualSeparatorTreeNodeDict.Add(nVirTreeNodeID, virtualSeparatorTreeNode);

            return virtualSeparatorTreeNode;
        }

        /// <summary>
        /// Adds a virtual linked parameter
        /// </summary>
        /// <param name="a_ParentTreeNode">Parent of the new virtual parameter</param>
        /// <param name="a_ParameterTreeNode">Parameter which should be linked</param>
        public CVirtualLinkedParameterTreeNode addVirtualLinkedParameter(IBaseTreeNode a_ParentTreeNode, CTV4ParameterTreeNode a_ParameterTreeNode)
        {
            updateCurrentTables();

            int nVirNodeID = m_nNextVirTreeNodeID;
            m_nNextVirTreeNodeID++;

            
            // A linked parameter gets only a tree node. No parameter entry is added, and removing
            // it leaves the parameter table unchanged.
            CVirtualLinkedParameterTreeNode virtualParameterTreeNode = 
                new CVirtualLinkedParameterTreeNode(nVirNodeID, a_ParentTreeNode.id, a_ParameterTreeNode, m_database);

            m_database.currentTreeTable.nodeDictionary.Add(nVirNodeID, virtualParameterTreeNode);
            m_database.currentTreeTable.nodeList.Add(virtualParameterTreeNode);

            virtualParameterTreeNode.setParentTreeNode(a_ParentTreeNode);

            m_virtualLinkedParameterTreeNodeDict.Add(nVirNodeID, virtualParameterTreeNode);

            return virtualParameterTreeNode;
        }

        /// <summary>
        /// Adds a virtual value parameter
        /// </summary>
        /// <param name="a_ParentTreeNode">Parent of the new virtual parameter</param>
        /// <param name="a_strName">Name of the new virtual parameter</param>
        /// <param name="a_treeItemFlags"><see cref="TTreeItemFlags">Flags for this parameter</see></param>
        /// <param name="a_strShortName">ShortName of the new virtual parameter</param>
        /// <param name="a_strComment">Comment of the new virtual parameter</param>
        /// <param name="a_strEdit">Edit string of the new virtual parameter</param>
        /// <param name="a_strUnit">Unit of the new virtual parameter</param>
        /// <param name="a_fMinValue">Range: minValue of the new virtual parameter</param>
        /// <param name="a_fMaxValue">Range: maxValue of the new virtual parameter</param>
        /// <param name="a_fDefaultValue">Default value of the new virtual parameter</param>
        /// <param name="a_nDesiredParameterID">Desired Parameter ID. It will only be used if no parameter has this ID. Otherwise the next free ID is used</param>
        /// <param name="a_strCommunicationID">CommID of the new virtual parameter</param>
        public ITV4TreeNode createVirtualValueParameter(string a_strName, IBaseTreeNode a_ParentTreeNode,
                                                        TTreeItemFlags a_treeItemFlags, string a_strShortName,
                                                        string a_strComment, string a_strEdit, string a_strUnit,
                                                        double a_fMinValue, double a_fMaxValue, double a_fDefaultValue,
                                                        int a_nDesiredParameterID, string a_strCommunicationID)
        {
            updateCurrentTables();

            // The desired ID is raised one by one until it is free. For example, with IDs 10 and
            // 11 taken, a request for 10 yields 12.
            while (m_database.currentParameterTable.parameters.ContainsKey(a_nDesiredParameterID))
            {
                a_nDesiredParameterID++;
             }

            CVirtualValueParameter parameter =
                new CVirtualValueParameter(a_nDesiredParameterID, (CBaseParameterTable)m_database.currentParameterTable, a_strName, a_strShortName, 
                                           a_strComment, a_strEdit, a_strUnit, a_fMinValue, a_fMaxValue, a_fDefaultValue, a_strCommunicationID);

            // The parameter object is the key and its ID the value, so the ID can be found again
            // from the node's treeItemParameter.
            m_virtualValueParameterDict.Add(parameter, parameter.id);
            m_database.currentParameterTable.parameters.Add(parameter.id, parameter);

            // Tree node IDs come from one shared counter for every virtual node kind.
            int nVirNodeID = m_nNextVirTreeNodeID;
            m_nNextVirTreeNodeID++;

            CVirtualParameterTreeNode virtualParameterTreeNode = 
                new CVirtualParameterTreeNode(nVirNodeID, a_ParentTreeNode.id, parameter.id, 
                                              m_database, parameter, a_treeItemFlags);

            m_database.currentTreeTable.nodeDictionary.Add(nVirNodeID, virtualParameterTreeNode);
            m_database.currentTreeTable.nodeList.Add(virtualParameterTreeNode);

            virtualParameterTreeNode.setParentTreeNode(a_ParentTreeNode);

            m_virtualParameterTreeNodeDict.Add(nVirNodeID, virtualParameterTreeNode);

            return virtualParameterTreeNode;
        }

        /// <summary>
        /// Rebuild TreeFlags of Database
        /// </summary>
        public void rebuildTreeFlags()
        {
            ((CBaseTreeTable)m_database.currentTreeTable).rebuildParameterLookupDictionary(m_database.currentParameterTable);
            ((CDirectoryTreeNode)m_database.currentTreeTable.nodeDictionary[0]).rebuildInvalidCounter();
            ((CDirectoryTreeNode)m_database.currentTreeTable.nodeDictionary[0]).rebuildErrorMessageCounter();

            // The view change manager is optional. Without one, changes are not signalled.
            if (m_database.viewChangeManager != null)
            {
                m_database.viewChangeManager.signalChangedDatabase();
            }
        }

        /// <summary>
        /// Remove all virtual parts of database
        /// </summary>
        public void clearAll()
        {
            // Nothing has been added yet, so there is nothing to clear.
            if (m_currentTreeTable == null)
            {
                return;
            }

            if (m_currentParameterTable == null)
            {
                return;
            }

            // Remove virtual Directories
            foreach (int nVirDirectoryID in m_virtualDirectoryDict.Values)
            {
                m_database.directoryTable.directories.Remove(nVirDirectoryID);
            }
            m_virtualDirectoryDict.Clear();

            foreach (int nVirDirectoryNodeID in m_virtualDirectoryTreeNodeDict.Keys)
            {
                // Each node is detached from its parent's children as well as removed from the
                // lookup dictionary.
                IBaseTreeNode node = m_currentTreeTable.nodeDictionary[nVirDirectoryNodeID];

                node.parentTreeNode.childNodes.Remove(node);
                m_currentTreeTable.nodeDictionary.Remove(nVirDirectoryNodeID);
            }
            m_virtualDirectoryTreeNodeDict.Clear();

            foreach (int nVirLinkedDirectoryNodeID in m_virtualLinkedDirectoryTreeNodeDict.Keys)
            {
                IBaseTreeNode node = m_currentTreeTable.nodeDictionary[nVirLinkedDirectoryNodeID];

                node.parentTreeNode.childNodes.Remove(node);
                m_currentTreeTable.nodeDictionary.Remove(nVirLinkedDirectoryNodeID);
            }
            m_virtualLinkedDirectoryTreeNodeDict.Clear();

            // Remove virtual Separators
            foreach (int nVirSeparatorID in m_virtualSeparatorDict.Values)
            {
                m_database.separatorTable.separators.Remove(nVirSeparatorID);
            }
            m_virtualSeparatorDict.Clear();

            foreach (int nVirSeparatorNodeID in m_virtualSeparatorTreeNodeDict.Keys)
            {
                IBaseTreeNode node = m_currentTreeTable.nodeDictionary[nVirSeparatorNodeID];

                node.parentTreeNode.childNodes.Remove(node);
                m_currentTreeTable.nodeDictionary.Remove(nVirSeparatorNodeID);
            }
            m_virtualSeparatorTreeNodeDict.Clear();

            foreach (int nVirLinkedSeparatorNodeID in m_virtualLinkedSeparatorTreeNodeDict.Keys)
            {
                IBaseTreeNode node = m_currentTreeTable.nodeDictionary[nVirLinkedSeparatorNodeID];

                node.parentTreeNode.childNodes.Remove(node);
                m_currentTreeTable.nodeDictionary.Remove(nVirLinkedSeparatorNodeID);
            }
            m_virtualLinkedSeparatorTreeNodeDict.Clear();

            foreach (int nVirValueParameterID in m_virtualValueParameterDict.Values)
            {
                m_currentParameterTable.parameters.Remove(nVirValueParameterID);
            }
            m_virtualValueParameterDict.Clear();

            foreach (int nVirValueParameterNodeID in m_virtualParameterTreeNodeDict.Keys)
            {
                IBaseTreeNode node = m_currentTreeTable.nodeDictionary[nVirValueParameterNodeID];

                node.parentTreeNode.childNodes.Remove(node);
                m_currentTreeTable.nodeDictionary.Remove(nVirValueParameterNodeID);
            }
            m_virtualParameterTreeNodeDict.Clear();

            foreach (int nVirLinkedValueParameterNodeID in m_virtualLinkedParameterTreeNodeDict.Keys)
            {
                IBaseTreeNode node = m_currentTreeTable.nodeDictionary[nVirLinkedValueParameterNodeID];

                node.parentTreeNode.childNodes.Remove(node);
                m_currentTreeTable.nodeDictionary.Remove(nVirLinkedValueParameterNodeID);
            }
            m_virtualLinkedParameterTreeNodeDict.Clear();

            // remove problem objects in nodeList
            while (
                m_currentTreeTable.nodeList[m_currentTreeTable.nodeList.Count-1] is CVirtualDirectoryTreeNode ||
                m_currentTreeTable.nodeList[m_currentTreeTable.nodeList.Count - 1] is CVirtualLinkedParameterTreeNode ||
                m_currentTreeTable.nodeList[m_currentTreeTable.nodeList.Count - 1] is CVirtualLinkedDirectoryTreeNode ||
                m_currentTreeTable.nodeList[m_currentTreeTable.nodeList.Count - 1] is CVirtualSeparatorTreeNode ||
                m_currentTreeTable.nodeList[m_currentTreeTable.nodeList.Count - 1] is CVirtualLinkedSeparatorTreeNode ||
                m_currentTreeTable.nodeList[m_currentTreeTable.nodeList.Count - 1] is CVirtualParameterTreeNode)
            {
                // Only trailing virtual nodes are removed from the list. The add methods append to
                // the end of nodeList, and removal stops at the first non-virtual node from the
                // end.
                m_currentTreeTable.nodeList.RemoveAt(m_currentTreeTable.nodeList.Count - 1);
            }

            // Counters are recomputed from the tables after the virtual entries are gone, so new
            // IDs start again just above the remaining maximum.
            detectNextVirDirectoryID();
            detectNextVirSeparatorID();
            detectNextVirTreeNodeID();

            rebuildTreeFlags();
        }

        /// <summary>
        /// Delete or remove a virtual parameter and all of it childs
        /// </summary>
        /// <param name="a_virParameterTreeNode">virtual parameter tree node</param>
        public void deleteOrRemoveVirtualParameter(IBaseTreeNode a_virParameterTreeNode)
        {
            HashSet<IBaseTreeNode> treenodesToDelete = new HashSet<IBaseTreeNode>();

            // Children are removed first, then the node itself. The collected nodes leave nodeList
            // in a single removeSet call.
            deleteOrRemoveTreeNodeWithChilds(a_virParameterTreeNode, treenodesToDelete);
            m_database.currentTreeTable.nodeList.removeSet(treenodesToDelete);

            rebuildTreeFlags();
        }

        /// <summary>
        /// Internal method for deleting or removing a virtual parameter.
        /// </summary>
        /// <param name="a_virParameterTreeNode">virtual parameter tree node</param>
        private void deleteOrRemoveVirtualParameterInternal(IBaseTreeNode a_virParameterTreeNode)
        {
            // Any parameter node that is not a virtual value parameter is cast to a linked one.
            // Other kinds throw InvalidCastException.
            if (a_virParameterTreeNode is CVirtualParameterTreeNode)
            {
                deleteVirtualParameterInternal((CVirtualParameterTreeNode)a_virParameterTreeNode);

                return;
            }

            removeVirtualLinkedParameterInternal((CVirtualLinkedParameterTreeNode)a_virParameterTreeNode);
        }

        /// <summary>
        /// Internal method for deleting a virtual parameter.
        /// </summary>
        /// <param name="a_VirtualParameterTreeNode">virtual parameter tree node</param>
        private void deleteVirtualParameterInternal(CVirtualParameterTreeNode a_VirtualParameterTreeNode)
        {
            m_virtualParameterTreeNodeDict.Remove(a_VirtualParameterTreeNode.id);
            m_database.currentTreeTable.nodeDictionary.Remove(a_VirtualParameterTreeNode.id);
            // The parameter ID is looked up through the parameter object stored on the node.
            m_database.currentParameterTable.parameters.Remove(m_virtualValueParameterDict[(CVirtualValueParameter)a_VirtualParameterTreeNode.treeItemParameter]);

            a_VirtualParameterTreeNode.parentTreeNode.childNodes.Remove(a_VirtualParameterTreeNode);
        }

        /// <summary>
        /// Internal method for removing a virtual linked parameter.
        /// </summary>
        /// <param name="a_virParameterTreeNode">virtual linked parameter tree node</param>
        private void removeVirtualLinkedParameterInternal(CVirtualLinkedParameterTreeNode a_virParameterTreeNode)
        {
            m_virtualLinkedParameterTreeNodeDict.Remove(a_virParameterTreeNode.id);
            m_database.currentTreeTable.nodeDictionary.Remove(a_virParameterTreeNode.id);

            a_virParameterTreeNode.parentTreeNode.childNodes.Remove(a_virParameterTreeNode);
        }

        /// <summary>
        /// Internal method for deleting or removing a virtual directory
        /// </summary>
        /// <param name="a_virDirectoryTreeNode">virtual directory tree node</param>
        private void deleteOrRemoveVirtualDirectoryInternal(ITV4DirectoryTreeNode a_virDirectoryTreeNode)
        {
            if (a_virDirectoryTreeNode is CVirtualDirectoryTreeNode)
            {
                deleteVirtualDirectoryInternal((CVirtualDirectoryTreeNode)a_virDirectoryTreeNode);

                return;
            }

            removeVirtualLinkedDirectoryInternal((CVirtualLinkedDirectoryTreeNode)a_virDirectoryTreeNode);
        }

        /// <summary>
        /// Internal method for removing a virtual linked directory.
        /// </summary>
        /// <param name="a_VirtualLinkedDirectoryTreeNode">virtual linked directory tree node</param>
        private void removeVirtualLinkedDirectoryInternal(CVirtualLinkedDirectoryTreeNode a_VirtualLinkedDirectoryTreeNode)
        {
            m_virtualLinkedDirectoryTreeNodeDict.Remove(a_VirtualLinkedDirectoryTreeNode.id);
            m_database.currentTreeTable.nodeDictionary.Remove(a_VirtualLinkedDirectoryTreeNode.id);
            // Linked directories derive from the virtual directory type and share its ID
            // dictionary, so the same lookup works for both.
            m_database.directoryTable.directories.Remove(m_virtualDirectoryDict[(CVirtualDirectory)a_VirtualLinkedDirectoryTreeNode.treeItemDirectory]);

            a_VirtualLinkedDirectoryTreeNode.parentTreeNode.childNodes.Remove(a_VirtualLinkedDirectoryTreeNode);
        }

        /// <summary>
        /// Internal method for deleting a virtual directory.
        /// </summary>
        /// <param name="a_VirtualDirectoryTreeNode">virtual directory tree node</param>
        private void deleteVirtualDirectoryInternal(CVirtualDirectoryTreeNode a_VirtualDirectoryTreeNode)
        {
            m_virtualDirectoryTreeNodeDict.Remove(a_VirtualDirectoryTreeNode.id);
            m_database.currentTreeTable.nodeDictionary.Remove(a_VirtualDirectoryTreeNode.id);
            m_database.directoryTable.directories.Remove(m_virtualDirectoryDict[(CVirtualDirectory)a_VirtualDirectoryTreeNode.treeItemDirectory]);

            a_VirtualDirectoryTreeNode.parentTreeNode.childNodes.Remove(a_VirtualDirectoryTreeNode);
        }

        /// <summary>
        /// Delete or remove a virtual directory and all of its childs
        /// </summary>
        /// <param name="a_virDirectoryTreeNode">virtual directory tree node</param>
        public void deleteOrRemoveVirtualDirectory(ITV4DirectoryTreeNode a_virDirectoryTreeNode)
        {
            HashSet<IBaseTreeNode> treenodesToDelete = new HashSet<IBaseTreeNode>();

            deleteOrRemoveTreeNodeWithChilds(a_virDirectoryTreeNode, treenodesToDelete);

            m_database.currentTreeTable.nodeList.removeSet(treenodesToDelete);

            rebuildTreeFlags();
        }

        /// <summary>
        /// Method for visiting all tree nodes and deleting or removing them
        /// </summary>
        /// <param name="a_treeNode">tree node</param>
        /// <param name="a_treenodesToDelete">nodes to remove from tree node list</param>
        private void deleteOrRemoveTreeNodeWithChilds(IBaseTreeNode a_treeNode, HashSet<IBaseTreeNode> a_treenodesToDelete)
        {
            while (a_treeNode.childNodes.Count > 0)
            {
                // This always takes the first child, because each internal removal takes the node
                // out of its parent's childNodes. The loop ends only because the list shrinks.
                deleteOrRemoveTreeNodeWithChilds(a_treeNode.childNodes[0], a_treenodesToDelete);
            }

            switch (a_treeNode.treeItemType)
            {
                case TTreeItemTypes.Directory:
                    deleteOrRemoveVirtualDirectoryInternal((ITV4DirectoryTreeNode)a_treeNode);
                    break;
                case TTreeItemTypes.Parameter:
                    deleteOrRemoveVirtualParameterInternal(a_treeNode);
                    break;
                case TTreeItemTypes.Separator:
                    deleteOrRemoveVirtualSeparatorInternal(a_treeNode);
                    break;
                default:
                    // Only directories, parameters and separators can be virtual. Any other item
                    // type is rejected.
                    throw new ArgumentException();

            }

            // Nodes are collected after their children, so the set holds the whole subtree.
            a_treenodesToDelete.Add(a_treeNode);
        }

        /// <summary>
        /// Delete or remove a virtual separator
        /// </summary>
        /// <param name="a_virSepTreeNode">virtual separator tree node</param>
        public void deleteOrRemoveVirtualSeparator(IBaseTreeNode a_virSepTreeNode)
        {
            deleteOrRemoveVirtualSeparatorInternal(a_virSepTreeNode);
            // A separator has no children, so it is removed from nodeList directly without
            // collecting.
            m_database.currentTreeTable.nodeList.Remove(a_virSepTreeNode);

            rebuildTreeFlags();
        }

        /// <summary>
        /// Internal method for Deleting or removing a virtual or virtual linked separator
        /// </summary>
        /// <param name="a_SepTreeNode">Separator tree node to delete or remove</param>
        private void deleteOrRemoveVirtualSeparatorInternal(IBaseTreeNode a_SepTreeNode)
        {
            if (a_SepTreeNode is CVirtualSeparatorTreeNode)
            {
                deleteVirtualSeparatorInternal((CVirtualSeparatorTreeNode)a_SepTreeNode);

                return;
            }

            // Anything that is not a plain virtual separator is cast to a linked one.
            removeVirtualLinkedSeparatorInternal((CVirtualLinkedSeparatorTreeNode)a_SepTreeNode);
        }

        /// <summary>
        /// Internal method for removing a virtual linked separator
        /// </summary>
        /// <param name="a_VirtualLinkedSeparatorTreeNode">virtual linked separator tree node</param>
        private void removeVirtualLinkedSeparatorInternal(CVirtualLinkedSeparatorTreeNode a_VirtualLinkedSeparatorTreeNode)
        {
            m_virtualLinkedSeparatorTreeNodeDict.Remove(a_VirtualLinkedSeparatorTreeNode.id);
            m_database.currentTreeTable.nodeDictionary.Remove(a_VirtualLinkedSeparatorTreeNode.id);
            m_database.separatorTable.separators.Remove(m_virtualSeparatorDict[(CVirtualLinkedSeparator)a_VirtualLinkedSeparatorTreeNode.treeItemSeparator]);

            a_VirtualLinkedSeparatorTreeNode.parentTreeNode.childNodes.Remove(a_VirtualLinkedSeparatorTreeNode);
        }

        /// <summary>
        /// Internal method for Deleting a virtual separator
        /// </summary>
        /// <param name="a_VirtualSeparatorTreeNode">virtual separator tree node</param>
        private void deleteVirtualSeparatorInternal(CVirtualSeparatorTreeNode a_VirtualSeparatorTreeNode)
        {
            m_virtualSeparatorTreeNodeDict.Remove(a_VirtualSeparatorTreeNode.id);
            m_database.currentTreeTable.nodeDictionary.Remove(a_VirtualSeparatorTreeNode.id);
            m_database.separatorTable.separators.Remove(m_virtualSeparatorDict[(CVirtualSeparator)a_VirtualSeparatorTreeNode.treeItemSeparator]);

            a_VirtualSeparatorTreeNode.parentTreeNode.childNodes.Remove(a_VirtualSeparatorTreeNode);
        }

        /// <summary>
        /// Reordering virtual tree nodes
        /// </summary>
        /// <param name="a_VirtualTreeNodes">Treenodes to reorder</param>
        /// <param name="a_InsertAtVirtualTreeNode">Node where to insert the tree nodes</param>
        public void reorderVirtualTreeNodes(IList<IBaseTreeNode> a_VirtualTreeNodes, IBaseTreeNode a_InsertAtVirtualTreeNode)
        {   
            // Each node is inserted in front of the same target, one after another, so the moved
            // nodes keep the order they were given in.
            foreach (IBaseTreeNode virtualTreeNodeToMove in a_VirtualTreeNodes)
            {
                reorderVirtualTreeNode(virtualTreeNodeToMove, a_InsertAtVirtualTreeNode);
            }

            if (m_database.viewChangeManager != null)
            {
                m_database.viewChangeManager.signalChangedDatabase();
            }
        }

        /// <summary>
        /// Reordering virtual tree node
        /// </summary>
        /// <param name="a_nodeToMove">Treenode to reorder</param>
        /// <param name="a_InsertAtVirtualTreeNode">Node where to insert the tree node</param>
        private void reorderVirtualTreeNode(IBaseTreeNode a_nodeToMove, IBaseTreeNode a_InsertAtVirtualTreeNode)
        {
            // Moving a node onto itself does nothing. Without this, IndexOf would look for a node
            // that had just been removed.
            if (a_nodeToMove == a_InsertAtVirtualTreeNode)
            {
                return;
            }

            // Removing first means IndexOf finds the target's position after the shift, and the
            // node lands right before the target.
            m_database.currentTreeTable.nodeList.Remove(a_nodeToMove);
            // A null target moves the node to the end of nodeList.
            if (a_InsertAtVirtualTreeNode == null)
            {
                m_database.currentTreeTable.nodeList.Add(a_nodeToMove);
            }
            else
            {
                m_database.currentTreeTable.nodeList.Insert(m_database.currentTreeTable.nodeList.IndexOf(a_InsertAtVirtualTreeNode), a_nodeToMove);
            }

            if (a_InsertAtVirtualTreeNode != null)
            {
                // The parent's children are only reordered when both nodes share a parent.
                // Otherwise only the position in nodeList changes, and the node keeps its parent.
                if (a_nodeToMove.parentTreeNode == a_InsertAtVirtualTreeNode.parentTreeNode)
                {
                    //Reordering trees with same parents
                    a_nodeToMove.parentTreeNode.childNodes.Remove(a_nodeToMove);
                    // The target's index is taken after removal, so the node goes directly before
                    // it.
                    int nIndex = a_nodeToMove.parentTreeNode.childNodes.IndexOf(a_InsertAtVirtualTreeNode);
                    a_nodeToMove.parentTreeNode.childNodes.Insert(nIndex, a_nodeToMove);

                    return;
                }
            }
            else
            {
                //Moving tree node to the end of its parent
                a_nodeToMove.parentTreeNode.childNodes.Remove(a_nodeToMove);
                a_nodeToMove.parentTreeNode.childNodes.Add(a_nodeToMove);
            }
        }

        /// <summary>
        /// Save virtual tree in a dataset
        /// </summary>
        /// <param name="a_dataset">Dataset to save the virtual tree</param>
        /// <param name="a_dirType">Directory type of the nodes to save</param>
        public void saveVirtualTreeToDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType)
        {
            // Save Tree-Table
            CTurboDataTable treeTable = new CTurboDataTable("_TREE");
            // Column order matters: sort(1) below and the loader's column names depend on it.
            treeTable.addColumn("ID");
            treeTable.addColumn("SortID");
            treeTable.addColumn("ParentID");
            treeTable.addColumn("LinkedID");
            treeTable.addColumn("LinkedType");
            treeTable.addColumn("FullNameD");

            // Table of language strings
            CTurboDataTable directoryLanguageTable = new CTurboDataTable("_DIRECTORY_LANGUAGE");
            directoryLanguageTable.addColumn("ID");

            // Table of language strings
            CTurboDataTable separatorLanguageTable = new CTurboDataTable("_SEPARATOR_LANGUAGE");
            separatorLanguageTable.addColumn("ID");

            // Table with module key and version of the database
            CTurboDataTable infotable = new CTurboDataTable("_TREE_INFOTABLE");
            infotable.addColumn("ModuleKey");
            infotable.addColumn("ModuleVersion");
            // Module key and version are stored so that loading can reject trees from another
            // module or another data version.
            infotable.addRow(new[] { m_database.moduleKey, m_database.versionTable.currentVersionNr.ToString() });

            // Table contains basic parameter information
            CTurboDataTable parameterTable = new CTurboDataTable("_PARAMETER");
            parameterTable.addColumn("ID");
            parameterTable.addColumn("Name");
            parameterTable.addColumn("Class");
            parameterTable.addColumn("TreeItemFlags");
            parameterTable.addColumn("ShortName");
            parameterTable.addColumn("Comment");
            parameterTable.addColumn("Edit");
            parameterTable.addColumn("Unit");
            parameterTable.addColumn("Range");
            parameterTable.addColumn("Default");
            parameterTable.addColumn("commID");

            // SortID starts at 0 and counts every node written, across all root directories.
            int nIndex = 0;

            // Only directory children of the root are walked. Entries placed directly under the
            // root are not saved.
            foreach (IBaseTreeNode node in ((IBaseTreeNode)m_database.currentTreeTable.rootNode).childNodes)
            {
                if (node.treeItemType == TTreeItemTypes.Directory)
                {
                    saveTreeNodeIncludingChildren(a_dirType, node, treeTable, directoryLanguageTable, separatorLanguageTable, parameterTable, ref nIndex);
                }
            }

            // Index 1 is SortID. Because IDs are given out depth-first, parents sort before their
            // children.
            treeTable.sort(1); // sort by SortID

            // The language tables are sorted by their ID column.
            directoryLanguageTable.sort(0);
            separatorLanguageTable.sort(0);

            a_dataset.addTable(treeTable);
            a_dataset.addTable(directoryLanguageTable);
            a_dataset.addTable(separatorLanguageTable);
            a_dataset.addTable(infotable);

            // Only add parameter table if virtual parameters exist
            if (parameterTable.rowCount > 0)
            {
                // The parameter table is written only when it has rows, which is why the loader
                // treats it as optional.
                a_dataset.addTable(parameterTable);
            }
        }

        /// <summary>
        /// Visitor pattern for saving a virtual tree node
        /// </summary>
        /// <param name="a_dirType">directory type of the nodes to save</param>
        /// <param name="a_baseTreeNode">tree node</param>
        /// <param name="a_treeTable">table of tree nodes</param>
        /// <param name="a_directoryLanguageTable">table of directory names in different languages</param>
        /// <param name="a_separatorLanguageTable">table of separator names in different languages</param>
        /// <param name="a_parameterTable">table of virtual parameters</param>
        /// <param name="a_nSortID">sort id</param>
        private void saveTreeNodeIncludingChildren(IDirectoryType a_dirType, IBaseTreeNode a_baseTreeNode,
                                                   CTurboDataTable a_treeTable, CTurboDataTable a_directoryLanguageTable, CTurboDataTable a_separatorLanguageTable, 
                                                   CTurboDataTable a_parameterTable,
                                                   ref int a_nSortID)
        {
            // Check directory type. Save only the widgets for the current view
            if (a_baseTreeNode.treeItemType == TTreeItemTypes.Directory)
            {
                // only save node if it fits to the current directory type
                ITV4DirectoryTreeNode dirTreeNode = (ITV4DirectoryTreeNode)a_baseTreeNode;
                // A directory of another type is skipped together with its whole subtree, and it
                // uses no SortID.
                if (dirTreeNode.directoryType != a_dirType)
                {
                    return;
                }
            }

            // A node is written before its children, which gives parents the lower SortID.
            saveTreeNode(a_baseTreeNode, a_treeTable, a_directoryLanguageTable, a_separatorLanguageTable, a_parameterTable, ref a_nSortID);
            
            foreach (IBaseTreeNode node in a_baseTreeNode.childNodes)
            {
                saveTreeNodeIncludingChildren(a_dirType, node, a_treeTable, a_directoryLanguageTable, a_separatorLanguageTable, a_parameterTable, ref a_nSortID);
            }
        }

        /// <summary>
        /// Saves a tree node
        /// </summary>
        /// <param name="a_baseTreeNode">tree node to save</param>
        /// <param name="a_treeTable">tree table</param>
        /// <param name="a_directoryLanguageTable">directory language table</param>
        /// <param name="a_separatorLanguageTable">separator language table</param>
        /// <param name="a_parameterTable">parameter table</param>
        /// <param name="a_nSortID">Sort ID</param>
        private void saveTreeNode(IBaseTreeNode a_baseTreeNode, CTurboDataTable a_treeTable, CTurboDataTable a_directoryLanguageTable, CTurboDataTable a_separatorLanguageTable, CTurboDataTable a_parameterTable, ref int a_nSortID)
        {
            // The slots are ID, SortID, ParentID, LinkedID, LinkedType and FullNameD. Non-virtual
            // nodes keep LinkedID null but are still written so that virtual children can find
            // their parent by ID.
            string[] arrStrTreeNodeItems = new string[] { a_baseTreeNode.id.ToString(), a_nSortID.ToString(), a_baseTreeNode.parentTreeNode.id.ToString(), null, null, null };

            if (m_virtualLinkedParameterTreeNodeDict.ContainsKey(a_baseTreeNode.id))
            {
                // A link stores the ID of the linked tree node, and the loader resolves it again
                // in the node dictionary.
                arrStrTreeNodeItems[3] = ((CVirtualLinkedParameterTreeNode)a_baseTreeNode).linkedTreeNode.id.ToString();
            }

            if (m_virtualParameterTreeNodeDict.ContainsKey(a_baseTreeNode.id))
            {
                CVirtualValueParameter parameter = (CVirtualValueParameter)a_baseTreeNode.treeItemParameter;
                // A value parameter stores its parameter ID, which is the key of its row in the
                // parameter table.
                arrStrTreeNodeItems[3] = m_virtualValueParameterDict[parameter].ToString();
                saveParameter(a_parameterTable, (CVirtualParameterTreeNode)a_baseTreeNode);
            }

            if (m_virtualLinkedDirectoryTreeNodeDict.ContainsKey(a_baseTreeNode.id))
            {
                arrStrTreeNodeItems[3] = ((CVirtualLinkedDirectoryTreeNode)a_baseTreeNode).linkedTreeNode.id.ToString();

                CVirtualDirectory directory = (CVirtualDirectory)a_baseTreeNode.treeItemDirectory;

                // The language row of a linked directory is keyed by the linked node ID, because
                // that ID is what the loader passes as LinkedID.
                a_directoryLanguageTable.addRow(new[] { arrStrTreeNodeItems[3] });

                // saveLanguageDict writes into the last row, so it must directly follow this
                // addRow.
                saveLanguageDict(a_directoryLanguageTable, directory.languageDict);
            }

            if (m_virtualDirectoryTreeNodeDict.ContainsKey(a_baseTreeNode.id))
            {
                CVirtualDirectory directory = (CVirtualDirectory)a_baseTreeNode.treeItemDirectory;
                // A virtual directory stores its own directory ID, which also keys its language
                // row.
                arrStrTreeNodeItems[3] = m_virtualDirectoryDict[directory].ToString();
                a_directoryLanguageTable.addRow(new[] { m_virtualDirectoryDict[directory].ToString() });

                saveLanguageDict(a_directoryLanguageTable, directory.languageDict);
            }

            if (m_virtualLinkedSeparatorTreeNodeDict.ContainsKey(a_baseTreeNode.id))
            {
                CVirtualSeparator separator = (CVirtualSeparator)a_baseTreeNode.treeItemSeparator;

                arrStrTreeNodeItems[3] = ((CVirtualLinkedSeparatorTreeNode)a_baseTreeNode).linkedTreeNode.id.ToString();

                // As with linked directories, the language row is keyed by the linked node ID.
                a_separatorLanguageTable.addRow(new[] { arrStrTreeNodeItems[3] });

                saveLanguageDict(a_separatorLanguageTable, separator.languageDict);
            }
            
            if (m_virtualSeparatorTreeNodeDict.ContainsKey(a_baseTreeNode.id))
            {
                CVirtualSeparator separator = (CVirtualSeparator)a_baseTreeNode.treeItemSeparator;
                arrStrTreeNodeItems[3] = m_virtualSeparatorDict[separator].ToString();
                a_separatorLanguageTable.addRow(new[] { m_virtualSeparatorDict[separator].ToString() });

                saveLanguageDict(a_separatorLanguageTable, separator.languageDict);
            }
                
            // save type
            arrStrTreeNodeItems[4] = a_baseTreeNode.GetType().Name;
            
            // a debug info
            arrStrTreeNodeItems[5] = ((ITV4TreeNode)a_baseTreeNode).fullName;

            // save into table
            a_treeTable.addRow(arrStrTreeNodeItems);

            // The counter advances only for nodes actually written, so SortIDs are consecutive.
            a_nSortID++;
        }

        private void saveParameter(CTurboDataTable a_parameterTable, CVirtualParameterTreeNode a_parameterTreeNode)
        {
            CVirtualValueParameter parameter = a_parameterTreeNode.treeItemParameter as CVirtualValueParameter;

            // The cell order must match the column order of the parameter table, because rows are
            // added by position.
            string[] arrStrStringParams = new[]
                {   
                    parameter.id.ToString(),            // ID
                    parameter.name,                     // Name
                    "Value",                            // Class
                    a_parameterTreeNode.treeItemFlags.ToString(), // TreeItemFlags
                    parameter.shortName,                // Short Name
                    parameter.comment,                  // Comment
                    (string)parameter.formatConversion,              // Edit
                    parameter.unit,                     // Unit
                    parameter.rangeString,              // Range
                    parameter.defaultValue,             // Default
                    parameter.communicationItem         // CommID

                };

            // On load, Range must have the form "min..max", and Default must parse as a double.
            a_parameterTable.addRow(arrStrStringParams);
        }

        /// <summary>
        /// Saves a language dictionary into a table
        /// </summary>
        /// <param name="a_Table">table to save the language dictionary</param>
        /// <param name="a_langDict">naming dictionary</param>
        private void saveLanguageDict(CTurboDataTable a_Table, Dictionary<string, string> a_langDict)
        {
            // Get index of last row
            int nIndex = a_Table.rowCount - 1;

            // Save all languages for directory name
            foreach (KeyValuePair<string, string> kv in a_langDict)
            {
                // Language columns are created on demand. Rows without that language keep the cell
                // empty, and the loader skips empty cells.
                if (!a_Table.containsColumn((kv.Key)))
                {
                    a_Table.addColumn(kv.Key);
                }
                // The last row is written, so the caller must add the row right before calling
                // this.
                a_Table.setItem(kv.Key, nIndex, kv.Value);
            }
        }

        /// <summary>
        /// Gets the full module key for the specific module name
        /// </summary>
        /// <param name="a_strModule">module name for which you look for the full module key</param>
        /// <returns>a full module key</returns>
        private static string getFullModuleKey(string a_strModule)
        {
            // Installed module keys are compared on the segment after the first backslash. For
            // example "a\\B\\c" matches a_strModule "B". A key without a backslash makes Split
            // return one element, and [1] then throws.
            foreach (string moduleKey in CSettingsManager.installedModulesKeys)
            {
                if (moduleKey.Split('\\')[1] == a_strModule)
                {
                    return moduleKey;
                }
            }

            // Null signals that no installed module matches.
            return null;
        }

        /// <summary>
        /// Load tree from dataset
        /// </summary>
        /// <param name="a_dataset">Dataset to load the virtual tree from</param>
        /// <param name="a_directoryType">Directory type of the loaded directories</param>
        public void loadVirtualTreeFromDataset(CTurboDataSet a_dataset, IDirectoryType a_directoryType)
        {
            // Maps node IDs from the file to the IDs of the nodes recreated in this database.
            Dictionary<int, int> nodeIDDict = new Dictionary<int, int>();

            CTurboDataTable treeTable = a_dataset.getTable("_TREE");
            CTurboDataTable directoryLanguageTable = a_dataset.getTable("_DIRECTORY_LANGUAGE");
            CTurboDataTable separatorLanguageTable = a_dataset.getTable("_SEPARATOR_LANGUAGE");
            CTurboDataTable infotable = a_dataset.getTable("_TREE_INFOTABLE");
            CTurboDataTable parameterTable = a_dataset.getTable("_PARAMETER");

            // The tree table and both language tables are required. The parameter table is
            // optional because it is only written when value parameters exist.
            if (treeTable == null)
            {
                throw new FormatException("Invalid file format.");
            }

            if (directoryLanguageTable == null)
            {
                throw new FormatException("Invalid file format.");
            }

            if (separatorLanguageTable == null)
            {
                throw new FormatException("Invalid file format.");
            }

            // Only load if file is not empty
            if (treeTable.rowCount == 0)
            {
                // An empty tree is accepted before the info table is checked, so a file with no
                // nodes loads as a no-op even without module information.
                return;
            }

            // Check if all columns exist
            if (!treeTable.containsColumn("ID"))
            {
                throw new FormatException("Invalid file format.");
            }
            if (!treeTable.containsColumn("SortID"))
            {
                throw new FormatException("Invalid file format.");
            }
            if (!treeTable.containsColumn("ParentID"))
            {
                throw new FormatException("Invalid file format.");
            }
            if (!treeTable.containsColumn("LinkedID"))
            {
                throw new FormatException("Invalid file format.");
            }
            if (!treeTable.containsColumn("LinkedType"))
            {
                throw new FormatException("Invalid file format.");
            }

            //
            // Check Module Key and Version-Number
            //

            if (infotable == null)
            {
                throw new FormatException("Invalid file format.");
            }

            // Check for column entries
            if (!infotable.containsColumn("ModuleKey"))
            {
                throw new FormatException("Invalid file format.");
            }
            if (!infotable.containsColumn("ModuleVersion"))
            {
                throw new FormatException("Invalid file format.");
            }
            // Check if the info table size is correct
            if (infotable.rowCount == 0)
            {
                // Only the first info row is read, and at least one must exist.
                throw new FormatException("Invalid file format.");
            }

            // Get module key of database
            string strModuleKey = infotable.getItem("ModuleKey", 0);

            // Check module key
            if (strModuleKey != m_database.moduleKey)
            {
                // Returns null when no installed module has this name, and the code falls through
                // to the unknown-key message.
                string strFullModuleKey = getFullModuleKey(strModuleKey);

                if (strFullModuleKey != null)
                {
                    CVersionXMLParser otherModuleversionXmlParser = new CVersionXMLParser(strFullModuleKey, CTV4LanguageManager.languageManager.currentLanguage);
                    throw new Exception(CTV4LanguageManager.languageManager.getString("strWrongModuleKeyForTree").Replace("$OTHER_MODULE_NAME$", otherModuleversionXmlParser.translatedModuleName));
                }
                else
                {
                    throw new Exception(CTV4LanguageManager.languageManager.getString("strUnknownModuleKeyForTree").Replace("$DATASET_MODULE_KEY$", strModuleKey));
                }
            }

            // Get db version number of file
            string strVersionNr = infotable.getItem("ModuleVersion", 0);

            // Check version number
            if (strVersionNr != m_database.versionTable.currentVersionNr.ToString())
            {
                // Get index of version number
                int nVersionIndex = m_database.versionTable.getVersionIndexForVersionNr(int.Parse(strVersionNr));

                // If version does not exist, then abort
                if (nVersionIndex < 0) 
                {
                    throw new Exception(CTV4LanguageManager.languageManager.getString("strUnknownVersionOfTree").Replace("$DATASET_MODULE_VERSION$", strVersionNr));
                }

                // Get name of version anyway
                string strVersionName = m_database.versionTable.getVersionName(nVersionIndex);

                // Both branches throw. A file from any other version never loads; the
                // compatibility check only picks which message the user sees.
                if (m_database.versionTable.isVersionCompatible(nVersionIndex, false))
                {
                    // Version is upgradeable, so tell the user to upgrade it
                    throw new Exception(CTV4LanguageManager.languageManager.getString("strTreeInCompatibleVersion").Replace("$DATASET_VERSION_NAME$", strVersionName));
                }
                else
                {
                    // Version is not upgradeable, so just show message
                    throw new Exception(CTV4LanguageManager.languageManager.getString("strTreeInIncompatibleVersion").Replace("$DATASET_VERSION_NAME$", strVersionName));
                }
            }

            //
            // Load the whole tree
            //

            // First, sort tree table in SortID order so that a parent always comes before any child
            treeTable.sort("SortID");

            // Rows are read in SortID order. On save, SortID is given out depth-first, so a parent
            // row always comes before its children and its new ID is already in nodeIDDict when a
            // child needs it.
            for (int row = 0; row < treeTable.rowCount; row++)
            {
                IBaseTreeNode treeNode = null;
                IBaseTreeNode parentTreeNode = null;

                // ParentID holds the node ID from the time of saving. Virtual parents get new IDs
                // when they are recreated, so the ID has to be translated through nodeIDDict
                // first.
                int nOrgParentTreeNodeID = Int32.Parse(treeTable.getItem("ParentID", row));

                // A parent created earlier in this load is found through the ID map. Any other
                // parent must be an existing node of the database under its saved ID.
                if (nodeIDDict.ContainsKey(nOrgParentTreeNodeID))
                {
                    parentTreeNode = m_database.currentTreeTable.nodeDictionary[nodeIDDict[nOrgParentTreeNodeID]];
                }
                else
                {
                    // A row whose parent is neither recreated nor present in the database is
                    // skipped. Because no mapping is recorded for it, all of its descendants are
                    // skipped as well.
                    if (!m_database.currentTreeTable.nodeDictionary.ContainsKey(nOrgParentTreeNodeID))
                    {
                        continue;
                    }

                    parentTreeNode = m_database.currentTreeTable.nodeDictionary[nOrgParentTreeNodeID];
                }

                // LinkedID depends on the node kind. For value parameters it is the parameter ID,
                // for virtual directories and separators it is their directory or separator ID,
                // and for links it is the tree node ID of the linked entry. It is also the key
                // into the language and parameter tables.
                int nLinkedID;
                Int32.TryParse(treeTable.getItem("LinkedID", row), out nLinkedID);

                // Create new tree node out of information in tree table
                switch (treeTable.getItem("LinkedType", row))
                {
                    case "CVirtualDirectoryTreeNode":
                        // The "as" cast yields null when the parent is not a directory node, and
                        // the loader then returns null. Directories and separators therefore
                        // cannot hang below a parameter.
                        treeNode = loadVirtualDirectoryTreeNode(nLinkedID,
                                                                directoryLanguageTable, parentTreeNode as ITV4DirectoryTreeNode, a_directoryType);
                        break;
                    case "CVirtualParameterTreeNode":
                        treeNode = loadVirtualParameterTreeNode(nLinkedID, parameterTable, parentTreeNode);
                        break;
                    case "CVirtualLinkedDirectoryTreeNode":
                        treeNode = loadVirtualLinkedDirectoryTreeNode(nLinkedID,
                                                                      directoryLanguageTable, parentTreeNode as ITV4DirectoryTreeNode, a_directoryType);
                        break;
                    case "CVirtualLinkedParameterTreeNode":
                        treeNode = loadVirtualLinkedParameterTreeNode(nLinkedID, parentTreeNode);
                        break;
                    case "CVirtualSeparatorTreeNode":
                        treeNode = loadVirtualSeparator(nLinkedID, 
                                                        separatorLanguageTable, parentTreeNode as ITV4DirectoryTreeNode);
                        break;
                    case "CVirtualLinkedSeparatorTreeNode":
                        treeNode = loadVirtualLinkedSeparator(nLinkedID, separatorLanguageTable, parentTreeNode as ITV4DirectoryTreeNode);
                        break;
                
                }

                // Only rows that were created are recorded, mapping the saved ID to the new ID. A
                // row that fails validation leaves no entry, which is what makes its children
                // skip.
                if (treeNode != null)
                {
                    // Record the ID of the new node.
                    nodeIDDict.Add(Int32.Parse(treeTable.getItem("ID", row)), treeNode.id);
                }
            }

            // Counters and lookups are rebuilt once after the whole load, not once per node.
            rebuildTreeFlags();
        }

        private IBaseTreeNode loadVirtualParameterTreeNode(int a_nLinkedID, CTurboDataTable a_parameterTable, IBaseTreeNode a_parentTreeNode)
        {
            // A missing parent makes the row fail quietly instead of throwing.
            if (a_parentTreeNode == null)
            {
                return null;
            }

            // The parameter row is found by the parameter ID stored in LinkedID. A missing table
            // row or a class other than "Value" skips the node.
            int nRow = a_parameterTable.findRowIndex("ID", a_nLinkedID.ToString());
            if (nRow < 0)
            {
                return null;
            }

            if (a_parameterTable.getItem("Class", nRow) != "Value")
            {
                return null;
            }

            double fMinValue = 0;
            double fMaxValue = 0;
            double fCurrValue = 0;

            // Range is stored as "min..max". For example "0..100" gives 0 and 100. Anything that
            // does not split into exactly two parts, such as "5", is rejected.
            string[] arrStrRange = a_parameterTable.getItem("Range", nRow).Split(new[] { ".." }, StringSplitOptions.None);
            if (arrStrRange.Length != 2)
            {
                return null;
            }

            if (!IXRIRIO.CoreObjects.CMathHelper.tryParseDouble(arrStrRange[0], out fMinValue))
            {
                return null;
            }

            if (!IXRIRIO.CoreObjects.CMathHelper.tryParseDouble(arrStrRange[1], out fMaxValue))
            {
                return null;
            }

            // The default value must parse as well, otherwise the parameter is not recreated.
            if (!IXRIRIO.CoreObjects.CMathHelper.tryParseDouble(a_parameterTable.getItem("Default", nRow), out fCurrValue))
            {
                return null;
            }
            
            // The saved parameter ID is only a wish. If the current parameter table already uses
            // it, createVirtualValueParameter moves on to the next free ID. Enum.Parse throws on
            // an unknown flag name.
            return createVirtualValueParameter(
                a_parameterTable.getItem("Name", nRow),
                a_parentTreeNode,
                (TTreeItemFlags)Enum.Parse(typeof(TTreeItemFlags), a_parameterTable.getItem("TreeItemFlags", nRow)),
                a_parameterTable.getItem("ShortName", nRow),
                a_parameterTable.getItem("Comment", nRow),
                a_parameterTable.getItem("Edit", nRow),
                a_parameterTable.getItem("Unit", nRow),
                (double)fMinValue,
                (double)fMaxValue,
                (double)fCurrValue,
                a_nLinkedID,
                a_parameterTable.getItem("commID", nRow));
        }

        private IBaseTreeNode loadVirtualLinkedSeparator(int a_nLinkedID, CTurboDataTable a_separatorLanguageTable, ITV4DirectoryTreeNode a_parentDirTreeNode)
        {
            if (a_parentDirTreeNode == null)
            {
                return null;
            }

            // A link is only recreated when the target node still exists under the same ID and is
            // a separator.
            if (!m_database.currentTreeTable.nodeDictionary.ContainsKey(a_nLinkedID))
            {
                return null;
            }

            IBaseTreeNode linkedTreeNode = m_database.currentTreeTable.nodeDictionary[a_nLinkedID];

            if (linkedTreeNode.treeItemType != TTreeItemTypes.Separator)
            {
                return null;
            }

            // The language row of a linked separator is keyed by the linked node ID, which is the
            // same ID that was written as LinkedID.
            CVirtualLinkedSeparatorTreeNode result = addVirtualLinkedSeparator(a_parentDirTreeNode, linkedTreeNode);

            CVirtualLinkedSeparator virtualLinkedSeparator = (CVirtualLinkedSeparator)result.treeItemSeparator;
            loadLanguageDict(a_separatorLanguageTable, a_nLinkedID, virtualLinkedSeparator.languageDict);

            return result;
        }

        /// <summary>
        /// Creates a new virtual separator in parent tree node
        /// </summary>
        private IBaseTreeNode loadVirtualSeparator(int a_nLinkedID, CTurboDataTable a_separatorLanguageTable, ITV4DirectoryTreeNode a_parentDirTreeNode)
        {
            if (a_parentDirTreeNode == null)
            {
                return null;
            }
            
            // Created with an empty name. The real names come from the language table, which is
            // looked up by the saved separator ID.
            CVirtualSeparatorTreeNode virtualSeparatorTreeNode = createVirtualSeparator("", a_parentDirTreeNode);

            CVirtualSeparator virtualSeparator = (CVirtualSeparator)virtualSeparatorTreeNode.treeItemSeparator;
            loadLanguageDict(a_separatorLanguageTable, a_nLinkedID, virtualSeparator.languageDict);

            return virtualSeparatorTreeNode;
        }

        private IBaseTreeNode loadVirtualLinkedParameterTreeNode(int a_nLinkedID, IBaseTreeNode a_parentTreeNode)
        {
            if (a_parentTreeNode == null)
            {
                return null;
            }

            // A link is only recreated when the target exists and is a parameter tree node. Any
            // other node kind is skipped.
            if (!m_database.currentTreeTable.nodeDictionary.ContainsKey(a_nLinkedID))
            {
                return null;
            }

            CTV4ParameterTreeNode linkedTreeNode = m_database.currentTreeTable.nodeDictionary[a_nLinkedID] as CTV4ParameterTreeNode;

            if (linkedTreeNode == null)
            {
                return null;
            }

            return addVirtualLinkedParameter(a_parentTreeNode, linkedTreeNode);
        }

        private IBaseTreeNode loadVirtualDirectoryTreeNode(int a_nLinkedID, CTurboDataTable a_directoryLanguageTable, ITV4DirectoryTreeNode a_parentDirTreeNode, IDirectoryType a_directoryType)
        {
            if (a_parentDirTreeNode == null)
            {
                return null;
            }

            // Created with an empty name. The names are filled from the row of the saved directory
            // ID.
            CVirtualDirectoryTreeNode virtualDirectoryTreeNode = createVirtualDirectory("", a_parentDirTreeNode, a_directoryType);

            CVirtualDirectory virtualDirectory = (CVirtualDirectory)virtualDirectoryTreeNode.treeItemDirectory;
            loadLanguageDict(a_directoryLanguageTable, a_nLinkedID, virtualDirectory.languageDict);

            return virtualDirectoryTreeNode;
        }

        private IBaseTreeNode loadVirtualLinkedDirectoryTreeNode(int a_nLinkedID, CTurboDataTable a_directoryLanguageTable, ITV4DirectoryTreeNode a_parentDirTreeNode, IDirectoryType a_directoryType)
        {
            if (a_parentDirTreeNode == null)
            {
                return null;
            }

            // The linked target must still exist under the saved ID and must be a directory node.
            if (!m_database.currentTreeTable.nodeDictionary.ContainsKey(a_nLinkedID))
            {
                return null;
            }

            ITV4DirectoryTreeNode linkedTreeNode = m_database.currentTreeTable.nodeDictionary[a_nLinkedID] as ITV4DirectoryTreeNode;
            if (linkedTreeNode == null)
            {
                return null;
            }

            CVirtualLinkedDirectoryTreeNode virtualLinkedDirectoryTreeNode = addVirtualLinkedDirectory(a_parentDirTreeNode, linkedTreeNode, a_directoryType);

            CVirtualLinkedDirectory virtualLinkedDirectory = (CVirtualLinkedDirectory)virtualLinkedDirectoryTreeNode.treeItemDirectory;
            loadLanguageDict(a_directoryLanguageTable, a_nLinkedID, virtualLinkedDirectory.languageDict);

            return virtualLinkedDirectoryTreeNode;
        }

        /// <summary>
        /// Load languages of a virtual object
        /// </summary>
        /// <param name="a_Table">Table with language entries</param>
        /// <param name="a_nLinkedID">LinkedID of the Directory/Separator</param>
        /// <param name="a_langDict">Language dictionary where to load to</param>
        private void loadLanguageDict(CTurboDataTable a_Table, int a_nLinkedID, Dictionary<string, string> a_langDict)
        {
            // Without a language row the dictionary stays as created.
            int nRow = a_Table.findRowIndex("ID", a_nLinkedID.ToString());
            if (nRow < 0)
            {
                return;
            }

            // Remove currently selected language
            if (a_langDict.ContainsKey(m_database.language))
            {
                a_langDict.Remove(m_database.language);
            }

            // Each column other than ID is a language key. Empty cells are skipped so they do not
            // overwrite anything with an empty name.
            foreach (string strColName in a_Table.columns)
            {
                if (strColName == "ID")
                {
                    continue;		// Skip ID column
                }

                if (String.IsNullOrEmpty(a_Table.getItem(strColName, nRow)))
                {
                    continue;		// Skip empty entries
                }

                // Take over the name for this language
                a_langDict[strColName] = a_Table.getItem(strColName, nRow);
            }
        }
    }
}
