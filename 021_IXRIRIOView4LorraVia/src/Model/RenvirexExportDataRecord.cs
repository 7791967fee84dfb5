/*
 * Adds the record's instance identity and disposal; its data and logic live in the other partial
 * parts.
 */
namespace IXRIRIO.View4.LorraVia.Model
{
	using System;
    using IXRIRIO.Common;
	using IXRIRIO.View4.LorraVia.Services;

	[System.Diagnostics.DebuggerDisplay("{DeviceType} [{SerialNumber}]")]
	public partial class RenvirexExportDataRecord : CNotifyPropertyChangedObject, IRenvirexExportDataRecord, IDisposable
	{
		#region Public Properties

		public Guid Guid { get; } = Guid.NewGuid();
		#endregion





		#region Public Methods

		/// <summary>
		/// Disposes each item and does nothing when no item list was built.
		/// </summary>
		public void Dispose()
		{
			m_sourceItems?.ForEach(a_dataRecordItem => a_dataRecordItem.Dispose());
		}
		#endregion





		#region Internal Properties

		internal string InternalErrorMessage { get; private set; }

		internal Services.IProtocolService ProtocolService { get; }
		#endregion
	}
}
