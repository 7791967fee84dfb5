/*
 * Builds a horizontal toolbar panel whose four controls are all bound to properties of the trend
 * viewer window: an online toggle, a mode combo box, a sampling slider and a situation text. The
 * toggle and the combo box write back to the window two-way, and the slider does so through
 * CSamplingTimeConverter. The controls also depend on each other: the combo box is enabled only
 * while the toggle is unchecked, and the slider is visible only while the combo box's second item
 * is selected. The situation text is recomputed from mode, sampling time and rm through a
 * multibinding.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>
    /// The trend viewer's toolbar: the online toggle (red while a sample has an error), the choice
    /// between the main application's online cycle and an own connection, the sampling time of
    /// the latter (a slider over the six times), and the text of the current online situation.
    /// </summary>
    internal class CTrendViewerOnlineToolBarItem : IAddOnToolBarItem
    {
        private readonly StackPanel m_panel = new StackPanel { Orientation = Orientation.Horizontal };

        public CTrendViewerOnlineToolBarItem(CTrendViewerAddOnWindow a_window)
        {
            ToggleButton online = new ToggleButton { Content = "Online", Margin = new Thickness(2) };
            // TwoWay: clicking writes isTrendViewerOnline, and a change made by the window moves
            // the toggle.
            online.SetBinding(ToggleButton.IsCheckedProperty, new Binding("isTrendViewerOnline") { Source = a_window, Mode = BindingMode.TwoWay });
            Style style = new Style(typeof(ToggleButton));
            // While hasTrendViewerOnlineError is true the caption turns red; once it is false the
            // trigger no longer applies and the foreground goes back to the style's default.
            style.Triggers.Add(new DataTrigger
            {
                Binding = new Binding("hasTrendViewerOnlineError") { Source = a_window },
                Value = true,
                Setters = { new Setter(Control.ForegroundProperty, Brushes.Red) }
            });
            online.Style = style;

            ComboBox mode = new ComboBox { Margin = new Thickness(2) };
            mode.Items.Add(new ComboBoxItem { Content = a_window.rm.getString("strOnlineWithMainApp"), Tag = TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP });
            mode.Items.Add(new ComboBoxItem { Content = a_window.rm.getString("strIndividualOnline"), Tag = TTrendViewOnlineModeType.INDIVIDUAL_ONLINE_MODE });
            mode.SetBinding(Selector.SelectedValueProperty, new Binding("onlineModeType") { Source = a_window, Mode = BindingMode.TwoWay });
            // SelectedValue is the item's Tag, so the binding exchanges TTrendViewOnlineModeType
            // values. NONE matches no item and leaves the box without a selection.
            mode.SelectedValuePath = "Tag";
            // Only while offline may the mode be changed.
            mode.SetBinding(UIElement.IsEnabledProperty, new Binding("IsChecked") { Source = online, Converter = new CNotConverter() });

            // Snapping to ticks from 0 to 5 allows only six integer positions;
            // CSamplingTimeConverter turns these into the window's samplingTime and back.
            Slider sampling = new Slider { Minimum = 0, Maximum = 5, TickFrequency = 1, IsSnapToTickEnabled = true,
                TickPlacement = TickPlacement.BottomRight, Width = 80, Margin = new Thickness(2) };
            sampling.SetBinding(RangeBase.ValueProperty, new Binding("samplingTime") { Source = a_window, Mode = BindingMode.TwoWay, Converter = new CSamplingTimeConverter() });
            // Depends on the position of the items, not on the mode value: index 1 is the second
            // item added (individual mode). Reordering the items makes the slider appear for the
            // wrong mode.
            sampling.SetBinding(UIElement.VisibilityProperty, new Binding("SelectedIndex") { Source = mode, Converter = new CIndexToVisibilityConverter() });

            TextBlock situation = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 2, 0) };
            // The converter receives the three values in this order: mode, sampling time, rm.
            MultiBinding text = new MultiBinding { Converter = new COnlineSituationToTextConverter() };
            text.Bindings.Add(new Binding("onlineModeType") { Source = a_window });
            text.Bindings.Add(new Binding("samplingTime") { Source = a_window });
            text.Bindings.Add(new Binding("rm") { Source = a_window });
            situation.SetBinding(TextBlock.TextProperty, text);

            m_panel.Children.Add(online);
            m_panel.Children.Add(mode);
            m_panel.Children.Add(sampling);
            m_panel.Children.Add(situation);
        }

        private class CNotConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Null or any non-bool counts as false and gives true, so an indeterminate toggle
                // leaves the combo box enabled.
                return !(value is bool && (bool)value);
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>The sampling time is shown for the individual mode (index 1) only.</summary>
        private class CIndexToVisibilityConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // A SelectedIndex of 0 or -1 (no selection) collapses the slider, so it takes no
                // space.
                return value is int && (int)value == 1 ? Visibility.Visible : Visibility.Collapsed;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new System.NotSupportedException();
            }
        }

        public string toolBarName
        {
            get { return "m_ctrlTrendViewerToolBar"; }
        }

        public string toolBarTitle
        {
            get { return "Trend viewer"; }
        }

        public string nextName
        {
            get { return null; }
        }

        public int nextOffset
        {
            get { return 0; }
        }

        public int order
        {
            get { return 2000; }
        }

        public FrameworkElement toolBarItem
        {
            get { return m_panel; }
        }
    }
}
