using System;
using System.Text.RegularExpressions;

namespace IXRIRIO.CoreObjects
{
	/// <summary>A numeric parameter: its C format ("%5.1f") and the decimals it shows.</summary>
	public interface IBaseValueParameter : IBaseParameter
	{
		string formatConversion { get; }
		int getDecimalPlaces();
	}

	/// <summary>A text parameter.</summary>
	public interface IBaseStringParameter : IBaseParameter
	{
	}

	/// <summary>The table that lists a combo parameter's values and texts.</summary>
	public interface IBaseLinkedTable
	{
		/// <summary>The texts of the parameter's entries whose values lie in the range ("min..max"), in table order.</summary>
		string[] getCurrentNameColumn(int a_nParameterId, string a_strValueColumn, string a_strNameColumn, string a_strRange);
	}

	/// <summary>C printf formats of the module files as .NET number formats.</summary>
	public static class CAnsiCFormatter
	{
		private static readonly Regex s_format = new Regex(@"%[-+ #0]*\d*(?:\.(\d+))?[lh]?([dioxXuefgEG])");

		/// <summary>
		/// "%5.1f" gives "0.0", "%d" and "%3.0f" give "0", "%e" gives "0.000000E+000"; a text
		/// without '%' is taken as a .NET format already and given back as it is; else "".
		/// </summary>
		public static string getNETFormatString(string a_strCFormat)
		{
			if (a_strCFormat != null && a_strCFormat.IndexOf('%') < 0)
				return a_strCFormat;
			Match match = s_format.Match(a_strCFormat ?? "");
			if (!match.Success)
				return "";
			char cType = match.Groups[2].Value[0];
			int nDecimals = match.Groups[1].Success ? int.Parse(match.Groups[1].Value) : ("fFeEgG".IndexOf(cType) >= 0 ? 6 : 0);
			string strDecimals = nDecimals > 0 ? "." + new string('0', nDecimals) : "";
			if (cType == 'e' || cType == 'E')
				return "0" + strDecimals + "E+000";
			if (cType == 'g' || cType == 'G')
				return "0." + new string('#', Math.Max(nDecimals, 1));
			return "0" + strDecimals;
		}
	}

	/// <summary>The shorter forms of IMessageBoxProvider.Show.</summary>
	public static class CMessageBoxProviderExtention
	{
		public static ProviderMessageBoxResultEx Show(this IMessageBoxProvider a_provider, Exception a_exception)
		{
			return a_provider.Show(a_exception.Message, "", a_exception.GetType().Name, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
		}

		// The parameter names are those the callers name (applicationTitle:, buttons:, icon:).
		public static ProviderMessageBoxResultEx Show(this IMessageBoxProvider a_provider, string a_strText, string a_strDescText, string applicationTitle, ProviderMessageBoxButtons buttons, ProviderMessageBoxIcon icon)
		{
			return a_provider.Show(a_strText, a_strDescText, applicationTitle, buttons, icon, ProviderMessageBoxDefaultButton.Button1);
		}

		public static ProviderMessageBoxResultEx Show(this IMessageBoxProvider a_provider, string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons)
		{
			return a_provider.Show(a_strText, "", a_strCaption, a_buttons, ProviderMessageBoxIcon.None, ProviderMessageBoxDefaultButton.Button1);
		}

		public static ProviderMessageBoxResultEx Show(this IMessageBoxProvider a_provider, string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon)
		{
			return a_provider.Show(a_strText, "", a_strCaption, a_buttons, a_icon, ProviderMessageBoxDefaultButton.Button1);
		}

		public static ProviderMessageBoxResultEx Show(this IMessageBoxProvider a_provider, string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
		{
			return a_provider.Show(a_strText, "", a_strCaption, a_buttons, a_icon, a_defaultButton);
		}
	}
}
