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

		/// <summary>
		/// The flags as the developer panel (006) binds them, each set where it is read (in memory): a bit of
		/// parameterFlags, the modified flag or a letter of the FLAGS cell. D (direct) is communicationFlag's letter (edit
		/// only with the device); L (locked), N and X (a lower and an upper limit) have no other reader. Invalid follows the value and is not set.
		/// </summary>
		public bool isAction { get { return actionFlag; } set { setFlag('A', value); } }
		public bool isCommunication { get { return (parameterFlags & TParameterFlags.hasCommunication) != 0; } set { setFlags(TParameterFlags.hasCommunication, value); } }
		public bool isExecute { get { return executeFlag; } set { setFlag('E', value); } }
		public bool isInvalid { get { return invalidFlag; } set { } }
		public bool isModified { get { return modifiedFlag; } set { modifiedFlag = value; } }
		public bool isReadable { get { return readFlag; } set { setFlag('R', value); } }
		public bool isWriteable { get { return writeFlag; } set { setFlags(TParameterFlags.writeable, value); } }
		public bool isVisible { get { return visibleFlag; } set { setFlag('H', !value); } }
		public bool keepUnchangedByLoadingDefault { get { return keepUnchangedByLoadingDefaultFlag; } set { setFlag('K', value); } }
		public bool isInfo { get { return (parameterFlags & TParameterFlags.hasInfo) != 0; } set { setFlags(TParameterFlags.hasInfo, value); } }
		public bool isDirect { get { return communicationFlag; } set { setFlag('D', value); } }
		public bool isLocked { get { return flag('L'); } set { setFlag('L', value); } }
		public bool isLowerLimit { get { return flag('N'); } set { setFlag('N', value); } }
		public bool isUpperLimit { get { return flag('X'); } set { setFlag('X', value); } }

		private void setFlags(TParameterFlags a_flag, bool a_bSet)
		{
			parameterFlags = a_bSet ? parameterFlags | a_flag : parameterFlags & ~a_flag;
		}

		private void setFlag(char a_c, bool a_bSet)
		{
			if (m_nRow >= 0 && m_table.rows.containsColumn("FLAGS") && flag(a_c) != a_bSet)
			{
				m_table.rows.setItem("FLAGS", m_nRow, a_bSet ? cell("FLAGS") + a_c : cell("FLAGS").Replace(a_c.ToString(), ""));
			}
		}
	}
}
