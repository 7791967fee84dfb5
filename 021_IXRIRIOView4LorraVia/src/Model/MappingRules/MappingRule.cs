using System.Linq;

namespace IXRIRIO.View4.LorraVia.Model.MappingRules
{
	/// <summary>A rule that changes the export values of a data record before they reach the module.</summary>
	public abstract class MappingRule
	{
		public abstract void ApplyRuleForDataRecord(IRenvirexExportDataRecord a_exportDataRecord);

		/// <summary>
		/// Puts the order data value of a column through the value table of its mapping entry; a value
		/// the table lacks, or a column without a table, stays as it is.
		/// </summary>
		protected void ApplySapValueMapping(IRenvirexExportDataRecord a_exportDataRecord, string a_oracleParameterId)
		{
			RenvirexExportDataRecordItem item = a_exportDataRecord.SourceItems?.FirstOrDefault(a_item => a_item.OracleParameterId == a_oracleParameterId);
			if (item == null || string.IsNullOrWhiteSpace(item.OracleParameterValue))
			{
				return;
			}
			string mappedValue = item.GetMappedTrovisViewValue(item.OracleParameterValue.Trim());
			if (mappedValue != item.OracleParameterValue.Trim())
			{
				item.SetExportValue(mappedValue, GetType().Name);
			}
		}
	}
}
