using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using IXRIRIO.ScriptingAddOn;
using IXRIRIO.Tests.HostModel;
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
			Assert.Equal(new[] { "UserTreeAddOn", "SearchAddOn", "ScriptingAddOn" }, addOns.Select(a => (string)a.Attribute("registryName")));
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
	}
}
