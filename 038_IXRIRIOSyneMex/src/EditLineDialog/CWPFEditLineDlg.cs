using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.SyneMex.EditLineDialog
{
    /// <summary>
    /// The window around the characteristic editor. The two texts name the X and Y columns of the
    /// point table; OK closes only when the points keep the editor's rules.
    /// </summary>
    public class CWPFEditLineDlg : Window
    {
        private readonly TextBlock m_error = new TextBlock { Foreground = Brushes.Red, TextWrapping = TextWrapping.Wrap };

        public CWPFEditLineDlg(IApplicationInfo a_info, string a_strXParameter, string a_strYParameter)
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            editLineUserControl = new CEditLineUserControl();
            editLineUserControl.setColumnHeaders(a_strXParameter, a_strYParameter);
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(editLineUserControl);
            panel.Children.Add(m_error);
            panel.Children.Add(CEditTimeSpanWPFDlg.okCancel(this, accept));
            Content = panel;
        }

        public CEditLineUserControl editLineUserControl { get; private set; }

        private bool accept()
        {
            string strError = editLineUserControl.validate();
            m_error.Text = strError ?? "";
            return strError == null;
        }
    }
}
