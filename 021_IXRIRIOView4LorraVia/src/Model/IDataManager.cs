namespace IXRIRIO.View4.LorraVia.Model
{
	/// <summary>
	/// Represents a class which deals with the creation and retrieval of export data records
	/// of the IXRIRIO Alarm Plan Software database.
	/// </summary>
	public interface IDataManager
	{
		/// <summary>
		/// Connects to the database.
		/// </summary>
		void Connect();

		/// <summary>
		/// Disconnects from the database.
		/// </summary>
		void Disconnect();

		/// <summary>
		/// Returns the <see cref="IRenvirexExportDataRecord"/> with the given order number.
		/// </summary>
		/// <param name="a_orderNumber">The order number to search for.</param>
		/// <returns><see cref="IRenvirexExportDataRecord"/>, if found. Otherwise <see langword="null"/>.</returns>
		IRenvirexExportDataRecord GetDataRecordByOrderNumber(int a_orderNumber);

		/// <summary>
		/// Returns the <see cref="IRenvirexExportDataRecord"/> with the given serial number.
		/// </summary>
		/// <param name="a_serialNumber">The serial number to search for.</param>
		/// <returns><see cref="IRenvirexExportDataRecord"/>, if found. Otherwise <see langword="null"/>.</returns>
		IRenvirexExportDataRecord GetDataRecordBySerialNumber(int a_serialNumber);

		/// <summary>
		/// Gets a boolean flag which indicates whether the service is connected to the IXRIRIO Alarm Plan Software database.
		/// </summary>
		bool IsConnected { get; }
	}
}
