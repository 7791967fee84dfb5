/*
 * Builds an export record from one database row, given as column-name-to-value pairs. The
 * constructor first reads the required columns into fields. Only when no error was recorded does
 * it load the XML mapping file named after the device type and turn mapping entries and row
 * columns into record items. Failures do not leave the constructor as exceptions: they end up in
 * InternalErrorMessage, which GetStatusInfo and HasError report.
 */
namespace IXRIRIO.View4.LorraVia.Model
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using IXRIRIO.View4.LorraVia.Model.MappingFile;
	using IXRIRIO.View4.LorraVia.Resources;
	using IXRIRIO.View4.LorraVia.Services;

	public partial class RenvirexExportDataRecord
	{
		#region Constructor and Destructor

		// This constructor is required for the XmlSerializer and must not be removed
		internal RenvirexExportDataRecord()
		{
			// intentionally left empty...
		}

		internal RenvirexExportDataRecord(IDictionary<string, string> a_databaseData)
		{
			// Created before anything can fail, so a record that ends in error still has a
			// protocol service.
			ProtocolService = new ProtocolService(this);
			try
			{
				ApplyDatabaseData(a_databaseData);
				// No items exist yet, so HasError is true only when a missing column set
				// InternalErrorMessage.
				if (!HasError)
				{
					string codeBase = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
					// Example: DeviceType "AB_12" gives "<assembly
					// folder>\LorraVia\MappingFiles\AB_12.xml".
					string exportMappingFileName = Path.Combine(codeBase, @"LorraVia\MappingFiles") + $"\\{DeviceType}.xml";
					ApplyDataFromMappingFile(exportMappingFileName, a_databaseData);
				}
			}
			catch (Exception e)
			{
				// Catches, among others, a database column matched by more than one mapping entry,
				// which makes SingleOrDefault throw, and keeps the message as the record's error.
				InternalErrorMessage = e.Message;
			}
		}

		#endregion




		#region Internal Methods

		internal void ApplyDatabaseData(IDictionary<string, string> a_databaseData)
		{
			if (a_databaseData == null || a_databaseData.Count == 0)
			{

				InternalErrorMessage = LorraViaResources.LanguageManager.getString(NO_DATABASE_DATA_FOR_SERIAL_NUMBER);
				return;
			}

			// Columns are read in a fixed order and the first missing or blank one stops reading,
			// so its message is the one kept and later fields stay null.
			if (!TryGetDatabaseValue(a_databaseData, DATABASE_SERIAL_NUMBER_COLUMN_NAME, MISSING_DATABASE_DATA__SERIAL_NUMBER, out m_serialNumber))
			{
				return;
			}

			if (!TryGetDatabaseValue(a_databaseData, DATABASE_ORDER_NUMBER_COLUMN_NAME, MISSING_DATABASE_DATA__ORDER_NUMBER, out m_orderNumber))
			{
				return;
			}

			if (!TryGetDatabaseValue(a_databaseData, DATABASE_DEVICE_TYPE_COLUMN_NAME, MISSING_DATABASE_DATA__DEVICE_TYPE, out m_deviceType))
			{
				return;
			}
			// The device type names the mapping file, so "AB-12" makes the constructor look for
			// AB_12.xml.
			m_deviceType = m_deviceType.Replace('-', '_');

			if (!TryGetDatabaseValue(a_databaseData, DATABASE_FIRMWARE_VERSION_COLUMN_NAME, MISSING_DATABASE_DATA__FIRMWARE_VERSION, out m_firmwareVersion))
			{
				return;
			}

			// Read last, so its result needs no check; a missing or blank position still records
			// an error and makes HasError true.
			TryGetDatabaseValue(a_databaseData, DATABASE_CUSTOMER_ORDER_POS_COLUMN_NAME, MISSING_DATABASE_DATA__CUSTOMER_ORDER_POSITION, out m_customerOrderPosition);
		}

		internal void ApplyDataFromMappingFile(string a_exportMappingFileName, IDictionary<string, string> a_databaseData)
		{
			if (string.IsNullOrWhiteSpace(a_exportMappingFileName))
			{
				throw new ArgumentNullException("The name of the export mapping file may not be null or empty!");
			}

			if (!File.Exists(a_exportMappingFileName))
			{
				InternalErrorMessage = string.Format(LorraViaResources.LanguageManager.getString(MISSING_EXPORT_MAPPING_FILE), DeviceType);
				return;
			}

			ExportMappingFile = RenvirexExportMappingFileCache.GetMappingFile(a_exportMappingFileName);

			var mappingData = ExportMappingFile.GetMappingData(FirmwareVersion);

			if (mappingData == null)
			{
				InternalErrorMessage = string.Format(LorraViaResources.LanguageManager.getString(MISSING_EXPORT_MAPPING_DATA), FirmwareVersion);
				return;
			}


			TrovisViewModuleKey = mappingData.TrovisViewModuleKey;
			TrovisViewModuleVersion = mappingData.TrovisViewModuleVersion;

			// Each mapping entry first becomes an item with no value and origin MappingFile. Each
			// database column then either fills the matching item, switching its origin to Both,
			// or is added as a new Database item.
			m_sourceItems = new List<RenvirexExportDataRecordItem>();
			foreach (var mappingEntry in mappingData.ParameterMappingEntries)
			{
				var dataRecordItem = new RenvirexExportDataRecordItem(mappingEntry.OracleParameterId, null, mappingEntry, RenvirexExportDataRecordItemOrigin.MappingFile);
				// Re-raises the item's invalidation as the record's own event, with the record as
				// sender.
				dataRecordItem.StatusInfoInvalidated += (sender, e) => { StatusInfoInvalidated?.Invoke(this, EventArgs.Empty); };
				m_sourceItems.Add(dataRecordItem);
			}
			foreach (var kvp in a_databaseData)
			{
				var alreadyExistingDataRecordItem = m_sourceItems.SingleOrDefault(a_alreadyExistingDataRecordItem => a_alreadyExistingDataRecordItem.OracleParameterId == kvp.Key);
				if (alreadyExistingDataRecordItem != null)
				{
					alreadyExistingDataRecordItem.SetOracleParameterValue(kvp.Value, RenvirexExportDataRecordItemOrigin.Both);
				}
				else
				{
					var matchingMappingData = mappingData.ParameterMappingEntries.FirstOrDefault(a_paramMappingEntry => a_paramMappingEntry.OracleParameterId == kvp.Key);
					var newDataRecordItem = new RenvirexExportDataRecordItem(kvp.Key, kvp.Value, matchingMappingData, RenvirexExportDataRecordItemOrigin.Database);
					newDataRecordItem.StatusInfoInvalidated += (sender, e) => { StatusInfoInvalidated?.Invoke(this, EventArgs.Empty); };
					m_sourceItems.Add(newDataRecordItem);
				}
			}
		}
		/// <summary>
		/// Stores and returns order number, customer order position, then the tag (or the serial
		/// number when the tag is blank), then local time as yyyyMMdd_Hmmss, where the hour has no
		/// leading zero. Example: order 4711, position 10, tag "A/B" on Windows gives "4711_10_AB_"
		/// plus the timestamp.
		/// </summary>
		internal string CreateMountingFileNameWithoutExtension(string a_TAG)
		{
			
			if (string.IsNullOrWhiteSpace(a_TAG))
			{
				MountingFileNameWithoutExtension = OrderNumber + '_' + CustomerOrderPosition + '_' + SerialNumber + '_' + $"{DateTime.Now:yyyyMMdd_Hmmss}";
				return MountingFileNameWithoutExtension;
			}

			var invalidChars = System.IO.Path.GetInvalidFileNameChars();
			if (a_TAG.IndexOfAny(invalidChars) > -1)
			{
				foreach (var c in Path.GetInvalidFileNameChars())
				{
					a_TAG = a_TAG.Replace(c.ToString(), string.Empty);
				}
			}

			MountingFileNameWithoutExtension = OrderNumber + '_' + CustomerOrderPosition + '_' + a_TAG + '_' + $"{DateTime.Now:yyyyMMdd_Hmmss}";
			return MountingFileNameWithoutExtension;
		}
		#endregion




		#region Private Methods

		/// <summary>
		/// Returns true only for a present, non-blank value. A present but blank value comes back
		/// as is and an absent column as an empty string; both set InternalErrorMessage from the
		/// given resource key.
		/// </summary>
		private bool TryGetDatabaseValue(IDictionary<string, string> a_databaseData, string a_columnName, string a_errorMessageKey, out string a_databaseValue)
		{
			if (a_databaseData.ContainsKey(a_columnName))
			{
				a_databaseValue = a_databaseData[a_columnName];
				if (!string.IsNullOrWhiteSpace(a_databaseValue))
				{
					return true;
				}
			}
			else
			{
				a_databaseValue = string.Empty;
			}

			InternalErrorMessage = LorraViaResources.LanguageManager.getString(a_errorMessageKey);
			return false;
		}
		#endregion
	}
}
