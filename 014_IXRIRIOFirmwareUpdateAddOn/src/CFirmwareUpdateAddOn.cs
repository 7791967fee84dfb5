/*
 * Adds the firmware update wizard to the host as a single menu entry under the device menu. The
 * host hands in the database through setDatabase. Each click switches the add-on's texts to the
 * database's language and opens a new modal CFirmwareUpdateWindow owned by the main window. The
 * add-on offers no windows, toolbar items or list columns, and the other start calls do nothing.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.FirmwareUpdateAddOn
{
	/// <summary>
	/// Starter class of the firmware update add-on: a menu entry under the device menu opens the firmware update
	/// wizard (CFirmwareUpdateWindow) for the open module.
	/// </summary>
	public class CFirmwareUpdateAddOn : ITV4AddOn, IAddOnMenuItem
	{
		private IBaseDatabase m_database = null;
		private CWPFLanguageResourceManager m_rm = new CWPFLanguageResourceManager(@"FirmwareUpdateAddOnLanguages.xml");
		private MenuItem m_ctrlMenuItem = new MenuItem();

		public CFirmwareUpdateAddOn()
		{
			m_ctrlMenuItem.Header = m_rm.getString(@"strMenuItem");
			m_ctrlMenuItem.Click += delegate
			{
				// The language is read on each click, so a language change after loading is picked
				// up. setDatabase must have been called before the first click.
				m_rm.setLanguage(m_database.language);
				new CFirmwareUpdateWindow(m_rm, m_database) { Owner = Application.Current.MainWindow }.ShowDialog();
			};
		}

		public IList<IAddOnWindow> addOnWindows { get { return null; } }
		/// <summary>
		/// The add-on serves as its own menu item, which menuItem below exposes.
		/// </summary>
		public IList<IAddOnMenuItem> addOnMenuItems { get { return new IAddOnMenuItem[] { this }; } }
		public IList<IAddOnToolBarItem> addOnToolBarItems { get { return null; } }
		public IList<IAddOnListViewColumn> addOnListViewColumns { get { return null; } }

		public void setDatabase(IBaseDatabase a_database)
		{
			m_database = a_database;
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

		/// <summary>
		/// The host reads these values to place the item under its menu item of this name.
		/// </summary>
		public string parentMenuItemName { get { return @"m_ctrlDeviceMenuItem"; } }
		public string nextName { get { return null; } }
		public int nextOffset { get { return 0; } }
		public int order { get { return 5100; } }
		public FrameworkElement menuItem { get { return m_ctrlMenuItem; } }
	}
}
