using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// The text box of toolbars and info panels (search box, id entry); its texts come from the
    /// language files through its name.
    /// </summary>
    public class CInfoTextBox : TextBox
    {
    }
}
