/*
 * Presents a combo parameter's value/text pairs as a lookup table. getCurrentNameColumn filters
 * the pairs by a numeric range and returns either their values or their texts in the given order,
 * and getValueForIndex turns an entry's value string back into a number.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>A combo parameter's entries seen as its linked table of values (VALUE) and texts (NAME).</summary>
	public class CComboLinkedTable : IBaseUserTable
	{
		public const string VALUE_COLUMN = "VALUE";
		public const string NAME_COLUMN = "NAME";

		private readonly IList<KeyValuePair<string, string>> m_entries;
		private readonly int[] m_icons;

		public CComboLinkedTable(IList<KeyValuePair<string, string>> a_entries, int[] a_icons = null)
		{
			m_entries = a_entries;
			m_icons = a_icons;
		}

		public int[] getAllIcons(int a_nParameterId)
		{
			return m_icons;
		}

		public string[] getCurrentNameColumn(int a_nParameterId, string a_strValueColumn, string a_strNameColumn, string a_strRange)
		{
			// Without a two-part range such as "1..3" the bounds stay at the whole double range,
			// so every entry passes. With keys 0, 1, 2 and 5 and range "1..3", the result holds
			// the entries for 1 and 2.
			double fMin = double.MinValue, fMax = double.MaxValue;
			string[] range = (a_strRange ?? "").Split(new[] { ".." }, System.StringSplitOptions.None);
			if (range.Length == 2)
			{
				CMathHelper.tryParseDouble(range[0], out fMin);
				CMathHelper.tryParseDouble(range[1], out fMax);
			}
			return m_entries.Where(e => inRange(e.Key, fMin, fMax))
				.Select(e => a_strNameColumn == VALUE_COLUMN ? e.Key : e.Value).ToArray();
		}

		/// <summary>
		/// The index counts over all entries, not over the range-filtered array that
		/// getCurrentNameColumn returns.
		/// </summary>
		public double getValueForIndex(int a_nParameterId, string a_strValueColumn, int a_nIndex)
		{
			double d;
			CMathHelper.tryParseDouble(m_entries[a_nIndex].Key, out d);
			return d;
		}

		/// <summary>A value that is no number is always shown.</summary>
		private static bool inRange(string a_strValue, double a_fMin, double a_fMax)
		{
			double f;
			return !double.TryParse(a_strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out f) || (f >= a_fMin && f <= a_fMax);
		}
	}
}
