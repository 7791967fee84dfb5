/*
 * Gives the host a menu item under the menu named by parentMenuItemName; its header is read from
 * the window's resource strings, and clicking it calls the window's requestVisibility.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>The "Trend viewer" entry of the options menu, right after the separator: it shows the window.</summary>
    internal class CTrendViewerMenuItem : IAddOnMenuItem
    {
        private readonly MenuItem m_ctrlMenuItem = new MenuItem { Name = "m_ctrlTrendViewerMenuItem" };

        public CTrendViewerMenuItem(CTrendViewerAddOnWindow a_window)
        {
            // The header is read once, here, so it does not follow a later change of the resource
            // strings.
            m_ctrlMenuItem.Header = a_window.rm.getString("strTrendViewerWindowTitle");
            // The handler keeps a reference to the window for as long as the menu item exists.
            m_ctrlMenuItem.Click += (s, e) => a_window.requestVisibility();
        }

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
            // right after the separator (1000)
            get { return 1001; }
        }

        public FrameworkElement menuItem
        {
            get { return m_ctrlMenuItem; }
        }
    }
}
