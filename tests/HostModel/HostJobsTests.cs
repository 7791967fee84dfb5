using System;
using System.IO;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4ModuleDatabase;
using Xunit;

namespace IXRIRIO.Tests.HostModel
{
	public class HostJobsTests
	{
		[Fact]
		public void kernelStartsForTheShippedModule()
		{
			CModuleDatabase database = new CModuleDatabase("Trovis5000\\Trovis5007", "eng");
			CTV4ApplicationControlManager manager = CTV4ApplicationControlManager.applicationControlManager;
			manager.init(database);
			Assert.Equal("2", database.currentParameterTable.parameters[5].Value);
		}
	}
}
