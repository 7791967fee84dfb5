/*
 * Exercises the user's virtual folders: building, reordering, saving to and loading from a data
 * set, and removal on a version switch. Nodes are created through the manager under a directory
 * type. They are saved with saveVirtualTreeToDataset for that type and reloaded with
 * loadVirtualTreeFromDataset, after which the tests find the folder as its parent's last child.
 * The first two tests delete what they added, so the shared kernel's tree is left as before. The
 * third relies on the version switch to drop its nodes.
 */
using System;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.Tests.HostModel;
using IXRIRIO.TrovisView4Logic.Database;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using Xunit;
using static IXRIRIO.Tests.HostCommunication.CHost;

namespace IXRIRIO.Tests.HostCommunication
{
	/// <summary>Separators, value parameters, copied directories and reordering in the user's folders (saving a folder with a link: tests/HostModel).</summary>
	[Collection("HostCommunication")]
	public class VirtualTreeTests
	{
		/// <summary>
		/// A child is a parameter, a separator or a directory, so its name comes from whichever of
		/// the three it carries, checked in that order.
		/// </summary>
		private static string[] names(IBaseTreeNode a_folder)
		{
			return a_folder.childNodes.Select(n => n.treeItemParameter?.name ?? n.treeItemSeparator?.name ?? n.treeItemDirectory.name).ToArray();
		}

		[Fact]
		public void separatorsValueParametersAndCopiedDirectoriesAreReorderedSavedAndLoaded()
		{
			CKernel.run(() =>
			{
				CUserDirectoryType type = new CUserDirectoryType();
				IBaseDirectoryTreeNode root = (IBaseDirectoryTreeNode)node(0);
				ITV4DirectoryTreeNode folder = manager.createVirtualDirectory(root, type);
				ITV4TreeNode separator = manager.createVirtualSeparator(folder);
				// The 40 among these arguments is the value the reloaded copy is checked for
				// further down.
				ITV4TreeNode level = manager.createVirtualValueParameter("Level", folder, TTreeItemFlags.none, "LVL", "", "0", "%", 0, 100, 40, "");
				ITV4TreeNode diameter = manager.addVirtualTreeNode(folder, node(3), type, true);
				ITV4DirectoryTreeNode medium = (ITV4DirectoryTreeNode)manager.addVirtualTreeNodesWithSubParameters(folder, new[] { node(8) }, type)[0];
				// Moving diameter and level in front of the separator yields the order Diameter,
				// Level, New separator, Medium.
				manager.reorderVirtualTreeNodes(new IBaseTreeNode[] { diameter, level }, separator);
				Assert.Equal(new[] { "Diameter", "Level", "New separator", "Medium" }, names(folder));
				Assert.Same(parameter(2), diameter.treeItemParameter);
				Assert.Equal(30, medium.childNodes.Count);	// Medium's 3 parameters and the 27 of the device module's medium data
				// The separator is deleted before saving, so the reloaded folder lists only its
				// three remaining children.
				manager.deleteVirtualTreeNode(separator);

				CTurboDataSet dataset = new CTurboDataSet();
				manager.saveVirtualTreeToDataset(dataset, type);
				manager.deleteVirtualTreeNode(folder);
				Assert.DoesNotContain(folder, root.childNodes);
				manager.loadVirtualTreeFromDataset(dataset, type);
				// The reloaded folder is looked up as the root's last child, where the load places
				// it.
				IBaseTreeNode loaded = root.childNodes.Last();
				Assert.Equal(new[] { "Diameter", "Level", "Medium" }, names(loaded));
				// Index 1 is Level, so its 40 shows that a value parameter keeps its value through
				// the data set.
				Assert.Equal("40", loaded.childNodes[1].treeItemParameter.Value);
				manager.deleteVirtualTreeNode(loaded);
			});
		}

		/// <summary>A tree saved with the module's own folders in it, which are written without a linked ID, loads again.</summary>
		[Fact]
		public void aTreeSavedWithTheModulesOwnFoldersLoadsAgain()
		{
			CKernel.run(() =>
			{
				IDirectoryType type = CNormalDirectoryType.singelton;
				ITV4DirectoryTreeNode folder = manager.createVirtualDirectory((IBaseDirectoryTreeNode)node(1), type);
				((ITV4Directory)folder.treeItemDirectory).currentLanguageName = "Mine";
				CTurboDataSet dataset = new CTurboDataSet();
				// The module's own folder is saved without a linked ID, so the load below must
				// rebuild it from its stored entry alone.
				manager.saveVirtualTreeToDataset(dataset, type);
				manager.deleteVirtualTreeNode(folder);

				manager.loadVirtualTreeFromDataset(dataset, type);
				IBaseTreeNode loaded = node(1).childNodes.Last();
				Assert.Equal("Mine", loaded.treeItemDirectory.name);
				manager.deleteVirtualTreeNode(loaded);
			});
		}

		/// <summary>A version switch removes the user's folders from the node list also when a linked separator was added last.</summary>
		[Fact]
		public void versionSwitchRemovesTheUsersNodesWhenALinkedSeparatorWasAddedLast()
		{
			CKernel.run(() =>
			{
				CUserDirectoryType type = new CUserDirectoryType();
				var nodes = CKernel.database.currentTreeTable.nodeList;
				ITV4DirectoryTreeNode folder = manager.createVirtualDirectory((IBaseDirectoryTreeNode)node(0), type);
				// The linked node is added last in the folder, which is the case the version
				// switch must still clear from the node list.
				ITV4TreeNode separator = manager.addVirtualTreeNode(folder, node(5), type, true);
				// nodes was fetched before the switch, and both checks are made on that same list.
				manager.setVersion(1);
				Assert.DoesNotContain(folder, nodes);
				Assert.DoesNotContain(separator, nodes);
			});
		}
	}
}
