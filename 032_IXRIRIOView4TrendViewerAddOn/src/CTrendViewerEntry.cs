using System.ComponentModel;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>
    /// One row of a trend's legend list: the legend item of its curve, the parameter's current
    /// value and unit. Value and unit are read from the parameter and cached; their change events
    /// are fired in batches by fireEventsOfCachedProperties. An entry without tree node (a curve
    /// loaded from a .log file) has a fixed unit and no value.
    /// </summary>
    internal class CTrendViewerEntry : INotifyPropertyChanged
    {
        private string m_strValue = "";
        private string m_strUnit = "";

        public event PropertyChangedEventHandler PropertyChanged;

        public IBaseTreeNode treeNode { get; set; }

        public object legendItem { get; set; }

        public string value
        {
            get { return m_strValue; }
        }

        public string unit
        {
            get { return treeNode == null ? m_strUnit : treeNode.treeItemParameter.unit ?? ""; }
            set { m_strUnit = value; }
        }

        /// <summary>Fires the change events of value and unit where they changed since the last call.</summary>
        public void fireEventsOfCachedProperties(out bool a_bYAxesChanged)
        {
            a_bYAxesChanged = false;
            if (treeNode == null)
                return;
            IBaseParameter parameter = treeNode.treeItemParameter;
            string strValue = string.IsNullOrEmpty(parameter.errorMessage) ? parameter.getProcessed() : "---";
            if (strValue != m_strValue)
            {
                m_strValue = strValue;
                onPropertyChanged("value");
            }
            string strUnit = unit;
            if (strUnit != m_strUnit)
            {
                m_strUnit = strUnit;
                a_bYAxesChanged = true;
                onPropertyChanged("unit");
            }
        }

        private void onPropertyChanged(string a_strName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(a_strName));
        }
    }
}
