using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
	/// <summary>
	/// A row of the main window's list: a tree node of the current directory. An add-on column binds
	/// to the indexer by its bindingIndexerName.
	/// </summary>
	public class CListViewEntry
	{
		private IList<IAddOnListViewColumn> m_addOnColumns;

		public CListViewEntry(IBaseTreeNode a_treeNode, IList<IAddOnListViewColumn> a_addOnColumns)
		{
			treeNode = a_treeNode;
			m_addOnColumns = a_addOnColumns;
		}

		public IBaseTreeNode treeNode { get; private set; }

		private ITreeItem item
		{
			get { return (ITreeItem)treeNode.treeItemParameter ?? (ITreeItem)treeNode.treeItemDirectory; }
		}

		public string name { get { return item == null ? treeNode.treeItemSeparator?.name : item.name; } }
		public string value { get { return treeNode.treeItemParameter?.Value; } }
		public string unit { get { return item?.unit; } }
		public string help { get { return treeNode.help; } }

		public object this[string a_strBindingIndexerName]
		{
			get { return m_addOnColumns.First(c => c.bindingIndexerName == a_strBindingIndexerName).getColumnValue((ITV4TreeNode)treeNode); }
		}
	}
}
