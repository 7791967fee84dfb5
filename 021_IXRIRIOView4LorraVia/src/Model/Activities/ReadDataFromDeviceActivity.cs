/*
 * Turns the device service's asynchronous read into a blocking step. doWork starts the read, then
 * waits on an AutoResetEvent until the completion callback has recorded any failure and signalled.
 */
using IXRIRIO.BaseResourceManager;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;
using System;
using System.Threading;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
    public class ReadDataFromDeviceActivity : ExportActivity
    {
        #region Private fields
        private IDeviceCommunicationService m_deviceCommunicationService;
        /// <summary>
        /// Created unsignalled, once per activity. Being auto-reset, each Set releases one WaitOne
        /// and then resets, so the same event serves repeated runs.
        /// </summary>
        private AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);
        #endregion
        #region Public contructors
        public ReadDataFromDeviceActivity(
            IDataManagerService a_dataManagerService,
            ITrovisViewModuleService a_trovisViewModuleService,
            IDeviceCommunicationService a_deviceCommunicationService)
            : base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("ReadDataFromDeviceActivityName"))
        {
            m_deviceCommunicationService = a_deviceCommunicationService
                ?? throw new ArgumentNullException("The DeviceCommunication argument may not be null!");
        }
        #endregion
        #region Protected methods
        protected override void doWork()
        {
            m_deviceCommunicationService.BeginReadDevice((successFlag, errorMessage) =>
            {
                if (!successFlag)
                {
                    // If the service gives no message, a localized generic read-failure text is
                    // used.
                    setError(errorMessage ?? LorraViaResources.LanguageManager.getString("ReadingParametersFromDeviceFailed"));
                }
                
                // Signalled after setError, so any error is already recorded when doWork returns.
                m_autoResetEvent.Set();
            });
            
            // Waits with no timeout: if the callback never runs, the step never finishes.
            m_autoResetEvent.WaitOne();
        }
        #endregion
    }
}
