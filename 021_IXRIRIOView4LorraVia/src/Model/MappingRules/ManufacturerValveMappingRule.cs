/*
 * Supplies a fixed valve manufacturer when the record's MANUFACTURER_VALVE item has a blank Oracle
 * value, and marks that item as manipulated by this rule. Single throws unless exactly one such
 * item exists.
 */
using System;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
    internal class ManufacturerValveMappingRule : MappingRule
    {
        public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
        {
            RenvirexExportDataRecordItem exportDataRecordItem = a_exportDataRecord.SourceItems.Single(a_dataRecordItem => a_dataRecordItem.OracleParameterId == @"MANUFACTURER_VALVE");

            if (String.IsNullOrWhiteSpace(exportDataRecordItem.OracleParameterValue))
            {
                exportDataRecordItem.SetExportValue(@"IXRIRIO AG", nameof(ManufacturerValveMappingRule));
            }
        }
    }
}
