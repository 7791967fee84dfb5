using System.Globalization;

namespace IXRIRIO.CoreObjects
{
	/// <summary>Number parsing that accepts the invariant format only, so module files read the same on every culture.</summary>
	public static class CMathHelper
	{
		public static bool tryParseInt(string a_str, out int a_nValue)
		{
			return int.TryParse(a_str, NumberStyles.Integer, CultureInfo.InvariantCulture, out a_nValue);
		}

		public static bool tryParseDouble(string a_str, out double a_fValue)
		{
			return double.TryParse(a_str, NumberStyles.Float, CultureInfo.InvariantCulture, out a_fValue);
		}
	}
}
