using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using IXRIRIO.InfoWindowAddOn;
using IXRIRIO.ScriptingAddOn;
using IXRIRIO.Tests.HostModel;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests.AddOns
{
	[Collection("HostModel")]
	public class AddOnTests
	{
		/// <summary>
		/// What 039's loadAddOns does with each add-on TV4Families.xml lists, short of creating it (the add-ons
		/// are WPF): the assembly loads by name, the type is in it, is an ITV4AddOn and has a parameterless constructor.
		/// </summary>
		[Fact]
		public void listedAddOnsAreAddOnTypes()
		{
			XElement[] addOns = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TV4Families.program.xml")).Root.Elements("addOn").ToArray();
			Assert.Equal(new[] { "UserTreeAddOn", "SearchAddOn", "ScriptingAddOn", "TrendViewerAddOn", "MibeTo", "EmulatorIOCommunication", "TestDeviceAddOn", "AutoTestAddOn", "LorraVia", "DatabaseDeveloperAddOn", "FirmwareUpdateAddOn", "InfoWindowAddOn" }, addOns.Select(a => (string)a.Attribute("registryName")));
			foreach (XElement addOn in addOns)
			{
				Type type = Assembly.Load((string)addOn.Attribute("assembly")).GetType((string)addOn.Attribute("type"));
				Assert.NotNull(type);
				Assert.Contains(typeof(ITV4AddOn), type.GetInterfaces());
				Assert.NotNull(type.GetConstructor(Type.EmptyTypes));
			}
		}

		/// <summary>024 job 1: a Python script sees the open module as db and the kernel as tv4, and changes both.</summary>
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

		/// <summary>018 job 2: the info window's _MAIN settings and _LINKS table as a definition file holds them.</summary>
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
