using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.Evaluator;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// The tree of one version: its nodes in order (nodeList), by id (nodeDictionary), the root
	/// (id 0), and the rights terms. A term names parameters as P&lt;id&gt; (their numeric value, or
	/// text) and the user level as USERLEVEL.
	/// </summary>
	public abstract class CBaseTreeTable : IBaseTreeTable
	{
		protected CBaseDatabase m_database;
		protected List<IBaseTreeNode> m_treeNodeList = new List<IBaseTreeNode>();
		protected Dictionary<int, IBaseTreeNode> m_treeNodeDictionary = new Dictionary<int, IBaseTreeNode>();
		private Dictionary<IBaseParameter, List<IBaseTreeNode>> m_parameterNodes = new Dictionary<IBaseParameter, List<IBaseTreeNode>>();

		public CBaseTreeTable(CBaseDatabase a_database)
		{
			m_database = a_database;
		}

		public CBaseDatabase database
		{
			get { return m_database; }
		}

		/// <summary>The parameters the nodes of this tree show.</summary>
		public CBaseParameterTable parameterTable { get; set; }

		public List<IBaseTreeNode> nodeList
		{
			get { return m_treeNodeList; }
		}

		public IDictionary<int, IBaseTreeNode> nodeDictionary
		{
			get { return m_treeNodeDictionary; }
		}

		IList<IBaseTreeNode> IBaseTreeTable.nodeList
		{
			get { return m_treeNodeList; }
		}

		public IBaseTreeNode rootNode
		{
			get { IBaseTreeNode root; m_treeNodeDictionary.TryGetValue(0, out root); return root; }
		}

		/// <summary>Adds the nodes in the given order and hangs each below its parent (which must come first).</summary>
		protected void buildTree(IEnumerable<CBaseTreeNode> a_nodes)
		{
			foreach (CBaseTreeNode node in a_nodes)
			{
				node.m_treeTable = this;
				m_treeNodeList.Add(node);
				m_treeNodeDictionary.Add(node.id, node);
				if (node.id != 0)
				{
					IBaseTreeNode parent;
					if (!m_treeNodeDictionary.TryGetValue(node.parentID, out parent))
					{
						throw new InvalidOperationException("Tree node " + node.id + " names the unknown parent " + node.parentID);
					}
					node.setParentTreeNode(parent);
				}
			}
			rebuildParameterLookupDictionary(parameterTable);
		}

		public void rebuildParameterLookupDictionary(IBaseParameterTable a_parameterTable)
		{
			m_parameterNodes = new Dictionary<IBaseParameter, List<IBaseTreeNode>>();
			foreach (IBaseTreeNode node in m_treeNodeList)
			{
				IBaseParameter parameter = node.treeItemParameter;
				if (parameter == null)
				{
					continue;
				}
				List<IBaseTreeNode> list;
				if (!m_parameterNodes.TryGetValue(parameter, out list))
				{
					m_parameterNodes[parameter] = list = new List<IBaseTreeNode>();
				}
				list.Add(node);
			}
		}

		/// <summary>The nodes that show a parameter, null if none.</summary>
		public IList<IBaseTreeNode> getParameterTreeNodes(IBaseParameter a_parameter)
		{
			List<IBaseTreeNode> list;
			return m_parameterNodes.TryGetValue(a_parameter, out list) ? list : null;
		}

		private Hashtable variables(string a_strTerm)
		{
			Hashtable vars = new Hashtable();
			foreach (CExecutionItem item in CEvaluator.parseTerm(a_strTerm))
			{
				if (item.itemType != TItemType.variable || vars.ContainsKey(item.itemString))
				{
					continue;
				}
				if (item.itemString == "USERLEVEL")
				{
					vars[item.itemString] = (double)m_database.userLevel;
					continue;
				}
				IBaseParameter parameter = parameterOfVariable(item.itemString);
				if (parameter == null)
				{
					throw new KeyNotFoundException("The term '" + a_strTerm + "' names the unknown parameter " + item.itemString);
				}
				double d;
				vars[item.itemString] = CMathHelper.tryParseDouble(parameter.Value, out d) ? (object)d : parameter.Value;
			}
			return vars;
		}

		private IBaseParameter parameterOfVariable(string a_strName)
		{
			int nID;
			IBaseParameter parameter = null;
			if (a_strName.StartsWith("P") && CMathHelper.tryParseInt(a_strName.Substring(1), out nID))
			{
				parameterTable.parameters.TryGetValue(nID, out parameter);
			}
			return parameter;
		}

		/// <summary>The truth of a rights term over the current values.</summary>
		public bool evaluateRight(string a_strTerm)
		{
			return CEvaluator.evaluateTerm(a_strTerm, variables(a_strTerm)).bValue;
		}

		/// <summary>
		/// The parameters a node's READ, WRITE, VISIBLE or LOCKED term ("Default": all four) reads. With
		/// resolveAutoDependencies the terms of the node's parents count too.
		/// </summary>
		public virtual IEnumerable<IBaseParameter> getDependentParameters(string a_strSourceCol, int a_nTID, TDependencyResolveFlags a_resolveFlags)
		{
			List<IBaseParameter> result = new List<IBaseParameter>();
			IBaseTreeNode node;
			m_treeNodeDictionary.TryGetValue(a_nTID, out node);
			for (; node != null; node = (a_resolveFlags & TDependencyResolveFlags.resolveAutoDependencies) != 0 ? node.parentTreeNode : null)
			{
				CBaseTreeNode baseNode = node as CBaseTreeNode;
				if (baseNode == null)
				{
					continue;
				}
				string strTerm = a_strSourceCol == "READ" ? baseNode.readTerm : a_strSourceCol == "WRITE" ? baseNode.writeTerm
				               : a_strSourceCol == "VISIBLE" ? baseNode.visibleTerm : a_strSourceCol == "LOCKED" ? baseNode.lockedTerm
				               : a_strSourceCol == "Default" ? string.Join(" && ", new[] { baseNode.readTerm, baseNode.writeTerm, baseNode.visibleTerm, baseNode.lockedTerm }.Where(t => !string.IsNullOrWhiteSpace(t))) : "";
				if (string.IsNullOrWhiteSpace(strTerm))
				{
					continue;
				}
				foreach (CExecutionItem item in CEvaluator.parseTerm(strTerm))
				{
					IBaseParameter parameter = item.itemType == TItemType.variable ? parameterOfVariable(item.itemString) : null;
					if (parameter != null && !result.Contains(parameter))
					{
						result.Add(parameter);
					}
				}
			}
			return result;
		}

		/// <summary>The id of the node after a_node in the tree's order, -1 after the last.</summary>
		public int getNextIDOfNode(IBaseTreeNode a_node)
		{
			int nIndex = m_treeNodeList.IndexOf(a_node);
			return nIndex >= 0 && nIndex + 1 < m_treeNodeList.Count ? m_treeNodeList[nIndex + 1].id : -1;
		}

		/// <summary>Sets every parameter to its default (a_bForce also those kept on default loads) and its default flags.</summary>
		public void loadDefaults(bool a_bForce)
		{
			foreach (IBaseParameter parameter in parameterTable.parameters.Values)
			{
				CBaseParameter baseParameter = parameter as CBaseParameter;
				if (baseParameter != null)
				{
					baseParameter.loadDefault(a_bForce, false);
					baseParameter.loadDefaultFlags();
					baseParameter.errorMessage = null;
				}
			}
			validate();
		}

		/// <summary>Re-evaluates the rights of all nodes (see globalValidate).</summary>
		public void validate()
		{
			foreach (IBaseTreeNode node in m_treeNodeList.ToList())
			{
				(node as CBaseTreeNode)?.validate();
			}
		}

		public virtual bool isModified()
		{
			return parameterTable.parameters.Values.Any(p => p.modifiedFlag);
		}

		public virtual void clearModified()
		{
			foreach (IBaseParameter parameter in parameterTable.parameters.Values)
			{
				parameter.modifiedFlag = false;
			}
		}
	}

	public static class CTreeNodeListExtensions
	{
		/// <summary>Removes all nodes of the set from the list in one pass.</summary>
		public static void removeSet(this List<IBaseTreeNode> a_list, HashSet<IBaseTreeNode> a_set)
		{
			a_list.RemoveAll(a_set.Contains);
		}
	}

	/// <summary>A list with a set's fast Contains, kept in insertion order.</summary>
	public class CListDict<T> : ICollection<T>
	{
		private readonly List<T> m_list;
		private readonly HashSet<T> m_set = new HashSet<T>();

		public CListDict(int a_nCapacity)
		{
			m_list = new List<T>(a_nCapacity);
		}

		public int Count { get { return m_list.Count; } }
		public bool IsReadOnly { get { return false; } }

		public void Add(T a_item)
		{
			if (m_set.Add(a_item))
			{
				m_list.Add(a_item);
			}
		}

		public void Clear() { m_list.Clear(); m_set.Clear(); }
		public bool Contains(T a_item) { return m_set.Contains(a_item); }
		public void CopyTo(T[] a_array, int a_nIndex) { m_list.CopyTo(a_array, a_nIndex); }
		public bool Remove(T a_item) { return m_set.Remove(a_item) && m_list.Remove(a_item); }
		public IEnumerator<T> GetEnumerator() { return m_list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return m_list.GetEnumerator(); }
	}
}
