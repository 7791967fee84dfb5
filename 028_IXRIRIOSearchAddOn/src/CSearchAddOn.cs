/*
 * Adds search to the host as two toolbar items, a text box and a button, and exposes no windows,
 * menu items or list columns. setDatabase passes the database to both items, which take their
 * language and host services from it.
 */
using System.Collections.Generic;

using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.SearchAddOn
{
    public class CSearchAddOn : ITV4AddOn
    {
        CSearchAddOnTextToolbarItem m_toolbarTextItem = new CSearchAddOnTextToolbarItem();
        CSearchAddOnButtonToolbarItem m_toolbarButtonItem = new CSearchAddOnButtonToolbarItem();

        public CSearchAddOn()
        {
            // The text item needs the button to enable or disable it and to handle its clicks; the
            // text box's Initialized handler uses this reference.
            m_toolbarTextItem.searchAddOnButton = m_toolbarButtonItem;
        }

		#region ITV4AddOn Members

		public IList<IAddOnWindow> addOnWindows
		{
			get
			{
				return new IAddOnWindow[] { };
			}
		}

		public IList<IAddOnMenuItem> addOnMenuItems
		{
			get
			{
				return new IAddOnMenuItem[] { };
			}
		}

		public IList<IAddOnToolBarItem> addOnToolBarItems
		{
			get
			{
				// Both items report the same toolBarName; their order values are 100 for the text
				// box and 101 for the button.
				return new IAddOnToolBarItem[] { m_toolbarButtonItem, m_toolbarTextItem };
			}
		}

		public IList<IAddOnListViewColumn> addOnListViewColumns
		{
			get
			{
                return null;
			}
		}

        public void setDatabase(IBaseDatabase a_database)
        {
            m_toolbarTextItem.setDatabase(a_database);
            m_toolbarButtonItem.setDatabase(a_database);
        }

        public void setRegistryPath(string a_strRegistryPath)
        {
        }

        public void startAddOn()
        {
        }

        public void startAddOnsCompleted()
        {
        }
		#endregion
	}
}
