using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// A list view whose context menu acts on the item clicked: a right click on an item that is
    /// not selected selects it alone before the menu opens.
    /// </summary>
    public class CCMCListView : ListView
    {
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseRightButtonDown(e);
            DependencyObject element = e.OriginalSource as DependencyObject;
            while (element != null && !(element is ListViewItem))
                element = element is Visual ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            ListViewItem item = element as ListViewItem;
            if (item != null && !item.IsSelected)
            {
                SelectedItems.Clear();
                item.IsSelected = true;
            }
        }
    }
}
