using System;

namespace IXRIRIO.CoreObjects
{
	/// <summary>The form of IMessageBoxProvider.Show with the callers' own button texts.</summary>
	public static class CMessageBoxButtonTexts
	{
		/// <summary>
		/// The provider shows its standard buttons: the first text stands on OK, a second on Cancel. Answers BTN1
		/// or BTN2 for the button chosen (closing the box is Cancel).
		/// </summary>
		public static ProviderMessageBoxResultEx Show(this IMessageBoxProvider a_provider, string a_strText, string a_strDescText, string a_strCaption, string[] a_buttonTexts, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
		{
			ProviderMessageBoxResultEx result = a_provider.Show(a_strText, a_strDescText, a_strCaption, a_buttonTexts.Length > 1 ? ProviderMessageBoxButtons.OKCancel : ProviderMessageBoxButtons.OK, a_icon, a_defaultButton);
			return result == ProviderMessageBoxResultEx.OK || result == ProviderMessageBoxResultEx.Yes ? ProviderMessageBoxResultEx.BTN1 : ProviderMessageBoxResultEx.BTN2;
		}
	}
}
