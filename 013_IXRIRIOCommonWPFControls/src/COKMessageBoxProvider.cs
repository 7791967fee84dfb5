using System;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CommonWPFControls
{
	/// <summary>
	/// A message box provider for runs without prompts: shows nothing, answers each box with its affirmative
	/// button (OK, or Yes) and collects the texts of the error boxes.
	/// </summary>
	public class COKMessageBoxProvider : IMessageBoxProvider
	{
		public bool hasError { get; private set; }
		public string errorMessage { get; private set; } = "";

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
		{
			if (a_icon == ProviderMessageBoxIcon.Error)
			{
				hasError = true;
				errorMessage += (errorMessage.Length > 0 ? Environment.NewLine : "") + a_strText + (string.IsNullOrEmpty(a_strDescText) ? "" : " " + a_strDescText);
			}
			return a_buttons == ProviderMessageBoxButtons.YesNo || a_buttons == ProviderMessageBoxButtons.YesNoCancel ? ProviderMessageBoxResultEx.Yes : ProviderMessageBoxResultEx.OK;
		}
	}
}
