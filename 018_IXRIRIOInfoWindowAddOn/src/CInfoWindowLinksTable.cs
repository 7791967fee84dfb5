/*
 * Builds a lookup from symbolic names to raw link strings out of a _LINKS data table. The
 * constructor checks that both required columns exist, copies every row into the entry list in row
 * order, then indexes that list by name once. getRawLink reads only that index, while links
 * exposes the full list, duplicates included.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.TurboDataSet;

namespace IXRIRIO.InfoWindowAddOn
{
    public class CInfoWindowLinksTable : IXRIRIO.CommonAddOn.LinksTable.ILinksTable
    {
        private List<CLinksTableEntry> m_links = new List<CLinksTableEntry>();
        private Dictionary<string, CLinksTableEntry> m_linksDict = new Dictionary<string, CLinksTableEntry>();

        public CInfoWindowLinksTable(CTurboDataTable a_table)
        {
            // Both columns are checked before any row is read, so a table missing a column fails
            // without building any entries.
            if (!a_table.containsColumn("ID"))
                throw new Exception("Missing ID Column in _LINKS Table!");
            if (!a_table.containsColumn("Link"))
                throw new Exception("Missing Link Column in _LINKS Table!");

            // Rows are copied as they are; the link text is not checked against the "&" or "&T"
            // format here.
            for (int row = 0; row < a_table.rowCount; row++)
            {
                string symbolicName = a_table.getItem("ID", row);
                string rawLink = a_table.getItem("Link", row);

                CLinksTableEntry entry = new CLinksTableEntry()
                {
                    symbolicName = symbolicName,
                    link = new CTroDBLink()
                    {
                        rawLink = rawLink,
                    },
                };

                m_links.Add(entry);
            }

            rebuildDict();
        }

        /// <summary>
        /// Called only from the constructor, so entries added later through the links list never
        /// reach the dictionary or getRawLink.
        /// </summary>
        private void rebuildDict()
        {
            m_linksDict.Clear();
            foreach (CLinksTableEntry entry in m_links)
            {
                // With duplicate IDs the first row wins: rows A→"&1" then A→"&2" make
                // getRawLink("A") return "&1", while links still holds both entries.
                if (!m_linksDict.ContainsKey(entry.symbolicName))
                {
                    m_linksDict.Add(entry.symbolicName, entry);
                }
            }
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
            // An unknown name returns null rather than throwing.
            return m_linksDict.TryGetValue(a_strSymbolicName, out entry) ? entry.link.rawLink : null;
        }

        public Dictionary<string, CLinksTableEntry> linksDict
        {
            get
            {
                return m_linksDict;
            }
        }

    }
}
