using System;
using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
	// The order data columns ARBA, ARBE, BS, NORM and VD hold the order's codes; their rules turn a code
	// into the parameter value that the mapping file's value table gives for it.

	internal class ArbaMappingRule : MappingRule
	{
		public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
		{
			ApplySapValueMapping(a_exportDataRecord, @"ARBA");
		}
	}

	internal class ArbeMappingRule : MappingRule
	{
		public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
		{
			ApplySapValueMapping(a_exportDataRecord, @"ARBE");
		}
	}

	internal class BsMappingRule : MappingRule
	{
		public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
		{
			ApplySapValueMapping(a_exportDataRecord, @"BS");
		}
	}

	internal class NormMappingRule : MappingRule
	{
		public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
		{
			ApplySapValueMapping(a_exportDataRecord, @"NORM");
		}
	}

	internal class VdMappingRule : MappingRule
	{
		public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
		{
			ApplySapValueMapping(a_exportDataRecord, @"VD");
		}
	}

	/// <summary>An order value "left = right" is exported as its left expression.</summary>
	internal class UseLeftExpressionWhenDetectingEqualTokenMappingRule : MappingRule
	{
		public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
		{
			foreach (RenvirexExportDataRecordItem item in a_exportDataRecord.SourceItems.Where(a_item => a_item.ExportValue != null && a_item.ExportValue.Contains('=')))
			{
				item.SetExportValue(item.ExportValue.Substring(0, item.ExportValue.IndexOf('=')).Trim(), nameof(UseLeftExpressionWhenDetectingEqualTokenMappingRule));
			}
		}
	}

	/// <summary>An actuator without a manufacturer in the order data is one of our own.</summary>
	internal class ManufacturerActorMappingRule : MappingRule
	{
		public override void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord)
		{
			RenvirexExportDataRecordItem exportDataRecordItem = a_exportDataRecord.SourceItems.Single(a_dataRecordItem => a_dataRecordItem.OracleParameterId == @"MANUFACTURER_ACTOR");
			if (String.IsNullOrWhiteSpace(exportDataRecordItem.OracleParameterValue))
			{
				exportDataRecordItem.SetExportValue(@"IXRIRIO AG", nameof(ManufacturerActorMappingRule));
			}
		}
	}
}
