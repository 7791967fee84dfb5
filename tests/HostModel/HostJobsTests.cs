using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TV4ModuleDatabase;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace IXRIRIO.Tests.HostModel
{
	/// <summary>The host jobs of 039 on the shipped Trovis5007 module (numbers of shared/gaps/039-host-logic.md B).</summary>
	[Collection("HostModel")]
	public class HostJobsTests
	{
		private static IBaseTreeNode node(int a_nTreeID) { return CKernel.database.currentTreeTable.nodeDictionary[a_nTreeID]; }
		private static IBaseParameter parameter(int a_nID) { return CKernel.database.currentParameterTable.parameters[a_nID]; }

		[Fact]
		public void job1_kernelStartsWithDefaults_job11_29_versionSwitchAppliesSettings()
		{
			CKernel.run(() =>
			{
				Assert.Equal("2", parameter(5).Value);
				Assert.False(CKernel.database.currentParameterTable.parameters.ContainsKey(10));
				int nChanged = 0;
				EventHandler handler = (s, e) => nChanged++;
				CKernel.manager.versionChangedEvent += handler;
				CKernel.manager.setVersion(1);
				CKernel.manager.versionChangedEvent -= handler;
				Assert.Equal(1, nChanged);
				Assert.Equal(2, CKernel.database.versionTable.currentVersionNr);
				Assert.Equal("95", parameter(10).Value);	// from Trovis5007_TV4Settings.xml, not the default 100

				// converting back keeps the values both versions have
				parameter(3).Value = "7000";
				bool bDir, bSel, bComm;
				Assert.True(CKernel.manager.convertVersion(1, out bDir, out bSel, out bComm));
				Assert.Equal("7000", parameter(3).Value);
				Assert.Equal(-1, CKernel.database.versionTable.getVersionIndexForVersionNr(9));
			});
			Assert.Throws<FileNotFoundException>(() => new CModuleDatabase(Path.GetTempPath(), "Trovis5007", "eng"));
		}

		[Fact]
		public void job2_3_4_saveLoadAndExport()
		{
			string strDir = Path.Combine(Path.GetTempPath(), "i8host");
			Directory.CreateDirectory(strDir);
			CKernel.run(() =>
			{
				CKernel.database.pushTV4Action(TTV4Action.enter);	// as the edit dialogs do
				parameter(2).Value = "3500";
				parameter(7).Value = "TANK 9";
				CKernel.database.popTV4Action();
				CKernel.manager.saveFileAs(Path.Combine(strDir, "all.tro"), (IBaseDirectoryTreeNode)node(0));
				CKernel.manager.saveFileAs(Path.Combine(strDir, "medium.tro"), (IBaseDirectoryTreeNode)node(8));
				Assert.False(CKernel.manager.isModified());
				CKernel.manager.exportFile(Path.Combine(strDir, "all.xml"), (IBaseDirectoryTreeNode)node(0));

				CKernel.manager.loadDefaults();
				Assert.True(CKernel.manager.loadFile(Path.Combine(strDir, "all.tro")));
				Assert.Equal("3500", parameter(2).Value);
				Assert.Equal(Path.Combine(strDir, "all.tro"), CKernel.manager.fileName);
				Assert.Equal(TParameterDataSource.Edit, ((ITV4Parameter)parameter(2)).parameterSource);
				Assert.Equal("Value edited", CParameterDataSourceToolTipTextProvider.getParameterDataSourceToolTipText(node(3)));
				Assert.Equal("", CParameterDataSourceToolTipTextProvider.getParameterDataSourceToolTipText(node(0)));

				// the subtree file holds the medium's parameters only
				CKernel.manager.loadDefaults();
				Assert.True(CKernel.manager.loadFile(Path.Combine(strDir, "medium.tro")));
				Assert.Equal("TANK 9", parameter(7).Value);
				Assert.Equal("2000", parameter(2).Value);
			});
			CTurboDataSet export = new CTurboDataSet();
			export.readXml(Path.Combine(strDir, "all.xml"));
			CTurboDataTable table = export.getTable("PARAMETER");
			Assert.Equal("3500", table.getItem("ProcessedValue", table.findRowIndex("Name", "Diameter")));
		}
	}
}
