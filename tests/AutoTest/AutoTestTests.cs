using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Xml.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.SmtpServer;
using IXRIRIO.Tests.HostModel;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOn;
using IXRIRIO.View4.AutoTestAddOn.Funktionstest;
using IXRIRIO.View4.AutoTestAddOn.TestControlCreation.Model;
using IXRIRIO.View4.AutoTestAddOn.TestControlCreation.ViewModel;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel;
using Microsoft.Win32;
using Xunit;

namespace IXRIRIO.Tests.AutoTest
{
	/// <summary>The jobs of the AutoTest add-on (002) that run under Mono, on the shipped Trovis5007 module.</summary>
	[Collection("HostModel")]
	public class AutoTestTests
	{
		/// <summary>What the run window hands the engine: the open module and the host's remote control.</summary>
		internal class CKernelEnvironment : ITestEnvironmentProvider
		{
			public IApplicationRemoteControl appRemoteControl => (IApplicationRemoteControl)CKernel.database.getAdditionalValue("ApplicationRemoteControl");
			public IBaseDatabase database => CKernel.database;
		}

		private static readonly string s_strDir = Path.Combine(Path.GetTempPath(), "AutoTestTests");

		private static CTurboDataTable table(string a_strName, string[] a_columns, params string[][] a_rows)
		{
			CTurboDataTable table = new CTurboDataTable(a_strName);
			foreach (string strColumn in a_columns) table.addColumn(strColumn);
			foreach (string[] row in a_rows) table.addRow(row);
			return table;
		}

		/// <summary>A test sheet: configure the height (parameter 3), watch the diameter (2), start with the tank type (1); the data logger's axes as min;max;ticks.</summary>
		private static string writeSheet(string a_strName)
		{
			Directory.CreateDirectory(s_strDir);
			CTurboDataSet sheet = new CTurboDataSet();
			sheet.addTable(table("TestConfiguration", new[] { "Email testbericht", "Testbeschreibung", "DataLoggerYAxis", "DataLoggerXAxis" }, new[] { "qa@example.com", "tank height", "0;100;5", "0;60;6" }));
			sheet.addTable(table("Configure_Param", new[] { "ID", "ItemID", "Name", "Value", "verifyRead", "MessageBoxData", "PostWriteDelay [ms]" }, new[] { "1", "3", "HGT", "7000", "True", "", "0" }));
			sheet.addTable(table("Watch_Param", new[] { "ID", "ItemID", "Name", "Pre_Values", "Active_Values", "Expected_Values", "TimeOut" }, new[] { "1", "2", "DIA", "2000", "", "2000", "1" }));
			sheet.addTable(table("Start_Param", new[] { "ItemID", "ID", "Name", "StartValue", "PostActionDelay [ms]", "MessageBoxData" }, new[] { "1", "1", "TYP", "1", "0", "" }));
			string strPath = Path.Combine(s_strDir, a_strName + ".xml");
			sheet.saveXml(strPath);
			return strPath;
		}

		/// <summary>J6, J7: a sheet is read against the module's tree (item ids become tree ids) and saved back.</summary>
		[Fact]
		public void testSheetLoadsAgainstTheTreeAndSavesBack()
		{
			string strSheet = writeSheet("sheet");
			CKernel.run(() =>
			{
				CTestConfiguration configuration = new CTestConfiguration(CKernel.database);
				configuration.loadTestConfiguration(strSheet);
				Assert.True(configuration.generateSuccesfull, configuration.FailText);
				Assert.Equal(4, configuration.configurationList.Single().treeId);
				Assert.Equal("7000", ((CConfigurationParameterItem)configuration.configurationList[0]).rawValue);
				Assert.Equal(3, configuration.monitoringParameterList.Single().treeId);
				Assert.Equal(2, configuration.startParameterList.Single().treeId);

				// a row that takes its value from the watched diameter, before the plain row
				configuration.configurationList.Insert(0, new CConfigurationParameterItem(2, 2, 3, "2", 3, 0, 0, "DIA", "", true, "", false, "", new List<string>()));
				configuration.saveTroFile = true;

				string strCopy = s_strDir + "\\copy.xml";	// the designer hands Windows paths; saveAsXml checks the folder before the last backslash
				Assert.True(configuration.saveAsXml(strCopy));
				CTestConfiguration copy = new CTestConfiguration(CKernel.database);
				copy.loadTestConfiguration(strCopy);
				Assert.True(copy.generateSuccesfull, copy.FailText);
				Assert.Equal("tank height", copy.description);
				Assert.True(copy.saveTroFile);
				Assert.Equal(new[] { "0", "100", "5" }, copy.DataLoggerYAxis);
				Assert.Equal(new[] { "0", "60", "6" }, copy.DataLoggerXAxis);
				Assert.Equal(3, ((CConfigurationParameterItem)copy.configurationList[0]).crossReferenceParameterTID);
				Assert.Equal(0, ((CConfigurationParameterItem)copy.configurationList[1]).crossReferenceParameterTID);	// the plain row has no cross reference
				Assert.Equal("7000", ((CConfigurationParameterItem)copy.configurationList[1]).rawValue);
			});
		}

		/// <summary>J11: the designer's combo box takes each entry's icon from the module (ICONS cell, ICON rows).</summary>
		[Fact]
		public void comboEntriesHaveTheModulesIcons()
		{
			CKernel.run(() =>
			{
				IBaseUserTable tankType = ((IBaseComboParameter)CKernel.database.currentParameterTable.parameters[1]).getLinkedTable();
				Assert.Equal(new[] { 0, 1, 2, -1 }, tankType.getAllIcons(1));
				Assert.Equal("Trovis5007_tank_sphere.png", ((IBaseDatabase)CKernel.database).currentMainTable.getIconFilename(2));
				Assert.Null(((IBaseDatabase)CKernel.database).currentMainTable.getIconFilename(-1));
				Assert.Null(((IBaseComboParameter)CKernel.database.currentParameterTable.parameters[5]).getLinkedTable().getAllIcons(5));
			});
		}

		/// <summary>A test sheet read as a test file keeps each table in its own list and is saved back with all four tables.</summary>
		[Fact]
		public void testFileKeepsItsTablesApartAndSavesAllFour()
		{
			CTestFile file = CTestFile.loadFromXml(writeSheet("sheetFile"));
			Assert.Equal("HGT", file.configurationParameter.Single()[2]);
			Assert.Equal("DIA", file.watchParameter.Single()[2]);

			string strCopy = Path.Combine(s_strDir, "sheetFileCopy.xml");
			file.Save(strCopy, null);
			Assert.True(CTestFile.isTestFile(strCopy));
			Assert.Equal("DIA", CTestFile.loadFromXml(strCopy).watchParameter.Single()[2]);
		}

		/// <summary>J12, J8: a control file made in the editor's model lists its tests with counts; the run expands it to one path a run.</summary>
		[Fact]
		public void controlFileListsItsTestsAndExpands()
		{
			string strSheet = writeSheet("sheetA");
			string strControl = Path.Combine(s_strDir, "control.xml");
			CTestControlModel model = new CTestControlModel();
			model.insertChildren(0, new[] { strSheet, Path.Combine(s_strDir, "missing.xml") });
			((CTestModel)model.children[0]).executionCount = 2;
			model.saveTestControl(strControl);

			Assert.True(CTestControlFile.isControlFile(strControl));
			CTestControlModel loaded = new CTestControlModel(CTestControlFile.loadFromXml(strControl));
			Assert.Equal(new[] { "sheetA", "missing" }, loaded.children.Select(c => c.name));
			Assert.True(loaded.children[0].isValid);
			Assert.False(loaded.children[1].isValid);

			CLoadDatafromTestControlXML expand = new CLoadDatafromTestControlXML(strControl, s_strDir);
			string[] paths = expand.deliverTestXMLPaths();
			Assert.Equal(2, paths.Length);
			Assert.True(File.Exists(paths[0]));
			Assert.Single(expand.ListOfFailedXMLPaths);
		}

		/// <summary>
		/// The control-file editor's buttons (New, Load, Save, Save As; the list's "+" and Save) are resolved
		/// as their XAML binds them, against the window's view model or the list's DataContext (the open control), with the
		/// Tag their click handler fills or the open control file's path. Through them a control file of two tests is loaded,
		/// a test added in the list, saved, saved as a new file and read back; New gives one empty control.
		/// </summary>
		[Fact]
		public void controlFileEditorButtonsRunTheViewModelsCommands()
		{
			string strControl = Path.Combine(s_strDir, "editor.xml");
			CTestControlModel model = new CTestControlModel();
			model.insertChildren(0, new[] { writeSheet("sheetA"), writeSheet("sheetB") });
			model.saveTestControl(strControl);

			string strViews = CKernel.sourceFile("002_IXRIRIOView4AutoTestAddOn", "src", "TestControlCreation", "View");
			XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
			XDocument[] views = new[] { "CTestControlCreationView.xaml", "CTestControlListView.xaml" }.Select(f => XDocument.Load(Path.Combine(strViews, f))).ToArray();
			Dictionary<string, XElement> buttons = views.SelectMany(v => v.Descendants().Where(e => e.Name.LocalName == "Button" && e.Attribute(x + "Name") != null))
				.ToDictionary(e => (string)e.Attribute(x + "Name"));
			string strListContext = (string)views[0].Descendants().Single(e => e.Name.LocalName == "CTestControlListView").Attribute("DataContext") ?? "{Binding}";
			CTestControlViewModel viewModel = new CTestControlViewModel(new CTestControlModel(), null);	// as CTestControlCreationWindow links it
			Dictionary<string, object> tags = new Dictionary<string, object>();	// what the click handlers put into a Tag
			object resolve(object source, string strBinding)
			{
				Match binding = Regex.Match(strBinding, @"^\{Binding ?([\w.\[\]]*)\}$");
				Assert.True(binding.Success, strBinding);	// a plain path, as every binding the two views give a button
				return binding.Groups[1].Value.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Aggregate(source, (o, strPart) =>
				{
					Match part = Regex.Match(strPart, @"^(\w+)(?:\[(\d+)\])?$");
					object value = o?.GetType().GetProperty(part.Groups[1].Value).GetValue(o);
					return part.Groups[2].Success && value is System.Collections.IList list ? list.Cast<object>().ElementAtOrDefault(int.Parse(part.Groups[2].Value)) : value;
				});
			}
			object context(string strButton) => buttons[strButton].Document == views[1] ? resolve(viewModel, strListContext) : viewModel;
			ICommand command(string strButton) => (ICommand)resolve(context(strButton), (string)buttons[strButton].Attribute("Command"));
			object parameter(string strButton)
			{
				string strBinding = (string)buttons[strButton].Attribute("CommandParameter");
				Match tag = Regex.Match(strBinding ?? "", @"^\{Binding Tag, (?:ElementName=(\w+)|RelativeSource=\{RelativeSource Self\})\}$");
				if (tag.Success) return tags.TryGetValue(tag.Groups[1].Success ? tag.Groups[1].Value : strButton, out object value) ? value : null;
				return strBinding == null ? null : resolve(context(strButton), strBinding);
			}
			void click(string strButton) { Assert.True(command(strButton).CanExecute(parameter(strButton))); command(strButton).Execute(parameter(strButton)); }
			Func<string, IEnumerable<string>> testsOf = strFile => new CTestControlModel(CTestControlFile.loadFromXml(strFile)).children.Select(c => c.name);

			Assert.False(command("m_ctrlSaveFileButton").CanExecute(parameter("m_ctrlSaveFileButton")));
			tags["m_ctrlTestControlPathTextBlock"] = new KeyValuePair<bool, string>(true, strControl);
			click("m_ctrlLoadFileButton");
			CTestControlViewModel open = (CTestControlViewModel)viewModel.children.Single();
			Assert.Equal(new[] { "sheetA", "sheetB" }, open.children.Select(c => c.dataModel.name));
			tags["m_ctrlAddTestButton"] = new[] { writeSheet("sheetC") };
			click("m_ctrlAddTestButton");
			click("m_ctrlSaveButton");
			Assert.Equal(new[] { "sheetA", "sheetB", "sheetC" }, testsOf(strControl));
			click("m_ctrlSaveFileButton");

			string strCopy = Path.Combine(s_strDir, "editorCopy.xml");
			tags["m_ctrlTestControlPathTextBlock"] = new KeyValuePair<bool, string>(true, strCopy);
			click("m_ctrlSaveAsFileButton");
			Assert.Equal("editorCopy", open.name);
			click("m_ctrlLoadFileButton");
			Assert.Equal(new[] { "sheetA", "sheetB", "sheetC" }, ((CTestControlViewModel)viewModel.children.Single()).children.Select(c => c.dataModel.name));
			Assert.Equal(strCopy, ((CTestControlViewModel)viewModel.children[0]).path);

			click("m_ctrlNewTestControl");
			Assert.Empty(((CTestControlViewModel)viewModel.children.Single()).children);
			Assert.False(command("m_ctrlSaveFileButton").CanExecute(parameter("m_ctrlSaveFileButton")));
		}

		/// <summary>J4: a configuration step on a hidden parameter finds no other writeable node of it, records a failure and writes nothing (a write needs a connected device).</summary>
		[Fact]
		public void configurationStepRefusesAHiddenParameter()
		{
			CKernel.run(() =>
			{
				CFunctionTestControlUnit controlUnit = new CFunctionTestControlUnit(new CKernelEnvironment());
				controlUnit.TestConfiguration = new CTestConfiguration(CKernel.database);
				CFunctionTest functionTest = new CFunctionTest(controlUnit);
				IBaseTreeNode lengthNode = CKernel.database.currentTreeTable.nodeDictionary[6];	// visible only while P1 == 1
				Assert.False(lengthNode.isItemVisible);

				bool bDone = false;
				CConfigurationParameterItem length = new CConfigurationParameterItem(1, 4, 6, 0, 0, "LEN", "7000", false, "");
				new CConfigureValueTestStep(functionTest, lengthNode, length).run(() => bDone = true);
				Assert.True(bDone);
				Assert.Equal(6, functionTest.failedObjects.Single().ID);
				Assert.Equal("6000", lengthNode.treeItemParameter.Value);
			});
		}

		/// <summary>The add-on's settings (TestCreationDisabled) are the values of its own key under the module.</summary>
		[Fact]
		public void settingsAreReadFromTheAddOnsKey()
		{
			CKernel.run(() =>
			{
				string strKey = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + CKernel.database.getAdditionalValue("ModuleFullKey") + @"\AddOns\AutoTestAddOn";
				Registry.CurrentUser.DeleteSubKeyTree(strKey, false);
				Assert.Empty(CAutoTestAddOnSettings.read(CKernel.database, "AutoTestAddOn"));
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(strKey))
				{
					key.SetValue("TestCreationDisabled", 0);
				}
				Assert.Equal("0", CAutoTestAddOnSettings.read(CKernel.database, "AutoTestAddOn")["TestCreationDisabled"]);
				Registry.CurrentUser.DeleteSubKeyTree(strKey, false);
			});
		}

		/// <summary>A batch run's e-mail report goes to the mail server View4's App.config names, with its log attached.</summary>
		[Fact]
		public void emailReportReachesTheConfiguredServer()
		{
			SmtpSection smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
			Directory.CreateDirectory(s_strDir);
			string strLog = Path.Combine(s_strDir, "MasterLog.txt");
			File.WriteAllText(strLog, "sheetA: failed");
			using (CSmtpServer server = new CSmtpServer(smtp.Network.Port))
			{
				CEmailReports report = new CEmailReports("qa@example.com", s_strDir) { FehlerAnzahl = 2 };
				report.Attachmentpaths.Add(strLog);
				report.sendEmail();
				CMail mail = server.mails.Single();
				Assert.Equal(smtp.From, mail.from);
				Assert.Equal(new[] { "qa@example.com" }, mail.to);
				Assert.Contains("Subject: AutoTest: 2 Fehler", mail.data);
				Assert.Contains("MasterLog.txt", mail.data);
			}
		}
	}
}
