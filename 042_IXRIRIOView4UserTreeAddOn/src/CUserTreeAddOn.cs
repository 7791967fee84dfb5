using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.UserTreeAddOn
{
    /// <summary>
    /// our user tree add on class
    /// </summary>
    public class CUserTreeAddOn : ITV4AddOn
    {
        /// <summary>
        /// our user tree control
        /// </summary>
        private CUserTreeControl m_treeControl = new CUserTreeControl();
        /// <summary>
        /// our constructor
        /// </summary>
        public CUserTreeAddOn()
            : base()
        {
        }
        #region ITV4AddOn Members
        /// <summary>
        /// our add on windows
        /// </summary>
        public System.Collections.Generic.IList<IXRIRIO.TV4Interfaces.IAddOnWindow> addOnWindows
        {
            // The tree control is the only window this add-on supplies; each read builds a new
            // array, but it always holds the same control instance.
            get { return new IAddOnWindow[] { m_treeControl }; }
        }
        /// <summary>
        /// our add on menu items
        /// </summary>
        public System.Collections.Generic.IList<IXRIRIO.TV4Interfaces.IAddOnMenuItem> addOnMenuItems
        {
            // Null here means the add-on supplies no menu items.
            get { return null; }
        }
        /// <summary>
        /// our add on toolbar items
        /// </summary>
        public System.Collections.Generic.IList<IXRIRIO.TV4Interfaces.IAddOnToolBarItem> addOnToolBarItems
        {
            // Null here means no toolbar items are supplied.
            get { return null; }
        }
        /// <summary>
        /// our list view columns
        /// </summary>
        public System.Collections.Generic.IList<IAddOnListViewColumn> addOnListViewColumns
        {
            // Null here means no list view columns are supplied.
            get { return null; }
        }
        /// <summary>
        /// this function sets our database
        /// </summary>
        /// <param name="a_database">our database</param>
        public void setDatabase(IBaseDatabase a_database)
        {
            // The tree control exists from construction, so the database is passed straight on to
            // it.
            m_treeControl.setDatabase(a_database);
        }
        /// <summary>
        /// this function sets our registry path
        /// </summary>
        /// <param name="a_strRegistryPath">oru registry path</param>
        public void setRegistryPath(string a_strRegistryPath)
        {
        }
        /// <summary>
        /// this function starts our add on
        /// </summary>
        public void startAddOn()
        {
        }
        /// <summary>
        /// this function is called when all add ons have been started
        /// </summary>
        public void startAddOnsCompleted()
        {
        }
        #endregion
    }
}
