using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>What a developer's inspection of a parameter reads: its icon, default, array shape and dependents.</summary>
	public abstract partial class CBaseParameter
	{
		private int m_nIconIndex = -1;

		/// <summary>The icon shown beside the parameter (an index into the module's icons), -1 for none; a routine may change it.</summary>
		public int iconIndex
		{
			get { return m_nIconIndex; }
			set
			{
				if (m_nIconIndex != value)
				{
					m_nIconIndex = value;
					onIconIndexChanged();
				}
			}
		}

		/// <summary>Whether the default is the module file's own DEFAULT cell, not one the module's settings put in its place.</summary>
		public bool isDefaultValueConst
		{
			get { return !m_table.defaultValues.ContainsKey(id); }
		}

		/// <summary>An array parameter's element count (DIMENSION cell; 1, a scalar, when empty).</summary>
		public int dimension
		{
			get { int n; return CMathHelper.tryParseInt(cell("DIMENSION"), out n) && n > 0 ? n : 1; }
		}

		/// <summary>The id step from one array element to the next (DIMENSIONIDINC cell; 1 when empty).</summary>
		public int dimensionIDInc
		{
			get { int n; return CMathHelper.tryParseInt(cell("DIMENSIONIDINC"), out n) ? n : 1; }
		}

		/// <summary>
		/// The parameters that follow this one in communication (source "Default": its DEPENDENT cell);
		/// ResolveAll follows theirs in turn. Another source has none.
		/// </summary>
		public virtual IEnumerable<IBaseParameter> getDependentParameters(string a_strSource, TDependencyResolveFlags a_resolveFlags)
		{
			List<IBaseParameter> result = new List<IBaseParameter>();
			if (a_strSource != "Default")
			{
				return result;
			}
			Queue<IBaseParameter> pending = new Queue<IBaseParameter>(getDirectCommunicationDependetParameters());
			while (pending.Count > 0)
			{
				IBaseParameter parameter = pending.Dequeue();
				if (parameter == this || result.Contains(parameter))
				{
					continue;
				}
				result.Add(parameter);
				if ((a_resolveFlags & TDependencyResolveFlags.ResolveAll) != 0)
				{
					foreach (IBaseParameter next in parameter.getDirectCommunicationDependetParameters())
					{
						pending.Enqueue(next);
					}
				}
			}
			return result;
		}
	}
}
