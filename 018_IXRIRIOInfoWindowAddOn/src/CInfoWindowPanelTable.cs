/*
 * Panel table whose allowed entry types are a fixed list that includes the two link types. Entries
 * it creates are of type CInfoWindowLayoutEntry, and both constructors simply forward to
 * CPanelTable.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.BaseLayoutEngine.DataModel;

namespace IXRIRIO.InfoWindowAddOn
{
    /// <summary>
    /// This is a derived Panel Table which omits all Modifiable / Volatile controls from its possible types
    /// </summary>
    public class CInfoWindowPanelTable : CPanelTable
    {
        /// <summary>
        /// Forwards a table name and the data model to the base table unchanged.
        /// </summary>
        public CInfoWindowPanelTable(string a_strTableName, CBaseLayoutEngineDataModel a_dataModel)
            : base(a_strTableName, a_dataModel)
        { }

        /// <summary>
        /// Forwards an existing data table and the data model to the base table unchanged.
        /// </summary>
        public CInfoWindowPanelTable(IXRIRIO.TurboDataSet.CTurboDataTable a_table, CBaseLayoutEngineDataModel a_dataModel)
            : base(a_table, a_dataModel)
        { }

        // These are the allowed layoutEntryTypes
        private static readonly CLayoutEntryType[] ALLOWED_PAGE_ENTRY_TYPES = new CLayoutEntryType[] { 
            CLayoutEntryType.Text,
            CLayoutEntryType.Image, 
            CLayoutEntryType.Border, CLayoutEntryType.ScrollViewer, CLayoutEntryType.StackPanel, CLayoutEntryType.DockPanel, 
            CLayoutEntryType.WrapPanel, CLayoutEntryType.OverlapPanel, CLayoutEntryType.TablePanel,
            CLayoutEntryType.Rectangle, CLayoutEntryType.Ellipse, CLayoutEntryType.Needle, CLayoutEntryType.Line  ,
            CLayoutEntryType.Viewbox,
            CInfoWindowLayoutEntryType.LinkButton,
            CInfoWindowLayoutEntryType.LinkContainer
        };
        /// <summary>
        /// Returns the shared static array, so the list is fixed-size and the same for every
        /// instance; CInfoWindowWindowTable has its own copy, which must be kept in step by hand.
        /// </summary>
        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_PAGE_ENTRY_TYPES;
        }

        /// <summary>
        /// Names the entry class this table reports to the base table.
        /// </summary>
        protected override Type entryType
        {
            get
            {
                return typeof(CInfoWindowLayoutEntry);
            }
        }
    }
}
