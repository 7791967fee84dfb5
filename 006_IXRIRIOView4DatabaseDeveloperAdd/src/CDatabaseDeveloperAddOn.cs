using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.DatabaseDeveloperAddOn
{
    /// <summary>
    /// The database developer add-on: it shows the parameter info panel and hands it the database.
    /// </summary>
    public class CDatabaseDeveloperAddOn : ITV4AddOn
    {
        private readonly CParameterInfoControl m_parameterInfoControl = new CParameterInfoControl();

        public IList<IAddOnWindow> addOnWindows { get { return new IAddOnWindow[] { m_parameterInfoControl }; } }
        public IList<IAddOnMenuItem> addOnMenuItems { get { return null; } }
        public IList<IAddOnToolBarItem> addOnToolBarItems { get { return null; } }
        public IList<IAddOnListViewColumn> addOnListViewColumns { get { return null; } }

        public void setDatabase(IBaseDatabase a_database)
        {
            m_parameterInfoControl.setDatabase(a_database);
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
    }
}
