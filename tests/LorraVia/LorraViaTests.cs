/*
 * Exercises the order export: the command-line switch, the export service's activities run against
 * a mock order database and the kernel's loaded module, the stop after a failing step, status
 * texts for a missing mapping, and the saved parameter file with its protocol. Activities that
 * need a device are filtered out, and the rest are executed directly inside CKernel.run in the
 * order the service lists them. Tests that apply a record dispose it and restore the user level in
 * finally, because later tests in the collection share the kernel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IXRIRIO.Common;
using IXRIRIO.Tests.HostModel;
using IXRIRIO.View4.LorraVia;
using IXRIRIO.View4.LorraVia.Model;
using IXRIRIO.View4.LorraVia.Model.Activities;
using IXRIRIO.View4.LorraVia.Services;
using Xunit;

namespace IXRIRIO.Tests.LorraVia
{
	// Uses the host model's kernel, as its tests do.
	[Collection("HostModel")]
	public class LorraViaTests
	{
		[Fact]
		public void commandLineSwitchIsParsedBackFromItsText()
		{
			// The text that an arguments object writes for itself is parsed back from the element
			// after the program name.
			LorraViaCommandLineArguments arguments = LorraViaCommandLineArguments.Parse(new[] { "View4.exe", new LorraViaCommandLineArguments("1000001", true).ToString() });
			Assert.Equal("1000001", arguments.SerialNumber);
			Assert.True(arguments.IsLaunchedByModuleChange);
			// A command line without the switch gives null, not an exception.
			Assert.Null(LorraViaCommandLineArguments.Parse(new[] { "View4.exe", "/db Trovis5007:1" }));
			// This form is rejected with ArgumentException, not ignored like the /db line.
			Assert.Throws<ArgumentException>(() => LorraViaCommandLineArguments.Parse(new[] { "/LorraVia:SerialNumber=1;Port=2" }));
		}

		// The services as LorraViaItem.CreateServices builds them, with the project's mock order database.
		private static ExportService createExport(MockDataManager a_dataManager, out DataManagerService a_dataManagerService, out TrovisViewModuleService a_moduleService)
		{
			// The out parameters hand the caller the data manager and module services, so it can
			// inspect the applied record and restore the user level afterwards.
			a_dataManagerService = new DataManagerService { DataManager = a_dataManager };
			a_moduleService = new TrovisViewModuleService(CKernel.database, false);
			return new ExportService(a_dataManagerService, a_moduleService, new DeviceCommunicationService(CKernel.database), new DialogService());
		}

		[Fact]
		public void exportAppliesOrderDataToTheModule()
		{
			CKernel.run(() =>
			{
				MockDataManager orderDatabase = new MockDataManager();
				// The values are chosen to reach each item state: DIAMETER is empty, HEIGHT lies
				// outside the module's range, DENSITY carries text after the number,
				// MANUFACTURER_VALVE is empty and COLOR has no mapping.
				orderDatabase.DataRecordsBySerialNumber[1000001] = new RenvirexExportDataRecord(new Dictionary<string, string>
				{
					["SERIALNO"] = "1000001", ["SHOPORDER"] = "4711", ["CO_POS"] = "3", ["DEVICE_TYPE"] = "TROVIS-5007", ["FIRMWARE"] = "1.10",
					["TAGNO"] = "TANK 7", ["DIAMETER"] = "", ["HEIGHT"] = "60000", ["DENSITY"] = "998.2 = water", ["NORM"] = "CM",
					["MANUFACTURER_VALVE"] = "", ["MANUFACTURER_ACTOR"] = "ACME", ["COLOR"] = "red"
				});
				// The next line casts the activity at index 1 to GetDataRecordActivity; the cast
				// throws if the service lists its activities in another order.
				ExportService export = createExport(orderDatabase, out DataManagerService orders, out TrovisViewModuleService module);
				((GetDataRecordActivity)export.ExportActivities.ElementAt(1)).SerialNumber = 1000001;
				try
				{
					// Run on the host's thread, as the dispatcher would, up to the validation; the steps that need a
					// device (connect, reset, read) are left out, there is none here.
					foreach (CActivity activity in export.ExportActivities.TakeWhile(a => !(a is ValidateDataActivity))
						.Where(a => !(a is ConnectToDeviceActivity || a is ResetDeviceToDeliveryStateActivity || a is ReadDataFromDeviceActivity)))
					{
						// execute returns false on failure; the message names the activity and its
						// error so that the failing step is identified.
						Assert.True(activity.execute(), activity.name + ": " + activity.errorMessage);
					}
					var parameters = CKernel.database.currentParameterTable.parameters;
					// Applying the record leaves the host at user level 1, which RestoreUserLevel
					// undoes in finally.
					Assert.Equal(1, CKernel.database.userLevel);
					Assert.Equal("TANK 7", parameters[7].Value);
					Assert.Equal("1", parameters[5].Value);
					// The text after the number in DENSITY is dropped, leaving 998.2.
					Assert.Equal("998.2", parameters[6].Value);
					Func<string, RenvirexExportDataRecordItem> item = id => orders.DataRecord.SourceItems.Single(i => i.OracleParameterId == id);
					// An empty valve manufacturer is replaced by a fixed default, while a given
					// actor manufacturer is kept.
					Assert.Equal("IXRIRIO AG", item("MANUFACTURER_VALVE").ExportValue);
					Assert.Equal("ACME", item("MANUFACTURER_ACTOR").ExportValue);
					// The production year is not in the order; it is computed as the current year
					// minus 1900.
					Assert.Equal((DateTime.Today.Year - 1900).ToString(), item("PRODUCTION_YEAR").ExportValue);
					Assert.Equal(RenvirexExportDataRecordItemStates.ReadyForExport, item("TAGNO").ExportState);
					// An empty order value keeps the module's value.
					Assert.Equal(RenvirexExportDataRecordItemStates.ReadyForExport, item("DIAMETER").ExportState);
					// 2000 is the module's own diameter, left unchanged by the empty order value.
					Assert.Equal("2000", parameters[2].Value);
					Assert.Equal("The mapping file has no entry for COLOR.", item("COLOR").ErrorMessage);
					// The range comes from the module: 60000 is above the upper limit of 50000.
					Assert.StartsWith("The value is out of range! Range: 100 .. 50000", item("HEIGHT").ErrorMessage);
					// A single item error marks the whole record as having an error.
					Assert.True(orders.DataRecord.HasError);
					Assert.Contains(item("TAGNO").TrovisViewParameterTreeNode, orders.DataRecord.ExportItems.Select(i => i.TrovisViewParameterTreeNode));

					// The user corrects the height in the host: the item is ready again.
					parameters[3].Value = "4000";
					// Item states follow changes to the module's parameters: 4000 lies inside 100
					// .. 50000, so HEIGHT becomes ready again.
					Assert.Equal(RenvirexExportDataRecordItemStates.ReadyForExport, item("HEIGHT").ExportState);
				}
				finally
				{
					// Cleanup runs even when an assertion fails, so the shared kernel's user level
					// is restored for later tests.
					orders.DataRecord.Dispose();
					module.RestoreUserLevel();
				}
			});
		}

		[Fact]
		public void exportStopsAtTheFirstFailingStep()
		{
			ExportService export = null;
			CKernel.run(() => export = createExport(new MockDataManager { SimulateDisruptedConnection = true }, out _, out _));
			// The service is built inside CKernel.run, but the export runs asynchronously outside
			// it; Wait returns false if it has not finished within ten seconds.
			Assert.True(export.ExportDeviceDataFromSapAsync(1000001).Wait(10000));
			IActivity[] activities = export.ExportActivities.ToArray();
			Assert.Equal("The data manager connection is disrupted!", activities[0].errorMessage);
			// After the first activity fails, each later activity is marked cancelled instead of
			// being run.
			Assert.All(activities.Skip(1), a => Assert.True(a.isCancelled));
			Assert.False(export.IsExportActive);
		}

		[Fact]
		public void recordOfAnUnknownFirmwareNamesTheMissingMapping()
		{
			MockDataManager orderDatabase = new MockDataManager();
			IRenvirexExportDataRecord record = new RenvirexExportDataRecord(new Dictionary<string, string>
			{
				["SERIALNO"] = "1000002", ["SHOPORDER"] = "4712", ["CO_POS"] = "1", ["DEVICE_TYPE"] = "TROVIS-5007", ["FIRMWARE"] = "9.99"
			});
			// A firmware without a mapping gives exactly one status entry, which names that
			// firmware.
			Assert.Equal("The mapping file has no entry for firmware 9.99.", record.GetStatusInfo().Single().Text);
			// The mounting file is named after order, position and tag (without characters a file name cannot hold), else the serial number.
			string stamp = "_" + DateTime.Now.ToString("yyyyMMdd_");
			// The '/' that a file name cannot hold is removed: "TANK/7" becomes "TANK7". An
			// underscore and the current date follow.
			Assert.StartsWith("4712_1_TANK7" + stamp, ((RenvirexExportDataRecord)record).CreateMountingFileNameWithoutExtension("TANK/7"));
			// A blank tag falls back to the serial number, 1000002.
			Assert.StartsWith("4712_1_1000002" + stamp, ((RenvirexExportDataRecord)record).CreateMountingFileNameWithoutExtension(" "));
			// An unknown serial number still yields a record, whose single status entry reports
			// the missing data.
			Assert.Equal("The order database has no data for this serial number.", orderDatabase.GetDataRecordBySerialNumber(5).GetStatusInfo().Single().Text);
		}

		/// <summary>What the save dialog answers when the user takes the name offered, in a folder of the test.</summary>
		private class CSaveDialog : IDialogService
		{
			public string m_strFolder;
			/// <summary>
			/// Places the offered file name in the test's folder, so the export writes where the
			/// test then looks.
			/// </summary>
			public string GetFilePathViaSaveFileDialog(string a_lastDirectoryPath) => Path.Combine(m_strFolder, Path.GetFileName(a_lastDirectoryPath));
			public IWin32Window Owner => null;
		}

		/// <summary>An order of the shipped mock database exports through validation to a saved parameter file, its protocol beside it.</summary>
		[Fact]
		public void mockOrderExportsToASavedParameterFile()
		{
			string strDir = Path.Combine(Path.GetTempPath(), "LorraViaExport");
			// The folder is recreated empty so that the single ".tro_*" match below cannot pick up
			// a file from an earlier run.
			if (Directory.Exists(strDir)) Directory.Delete(strDir, true);
			Directory.CreateDirectory(strDir);
			CKernel.run(() =>
			{
				DataManagerService orders = new DataManagerService { DataManager = new MockDataManager() };
				TrovisViewModuleService module = new TrovisViewModuleService(CKernel.database, false);
				ExportService export = new ExportService(orders, module, new DeviceCommunicationService(CKernel.database), new CSaveDialog { m_strFolder = strDir });
				((GetDataRecordActivity)export.ExportActivities.ElementAt(1)).SerialNumber = 1000001;
				try
				{
					// The steps that need a device (connect, reset, read, write, disconnect) are left out, there is none here.
					foreach (CActivity activity in export.ExportActivities.Where(a => !(a is ConnectToDeviceActivity || a is ResetDeviceToDeliveryStateActivity
						|| a is ReadDataFromDeviceActivity || a is WriteDataToDeviceActivity || a is DisconnectFromDeviceActivity)))
					{
						// This check runs just before validation, after the record has been
						// fetched and applied.
						if (activity is ValidateDataActivity)
						{
							Assert.Empty(orders.DataRecord.GetStatusInfo().Select(i => i.Text));	// else validation waits for the user
						}
						Assert.True(activity.execute(), activity.name + ": " + activity.errorMessage);
					}
					string strName = orders.DataRecord.MountingFileNameWithoutExtension;
					// The name starts with the order, position 1 and the tag; here the tag's space
					// is kept.
					Assert.StartsWith("4711_1_TANK 7_", strName);
					// Exactly one file whose extension starts with ".tro_" must exist, and it must
					// hold the tag's value.
					Assert.Contains("TANK 7", File.ReadAllText(Directory.GetFiles(strDir, strName + ".tro_*").Single()));
					string[] protocol = File.ReadAllLines(Path.Combine(strDir, strName + ".log"));
					// The protocol holds one "ID = value" line per exported item, and SERIALNO is
					// not among them.
					Assert.Contains("TAGNO = TANK 7", protocol);
					Assert.DoesNotContain(protocol, l => l.StartsWith("SERIALNO"));
				}
				finally
				{
					// Cleanup runs even when an assertion fails, so the user level is restored for
					// later tests.
					orders.DataRecord.Dispose();
					module.RestoreUserLevel();
				}
			});
		}
	}
}
