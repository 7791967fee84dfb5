using System.Windows.Forms;

namespace IXRIRIO.View4.LorraVia.Services
{
	/// <summary>
	/// Represents a service which produces application dialogs.
	/// </summary>
	public interface IDialogService
	{
		/// <summary>
		/// Gets a file path chosen by the user via a save file dialog.
		/// </summary>
		string GetFilePathViaSaveFileDialog(string a_lastDirectoryPath);

		/// <summary>
		/// Gets the owner window for all service modal dialogs.
		/// </summary>
		IWin32Window Owner { get; }
	}
}
