/*
 * Turns a two-column Type/Value table into a fixed, ordered list of typed entries, exposes each
 * entry through a named property, and writes the entries back out as Type/Value rows. The
 * constructor finds each known type's row and builds one entry for it. String, number and
 * language-string entries each get their own entry class, and StartPage gets a page link entry. It
 * then subscribes to every entry's PropertyChanged, so that any later edit raises
 * mainTableChangedEvent. The properties locate entries with a linear search on typeName.
 * saveToTable adds the two columns and one row per entry, except that an empty CommandName is left
 * out.
 */
namespace IXRIRIO.TWizard.DataModel
{
    using System;
    using System.Collections.ObjectModel;
    using IXRIRIO.BaseLayoutEngine.DataModel;
    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.TurboDataSet;

    public class CMainTable
    {
        /// <summary>
        /// Raised once for each PropertyChanged notification from any entry in mainTableEntries.
        /// </summary>
        public event EventHandler mainTableChangedEvent;
        private void onMainTableChangedEvent()
        {
            if (this.mainTableChangedEvent != null)
            {
                this.mainTableChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The order of entries here is the order of rows written by saveToTable. The named
        /// properties below find entries by typeName, not by position.
        /// </summary>
        public ObservableCollection<CMainTableEntry> mainTableEntries { get; private set; }
        public CTWizardDataModel dataModel { get; private set; }

        public CMainTable(CTurboDataTable a_mainTable, CWPFLanguageResourceManager a_rm, CTWizardDataModel a_dataModel)
        {
            this.dataModel = a_dataModel;

            mainTableEntries = new ObservableCollection<CMainTableEntry>();
            mainTableEntries.Add(new CStringMainTableEntry() { typeName = "ToolBarIcon", entryValue = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "ToolBarIcon")) });
            mainTableEntries.Add(new CStringMainTableEntry() { typeName = "ToolBarName", entryValue = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "ToolBarName")) });
            mainTableEntries.Add(new CStringMainTableEntry() { typeName = "Icon", entryValue = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "Icon")) });
            // CommandName is the only row whose absence is checked: a negative row index leaves
            // the value as "". saveToTable skips such an entry, so a table without the row is
            // written back without it.
            string strCommandName = "";
            if (a_mainTable.findRowIndex("Type", "CommandName") >= 0)
                strCommandName = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "CommandName"));
            mainTableEntries.Add(new CStringMainTableEntry() { typeName = "CommandName", entryValue = strCommandName });
            // Order is limited to 0..499, while Width and Height only need to be non-negative. The
            // values are kept as the table's strings, as the string properties below show.
            mainTableEntries.Add(new CNumberMainTableEntry() { typeName = "Order", minValue = 0, maxValue = 499, entryValue = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "Order")) });
            mainTableEntries.Add(new CNumberMainTableEntry() { typeName = "Width", minValue = 0, maxValue = Int32.MaxValue, entryValue = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "Width")) });
            mainTableEntries.Add(new CNumberMainTableEntry() { typeName = "Height", minValue = 0, maxValue = Int32.MaxValue, entryValue = a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "Height")) });
            // Language-string entries get the resource manager, and the start page entry gets the
            // data model.
            mainTableEntries.Add(new CLanguageStringMainTableEntry("ToolBarTitle", a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "ToolBarTitle")), a_rm));
            mainTableEntries.Add(new CLanguageStringMainTableEntry("ToolTip", a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "ToolTip")), a_rm));
            mainTableEntries.Add(new CLanguageStringMainTableEntry("Title", a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "Title")), a_rm));
            mainTableEntries.Add(new CPageTableLinkMainTableEntry("StartPage", a_mainTable.getItem("Value", a_mainTable.findRowIndex("Type", "StartPage")), a_dataModel));

            // Handlers are attached only after every entry is built, so the values set in the
            // initializers above raise no main table event.
            foreach (CMainTableEntry e in this.mainTableEntries)
            {
                e.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(entry_PropertyChanged);
            }
        }

        /// <summary>
        /// The sender and the property name are dropped, so listeners learn only that something in
        /// the table changed.
        /// </summary>
        void entry_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.onMainTableChangedEvent();
        }

        /// <summary>
        /// Each getter casts entryValue to its property's type, so a value of another type in that
        /// entry throws InvalidCastException.
        /// </summary>
        public string toolBarIcon
        {
            get { return (string)this.getMainTableEntry("ToolBarIcon").entryValue; }
            set { this.getMainTableEntry("ToolBarIcon").entryValue = value; }
        }
        public string toolBarName
        {
            get { return (string)this.getMainTableEntry("ToolBarName").entryValue; }
            set { this.getMainTableEntry("ToolBarName").entryValue = value; }
        }
        public string icon
        {
            get { return (string)this.getMainTableEntry("Icon").entryValue; }
            set { this.getMainTableEntry("Icon").entryValue = value; }
        }
        public string commandName
        {
            get { return (string)this.getMainTableEntry("CommandName").entryValue; }
            set { this.getMainTableEntry("CommandName").entryValue = value; }
        }
        /// <summary>
        /// Order, Width and Height are number entries, but they are read and written here as
        /// strings, with no range check in this class.
        /// </summary>
        public string order
        {
            get { return (string)this.getMainTableEntry("Order").entryValue; }
            set { this.getMainTableEntry("Order").entryValue = value; }
        }
        public string width
        {
            get { return (string)this.getMainTableEntry("Width").entryValue; }
            set { this.getMainTableEntry("Width").entryValue = value; }
        }
        public string height
        {
            get { return (string)this.getMainTableEntry("Height").entryValue; }
            set { this.getMainTableEntry("Height").entryValue = value; }
        }
        public CLString toolBarTitle
        {
            get { return (CLString)this.getMainTableEntry("ToolBarTitle").entryValue; }
            set { this.getMainTableEntry("ToolBarTitle").entryValue = value; }
        }
        public CLString toolTip
        {
            get { return (CLString)this.getMainTableEntry("ToolTip").entryValue; }
            set { this.getMainTableEntry("ToolTip").entryValue = value; }
        }
        public CLString title
        {
            get { return (CLString)this.getMainTableEntry("Title").entryValue; }
            set { this.getMainTableEntry("Title").entryValue = value; }
        }
        public CPageTableLink startPage
        {
            get { return (CPageTableLink)this.getMainTableEntry("StartPage").entryValue; }
            set { this.getMainTableEntry("StartPage").entryValue = value; }
        }

        /// <summary>
        /// Returns the first entry whose typeName matches. The constructor creates each name once,
        /// so a match is unique, and an unknown name, such as a misspelled one in a property above,
        /// throws ArgumentException.
        /// </summary>
        private CMainTableEntry getMainTableEntry(string a_strTypeName)
        {
            foreach (CMainTableEntry entry in this.mainTableEntries)
            {
                if (entry.typeName == a_strTypeName)
                    return entry;
            }
            throw new ArgumentException();
        }

        internal void saveToTable(CTurboDataTable a_table)
        {
            a_table.addColumn("Type");
            a_table.addColumn("Value");

            foreach (CMainTableEntry entry in this.mainTableEntries)
            {
                // For example, a commandName of "" writes no CommandName row, while "Run" writes
                // the row ("CommandName", "Run").
                if (entry.typeName == "CommandName" && ((string)entry.entryValue) == "")
                    continue;

                object o = entry.entryValue;
                // CLString values are written as their rawValue. All other values, including the
                // page link, are written with ToString.
                if (o is CLString)
                {
                    a_table.addRow(new[] { entry.typeName, ((CLString)o).rawValue });
                }
                else
                {
                    a_table.addRow(new[] { entry.typeName, o.ToString() });
                }
            }
        }
    }
}
