/*
 * Resets the device entry by entry, using the firmware-dependent reset list that the mapping file
 * holds for the record's module version. For each entry it finds the module parameter and its
 * first visible tree node. Action parameters are executed on the dispatcher thread. Other
 * parameters are written to the device; the step blocks until the write callback, then sleeps for
 * the entry's wait time. A bad entry records an error and the loop moves on, but an exception ends
 * the whole loop. The automated message box provider stays active for the entire run and is
 * switched off in finally.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.View4.LorraVia.Model.MappingFile.ActivitySpecificMappingData;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;
using System.Linq;
using System.Threading;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class ResetDeviceToDeliveryStateActivity : ExportActivity
    {
        #region Private fields
        private IDeviceCommunicationService m_deviceCommunicationService;
        AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);
        #endregion
        #region Public contructors
        public ResetDeviceToDeliveryStateActivity(
            IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService,
            IDeviceCommunicationService a_deviceCommunicationService) 
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("ResetDeviceToDeliveryStateActivityName"))
        {
            m_deviceCommunicationService = a_deviceCommunicationService;
        }
        #endregion
        #region Protected methods
        protected override void doWork()
        {
            try
            {
                ResetDeviceToDeliveryStateActivityMappingData activityMappingData = 
                    DataManagerService.DataRecord.ExportMappingFile.GetActivitySpecificMappingData<ResetDeviceToDeliveryStateActivityMappingData>(DataManagerService.DataRecord.TrovisViewModuleVersion);

                // Switched on before any parameter is touched. The finally block below always
                // switches it off, even when an exception ends the run.
                TrovisViewModuleService.ActivateAutomatedMessageBoxProvider();
                if (activityMappingData.FirmwareDependentResetInfo.Count > 0)
                {
                    foreach (ResetDeviceToDeliveryStateActivityMappingData.FirmwareDependentResetInformation resetSingleParameterInfo in activityMappingData.FirmwareDependentResetInfo)
                    {
                        if (string.IsNullOrWhiteSpace(resetSingleParameterInfo.TV4ParameterId))
                        {
                            // An entry without a parameter id records an error and is skipped;
                            // later entries still run.
                            setError(LorraViaResources.LanguageManager.getString("ResetParameterNotVisibleFailure"));
                            continue;
                        }

                        // A non-numeric id makes Convert.ToInt32 throw. The outer catch then ends
                        // every remaining entry, not just this one.
                        IXRIRIO.CoreObjects.IBaseParameter baseParameter = TrovisViewModuleService.Database.currentParameterTable.parameters[Convert.ToInt32(resetSingleParameterInfo.TV4ParameterId)];
                        // Of the parameter's tree nodes, only visible ones count, and the first is
                        // used; with none visible, the result is null.
                        IXRIRIO.CoreObjects.IBaseTreeNode treeNode = TrovisViewModuleService.Database.currentTreeTable.getParameterTreeNodes(baseParameter).Where(a_treeNode => a_treeNode.isTreeNodeVisible).FirstOrDefault();
                        if (treeNode == null)
                        {
                            setError(LorraViaResources.LanguageManager.getString("ResetParameterNotVisibleFailure"));
                            continue;
                        }

                        // Action parameters are run through doEdit, with no device write and no
                        // wait time.
                        if (baseParameter.actionFlag)//Execute
                        {
                            TrovisViewModuleService.InvokeInDispatcherThread(() =>
                            {
                                baseParameter.doEdit(treeNode, null);
                            });
                        }
                        else //Edit
                        {
                            // Each edit parameter is written on its own, as a one-node list.
                            this.m_deviceCommunicationService.BeginWriteTreeNodes(
                                new System.Collections.Generic.List<IXRIRIO.CoreObjects.IBaseTreeNode>() { treeNode },
                                (successFlag, errorMessage) =>
                                {
                                    if (!successFlag)
                                    {
                                        setError(errorMessage ?? LorraViaResources.LanguageManager.getString("WritingParametersToDeviceFailed"));
                                    }

                                    m_autoResetEvent.Set();
                                });

                            // Blocks until this entry's write callback signals. The auto-reset
                            // event then rearms for the next entry.
                            m_autoResetEvent.WaitOne();

                            // The pause applies only after edit writes: three edit entries of 500
                            // ms each add 1500 ms on top of the write times.
                            Thread.Sleep(resetSingleParameterInfo.WaitTimeInMilliseconds);
                        }
                    }
                }
                else
                {
                    // An empty reset list counts as an error, not as nothing to do.
                    setError(LorraViaResources.LanguageManager.getString("MissingResetParameterInfo"));
                }
            }
            catch(Exception ex)
            {
                // The error text has two lines: the localized failure header, then the exception's
                // message.
                setError($"{LorraViaResources.LanguageManager.getString("ResetDeviceToDeliveryStateFailure")}\r\n{ex.Message}");
            }
            finally
            {
                TrovisViewModuleService.DeactivateAutomatedMessageBoxProvider();
            }
        }
        #endregion
    }
}
