using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// The OK button of a dialog: the default button, which closes its dialog with DialogResult true
    /// after the Click handlers have run.
    /// </summary>
    public class COKButton : Button
    {
        public COKButton()
        {
            IsDefault = true;
            MinWidth = 75;
            translate();
        }

        public void translate()
        {
            Content = CWPFCommonLanguages.rm.getString("strOK");
        }

        protected override void OnClick()
        {
            base.OnClick();
            Window.GetWindow(this).DialogResult = true;
        }
    }

    /// <summary>
    /// The Cancel button of a dialog: closes it with DialogResult false (also on Escape).
    /// </summary>
    public class CCancelButton : Button
    {
        public CCancelButton()
        {
            IsCancel = true;
            MinWidth = 75;
            translate();
        }

        public void translate()
        {
            Content = CWPFCommonLanguages.rm.getString("strCancel");
        }
    }

    /// <summary>
    /// The texts of the common controls, in CommonWPFControlsLanguages.xml beside the assembly.
    /// </summary>
    public static class CWPFCommonLanguages
    {
        public static CWPFLanguageResourceManager rm { get; } = new CWPFLanguageResourceManager("CommonWPFControlsLanguages.xml");
    }

    /// <summary>
    /// Shows an exception that was caught and handled.
    /// </summary>
    public static class CHandledExceptionDlg
    {
        public static void show(System.Exception a_exception)
        {
            CMessageBox.Show(a_exception);
        }
    }
}
