/*
 * Supplies the record's status reporting: the language resource keys for its error messages, and
 * the StatusInfoInvalidated event that the record items forward into. GetStatusInfo reports either
 * the record's own error or its items' statuses, never both.
 */
namespace IXRIRIO.View4.LorraVia.Model
{
	using System;
	using System.Collections.Generic;
	using IXRIRIO.Common;

	public partial class RenvirexExportDataRecord : INotifyStatusInfo
	{
		#region Constants

		/// <summary>
		/// These are keys into the language resources, not message text. Renaming one needs the
		/// matching key in LorraViaLanguages.xml.
		/// </summary>
		internal const string NO_DATABASE_DATA_FOR_SERIAL_NUMBER = "NoDatabaseDataForSerialNumber";
		internal const string MISSING_DATABASE_DATA__DEVICE_TYPE = "MissingDatabaseData_DeviceType";
		internal const string MISSING_DATABASE_DATA__FIRMWARE_VERSION = "MissingDatabaseData_FirmwareVersion";
		internal const string MISSING_DATABASE_DATA__ORDER_NUMBER = "MissingDatabaseData_OrderNumber";
		internal const string MISSING_DATABASE_DATA__CUSTOMER_ORDER_POSITION = "MissingDatabaseData_CustomerOrderPosition";
		internal const string MISSING_DATABASE_DATA__SERIAL_NUMBER = "MissingDatabaseData_SerialNumber";
		internal const string MISSING_EXPORT_MAPPING_DATA = "MissingExportMappingData";
		internal const string MISSING_EXPORT_MAPPING_FILE = "MissingExportMappingFile";
		#endregion





		#region Public Events

		public event EventHandler StatusInfoInvalidated;
		#endregion




		#region Public Methods

		/// <summary>
		/// Lazily yields one Error status with a fresh Guid on each enumeration when
		/// InternalErrorMessage is set. Otherwise, once items exist, it yields the statuses of all
		/// source items, not only those ready for export.
		/// </summary>
		public IEnumerable<StatusInfo> GetStatusInfo()
		{
			if (!string.IsNullOrWhiteSpace(InternalErrorMessage))
			{
				yield return new StatusInfo(InternalErrorMessage, StatusSeverity.Error, Guid.NewGuid(), this);
			}
			else if (ExportItems != null)
			{
				foreach (var exportItem in SourceItems)
				{
					foreach (var statusInfo in exportItem.GetStatusInfo())
					{
						yield return statusInfo;
					}
				}
			}
			
		}

		/// <summary>
		/// Raises the event with this record as sender; nothing is recomputed here.
		/// </summary>
		public void InvalidateStatusInfo()
		{
			StatusInfoInvalidated?.Invoke(this, EventArgs.Empty);
		}
		#endregion
	}
}
