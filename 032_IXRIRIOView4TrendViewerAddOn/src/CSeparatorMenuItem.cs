/*
 * Supplies one WPF Separator as an add-on menu entry under the parent item named
 * m_ctrlOptionMenuItem, with fixed order 1000, no next item name and zero offset.
 */
using IXRIRIO.TV4Interfaces;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    class CSeparatorMenuItem : IAddOnMenuItem
    {
        public string parentMenuItemName
        {
            get { return "m_ctrlOptionMenuItem"; }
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
            get { return 1000; }
        }
        public FrameworkElement menuItem
        {
            // Every call returns the same Separator, because the field is set once when the
            // instance is created.
            get { return m_separator; }
        }
        private Separator m_separator =
        new Separator
        {
            Name = "m_ctrlTrendViewerSeperatorMenuItem"
        };
    }
}
