/*
 * Builds an info window model from a dataset by sorting its tables by name into main, links,
 * window and panel tables, with language texts feeding the resource manager. The window and panel
 * tables go into layoutTables in dataset order. A definition without _MAIN, _LINKS or _WINDOW is
 * rejected after all tables are read.
 */
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.InfoWindowAddOn
{
    /// <summary>
    /// An info window definition: _MAIN (the window's settings), _LINKS (symbolic names of
    /// links), _LANGUAGE (optional texts: ID and one column per language), _WINDOW (the window's
    /// layout); every other table is a panel table.
    /// </summary>
    public class CInfoWindowDataModel : CBaseLayoutEngineDataModel
    {
        internal CInfoWindowMainTable mainTable { get; private set; }
        public CInfoWindowLinksTable linksTable { get; private set; }
        public CInfoWindowWindowTable windowTable { get; private set; }

        public CInfoWindowDataModel(CTurboDataSet a_dataset)
        {
            CTurboDataTable language = a_dataset.getTable("_LANGUAGE");
            // Without a _LANGUAGE table, a table holding only an ID column is used, so the
            // resource manager always gets a table.
            if (language == null)
            {
                language = new CTurboDataTable("_LANGUAGE");
                language.addColumn("ID");
            }
            // rm is set before the loop, so the window and panel tables, which are given this
            // model, find it already set.
            rm = new CWPFLanguageResourceManager(language);

            foreach (CTurboDataTable table in a_dataset.tables)
            {
                switch (table.name)
                {
                    case "_MAIN":
                        mainTable = new CInfoWindowMainTable(table);
                        break;
                    case "_LINKS":
                        linksTable = new CInfoWindowLinksTable(table);
                        break;
                    case "_LANGUAGE":
                        // Already consumed above; it must not fall into default and become a panel
                        // table.
                        break;
                    case "_WINDOW":
                        windowTable = new CInfoWindowWindowTable(table, this);
                        // The window table is also a layout table and keeps its place in dataset
                        // order among the panels.
                        layoutTables.Add(windowTable);
                        break;
                    default:
                        layoutTables.Add(new CInfoWindowPanelTable(table, this));
                        break;
                }
            }
            // If a name occurs twice, the property keeps the last table, but each _WINDOW table is
            // still added to layoutTables.
            if (mainTable == null || linksTable == null || windowTable == null)
                throw new System.IO.InvalidDataException("An info window needs the tables _MAIN, _LINKS and _WINDOW");
        }
    }
}
