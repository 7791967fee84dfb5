/*
 * Holds pairs of symbolic name and link, loaded from a table with ID and Link columns, and writes
 * them back with saveToTable. A lookup dictionary is kept in step with the observable list. Any
 * change to the list or to an entry's properties rebuilds the dictionary, and each rebuild raises
 * linksTableChangedEvent. Entry handlers are attached on load and as items are added, and removed
 * as items are removed.
 */
namespace IXRIRIO.TWizard.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using IXRIRIO.BaseLayoutEngine.DataModel;
    using IXRIRIO.TurboDataSet;

    public class CLinksTable : IXRIRIO.CommonAddOn.LinksTable.ILinksTable
    {
        public event EventHandler linksTableChangedEvent;
        private void onLinksTableChangedEvent()
        {
            if (this.linksTableChangedEvent != null)
            {
                this.linksTableChangedEvent(this, EventArgs.Empty);
            }
        }

        private ObservableCollection<CLinksTableEntry> m_links = new ObservableCollection<CLinksTableEntry>();
        /// <summary>
        /// Keys are symbolic names; when names repeat, only the first entry in list order is kept.
        /// </summary>
        private Dictionary<string, CLinksTableEntry> m_linksDict = new Dictionary<string,CLinksTableEntry>();


        public CLinksTable(CTurboDataTable a_table)
        {
            // Both columns are required; a table missing either throws before any row is read.
            if (!a_table.containsColumn("ID"))
                throw new Exception("Missing ID Column in _LINKS Table!");

            if (!a_table.containsColumn("Link"))
                throw new Exception("Missing Link Column in _LINKS Table!");

            for (int i = 0; i < a_table.rowCount; i++)
            {
                string strId = a_table.getItem("ID", i);
                string strLink = a_table.getItem("Link", i);

                CLinksTableEntry entry = new CLinksTableEntry();
                entry.symbolicName = strId;
                entry.link = new CTroDBLink() { rawLink = strLink };
                m_links.Add(entry);
                entry.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(entry_PropertyChanged);
            }

            this.rebuildDict();
            // Subscribed after the rows are loaded, so the initial adds do not each rebuild the
            // dictionary.
            m_links.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(m_links_CollectionChanged);
        }

        void m_links_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.rebuildDict();
            if (e.OldItems != null)
            {
                foreach (CLinksTableEntry entry in e.OldItems)
                {
                    entry.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(entry_PropertyChanged);
                }
            }
            if (e.NewItems != null)
            {
                foreach (CLinksTableEntry entry in e.NewItems)
                {
                    entry.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(entry_PropertyChanged);
                }
            }
        }

        void entry_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.rebuildDict();
        }

        private void rebuildDict()
        {
            m_linksDict.Clear();

            foreach (CLinksTableEntry entry in this.m_links)
            {
                // Example: entries A to x, A to y and B to z give A to x and B to z; names must
                // not be null, since a Dictionary key cannot be.
                if (!m_linksDict.ContainsKey(entry.symbolicName))
                    m_linksDict.Add(entry.symbolicName, entry);
            }

            this.onLinksTableChangedEvent();
        }

        public IList<CLinksTableEntry> links
        {
            get
            {
                return m_links;
            }
        }

        public string getRawLink(string a_strSymbolicName)
        {
            CLinksTableEntry entry;
            // Returns null for an unknown name rather than throwing.
            return m_linksDict.TryGetValue(a_strSymbolicName, out entry) ? entry.link.rawLink : null;
        }

        public Dictionary<string, CLinksTableEntry> linksDict
        {
            get
            {
                return m_linksDict;
            }
        }

        internal void saveToTable(CTurboDataTable a_table)
        {
            a_table.addColumn("ID");
            a_table.addColumn("Link");

            // Rows follow list order and include the duplicates the dictionary skipped, so loading
            // the table again gives the same list.
            foreach (CLinksTableEntry entry in this.links)
            {
                a_table.addRow(new string[] { entry.symbolicName, entry.link.rawLink });
            }

        }
    }
}
