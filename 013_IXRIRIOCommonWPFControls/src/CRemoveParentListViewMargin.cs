using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Wraps the content of a list view cell template and removes the margin the list view's row
    /// presenter puts around each cell, so the content fills the whole cell.
    /// </summary>
    public class CRemoveParentListViewMargin : ContentControl
    {
        public CRemoveParentListViewMargin()
        {
            Loaded += delegate
            {
                FrameworkElement parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
                if (parent != null)
                {
                    parent.Margin = new Thickness(0);
                }
            };
        }
    }
}
