using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// A table of layout entries, read from a dataset table: column ID (the entry id), a type
    /// column and a value column (their names given by the derived table), an optional Condition
    /// column and one column per property type (empty: not set). A row of type "Class" names the
    /// table's class (written by derived tables) and is no entry.
    /// </summary>
    public class CLayoutTable : INotifyPropertyChanged
    {
        public const string ID_COLUMN = "ID";
        public const string CONDITION_COLUMN = "Condition";
        public const string CLASS_ROW_TYPE = "Class";

        private string m_strName;
        private string m_strTypeColumn;
        private string m_strValueColumn;

        public CBaseLayoutEngineDataModel dataModel { get; private set; }
        public ObservableCollection<CLayoutTableEntry> layoutEntries { get; private set; }

        public string name
        {
            get { return m_strName; }
            set { if (m_strName != value) { m_strName = value; onPropertyChanged("name"); } }
        }

        /// <summary>An empty table of that name.</summary>
        public CLayoutTable(string a_strTableName, string a_strTypeColumn, string a_strValueColumn, CBaseLayoutEngineDataModel a_dataModel)
        {
            m_strName = a_strTableName;
            m_strTypeColumn = a_strTypeColumn;
            m_strValueColumn = a_strValueColumn;
            dataModel = a_dataModel;
            layoutEntries = new ObservableCollection<CLayoutTableEntry>();
        }

        /// <summary>
        /// Reads every row; a type this table does not allow, or a property its entry type does not
        /// support, throws with the table and row.
        /// </summary>
        public CLayoutTable(CTurboDataTable a_table, string a_strTypeColumn, string a_strValueColumn, CBaseLayoutEngineDataModel a_dataModel)
            : this(a_table.name, a_strTypeColumn, a_strValueColumn, a_dataModel)
        {
            IList<CLayoutEntryType> possibleTypes = getPossibleLayoutEntryTypes();
            List<CPropertyType> propertyTypes = new List<CPropertyType>();
            foreach (CLayoutEntryType type in possibleTypes)
                propertyTypes.AddRange(type.supportedPropertyTypes);

            for (int nRow = 0; nRow < a_table.rowCount; nRow++)
            {
                string strType = a_table.getItem(a_strTypeColumn, nRow);
                if (strType.Trim() == CLASS_ROW_TYPE)
                    continue;
                CLayoutEntryType type = CLayoutEntryType.parse(strType, possibleTypes);
                if (type == null)
                    throw new FormatException("Table " + name + ", row " + nRow + ": type '" + strType + "' is not allowed here");

                CLayoutTableEntry entry = (CLayoutTableEntry)Activator.CreateInstance(entryType);
                string strId = a_table.containsColumn(ID_COLUMN) ? a_table.getItem(ID_COLUMN, nRow) : "";
                entry.id = strId.Trim().Length > 0 ? int.Parse(strId.Trim(), CultureInfo.InvariantCulture) : nRow;
                entry.layoutEntryType = type;
                if (a_table.containsColumn(CONDITION_COLUMN))
                    entry.condition = a_table.getItem(CONDITION_COLUMN, nRow);
                entry.Value.parse(a_table.containsColumn(a_strValueColumn) ? a_table.getItem(a_strValueColumn, nRow) : "", this);

                foreach (string strColumn in a_table.columns)
                {
                    string strValue = a_table.getItem(strColumn, nRow);
                    if (strValue.Length == 0)
                        continue;
                    CPropertyType propertyType = propertyTypes.Find(p => p.name == strColumn);
                    if (propertyType == null)
                        continue;
                    if (!type.supportedPropertyTypes.Contains(propertyType))
                        throw new FormatException("Table " + name + ", row " + nRow + ": " + type + " has no property " + strColumn);
                    CProperty property = entry.generateNewProperty(propertyType);
                    property.Value = strValue;
                    entry.properties.Add(property);
                }
                layoutEntries.Add(entry);
            }
        }

        /// <summary>The entry types a row of this table may have.</summary>
        public virtual IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALL_TYPES;
        }

        private static readonly CLayoutEntryType[] ALL_TYPES = new CLayoutEntryType[] {
            CLayoutEntryType.Text, CLayoutEntryType.Image, CLayoutEntryType.Border, CLayoutEntryType.ScrollViewer,
            CLayoutEntryType.Viewbox, CLayoutEntryType.StackPanel, CLayoutEntryType.DockPanel, CLayoutEntryType.WrapPanel,
            CLayoutEntryType.OverlapPanel, CLayoutEntryType.TablePanel, CLayoutEntryType.Rectangle, CLayoutEntryType.Ellipse,
            CLayoutEntryType.Needle, CLayoutEntryType.Line,
        };

        /// <summary>The class of this table's entries.</summary>
        protected virtual Type entryType
        {
            get { return typeof(CLayoutTableEntry); }
        }

        /// <summary>The first entry of that type, null if there is none.</summary>
        public CLayoutTableEntry getLayoutEntryByType(CLayoutEntryType a_type)
        {
            foreach (CLayoutTableEntry entry in layoutEntries)
            {
                if (entry.layoutEntryType == a_type)
                    return entry;
            }
            return null;
        }

        public bool containsLayoutEntry(CLayoutEntryType a_type)
        {
            foreach (CLayoutTableEntry entry in layoutEntries)
            {
                if (entry.layoutEntryType == a_type)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Appends one row per entry (after rows a derived table wrote first), adding the columns
        /// it needs that the table lacks.
        /// </summary>
        public virtual void saveToTable(CTurboDataTable a_table)
        {
            a_table.name = name;
            foreach (string strColumn in new string[] { ID_COLUMN, m_strTypeColumn, m_strValueColumn, CONDITION_COLUMN })
            {
                if (!a_table.containsColumn(strColumn))
                    a_table.addColumn(strColumn);
            }
            foreach (CLayoutTableEntry entry in layoutEntries)
            {
                a_table.addRow();
                int nRow = a_table.rowCount - 1;
                a_table.setItem(ID_COLUMN, nRow, entry.id.ToString(CultureInfo.InvariantCulture));
                a_table.setItem(m_strTypeColumn, nRow, entry.layoutEntryType.name);
                a_table.setItem(m_strValueColumn, nRow, entry.Value == null ? "" : entry.Value.getValueColumnText());
                a_table.setItem(CONDITION_COLUMN, nRow, entry.condition);
                foreach (CProperty property in entry.properties)
                {
                    if (!a_table.containsColumn(property.propertyType.name))
                        a_table.addColumn(property.propertyType.name);
                    a_table.setItem(property.propertyType.name, nRow, property.Value);
                }
            }
        }

        public override string ToString()
        {
            return name;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged(string a_strProperty)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(a_strProperty));
        }
    }

    /// <summary>A table of elements that a panel entry names as its children.</summary>
    public class CPanelTable : CLayoutTable
    {
        public CPanelTable(string a_strTableName, CBaseLayoutEngineDataModel a_dataModel)
            : base(a_strTableName, "Type", "Value", a_dataModel)
        { }

        public CPanelTable(CTurboDataTable a_table, CBaseLayoutEngineDataModel a_dataModel)
            : base(a_table, "Type", "Value", a_dataModel)
        { }
    }
}
