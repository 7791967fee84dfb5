using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TestDeviceAddOn
{
	/// <summary>
	/// Starter class of this AddOn.
	/// Will be instantiated by the Addon Loader and enriches TMoIP ui with specific features needed.
	/// </summary>
	public class CTestDeviceAddOn : ITV4AddOn
	{
		#region Overridden Properties of ITV4AddOn

		/// <summary>
		///   Returns your application´s windows
		/// </summary>
		public IList<IAddOnWindow> addOnWindows
		{
			// A new array is returned on each call, but it always wraps the same single window
			// instance.
			get { return new IAddOnWindow[] { m_ctrlTestDeviceWindow }; }
		}

		/// <summary>
		///   Returns your applicatopn´s menu items
		/// </summary>
		public IList<IAddOnMenuItem> addOnMenuItems
		{
			// null means this add-on contributes no menu items. The same applies to the tool bar
			// and list view members below.
			get { return null; }
		}

		/// <summary>
		///   Returns your application´s tool bar items
		/// </summary>
		public IList<IAddOnToolBarItem> addOnToolBarItems
		{
			get { return null; }
		}

		/// <summary>
		///   Returns your application´s list view columns
		/// </summary>
		public IList<IAddOnListViewColumn> addOnListViewColumns
		{
			get { return null; }
		}

		#endregion

		#region Overridden Methods of ITV4AddOn

		/// <summary>
		/// called after IDatabase is available
		/// </summary>
		/// <param name="a_database"> IDatabase </param>
		public void setDatabase(IBaseDatabase a_database)
		{
            // Only the window needs the database. This add-on keeps no reference of its own.
            m_ctrlTestDeviceWindow.setDatabase(a_database);
		}

		/// <summary>
		///   called after IDatabase is available
		/// </summary>
		/// <param name="a_strRegistryPath"> RegistryPath </param>
		public void setRegistryPath(string a_strRegistryPath)
		{
		}

		/// <summary>
		///   after all addOns finished setup
		/// </summary>
		public void startAddOn()
		{
		}

        /// <summary>
		///   after setDatabase, setRegistryPath and startAddOn all together
		/// </summary>
        public void startAddOnsCompleted()
        {
		}

		#endregion

        #region private members

        /// <summary>
        /// Created together with the add-on, so it exists before setDatabase or addOnWindows is
        /// called.
        /// </summary>
        CTestDeviceWindow m_ctrlTestDeviceWindow = new CTestDeviceWindow();

        #endregion
		}
	}
