using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Data;
using System.Windows.Input;
using IXRIRIO.Common;
using IXRIRIO.Common.Controls.Mvvm;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Model.Activities;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using IXRIRIO.View4.LorraVia.ViewModels.Activities;
using Settings = IXRIRIO.View4.LorraVia.Properties.Settings;

namespace IXRIRIO.View4.LorraVia.ViewModels
{

	/// <summary>
	/// View model for the main export view: serial number search with validation, the loaded
	/// record's items and the per-activity error views.
	/// </summary>
	public class RenvirexExportViewModel : CNotifyPropertyChangedObject, INotifyDataErrorInfo
	{
		#region Fields
		//		Name					Type						Description
		//		----					----						-----------
		private readonly ObservableCollection<ExportActivityViewModel> m_exportActivityViewModels = new ObservableCollection<ExportActivityViewModel>();
		private string?				m_dataManagerConnectionError;
		private string?				m_dataManagerConnectionErrorHeader;
		private IDataManagerService	m_dataManagerService;
		private IRenvirexExportDataRecord m_dataRecord;
		private ListCollectionView? m_dataRecordItems;
		private string?				m_dataRecordItemsCountText;
		private bool				m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked;
		private string?				m_searchButtonText;
		private string?				m_searchNumber;
		private string?				m_searchNumberHeader;
		private readonly Dictionary<string, ICollection<string>> m_validationErrors = new Dictionary<string, ICollection<string>>();
		#endregion

		#region Properties
		//		Name									Type									Access		AttributeValue          Description
		//		----									----									------		--------------          -----------
		public ICollectionView Activities { get; }

		public string? DataManagerConnectionError
		{
			get { return m_dataManagerConnectionError; }
			private set { this.setProperty(ref m_dataManagerConnectionError, value); }
		}

		public string? DataManagerConnectionErrorHeader
		{
			get { return m_dataManagerConnectionErrorHeader; }
			private set { this.setProperty(ref m_dataManagerConnectionErrorHeader, value); }
		}

		public IRenvirexExportDataRecord DataRecord
		{
			get { return m_dataRecord; }
			private set
			{
				this.setProperty(ref m_dataRecord, value);
				#nullable enable
				// Each new record gets the default view of its SourceItems. The cast assumes that
				// view is a ListCollectionView.
				DataRecordItems = (ListCollectionView?) CollectionViewSource.GetDefaultView(DataRecord.SourceItems);
				#nullable disable
				if (DataRecordItems is null) return;
				// The new view carries no sort or filter, so both are applied again for each
				// record.
				DataRecordItems.CustomSort = new RenvirexExportDataRecordItemsComparer();
				UpdateDataRecordItemsFilter();
			}
		}

		public ListCollectionView? DataRecordItems
		{
			get { return m_dataRecordItems; }
			private set { this.setProperty(ref m_dataRecordItems, value); }
		}

		public string? DataRecordItemsCountText
		{
			get { return m_dataRecordItemsCountText; }
			private set { this.setProperty(ref m_dataRecordItemsCountText, value); }
		}

		public IExportService ExportService { get; }

		public ICommand GetDataRecordCommand { get; }

		public ICommand HideDataRecordItemsThatWillNotBeExportedCommand { get; }

		/// <summary>
		/// The setter only stores and persists the value. The filter itself is updated by
		/// HideDataRecordItemsThatWillNotBeExportedCommand.
		/// </summary>
		public bool IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked
		{
			get { return m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked; }
			set
			{
				this.setProperty(ref m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked, value);
				Settings.Default.IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked = value;
				Settings.Default.Save();
			}
		}
		public string? SearchButtonText
		{
			get { return m_searchButtonText; }
			private set { this.setProperty(ref m_searchButtonText, value); }
		}

		public string? SearchNumber
		{
			get { return m_searchNumber; }
			set
			{
				// Validation runs only when the value actually changed.
				if (this.setProperty(ref m_searchNumber, value))
				{
					// setProperty returns true if the property value was changed, validate the new value when changed
					ValidateProperty();
				}
			}
		}

		public string? SearchNumberHeader
		{
			get { return m_searchNumberHeader; }
			private set { this.setProperty(ref m_searchNumberHeader, value); }
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Creates a new RenvirexExportViewModel object.
		/// </summary>
		/// <param name="a_dataManagerService">A service with the IDataManager used in the on going RENVIREX export process.</param>
		/// <param name="a_exportService">A service which provides methods and events to coordinate the export process.</param>
		/// <param name="a_trovisViewModuleService">A service which provides access to methods inside the CTheViewModule class.</param>
		public RenvirexExportViewModel(IDataManagerService a_dataManagerService, IExportService a_exportService, ITrovisViewModuleService a_trovisViewModuleService)
		{
			m_dataManagerService = a_dataManagerService ?? throw new ArgumentNullException("The IDataManagerService argument may not be null!");
			ExportService = a_exportService ?? throw new ArgumentNullException("The IExportService argument may not be null!");

			// ValidateDataActivity gets its own view model. Every other activity is cast to
			// ExportActivity, which throws if it is not one.
			foreach ( IActivity a_activity in a_exportService.ExportActivities )
			{
				switch ( a_activity )
				{
					case ValidateDataActivity activity:
						m_exportActivityViewModels.Add(new ValidateDataActivityViewModel(activity));
						break;
					default:
						m_exportActivityViewModels.Add(new DefaultExportActivityViewModel((ExportActivity)a_activity));
						break;
				}
			}

			Activities = CollectionViewSource.GetDefaultView(m_exportActivityViewModels);

			GetDataRecordCommand = new CRelayCommand(GetDataRecordCommandAction, GetDataRecordCommandCanExecuteAction);
			HideDataRecordItemsThatWillNotBeExportedCommand = new CRelayCommand(UpdateDataRecordItemsFilter, null);

			InitializeLanguageDependentStrings();

			// DataRecordLoaded may be raised off the UI thread, so the update is marshalled.
			// SearchNumber is only overwritten by a non-blank serial number, and setting it runs
			// validation again.
			m_dataManagerService.DataRecordLoaded += ( sender, e ) => a_trovisViewModuleService.InvokeInDispatcherThread(() =>
			{
				DataRecord = m_dataManagerService.DataRecord;
				if ( !String.IsNullOrWhiteSpace( DataRecord.SerialNumber ) )
				{
					SearchNumber = DataRecord.SerialNumber;
				}
			});

			// No record is loaded yet here, so the count text starts as "0".
			UpdateDataRecordItemsCountText();
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Will be called when the user presses the GetDataRecordCommand button. This method will begin loading the data for the submitted device traceability number.
		/// </summary>
		private void GetDataRecordCommandAction()
		{
			if ( SearchNumber != null )
			{
				// Convert.ToInt32 relies on the can-execute check having rejected values that fail
				// validation.
				ExportService.ExportDeviceDataFromSapAsync( Convert.ToInt32( SearchNumber ) );
			}
		}

		/// <summary>
		/// Will be called when the user focuses the GetDataRecordCommand button to determine whether the button should be enabled.
		/// </summary>
		/// <returns>True if the GetDataRecordCommand button should be enabled, else false.</returns>
		private bool GetDataRecordCommandCanExecuteAction()
		{
			// The button is disabled while the search number has errors, is blank, or an export is
			// running.
			return !m_validationErrors.ContainsKey("SearchNumber") && !String.IsNullOrWhiteSpace( SearchNumber ) && !ExportService.IsExportActive;
		}

		/// <summary>
		/// Retrieves the language specific strings for each text element which will be shown in the GUI.
		/// </summary>
		internal void InitializeLanguageDependentStrings()
		{
			DataManagerConnectionErrorHeader = LorraViaResources.LanguageManager.getString("DataManagerConnectionErrorHeader");
			SearchButtonText = LorraViaResources.LanguageManager.getString("SearchButtonText");
			SearchNumberHeader = LorraViaResources.LanguageManager.getString("SearchNumberHeader");
		}

		/// <summary>
		/// Updates the DataRecordItemsCountText property.
		/// </summary>
		private void UpdateDataRecordItemsCountText()
		{
			if ( m_isHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked )
			{
				int l_collectionCount = 0;
				if ( DataRecordItems != null )
				{
					foreach ( object __ in DataRecordItems )
					{
						l_collectionCount++;
					}
				}
				// For example, "5 / 20" means 5 shown out of 20 source items.
				DataRecordItemsCountText = $"{l_collectionCount} / {DataRecord?.SourceItems?.Count()}";
			}
			else
			{
				DataRecordItemsCountText = DataRecord?.SourceItems?.Count().ToString() ?? "0";
			}
		}

		/// <summary>
		/// Updates the RenvirexExportDataRecordItem filter, i.e. when the hide/show RenvirexExportDataRecordItem button are pressed the filter should update accordingly.
		/// </summary>
		private void UpdateDataRecordItemsFilter()
		{
			if ( DataRecordItems != null )
			{
				if ( !IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked )
				{
					DataRecordItems.Filter = null;
				}
				else
				{
					DataRecordItems.Filter = a_object =>
					{
						RenvirexExportDataRecordItem l_item = (RenvirexExportDataRecordItem) a_object;
						// An item is shown if it has an error or if all the ReadyForExport flag
						// bits are set in its state.
						return (l_item.HasError) || (!IsHideDataRecordItemsThatWillNotBeExportedToggleButtonChecked) || ((l_item.ExportState & RenvirexExportDataRecordItemStates.ReadyForExport) == RenvirexExportDataRecordItemStates.ReadyForExport);
					};
				}
				UpdateDataRecordItemsCountText();
			}
		}

		/// <summary>
		/// Validates the property which is specified by the property's name.
		/// </summary>
		/// <param name="a_propertyName">The property name</param>
		private void ValidateProperty([CallerMemberName] string? a_propertyName = null)
		{
			// The name is filled in by CallerMemberName, so calling this from the SearchNumber
			// setter validates "SearchNumber".
			if (a_propertyName == null) return;

			ICollection<string> l_propertyErrors = new List<string>();

			switch (a_propertyName)
			{
				case "SearchNumber":
					if (!string.IsNullOrEmpty(SearchNumber))
					{
						// Only the digits 0 to 9 are allowed, so a sign or spaces give this error.
						if (!SearchNumber!.All(character => character is >= '0' and <= '9'))
						{
							l_propertyErrors.Add(LorraViaResources.LanguageManager.getString("SearchNumberWrongCharError"));
						}
						// Digit strings beyond int range, such as "9999999999", fail only this
						// check.
						if (!int.TryParse(SearchNumber, out int _))
						{
							l_propertyErrors.Add(LorraViaResources.LanguageManager.getString("InvalidSize"));
						}
					}
					break;
				default:
					// Only SearchNumber has validation rules. Any other name throws.
					throw new ApplicationException("Unkown property beeing validated!");
			}

			// ErrorsChanged is raised only when errors are set or cleared, not when a valid value
			// stays valid.
			if (l_propertyErrors.Count > 0)
			{
				// Add/update errors for the specific property
				m_validationErrors[a_propertyName] = l_propertyErrors;
				ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(a_propertyName));
			}
			else if (m_validationErrors.ContainsKey(a_propertyName))
			{
				// Remove all errors for the specific property
				m_validationErrors.Remove(a_propertyName);
				ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(a_propertyName));
			}
		}
		#endregion

		#region Implementation of INotifyDataErrorInfo
		public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;

		public IEnumerable GetErrors(string? a_propertyName)
		{
			if (string.IsNullOrEmpty(a_propertyName) || !m_validationErrors.ContainsKey(a_propertyName))
			{
				// Returning null tells the binding there are no errors for this property.
				return null!;
			}

			return m_validationErrors[a_propertyName];
		}

		public bool HasErrors => m_validationErrors.Count > 0;
		#endregion
	}

}
