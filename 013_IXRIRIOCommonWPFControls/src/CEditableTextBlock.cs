using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// A text that can be renamed in place: in edit mode it shows a text box; Return or leaving the
    /// box takes the new text into the "text" property (two-way), Escape keeps the old one. Either
    /// way the bubbling event endEdit is raised.
    /// </summary>
    public class CEditableTextBlock : ContentControl
    {
        /// <summary>The command that starts renaming (F2); the window decides in its binding what is renamed.</summary>
        public static readonly RoutedCommand renameCommand = new RoutedCommand("rename", typeof(CEditableTextBlock), new InputGestureCollection { new KeyGesture(Key.F2) });

        public static readonly RoutedEvent endEditEvent = EventManager.RegisterRoutedEvent("endEdit", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CEditableTextBlock));

        public static readonly DependencyProperty textProperty = DependencyProperty.Register("text", typeof(string), typeof(CEditableTextBlock),
            new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((CEditableTextBlock)d).m_textBlock.Text = (string)e.NewValue));

        private readonly TextBlock m_textBlock = new TextBlock();
        private readonly TextBox m_textBox = new TextBox { MinWidth = 60 };
        private bool m_bInEditMode;

        public CEditableTextBlock()
        {
            Content = m_textBlock;
            m_textBox.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Return || e.Key == Key.Escape)
                {
                    endEdit(e.Key == Key.Return);
                    e.Handled = true;
                }
            };
            m_textBox.LostKeyboardFocus += (sender, e) => endEdit(true);
        }

        public static void AddendEditHandler(DependencyObject a_element, RoutedEventHandler a_handler)
        {
            ((UIElement)a_element).AddHandler(endEditEvent, a_handler);
        }

        public static void RemoveendEditHandler(DependencyObject a_element, RoutedEventHandler a_handler)
        {
            ((UIElement)a_element).RemoveHandler(endEditEvent, a_handler);
        }

        public string text
        {
            get { return (string)GetValue(textProperty); }
            set { SetValue(textProperty, value); }
        }

        public bool isInEditMode
        {
            get { return m_bInEditMode; }
            set
            {
                if (value == m_bInEditMode)
                    return;
                if (!value)
                {
                    endEdit(true);
                    return;
                }
                m_bInEditMode = true;
                m_textBox.Text = text;
                Content = m_textBox;
                Dispatcher.BeginInvoke(new System.Action(() => { m_textBox.Focus(); m_textBox.SelectAll(); }));
            }
        }

        private void endEdit(bool a_bTakeText)
        {
            if (!m_bInEditMode)
                return;
            m_bInEditMode = false;
            if (a_bTakeText)
                text = m_textBox.Text;
            Content = m_textBlock;
            RaiseEvent(new RoutedEventArgs(endEditEvent, this));
        }
    }
}
