using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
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

		/// <summary>
		/// Each two-way flag box of CParameterInfoControl.xaml binds a settable member of the node or
		/// its parameter (WPF refuses a two-way binding to a read-only one) that reads and sets the model's flag.
		/// </summary>
		[Fact]
		public void panelFlagBoxesBindTheFlagsOfNodeAndParameter()
		{
			string strXaml = File.ReadAllText(CKernel.sourceFile("006_IXRIRIOView4DatabaseDeveloperAdd", "src", "CParameterInfoControl.xaml"));
			string[] paths = Regex.Matches(strXaml, "Binding Path=([\\w.]+), Mode=TwoWay").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
			CKernel.run(() =>
			{
				CBaseTreeNode n = (CBaseTreeNode)CKernel.database.currentTreeTable.nodeDictionary[2];	// P1, FLAGS "RWC", no terms
				CBaseParameter p = (CBaseParameter)n.treeItemParameter;
				Func<char, bool> letter = c => p.getValue("FLAGS").IndexOf(c) >= 0;
				Dictionary<string, Func<bool>> members = new Dictionary<string, Func<bool>>
				{
					{ "isTreeVisible", () => n.isTreeNodeVisible }, { "isTreeReadable", () => n.isTreeNodeReadable },
					{ "isTreeWriteable", () => n.isTreeNodeWriteable }, { "isTreeLocked", () => n.isTreeNodeLocked },
					{ "isAction", () => p.actionFlag }, { "isExecute", () => p.executeFlag }, { "isInvalid", () => p.invalidFlag },
					{ "isModified", () => p.modifiedFlag }, { "isReadable", () => p.readFlag }, { "isWriteable", () => p.writeFlag },
					{ "isVisible", () => p.visibleFlag }, { "keepUnchangedByLoadingDefault", () => p.keepUnchangedByLoadingDefaultFlag },
					{ "isCommunication", () => (p.parameterFlags & TParameterFlags.hasCommunication) != 0 },
					{ "isInfo", () => (p.parameterFlags & TParameterFlags.hasInfo) != 0 },
					{ "isLocked", () => letter('L') }, { "isDirect", () => letter('D') }, { "isLowerLimit", () => letter('N') }, { "isUpperLimit", () => letter('X') },
				};
				Assert.Equal(members.Keys.OrderBy(k => k), paths.Select(k => k.Replace("treeItemParameter.", "")).OrderBy(k => k));
				Assert.True(p.isReadable && p.isWriteable && p.isCommunication && p.isVisible && !p.isAction && !p.isLocked);
				foreach (string strPath in paths)
				{
					object source = strPath.StartsWith("treeItemParameter.") ? (object)p : n;
					string strName = strPath.Split('.').Last();
					PropertyInfo property = source.GetType().GetProperty(strName);
					Assert.True(property?.GetSetMethod() != null, strPath);
					bool bBefore = members[strName]();
					Assert.Equal(bBefore, (bool)property.GetValue(source));
					property.SetValue(source, !bBefore);
					Assert.Equal(strName == "isInvalid" ? bBefore : !bBefore, members[strName]());	// invalid follows the value
					property.SetValue(source, bBefore);
					Assert.Equal(bBefore, members[strName]());
				}
			});
		}
	}
}
