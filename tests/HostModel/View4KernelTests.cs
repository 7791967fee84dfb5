using System;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests.HostModel
{
	/// <summary>The kernel side of View4's main window on the shipped Trovis5007 module: its module menu, an offline edit and the filling limit.</summary>
	[Collection("HostModel")]
	public class View4KernelTests
	{
		private static IBaseParameter parameter(int a_nID) { return CKernel.database.currentParameterTable.parameters[a_nID]; }

		/// <summary>The user selects tree nodes in the list and double-clicks; the edit dialog types a value and presses OK.</summary>
		private static void typeInto(int a_nTreeID, string a_strValue)
		{
			CTV4ValueParameter.doEditDelegate dialog = CTV4ValueParameter.editDelegate;
			CTV4ValueParameter.editDelegate = (a_parameter, a_node, a_delayed) => { a_parameter.Value = a_strValue; return new CSimpleActionResult(TResult.ok); };
			try
			{
				CKernel.manager.currentSelectedTreeNodes.Clear();
				CKernel.manager.currentSelectedTreeNodes.Add(CKernel.database.currentTreeTable.nodeDictionary[a_nTreeID]);
				CKernel.manager.editCurrentSelectedTreeNodes();
			}
			finally
			{
				CTV4ValueParameter.editDelegate = dialog;
				CKernel.manager.currentSelectedTreeNodes.Clear();
			}
		}

		[Fact]
		public void theModuleMenuOfVersion2RunsAnEntryByItsIndex()
		{
			CKernel.run(() =>
			{
				CKernel.manager.setVersion(1);
				string[] names = CKernel.database.currentMenuTable.names;
				Assert.Equal(new[] { "calculateContainer", "showFillLevelTable" }, names);
				parameter(2).Value = "3000";
				CKernel.manager.executeMENUEntryFunction(Array.IndexOf(names, "calculateContainer"));
				Assert.Equal(3000, parameter(23).doubleValue, 6);	// a dished end's radius is the diameter
			});
		}

		[Fact]
		public void aDeviceParameterIsEditedOffline()
		{
			CKernel.run(() =>
			{
				Assert.False(CKernel.manager.communicationManager.isDeviceConnectionOpen);
				typeInto(3, "3300");	// P2, the diameter (FLAGS RWC)
				Assert.Equal("3300", parameter(2).Value);
				Assert.Equal(3300, parameter(23).doubleValue, 6);	// and its action ran
			});
		}

		[Fact]
		public void theFillingLimitRecomputesThePermissibleVolume()
		{
			CKernel.run(() =>
			{
				typeInto(25, "5000");	// P29, 50.00 %
				Assert.Equal(0.5 * parameter(25).doubleValue, parameter(28).doubleValue, 6);
				// the container folder back to its defaults runs the action too
				CKernel.manager.setCurrentDirectory((ITV4DirectoryTreeNode)CKernel.database.currentTreeTable.nodeDictionary[1]);
				try
				{
					CKernel.manager.setCurrentDirectoryToDefault();
				}
				finally
				{
					CKernel.manager.setCurrentDirectory((ITV4DirectoryTreeNode)CKernel.database.currentTreeTable.rootNode);
				}
				Assert.Equal(0.95 * parameter(25).doubleValue, parameter(28).doubleValue, 6);
			});
		}
	}
}
