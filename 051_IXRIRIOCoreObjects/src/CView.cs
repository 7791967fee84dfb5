using System;

namespace IXRIRIO.CoreObjects
{
	/// <summary>Conversions of the texts that module files give for view settings.</summary>
	public static class CView
	{
		/// <summary>
		/// The enum value of a text of member names joined by '|' (or ','), e.g. "ShowGridX|increasing";
		/// an empty text is 0. An unknown name throws ArgumentException.
		/// </summary>
		public static object convertEnum(Type a_enumType, string a_strValue)
		{
			long lValue = 0;
			foreach (string strName in (a_strValue ?? "").Split(new[] { '|', ',' }, StringSplitOptions.RemoveEmptyEntries))
				lValue |= Convert.ToInt64(Enum.Parse(a_enumType, strName.Trim(), true));
			return Enum.ToObject(a_enumType, lValue);
		}
	}
}
