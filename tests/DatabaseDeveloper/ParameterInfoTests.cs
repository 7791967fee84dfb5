using System;
using System.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.Tests.HostModel;
using Xunit;

namespace IXRIRIO.Tests.DatabaseDeveloper
{
	/// <summary>What the developer panel (006, WPF) reads of a node and its parameter, on the shipped Trovis5007 module.</summary>
	[Collection("HostModel")]
	public class ParameterInfoTests
	{
		/// <summary>J5: a node's next id, the parameters its rights and its parameter's communication depend on, array shape, and the flag-change watch.</summary>
		[Fact]
		public void panelReadsDependenciesAndWatchesFlagChanges()
		{
			CKernel.run(() =>
			{
				IBaseTreeTable tree = CKernel.database.currentTreeTable;
				IBaseTreeNode lengthNode = tree.nodeDictionary[6];	// VISIBLE "P1 == 1", below directory 1
				Assert.Equal(8, tree.getNextIDOfNode(lengthNode));	// node 7 is only in version 2
				Assert.Equal(new[] { 1 }, tree.getDependentParameters("Default", 6, TDependencyResolveFlags.None).Select(p => p.id));
				IBaseParameter unit = CKernel.database.currentParameterTable.parameters[5];
				Assert.Equal(new[] { 6 }, unit.getDependentParameters("Default", TDependencyResolveFlags.ResolveAll).Select(p => p.id));
				Assert.Empty(unit.getDependentParameters("Other", TDependencyResolveFlags.None));
				Assert.Equal(1, ((CBaseParameter)unit).dimension);
				Assert.True(unit.isDefaultValueConst);

				int nChanged = 0;
				TTreeFlagsChangedDelegate watch = (s, e) => nChanged++;
				lengthNode.treeFlagsChangedEvent += watch;
				CKernel.database.currentParameterTable.parameters[1].Value = "1";
				CKernel.database.currentMainTable.globalValidate();
				lengthNode.treeFlagsChangedEvent -= watch;
				Assert.Equal(1, nChanged);
				Assert.True(lengthNode.isItemVisible);
			});
		}
	}
}
