using System.Linq;
using IXRIRIO.Tests.HostCommunication;
using IXRIRIO.Tests.HostModel;
using IXRIRIO.View4.AutoTestAddOn;
using IXRIRIO.View4.AutoTestAddOn.Funktionstest;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel;
using Xunit;

namespace IXRIRIO.Tests.AutoTest
{
	/// <summary>AutoTest's steps against the device behind the SCS2 server (the host communication tests' set-up).</summary>
	[Collection("HostCommunication")]
	public class AutoTestDeviceTests
	{
		/// <summary>The watch step's expected-value read on a silent device records the failure and calls back once.</summary>
		[Fact]
		public void watchStepCallsBackOnceWhenTheDeviceIsSilent()
		{
			CHost.run(() =>
			{
				CFunctionTestControlUnit controlUnit = new CFunctionTestControlUnit(new AutoTestTests.CKernelEnvironment());
				controlUnit.TestConfiguration = new CTestConfiguration(CKernel.database);
				CFunctionTest functionTest = new CFunctionTest(controlUnit);
				CHost.device.answers = false;
				int nCallbacks = 0;
				new CProofWatchParameterTestStep(functionTest, CHost.node(3), new CMonitoringParameterItem(1, 2, 3, 0, "DIA", "", "", "2000")).proofExpectedValue(() => nCallbacks++);
				CHost.waitFor(() => nCallbacks > 0);
				Assert.Equal(1, nCallbacks);
				Assert.StartsWith("Parameter DIA konnte nicht gelesen werden.", functionTest.failedObjects.Single().Test);
			});
		}
	}
}
