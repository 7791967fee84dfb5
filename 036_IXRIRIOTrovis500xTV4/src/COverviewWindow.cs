using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.Trovis500x_TV4
{
    // ==========================================================
    // COverviewWindow
    // ==========================================================
    /// <summary>
    /// Shows a COverviewWindowViewModel (its DataContext): the list of the media parameters, OK confirms them
    /// (dialog result true), Cancel leaves through the view model.
    /// </summary>
    public class COverviewWindow : Window
    {
        public COverviewWindow(IApplicationInfo a_applicationInfo)
        {
            Title = a_applicationInfo.applicationTitle;
            Width = 480;
            Height = 600;
            GridView columns = new GridView();
            foreach (string strColumn in new[] { "name", "Value", "unit" })
            {
                columns.Columns.Add(new GridViewColumn { Header = strColumn, DisplayMemberBinding = new Binding(strColumn) });
            }
            ListView list = new ListView { View = columns };
            list.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("items"));
            Button ok = new Button { Content = "OK", IsDefault = true, Width = 80, Margin = new Thickness(4) };
            ok.Click += (s, e) => DialogResult = true;
            Button cancel = new Button { Content = "Cancel", Width = 80, Margin = new Thickness(4) };
            cancel.Click += (s, e) => ((COverviewWindowViewModel)DataContext).close();
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(list);
            Content = panel;
        }
    }
}
