/*
 * Orders data record items with errors before error-free ones and, within each group, by
 * OracleParameterId using the culture-sensitive String.CompareTo. HasError rebuilds the status
 * list on every comparison.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.View4.LorraVia.Model
{
    public class RenvirexExportDataRecordItemsComparer : Comparer<RenvirexExportDataRecordItem>
    {
        public override int Compare(RenvirexExportDataRecordItem a_dataRecordItemA, RenvirexExportDataRecordItem a_dataRecordItemB)
        {
            if (a_dataRecordItemA.HasError)
            {
                if (!a_dataRecordItemB.HasError)
                {
                    return -1;
                }
            }
            else
            {
                if (a_dataRecordItemB.HasError)
                {
                    return 1;
                }
            }

            return a_dataRecordItemA.OracleParameterId.CompareTo(a_dataRecordItemB.OracleParameterId);
        }
    }
}
