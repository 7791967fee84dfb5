using System;

namespace IXRIRIO.View4.LorraVia.Model
{
	/// <summary>
	/// Defines all available states for a <see cref="RenvirexExportDataRecordItem"/>.
	/// </summary>
	[Flags]
	public enum RenvirexExportDataRecordItemStates
	{
		/// <summary>
		/// The state of the export data record item is unknown.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// The export data record item is ready for export.
		/// </summary>
		ReadyForExport = 1,

		/// <summary>
		/// The export data record item has been manipulated.
		/// </summary>
		Manipulated = ReadyForExport | 2,

		/// <summary>
		/// The export data record item is not exportable.
		/// </summary>
		NotExportable = 4,
		
		/// <summary>
		/// The export data record item is not exportable because it is only meant for checking data.
		/// </summary>
		NotExportableDueToCheckOnly = NotExportable | 8,

		/// <summary>
		/// The export data record item is not exportable because it is mandatory, but the SAP database field has no value.
		/// </summary>
		NotExportableDueToMissingOracleParamValue = NotExportable | 16,

		/// <summary>
		/// The export data record item is not exportable because it is mandatory, but the device has no value set to this TV4 parameter.
		/// </summary>
		NotExportableDueToMissingTV4Param = NotExportable | 32,

		/// <summary>
		/// The export data record item has an error.
		/// </summary>
		Error = 64,

		/// <summary>
		/// An error occured during the comparison of TV4 parameter value to the value specified in mapping file.
		/// </summary>
		CheckFailed = Error | 128,

		/// <summary>
		/// The export data record item has no mapping entry in the mapping file.
		/// </summary>
		MissingMappingEntry = Error | 256,

		/// <summary>
		/// The export data record item is mandatory, but has no value set to its SAP database field.
		/// </summary>
		MissingRequiredOracleParameterValue = Error | 512,

		/// <summary>
		/// The export data record item is mandatory, but has no value set to its TV4 parameter.
		/// </summary>
		MissingRequiredTV4ParameterValue = Error | 1024,

		/// <summary>
		/// The device instance from which the source value should be read throws an error.
		/// </summary>
		TrovisViewParameterError = Error | 2048
	}
}
