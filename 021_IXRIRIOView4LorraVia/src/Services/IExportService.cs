using System.Collections.Generic;
using System.Threading.Tasks;

using IXRIRIO.Common;

namespace IXRIRIO.View4.LorraVia.Services
{
	/// <summary>
	/// Represents a class which deals with the export of a certain IXRIRIO.
	/// </summary>
	public interface IExportService
	{
		/// <summary>
		/// Gets a list of all export activities which have been created during the current lifecycle of the service.
		/// </summary>
		IEnumerable<IActivity> ExportActivities { get; }

		/// <summary>
		/// Asynchronously exports device data into a Trovis Mounting File, identified by the given serial number.
		/// </summary>
		/// <param name="a_serialNumber">The serial number of the device to create a Trovis mounting file for.</param>
		Task ExportDeviceDataFromSapAsync(int a_serialNumber);

		/// <summary>
		/// Gets a boolean value indicating whether an export is currently taking place.
		/// </summary>
		bool IsExportActive { get; }
	}
}
