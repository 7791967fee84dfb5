/*
 * Writes the tree nodes of all export items to the device in one call. Items without a node are
 * dropped, and a node shared by several items is kept once. doWork then blocks on a local
 * AutoResetEvent until the completion callback has recorded any failure and signalled. The
 * callback is the only thing that ends the wait.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class WriteDataToDeviceActivity: ExportActivity
    {
        #region Private fields
        private IDeviceCommunicationService m_deviceCommunicationService;
        #endregion
        #region Public contructors
        public WriteDataToDeviceActivity(
            IDataManagerService a_dataManagerService, 
            ITrovisViewModuleService a_trovisViewModuleService,
            IDeviceCommunicationService a_deviceCommunicationService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("WriteDataToDeviceActivityName"))
        {
            m_deviceCommunicationService = a_deviceCommunicationService
                ?? throw new ArgumentNullException("The DeviceCommunication argument may not be null!");
        }
        #endregion
        #region Protected methods
        protected override void doWork()
        {
            // Distinct uses the nodes' default equality. If two export items share a node, the
            // list holds it once, so it is written once.
            List<IBaseTreeNode> treeNodesToBeWritten = DataManagerService.DataRecord.ExportItems
                .Select(a_exportItem => a_exportItem.TrovisViewParameterTreeNode)
                .Where(a_treeNode => a_treeNode != null)
                .Distinct().ToList();

            // A new event for each run, created unsignalled, so no leftover signal from an earlier
            // run can end this wait.
            AutoResetEvent autoResetEvent = new AutoResetEvent(false);

            m_deviceCommunicationService.BeginWriteTreeNodes(treeNodesToBeWritten, (successFlag, errorMessage) =>
            {
                if (!successFlag)
                {
                    // If the service gives no message, the localized generic write-failure text is
                    // used.
                    setError(errorMessage ?? LorraViaResources.LanguageManager.getString("WritingParametersToDeviceFailed"));
                }

                autoResetEvent.Set();
            });

            // Waits with no timeout. An empty node list is still handed to the service, and the
            // step waits for its callback as usual.
            autoResetEvent.WaitOne();
        }
        #endregion
    }
}
