using System;
using System.IO;
using System.Windows;
using IXRIRIO.Common;
using System.Windows.Forms;

namespace IXRIRIO.View4.LorraVia.Services
{
  /// <summary> This is a dialog service class. </summary>
  public class DialogService : IDialogService
  {
    /// <summary> The TROVIS-VIEW file extension filter. </summary>
    private const string TROVIS_VIEW_FILE_EXTENSION_FILTER = "TROVIS-VIEW (.tro)|*.tro";

    /// <summary> Displays a dialog window for saving a file.<br /> Returns an empty string if dialog is cancelled without selecting a file. </summary>
    /// <param name="a_lastFullFileNamePath">Last used file path, can be null.</param>
    /// <returns> The <see cref="System.String" />. </returns>
    public string GetFilePathViaSaveFileDialog(string a_lastFullFileNamePath)
    {
      // An empty initial file name is used when the last path has no extension.
      SaveFileDialog l_saveFileDialog =
        new SaveFileDialog()
        {
          AddExtension = true,
          FileName = Path.HasExtension(a_lastFullFileNamePath) ? Path.GetFileName(a_lastFullFileNamePath) : string.Empty,
          Filter = TROVIS_VIEW_FILE_EXTENSION_FILTER,
          InitialDirectory = Path.GetDirectoryName(a_lastFullFileNamePath),
          RestoreDirectory = true
        };
      // Both cancelling and closing the dialog return an empty string, never null.
      if (l_saveFileDialog.ShowDialog(Owner) != DialogResult.OK)
      {
        return string.Empty;
      }
      return l_saveFileDialog.FileName;
    }

    /// <summary> Gets the owner of the dialog. </summary>
    /// <value> The owner. </value>
    public IWin32Window Owner { get; internal set; }
  }
}
