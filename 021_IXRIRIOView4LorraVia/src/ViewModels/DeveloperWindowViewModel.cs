/*
 * Lets a developer window choose which data manager the shared DataManagerService uses, and browse
 * the records that manager holds. The constructor reads the starting mode from the type of the
 * current DataManager. After that, setting DataManagerMode swaps in a new manager. Oracle records
 * are loaded on a background task and added one at a time through the dispatcher into
 * m_oracleDataRecords. The grid sees them through OracleDataRecords, a sorted default view that
 * can be filtered. The "complete records only" choice is saved to the application settings, and it
 * rewrites the count text each time it changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Properties;
using IXRIRIO.View4.LorraVia.Services;
using Settings = IXRIRIO.View4.LorraVia.Properties.Settings;

namespace IXRIRIO.View4.LorraVia.ViewModels
{

	/// <summary>
	/// A class representing the Developer window.
	/// </summary>
	public class DeveloperWindowViewModel : CNotifyPropertyChangedObject
	{

		#region Fields
		//		Name					Type						Description
		//		----					----						-----------
		private DataManagerMode			m_dataManagerMode;
		private DataManagerService		m_dataManagerService;
		private string					m_dataRecordCountText;
		private IExportService			m_exportService;
		private bool					m_isLoadingData;
		private ObservableCollection<MockDataRecordViewModel>? m_mockDataRecords;
		/// <summary>
		/// The backing list for OracleDataRecords. It is only changed on the dispatcher thread.
		/// </summary>
		private readonly ObservableCollection<RenvirexExportDataRecordViewModel> m_oracleDataRecords = new ObservableCollection<RenvirexExportDataRecordViewModel>();
		private bool					m_shouldOnlyCompleteDataRecordsBeShown;
		private ITrovisViewModuleService m_trovisViewModuleService;
		#endregion

		#region Properties
		//		Name							Type				Access		AttributeValue          Description
		//		----							----				------		--------------          -----------
		public DataManagerMode DataManagerMode
		{
			get { return m_dataManagerMode; }
			set
			{
				// Returning early keeps an unchanged mode from replacing the current data manager
				// with a new one.
				if (value == m_dataManagerMode) return;

				m_dataManagerMode = value;
				raisePropertyChangedEvent(nameof(DataManagerMode));

				switch (m_dataManagerMode)
				{
					case DataManagerMode.Disrupted:
						// Disrupted mode is a mock manager that is told to simulate a broken
						// connection.
						m_dataManagerService.DataManager = new MockDataManager { SimulateDisruptedConnection = true };
						break;
					case DataManagerMode.Oracle:
						// Oracle mode builds an OracleDataManager from fixed connection arguments.
						m_dataManagerService.DataManager = new OracleDataManager(IPAddress.Parse("172.30.38.143"), 1575, "SAMT", "<db-user>", "<db-password>", "ifsapp.trovis_tab");
						break;
					default:
						m_dataManagerService.DataManager = new MockDataManager();
						break;
				}
			}
		}

		public string DataRecordCountText
		{
			get { return m_dataRecordCountText; }
			private set { this.setProperty(ref m_dataRecordCountText, value); }
		}

		public bool IsLoadingData
		{
			get { return m_isLoadingData; }
			private set { this.setProperty(ref m_isLoadingData, value); }
		}

		public ICommand LoadOracleDataRecordsCommand { get; }

		public ObservableCollection<MockDataRecordViewModel>? MockDataRecords
		{
			get
			{
				// The list is built once and cached. It is not rebuilt if DataManagerMode changes
				// later.
				if (m_mockDataRecords != null) return m_mockDataRecords;
				MockDataManager? l_mockDataManager = m_dataManagerService.DataManager as MockDataManager;
				// Returns null while the current manager is not a MockDataManager.
				if (l_mockDataManager == null) return m_mockDataRecords;
				m_mockDataRecords = new ObservableCollection<MockDataRecordViewModel>();

				foreach (IRenvirexExportDataRecord? l_renvirexExportDataRecord in l_mockDataManager.DataRecordsBySerialNumber.Values)
				{
					// The cast assumes every value held by the mock manager is a MockDataRecord.
					m_mockDataRecords.Add(new MockDataRecordViewModel((MockDataRecord) l_renvirexExportDataRecord, m_exportService));
				}
				return m_mockDataRecords;
			}
		}
		public ICollectionView OracleDataRecords { get; }

		public bool ShouldOnlyCompleteDataRecordsBeShown
		{
			get { return m_shouldOnlyCompleteDataRecordsBeShown; }
			set
			{
				this.setProperty(ref m_shouldOnlyCompleteDataRecordsBeShown, value);
				if (value)
				{
					// Keeps only records whose serial number, order number, device type and
					// firmware version are all non-blank. For example, a record with an empty
					// FirmwareVersion is hidden.
					OracleDataRecords.Filter = a_collectionItem =>
					{
						var l_renvirexExportDataRecordViewModel = (RenvirexExportDataRecordViewModel) a_collectionItem;
						return !string.IsNullOrWhiteSpace(l_renvirexExportDataRecordViewModel.DataRecord.SerialNumber) &&
							!string.IsNullOrWhiteSpace(l_renvirexExportDataRecordViewModel.DataRecord.OrderNumber) &&
							!string.IsNullOrWhiteSpace(l_renvirexExportDataRecordViewModel.DataRecord.DeviceType) &&
							!string.IsNullOrWhiteSpace(l_renvirexExportDataRecordViewModel.DataRecord.FirmwareVersion);
					};
				}
				else
				{
					OracleDataRecords.Filter = null;
				}

				// The filter has just changed, so the visible count must be worked out again.
				UpdateDataRecordCountText();

				// Saved so the next window opens with the same choice.
				Settings.Default.ShouldOnlyCompleteDataRecordsBeShown = value;
				Settings.Default.Save();
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new DeveloperWindowViewModel object.
		/// </summary>
		/// <param name="a_dataManagerService">A service with the IDataManager used in the on going RENVIREX export process.</param>
		/// <param name="a_exportService">A service which provides methods and events to coordinate the export process.</param>
		/// <param name="a_trovisViewModuleService">A service which provides access to methods inside the CTheViewModule class.</param>
		public DeveloperWindowViewModel(DataManagerService a_dataManagerService, IExportService a_exportService, ITrovisViewModuleService a_trovisViewModuleService)
		{
			m_dataManagerService = a_dataManagerService ?? throw new ArgumentNullException("The DataManagerService argument may not be null!");
			m_exportService = a_exportService ?? throw new ArgumentNullException("The IExportService argument may not be null!");
			m_trovisViewModuleService = a_trovisViewModuleService;

			// Sets the field directly so that no data manager is replaced. Any MockDataManager
			// maps to Mock, even one that simulates a disrupted connection. Any type that is
			// neither mock nor Oracle maps to Disrupted.
			switch (m_dataManagerService.DataManager)
			{
				case MockDataManager _:
					m_dataManagerMode = DataManagerMode.Mock;
					break;
				case OracleDataManager _:
					m_dataManagerMode = DataManagerMode.Oracle;
					break;
				default:
					m_dataManagerMode = DataManagerMode.Disrupted;
					break;
			}

			// This must run before the property below is set, because that setter assigns
			// OracleDataRecords.Filter.
			OracleDataRecords = CollectionViewSource.GetDefaultView(m_oracleDataRecords);
			// Sorted descending by the serial-number string, so ordering is by text, not by
			// number.
			OracleDataRecords.SortDescriptions.Add(new SortDescription("DataRecord.SerialNumber", ListSortDirection.Descending));

			// Goes through the property setter, which applies the saved filter and sets the first
			// count text.
			ShouldOnlyCompleteDataRecordsBeShown = Settings.Default.ShouldOnlyCompleteDataRecordsBeShown;

			LoadOracleDataRecordsCommand = new CRelayCommand(async () => await LoadOracleDataRecordsAsync(), null);
		}
		#endregion

		#region Private Methods
		#nullable enable
		/// <summary>
		/// Loads all RENVIREX export data records based on the completed task form the Oracle Bart database(s). This method also updates the OracleDataRecords object.
		/// </summary>
		private async Task LoadOracleDataRecordsAsync()
		{
			// Runs the load on a thread-pool thread. It does nothing unless the current manager is
			// an OracleDataManager.
			await Task.Factory.StartNew(() =>
			{
				if (m_dataManagerService.DataManager is OracleDataManager l_oracleDataManager)
				{
					IsLoadingData = true;
					try
					{
						if (!l_oracleDataManager.IsConnected)
						{
							l_oracleDataManager.Connect();
						}
						// Old rows are cleared through the dispatcher before new records are
						// queued.
						m_trovisViewModuleService.InvokeInDispatcherThread(m_oracleDataRecords.Clear);
						foreach (RenvirexExportDataRecord l_dataRecord in l_oracleDataManager.GetDataRecords())
						{
							// Use the dispatcher thread to update the object bound to the GUI
							m_trovisViewModuleService.InvokeInDispatcherThread(() =>
							{
								m_oracleDataRecords.Add(new RenvirexExportDataRecordViewModel(l_dataRecord, m_exportService));
								UpdateDataRecordCountText();
							});
						}
					}
					catch (Exception e)
					{
						// Errors from connecting or reading are shown to the user, and the work
						// continues to the cleanup below.
						MessageBox.Show(e.Message, "Exception", MessageBoxButton.OK, MessageBoxImage.Hand);
					}
					// Because this comes after the catch, the manager is disconnected and
					// IsLoadingData is reset even when loading fails.
					if (l_oracleDataManager.IsConnected)
					{
						l_oracleDataManager.Disconnect();
					}
					IsLoadingData = false;
				}
			});
		}
#nullable disable

		/// <summary>
		/// Updates DataRecordCountText property.
		/// </summary>
		private void UpdateDataRecordCountText()
		{
			// ICollectionView has no count, so the filtered view is enumerated to count only the
			// visible records. For example, 10 loaded records of which 7 are complete gives "7 /
			// 10".
			if (ShouldOnlyCompleteDataRecordsBeShown)
			{
				int l_collectionCount = 0;
				foreach (object l_collectionObject in OracleDataRecords)
				{
					l_collectionCount++;
				}
				DataRecordCountText = $"{l_collectionCount} / {m_oracleDataRecords.Count}";
			}
			else
			{
				DataRecordCountText = $"{m_oracleDataRecords.Count}";
			}
		}
		#endregion

	}

}
