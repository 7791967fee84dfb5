using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>
    /// Trend viewer with online.
    /// </summary>
    public class CTrendViewerAddOn : ITV4AddOn
    {
        /// <summary>
        /// Trend viewer window.
        /// </summary>
        private CTrendViewerAddOnWindow m_ctrlTrendViewerWindow;

        /// <summary>
        /// Trend viewer tool bar item.
        /// </summary>
        private CTrendViewerOnlineToolBarItem m_ctrlTrendViewerOnlineToolBarItem;

        /// <summary>
        /// Trend viewer menu item.
        /// </summary>
        private CTrendViewerMenuItem m_ctrlTrendViewerMenuItem;

        /// <summary>
        /// Separator menu item.
        /// </summary>
        private CSeparatorMenuItem m_ctrlSeparatorMenuItem;

        /// <summary>
        /// Gets add-on windows.
        /// </summary>
        public IList<IAddOnWindow> addOnWindows
        {
            // A new array is built on each call, but it always holds the same single window
            // instance.
            get
            {
                return new IAddOnWindow[] { m_ctrlTrendViewerWindow };
            }
        }

        /// <summary>
        /// Gets menu items.
        /// </summary>
        public IList<IAddOnMenuItem> addOnMenuItems
        {
            get
            {
                // The separator comes before the trend viewer menu item in the returned order.
                return new IAddOnMenuItem[] { m_ctrlSeparatorMenuItem, m_ctrlTrendViewerMenuItem};
            }
        }

        /// <summary>
        /// Gets tool bar items.
        /// </summary>
        public IList<IAddOnToolBarItem> addOnToolBarItems
        {
            get
            {
                return new IAddOnToolBarItem[] { m_ctrlTrendViewerOnlineToolBarItem };
            }
        }

        /// <summary>
        /// Gets list view columns.
        /// </summary>
        public IList<IAddOnListViewColumn> addOnListViewColumns
        {
            get
            {
                // This returns null, not an empty list, so callers must handle null.
                return null;
            }
        }

        /// <summary>
        /// Sets database.
        /// </summary>
        /// <param name="a_database">Database.</param>
        public void setDatabase(IBaseDatabase a_database)
        {
            // The window is created in the constructor, so it is never null here. The database is
            // only passed on, not kept by the add-on.
            m_ctrlTrendViewerWindow.setDatabase(a_database);
        }

        /// <summary>
        /// Sets registry path.
        /// </summary>
        /// <param name="a_strRegistryPath">Registry path.</param>
        public void setRegistryPath(string a_strRegistryPath)
        {
        }

        /// <summary>
        /// Starts add-on operation.
        /// </summary>
        public void startAddOn()
        {
        }

        /// <summary>
        /// Signals that all add-ons were started.
        /// </summary>
        public void startAddOnsCompleted()
        {
        }
        

        /// <summary>
        /// Constructor.
        /// </summary>
        public CTrendViewerAddOn()
        {
            // The window must be created first, because the tool bar item and the menu item both
            // take it, so all three share one window.
            m_ctrlTrendViewerWindow = new CTrendViewerAddOnWindow();
            m_ctrlTrendViewerOnlineToolBarItem = new CTrendViewerOnlineToolBarItem(m_ctrlTrendViewerWindow);
            m_ctrlTrendViewerMenuItem = new CTrendViewerMenuItem(m_ctrlTrendViewerWindow);
            m_ctrlSeparatorMenuItem = new CSeparatorMenuItem();
        }

       
    }
}
