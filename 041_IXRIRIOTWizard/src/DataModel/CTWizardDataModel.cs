/*
 * Loads a wizard definition from a TurboDataSet into typed tables, writes it back, and turns each
 * edit at any depth into a modelChangedEvent. loadFromDataset sorts the tables whose names have no
 * leading underscore into choice, panel and page tables. Choices and panels go into layoutTables
 * in dataset order, and pages go in after them; then _MAIN and _LINKS are wrapped. The
 * constructor's collection handler passes each added table to watch, which hooks the table, its
 * entries and their properties. saveToDataset must follow a load, since it uses mainTable and
 * linksTable. Lookups by name go through the base class and filter by type.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TWizard.DataModel
{
    /// <summary>
    /// A wizard definition (TurboDataSet XML): _MAIN (Type/Value: toolbar, title, size, StartPage),
    /// _LINKS (ID/Link), _LANGUAGE (ID and one column per language), the page tables (ID/Type/Value,
    /// their first row "Class" names the page kind: CUserPage, CUserLevelPage, COnlinePage, CDirPage,
    /// CResetLayoutPage), choice tables (ID/ElementType/ElementValue/Default, named CHOICE_...) and
    /// panel tables (any other table). Any change of a table, entry or setting raises modelChangedEvent.
    /// </summary>
    public class CTWizardDataModel : CBaseLayoutEngineDataModel
    {
        /// <summary>
        /// Keys are matched case-sensitively against the trimmed class row; each type needs a
        /// constructor taking (CTurboDataTable, CTWizardDataModel) for Activator.CreateInstance
        /// below.
        /// </summary>
        private static readonly Dictionary<string, Type> PAGE_CLASSES = new Dictionary<string, Type>()
        {
            { "CUserPage", typeof(CUserPageTable) },
            { "CUserLevelPage", typeof(CUserLevelPageTable) },
            { "COnlinePage", typeof(COnlinePageTable) },
            { "CDirPage", typeof(CDirPageTable) },
            { "CResetLayoutPage", typeof(CResetLayoutPageTable) },
        };

        /// <summary>
        /// Kept as the loaded table object and handed back to the dataset unchanged by
        /// saveToDataset.
        /// </summary>
        private CTurboDataTable m_languageTable;

        public string family { get; private set; }
        public CMainTable mainTable { get; private set; }
        public CLinksTable linksTable { get; private set; }

        public event EventHandler modelChangedEvent;

        public CTWizardDataModel()
        {
            // An event with no NewItems, such as a removal or a clear, hooks nothing but still
            // raises modelChangedEvent.
            layoutTables.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (CLayoutTable table in e.NewItems)
                        watch(table);
                }
                onModelChanged();
            };
        }

        public void loadFromDataset(CTurboDataSet a_dataset, string a_strFamily)
        {
            family = a_strFamily;
            m_languageTable = a_dataset.getTable("_LANGUAGE");
            // A missing _LANGUAGE gets an empty table with just an ID column, so the resource
            // manager and saveToDataset always have one.
            if (m_languageTable == null)
            {
                m_languageTable = new CTurboDataTable("_LANGUAGE");
                m_languageTable.addColumn("ID");
            }
            rm = new CTWizardLanguageResourceManager(m_languageTable);
            // Clearing first makes a second load replace the previous definition; each Add below
            // runs the constructor's handler and raises the event once per table.
            layoutTables.Clear();

            // choices first: page entries find their choice tables by name as they are read
            List<CTurboDataTable> pages = new List<CTurboDataTable>();
            foreach (CTurboDataTable table in a_dataset.tables)
            {
                // Underscore tables are skipped here; of them, only _MAIN, _LINKS and _LANGUAGE
                // are read, further down.
                if (table.name.StartsWith("_"))
                    continue;
                // Checks run in this order: an ElementType column makes a choice even if a class
                // row exists, and a Type column without a class row makes a panel. For example,
                // ID/Type/Value with the row Type "Class", Value "CDirPage" becomes a page.
                if (table.containsColumn("ElementType"))
                    layoutTables.Add(new CChoiceTable(table, this));
                else if (table.containsColumn("Type") && table.findRowIndex("Type", CLayoutTable.CLASS_ROW_TYPE) >= 0)
                    pages.Add(table);
                else
                    layoutTables.Add(new CPanelTable(table, this));
            }
            foreach (CTurboDataTable table in pages)
            {
                // Trimmed, so a Value of " CUserPage " still matches.
                string strClass = table.getItem("Value", table.findRowIndex("Type", CLayoutTable.CLASS_ROW_TYPE)).Trim();
                // An unknown class aborts the load with FormatException, after the choice and
                // panel tables are already in layoutTables and before mainTable and linksTable are
                // set.
                if (!PAGE_CLASSES.ContainsKey(strClass))
                    throw new FormatException("Table " + table.name + ": unknown page class " + strClass);
                layoutTables.Add((CLayoutTable)Activator.CreateInstance(PAGE_CLASSES[strClass], table, this));
            }

            mainTable = new CMainTable(a_dataset.getTable("_MAIN"), rm, this);
            // The table objects are new on every load, so each load subscribes fresh handlers to
            // them.
            mainTable.mainTableChangedEvent += (s, e) => onModelChanged();
            CTurboDataTable links = a_dataset.getTable("_LINKS");
            // A missing _LINKS gets an empty table with ID and Link columns.
            if (links == null)
            {
                links = new CTurboDataTable("_LINKS");
                links.addColumn("ID");
                links.addColumn("Link");
            }
            linksTable = new CLinksTable(links);
            linksTable.linksTableChangedEvent += (s, e) => onModelChanged();
        }

        public void saveToDataset(CTurboDataSet a_dataset)
        {
            // Writes _MAIN, _LINKS, _LANGUAGE, then each layout table in collection order under
            // its current name, so a renamed table is saved under its new name.
            CTurboDataTable main = new CTurboDataTable("_MAIN");
            mainTable.saveToTable(main);
            a_dataset.addTable(main);
            CTurboDataTable links = new CTurboDataTable("_LINKS");
            linksTable.saveToTable(links);
            a_dataset.addTable(links);
            a_dataset.addTable(m_languageTable);
            foreach (CLayoutTable layoutTable in layoutTables)
            {
                CTurboDataTable table = new CTurboDataTable(layoutTable.name);
                layoutTable.saveToTable(table);
                a_dataset.addTable(table);
            }
        }

        public CChoiceTable getChoiceFromName(string a_strName)
        {
            // The three lookups give null both for an unknown name and for a name that belongs to
            // a table of another kind.
            return getLayoutTableFromName(a_strName) as CChoiceTable;
        }

        public CPageTable getPageFromName(string a_strName)
        {
            return getLayoutTableFromName(a_strName) as CPageTable;
        }

        public CPanelTable getPanelFromName(string a_strName)
        {
            return getLayoutTableFromName(a_strName) as CPanelTable;
        }

        /// <summary>
        /// Hooks the table's own properties, its existing entries and, through CollectionChanged,
        /// every entry added later.
        /// </summary>
        private void watch(CLayoutTable a_table)
        {
            a_table.PropertyChanged += (s, e) => onModelChanged();
            foreach (CLayoutTableEntry entry in a_table.layoutEntries)
                watch(entry);
            a_table.layoutEntries.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (CLayoutTableEntry entry in e.NewItems)
                        watch(entry);
                }
                onModelChanged();
            };
        }

        private void watch(CLayoutTableEntry a_entry)
        {
            // Hooks the entry itself, its current properties, and properties added later; removals
            // only raise the event.
            a_entry.PropertyChanged += (s, e) => onModelChanged();
            foreach (CProperty property in a_entry.properties)
                property.PropertyChanged += (s, e) => onModelChanged();
            a_entry.properties.CollectionChanged += (s, e) =>
            {
                if (e.NewItems != null)
                {
                    foreach (CProperty property in e.NewItems)
                        property.PropertyChanged += (s2, e2) => onModelChanged();
                }
                onModelChanged();
            };
        }

        /// <summary>
        /// Raised synchronously, often several times for one action, such as once for each table
        /// added during a load.
        /// </summary>
        private void onModelChanged()
        {
            if (modelChangedEvent != null)
                modelChangedEvent(this, EventArgs.Empty);
        }
    }
}
