using System;

using IXRIRIO.View4.LorraVia.Model;

namespace IXRIRIO.View4.LorraVia.Services
{
	/// <summary>
	/// Represents a service which provides access to <see cref="IRenvirexExportDataRecord"/>
	/// of the IXRIRIO Alarm Plan Software.
	/// </summary>
	public interface IDataManagerService : IDisposable
	{
		/// <summary>
		/// Is raised when a new data record has been loaded via the service and is available afterwards via <see cref="DataRecord"/>.
		/// </summary>
		event EventHandler DataRecordLoaded;

		/// <summary>
		/// Closes the database connection of the data manager service.
		/// </summary>
		void CloseDatabaseConnection();

		/// <summary>
		/// Gets the recently loaded data record.
		/// </summary>
		IRenvirexExportDataRecord DataRecord { get; }

		/// <summary>
		/// Gets the <see cref="IRenvirexExportDataRecord"/> with the given serial number.
		/// </summary>
		/// <param name="a_serialNumber">The serial number to search for.</param>
		/// <returns><see cref="IRenvirexExportDataRecord"/>, if found. Otherwise <see langword="null"/>.</returns>
		IRenvirexExportDataRecord GetDataRecord(int a_serialNumber);

		/// <summary>
		/// Gets a value indicating whether the database connection is available.
		/// </summary>
		bool IsDatabaseConnectionAvailable { get; }

		/// <summary>
		/// Opens the database connection of the data manager service.
		/// </summary>
		void OpenDatabaseConnection();
	}
}
