using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using Xunit;
using static IXRIRIO.Tests.HostCommunication.CHost;

namespace IXRIRIO.Tests.HostCommunication
{
	/// <summary>Online mode, and the parameter filter events.</summary>
	[Collection("HostCommunication")]
	public class OnlineTests
	{
		[Fact]
		public void onlineModePollsWritesAndEndsOnADeviceError()
		{
			run(() =>
			{
				List<COnlineProblemEventArgs.OnlineModeProblemType> problems = new List<COnlineProblemEventArgs.OnlineModeProblemType>();
				EventHandler<COnlineProblemEventArgs> onProblem = (sender, e) => problems.Add(e.onlineModeProblem);
				manager.onlineModeProblemEvent += onProblem;
				try
				{
					manager.setCurrentDirectory((ITV4DirectoryTreeNode)node(8));
					manager.goOnline();
					waitFor(() => manager.isOnlineMode);
					lock (device.values)
						device.values["20;15:8"] = "TANK 5";
					waitFor(() => parameter(7).Value == "TANK 5");

					// a parameter edited online is written at once (the user confirms the edit dialog)
					CTV4StringParameter.editDelegate = (p, n, d) => new CSimpleActionResult(TResult.ok);
					manager.currentSelectedTreeNodes.Clear();
					manager.currentSelectedTreeNodes.Add(node(11));
					// Setting node 11 to its default counts as an online edit, so the default TANK
					// 1 reaches item 20;15:8 without a separate write job.
					manager.setCurrentSelectedTreeNodesToDefault();
					waitFor(() => device.values["20;15:8"] == "TANK 1");

					// a device that answers with errors raises the problem event, and online mode ends
					device.errorText = "broken";
					waitFor(() => problems.Contains(COnlineProblemEventArgs.OnlineModeProblemType.deviceCommError) && !manager.isOnlineMode);
					DateTime settled = DateTime.Now.AddSeconds(2);
					waitFor(() => DateTime.Now > settled);	// each failed cyclic read may have raised it once more
					Assert.False(manager.isOnlineMode);
				}
				finally
				{
					manager.onlineModeProblemEvent -= onProblem;
					device.errorText = null;
					if (manager.isOnlineMode)
					{
						int nDone = s_nDone;
						manager.goOffline();
						// Waits until two more commands have finished after goOffline, so the
						// switch is complete before the next test reuses the shared kernel.
						waitFor(() => s_nDone >= nDone + 2);
					}
				}
			});
		}

		[Fact]
		public void filterEventsTakeParametersOutOfAReadSet()
		{
			run(() =>
			{
				edit(2, "3333");
				EventHandler<CParameterCommunicationEventArgs> filter = (sender, e) => e.communicationParameters.Remove(parameter(2));
				manager.readParametersEvent += filter;
				Assert.True(call(cb => manager.beginReadCompleteDevice(cb, null)));
				manager.readParametersEvent -= filter;
				// Parameter 2 keeps its local 3333 because the handler removed it from the read
				// set, while parameter 3 took the device's 6000.
				Assert.Equal(new[] { "3333", "6000" }, new[] { parameter(2).Value, parameter(3).Value });

				// a handler may only take parameters out
				EventHandler<CParameterCommunicationEventArgs> adder = (sender, e) => e.communicationParameters.Add(parameter(1));
				manager.readParametersEvent += adder;
				// Adding parameter 1 to the read set of node 3 makes the whole job fail instead of
				// reading the extra parameter.
				Assert.False(call(cb => manager.beginReadTreeNodes(new[] { node(3) }, false, false, false, false, cb, null)));
				manager.readParametersEvent -= adder;
			});
		}
	}
}
