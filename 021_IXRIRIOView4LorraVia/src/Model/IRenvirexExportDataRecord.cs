using System;
using System.Collections.Generic;

using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.MappingFile;

namespace IXRIRIO.View4.LorraVia.Model
{
	/// <summary>
	/// Represents an export data record of the IXRIRIO Alarm Plan Software.
	/// </summary>
	public interface IRenvirexExportDataRecord : IDisposable, INotifyStatusInfo
	{
		/// <summary>
		/// Gets an enumerable list of <see cref="RenvirexExportDataRecordItem"/> which are intended for export.
		/// </summary>
		IEnumerable<RenvirexExportDataRecordItem> ExportItems { get; }

		/// <summary>
		/// Gets the <see cref="RenvirexExportMappingFile"/> on which this data record is based.
		/// </summary>
		RenvirexExportMappingFile ExportMappingFile { get; }

		/// <summary>
		/// Gets the firmware version of the device whose source and export data is incorporated by this data record.
		/// </summary>
		string FirmwareVersion { get; }

		/// <summary>
		/// Gets a boolean flag indicating whether the <see cref="RenvirexExportDataRecord"/> contains an error condition.
		/// </summary>
		bool HasError { get; }

		/// <summary>
		/// Invalidates the status information of this data record.
		/// </summary>
		void InvalidateStatusInfo();

		/// <summary>
		/// Gets the file name of the Trovis mounting file which uses this data record,
		/// without file extension.
		/// </summary>
		string MountingFileNameWithoutExtension { get; }

		/// <summary>
		/// Gets the SAP order number of the device whose data this record incorporates.
		/// </summary>
		string OrderNumber { get; }

		/// <summary>
		/// Gets the SAP customer order position of the device whose data this record incorporates.
		/// </summary>
		string CustomerOrderPosition { get; }

		/// <summary>
		/// Gets the device type of the device whose data this record incorporates.
		/// </summary>
		string DeviceType { get; }

		/// <summary>
		/// Gets the serial number of the device whose data this record incorporates.
		/// </summary>
		string SerialNumber { get; }

		/// <summary>
		/// Gets an enumerable list of <see cref="RenvirexExportDataRecordItem"/> which are represent
		/// the readable device parameters defined by the <see cref="RenvirexExportMappingFile"/>.
		/// </summary>
		IEnumerable<RenvirexExportDataRecordItem> SourceItems { get; }

		/// <summary>
		/// Gets the key of the TrovisView module which is used for this data record.
		/// </summary>
		string TrovisViewModuleKey { get; }

		/// <summary>
		/// Gets the version of the TrovisView module which is used for this data record.
		/// </summary>
		int TrovisViewModuleVersion { get; }

		/// <summary>
		/// Is raised when the current status information of this data record has been invalidated either by explicit calls
		/// to <see cref="InvalidateStatusInfo"/> or by apparent changes to underlying data, e.g. performed manipulations.
		/// </summary>
		event EventHandler StatusInfoInvalidated;
	}
}
