using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TV4ModuleDatabase
{
	/// <summary>
	/// An action of the device module, a row of the module file's _ACTION table (ID, TYPE, METHOD, ITEMS): the method
	/// METHOD of the class TYPE ("namespace.class, assembly", loaded as the host loads SIF assemblies; an instance method
	/// on a new instance), called with the parameters whose IDs ITEMS lists, in that order, and the database: as
	/// IActionResult method(IList&lt;ITreeItem&gt;, IApplicationInfo, IList&lt;IDelayedOperation&gt;) like the device
	/// modules' actions, or as bool method(IList&lt;ITreeItem&gt;, IApplicationInfo) like the SyneMex routines. A parameter
	/// names the action each hook runs in its cell of that name (PREREAD, POSTREAD, PREWRITE, POSTWRITE, PREEDIT, POSTEDIT).
	/// </summary>
	public class CModuleAction
	{
		private readonly CModuleDatabase m_database;
		private readonly string m_strType;
		private readonly string m_strMethod;
		private readonly int[] m_items;

		public CModuleAction(CModuleDatabase a_database, CTurboDataTable a_rows, int a_nRow)
		{
			m_database = a_database;
			m_strType = a_rows.getItem("TYPE", a_nRow);
			m_strMethod = a_rows.getItem("METHOD", a_nRow);
			m_items = a_rows.getItem("ITEMS", a_nRow).Split(',').Select(s => int.Parse(s.Trim())).ToArray();
		}

		public IActionResult invoke(IList<IDelayedOperation> a_delayedOperations)
		{
			Type type = Type.GetType(m_strType, true);
			MethodInfo method = type.GetMethod(m_strMethod, BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance);
			IList<ITreeItem> items = m_items.Select(nID => (ITreeItem)m_database.currentParameterTable.parameters[nID]).ToList();
			object[] arguments = method.GetParameters().Length == 2 ? new object[] { items, m_database } : new object[] { items, m_database, a_delayedOperations };
			try
			{
				object result = method.Invoke(method.IsStatic ? null : Activator.CreateInstance(type), arguments);
				return result is bool ? (CSimpleActionResult)(bool)result : (IActionResult)result;
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		/// <summary>Runs the action a parameter's cell names; an empty cell runs nothing.</summary>
		internal static IActionResult run(IBaseParameter a_parameter, string a_strActionID, IList<IDelayedOperation> a_delayedOperations)
		{
			if (string.IsNullOrEmpty(a_strActionID))
			{
				return (CSimpleActionResult)true;
			}
			return ((CModuleDatabase)a_parameter.database).actions[int.Parse(a_strActionID)].invoke(a_delayedOperations);
		}
	}

	public class CModuleValueParameter : CTV4ValueParameter
	{
		public CModuleValueParameter(CBaseParameterTable a_table) : base(a_table)
		{
		}

		public override IActionResult preRead(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("PREREAD"), a_delayedOperations); }
		public override IActionResult postRead(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("POSTREAD"), a_delayedOperations); }
		public override IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("PREWRITE"), a_delayedOperations); }
		public override IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("POSTWRITE"), a_delayedOperations); }
		public override IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("PREEDIT"), a_delayedOperations); }

		public override IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations)
		{
			return CModuleAction.run(this, cell("POSTEDIT"), a_delayedOperations);
		}
	}

	public class CModuleComboParameter : CTV4ComboParameter
	{
		public CModuleComboParameter(CBaseParameterTable a_table) : base(a_table)
		{
		}

		public override IActionResult preRead(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("PREREAD"), a_delayedOperations); }
		public override IActionResult postRead(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("POSTREAD"), a_delayedOperations); }
		public override IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("PREWRITE"), a_delayedOperations); }
		public override IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("POSTWRITE"), a_delayedOperations); }
		public override IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations) { return CModuleAction.run(this, cell("PREEDIT"), a_delayedOperations); }

		public override IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations)
		{
			return CModuleAction.run(this, cell("POSTEDIT"), a_delayedOperations);
		}
	}

	/// <summary>The module's menu entries (MENU rows of _MAIN); an entry runs the action its row names.</summary>
	public class CModuleMenuTable : CBaseMenuTable
	{
		private readonly CModuleDatabase m_database;

		public CModuleMenuTable(CModuleDatabase a_database)
		{
			m_database = a_database;
		}

		public string[] actionIDs { get; set; } = new string[0];

		public override IActionResult executeEntry(int a_nIndex, IList<IDelayedOperation> a_delayedOperations)
		{
			return string.IsNullOrEmpty(actionIDs[a_nIndex]) ? (CSimpleActionResult)true : m_database.actions[int.Parse(actionIDs[a_nIndex])].invoke(a_delayedOperations);
		}
	}
}
