/*
 * Fills blank production day, month and year items of a record from the current local date. Each
 * filled item is marked as manipulated by this rule, so later automatic validation keeps its
 * state. Items whose Oracle value has content are left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
    internal class ProductionDateMappingRule : MappingRule
    {
        private const String PRODUCTION_DAY = @"PRODUCTION_DAY";
        private const String PRODUCTION_MONTH = @"PRODUCTION_MONTH";
        private const String PRODUCTION_YEAR = @"PRODUCTION_YEAR";

        public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
        {
            // The three lookups fill the list in day, month, year order. SingleOrDefault throws if
            // a record holds one of these ids more than once.
            List<RenvirexExportDataRecordItem> exportDataRecordItems = new List<RenvirexExportDataRecordItem>();
            {
                exportDataRecordItems.Add(a_exportDataRecord.SourceItems.SingleOrDefault(a_dataRecordItem => a_dataRecordItem.OracleParameterId == ProductionDateMappingRule.PRODUCTION_DAY));
                exportDataRecordItems.Add(a_exportDataRecord.SourceItems.SingleOrDefault(a_dataRecordItem => a_dataRecordItem.OracleParameterId == ProductionDateMappingRule.PRODUCTION_MONTH));
                exportDataRecordItems.Add(a_exportDataRecord.SourceItems.SingleOrDefault(a_dataRecordItem => a_dataRecordItem.OracleParameterId == ProductionDateMappingRule.PRODUCTION_YEAR));
            }

            foreach (RenvirexExportDataRecordItem exportDataRecordItem in exportDataRecordItems)
            {
                if (String.IsNullOrWhiteSpace(exportDataRecordItem.OracleParameterValue))
                {
                    switch (exportDataRecordItem.OracleParameterId)
                    {
                        case ProductionDateMappingRule.PRODUCTION_DAY:
                        {
                            // Day and month are written without padding, so the fifth day becomes
                            // "5" rather than "05".
                            exportDataRecordItem.SetExportValue(DateTime.Today.Day.ToString(), nameof(ProductionDateMappingRule));

                            break;
                        }

                        case ProductionDateMappingRule.PRODUCTION_MONTH:
                        {
                            exportDataRecordItem.SetExportValue(DateTime.Today.Month.ToString(), nameof(ProductionDateMappingRule));

                            break;
                        }

                        case ProductionDateMappingRule.PRODUCTION_YEAR:
                        {
                            // The year is stored as an offset from 1900, so it has three digits
                            // from 2000 on: a year value of 2000 minus 1900 gives "100".
                            exportDataRecordItem.SetExportValue((DateTime.Today.Year - 1900).ToString(), nameof(ProductionDateMappingRule));

                            break;
                        }
                    }
                }
            }
        }
    }
}
