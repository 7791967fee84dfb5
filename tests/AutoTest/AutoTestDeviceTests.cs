using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXRIRIO.CoreObjects;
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
		/// <summary>A function test on the open module with an empty configuration, as the run window makes it.</summary>
		private static CFunctionTest newFunctionTest()
		{
			CFunctionTestControlUnit controlUnit = new CFunctionTestControlUnit(new AutoTestTests.CKernelEnvironment());
			controlUnit.TestConfiguration = new CTestConfiguration(CKernel.database);
			return new CFunctionTest(controlUnit);
		}

		/// <summary>The watch step's expected-value read on a silent device records the failure and calls back once.</summary>
		[Fact]
		public void watchStepCallsBackOnceWhenTheDeviceIsSilent()
		{
			CHost.run(() =>
			{
				CFunctionTest functionTest = newFunctionTest();
				CHost.device.answers = false;
				int nCallbacks = 0;
				new CProofWatchParameterTestStep(functionTest, CHost.node(3), new CMonitoringParameterItem(1, 2, 3, 0, "DIA", "", "", "2000")).proofExpectedValue(() => nCallbacks++);
				CHost.waitFor(() => nCallbacks > 0);
				Assert.Equal(1, nCallbacks);
				Assert.StartsWith("Parameter DIA konnte nicht gelesen werden.", functionTest.failedObjects.Single().Test);
			});
		}

		/// <summary>
		/// The watch step compares a range or bound numerically only when the value is a number, read in the invariant
		/// culture whatever the machine's culture is; a text value against a range is a mismatch, and the step calls back.
		/// </summary>
		[Fact]
		public void watchStepComparesRangesAsInvariantNumbersAndTextAsAMismatch()
		{
			CHost.run(() =>
			{
				CFunctionTest functionTest = newFunctionTest();
				int nCallbacks = 0;
				IBaseTreeNode tagNode = CKernel.database.currentTreeTable.getParameterTreeNodes(CHost.parameter(7)).First();
				new CProofWatchParameterTestStep(functionTest, tagNode, new CMonitoringParameterItem(1, 7, tagNode.id, 0, "TAG", "", "", "1..10")).proofExpectedValue(() => nCallbacks++);
				CHost.waitFor(() => nCallbacks > 0);
				Assert.StartsWith("Der Parameter TAG hatte nach Funktionsende den Wert: TANK 7.", functionTest.failedObjects.Single().Test);

				// the read's callback compares on another thread, in the machine's default culture
				CultureInfo culture = CultureInfo.DefaultThreadCurrentCulture;
				CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("fr-FR");
				try
				{
					new CProofWatchParameterTestStep(functionTest, CHost.node(3), new CMonitoringParameterItem(1, 2, 3, 0, "DIA", "", "", "2499.5..2500.5")).proofExpectedValue(() => nCallbacks++);
					CHost.waitFor(() => nCallbacks > 1);
				}
				finally
				{
					CultureInfo.DefaultThreadCurrentCulture = culture;
				}
				Assert.Single(functionTest.failedObjects);
			});
		}

		/// <summary>A display read over SSP that fails records the failure, stores nothing and calls back once.</summary>
		[Fact]
		public void failedDisplayReadOverSspIsRecordedAndNotTakenAsTheScreen()
		{
			CHost.run(() =>
			{
				CDisplayData displayData = new CDisplayData(newFunctionTest(), null);
				CHost.device.answers = false;
				int nCallbacks = 0, nFailures = 0;
				displayData.getDisplayDataViaSSP(() => nCallbacks++, new List<int> { 3 }, () => nFailures++);
				CHost.waitFor(() => nCallbacks > 0);
				Assert.Equal(new[] { 1, 1 }, new[] { nCallbacks, nFailures });
				Assert.False(displayData.isDisplayDataActual);
				Assert.Null(displayData.DisplayData);
			});
		}
	}
}
