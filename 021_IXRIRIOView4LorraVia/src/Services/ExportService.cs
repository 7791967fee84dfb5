using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using IXRIRIO.Common;
using IXRIRIO.View4.LorraVia.Model.Activities;
using IXRIRIO.View4.LorraVia.Model.Activities.MappingRules;
using IXRIRIO.View4.LorraVia.Model.MappingRules;

namespace IXRIRIO.View4.LorraVia.Services
{
  /// <summary> This is a export service class. </summary>
  public class ExportService : CNotifyPropertyChangedObject, IExportService
  {

    /// <summary> The get data record activity instance. </summary>
    private GetDataRecordActivity m_getDataRecordActivity;

    /// <summary> The is export active flag. </summary>
    private bool m_isExportActive;

    /// <summary> The export activity group instance. </summary>
    private CActivityGroup m_exportActivityGroup = new CActivityGroup("RenvirexExportActivityGroup");

    /// <summary> Initializes a new instance of the <see cref="ExportService"/> class. </summary>
    /// <param name="a_dataManagerService">The data manager service.</param>
    /// <param name="a_trovisViewModuleService">The Trovis-View module service.</param>
    /// <param name="a_deviceCommunication">The device communication service.</param>
    /// <param name="a_dialogService">The dialog service.</param>
    public ExportService(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService, IDeviceCommunicationService a_deviceCommunication, IDialogService a_dialogService) 
    {
      // This activity is kept in a field so that ExportDeviceDataFromSapAsync can set the serial
      // number before each run.
      m_getDataRecordActivity = new GetDataRecordActivity(a_dataManagerService, a_trovisViewModuleService);
      // The order here is the order of execution: load the record, apply the mapping rules, then
      // work with the device, store the file and disconnect.
      m_exportActivityGroup.addActivity(new DatabaseConnectionActivity(a_dataManagerService, a_trovisViewModuleService));
      m_exportActivityGroup.addActivity(m_getDataRecordActivity);
      // The database is closed right after loading, because every later step works only on the
      // record in memory.
      m_exportActivityGroup.addActivity(new DatabaseDisconnectionActivity(a_dataManagerService, a_trovisViewModuleService));
      m_exportActivityGroup.addActivity(new TrovisViewModuleCheckActivity(a_dataManagerService, a_trovisViewModuleService));
      m_exportActivityGroup.addActivity(new LoadDefaultDataSetActivity(a_dataManagerService, a_trovisViewModuleService));
      m_exportActivityGroup.addActivity(new ChangeUserLevelActivity(a_dataManagerService, a_trovisViewModuleService));
      // Each mapping rule is applied in sequence; the string passed here is the rule's name.
      m_exportActivityGroup.addActivity(new ApplyMappingRuleActivity<ArbaMappingRule>(a_dataManagerService, a_trovisViewModuleService, "ArbaMappingRule"));
      m_exportActivityGroup.addActivity(new ApplyMappingRuleActivity<ArbeMappingRule>(a_dataManagerService, a_trovisViewModuleService, "ArbeMappingRule"));
      m_exportActivityGroup.addActivity(new ApplyMappingRuleActivity<BsMappingRule>(a_dataManagerService, a_trovisViewModuleService, "BsMappingRule"));
      m_exportActivityGroup.addActivity(new ApplyMappingRuleActivity<NormMappingRule>(a_dataManagerService, a_trovisViewModuleService, "NormMappingRule"));
      m_exportActivityGroup.addActivity(new ApplyMappingRuleActivity<VdMappingRule>(a_dataManagerService, a_trovisViewModuleService, "VdMappingRule"));
      m_exportActivityGroup.addActivity(new ApplyMappingRuleActivity<UseLeftExpressionWhenDetectingEqualTokenMappingRule>(a_dataManagerService, a_trovisViewModuleService, "UseLeftExpressionWhenDetectingEqualTokenMappingRule"));
      m_exportActivityGroup.addActivity(new ApplyMappingRuleActivity<ManufacturerActorMappingRule>(a_dataManagerService, a_trovisViewModuleService, "ManufacturerActorMappingRule"));
      m_exportActivityGroup.addActivity(new ApplyMappingRuleActivity<ManufacturerValveMappingRule>(a_dataManagerService, a_trovisViewModuleService, "ManufacturerValveMappingRule"));
      m_exportActivityGroup.addActivity(new ApplyMappingRuleActivity<ProductionDateMappingRule>(a_dataManagerService, a_trovisViewModuleService, "ProductionDateMappingRule"));
      // The device steps run after mapping, so the mapped data is ready to apply and validate.
      m_exportActivityGroup.addActivity(new ConnectToDeviceActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunication));
      m_exportActivityGroup.addActivity(new ResetDeviceToDeliveryStateActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunication));
      m_exportActivityGroup.addActivity(new ReadDataFromDeviceActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunication));
      m_exportActivityGroup.addActivity(new ApplyExportDataToTrovisViewActivity(a_dataManagerService, a_trovisViewModuleService));
      // Validation runs before writing, so a record with errors can be stopped before anything
      // reaches the device.
      m_exportActivityGroup.addActivity(new ValidateDataActivity(a_dataManagerService, a_trovisViewModuleService));
      m_exportActivityGroup.addActivity(new WriteDataToDeviceActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunication));
      m_exportActivityGroup.addActivity(new StoreDeviceDataActivity(a_dataManagerService, a_trovisViewModuleService, a_dialogService));
      m_exportActivityGroup.addActivity(new DisconnectFromDeviceActivity(a_dataManagerService, a_trovisViewModuleService, a_deviceCommunication));
      // IsExportActive follows the group's Executing and Executed events and notifies bound views.
      m_exportActivityGroup.Executed += (sender, e) => IsExportActive = false;
      m_exportActivityGroup.Executing += (sender, e) => IsExportActive = true;
    }

    /// <summary> Gets a collection of activities. </summary>
    /// <value> The activities. </value>
    public IEnumerable<IActivity> ExportActivities => m_exportActivityGroup.activities;

    /// <summary> Exports the device data from SAP asynchronous. </summary>
    /// <param name="a_serialNumber"> The serial number. </param>
    public async Task ExportDeviceDataFromSapAsync(int a_serialNumber)
    {
      // The serial number must be set before the group runs, because the record-loading activity
      // reads it.
      m_getDataRecordActivity.SerialNumber = a_serialNumber;
      await m_exportActivityGroup.doAsync();
    }

    /// <summary> Gets the flag which indicates wether the export is currently active or not. </summary>
    /// <value> The <c>true</c> if activity group is executing; otherwise, <c>false</c>. </value>
    public bool IsExportActive
    {
      get { return m_isExportActive; }
      private set { setProperty(ref m_isExportActive, value, nameof(IsExportActive)); }
    }

  }
}
