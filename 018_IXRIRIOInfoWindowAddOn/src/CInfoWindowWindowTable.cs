/*
 * Window-level layout table that accepts the same fixed set of entry types as the panel table and
 * creates CInfoWindowLayoutEntry entries.
 */
using System;
using System.Collections.Generic;

using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.InfoWindowAddOn
{
    public class CInfoWindowWindowTable : CLayoutTable
    {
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
        /// Passes the column names "Type" and "Value" to the base layout table and accepts only a
        /// CInfoWindowDataModel.
        /// </summary>
        public CInfoWindowWindowTable(CTurboDataTable a_table, CInfoWindowDataModel a_dataModel)
            : base(a_table, "Type", "Value", a_dataModel)
        { }

        /// <summary>
        /// Returns the shared static array, which is fixed-size and is the same list for every
        /// instance.
        /// </summary>
        public override IList<CLayoutEntryType> getPossibleLayoutEntryTypes()
        {
            return ALLOWED_PAGE_ENTRY_TYPES;
        }

        protected override Type entryType
        {
            get
            {
                return typeof(CInfoWindowLayoutEntry);
            }
        }
    }
}
