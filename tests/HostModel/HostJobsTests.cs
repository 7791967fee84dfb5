/*
 * Exercises the kernel's host-side jobs on the Trovis5007 module: switching and converting
 * versions, saving, loading and exporting .tro files, refusing foreign files, setting values to
 * min, max or default, navigating directories by user level, context menus, debounced rebuild
 * events, the command bus, help entries, file naming, languages, the modified state and virtual
 * user trees. Most tests run their body through CKernel.run, which queues it on the kernel's
 * single thread and first resets the version, the language and the defaults. Every test that
 * attaches an event handler detaches it again before it ends, and the one that raises the user
 * level sets it back to 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TV4ModuleDatabase;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace IXRIRIO.Tests.HostModel
{
	/// <summary>The host jobs of 039 on the shipped Trovis5007 module.</summary>
	/// <summary>The type of a user's folders, as the user tree add-on has one.</summary>
	internal class CUserDirectoryType : IDirectoryType
	{
		/// <summary>
		/// Printable, searchable and editable, but hidden from the normal tree and from navigation;
		/// null images are enough because no window draws them.
		/// </summary>
		public bool isPrintable => true;
		public bool isVisibleInNormalTree => false;
		public bool isSearchable => true;
		public System.Windows.Media.ImageSource closedFolderImage => null;
		public System.Windows.Media.ImageSource openFolderImage => null;
		public bool isInNavigation => false;
		public bool isDragAndDropMoveAllowed => true;
		public bool isCutable => true;
		public bool isPasteable => true;
		public bool isDeleteable => true;
	}

	[Collection("HostModel")]
	public class HostJobsTests
	{
		/// <summary>
		/// Nodes and parameters are looked up by ID in the current tables, so after a version
		/// switch the same ID resolves against the new version's tables.
		/// </summary>
		private static IBaseTreeNode node(int a_nTreeID) { return CKernel.database.currentTreeTable.nodeDictionary[a_nTreeID]; }
		private static IBaseParameter parameter(int a_nID) { return CKernel.database.currentParameterTable.parameters[a_nID]; }

		[Fact]
		public void kernelStartsWithDefaults_versionSwitchAppliesSettings()
		{
			CKernel.run(() =>
			{
				Assert.Equal("2", parameter(5).Value);
				// Parameter 10 exists only in the second version, so it is absent until
				// setVersion(1).
				Assert.False(CKernel.database.currentParameterTable.parameters.ContainsKey(10));
				int nChanged = 0;
				EventHandler handler = (s, e) => nChanged++;
				CKernel.manager.versionChangedEvent += handler;
				// Opening node 8 first makes the later reset of the current directory to the root
				// observable.
				Assert.True(CKernel.manager.openDirectory((IBaseDirectoryTreeNode)node(8)));
				// setVersion takes an index: index 1 is version number 2, as the asserts below
				// show.
				CKernel.manager.setVersion(1);
				CKernel.manager.versionChangedEvent -= handler;
				Assert.Equal(1, nChanged);
				// the open directory of the old version's tree gives way to the new root
				Assert.Same(CKernel.database.currentTreeTable.rootNode, CKernel.manager.currentDirectory);
				Assert.Equal(2, CKernel.database.versionTable.currentVersionNr);
				Assert.Equal("95", parameter(10).Value);	// from Trovis5007_TV4Settings.xml, not the default 100

				// converting back keeps the values both versions have
				parameter(3).Value = "7000";
				bool bDir, bSel, bComm;
				Assert.True(CKernel.manager.convertVersion(1, out bDir, out bSel, out bComm));
				Assert.Equal("7000", parameter(3).Value);
				// A version number the module lacks gives index -1.
				Assert.Equal(-1, CKernel.database.versionTable.getVersionIndexForVersionNr(9));
			});
			// A folder without the module's files makes the constructor throw.
			Assert.Throws<FileNotFoundException>(() => new CModuleDatabase(Path.GetTempPath(), "Trovis5007", "eng"));
			// a module opened before a language is chosen shows its texts by their ID
			Assert.Equal("$130", new CModuleDatabase(CKernel.MODULE, null).translateString(130));
		}

		[Fact]
		public void saveLoadAndExport()
		{
			// A fixed temp folder, whose files are overwritten on each run.
			string strDir = Path.Combine(Path.GetTempPath(), "i8host");
			Directory.CreateDirectory(strDir);
			CKernel.run(() =>
			{
				CKernel.database.pushTV4Action(TTV4Action.enter);	// as the edit dialogs do
				parameter(2).Value = "3500";
				parameter(7).Value = "TANK 9";
				CKernel.database.popTV4Action();
				// Node 0 saves the whole tree; node 8 saves only its subtree, as the second load
				// shows.
				CKernel.manager.saveFileAs(Path.Combine(strDir, "all.tro"), (IBaseDirectoryTreeNode)node(0));
				CKernel.manager.saveFileAs(Path.Combine(strDir, "medium.tro"), (IBaseDirectoryTreeNode)node(8));
				// Saving clears the modified flag.
				Assert.False(CKernel.manager.isModified());
				CKernel.manager.exportFile(Path.Combine(strDir, "all.xml"), (IBaseDirectoryTreeNode)node(0));

				// Defaults are loaded first, so the 3500 that follows can only come from the file.
				CKernel.manager.loadDefaults();
				Assert.True(CKernel.manager.loadFile(Path.Combine(strDir, "all.tro")));
				Assert.Equal("3500", parameter(2).Value);
				Assert.Equal(Path.Combine(strDir, "all.tro"), CKernel.manager.fileName);
				// The loaded value keeps Edit as its source, and node 3 shows the matching
				// tooltip; the root node 0 has no tooltip text.
				Assert.Equal(TParameterDataSource.Edit, ((ITV4Parameter)parameter(2)).parameterSource);
				Assert.Equal("Value edited", CParameterDataSourceToolTipTextProvider.getParameterDataSourceToolTipText(node(3)));
				Assert.Equal("", CParameterDataSourceToolTipTextProvider.getParameterDataSourceToolTipText(node(0)));

				// the subtree file holds the medium's parameters only
				CKernel.manager.loadDefaults();
				Assert.True(CKernel.manager.loadFile(Path.Combine(strDir, "medium.tro")));
				Assert.Equal("TANK 9", parameter(7).Value);
				// Parameter 2 stays at its default 2000 because medium.tro does not carry it.
				Assert.Equal("2000", parameter(2).Value);
			});
			// The export is read back on the test thread after the kernel body has finished; the
			// PARAMETER row named Diameter holds the edited value.
			CTurboDataSet export = new CTurboDataSet();
			export.readXml(Path.Combine(strDir, "all.xml"));
			CTurboDataTable table = export.getTable("PARAMETER");
			Assert.Equal("3500", table.getItem("ProcessedValue", table.findRowIndex("Name", "Diameter")));
		}

		[Fact]
		public void filesOfAnotherDeviceOrUnknownVersionAreRefused()
		{
			string strOther = Path.Combine(Path.GetTempPath(), "i8other.tro"), strUnknown = Path.Combine(Path.GetTempPath(), "i8unknown.tro");
			// Two headers: one with an unknown device name, and one with the right device but
			// version 9, which the module does not have.
			new CTroFile(new CTroProjectData(), new CTroHeaderData("Trovis9999", "1", 330, false, "test"), new CTroParameterData()).writeToFile(strOther);
			new CTroFile(new CTroProjectData(), new CTroHeaderData("Trovis5007", "9", 330, false, "test"), new CTroParameterData()).writeToFile(strUnknown);
			CKernel.run(() =>
			{
				// This loadFile returns a result code rather than a bool, so the two refusals can
				// be told apart.
				Assert.Equal(CTV4FileOperationManager.LoadFileResult.WRONG_DEVICE, CKernel.manager.fileOperationManager.loadFile(strOther, CKernel.manager, null, false));
				Assert.Equal(CTV4FileOperationManager.LoadFileResult.NO_FITTING_VERSION, CKernel.manager.fileOperationManager.loadFile(strUnknown, CKernel.manager, null, false));
			});
		}

		[Fact]
		public void versionListOfTheModule()
		{
			// The version list is parsed in German straight from the module folder, without the
			// kernel.
			CVersionXMLParser parser = new CVersionXMLParser(CKernel.MODULE, "deu");
			Assert.True(parser.languageSupported);
			Assert.Equal("TROVIS 5007", parser.translatedModuleName);
			Assert.Equal(new[] { 1, 2 }, parser.versionInfos.Select(v => v.version));
			Assert.Equal("Version 2.00", parser.versionInfos[1].translatedVersionName);
			Assert.Equal("Die Datei wurde mit einer anderen Version gespeichert.", parser.loadFileMissmatchVersionMessage);
			// The module offers no French texts.
			Assert.False(new CVersionXMLParser(CKernel.MODULE, "fra").languageSupported);
		}

		[Fact]
		public void setToMinMaxDefaultSparesLockedNodes()
		{
			CKernel.run(() =>
			{
				// Node 3 holds parameter 2, whose maximum is 20000; setting it to max counts as an
				// edit.
				CKernel.manager.setTreeNodesToMax(new[] { node(3) });
				Assert.Equal("20000", parameter(2).Value);
				Assert.Equal(TParameterDataSource.Edit, ((ITV4Parameter)parameter(2)).parameterSource);
				CKernel.manager.setTreeNodesToMin(new[] { node(9) });
				Assert.Equal("0", parameter(5).Value);
				Assert.True(node(10).isItemLocked);	// density is locked while the unit is %
				// The locked node is skipped, so parameter 6 keeps 1000.
				CKernel.manager.setTreeNodesToMax(new[] { node(10) });
				Assert.Equal("1000", parameter(6).Value);
				// Resetting directory node 8 also resets its children, bringing parameter 5 back
				// to the default 2 seen in the first test.
				CKernel.manager.setTreeNodesToDefault(new[] { node(8) });
				Assert.Equal("2", parameter(5).Value);
			});
		}

		[Fact]
		public void navigationSkipsHiddenDirectories()
		{
			CKernel.run(() =>
			{
				// Only the two successful opens raise the event; the refused one does not, hence
				// the count of 2.
				int nChanged = 0;
				EventHandler handler = (s, e) => nChanged++;
				CKernel.manager.currentDirectoryChangedEvent += handler;
				Assert.True(CKernel.manager.openDirectory((IBaseDirectoryTreeNode)node(8)));
				Assert.Same(node(8), CKernel.manager.currentDirectory);
				Assert.False(CKernel.manager.openDirectory((IBaseDirectoryTreeNode)node(12)));	// status needs user level 1
				CKernel.database.userLevel = 1;
				Assert.True(CKernel.manager.openDirectory((IBaseDirectoryTreeNode)node(12)));
				// Reset here because CKernel.run resets only the version, the language and the
				// defaults, not the user level.
				CKernel.database.userLevel = 0;
				CKernel.manager.currentDirectoryChangedEvent -= handler;
				Assert.Equal(2, nChanged);
			});
		}

		[Fact]
		public void treeContextMenuFollowsOnlineState()
		{
			CKernel.run(() =>
			{
				// Each call rebuilds the menu for node 8 in the given online state and returns
				// whether the single entry of the requested type is enabled; Single fails if that
				// entry is missing or appears twice.
				Func<bool, CTV4ContextMenuItem.TContextMenuEntryType, bool> enabled = (bOnline, type) =>
				{
					CKernel.manager.createTreeViewContextMenuItems((ITV4DirectoryTreeNode)node(8), bOnline);
					return CKernel.manager.treeViewContextMenuItems.Single(i => i.contextMenuType == type).enabled;
				};
				Assert.True(enabled(false, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_ResetToDefault));
				Assert.True(enabled(false, CTV4ContextMenuItem.TContextMenuEntryType.cmtContextMenu_ExportToFile));
				Assert.False(enabled(true, CTV4ContextMenuItem.TContextMenuEntryType.cmlContextMenu_ResetToDefault));
				Assert.False(enabled(true, CTV4ContextMenuItem.TContextMenuEntryType.cmtContextMenu_ExportToFile));
			});
		}

		[Fact]
		public void rebuildEventsComeOnTheTimerAfterTheDebounce()
		{
			CKernel.run(() =>
			{
				int nParameters = 0, nAll = 0;
				EventHandler onParameters = (s, e) => nParameters++;
				EventHandler<CRebuildAllEventArgs> onAll = (s, e) => nAll++;
				// This first fireEvents(true) runs before the handlers are attached, so nothing it
				// raises is counted.
				CKernel.manager.fireEvents(true);
				CKernel.manager.parametersRebuildAndTreeVisualsEvent += onParameters;
				CKernel.manager.allChangedEvent += onAll;
				parameter(3).Value = "4000";
				CKernel.manager.fireEvents();
				// Three timer ticks after the change raise nothing, and the event arrives on the
				// fourth, so the debounce here lasts four ticks.
				for (int i = 0; i < 3; i++) CKernel.manager.fireEventsTick(null, EventArgs.Empty);
				Assert.Equal(0, nParameters);
				CKernel.manager.fireEventsTick(null, EventArgs.Empty);
				Assert.Equal(1, nParameters);
				// invalidateAll followed by fireEvents(true) raises allChangedEvent once, without
				// any ticks.
				CKernel.manager.invalidateAll();
				CKernel.manager.fireEvents(true);
				CKernel.manager.parametersRebuildAndTreeVisualsEvent -= onParameters;
				CKernel.manager.allChangedEvent -= onAll;
				Assert.Equal(1, nAll);
			});
		}

		[Fact]
		public void commandBusCallsEveryRegisteredDelegate()
		{
			// Runs on the test thread without CKernel.run. The bus calls every delegate registered
			// under a name, in order of registration; an unknown name calls nothing and does not
			// throw.
			List<string> calls = new List<string>();
			CKernel.manager.registerCommand("i8.echo", new Action<string>(s => calls.Add("a" + s)));
			CKernel.manager.registerCommand("i8.echo", new Action<string>(s => calls.Add("b" + s)));
			CKernel.manager.executeCommand("i8.echo", "1");
			CKernel.manager.executeCommand("i8.unknown", "2");
			Assert.Equal(new[] { "a1", "b1" }, calls);
		}

		[Fact]
		public void helpFileNameLanguageAndVersionInfo()
		{
			CKernel.run(() =>
			{
				// the data sheet's file is missing, so only the manual's link is offered
				CHelpEntry entry = new CHelpFileManager(CKernel.database).getHelpEntries().Single();
				Assert.Equal("Manual", entry.name);
				Assert.True(entry.isHttpLink);

				// With the format set and naming enabled, fileName is built from the format, and
				// the slash in parameter 7's value comes out as an underscore.
				CKernel.manager.filenameManager.setFormatString("%T %1P");
				CKernel.manager.filenameManager.isEnabled = true;
				parameter(7).Value = "A/B";
				Assert.Equal("Trovis5007 A_B.tro_Trovis5000", CKernel.manager.fileName);
				CKernel.manager.filenameManager.isEnabled = false;

				CKernel.database.language = "deu";
				Assert.Equal("Durchmesser", parameter(2).name);
				Assert.Equal("Data sheet", CKernel.database.translateString(62));	// "$$" takes the English text
				bool bDefault = false;
				EventHandler handler = (s, e) => bDefault = true;
				// Choosing a language the module lacks raises moduleLoadedInDefaultLanguageEvent,
				// and parameter names fall back to English.
				CKernel.database.moduleLoadedInDefaultLanguageEvent += handler;
				Assert.False(CKernel.database.isLanguageAvailable("fra"));
				CKernel.database.language = "fra";
				CKernel.database.moduleLoadedInDefaultLanguageEvent -= handler;
				Assert.True(bDefault);
				Assert.Equal("Diameter", parameter(2).name);

				CTV4VersionInfo info = CKernel.manager.getVersionInfo();
				Assert.Equal("v1.02.00034", info.programVersionText);
				Assert.Equal("(not installed)", info.libraryVersionText);
			});
		}

		[Fact]
		public void modifiedStateAndSaveRequired()
		{
			CKernel.run(() =>
			{
				// Once the modified flag is cleared, checkSaveRequired returns true without asking
				// the host callback; after an edit it asks the callback exactly once.
				CKernel.manager.clearModified();
				int nAsked = CKernel.saveRequiredAsked;
				Assert.True(CKernel.manager.checkSaveRequired());
				Assert.Equal(nAsked, CKernel.saveRequiredAsked);
				parameter(4).Value = "9000";
				Assert.True(CKernel.manager.isModified());
				Assert.True(CKernel.manager.checkSaveRequired());
				Assert.Equal(nAsked + 1, CKernel.saveRequiredAsked);
				// A handler that sets cancelClosing makes appClosing return false.
				EventHandler<CAppClosingEventArgs> veto = (s, e) => e.cancelClosing = true;
				CKernel.manager.appClosingEvent += veto;
				Assert.False(CKernel.manager.appClosing());
				CKernel.manager.appClosingEvent -= veto;
			});
		}

		[Fact]
		public void userTreeIsSavedAndLoadedAgain()
		{
			CKernel.run(() =>
			{
				IDirectoryType type = new CUserDirectoryType();
				// A virtual folder under the root holds a link to node 3, and the link resolves to
				// parameter 2.
				ITV4DirectoryTreeNode folder = CKernel.manager.createVirtualDirectory((IBaseDirectoryTreeNode)node(0), type);
				((ITV4Directory)folder.treeItemDirectory).currentLanguageName = "Mine";
				ITV4TreeNode link = CKernel.manager.addVirtualTreeNode(folder, node(3), type, true);
				Assert.Same(parameter(2), link.treeItemParameter);
				CTurboDataSet dataSet = new CTurboDataSet();
				// The virtual tree of this directory type is saved and then deleted, so the load
				// must recreate it.
				CKernel.manager.saveVirtualTreeToDataset(dataSet, type);
				CKernel.manager.deleteVirtualTreeNode(folder);
				Assert.DoesNotContain(folder, CKernel.database.currentTreeTable.nodeList);

				CKernel.manager.loadVirtualTreeFromDataset(dataSet, type);
				// The reloaded folder is taken to be the last directory node in the list.
				IBaseTreeNode loaded = CKernel.database.currentTreeTable.nodeList.Last(n => n.treeItemType == TTreeItemTypes.directory);
				Assert.Equal("Mine", loaded.treeItemDirectory.name);
				Assert.Same(parameter(2), loaded.childNodes.Single().treeItemParameter);
				CKernel.manager.deleteVirtualTreeNode(loaded);

				// a tree saved with version 2 does not load into version 1
				CKernel.manager.setVersion(1);
				CKernel.manager.createVirtualDirectory((IBaseDirectoryTreeNode)node(0), type);
				CTurboDataSet version2 = new CTurboDataSet();
				CKernel.manager.saveVirtualTreeToDataset(version2, type);
				CKernel.manager.setVersion(0);
				Assert.Contains("Version 2.00", Assert.Throws<Exception>(() => CKernel.manager.loadVirtualTreeFromDataset(version2, type)).Message);
			});
		}
	}
}
