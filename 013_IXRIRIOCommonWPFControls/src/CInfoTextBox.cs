using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// A text box that shows an info text (textBoxInfo) in grey while it is empty, e.g. the current
    /// value or a hint of what to type.
    /// </summary>
    public class CInfoTextBox : TextBox
    {
        private readonly TextBlock m_info = new TextBlock() { Foreground = Brushes.Gray, Margin = new Thickness(2, 0, 0, 0) };
        private Brush m_background;

        public CInfoTextBox()
        {
            TextChanged += delegate { updateInfo(); };
        }

        public string textBoxInfo
        {
            get { return m_info.Text; }
            set
            {
                m_info.Text = value ?? "";
                updateInfo();
            }
        }

        private void updateInfo()
        {
            if (string.IsNullOrEmpty(Text) && m_info.Text != "")
            {
                if (!(Background is VisualBrush))
                {
                    m_background = Background;
                }
                Background = new VisualBrush(m_info) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Center };
            }
            else if (Background is VisualBrush)
            {
                Background = m_background ?? SystemColors.WindowBrush;
            }
        }
    }
}
