using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;
using IXRIRIO.BaseLayoutEngine;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonAddOn.LinksTable;
using IXRIRIO.CoreObjects;
using IXRIRIO.InfoWindowAddOn;
using IXRIRIO.ScriptingAddOn;
using IXRIRIO.Tests.HostModel;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TWizard;
using IXRIRIO.TWizard.DataModel;
using Microsoft.Win32;
using Xunit;

namespace IXRIRIO.Tests.AddOns
{
	[Collection("HostModel")]
	public class AddOnTests
	{
		/// <summary>The HKLM key under which a module's installation names what an add-on shows for it.</summary>
		private const string ADDON_KEY = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + CKernel.MODULE + @"\AddOns\";

		/// <summary>Writes the keys of the shipped wizard and info window as the module's installation does.</summary>
		private static void install()
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ADDON_KEY + "TWizard"))
			{
				key.SetValue("WizardDir", "Wizard");
				key.SetValue("WizardFile", "Trovis5007_Wizard.xml");
				key.SetValue("Editor", 0);
			}
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ADDON_KEY + "InfoWindowAddOn"))
			{
				key.SetValue("InfoWindowDir", "InfoWindow");
				key.SetValue("InfoWindowFile", "Trovis5007_InfoWindow.xml");
			}
		}

		/// <summary>Deletes those keys and the empty keys above them (a family key makes the host show its library as installed).</summary>
		private static void uninstall()
		{
			Registry.LocalMachine.DeleteSubKeyTree(ADDON_KEY + "TWizard", false);
			Registry.LocalMachine.DeleteSubKeyTree(ADDON_KEY + "InfoWindowAddOn", false);
			for (string strKey = ADDON_KEY.TrimEnd('\\'); strKey != "Software"; strKey = strKey.Substring(0, strKey.LastIndexOf('\\')))
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(strKey))
				{
					if (key != null && (key.SubKeyCount > 0 || key.ValueCount > 0))
						return;
				}
				Registry.LocalMachine.DeleteSubKey(strKey, false);
			}
		}

		/// <summary>
		/// TWizard, created and set up as loadAddOns does with its TV4Families.xml entry, does nothing for
		/// a module without its key (no menu or toolbar items); with the key it reads the wizard the key names (and
		/// then makes its toolbar button and menu entry, WPF controls that Mono can't make).
		/// </summary>
		[Fact]
		public void tWizardNeedsTheModulesKey()
		{
			XElement entry = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TV4Families.program.xml")).Root.Elements("addOn").Single(a => (string)a.Attribute("registryName") == "TWizard");
			Func<ITV4AddOn> create = () => (ITV4AddOn)Activator.CreateInstance(Assembly.Load((string)entry.Attribute("assembly")).GetType((string)entry.Attribute("type")));
			CKernel.run(() =>
			{
				uninstall();
				ITV4AddOn addOn = create();
				addOn.setRegistryPath((string)entry.Attribute("registryName"));
				addOn.setDatabase(CKernel.database);
				Assert.Empty(addOn.addOnMenuItems);
				Assert.Empty(addOn.addOnToolBarItems);

				install();
				try
				{
					addOn = create();
					addOn.setRegistryPath((string)entry.Attribute("registryName"));
					Exception e = Record.Exception(() => addOn.setDatabase(CKernel.database));
					Assert.True(e == null || e is TypeLoadException || e is MissingMethodException, "" + e);
					CTWizardManager manager = (CTWizardManager)typeof(CTWizardAddOn).GetField("m_manager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(addOn);
					Assert.Equal("Trovis5007ContainerWizard", manager.mainTable.commandName);
					Assert.Equal(Path.Combine((string)CKernel.database.getAdditionalValue("ModuleDirectory"), "Wizard"), manager.directory);
				}
				finally { uninstall(); }
			});
		}

		/// <summary>
		/// The Trovis5007 module's shipped wizard and info window, found through the keys its
		/// installation writes and read by the add-ons' data models: the wizard's pages follow its choice, its
		/// folder page names the container folder and its texts show the container's values; the info window's
		/// text shows the diameter and its link button edits the diameter's tree node.
		/// </summary>
		[Fact]
		public void shippedWizardAndInfoWindowAreFoundAndNavigated()
		{
			install();
			try
			{
				CKernel.run(() =>
				{
					string strModuleDirectory = (string)CKernel.database.getAdditionalValue("ModuleDirectory");
					CTurboDataSet dataset = new CTurboDataSet();
					using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ADDON_KEY + "TWizard"))
						dataset.readXml(Path.Combine(strModuleDirectory, (string)key.GetValue("WizardDir"), (string)key.GetValue("WizardFile")));
					CTWizardDataModel wizard = new CTWizardDataModel();
					wizard.loadFromDataset(dataset, "Trovis5000");
					wizard.rm.setLanguage("eng");
					CTWizardLinkResolver resolver = new CTWizardLinkResolver(CKernel.database, wizard.linksTable);
					CChoiceTable choice = wizard.getChoiceFromName("CHOICE_Step");
					resolver.choiseTableDict[choice.name] = choice;
					Func<CPageTable, CPageTable> next = page => page.layoutEntries.Where(e => e.layoutEntryType == CTWizardLayoutEntryType.NextPage)
						.First(e => { CConditionEvaluator condition = new CConditionEvaluator(e.condition, resolver); condition.updateResult(); return condition.currentValue; })
						.Value.entryValue is CPageTableLink link ? link.link : null;

					Assert.Equal("Container wizard", wizard.mainTable.title.value);
					CPageTable start = wizard.mainTable.startPage.link;
					Assert.IsType<CUserPageTable>(start);
					CPageTable container = next(start);
					Assert.IsType<CDirPageTable>(container);
					IBaseTreeNode folder = resolver.getTreeNode((string)container.getLayoutEntryByType(CTWizardLayoutEntryType.DirTreeID).Value.entryValue);
					Assert.Equal(TTreeItemTypes.typeDirectory, folder.treeItemType);
					Assert.Equal(1, folder.id);
					CPageTable summary = next(container);
					choice.currentValue = 2;
					Assert.Same(summary, next(start));
					CBaseValueResolver values = new CBaseValueResolver(wizard.rm, resolver);
					Assert.Equal("Diameter 2000 mm, height 5000 mm", values.parseText(((CLString)summary.getLayoutEntryByType(CLayoutEntryType.Text).Value.entryValue).rawValue, true));

					dataset = new CTurboDataSet();
					using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ADDON_KEY + "InfoWindowAddOn"))
						dataset.readXml(Path.Combine(strModuleDirectory, (string)key.GetValue("InfoWindowDir"), (string)key.GetValue("InfoWindowFile")));
					CInfoWindowDataModel info = new CInfoWindowDataModel(dataset);
					info.rm.setLanguage("eng");
					CLinkResolver links = new CLinkResolver(CKernel.database, info.linksTable);
					values = new CBaseValueResolver(info.rm, links);
					Assert.Equal("Container", values.parseText(info.mainTable.windowTitle, false));
					var entries = info.windowTable.layoutEntries;
					Assert.Equal("Diameter: 2000 mm", values.parseText(((CLString)entries[1].Value.entryValue).rawValue, true));
					Assert.Equal(CInfoWindowLayoutEntryType.LinkButton, entries[2].layoutEntryType);
					Assert.Equal(2, links.getTreeNode(entries[2].getProperty(CInfoWindowPropertyType.link).Value).treeItemParameter.id);
					Assert.Equal("Edit the diameter", values.parseText(((CLString)entries[3].Value.entryValue).rawValue, true));
				});
			}
			finally { uninstall(); }
		}

		/// <summary>
		/// The script list is loaded and saved per version: on a change to version 2 the list of version 1
		/// is kept under 1 and version 2's is shown, and what the user adds then is saved under 2. The add-on is made
		/// without its WPF controls (Mono can't make them), its list and database set as its constructor and
		/// setDatabase set them, and its handler on the host's version change as setDatabase adds it.
		/// </summary>
		[Fact]
		public void scriptListFollowsTheVersion()
		{
			const string KEY = @"Software\IXRIRIO AG\Trovis 6661 TROVIS-VIEW 4\Modules\" + CKernel.MODULE + @"\AddOns\ScriptingAddOn";
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KEY))
			{
				key.SetValue("1", new[] { "one.py" });
				key.SetValue("2", new[] { "two.py" });
			}
			CKernel.run(() =>
			{
				CScriptingAddOn addOn = (CScriptingAddOn)FormatterServices.GetUninitializedObject(typeof(CScriptingAddOn));
				ObservableCollection<CScriptFileDesc> list = new ObservableCollection<CScriptFileDesc>();
				BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
				typeof(CScriptingAddOn).GetField("m_menuScriptNames", flags).SetValue(addOn, list);
				typeof(CScriptingAddOn).GetField("m_db", flags).SetValue(addOn, CKernel.database);
				typeof(CScriptingAddOn).GetMethod("loadScriptsFromRegistry", flags).Invoke(addOn, null);
				IApplicationRemoteControl host = (IApplicationRemoteControl)CKernel.database.getAdditionalValue("ApplicationRemoteControl");
				EventHandler handler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), addOn, "applicationRemoteControl_versionChangedEvent");
				host.versionChangedEvent += handler;
				try
				{
					Assert.Equal(new[] { "one.py" }, list.Select(d => d.filename));
					CKernel.manager.setVersion(1);
					Assert.Equal(new[] { "two.py" }, list.Select(d => d.filename));
					list.Add(new CScriptFileDesc { filename = "three.py" });
					addOn.Dispose();
				}
				finally { host.versionChangedEvent -= handler; }
			});
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KEY))
			{
				Assert.Equal(new[] { "one.py" }, (string[])key.GetValue("1"));
				Assert.Equal(new[] { "two.py", "three.py" }, (string[])key.GetValue("2"));
			}
			Registry.CurrentUser.DeleteSubKeyTree(KEY);
		}

		/// <summary>
		/// What 039's loadAddOns does with each add-on TV4Families.xml lists, short of creating it (the add-ons
		/// are WPF): the assembly loads by name, the type is in it, is an ITV4AddOn and has a parameterless constructor.
		/// </summary>
		[Fact]
		public void listedAddOnsAreAddOnTypes()
		{
			XElement[] addOns = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TV4Families.program.xml")).Root.Elements("addOn").ToArray();
			Assert.Equal(new[] { "UserTreeAddOn", "SearchAddOn", "ScriptingAddOn", "TrendViewerAddOn", "MibeTo", "EmulatorIOCommunication", "TestDeviceAddOn", "AutoTestAddOn", "LorraVia", "DatabaseDeveloperAddOn", "FirmwareUpdateAddOn", "TWizard", "InfoWindowAddOn" }, addOns.Select(a => (string)a.Attribute("registryName")));
			foreach (XElement addOn in addOns)
			{
				Type type = Assembly.Load((string)addOn.Attribute("assembly")).GetType((string)addOn.Attribute("type"));
				Assert.NotNull(type);
				Assert.Contains(typeof(ITV4AddOn), type.GetInterfaces());
				Assert.NotNull(type.GetConstructor(Type.EmptyTypes));
			}
		}

		/// <summary>A Python script sees the open module as db and the kernel as tv4, and changes both.</summary>
		[Fact]
		public void scriptChangesTheOpenModule()
		{
			string strScript = Path.Combine(Path.GetTempPath(), "AddOnTests_script.py");
			File.WriteAllText(strScript, "p = db.currentParameterTable.parameters[3]\np.Value = str(int(p.Value) + 100)\ntv4.setModified()\n");
			CKernel.run(() =>
			{
				CKernel.manager.clearModified();
				string strBefore = CKernel.database.currentParameterTable.parameters[3].Value;
				CPythonScriptExecuter.doWork(CKernel.database, CKernel.manager, strScript);
				Assert.Equal((int.Parse(strBefore) + 100).ToString(), CKernel.database.currentParameterTable.parameters[3].Value);
				Assert.True(CKernel.manager.isModified());
			});
			File.Delete(strScript);
		}

		/// <summary>The info window's _MAIN settings and _LINKS table as a definition file holds them.</summary>
		[Fact]
		public void infoWindowDefinitionIsRead()
		{
			CTurboDataTable main = new CTurboDataTable("_MAIN");
			main.addColumn("ID");
			main.addColumn("Value");
			main.addRow(" DefaultDock ", "right");
			main.addRow("AllowedDocking", "All");
			main.addRow("RequestedWidth", "12,5");
			main.addRow("Order", "3");
			CInfoWindowMainTable settings = new CInfoWindowMainTable(main);
			Assert.Equal(TDockSituations.right, settings.defaultDock);
			Assert.Equal(TDockSituations.All, settings.allowedDocking);
			Assert.Equal(12.5, settings.requestedWidth);
			Assert.Equal(3, settings.order);
			main.addRow("Colour", "red");
			Assert.Throws<Exception>(() => new CInfoWindowMainTable(main));

			CTurboDataTable links = new CTurboDataTable("_LINKS");
			links.addColumn("ID");
			links.addColumn("Link");
			links.addRow("temp", "&T12");
			links.addRow("mode", "&7");
			links.addRow("temp", "&T13");
			CInfoWindowLinksTable table = new CInfoWindowLinksTable(links);
			Assert.Equal(3, table.links.Count);
			Assert.True(table.linksDict["temp"].link.isTreeLink);
			Assert.Equal(12, table.linksDict["temp"].link.linkID);
			Assert.False(table.linksDict["mode"].link.isTreeLink);
			Assert.Equal(7, table.linksDict["mode"].link.linkID);
		}
	}
}
