using System;

namespace IXRIRIO.View4.LorraVia.Model.MappingFile
{
	/// <summary>
	/// Enumerates all available flags for a <see cref="ParameterMappingEntry"/>.
	/// </summary>
	[Flags]
	public enum ParameterMappingEntryFlags
	{
		/// <summary>
		/// The mapping entry has not flags.
		/// </summary>
		None = 0,

		/// <summary>
		/// The mapping entry specifies a param entry which is required for export.
		/// </summary>
		IsRequired = 1,

		/// <summary>
		/// The mapping entry specifies a param entry which serves only checking data and is not intended for export.
		/// </summary>
		CheckOnly = 2
	}
}
