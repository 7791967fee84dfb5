using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4
{
	/// <summary>
	/// The message boxes the database and the add-ons ask for (IMessageBoxProvider), shown as CMessageBox.
	/// </summary>
	public class CView4MessageBoxProvider : IMessageBoxProvider
	{
		/// <summary>
		/// Indexed by (int)a_icon, so these must stay in the order of ProviderMessageBoxIcon's
		/// values 0..4; any other value throws IndexOutOfRangeException.
		/// </summary>
		private static readonly MessageBoxIcon[] s_icons = { MessageBoxIcon.None, MessageBoxIcon.Error, MessageBoxIcon.Information, MessageBoxIcon.Question, MessageBoxIcon.Warning };

		public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
		{
			string[] buttons;
			// results[i] is what button i returns; the result is 1-based. For YesNoCancel the
			// second button gives 2, so results[1], NO. Both arrays need the same length and
			// order.
			ProviderMessageBoxResultEx[] results;
			switch (a_buttons)
			{
				case ProviderMessageBoxButtons.OKCancel:
					buttons = new[] { "OK", "Cancel" };
					results = new[] { ProviderMessageBoxResultEx.OK, ProviderMessageBoxResultEx.CANCEL };
					break;
				case ProviderMessageBoxButtons.YesNo:
					buttons = new[] { "Yes", "No" };
					results = new[] { ProviderMessageBoxResultEx.Yes, ProviderMessageBoxResultEx.NO };
					break;
				case ProviderMessageBoxButtons.YesNoCancel:
					buttons = new[] { "Yes", "No", "Cancel" };
					results = new[] { ProviderMessageBoxResultEx.Yes, ProviderMessageBoxResultEx.NO, ProviderMessageBoxResultEx.CANCEL };
					break;
				default:
					buttons = new[] { "OK" };
					results = new[] { ProviderMessageBoxResultEx.OK };
					break;
			}
			// The default button is passed by number, so both enums must match numerically.
			MessageBoxResultEx result = CMessageBox.Show(a_strText, a_strDescText, a_strCaption, buttons, s_icons[(int)a_icon],
			                                             (MessageBoxDefaultButton)(int)a_defaultButton, System.Windows.Application.Current.MainWindow);
			// closing the box without a button is its last button (Cancel, or No, or OK)
			return result == MessageBoxResultEx.None ? results[results.Length - 1] : results[(int)result - 1];
		}
	}
}
