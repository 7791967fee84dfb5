/*
 * Tree nodes of a version keep an id, a parent id and an item id, and look up their parameter,
 * directory or separator in the database's tables each time one is asked for. Rights come from
 * four term strings that a tree table evaluates (the node's own table, else the database's current
 * one); an empty term falls back to a fixed default, and an optional host delegate can only narrow
 * what the term grants. setParentTreeNode links nodes into the tree that
 * getAllTreeNodesInDirectory walks depth first. validate compares the current rights with the last
 * snapshot and raises treeFlagsChangedEvent only on a difference. Directory nodes count the
 * invalid and erroneous parameters below them on request.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic.LinkResolver;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>Lets the host deny a right the tree's expression grants; null means no say.</summary>
	public delegate bool TTreePermissionDelegate(IBaseTreeNode a_treeNode);

	/// <summary>
	/// A node of a version's tree: a directory, parameter or separator with its rights. READ,
	/// WRITE, LOCKED (or EDIT) and VISIBLE are terms over parameters ("P12 == 1"); an empty term
	/// grants read, write and visibility and does not lock.
	/// </summary>
	public abstract class CBaseTreeNode : IBaseTreeNode
	{
		protected CBaseDatabase m_database;
		/// <summary>
		/// When set, parameter lookup and term evaluation use this table; while null, both use the
		/// database's current tables.
		/// </summary>
		internal CBaseTreeTable m_treeTable;
		private readonly int m_nParentID;
		private readonly int m_nItemID;
		private readonly CBaseLinkResolver m_help;
		private readonly TTreePermissionDelegate m_readable, m_writeable, m_editable, m_visible;
		/// <summary>
		/// Null until the first validate, so that first call only records a snapshot and never
		/// raises the event.
		/// </summary>
		private bool[] m_lastFlags;

		protected CBaseTreeNode(int a_nID, int a_nParentID, int a_nItemID, string a_strRead, string a_strWrite, string a_strLockedOrEdit, string a_strVisible,
			CBaseLinkResolver a_help, int a_nChildCount, CBaseDatabase a_database,
			TTreePermissionDelegate a_readable, TTreePermissionDelegate a_writeable, TTreePermissionDelegate a_editable, TTreePermissionDelegate a_visible)
		{
			id = a_nID;
			m_nParentID = a_nParentID;
			m_nItemID = a_nItemID;
			// Null terms become "" so that evaluate treats them as absent and returns the default.
			readTerm = a_strRead ?? "";
			writeTerm = a_strWrite ?? "";
			lockedTerm = a_strLockedOrEdit ?? "";
			visibleTerm = a_strVisible ?? "";
			m_help = a_help;
			m_database = a_database;
			m_readable = a_readable;
			m_writeable = a_writeable;
			m_editable = a_editable;
			m_visible = a_visible;
			// Math.Max keeps a negative child count from reaching the List capacity, which would
			// throw; the count is only a capacity hint.
			childNodes = new List<IBaseTreeNode>(Math.Max(a_nChildCount, 0));
		}

		public int id { get; private set; }
		public int parentID { get { return m_nParentID; } }
		public int itemID { get { return m_nItemID; } }
		public string readTerm { get; private set; }
		public string writeTerm { get; private set; }
		public string lockedTerm { get; private set; }
		public string visibleTerm { get; private set; }

		public abstract TTreeItemTypes treeItemType { get; }

		public virtual IBaseParameter treeItemParameter
		{
			get
			{
				IBaseParameter parameter = null;
				// Only a parameter node looks anything up; a missing id leaves null rather than
				// throwing, and every caller below tests for null.
				if (treeItemType == TTreeItemTypes.parameter)
				{
					(m_treeTable?.parameterTable ?? m_database.currentParameterTable).parameters.TryGetValue(m_nItemID, out parameter);
				}
				return parameter;
			}
		}

		public virtual IBaseDirectory treeItemDirectory
		{
			get
			{
				IBaseDirectory directory = null;
				if (treeItemType == TTreeItemTypes.directory)
				{
					// Directories and separators always come from the database's tables, whatever
					// m_treeTable is.
					m_database.directoryTable.directories.TryGetValue(m_nItemID, out directory);
				}
				return directory;
			}
		}

		public virtual IBaseSeparator treeItemSeparator
		{
			get
			{
				IBaseSeparator separator = null;
				if (treeItemType == TTreeItemTypes.separator)
				{
					m_database.separatorTable.separators.TryGetValue(m_nItemID, out separator);
				}
				return separator;
			}
		}

		public IBaseTreeNode parentTreeNode { get; private set; }

		public IBaseDirectoryTreeNode parentDirectoryTreeNode
		{
			get
			{
				IBaseTreeNode node = parentTreeNode;
				// Skips parameter and separator ancestors; yields null when no ancestor is a
				// directory node.
				while (node != null && !(node is IBaseDirectoryTreeNode))
				{
					node = node.parentTreeNode;
				}
				return (IBaseDirectoryTreeNode)node;
			}
		}

		public IList<IBaseTreeNode> childNodes { get; private set; }

		/// <summary>Hangs this node below a_parent (at the end of its children).</summary>
		public void setParentTreeNode(IBaseTreeNode a_parent)
		{
			parentTreeNode = a_parent;
			// A repeated call with the same parent adds no duplicate child.
			if (a_parent != null && !a_parent.childNodes.Contains(this))
			{
				a_parent.childNodes.Add(this);
			}
		}

		public bool isChildOf(IBaseTreeNode a_node)
		{
			// Starts at the parent, so a node is never its own child, and a null a_node gives
			// false.
			for (IBaseTreeNode node = parentTreeNode; node != null; node = node.parentTreeNode)
			{
				if (node == a_node)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>The nodes below this one: the children, with a_bRecursive all descendants (depth first).</summary>
		public IBaseTreeNode[] getAllTreeNodesInDirectory(bool a_bRecursive)
		{
			List<IBaseTreeNode> list = new List<IBaseTreeNode>();
			// The node itself is not in the result, only what hangs below it.
			collect(this, a_bRecursive, list);
			return list.ToArray();
		}

		private static void collect(IBaseTreeNode a_node, bool a_bRecursive, List<IBaseTreeNode> a_list)
		{
			foreach (IBaseTreeNode child in a_node.childNodes)
			{
				a_list.Add(child);
				if (a_bRecursive)
				{
					collect(child, true, a_list);
				}
			}
		}

		private bool evaluate(string a_strTerm, bool a_bDefault, TTreePermissionDelegate a_permission)
		{
			// A whitespace-only term counts as empty; e.g. readTerm "" with a denying m_readable
			// gives true && false, so the node is not readable.
			bool bResult = string.IsNullOrWhiteSpace(a_strTerm) ? a_bDefault : (m_treeTable ?? m_database.currentTreeTable).evaluateRight(a_strTerm);
			return a_permission == null ? bResult : bResult && a_permission(this);
		}

		public virtual bool isTreeNodeReadable { get { return evaluate(readTerm, true, m_readable); } }
		public virtual bool isTreeNodeWriteable { get { return evaluate(writeTerm, true, m_writeable); } }
		/// <summary>
		/// Locking is the reverse of the other rights: the term defaults to unlocked, and an
		/// editable delegate returning false locks the node even when the term does not.
		/// </summary>
		public virtual bool isTreeNodeLocked { get { return evaluate(lockedTerm, false, null) || (m_editable != null && !m_editable(this)); } }
		public virtual bool isTreeNodeVisible { get { return evaluate(visibleTerm, true, m_visible); } }

		/// <summary>The node's rights as the developer panel (006) binds them; setting one makes the node's own term constant (empty: the default).</summary>
		public bool isTreeReadable { get { return isTreeNodeReadable; } set { readTerm = value ? "" : "0"; } }
		public bool isTreeWriteable { get { return isTreeNodeWriteable; } set { writeTerm = value ? "" : "0"; } }
		/// <summary>
		/// The lock setter stores "1" for locked and "" for the unlocked default, where the other
		/// three store "" for granted and "0" for denied; none of them raises
		/// treeFlagsChangedEvent, only a later validate does.
		/// </summary>
		public bool isTreeLocked { get { return isTreeNodeLocked; } set { lockedTerm = value ? "1" : ""; } }
		public bool isTreeVisible { get { return isTreeNodeVisible; } set { visibleTerm = value ? "" : "0"; } }

		public bool isItemReadable
		{
			// A parameter's R flag narrows the tree's right; a directory or separator node has no
			// parameter and is decided by its term alone.
			get { return isTreeNodeReadable && (treeItemParameter == null || treeItemParameter.readFlag); }
		}

		public bool isItemWriteable
		{
			get { return isTreeNodeWriteable && (treeItemParameter == null || treeItemParameter.writeFlag); }
		}

		public bool isItemLocked
		{
			get { return isTreeNodeLocked; }
		}

		public virtual bool isItemVisible
		{
			// A parameter hidden by its H flag is invisible even where the visibility term grants
			// it.
			get { return isTreeNodeVisible && visibleFlag; }
		}

		public bool visibleFlag
		{
			get { return treeItemParameter == null || treeItemParameter.visibleFlag; }
		}

		public virtual bool isInvalid
		{
			// Only parameter nodes can be invalid here; CDirectoryTreeNode replaces this with a
			// count over its subtree.
			get { return treeItemParameter != null && treeItemParameter.invalidFlag; }
		}

		public string help
		{
			get { return m_help?.link; }
		}

		/// <summary>Re-evaluates the rights; onTreeFlagsChanged runs when one of them changed.</summary>
		internal void validate()
		{
			// Snapshot order is fixed; joining to text such as "True,True,False,True,False"
			// compares the two arrays element by element. On a directory node isInvalid walks the
			// whole subtree each time.
			bool[] flags = { isTreeNodeReadable, isTreeNodeWriteable, isTreeNodeLocked, isTreeNodeVisible, isInvalid };
			bool bChanged = m_lastFlags != null && string.Join(",", flags) != string.Join(",", m_lastFlags);
			m_lastFlags = flags;
			if (bChanged)
			{
				onTreeFlagsChanged();
			}
		}

		public event TTreeFlagsChangedDelegate treeFlagsChangedEvent;

		protected virtual void onTreeFlagsChanged()
		{
			treeFlagsChangedEvent?.Invoke(this, EventArgs.Empty);
		}
	}

	public class CParameterTreeNode : CBaseTreeNode
	{
		public CParameterTreeNode(int a_nID, int a_nParentID, int a_nParameterID, string a_strRead, string a_strWrite, string a_strLockedOrEdit, string a_strVisible,
			CBaseLinkResolver a_help, int a_nChildCount, CBaseDatabase a_database,
			TTreePermissionDelegate a_readable = null, TTreePermissionDelegate a_writeable = null, TTreePermissionDelegate a_editable = null, TTreePermissionDelegate a_visible = null)
			: base(a_nID, a_nParentID, a_nParameterID, a_strRead, a_strWrite, a_strLockedOrEdit, a_strVisible, a_help, a_nChildCount, a_database, a_readable, a_writeable, a_editable, a_visible)
		{
		}

		public override TTreeItemTypes treeItemType
		{
			get { return TTreeItemTypes.parameter; }
		}
	}

	public class CSeparatorTreeNode : CBaseTreeNode
	{
		public CSeparatorTreeNode(int a_nID, int a_nParentID, int a_nSeparatorID, string a_strRead, string a_strWrite, string a_strLockedOrEdit, string a_strVisible,
			CBaseLinkResolver a_help, int a_nChildCount, CBaseDatabase a_database,
			TTreePermissionDelegate a_readable = null, TTreePermissionDelegate a_writeable = null, TTreePermissionDelegate a_editable = null, TTreePermissionDelegate a_visible = null)
			: base(a_nID, a_nParentID, a_nSeparatorID, a_strRead, a_strWrite, a_strLockedOrEdit, a_strVisible, a_help, a_nChildCount, a_database, a_readable, a_writeable, a_editable, a_visible)
		{
		}

		public override TTreeItemTypes treeItemType
		{
			get { return TTreeItemTypes.separator; }
		}
	}

	/// <summary>A directory node; it counts the invalid and erroneous parameters below it.</summary>
	public class CDirectoryTreeNode : CBaseTreeNode, IBaseDirectoryTreeNode
	{
		public CDirectoryTreeNode(int a_nID, int a_nParentID, int a_nDirectoryID, string a_strRead, string a_strWrite, string a_strLockedOrEdit, string a_strVisible,
			CBaseLinkResolver a_help, int a_nChildCount, CBaseDatabase a_database,
			TTreePermissionDelegate a_readable = null, TTreePermissionDelegate a_writeable = null, TTreePermissionDelegate a_editable = null, TTreePermissionDelegate a_visible = null)
			: base(a_nID, a_nParentID, a_nDirectoryID, a_strRead, a_strWrite, a_strLockedOrEdit, a_strVisible, a_help, a_nChildCount, a_database, a_readable, a_writeable, a_editable, a_visible)
		{
		}

		public override TTreeItemTypes treeItemType
		{
			get { return TTreeItemTypes.directory; }
		}

		public int directoryID
		{
			get { return itemID; }
		}

		/// <summary>
		/// Holds the count of the last rebuildInvalidCounter, which isInvalid runs on each read.
		/// </summary>
		public int invalidCounter { get; private set; }

		/// <summary>
		/// Changes only when rebuildErrorMessageCounter is called.
		/// </summary>
		public int errorMessageCounter { get; private set; }

		/// <summary>True if a parameter below this directory holds an invalid value.</summary>
		public override bool isInvalid
		{
			get
			{
				// Rebuilt on every read, so the answer never goes stale, at the cost of visiting
				// every descendant.
				rebuildInvalidCounter();
				return invalidCounter > 0;
			}
		}

		public void rebuildInvalidCounter()
		{
			int n = 0;
			// The walk is recursive, so parameters inside nested directories count too; separator
			// and directory nodes give a null parameter and are skipped.
			foreach (IBaseTreeNode node in getAllTreeNodesInDirectory(true))
			{
				if (node.treeItemParameter != null && node.treeItemParameter.invalidFlag)
				{
					n++;
				}
			}
			invalidCounter = n;
		}

		public void rebuildErrorMessageCounter()
		{
			int n = 0;
			foreach (IBaseTreeNode node in getAllTreeNodesInDirectory(true))
			{
				// An empty or null message does not count; e.g. three parameters below with
				// messages "", null and "x" give 1.
				if (node.treeItemParameter != null && !string.IsNullOrEmpty(node.treeItemParameter.errorMessage))
				{
					n++;
				}
			}
			errorMessageCounter = n;
		}
	}
}
