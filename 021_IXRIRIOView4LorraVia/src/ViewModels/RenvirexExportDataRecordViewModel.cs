using System;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.ViewModels
{

	/// <summary>
	/// A class representing a IRenvirexExportDataRecord object in the GUI.
	/// </summary>
	public class RenvirexExportDataRecordViewModel : CNotifyPropertyChangedObject
	{

		#region Properties
		//		Name					Type						Access		AttributeValue          Description
		//		----					----						------		--------------          -----------
		public RenvirexExportDataRecord DataRecord { get; }

		public ICommand DoubleClickCommand { get; }
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new RenvirexExportDataRecordViewModel object.
		/// </summary>
		/// <param name="a_dataRecord">The attached IRenvirexExportDataRecord object</param>
		/// <param name="a_exportService">A service which provides methods and events to coordinate the export process.</param>
		/// <exception cref="ArgumentNullException">If the a_dataRecord argument is null.</exception>
		public RenvirexExportDataRecordViewModel(RenvirexExportDataRecord a_dataRecord, IExportService a_exportService)
		{
			DataRecord = a_dataRecord ?? throw new ArgumentNullException("The data record may not be null!");
			DoubleClickCommand = new CRelayCommand(() =>
			{
				// A serial number that is not numeric or does not fit in an int is silently
				// ignored. The export task is not awaited.
				if (int.TryParse(DataRecord.SerialNumber, out int l_serialNumber))
				{
					a_exportService.ExportDeviceDataFromSapAsync(l_serialNumber);
				}
			}, null);
		}
		#endregion

	}

}
