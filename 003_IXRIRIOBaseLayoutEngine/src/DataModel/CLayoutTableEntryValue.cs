using System;
using System.ComponentModel;
using System.Globalization;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// The value of a layout table entry, read from its value column by parse and written back
    /// through getValueColumnText. The entry type names the value class.
    /// </summary>
    public abstract class CLayoutTableEntryValue : INotifyPropertyChanged
    {
        public abstract object entryValue { get; set; }

        public abstract void parse(string a_strValue, CLayoutTable a_parentLayoutTable);

        public virtual string getValueColumnText()
        {
            return ToString();
        }

        public override string ToString()
        {
            return entryValue == null ? "" : Convert.ToString(entryValue, CultureInfo.InvariantCulture);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
        }
    }

    /// <summary>For entries that hold no value (decorators, link controls): keeps the column's text as it is.</summary>
    public class CLayoutTableEntryDummyValue : CLayoutTableEntryValue
    {
        private string m_strText = "";

        public override object entryValue
        {
            get { return m_strText; }
            set { m_strText = (string)value ?? ""; onPropertyChanged("entryValue"); }
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            m_strText = a_strValue ?? "";
        }
    }

    /// <summary>A language text (CLString) translated with the data model's language manager.</summary>
    public class CLayoutTableEntryLStringValue : CLayoutTableEntryValue
    {
        private CLString m_value;

        public override object entryValue
        {
            get { return m_value; }
            set { m_value = (CLString)value; onPropertyChanged("entryValue"); }
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            entryValue = new CLString(a_strValue, a_parentLayoutTable.dataModel == null ? null : a_parentLayoutTable.dataModel.rm);
        }

        public override string getValueColumnText()
        {
            return m_value == null ? "" : m_value.rawValue;
        }
    }

    /// <summary>A whole number; an empty column gives 0.</summary>
    public class CLayoutTableEntryIntValue : CLayoutTableEntryValue
    {
        private int m_nValue;

        public override object entryValue
        {
            get { return m_nValue; }
            set { m_nValue = Convert.ToInt32(value, CultureInfo.InvariantCulture); onPropertyChanged("entryValue"); }
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            m_nValue = string.IsNullOrWhiteSpace(a_strValue) ? 0 : int.Parse(a_strValue.Trim(), CultureInfo.InvariantCulture);
        }
    }

    /// <summary>true/false (also 1/0); an empty column gives false.</summary>
    public class CLayoutTableEntryBoolValue : CLayoutTableEntryValue
    {
        private bool m_bValue;

        public override object entryValue
        {
            get { return m_bValue; }
            set { m_bValue = (bool)value; onPropertyChanged("entryValue"); }
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            string strValue = (a_strValue ?? "").Trim();
            m_bValue = strValue == "1" || string.Equals(strValue, "true", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// A panel's children: the name of a panel table whose entries they are, or a number N, in
    /// which case the N entries that follow the panel in its own table are its children.
    /// </summary>
    public class CLayoutTableEntryPanelValue : CLayoutTableEntryValue
    {
        private string m_strText = "";

        public override object entryValue
        {
            get { return m_strText; }
            set { m_strText = (string)value ?? ""; onPropertyChanged("entryValue"); }
        }

        public override void parse(string a_strValue, CLayoutTable a_parentLayoutTable)
        {
            m_strText = (a_strValue ?? "").Trim();
        }

        /// <summary>The number of following entries that are children, 0 if a panel table is named.</summary>
        public int childCount
        {
            get
            {
                int nCount;
                return int.TryParse(m_strText, NumberStyles.Integer, CultureInfo.InvariantCulture, out nCount) ? nCount : 0;
            }
        }

        /// <summary>Makes the value a child count (1 unless it is one already).</summary>
        public void convertToNumberValue()
        {
            if (childCount == 0)
                entryValue = "1";
        }

        /// <summary>Makes the value a panel table name (empty until one is chosen).</summary>
        public void convertToPanelValue()
        {
            if (childCount > 0)
                entryValue = "";
        }

        /// <summary>The named panel table, null if the value is a count or names no table.</summary>
        public CLayoutTable getPanelTable(CBaseLayoutEngineDataModel a_dataModel)
        {
            if (m_strText.Length == 0 || childCount > 0 || a_dataModel == null)
                return null;
            return a_dataModel.getLayoutTableFromName(m_strText);
        }
    }
}
