/*
 * Holds the shared zoom factor and text rendering mode as change-notifying objects that windows
 * bind to, together with a dialog that edits both. The dialog builds its controls on Loaded from
 * the zoomFactor and textOption it was given, so both must be set before it is shown.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.CommonWPF4Controls
{
    /// <summary>The zoom of the program's windows (1 = 100 %); windows bind their scale to value.</summary>
    public class CZoomFactor : INotifyPropertyChanged
    {
        /// <summary>
        /// One shared instance, so binding to it lets every window follow the same zoom.
        /// </summary>
        public static CZoomFactor globalZoomFactor { get; } = new CZoomFactor();

        private double m_dValue = 1;
        public double value
        {
            get { return m_dValue; }
            // The change is raised even when the value stays the same.
            set { m_dValue = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("value")); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>How the program's windows render text; windows bind TextOptions.TextFormattingMode to it.</summary>
    public class CTextOption : INotifyPropertyChanged
    {
        public static CTextOption globalTextOption { get; } = new CTextOption();

        private TextFormattingMode m_mode = TextFormattingMode.Ideal;
        public TextFormattingMode textFormattingMode
        {
            get { return m_mode; }
            set { m_mode = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("textFormattingMode")); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>Sets a zoom factor (50 to 200 %) and the text rendering; the change applies at once.</summary>
    public class CZoomDlgEx : Window
    {
        public CZoomFactor zoomFactor { get; set; }
        public CTextOption textOption { get; set; }

        public CZoomDlgEx()
        {
            Title = "Zoom";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Loaded += (s, e) =>
            {
                StackPanel panel = new StackPanel { Margin = new Thickness(10) };
                // With snapping on, the zoom goes from 0.5 to 2 in 0.1 steps, and the tooltip
                // shows one decimal.
                Slider slider = new Slider { Minimum = 0.5, Maximum = 2, Width = 250, TickFrequency = 0.1, IsSnapToTickEnabled = true, AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft, AutoToolTipPrecision = 1 };
                // Slider.Value binds two way by default, so moving the slider writes
                // zoomFactor.value at once, and every bound window follows.
                slider.SetBinding(Slider.ValueProperty, new Binding("value") { Source = zoomFactor });
                CheckBox display = new CheckBox { Content = "Display", Margin = new Thickness(0, 8, 0, 0), IsChecked = textOption.textFormattingMode == TextFormattingMode.Display };
                // Unchecking the box returns to Ideal; there is no cancel, and the OK button only
                // closes the dialog.
                display.Click += (s2, e2) => textOption.textFormattingMode = display.IsChecked == true ? TextFormattingMode.Display : TextFormattingMode.Ideal;
                COKButton ok = new COKButton { HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
                panel.Children.Add(slider);
                panel.Children.Add(display);
                panel.Children.Add(ok);
                Content = panel;
            };
        }
    }
}
