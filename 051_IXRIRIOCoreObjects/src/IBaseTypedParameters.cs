namespace IXRIRIO.CoreObjects
{
	/// <summary>A numeric parameter: the step an edit moves by, in processed units, its C format ("%5.1f") and the decimals it shows.</summary>
	public interface IBaseValueParameter : IBaseParameter
	{
		double stepWidth { get; }
		string formatConversion { get; }
		int getDecimalPlaces();
	}

	/// <summary>A text parameter: its longest text in bytes and the characters it accepts.</summary>
	public interface IBaseStringParameter : IBaseParameter
	{
		int maxStringByteLength { get; }
		bool isCharInRange(char a_c);
	}

	/// <summary>The table a combo parameter takes its choices from: names and values by row.</summary>
	public interface IBaseUserTable
	{
		string[] getCurrentNameColumn(int a_nParameterID, string a_strValueColumn, string a_strNameColumn, string a_strRange);
		double getValueForIndex(int a_nParameterID, string a_strValueColumn, int a_nIndex);
		/// <summary>The icon index of each entry in table order (-1: none), or null if the table has no icons.</summary>
		int[] getAllIcons(int a_nParameterID);
	}
}
