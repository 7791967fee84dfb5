/*
 * Turns the device service's callback-based connect and disconnect into blocking activity steps.
 * Each doWork starts the call and waits on its own AutoResetEvent until the callback sets it. A
 * failed result is recorded with setError and does not throw, so doWork returns in both cases.
 */
using System;
using System.Threading;
using IXRIRIO.View4.LorraVia.Resources;
using IXRIRIO.View4.LorraVia.Services;

namespace IXRIRIO.View4.LorraVia.Model.Activities
{
	/// <summary>Opens the host's connection to the device; an open connection is kept.</summary>
	public class ConnectToDeviceActivity : ExportActivity
	{
		private IDeviceCommunicationService m_deviceCommunicationService;
		/// <summary>
		/// Starts unset, so WaitOne blocks until the callback signals; being auto-reset, it resets
		/// itself after that wait for a later run.
		/// </summary>
		private AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);

		public ConnectToDeviceActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService, IDeviceCommunicationService a_deviceCommunicationService)
			: base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("ConnectToDeviceActivityName"))
		{
			m_deviceCommunicationService = a_deviceCommunicationService
				?? throw new ArgumentNullException("The DeviceCommunication argument may not be null!");
		}

		protected override void doWork()
		{
			m_deviceCommunicationService.BeginConnectToDevice((successFlag, errorMessage) =>
			{
				if (!successFlag)
				{
					// If the service gives no message, the localized ConnectionFailed text is
					// used, so the error is never empty.
					setError(errorMessage ?? LorraViaResources.LanguageManager.getString("ConnectionFailed"));
				}
				// Set on success and on failure alike; otherwise doWork would wait forever.
				m_autoResetEvent.Set();
			});
			// No timeout: the activity's thread waits for as long as the service takes to call
			// back.
			m_autoResetEvent.WaitOne();
		}
	}

	/// <summary>Closes the host's connection to the device.</summary>
	public class DisconnectFromDeviceActivity : ExportActivity
	{
		private IDeviceCommunicationService m_deviceCommunicationService;
		private AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);

		public DisconnectFromDeviceActivity(IDataManagerService a_dataManagerService, ITrovisViewModuleService a_trovisViewModuleService, IDeviceCommunicationService a_deviceCommunicationService)
			: base(a_dataManagerService, a_trovisViewModuleService, LorraViaResources.LanguageManager.getString("DisconnectFromDeviceActivityName"))
		{
			m_deviceCommunicationService = a_deviceCommunicationService
				?? throw new ArgumentNullException("The DeviceCommunication argument may not be null!");
		}

		protected override void doWork()
		{
			m_deviceCommunicationService.BeginDisconnectFromDevice((successFlag, errorMessage) =>
			{
				if (!successFlag)
				{
					// Unlike connect, the service's message is passed on without a fallback text.
					setError(errorMessage);
				}
				m_autoResetEvent.Set();
			});
			m_autoResetEvent.WaitOne();
		}
	}
}
