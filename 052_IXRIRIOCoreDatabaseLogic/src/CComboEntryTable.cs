using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>The entries of a combo parameter as a table: names and values by row (CComboParameter.getLinkedTable).</summary>
	public class CComboEntryTable : IBaseUserTable
	{
		public const string VALUE_COLUMN = "VALUE";
		public const string NAME_COLUMN = "NAME";
		private readonly IList<KeyValuePair<string, string>> m_entries;

		public CComboEntryTable(IList<KeyValuePair<string, string>> a_entries)
		{
			m_entries = a_entries;
		}

		public string[] getCurrentNameColumn(int a_nParameterID, string a_strValueColumn, string a_strNameColumn, string a_strRange)
		{
			return m_entries.Select(e => e.Value).ToArray();
		}

		public double getValueForIndex(int a_nParameterID, string a_strValueColumn, int a_nIndex)
		{
			double d;
			CMathHelper.tryParseDouble(m_entries[a_nIndex].Key, out d);
			return d;
		}
	}
}
