using System;
using System.ComponentModel;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.Tests.HostModel;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using Xunit;
using static IXRIRIO.Tests.HostCommunication.CHost;

namespace IXRIRIO.Tests.HostCommunication
{
	/// <summary>The host's communication jobs on the shipped Trovis5007 module.</summary>
	[Collection("HostCommunication")]
	public class HostCommunicationTests
	{
		[Fact]
		public void connectReadAndWriteTheDeviceThroughTheScsServer()
		{
			run(() =>
			{
				Guid guid = Guid.NewGuid();
				Assert.True(call(cb => manager.beginConnectToDevice(guid, cb, true, null)));
				Assert.True(manager.communicationManager.isDeviceConnectionOpen);

				Assert.True(call(cb => manager.beginReadCompleteDevice(cb, null)));
				// Parameters 8, 1, 2 and 7 carry the seeded items 28;9, 0;1, 1;7 and 20;15:8,
				// which hold 150, 1, 2500 and TANK 7.
				Assert.Equal(new[] { "150", "1", "2500", "TANK 7" }, new[] { 8, 1, 2, 7 }.Select(i => parameter(i).Value));
				Assert.Equal(TParameterDataSource.deviceDataSource, ((ITV4Parameter)parameter(2)).parameterSource);
				Assert.True(DateTime.Now - ((ITV4Parameter)parameter(2)).lastDeviceTime < TimeSpan.FromMinutes(1));
				Assert.True(manager.communicationManager.isDeviceConnectionOpen);	// still held by the connect's guid

				lock (device.values)
				{
					device.values["10;1"] = "4";
					device.values["0;1"] = "3";
				}
				manager.setCurrentDirectory((ITV4DirectoryTreeNode)node(8));
				Assert.True(call(cb => manager.beginReadCurrentDirectory(cb, null)));
				// Parameter 1 still shows 1, so the directory read fetched parameter 5 but not
				// parameter 1. Only the node read below picks up its new value 3.
				Assert.Equal(new[] { "4", "1" }, new[] { 5, 1 }.Select(i => parameter(i).Value));
				Assert.True(call(cb => manager.beginReadTreeNodes(new[] { node(2) }, false, false, false, false, cb, null)));
				Assert.Equal("3", parameter(1).Value);

				edit(2, "3000");
				edit(7, "TANK 9");
				Assert.True(call(cb => manager.beginWriteCompleteDevice(cb, null, false)));
				edit(5, "1");
				Assert.True(call(cb => manager.beginWriteCurrentDirectory(cb, null)));
				edit(3, "7000");
				Assert.True(call(cb => manager.beginWriteTreeNodes(new[] { node(4) }, false, false, false, false, cb, true, null)));
				// The complete, directory and node writes each carried their edits: parameters 2,
				// 7, 5 and 3 land on items 1;7, 20;15:8, 10;1 and 3;7.
				Assert.Equal(new[] { "3000", "TANK 9", "1", "7000" }, new[] { "1;7", "20;15:8", "10;1", "3;7" }.Select(id => device.values[id]));

				// a value out of range is not written when the host refuses invalid values
				CancelEventHandler refuse = (sender, e) => e.Cancel = true;
				manager.communicationManager.invalidWriteParametersEvent += refuse;
				edit(3, "60000");
				// The job still reports success although the refused value is left out, so the
				// item keeps 7000.
				Assert.True(call(cb => manager.beginWriteTreeNodes(new[] { node(4) }, false, false, false, false, cb, true, null)));
				manager.communicationManager.invalidWriteParametersEvent -= refuse;
				Assert.Equal("7000", device.values["3;7"]);

				Assert.True(call(cb => manager.beginDisconnectFromDevice(guid, cb, null)));
				Assert.False(manager.communicationManager.isDeviceConnectionOpen);

				// a device of version 2.50 asks the host to convert; declined, the connect fails
				int nConvertTo = -1;
				CTV4CommunicationManager.ConvertVersionEventHandler decline = (sender, e) => nConvertTo = e.versionIndexTo;
				manager.communicationManager.convertVersionEvent += decline;
				lock (device.values)
					device.values["28;9"] = "250";
				// The handler only records the target version index and accepts nothing, which is
				// enough for the connect to fail. Index 1 is what version 2.50 is asked to convert
				// to.
				Assert.False(call(cb => manager.beginConnectToDevice(guid, cb, true, null)));
				manager.communicationManager.convertVersionEvent -= decline;
				Assert.Equal(1, nConvertTo);

				// a silent device fails the version check of the connect
				device.answers = false;
				Assert.False(call(cb => manager.beginConnectToDevice(guid, cb, true, null)));
				Assert.NotNull(lastError);
			});
		}
	}
}
