using System;

namespace IXRIRIO.View4.LorraVia.Model
{
	/// <summary>
	/// Determines the source where a <see cref="RenvirexExportDataRecordItem"/> originates from.
	/// </summary>
	[Flags]
	public enum RenvirexExportDataRecordItemOrigin
	{
		/// <summary>
		/// The Renvirex export data record item is read from a mapping file.
		/// </summary>
		MappingFile = 1,

		/// <summary>
		/// The Renvirex export data record item is read from database.
		/// </summary>
		Database,

		/// <summary>
		/// The Renvirex export data record item is read from a mapping file and/or database.
		/// </summary>
		Both = MappingFile | Database
	}
}
