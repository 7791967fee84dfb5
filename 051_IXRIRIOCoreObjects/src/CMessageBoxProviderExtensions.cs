namespace IXRIRIO.CoreObjects
{
	/// <summary>The short form of IMessageBoxProvider.Show that callers use: text, caption, buttons and icon, no description, the first button default.</summary>
	public static class CMessageBoxProviderExtensions
	{
		public static ProviderMessageBoxResultEx Show(this IMessageBoxProvider a_provider, string a_strText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon)
		{
			return a_provider.Show(a_strText, "", a_strCaption, a_buttons, a_icon, ProviderMessageBoxDefaultButton.Button1);
		}
	}
}
