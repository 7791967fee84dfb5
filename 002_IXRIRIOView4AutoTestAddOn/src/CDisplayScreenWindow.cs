/*
 * Builds the comparison dialog entirely in code. The device screen is shown unscaled above a
 * right-aligned row holding OK and X, and the window sizes itself to that content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXRIRIO.View4.AutoTestAddOn
{
    /// <summary>
    /// Shows the device screen that differs from the saved one; the user accepts it (DialogResult
    /// true, it becomes the expected screen) or rejects it (false, the test fails).
    /// </summary>
    public class CDisplayScreenWindow : Window
    {
        public CDisplayScreenWindow(WriteableBitmap a_screen)
        {
            Title = "Display";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // IsDefault lets Enter press OK, and IsCancel lets Esc close the dialog with
            // DialogResult false.
            Button acceptButton = new Button { Content = "OK", IsDefault = true, Margin = new Thickness(4), Padding = new Thickness(12, 2, 12, 2) };
            Button rejectButton = new Button { Content = "X", IsCancel = true, Margin = new Thickness(4), Padding = new Thickness(12, 2, 12, 2) };
            acceptButton.Click += delegate { DialogResult = true; };
            rejectButton.Click += delegate { DialogResult = false; };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(acceptButton);
            buttons.Children.Add(rejectButton);
            // The button row is docked to the bottom and added first, so the image, added last,
            // fills the remaining space.
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel panel = new DockPanel();
            panel.Children.Add(buttons);
            Image image = new Image { Source = a_screen, Stretch = Stretch.None, Margin = new Thickness(4) };
            // Stretch.None and nearest-neighbour scaling keep the pixels 1:1 and unsmoothed, so
            // the differing pixels stay exact.
            RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.NearestNeighbor);
            panel.Children.Add(image);
            Content = panel;
        }
    }
}
