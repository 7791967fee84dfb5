/*
 * Exposes the record's fields read-only, derived views over its items, and the database column
 * names that ApplyDatabaseData looks up in the row dictionary.
 */
namespace IXRIRIO.View4.LorraVia.Model
{
	using System.Collections.Generic;
	using System.Linq;
	using IXRIRIO.View4.LorraVia.Model.MappingFile;

	partial class RenvirexExportDataRecord
	{
		#region Public Properties

		public string DeviceType => m_deviceType;

		/// <summary>
		/// Items whose ExportState has every ReadyForExport bit set; null until
		/// ApplyDataFromMappingFile has created the item list.
		/// </summary>
		public IEnumerable<RenvirexExportDataRecordItem> ExportItems => m_sourceItems?.Where(a_item => (a_item.ExportState & RenvirexExportDataRecordItemStates.ReadyForExport) == RenvirexExportDataRecordItemStates.ReadyForExport);

		public RenvirexExportMappingFile ExportMappingFile { get; private set; }

		public string FirmwareVersion => m_firmwareVersion;

		/// <summary>
		/// Enumerates GetStatusInfo on each access, which walks all item statuses when no record
		/// error is set.
		/// </summary>
		public bool HasError => GetStatusInfo().Any(a_statusInfo => a_statusInfo.Severity == IXRIRIO.Common.StatusSeverity.Error);

		public string MountingFileNameWithoutExtension { get; internal set; }

		public string CustomerOrderPosition => m_customerOrderPosition;

		public string OrderNumber => m_orderNumber;

		public string SerialNumber => m_serialNumber;

		public IEnumerable<RenvirexExportDataRecordItem> SourceItems => m_sourceItems;

		public int TrovisViewModuleVersion { get; private set; }

		/// <summary>
		/// Starts empty and stays so when mapping data was never applied.
		/// </summary>
		public string TrovisViewModuleKey { get; private set; } = string.Empty;
		#endregion




		#region Private Members

		#region Private Constants

		/// <summary>
		/// Keys into the database dictionary. CO_POS is read last, and an absent key sets an error
		/// just like the other columns.
		/// </summary>
		private const string DATABASE_CUSTOMER_ORDER_POS_COLUMN_NAME = "CO_POS";
		private const string DATABASE_DEVICE_TYPE_COLUMN_NAME = "DEVICE_TYPE";
		private const string DATABASE_FIRMWARE_VERSION_COLUMN_NAME = "FIRMWARE";
		private const string DATABASE_ORDER_NUMBER_COLUMN_NAME = "SHOPORDER";
		private const string DATABASE_SERIAL_NUMBER_COLUMN_NAME = "SERIALNO";
		#endregion




		#region Private Fields

		private string m_deviceType;
		private string m_firmwareVersion;
		private string m_orderNumber;
		private string m_customerOrderPosition;
		private string m_serialNumber;
		private List<RenvirexExportDataRecordItem> m_sourceItems;
		#endregion
		#endregion
	}
}
