using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// A text that turns into a text box while IsInEditMode is set: Enter or leaving the box
    /// takes the new text, Escape keeps the old one; both leave edit mode and raise the bubbling
    /// event endEdit. The command renameCommand (F2) is the one a window binds to start renaming.
    /// </summary>
    public class CEditableTextBlock : ContentControl
    {
        public static readonly RoutedCommand renameCommand = new RoutedCommand("rename", typeof(CEditableTextBlock), new InputGestureCollection { new KeyGesture(Key.F2) });
        public static readonly RoutedEvent endEditEvent = EventManager.RegisterRoutedEvent("endEdit", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CEditableTextBlock));

        public static void AddendEditHandler(DependencyObject a_element, RoutedEventHandler a_handler)
        {
            ((UIElement)a_element).AddHandler(endEditEvent, a_handler);
        }

        public static void RemoveendEditHandler(DependencyObject a_element, RoutedEventHandler a_handler)
        {
            ((UIElement)a_element).RemoveHandler(endEditEvent, a_handler);
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string),
            typeof(CEditableTextBlock), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof(bool),
            typeof(CEditableTextBlock), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((CEditableTextBlock)d).showMode()));

        private readonly TextBlock m_textBlock = new TextBlock();
        private readonly TextBox m_textBox = new TextBox { MinWidth = 40 };

        public CEditableTextBlock()
        {
            m_textBlock.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });
            m_textBox.KeyDown += textBox_KeyDown;
            m_textBox.LostKeyboardFocus += (s, e) => leaveEditMode(true);
            showMode();
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        private void showMode()
        {
            if (IsInEditMode)
            {
                m_textBox.Text = Text;
                Content = m_textBox;
                m_textBox.Dispatcher.BeginInvoke(new System.Action(() => { m_textBox.Focus(); m_textBox.SelectAll(); }));
            }
            else
                Content = m_textBlock;
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                leaveEditMode(e.Key == Key.Enter);
                e.Handled = true;
            }
        }

        private void leaveEditMode(bool a_bTakeText)
        {
            if (!IsInEditMode)
                return;
            if (a_bTakeText)
                Text = m_textBox.Text;
            IsInEditMode = false;
            RaiseEvent(new RoutedEventArgs(endEditEvent, this));
        }
    }
}
