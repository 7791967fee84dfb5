using System;
using IXRIRIO.Tests.HostModel;
using IXRIRIO.TV4Interfaces;
using Xunit;
using static IXRIRIO.Tests.HostCommunication.CHost;

namespace IXRIRIO.Tests.HostCommunication
{
	/// <summary>Delegates in the communication queue, and the add-ons' easy communication adapter.</summary>
	[Collection("HostCommunication")]
	public class AdapterTests
	{
		[Fact]
		public void delegateRunsInTheQueue_adapterReadsAndWritesSyncAndAsync()
		{
			run(() =>
			{
				string strGot = null;
				// done reports success by lastError being null, so the throwing delegate must end
				// its command with an error.
				Assert.True(done(() => manager.beginExecuteDelegateInCommunicationThread(new Action<string>(s => strGot = s), "run")));
				Assert.Equal("run", strGot);
				Assert.False(done(() => manager.beginExecuteDelegateInCommunicationThread(new Action(() => { throw new InvalidOperationException(); }))));

				Guid guid = Guid.NewGuid();
				Assert.True(call(cb => manager.beginConnectToDevice(guid, cb, false, null)));
				using (IEasyCommunicationAdapter adapter = (IEasyCommunicationAdapter)CKernel.database.getAdditionalValue("EasyCommunicationAdapter"))
				{
					Assert.True(adapter.isDeviceConnectedWithMessageQueue());
					Assert.Equal("TANK 7", adapter.readSyncWithMessageQueue("20;15:8"));
					Assert.True(adapter.writeSyncWithMessageQueue("1;7", 4200));
					string strRead = null, strWritten = null, strError = null;
					adapter.readAsyncResultEvent += (sender, e) => strRead = e.Value;
					adapter.writeAsyncResultEvent += (sender, e) => strWritten = e.item;
					adapter.errorResultEvent += (sender, e) => strError = e.error;
					adapter.readAsync("3;7");
					adapter.writeAsync("8;7", 7100);
					waitFor(() => strRead != null && strWritten != null);
					Assert.Equal(new[] { "6000", "4200", "7100" }, new[] { strRead, device.values["1;7"], device.values["8;7"] });

					// an item the device does not know fails with an error event
					Assert.Null(adapter.readSyncWithMessageQueue("99;1"));
					Assert.NotNull(strError);
				}
				Assert.True(call(cb => manager.beginDisconnectFromDevice(guid, cb, null)));
			});
		}
	}
}
