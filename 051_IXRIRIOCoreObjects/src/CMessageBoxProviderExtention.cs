using System;

namespace IXRIRIO.CoreObjects
{
	/// <summary>
	/// The shorter forms of IMessageBoxProvider.Show that add-ons call; each shows the one message box
	/// of the host's provider.
	/// </summary>
	public static class CMessageBoxProviderExtention
	{
		public static ProviderMessageBoxResultEx Show(this IMessageBoxProvider a_provider, string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
		{
			return a_provider.Show(a_strText, "", a_strCaption, a_buttons, a_icon, a_defaultButton);
		}

		public static ProviderMessageBoxResultEx Show(this IMessageBoxProvider a_provider, Exception a_exception)
		{
			return a_provider.Show(a_exception.Message, a_exception.ToString(), a_exception.GetType().Name, ProviderMessageBoxButtons.OK, ProviderMessageBoxIcon.Error, ProviderMessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// A choice among two or three named buttons (e.g. Save, Don't save, Cancel): the answers are Yes, No
		/// and Cancel in the order of the names; the names themselves are listed in the description.
		/// </summary>
		public static ProviderMessageBoxResultEx Show(this IMessageBoxProvider a_provider, string a_strText, string a_strDescText, string a_strCaption, string[] a_strButtons, ProviderMessageBoxIcon a_icon)
		{
			ProviderMessageBoxButtons buttons = a_strButtons.Length >= 3 ? ProviderMessageBoxButtons.YesNoCancel : ProviderMessageBoxButtons.YesNo;
			return a_provider.Show(a_strText, a_strDescText + Environment.NewLine + "(" + string.Join(" / ", a_strButtons) + ")", a_strCaption, buttons, a_icon, ProviderMessageBoxDefaultButton.Button1);
		}
	}
}
