using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;

namespace IXRIRIO.TrovisView4Logic
{
	/// <summary>
	/// Implementation of the View Kernel.
	/// It is not derived from CTV4ApplicationControlManagerBase, because this class is provided by the framework and the View Kernel doesn't know the
	/// framework.
	///
	/// Singleton.
	/// </summary>
	public partial class CTV4ApplicationControlManager : IXRIRIO.TV4Interfaces.IApplicationRemoteControl, IApplicationControlManagerBase, IKernelControlManagerBase, IDisposable
	{
		internal static ITrovisView4LogicProvider provider { get; } = new CWindowsTrovisView4LogicProvider();

		// singleton management
		private static CTV4ApplicationControlManager m_ApplicationControlManager = new CTV4ApplicationControlManager();

		public static CTV4ApplicationControlManager applicationControlManager
		{
			get
			{
				return m_ApplicationControlManager;
			}
		}

		/// <summary>
		/// Infos about the current measurement project like: creation time, who.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public CTroProjectData projectData { get; set; }

		/// <summary>
		/// Delegate for loading a file. Asks the user for loading a file.
		/// </summary>
		/// <remarks>
		/// The delegate must update the current file state information: FileName, ModuleKey, VersionNr.
		/// Application dependend.
		/// </remarks>
		public delegate bool loadFileAskUserDelegate();

		public loadFileAskUserDelegate loadFileAskUserCallback
		{
			set;
			get;
		}

		public delegate void newFileDelegate();

		/// <summary>
		/// Delegate for saving the current file.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public delegate bool saveFileAskUserDelegate(IBaseDirectoryTreeNode a_directoryTreeNode);

		public saveFileAskUserDelegate saveFileAskUserCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate for saving the current file with a new name.
		/// </summary>
		/// <remarks>
		/// The delegate must update the current file state information: FileName.
		/// Application dependend.
		/// </remarks>
		public delegate bool saveFileAsAskUserDelegate(IBaseDirectoryTreeNode a_directoryTreeNode);

		public saveFileAsAskUserDelegate saveFileAsAskUserCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate for checking, if the current file must be saved before unloading it.
		/// </summary>
		/// <remarks>
		/// Asks the user and returns false if the operation was cancelled.
		/// Application dependend.
		/// </remarks>
		public delegate bool checkSaveRequiredDelegate();

		public checkSaveRequiredDelegate checkSaveRequiredCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate for checking, if a file must be reloaded when loaded again.
		/// </summary>
		/// <remarks>
		/// Asks the user and returns false if the operation was cancelled.To be called before the current file is unloaded.
		/// Application dependend.
		/// </remarks>
		public delegate bool checkReloadDelegate();

		public checkReloadDelegate checkReloadCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate called when trying to save a parameter set, while the current parameter set is inconsistent.
		/// </summary>
		/// <remarks>
		/// Asks the user and returns false if the operation was cancelled.
		/// Application dependend.
		/// </remarks>
		public delegate bool inconsistentSaveDatasetDelegate();

		public inconsistentSaveDatasetDelegate inconsistentSaveDatasetCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate called to print the given directory.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public delegate void printDirectoryDelegate(IBaseDirectoryTreeNode a_treeNode, CTroProjectData a_projectData);

		public printDirectoryDelegate printDirectoryCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate called to print the content of the given directory.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public delegate void printViewContentDelegate(IBaseDirectoryTreeNode a_treeNode);

		public printViewContentDelegate printViewContentCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate called to print the content of the given FrameworkElement.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public delegate void printFrameworkElementDelegate(FrameworkElement a_frameworkElement);

		public printFrameworkElementDelegate printFrameworkElementCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate called to let the user choose a FileName for exporting the current parameter set.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public delegate string showExportDialogDelegate();

		public showExportDialogDelegate showExportCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate called to do drag'n'drop of the given nodes.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public delegate void doDragNDropDelete(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation);

		public doDragNDropDelete doDragNDropCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate called to get the outer rectangle of a GUI element.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// Return value must be CRect4.
		/// </remarks>
		public delegate object getGUIElementRectDelegate(string a_strGUIElementName);

		public getGUIElementRectDelegate getGUIElementRectCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate called to get the outer rectangle of a tree node.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// Return value must be CRect4.
		/// </remarks>
		public delegate object getTreeNodeRectDelegate(IBaseTreeNode a_treeNode);

		public getTreeNodeRectDelegate getTreeNodeRectCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate called to show a handled exception
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public delegate void showHandledExceptionDelegate(Exception a_exception);

		public showHandledExceptionDelegate showHandledExceptionCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate called to make a tree node visible in the user interface
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public delegate void ensureVisibilityOfTreeNodeDelegate(IBaseTreeNode a_treeNode);

		public ensureVisibilityOfTreeNodeDelegate ensureVisibilityOfTreeNodeCallback
		{
			set;
			get;
		}

		/// <summary>
		/// Delegate called to focus a tree node in the user interface
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public delegate void focusTreeNodeDelegate(IBaseTreeNode a_treeNode);

		public focusTreeNodeDelegate focusTreeNodeCallback
		{
			set;
			get;
		}

		/// <summary>
		/// stop the online mode if an online error occurs.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public bool stopOnlineModeOnError
		{
			get;
			set;
		}

		/// <summary>
		/// Sets the current directory.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void setCurrentDirectory(ITV4DirectoryTreeNode a_directory)
		{
			if (a_directory == null)
			{
				throw new ArgumentException("Current Directory must be !=null", "a_directory");
			}
			m_currentDirectory = a_directory;
			currentDirectoryChangedEvent?.Invoke(this, EventArgs.Empty);

			try
			{
				((CTV4Directory)m_currentDirectory.treeItemDirectory).sif.updateToSIF();
			}
			catch (Exception exc)
			{
				showHandledExceptionCallback(exc);
			}
			communicationManager.currentDirectoryChanged();
		}

		/// <summary>
		/// Redo the last communication tast after a version change.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void redoLastCommunication(object a_command, bool a_bCurrentDirectoryConverted, bool a_bSelectedTreeNodesConverted, bool a_bCurrentCommTreeNodeConverted)
		{
			CTV4BaseCommunicationCommand command = (CTV4BaseCommunicationCommand)a_command;

			if (m_currentOperation == TOperation.connectAndDoEdit)
			{
				if (a_bSelectedTreeNodesConverted)
				{
					editCurrentSelectedTreeNodes();
				}
				else
				{
					m_currentOperation = TOperation.none;
					beginDisconnectFromDevice(command.guid, command.callback, command.tag);
				}
			}
			else if (m_currentOperation == TOperation.connectAndExecuteMENUEntryFunction)
			{
				int index = -1;
				if (m_Database.currentMenuTable != null)
				{
					index = Array.IndexOf<string>(m_Database.currentMenuTable.names, m_strLastMENUEntryFunctionName);
				}
				if (index >= 0)
				{
					executeMENUEntryFunction(index);
				}
				else
				{
					m_currentOperation = TOperation.none;
				}
			}
			else
			{
				communicationManager.redoLastCommunication(command, a_bCurrentDirectoryConverted, a_bSelectedTreeNodesConverted, a_bCurrentCommTreeNodeConverted);
			}
		}

		/// <summary>
		/// The database version.
		/// </summary>
		public CTV4BaseDatabase database
		{
			get
			{
				return m_Database;
			}
		}

		/// <summary>
		/// Database version number could have changed.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void setVersion(int a_nVersionIndex)
		{
			// No work is done when the index is unchanged. In that case no versionChangingEvent or
			// versionChangedEvent is raised either.
			if (m_Database.versionTable.currentVersionIndex == a_nVersionIndex)
			{
				return;
			}
			versionChangingEvent?.Invoke(this, EventArgs.Empty);

			// Turn off event processing, otherwise the _MAIN Table will load the device specific defaults, which would overwrite the complete dataset
			database.currentMainTable.sdcCurrentProtocolIndexChanged -= new EventHandler(currentMainTable_currentProtocolIndexChanged);
			((CTV4VersionTable)m_Database.versionTable).setCurrentVersionIndex(a_nVersionIndex);
			// always set sdcCurrentProtocolTableIndex
			// to Universal_Device to avoid
			// conflicts because of wrong index values
			m_Database.currentMainTable.sdcCurrentProtocolIndex = 0;
			// Turn on event processing again
			database.currentMainTable.sdcCurrentProtocolIndexChanged += new EventHandler(currentMainTable_currentProtocolIndexChanged);

			// The resetParameter action brackets the default load and the SIF re-initialisation.
			// Each push needs a matching popTV4Action.
			m_Database.pushTV4Action(TTV4Action.resetParameter);
			m_Database.currentTreeTable.loadDefaults(true);
			// The protocol index is set to 0 again after loadDefaults, this time with the handler
			// attached. This starts communication init and global validation for the new version.
			m_Database.currentMainTable.sdcCurrentProtocolIndex = 0;
			CTV4Clipboard.clipboard.data.Clear();
			m_virtualTreeManager.clearAll();

			// initialize Sifs
			HashSet<ISIFDataCoreWrapper> sifHashSet = new HashSet<ISIFDataCoreWrapper>();
			foreach (CTV4Directory directory in m_Database.directoryTable.directories.Values)
			{
				if (!sifHashSet.Contains(directory.sif))
				{
					sifHashSet.Add(directory.sif);
					try
					{
						directory.sif.reinitialize();
					}
					catch (Exception exc)
					{
						showHandledExceptionCallback(exc);
					}
				}
			}
			m_Database.popTV4Action();

			// File names are rebuilt from the new version's tables. This must come after the
			// version switch.
			filenameManager.init(m_Database);

			// The old version's tree nodes are gone, so an open directory restarts at the new root.
			if (m_currentDirectory != null)
			{
				setCurrentDirectory((ITV4DirectoryTreeNode)m_Database.currentTreeTable.rootNode);
			}
			setInconsistentDeviceDataset();
			onVersionChanged();
		}

		/// <summary>
		/// Event triggered when the database version is going to be changed.
		/// GUI update are not allowed.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler versionChangingEvent;

		/// <summary>
		/// Event triggered when the database version has been changed.
		/// All actions invoked by this event must update the whole GUI.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler versionChangedEvent;

		/// <summary>
		/// Event triggered when the setVersion method has been called but the version has not been changed.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler versionNotChangedEvent;

		/// <summary>
		/// Event triggered if a version compatibility range is used for the current version.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler compatibilityRangeUsedEvent;

		/// <summary>
		/// Sets a desired software version, which is supported by the current loaded database. If the desired version is from a higher startup mode, the
		/// database will switch to that startup mode.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public bool convertVersion(int a_nVersionNr, out bool a_bCurrentDirectoryConverted, out bool a_bSelectedTreeNodesConverted, out bool a_bCurrentCommTreeNodesConverted)
		{
			a_bCurrentDirectoryConverted = false;
			a_bSelectedTreeNodesConverted = false;
			a_bCurrentCommTreeNodesConverted = false;
			// Selection and communication nodes are saved as full name plus id, because the node
			// objects themselves are replaced when the version converts.
			List<TTreeNodeFindInfo> currentSelectionList = saveCurrentSelectionState();
			List<TTreeNodeFindInfo> currentCommunicationList = saveCurrentCommunicationTreeNodesState();

			versionChangingEvent?.Invoke(this, EventArgs.Empty);
			// Turn off event processing, otherwise the _MAIN Table will load the device specific defaults, which would overwrite the complete dataset
			database.currentMainTable.sdcCurrentProtocolIndexChanged -= new EventHandler(currentMainTable_currentProtocolIndexChanged);

			bool doLoadDefaults;
			string currProtocolName = database.currentMainTable.currentSdcProtocolTable.protocolName;
			// doLoadDefaults reports whether the conversion replaced the tree with defaults. It
			// decides below whether this counts as a version change or a no-change.
			bool convertRes = ((CTV4VersionTable)database.versionTable).convertVersion(m_Database.versionTable.getVersionIndexForVersionNr(a_nVersionNr), out doLoadDefaults);

			// Turn on event processing again
			database.currentMainTable.sdcCurrentProtocolIndexChanged += new EventHandler(currentMainTable_currentProtocolIndexChanged);
			// The protocol is looked up by name, because its index can differ in the new _MAIN
			// table. If it is missing, index 0 is selected before the throw, so the table still
			// has a valid protocol. The selection is not restored in that case.
			int index = 0;
			bool protocolFound = false;
			foreach (IBaseSdcTable sdcProtocol in database.currentMainTable.sdcProtcolTables)
			{
				if (sdcProtocol.protocolName == currProtocolName)
				{
					database.currentMainTable.sdcCurrentProtocolIndex = index;
					protocolFound = true;
					break;
				}
				index++;
			}
			if (!protocolFound)
			{
				database.currentMainTable.sdcCurrentProtocolIndex = 0;
				throw new Exception("Unable to find the current communication protocol in the new _MAIN table.");
			}

			if (doLoadDefaults)
			{
				setInconsistentDeviceDataset();
				CTV4Clipboard.clipboard.data.Clear();
				m_virtualTreeManager.clearAll();
			}

			// recreate filenames which are changed after version change
			filenameManager.init(m_Database);

			// Exactly one of versionChangedEvent and versionNotChangedEvent is raised, chosen by
			// doLoadDefaults.
			if (doLoadDefaults)
			{
				onVersionChanged();
			}
			else
			{
				versionNotChangedEvent?.Invoke(this, EventArgs.Empty);
			}

			// The selection is restored only when the conversion succeeded. Otherwise all out
			// flags stay false.
			if (convertRes)
			{
				restoreCurrentSelectionState(currentSelectionList, out a_bCurrentDirectoryConverted, out a_bSelectedTreeNodesConverted);
				restoreCurrentCommTreeNode(currentCommunicationList, out a_bCurrentCommTreeNodesConverted);
			}

			fireEvents();

			return doLoadDefaults;
		}

		private void onVersionChanged()
		{
			versionChangedEvent?.Invoke(this, EventArgs.Empty);
			// lastUsedModule is stored as "moduleFullKey:versionNr", for example "MOD:3".
			provider.lastUsedModule = database.moduleFullKey + ":" + database.versionTable.currentVersionNr;
		}

		internal void onCompatibilityRangeUsed()
		{
			compatibilityRangeUsedEvent?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Event triggered after defaults were loaded.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler defaultsLoadedEvent;

		/// <summary>
		/// Load all Device specific settings without changing version.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void loadDefaults()
		{
			m_Database.pushTV4Action(TTV4Action.resetParameter);
			m_Database.currentTreeTable.loadDefaults(false);
			CTV4Clipboard.clipboard.data.Clear();

			// initialize Sifs
			HashSet<ISIFDataCoreWrapper> sifHashSet = new HashSet<ISIFDataCoreWrapper>();
			// Unlike setVersion, this walks the tree nodes of the current tree table, not the
			// directory table. Only SIFs reachable from the tree are reinitialised.
			foreach (IBaseTreeNode node in m_Database.currentTreeTable.nodeList)
			{
				if (node.treeItemType == TTreeItemTypes.directory)
				{
					CTV4Directory directory = node.treeItemDirectory as CTV4Directory;
					if (!sifHashSet.Contains(directory.sif))
					{
						sifHashSet.Add(directory.sif);
						try
						{
							directory.sif.reinitialize();
						}
						catch (Exception exc)
						{
							showHandledExceptionCallback(exc);
						}
					}
				}
			}
			m_Database.popTV4Action();

			setInconsistentDeviceDataset();
			fireEvents();
			defaultsLoadedEvent?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Print the given directory.
		/// Application calls automatically: Edit(...)
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void printDirectory(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			if (printDirectoryCallback == null)
				throw new NotSupportedException();

			printDirectoryCallback(a_directoryTreeNode, projectData);
		}

		/// <summary>
		/// Print the content of the given directory.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void printViewContent(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			if (printViewContentCallback == null)
				throw new NotSupportedException();

			printViewContentCallback(a_directoryTreeNode);
		}

		/// <summary>
		/// Print the given FrameworkElement
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void printFrameworkElement(FrameworkElement a_frameworkElement)
		{
			if (printFrameworkElementCallback == null)
				throw new NotSupportedException();

			printFrameworkElementCallback(a_frameworkElement);
		}

		/// <summary>
		/// Export the values of all directories with includeFlag==true and individualFlag==true to file a_dataset.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void exportFileDialog(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			if (showExportCallback != null)
			{
				string strFilename = showExportCallback();
				if (!string.IsNullOrEmpty(strFilename))
				{
					exportFile(strFilename, a_directoryTreeNode);
				}
			}
		}

		/// <summary>
		/// Writes a PARAMETER table and the data of every SIF reached, into one XML dataset. Column
		/// order matters: exportTreeNode fills slots 0 to 7 by position, and then add-on columns in
		/// the same order they are added here.
		/// </summary>
		public void exportFile(string a_strFilename, IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			CTurboDataSet dataset = new CTurboDataSet();
			CTurboDataTable parameterTable = new CTurboDataTable("PARAMETER");
			parameterTable.addColumn("ID#");
			parameterTable.addColumn("Name");
			parameterTable.addColumn("ShortName");
			parameterTable.addColumn("ProcessedValue");
			parameterTable.addColumn("Unit");
			parameterTable.addColumn("Comment");
			parameterTable.addColumn("Origin");
			parameterTable.addColumn("HelpText");
			// Add-on columns are appended in add-on order, and only those with includeInExport
			// set. exportTreeNode walks the same sequence, so the two loops must stay identical.
			foreach (ITV4AddOn addOn in addOns)
			{
				if (addOn.addOnListViewColumns != null)
				{
					foreach (IAddOnListViewColumn column in addOn.addOnListViewColumns)
					{
						if (column.includeInExport)
							parameterTable.addColumn(column.columnExportName);
					}
				}
			}

			exportTreeNode(parameterTable, a_directoryTreeNode);
			HashSet<ISIFDataCoreWrapper> sifHashSet = new HashSet<ISIFDataCoreWrapper>();
			exportSifs(dataset, a_directoryTreeNode, sifHashSet);

			dataset.addTable(parameterTable);
			dataset.saveXml(a_strFilename);
		}

		/// <summary>
		/// Walks the whole subtree, hidden nodes included. The shared set makes sure each SIF is
		/// exported once, even when many directories use it.
		/// </summary>
		private void exportSifs(CTurboDataSet a_ds, IBaseTreeNode a_treeNode, HashSet<ISIFDataCoreWrapper> a_sifHashSet)
		{
			if (a_treeNode.treeItemType == TTreeItemTypes.directory)
			{
				if (a_treeNode.treeItemDirectory.hasSIF)
				{
					CTV4Directory directory = (CTV4Directory)a_treeNode.treeItemDirectory;
					if (!a_sifHashSet.Contains(directory.sif))
					{
						directory.sif.exportToDataSet(a_ds);
						a_sifHashSet.Add(directory.sif);
					}
				}
			}

			foreach (IBaseTreeNode childNode in a_treeNode.childNodes)
			{
				exportSifs(a_ds, childNode, a_sifHashSet);
			}
		}

		/// <summary>
		/// Hidden nodes produce no row, but their children are still visited. A visible child of a
		/// hidden directory is therefore exported.
		/// </summary>
		private void exportTreeNode(CTurboDataTable a_parameterTable, IBaseTreeNode a_treeNode)
		{
			if (a_treeNode.isItemVisible)
			{
				switch (a_treeNode.treeItemType)
				{
					case TTreeItemTypes.separator:
						{
							break;
						}
					case TTreeItemTypes.parameter:
						{
							string[] strValues = new string[a_parameterTable.columnCount];
							strValues[0] = a_treeNode.treeItemParameter.id.ToString();
							strValues[1] = a_treeNode.treeItemParameter.name;
							strValues[2] = a_treeNode.treeItemParameter.shortName;
							strValues[3] = a_treeNode.treeItemParameter.getProcessed();
							strValues[4] = a_treeNode.treeItemParameter.unit;
							strValues[5] = a_treeNode.treeItemParameter.comment;
							string paramDataSourceToolTipText = CParameterDataSourceToolTipTextProvider.getParameterDataSourceToolTipText(a_treeNode);
							strValues[6] = paramDataSourceToolTipText;
							strValues[7] = a_treeNode.help;

							// Slot 8 is the first add-on column, right after the eight fixed
							// columns. Example: two exported add-on columns land in slots 8 and 9.
							int dataColumn = 8;
							foreach (ITV4AddOn addOn in addOns)
							{
								if (addOn.addOnListViewColumns != null)
								{
									foreach (IAddOnListViewColumn column in addOn.addOnListViewColumns)
									{
										if (column.includeInExport)
										{
											strValues[dataColumn] = column.getColumnExportValue((ITV4TreeNode)a_treeNode);
											dataColumn++;
										}
									}
								}
							}
							a_parameterTable.addRow(strValues);
							break;
						}
					case TTreeItemTypes.directory:
						{
							// A directory row fills only the eight fixed columns, with "Directory"
							// in the ID# slot.
							a_parameterTable.addRow(new string[] { "Directory", a_treeNode.treeItemDirectory.name, "", "", "", "", "", a_treeNode.help });
							break;
						}
					default:
						{
							throw new ArgumentOutOfRangeException();
						}
				}
			}
			foreach (IBaseTreeNode childNode in a_treeNode.childNodes)
			{
				exportTreeNode(a_parameterTable, childNode);
			}
		}

		//====================================================================================================//
		// Virtual Tree Table                                                                                 //
		//====================================================================================================//

		/// <summary>
		/// Use this function to create a virtual directory, i.e. a new directory that contains existing parameters
		/// Virtual trees can be saved/loaded separately from the actual default tree.
		/// You can use the functions SaveVirtualTreeToDataset and LoadVirtualTreeFromDataset to save/restore your
		/// virtual tree.
		/// You can change the orders of trees with the function ReorderVirtualTreeNodes.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public ITV4DirectoryTreeNode createVirtualDirectory(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode, IDirectoryType a_directoryType)
		{
			CVirtualDirectoryTreeNode newVirtualDirectory = m_virtualTreeManager.createVirtualDirectory(CTV4LanguageManager.languageManager.getString("strUnnamedFolder"), (ITV4DirectoryTreeNode)a_ParentDirectoryTreeNode, a_directoryType);
			m_virtualTreeManager.rebuildTreeFlags();
			return newVirtualDirectory;
		}

		/// <summary>
		/// Use this function to create a new virtual separator.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public ITV4TreeNode createVirtualSeparator(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode)
		{
			CVirtualSeparatorTreeNode newVirtualSeparator = m_virtualTreeManager.createVirtualSeparator(CTV4LanguageManager.languageManager.getString("strUnnamedSeparator"), (ITV4DirectoryTreeNode)a_ParentDirectoryTreeNode);
			m_virtualTreeManager.rebuildTreeFlags();
			return newVirtualSeparator;
		}

		/// <summary>
		/// Use this function to create a value parameter tree node
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public ITV4TreeNode createVirtualValueParameter(string a_strName, IBaseTreeNode a_ParentTreeNode,
			TTreeItemFlags a_treeItemFlags, string a_strShortName, string a_strComment, string a_strEdit, string a_strUnit,
			double a_fMinValue, double a_fMaxValue, double a_fDefaultValue, string a_strCommunicationID, int a_nDesiredParameterID = 0)
		{
			ITV4TreeNode parameter = m_virtualTreeManager.createVirtualValueParameter(a_strName,
				a_ParentTreeNode, a_treeItemFlags,
				a_strShortName, a_strComment, a_strEdit, a_strUnit,
				a_fMinValue, a_fMaxValue, a_fDefaultValue,
				a_nDesiredParameterID, a_strCommunicationID);
			m_virtualTreeManager.rebuildTreeFlags();
			return parameter;
		}

		/// <summary>
		/// Use this function to add the specified original tree node to the virtual tree as link node.
		/// If you are adding a directory, the included parameters and directories are are automatically inserted as well.
		/// To automatically insert the complete tree of any directory, use the function 'RepopulateTreeFromVirtualTable'
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public ITV4TreeNode addVirtualTreeNode(IBaseTreeNode a_ParentTreeNode, IBaseTreeNode a_OriginalTreeNode, IDirectoryType a_directoryType, bool a_bCommit)
		{
			switch (a_OriginalTreeNode.treeItemType)
			{
				case TTreeItemTypes.parameter:
					{
						// A link-to-link chain is followed to the real node, so the new link never
						// points at another link.
						while (a_OriginalTreeNode is CVirtualLinkedParameterTreeNode)
							a_OriginalTreeNode = ((CVirtualLinkedParameterTreeNode)a_OriginalTreeNode).linkedTreeNode;
						CVirtualLinkedParameterTreeNode parameter = m_virtualTreeManager.addVirtualLinkedParameter(a_ParentTreeNode, (CTV4ParameterTreeNode)a_OriginalTreeNode);
						if (a_bCommit)
						{
							m_virtualTreeManager.rebuildTreeFlags();
						}
						return parameter;
					}
				case TTreeItemTypes.directory:
					{
						while (a_OriginalTreeNode is CVirtualLinkedDirectoryTreeNode)
							a_OriginalTreeNode = ((CVirtualLinkedDirectoryTreeNode)a_OriginalTreeNode).linkedTreeNode;
						ITV4TreeNode directory;
						// A purely virtual directory or separator has no original to link to. It
						// is copied instead, with a fresh node and its per-language names
						// duplicated.
						if (a_OriginalTreeNode is CVirtualDirectoryTreeNode)
						{
							directory = m_virtualTreeManager.createVirtualDirectory(a_OriginalTreeNode.treeItemDirectory.name, (ITV4DirectoryTreeNode)a_ParentTreeNode, a_directoryType);
							((CVirtualDirectory)directory.treeItemDirectory).languageDict.Clear();
							foreach (KeyValuePair<string, string> keyValue in ((CVirtualDirectory)a_OriginalTreeNode.treeItemDirectory).languageDict)
							{
								((CVirtualDirectory)directory.treeItemDirectory).languageDict.Add(keyValue.Key, keyValue.Value);
							}
						}
						else
						{
							directory = m_virtualTreeManager.addVirtualLinkedDirectory((ITV4DirectoryTreeNode)a_ParentTreeNode, (ITV4DirectoryTreeNode)a_OriginalTreeNode, a_directoryType);
						}
						if (a_bCommit)
						{
							m_virtualTreeManager.rebuildTreeFlags();
						}
						return directory;
					}
				case TTreeItemTypes.separator:
					{
						while (a_OriginalTreeNode is CVirtualLinkedSeparatorTreeNode)
							a_OriginalTreeNode = ((CVirtualLinkedSeparatorTreeNode)a_OriginalTreeNode).linkedTreeNode;
						ITV4TreeNode separator;
						if (a_OriginalTreeNode is CVirtualSeparatorTreeNode)
						{
							separator = m_virtualTreeManager.createVirtualSeparator(a_OriginalTreeNode.treeItemSeparator.name, (ITV4DirectoryTreeNode)a_ParentTreeNode);
							((CVirtualSeparator)separator.treeItemSeparator).languageDict.Clear();
							foreach (KeyValuePair<string, string> keyValue in ((CVirtualSeparator)a_OriginalTreeNode.treeItemSeparator).languageDict)
							{
								((CVirtualSeparator)separator.treeItemSeparator).languageDict.Add(keyValue.Key, keyValue.Value);
							}
						}
						else
						{
							separator = m_virtualTreeManager.addVirtualLinkedSeparator((ITV4DirectoryTreeNode)a_ParentTreeNode, a_OriginalTreeNode);
						}
						if (a_bCommit)
						{
							m_virtualTreeManager.rebuildTreeFlags();
						}
						return separator;
					}
				default:
					{
						// undefined treenode type
						throw new Exception();
					}
			}//switch
		}

		/// <summary>
		/// Use this function to add the specified treenode and all directories and parameters from the includeflag directories to the virtual tree as link node.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public IList<ITV4TreeNode> addVirtualTreeNodesWithSubParameters(ITV4DirectoryTreeNode a_ParentDirectoryTreeNode, IList<IBaseTreeNode> a_OriginalTreeNodes, IDirectoryType a_directoryType)
		{
			// Nodes are processed in list order, so a directory comes before its contents.
			// newParentCache maps each original node to its new virtual node, so a child attaches
			// under its already copied parent. A node given twice (once directly, once inside a
			// selected directory) makes the Add call throw on the duplicate key.
			List<ITV4TreeNode> newNodes = new List<ITV4TreeNode>(a_OriginalTreeNodes.Count);

			Dictionary<IBaseTreeNode, IBaseTreeNode> newParentCache = new Dictionary<IBaseTreeNode, IBaseTreeNode>(a_OriginalTreeNodes.Count);

			List<IBaseTreeNode> parentsAndOriginalTreeNodes = new List<IBaseTreeNode>(a_OriginalTreeNodes.Count);

			// add treenodes and subdirectories
			foreach (IBaseTreeNode originalTreeNode in a_OriginalTreeNodes)
			{
				if (originalTreeNode.treeItemType == TTreeItemTypes.parameter)
				{
					parentsAndOriginalTreeNodes.Add(originalTreeNode);
				}
				if (originalTreeNode.treeItemType == TTreeItemTypes.directory)
				{
					parentsAndOriginalTreeNodes.Add(originalTreeNode);
					parentsAndOriginalTreeNodes.AddRange((originalTreeNode as ITV4DirectoryTreeNode).getAllTreeNodesInDirectory(true));
				}
			}

			foreach (ITV4TreeNode treeNode in parentsAndOriginalTreeNodes)
			{
				ITV4TreeNode newVirtualTreeNode;
				if (treeNode.parentTreeNode != null && newParentCache.ContainsKey(treeNode.parentTreeNode))
				{
					// Commit is false for each single node. The tree flags are rebuilt once at the
					// end, not once per node.
					newVirtualTreeNode = addVirtualTreeNode(newParentCache[treeNode.parentTreeNode], treeNode, a_directoryType, false);
				}
				else
				{
					newVirtualTreeNode = addVirtualTreeNode(a_ParentDirectoryTreeNode, treeNode, a_directoryType, false);
				}
				newParentCache.Add(treeNode, newVirtualTreeNode);
				newNodes.Add(newVirtualTreeNode);
			}

			m_virtualTreeManager.rebuildTreeFlags();

			return newNodes;
		}

		/// <summary>
		/// Use this function to delete the specified tree node from the virtual tree.
		/// Link nodes will simply be removed. Source nodes of virtual treenodes will delete the source treenode
		/// from the original tree! So you can get virtual copies from an original tree, and edit and save them separately.
		/// It is not possible to delete parameters that are located in the default tree.
		///
		/// If you want to clear the complete virtual tree, call "ClearAll" in the CTreeManager.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void deleteVirtualTreeNode(IBaseTreeNode a_TreeNodeToDelete)
		{
			switch (a_TreeNodeToDelete.treeItemType)
			{
				case TTreeItemTypes.parameter:
					m_virtualTreeManager.deleteOrRemoveVirtualParameter(a_TreeNodeToDelete);
					break;
				case TTreeItemTypes.directory:
					m_virtualTreeManager.deleteOrRemoveVirtualDirectory((ITV4DirectoryTreeNode)a_TreeNodeToDelete);
					break;
				case TTreeItemTypes.separator:
					m_virtualTreeManager.deleteOrRemoveVirtualSeparator(a_TreeNodeToDelete);
					break;
				default:
					throw new ArgumentException();
			}
		}

		/// <summary>
		/// Use this function to reorder the specified TreeNodes in the virtual table.
		/// Link nodes will simply be removed. Virtual copies will delete the Parameter from the original tree!
		///
		/// The position of the other treenodes will automatically be adapted.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void reorderVirtualTreeNodes(IList<IBaseTreeNode> a_VirtualTreeNodes, IBaseTreeNode a_InsertAtVirtualTreeNode)
		{
			m_virtualTreeManager.reorderVirtualTreeNodes(a_VirtualTreeNodes, a_InsertAtVirtualTreeNode);
		}

		/// <summary>
		/// Saves all data about the virtual tree to a DataSet
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void saveVirtualTreeToDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType)
		{
			m_virtualTreeManager.saveVirtualTreeToDataset(a_dataset, a_dirType);
		}

		/// <summary>
		/// Use this function to load all data about the virtual tree from a dataset
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void loadVirtualTreeFromDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType)
		{
			m_virtualTreeManager.loadVirtualTreeFromDataset(a_dataset, a_dirType);
		}

		/// <summary>
		/// Do drag'n'drop of the given nodes.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void doDragNDrop(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation)
		{
			if (doDragNDropCallback != null)
			{
				doDragNDropCallback(a_source, a_nodes, a_operation);
			}
		}

		/// <summary>
		/// Returns the internal clipboard data.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public List<IBaseTreeNode> clipboardData
		{
			get
			{
				return CTV4Clipboard.clipboard.data;
			}
		}

		//====================================================================================================//
		// Events                                                                                             //
		//====================================================================================================//

		/// <summary>
		/// Event triggered when loading of a file is starting.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<CFileOperationEventArgs> startLoadingFileEvent
		{
			add
			{
				fileOperationManager.startLoadingFileEvent += value;
			}
			remove
			{
				fileOperationManager.startLoadingFileEvent -= value;
			}
		}

		/// <summary>
		/// Event triggered when loading of a file is finished.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<CFileOperationEventArgs> finishLoadingFileEvent
		{
			add
			{
				fileOperationManager.finishLoadingFileEvent += value;
			}
			remove
			{
				fileOperationManager.finishLoadingFileEvent -= value;
			}
		}

		/// <summary>
		/// Event triggered when saving of a file is finished.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<CFileOperationEventArgs> saveFileEvent
		{
			add
			{
				fileOperationManager.saveFileEvent += value;
			}
			remove
			{
				fileOperationManager.saveFileEvent -= value;

			}
		}

		/// <summary>
		/// Event triggered when saving of a file is finished.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<CTroFileIDEventArgs> saveTroFileIDEvent
		{
			add
			{
				fileOperationManager.saveTroFileIDEvent += value;
			}
			remove
			{
				fileOperationManager.saveTroFileIDEvent -= value;
			}
		}

		/// <summary>
		/// Event triggered when loading of a file is finished.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<CTroFileIDEventArgs> loadTroFileIDEvent
		{
			add
			{
				fileOperationManager.loadTroFileIDEvent += value;
			}
			remove
			{
				fileOperationManager.loadTroFileIDEvent -= value;
			}
		}

		/// <summary>
		/// Event triggered after an application event.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler appStartedEvent;

		/// <summary>
		/// Event triggered after parameter and all options in table were computed because the current directory was changed.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler parametersRebuildAndTreeVisualsEvent
		{
			add
			{
				m_viewChangeManager.parametersRebuildAndTreeVisualsEvent += value;
			}
			remove
			{
				m_viewChangeManager.parametersRebuildAndTreeVisualsEvent -= value;;
			}
		}

		/// <summary>
		/// Event triggered after everything was rebuilt.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<CRebuildAllEventArgs> allChangedEvent
		{
			add
			{
				m_viewChangeManager.allChangedEvent += value;
			}
			remove
			{
				m_viewChangeManager.allChangedEvent -= value;;
			}
		}

		/// <summary>
		/// Event triggered nothing should be rebuilt.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler rebuildNothingEvent
		{
			add
			{
				m_viewChangeManager.rebuildNothingEvent += value;
			}
			remove
			{
				m_viewChangeManager.rebuildNothingEvent -= value;;
			}
		}

		public void fireEvents()
		{
			fireEvents(false);
		}

		/// <summary>
		/// Fires all events that were suspended since the last call to FireEvents().
		/// Evnets are suspended by calling SuspendEvents.
		/// To immediately fire events suspended by SuppendEvents(), call FireEvents(true).
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void fireEvents(bool a_bForce)
		{
			// A forced call fires at once and restarts the wait. A normal call only marks events
			// as pending, and fireEventsTick delivers them later.
			if (a_bForce)
			{
				m_bFireEventsWaiting = false;
				m_nFireEventsWaitTime = FIRE_EVENT_WAIT_TIME;
				m_viewChangeManager.fireEvents(a_bForce);
				return;
			}
			m_bFireEventsWaiting = true;
		}

		/// <summary>
		/// Suspends the event system, ie it suspends all computed events.
		/// These events are set to the firing queue.
		/// The queued events are fired when fireEvents() is called.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void suspendEventSystem()
		{
			m_viewChangeManager.suspendEventSystem();
		}

		/// <summary>
		/// Resumes all suspended events, ie/ replacess all suspended computed events to their undelayed state.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void resumeEventSystem()
		{
			m_viewChangeManager.resumeEventSystem();
		}

		/// <summary>
		/// Force rebuild all.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void invalidateAll()
		{
			m_viewChangeManager.signalRebuildAll();
		}

		/// <summary>
		/// Used to delay triggering of events raised by availability and error states.
		/// For example 1000 in a numbox would trigger an error state event on every input character, which would result in heavy GUI flickering.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void fireEventsTick(object sender, EventArgs args)
		{
			// This is a debounce. After each fire, FIRE_EVENT_WAIT_TIME (3) ticks must pass before
			// pending events fire again, so a burst of edits gives at most one update every 4
			// ticks.
			if (m_nFireEventsWaitTime > 0)
			{
				m_nFireEventsWaitTime--;
				return;
			}
			if (m_bFireEventsWaiting)
			{
				m_bFireEventsWaiting = false;
				m_nFireEventsWaitTime = FIRE_EVENT_WAIT_TIME;
				m_viewChangeManager.fireEvents(false);
			}
		}

		//====================================================================================================//
		// Communication                                                                                      //
		//====================================================================================================//

		/// <summary>
		/// Call this to register a communication thread at the application control manager.
		/// The thread must provide an IInvokeObject via the GetInvokeObject method.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public CTV4CommunicationManager communicationManager
		{
			get { return m_communicationManager.Value; }
		}

		/// <summary>
		/// Object used to invoke delegates in the user interface thread.
		/// </summary>
		public IInvokeObject invokeObject
		{
			get;
			set;
		}

		private Guid m_EditConnectGuid = Guid.NewGuid();

		/// <summary>
		/// Edit all the currently selected nodes in the listview.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void editCurrentSelectedTreeNodes()
		{
			// The selection is copied first, because doEdit can open a directory and change the
			// live collection during the loop.
			IBaseTreeNode[] currentSelectedTreeNodesCopy = new IBaseTreeNode[currentSelectedTreeNodes.Count];
			currentSelectedTreeNodes.CopyTo(currentSelectedTreeNodesCopy, 0);

			// If the device is not connected and any selected parameter needs communication, the
			// edit is deferred. The operation is recorded and a connect is started.
			// communicationThread_communicationCommandDoneEvent calls this method again once the
			// connect succeeds.
			if (!communicationManager.communicationThread.isServerConnected || !communicationManager.communicationThread.isDeviceConnectionOpen)
			{
				foreach (IBaseTreeNode node in currentSelectedTreeNodesCopy)
				{
					if (node.treeItemType == TTreeItemTypes.parameter && node.treeItemParameter.communicationFlag)
					{
						m_currentOperation = TOperation.connectAndDoEdit;
						communicationManager.doCommunication(TCommunicationCommand.connect, m_EditConnectGuid);
						return;
					}
				}
			}

			foreach (IBaseTreeNode node in currentSelectedTreeNodesCopy)
			{
				doEdit(node);
			}

			// After a deferred edit finishes, the connection opened just for it is closed again,
			// using the same guid.
			if (m_currentOperation == TOperation.connectAndDoEdit)
			{
				m_currentOperation = TOperation.none;
				beginDisconnectFromDevice(m_EditConnectGuid, null, null);
			}
		}

		/// <summary>
		/// Sets all the currently selected tree nodes to their default value.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void setCurrentSelectedTreeNodesToDefault()
		{
			if (isOnlineMode)
			{
				IBaseTreeNode[] nodes = new IBaseTreeNode[currentSelectedTreeNodes.Count];
				currentSelectedTreeNodes.CopyTo(nodes, 0);
				foreach (IBaseTreeNode node in nodes)
				{
					if (node.treeItemType == TTreeItemTypes.parameter)
					{
						doEditParameter(node, node.treeItemParameter.defaultValue);
					}
				}
			}
			else
			{
				m_Database.setTreeNodesToSpecialValue(currentSelectedTreeNodes, CTV4BaseDatabase.TSpecialParameterValue.defaultValue);
			}
			fireEvents();
		}

		/// <summary>
		/// Sets all the currently selected tree nodes to their minimum value.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void setCurrentSelectedTreeNodesToMin()
		{
			if (isOnlineMode)
			{
				IBaseTreeNode[] nodes = new IBaseTreeNode[currentSelectedTreeNodes.Count];
				currentSelectedTreeNodes.CopyTo(nodes, 0);
				foreach (IBaseTreeNode node in nodes)
				{
					if (node.treeItemType == TTreeItemTypes.parameter)
					{
						// The "r" format with the invariant culture gives a round-trippable
						// string, so the value written online is exactly minValue.
						doEditParameter(node, node.treeItemParameter.minValue.ToString("r", CultureInfo.InvariantCulture));
					}
				}
			}
			else
			{
				m_Database.setTreeNodesToSpecialValue(currentSelectedTreeNodes, CTV4BaseDatabase.TSpecialParameterValue.minValue);
			}
			fireEvents();
		}

		/// <summary>
		/// Sets all the currently selected tree nodes to their maximum value.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void setCurrentSelectedTreeNodesToMax()
		{
			if (isOnlineMode)
			{
				IBaseTreeNode[] nodes = new IBaseTreeNode[currentSelectedTreeNodes.Count];
				currentSelectedTreeNodes.CopyTo(nodes, 0);
				foreach (IBaseTreeNode node in nodes)
				{
					if (node.treeItemType == TTreeItemTypes.parameter)
					{
						doEditParameter(node, node.treeItemParameter.maxValue.ToString("r", CultureInfo.InvariantCulture));
					}
				}
			}
			else
			{
				m_Database.setTreeNodesToSpecialValue(currentSelectedTreeNodes, CTV4BaseDatabase.TSpecialParameterValue.maxValue);
			}
			fireEvents();
		}

		/// <summary>
		/// Sets the current directory to its default values.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void setCurrentDirectoryToDefault()
		{
			// Directory-wide and list-based resets work offline only.
			if (isOnlineMode)
				throw new NotImplementedException();

			m_Database.setTreeNodesToSpecialValue(new IBaseTreeNode[] { currentDirectory }, CTV4BaseDatabase.TSpecialParameterValue.defaultValue);
			fireEvents();
		}

		/// <summary>
		/// Sets the given tree nodes to their default value.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void setTreeNodesToDefault(IList<IBaseTreeNode> a_treeNodes)
		{
			if (isOnlineMode)
				throw new NotImplementedException();

			m_Database.setTreeNodesToSpecialValue(a_treeNodes, CTV4BaseDatabase.TSpecialParameterValue.defaultValue);
			fireEvents();
		}

		/// <summary>
		/// Sets the given tree nodes to their maximum value.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void setTreeNodesToMax(IList<IBaseTreeNode> a_treeNodes)
		{
			if (isOnlineMode)
				throw new NotImplementedException();

			m_Database.setTreeNodesToSpecialValue(a_treeNodes, CTV4BaseDatabase.TSpecialParameterValue.maxValue);
			fireEvents();
		}

		/// <summary>
		/// Sets the given tree nodes to their minimum value.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void setTreeNodesToMin(IList<IBaseTreeNode> a_treeNodes)
		{
			if (isOnlineMode)
				throw new NotImplementedException();

			m_Database.setTreeNodesToSpecialValue(a_treeNodes, CTV4BaseDatabase.TSpecialParameterValue.minValue);
			fireEvents();
		}

		/// <summary>
		/// Called to register a callback for a command.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void registerCommand(string a_strCommandName, Delegate a_ExecuteCallback)
		{
			lock (m_commandsDict)
			{
				if (!m_commandsDict.ContainsKey(a_strCommandName))
				{
					m_commandsDict.Add(a_strCommandName, new List<Delegate>());
				}
				m_commandsDict[a_strCommandName].Add(a_ExecuteCallback);
			}
		}

		/// <summary>
		/// Called to execute a command with the given parameters.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void executeCommand(string a_strCommandName, params object[] a_args)
		{
			// The delegates are copied under the lock and then called outside it. A callback can
			// therefore register commands without deadlocking. An unknown command name is ignored.
			Delegate[] commands = null;
			lock (m_commandsDict)
			{
				if (!m_commandsDict.ContainsKey(a_strCommandName))
				{
					return;
				}
				commands = m_commandsDict[a_strCommandName]?.ToArray();
			}
			if (commands != null)
			{
				foreach (Delegate command in commands)
				{
					command.DynamicInvoke(a_args);
				}
			}
		}

		/// <summary>
		/// Ensures the visibility of a tree node in the user interface
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void ensureVisibilityOfTreeNode(IBaseTreeNode a_treeNode)
		{
			if (ensureVisibilityOfTreeNodeCallback != null)
			{
				ensureVisibilityOfTreeNodeCallback(a_treeNode);
			}
		}

		/// <summary>
		/// Focus a tree node in the user interface
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void focusTreeNode(IBaseTreeNode a_treeNode)
		{
			if (focusTreeNodeCallback != null)
			{
				focusTreeNodeCallback(a_treeNode);
			}
		}

		/// <summary>
		/// Called when a context menu pops up.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void onContextMenuPopup(object a_sender, CContextMenuPopupEventArgs a_args)
		{
			if (contextMenuPopupEvent != null)
			{
				contextMenuPopupEvent(a_sender, a_args);
			}
		}

		/// <summary>
		/// Event triggered when a context menu pops up.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<CContextMenuPopupEventArgs> contextMenuPopupEvent;

		/// <summary>
		/// Returns the version information of the application.
		/// </summary>
		public CTV4VersionInfo getVersionInfo()
		{
			return provider.getVersionInfo();
		}

		//====================================================================================================//
		// Getters / Setters                                                                                  //
		//====================================================================================================//

		/// <summary>
		/// Is the user interface connected to the device?
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public bool isOnlineMode
		{
			get
			{
				return communicationManager.isOnlineMode;
			}
		}

		/// <summary>
		/// Always returns true for the View kernel.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public bool isUserInterfaceKernel
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Event triggered when isOnlineMode changes.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler isOnlineModeChangedEvent;

		internal void onIsOnlineChanged()
		{
			if (isOnlineModeChangedEvent != null)
			{
				// The handler runs on the UI thread when the caller is on another thread. A full
				// rebuild is always signalled, whether anyone is subscribed or not.
				IInvokeObject invoker = communicationManager.communicationThread.communicationManager.applicationControlManager.invokeObject;
				if (invoker.isInvokeRequired)
				{
					invoker.invoke(new EventHandler(isOnlineModeChangedEvent.Invoke), new object[] { this, EventArgs.Empty });
				}
				else
				{
					isOnlineModeChangedEvent(this, EventArgs.Empty);
				}
			}
			m_viewChangeManager.signalRebuildAll();
		}

		/// <summary>
		/// Called to go online.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void goOnline()
		{
			communicationManager.doCommunication(TCommunicationCommand.goOnline);
		}

		/// <summary>
		/// Called to go off-line.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void goOffline()
		{
			communicationManager.doCommunication(TCommunicationCommand.goOffline);
		}

		/// <summary>
		/// Pauses the initiation of parameter value calculation
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void pauseDatabaseProcessing()
		{
			communicationManager.communicationThread.pauseDatabaseProcessing();
		}

		/// <summary>
		/// Resumes the initiation of parameter value calculation
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void resumeDatabaseProcessing()
		{
			communicationManager.communicationThread.resumeDatabaseProcessing();
		}

		/// <summary>
		/// Event triggered when parameters are read.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<CParameterCommunicationEventArgs> readParametersEvent
		{
			add
			{
				communicationManager.readParametersEvent += value;
			}
			remove
			{
				communicationManager.readParametersEvent -= value;
			}
		}

		/// <summary>
		/// Event triggered when parameters are written.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<CParameterCommunicationEventArgs> writeParametersEvent
		{
			add
			{
				communicationManager.writeParametersEvent += value;
			}
			remove
			{
				communicationManager.writeParametersEvent -= value;
			}
		}

		/// <summary>
		/// Event triggered when parameters are polled.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<CParameterCommunicationEventArgs> readOnlineParametersEvent
		{
			add
			{
				communicationManager.readOnlineParametersEvent += value;
			}
			remove
			{
				communicationManager.readOnlineParametersEvent -= value;
			}
		}

		/// <summary>
		/// Event triggered when the online mode has been switched on or off with no siginificant reason
		/// (e.g. user entered wrong communication parameters, device got switched off)
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<COnlineProblemEventArgs> onlineModeProblemEvent
		{
			add
			{
				communicationManager.communicationThread.onlineModeProblemEvent += value;
			}
			remove
			{
				communicationManager.communicationThread.onlineModeProblemEvent -= value;
			}
		}

		/// <summary>
		/// Event triggered when a fatal communication error occurs.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler fatalCommunicationErrorEvent;

		/// <summary>
		/// Adds a directory to online mode.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void addDirectoryToOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			communicationManager.addDirectoryToOnlineMode(a_directoryTreeNode);
		}

		/// <summary>
		/// Removes a directory from online mode.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void removeDirectoryFromOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			communicationManager.removeDirectoryFromOnlineMode(a_directoryTreeNode);
		}

		/// <summary>
		/// Causes a delegate to be executed in the communication thread.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginExecuteDelegateInCommunicationThread(Delegate a_method, params object[] a_args)
		{
			communicationManager.beginExecuteDelegateInCommunicationThread(a_method, a_args);
		}

		//====================================================================================================//
		// communication service delegates                                                                    //
		//====================================================================================================//

		/// <summary>
		/// Delegate called to make the user interface connect.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginConnectToDevice(Guid a_guid, asyncCommunicationDelegate a_callback, bool a_bCheckVersionAndStatus, object a_tag)
		{
			communicationManager.doCommunication(TCommunicationCommand.connect, a_guid, a_callback, a_bCheckVersionAndStatus, a_tag);
		}

		/// <summary>
		/// Delegate called to make the user interface disconnect.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginDisconnectFromDevice(Guid a_guid, asyncCommunicationDelegate a_callback, object a_tag)
		{
			communicationManager.doCommunication(TCommunicationCommand.disconnect, a_guid, a_callback, a_tag);
		}

		/// <summary>
		/// Called to read the whole device in.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginReadCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag)
		{
			communicationManager.doCommunication(TCommunicationCommand.readDevice, a_callback, a_tag);
		}

		/// <summary>
		/// Called to write the whole device.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginWriteCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag, bool a_bAlwaysConfirmCompleteWrite)
		{
			communicationManager.doCommunication(TCommunicationCommand.writeDevice, a_callback, a_tag, a_bAlwaysConfirmCompleteWrite);
		}

		/// <summary>
		/// Called to read the current directory in.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginReadCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag)
		{
			communicationManager.doCommunication(TCommunicationCommand.readCurrentDirectory, a_callback, a_tag);
		}

		/// <summary>
		/// Called to write the current directory.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginWriteCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag)
		{
			communicationManager.doCommunication(TCommunicationCommand.writeCurrentDirectory, a_callback, a_tag);
		}

		/// <summary>
		/// Called to read tree nodes of the current directory.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginReadTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, object a_tag)
		{
			communicationManager.doCommunication(TCommunicationCommand.readTreeNodes, a_treeNodes, a_bIncludeChildren, a_bShowProgress, a_bCheckStatus, a_bIgnoreCommExceptions, a_callback, a_tag);
		}

		/// <summary>
		/// Called to write tree nodes of the current directory.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginWriteTreeNodes(IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, bool a_bCheckInvalidValues, object a_tag)
		{
			communicationManager.doCommunication(TCommunicationCommand.writeTreeNodes, a_treeNodes, a_bIncludeChildren, a_bShowProgress, a_bCheckStatus, a_bIgnoreCommExceptions, a_callback, a_bCheckInvalidValues, a_tag);
		}

		/// <summary>
		/// Called to read the current directory table in.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginReadCurrentSelectedTreeNodes(asyncCommunicationDelegate a_callback, object a_tag)
		{
			communicationManager.doCommunication(TCommunicationCommand.readSelectedListViewNodes, a_callback, a_tag);
		}

		/// <summary>
		/// Called to write the current directory table.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginWriteCurrentSelectedTreeNodes(asyncCommunicationDelegate a_callback, object a_tag)
		{
			communicationManager.doCommunication(TCommunicationCommand.writeSelectedListViewNodes, a_callback, a_tag);
		}

		/// <summary>
		/// Called to show the connection dialog.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginShowConnectionDialog(asyncCommunicationDelegate a_callback, object a_tag)
		{
			communicationManager.doCommunication(TCommunicationCommand.showConnectionDlg, a_callback, a_tag);
		}

		/// <summary>
		/// Called to show the addressing dialog.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginShowAddressingDialog(asyncCommunicationDelegate a_callback, object a_tag)
		{
			communicationManager.doCommunication(TCommunicationCommand.showAddressingDlg, a_callback, a_tag);
		}

		/// <summary>
		/// Called to show the ethernet connection (servers i.e. firewall/alias) dialog.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void beginShowServerDialog(asyncCommunicationDelegate a_callback, object a_tag)
		{
			communicationManager.doCommunication(TCommunicationCommand.showServerDlg, a_callback, a_tag);
		}

		//====================================================================================================//
		// communication service delegates                                                                    //
		//====================================================================================================//

		/// <summary>
		/// Returns the state of the physical connection to the device.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public bool isDeviceConnectionOpen
		{
			get
			{
				return communicationManager.communicationThread.isDeviceConnectionOpen;
			}
		}

		/// <summary>
		/// Event triggered when the state of the physical connection has changed.
		/// Triggered from another thread.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler isDeviceConnectionOpenChangedEvent
		{
			add
			{
				communicationManager.communicationThread.isDeviceConnectionOpenChangedEvent += value;
			}
			remove
			{
				communicationManager.communicationThread.isDeviceConnectionOpenChangedEvent -= value;
			}
		}

		//====================================================================================================//
		// async task delegates                                                                               //
		//====================================================================================================//

		/// <summary>
		/// Opens the given directory.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public bool openDirectory(IBaseDirectoryTreeNode a_directory)
		{
			// The current directory's postEdit and the target's preEdit can each veto the switch.
			// A hidden target is refused before either one runs.
			if (a_directory == currentDirectory)
			{
				return true;
			}
			if (!a_directory.isItemVisible)
			{
				return false;
			}
			if (currentDirectory != null)
			{
				if (!m_Database.delayMethodInvoker.invokeActionMethod(currentDirectory.treeItemDirectory.postEdit))
				{
					return false;
				}
			}
			if (!m_Database.delayMethodInvoker.invokeActionMethod(a_directory.treeItemDirectory.preEdit))
			{
				return false;
			}
			setCurrentDirectory(a_directory as ITV4DirectoryTreeNode);
			return true;
		}

		/// <summary>
		/// Preview the given directory.
		/// Application calls automatically: Edit(...)
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void previewOpenDirectory(ITV4DirectoryTreeNode a_directory)
		{
			if (previewCurrentDirectoryChangedEvent != null)
			{
				previewCurrentDirectoryChangedEvent(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The current selected directory.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public ITV4DirectoryTreeNode currentDirectory
		{
			get
			{
				return m_currentDirectory;
			}
		}

		/// <summary>
		/// Event triggered when the current directory is changed.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler currentDirectoryChangedEvent;

		/// <summary>
		/// Event triggered when the current directory is about to be changed.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler previewCurrentDirectoryChangedEvent;

		/// <summary>
		/// The currentHoverTreeNode is the treenode that the mouse hovers above in any user interface element that shows and displays treenodes. From that position on, the control+v shortcut will paste the contents of the interal clipboard onto the directory that lies at or above the currentHoverTreeNode.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public IBaseTreeNode currentHoverTreeNode
		{
			get
			{
				return m_currentHoverTreeNode;
			}
			set
			{
				if (m_currentHoverTreeNode != value)
				{
					// Only nodes of the current tree table, found by id, can become the hover
					// node. Any other node is ignored, and the previous hover node stays.
					if (value != null && !database.currentTreeTable.nodeDictionary.ContainsKey(value.id))
					{
						// There is no tree table associated with the given tree node.
						// We clearly don't want this tree node to be set as current hover node
						// from outside here. This is most likely a virtual group node which resides
						// in the object pres listviews.
						return;
					}
					m_currentHoverTreeNode = value;
					if (currentHoverTreeNodeChangedEvent != null)
					{
						currentHoverTreeNodeChangedEvent(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Event triggered when the current hover node is changed.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler currentHoverTreeNodeChangedEvent;

		/// <summary>
		/// The selected tree nodes of the current directory.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public IList<IBaseTreeNode> currentSelectedTreeNodes
		{
			get
			{
				return m_currentSelectedNodesList;
			}
		}

		/// <summary>
		/// Event triggered when the selected tree nodes of the current directory change.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler currentSelectedTreeNodesChangedEvent;

		internal List<IBaseTreeNode> currentCommunicationTreeNodes
		{
			get
			{
				return m_currentCommunicationNodesList;
			}
		}

		private ObservableCollection<IBaseTreeNode> m_currentSelectedNodesList = new ObservableCollection<IBaseTreeNode>();
		private List<IBaseTreeNode> m_currentCommunicationNodesList = new List<IBaseTreeNode>();

		private void m_selectedNodesList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (currentSelectedTreeNodesChangedEvent != null)
			{
				currentSelectedTreeNodesChangedEvent(this, EventArgs.Empty);
			}
		}

		//====================================================================================================//
		// commands                                                                                           //
		//====================================================================================================//

		private Dictionary<string, List<Delegate>> m_commandsDict = new Dictionary<string, List<Delegate>>();

		//====================================================================================================//
		// context menu manager                                                                               //
		//====================================================================================================//

		/// <summary>
		/// Adds the treeview context menu items to a treenode, if the treenode gets extended.
		/// </summary>
		/// <remarks>
		/// Application dependend.
		/// </remarks>
		public void createTreeViewContextMenuItems(ITV4DirectoryTreeNode a_Node, bool a_bOnline)
		{
			CTV4ContextMenuManager.contextMenuManager.createTreeViewContextMenuItems(a_Node, a_bOnline);
		}

		/// <summary>
		/// Returns the treeview context menu items
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public IList<CTV4ContextMenuItem> treeViewContextMenuItems
		{
			get
			{
				return CTV4ContextMenuManager.contextMenuManager.treeViewContextMenuItems;
			}
		}

		//====================================================================================================//
		// flash manager                                                                                      //
		//====================================================================================================//

		/// <summary>
		/// Called to start flashing after a database consistency error.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void flashTreeNodes(IEnumerable<CFlashInfo> a_ItemsToFlash, Guid a_callerGUID)
		{
			MethodInvoker mi = new MethodInvoker(() =>
			{
				if (flashItemsEvent != null)
				{
					flashItemsEvent(this, new CFlashItemsEventArgs() { flashTreeNodes = a_ItemsToFlash, callerGUID = a_callerGUID });
				}
			});
			// When no invoke object is set, the flash event is raised on the calling thread.
			if (invokeObject == null)
				mi.Invoke();
			else
				invokeObject.invoke(mi);
		}

		/// <summary>
		/// Event triggered when a flash event is being fired.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<CFlashItemsEventArgs> flashItemsEvent;

		/// <summary>
		/// Called to start flashing after a database consistency error.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public void flashGUIElements(IList<string> a_GUIElementsToFlash)
		{
			MethodInvoker mi = new MethodInvoker(() =>
			{
				if (flashGUIElementsEvent != null)
				{
					flashGUIElementsEvent(this, new CFlashGUIElementsEventArgs() { flashGUIElements = a_GUIElementsToFlash });
				}
			});
			invokeObject.invoke(mi);
		}

		/// <summary>
		/// Event triggered when a flash event is being fired.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// </remarks>
		public event EventHandler<CFlashGUIElementsEventArgs> flashGUIElementsEvent;

		/// <summary>
		/// Returns the outer rectangle of a GUI element.
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// Return type is CRect4.
		/// </remarks>
		public object getGUIElementRect(string a_strGUIElementName)
		{
			return invokeObject.invoke(getGUIElementRectCallback, a_strGUIElementName);
		}

		/// <summary>
		/// Returns the outer rectangle of a tree node
		/// </summary>
		/// <remarks>
		/// Application independend.
		/// Return type is CRect4.
		/// </remarks>
		public object getTreeNodeRect(IBaseTreeNode a_treeNode)
		{
			return invokeObject.invoke(getTreeNodeRectCallback, a_treeNode);
		}

		//====================================================================================================//
		// misc                                                                                               //
		//====================================================================================================//

		public void resetLayout()
		{
			if (resetLayoutEvent != null)
			{
				resetLayoutEvent(this, EventArgs.Empty);

			}

		}

		public event EventHandler resetLayoutEvent;

		//====================================================================================================//
		// Privates                                                                                           //
		//====================================================================================================//

		public CTV4FileOperationManager fileOperationManager
		{
			get;
			private set;
		}

		public CFilenameManager filenameManager
		{
			get;
			private set;
		}

		public string fileName
		{
			get
			{
				return m_strFileName;
			}
			set
			{
				if (m_strFileName != value)
				{
					m_strFileName = value;
					if (fileNameChangedEvent != null)
					{
						fileNameChangedEvent(this, EventArgs.Empty);
					}
				}
			}
		}

		public event EventHandler fileNameChangedEvent;

		public void newFile()
		{
			provider.newFile(m_Database.moduleKey, -1);
		}

		public void newFile(string a_strModuleKey, int a_nVersionNr, params string[] a_strAddCommandLineArgs)
		{
			provider.newFile(a_strModuleKey, a_nVersionNr, a_strAddCommandLineArgs);
		}

		public bool loadFile()
		{
			if (isOnlineMode)
			{
				throw new InvalidOperationException();
			}
			bool result = loadFileAskUserCallback();
			return result;
		}

		public bool saveFile(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			if (isOnlineMode)
			{
				throw new InvalidOperationException();
			}
			if (!checkConsistentDatasetForSave())
			{
				return false;
			}
			bool result = saveFileAskUserCallback(a_directoryTreeNode);
			return result;
		}

		public bool saveFileAs(IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			if (isOnlineMode)
			{
				throw new InvalidOperationException();
			}
			if (!checkConsistentDatasetForSave())
			{
				return false;
			}
			bool result = saveFileAsAskUserCallback(a_directoryTreeNode);
			return result;
		}

		/// <summary>
		/// Checks if the current file must be saved before it is unloaded.
		/// </summary>
		public bool checkSaveRequired()
		{
			if (isOnlineMode)
			{
				throw new InvalidOperationException();
			}
			if (!isModified())
			{
				return true;
			}
			return checkSaveRequiredCallback();
		}

		/// <summary>
		/// load old IXRIRIO for Windows .tro file
		/// </summary>

		public bool loadFile(string a_strPath)
		{
			if (isOnlineMode)
			{
				throw new InvalidOperationException();
			}
			List<TTreeNodeFindInfo> currentSelectionList = saveCurrentSelectionState();
			// The selection is saved before loading and found again afterwards by name or id,
			// because loading replaces the nodes. Both conversion flags are ignored here.
			if (fileOperationManager.loadFile(a_strPath, this, checkLoad, true) != CTV4FileOperationManager.LoadFileResult.OK)
			{
				return false;
			}

			fileName = a_strPath;

			bool dummy;
			restoreCurrentSelectionState(currentSelectionList, out dummy, out dummy);

			m_viewChangeManager.signalRebuildAll();
			fireEvents();

			return true;
		}

		/// <summary>
		/// Loading the same path again asks whether to reload. Loading a different path asks
		/// whether to save the current changes first.
		/// </summary>
		private bool checkLoad(string a_strPath)
		{
			if (a_strPath == fileName)
			{
				if (!checkReloadCallback())
				{
					return false;
				}
			}
			else if (!checkSaveRequired())
			{
				return false;
			}
			return true;
		}

		public void saveFileAs(string a_strPath, IBaseDirectoryTreeNode a_directoryTreeNode)
		{
			if (isOnlineMode)
			{
				throw new InvalidOperationException();
			}
			fileOperationManager.saveFileAs(a_strPath, this, a_directoryTreeNode);
			// The current file name changes only when the whole tree, from the root node, was
			// saved.
			if (a_directoryTreeNode == m_Database.currentTreeTable.rootNode)
			{
				fileName = a_strPath;
			}
		}

		private enum TOperation
		{
			none = 0,
			connectAndDoEdit = 1,
			connectAndExecuteMENUEntryFunction = 2
		}

		private TOperation m_currentOperation = TOperation.none;

		private string m_strLastMENUEntryFunctionName = "";

		private CVirtualTreeManager m_virtualTreeManager;
		private int m_nFireEventsWaitTime = 0;
		private const int FIRE_EVENT_WAIT_TIME = 3;
		private bool m_bFireEventsWaiting = false;
		private bool m_bEditing = false;

		private System.Threading.Timer m_onlineTimer;
		private Lazy<CTV4CommunicationManager> m_communicationManager;

		[DllImport("secur32.dll", CharSet = CharSet.Auto)]
		private static extern bool GetUserNameEx(EXTENDED_NAME_FORMAT nameFormat, StringBuilder userName,
												   ref uint userNameSize);

		private enum EXTENDED_NAME_FORMAT
		{
			NameUnknown = 0,
			NameFullyQualifiedDN = 1,
			NameSamCompatible = 2,
			NameDisplay = 3,
			NameUniqueId = 6,
			NameCanonical = 7,
			NameUserPrincipal = 8,
			NameCanonicalEx = 9,
			NameServicePrincipal = 10,
			NameDnsDomain = 12
		}

		public CTV4ApplicationControlManager()
		{
			projectData = new CTroProjectData();

			// clean project data
			projectData.consistentDataSet = false;
			projectData.creationTime = DateTime.Now;
			projectData.lastModifiedTime = projectData.creationTime;
			// The communication manager is created lazily, so the singleton can be built before
			// the communication parts are needed.
			m_communicationManager = new Lazy<CTV4CommunicationManager>( () => new CTV4CommunicationManager(this));

			filenameManager = new CFilenameManager();
			fileOperationManager = new CTV4FileOperationManager();

			projectData.who = Environment.UserName;
			#region detail-name
			try
			{
				StringBuilder userName = new StringBuilder(512);
				uint userNameSize = 512;

				// The display name replaces Environment.UserName only when the call succeeds and
				// returns a non-empty name. Failures are ignored.
				if( GetUserNameEx( EXTENDED_NAME_FORMAT.NameDisplay, userName, ref userNameSize )
					&& userName.Length > 0)
				{
					projectData.who = userName.ToString();
				}
			}
			catch (Exception) { }
			#endregion
			m_currentSelectedNodesList.CollectionChanged += new NotifyCollectionChangedEventHandler(m_selectedNodesList_CollectionChanged);
		}
		/// <summary>
		/// The order matters here: the protocol handler is attached before defaults load, SIFs are
		/// created inside the resetParameter bracket, and add-ons are loaded after the database is
		/// ready.
		/// </summary>
		public void init(CTV4BaseDatabase a_Database)
		{
			m_Database = a_Database;

			m_Database.applicationControlManager = new CApplicationRemoteControlWrapper(this);

			// Hook up to database events
			m_Database.userLevelChangedEvent += new EventHandler(m_Database_userLevelChangedEvent);
			m_Database.languageChangedEvent += m_Database_languageChangedEvent;

			// communication

			communicationManager.communicationThread.communicationCommandDoneEvent += new CTV4CommunicationManager.communicationCommandDoneEventHandler(this.communicationThread_communicationCommandDoneEvent);

			//Note: initCommunication will be done after version is correctly set

			m_onlineTimer = new System.Threading.Timer(new TimerCallback(onlineTimerCallback), null, 0, provider.onlineTimerPeriod);

			// virtual tree manager
			m_virtualTreeManager = new CVirtualTreeManager(m_Database);

			// view change management
			m_Database.viewChangeManager = m_viewChangeManager;
			m_viewChangeManager.allChangedEvent += m_viewChangeManager_allChangedEvent;
			m_viewChangeManager.isDatabaseVersion41OrNewer = m_Database.isVersion42OrNewer;

			m_Database.currentMainTable.sdcCurrentProtocolIndexChanged += new EventHandler(currentMainTable_currentProtocolIndexChanged);

			// default by default => for file operations
			m_Database.pushTV4Action(TTV4Action.resetParameter);
			m_Database.currentTreeTable.loadDefaults(true);
			m_Database.loadTV4SettingsDatabase();

			// initialize Sifs
			foreach (IBaseDirectory directory in m_Database.directoryTable.directories.Values)
			{
				((CTV4Directory)directory).sif.create();
			}
			m_Database.popTV4Action();

			loadAddOns(m_Database.moduleFullKey);

			filenameManager.init(m_Database);

			m_Database.isCommunicationAbortedDelegate = () => communicationManager.communicationThread.stopCommunication;
		}

		private void currentMainTable_currentProtocolIndexChanged(object sender, EventArgs e)
		{
			communicationManager.communicationThread.initCommunication(database);
			CTV4DatabaseFunctions DBF = new CTV4DatabaseFunctions();

			DBF.database = m_Database;
			DBF.executeGlobalValidate(TTV4Action.nothing);
		}

		private void m_viewChangeManager_allChangedEvent(object sender, EventArgs e)
		{
			// Once everything is rebuilt, the current directory may have become hidden. The
			// nearest visible ancestor that accepts opening is chosen, and the root is used when
			// none does.
			if (m_currentDirectory == null)
			{
				// rebuilding the complete tree
				return;
			}
			ITV4DirectoryTreeNode parentDirectory = getNextVisibleParentDirectory(m_currentDirectory);
			while (parentDirectory != null)
			{
				if (openDirectory(parentDirectory))
				{
					break;
				}
				parentDirectory = parentDirectory.parentDirectoryTreeNode == null ? null : getNextVisibleParentDirectory((ITV4DirectoryTreeNode)parentDirectory.parentDirectoryTreeNode);
			}
			if (parentDirectory == null)
			{
				setCurrentDirectory((ITV4DirectoryTreeNode)m_Database.currentTreeTable.rootNode);
			}
		}

		/// <summary>
		/// Returns the nearest visible directory, starting with a_dir itself. If every ancestor is
		/// hidden, the topmost directory is returned even though it is hidden. Null is returned
		/// only when the starting directory is hidden and has no parent.
		/// </summary>
		private ITV4DirectoryTreeNode getNextVisibleParentDirectory(ITV4DirectoryTreeNode a_dir)
		{
			if (!a_dir.isItemVisible && a_dir.parentDirectoryTreeNode == null)
			{
				return null;
			}
			while (!a_dir.isItemVisible && a_dir.parentDirectoryTreeNode != null)
			{
				a_dir = (ITV4DirectoryTreeNode)a_dir.parentDirectoryTreeNode;
			}
			return a_dir;
		}

		private void onlineTimerCallback(object o)
		{
			communicationManager.onlineTimerTick();
		}

		/// <summary>
		/// Callback for communication in send/receive methods
		/// </summary>
		/// <param name="a_sender"></param>

		private void communicationThread_communicationCommandDoneEvent(object a_sender, CCommandDoneEventArgs a_args)
		{
			switch (a_args.resultType)
			{
				case CommunicationResultType.OK:
					{
						if (m_currentOperation == TOperation.connectAndDoEdit
							&& a_sender is CTV4ConnectToDeviceCommunicationCommand)
						{
							editCurrentSelectedTreeNodesAsync();
						}
						else if (m_currentOperation == TOperation.connectAndExecuteMENUEntryFunction
							&& a_sender is CTV4ConnectToDeviceCommunicationCommand)
						{
							int index = Array.IndexOf<string>(m_Database.currentMenuTable.names, m_strLastMENUEntryFunctionName);
							if (index >= 0)
							{
								executeMENUEntryFunctionAsync(index);
							}
						}
						break;
					}
				case CommunicationResultType.ERROR:
					{
						m_currentOperation = TOperation.none;
						if (fatalCommunicationErrorEvent != null)
						{
							fatalCommunicationErrorEvent(this, EventArgs.Empty);
						}
						break;
					}
			}
		}

		private void editCurrentSelectedTreeNodesAsync()
		{
			// The work is queued and then marshalled back to the UI thread. The edit therefore
			// runs after this communication callback has returned, not inside it.
			ThreadPool.QueueUserWorkItem((b) =>
			{
				communicationManager.communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new Action(() =>
				{
					editCurrentSelectedTreeNodes();
				}));
			});
		}

		private void executeMENUEntryFunctionAsync(int a_nIndex)
		{
			ThreadPool.QueueUserWorkItem((b) =>
			{
				communicationManager.communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new Action(() =>
				{
					executeMENUEntryFunction(a_nIndex);
				}));
			});
		}

		private void m_Database_languageChangedEvent(object sender, EventArgs e)
		{
			updateLanguage();
		}

		public void updateLanguage()
		{
			HashSet<ISIFDataCoreWrapper> sifHashSet = new HashSet<ISIFDataCoreWrapper>();
			// Iterate through all directories and change the language if dir has individual flag
			foreach (CTV4Directory directory in m_Database.directoryTable.directories.Values)
			{
				if (!sifHashSet.Contains(directory.sif))
				{
					sifHashSet.Add(directory.sif);
					try
					{
						directory.sif.updateToSIF();
					}
					catch (Exception exc)
					{
						showHandledExceptionCallback(exc);
					}
				}
			}
			CTV4LanguageManager.languageManager.setLanguage(database.language);
			communicationManager.communicationThread.addNewCommunicationCommand(new CTV4SetLanguageCommunicationCommand(database.language));
		}

		private void m_Database_userLevelChangedEvent(object sender, EventArgs e)
		{
			HashSet<ISIFDataCoreWrapper> sifHashSet = new HashSet<ISIFDataCoreWrapper>();
			// Iterate through all directories and fire for all dirs otherwise
			// only the root table would be updated and not the SIF structures.
			// Iterate through all directories and fire for all dirs that have individual and include flag
			foreach (CTV4Directory directory in m_Database.directoryTable.directories.Values)
			{
				if (!sifHashSet.Contains(directory.sif))
				{
					sifHashSet.Add(directory.sif);
					try
					{
						directory.sif.updateToSIF();
					}
					catch (Exception exc)
					{
						showHandledExceptionCallback(exc);
					}
				}
			}
			fireEvents();
		}

		public void appStarted()
		{
			if (appStartedEvent != null)
			{
				appStartedEvent(this, EventArgs.Empty);
			}
		}

		//====================================================================================================//
		// Events                                                                                             //
		//====================================================================================================//

		public event EventHandler appNotClosingEvent;
		public bool appClosing()
		{
			CAppClosingEventArgs args = new CAppClosingEventArgs();
			if (appClosingEvent != null)
			{
				appClosingEvent(this, args);
				if (args.cancelClosing && appNotClosingEvent != null)
				{
					appNotClosingEvent(this, EventArgs.Empty);
				}
			}
			return !args.cancelClosing;
		}
		public event EventHandler<CAppClosingEventArgs> appClosingEvent;

		public bool isModified()
		{
			if (m_Database == null) return false;
			return m_bModified | m_Database.currentTreeTable.isModified();
		}

		public void clearModified()
		{
			m_Database.currentTreeTable.clearModified();
			m_bModified = false;
		}

		public void setModified()
		{
			m_bModified = true;
		}

		public void setInconsistentDeviceDataset()
		{
			projectData.consistentDataSet = false;
		}

		//====================================================================================================//
		// Communication                                                                                      //
		//====================================================================================================//

		public void setCommunicationParams(SortedList<string, string> a_communicationParameters)
		{
			communicationManager.communicationThread.setCommunicationParameters(a_communicationParameters);
		}

		public string getCommunicationParamameter(string a_strParameterName)
		{
			return communicationManager.communicationThread.getCommunicationParameter(a_strParameterName);
		}

		public IList<string> getCommunicationParameterNames()
		{
			return communicationManager.communicationThread.getCommunicationParameterNames();
		}

		//====================================================================================================//
		// Misc                                                                                               //
		//====================================================================================================//

		// Filled dynamically when the addons are loaded.
		public List<ITV4AddOn> addOns
		{
			get;
			private set;
		}
		public Dictionary<ITV4AddOn, int[]> addOnUserLevelFilterDict
		{
			get;
			private set;
		}
		public Dictionary<ITV4AddOn, int[]> addOnVersionFilterDict
		{
			get;
			private set;
		}

		private void loadAddOns(string a_strFullModulePath)
		{
			addOns = new List<ITV4AddOn>();
			addOnUserLevelFilterDict = new Dictionary<ITV4AddOn, int[]>();
			addOnVersionFilterDict = new Dictionary<ITV4AddOn, int[]>();

			List<TAddOnDesc> addOnList = CSettingsManager.getInstalledAddOns(a_strFullModulePath);
			
			foreach (TAddOnDesc entry in addOnList)
			{
				// Each add-on is created with its parameterless constructor. A type that does not
				// implement ITV4AddOn is skipped. Load failures are not caught, so one broken
				// entry stops add-on loading.
				ITV4AddOn addOn = Activator.CreateInstance(Assembly.Load(entry.assembly).GetType(entry.type)) as ITV4AddOn;
				if (addOn != null)
				{
					addOns.Add(addOn);
					int[] userLevelFilter = parseFilter(entry.userLevelFilter);
					if (userLevelFilter != null)
					{
						addOnUserLevelFilterDict.Add(addOn, userLevelFilter);
					}
					int[] versionFilter = parseFilter(entry.versionFilter);
					if (versionFilter != null)
					{
						addOnVersionFilterDict.Add(addOn, versionFilter);
					}
					addOn.setRegistryPath(entry.registryName);
					addOn.setDatabase(database);
				}
			}
		}

		/// <summary>
		/// Parses a comma list with spaces stripped. Example: "1, 3,5" gives {1,3,5}. Null or empty
		/// gives null, which means no filter. A non-numeric item throws FormatException.
		/// </summary>
		private static int[] parseFilter(string a_strFilterString)
		{
			if (string.IsNullOrEmpty(a_strFilterString))
			{
				return null;
			}
			string[] filterStrings = a_strFilterString.Replace(" ", "").Split(new char[] { ',' });
			int[] filterInts = new int[filterStrings.Length];
			for (int i = 0; i < filterInts.Length; ++i)
			{
				filterInts[i] = Int32.Parse(filterStrings[i]);
			}
			return filterInts;
		}

		public void Dispose()
		{
			foreach (ITV4AddOn addOn in addOns)
			{
				if ((addOn) is IDisposable)
					((IDisposable)addOn).Dispose();
			}
			foreach (IBaseDirectory directory in database.directoryTable.directories.Values)
			{
				((IDisposable)((CTV4Directory)directory).sif).Dispose();
			}
		}

		private struct TTreeNodeFindInfo
		{
			public string fullName;
			public int id;
		}

		private List<TTreeNodeFindInfo> saveCurrentSelectionState()
		{
			// Entry 0 is the current directory. The selected nodes follow from index 1, and
			// restoreCurrentSelectionState relies on this order.
			List<TTreeNodeFindInfo> currentSelectionList = new List<TTreeNodeFindInfo>(currentSelectedTreeNodes.Count + 1);
			if (currentDirectory == null)
			{
				return currentSelectionList;
			}
			currentSelectionList.Add(new TTreeNodeFindInfo { fullName = currentDirectory.fullName, id = currentDirectory.id });
			foreach (ITV4TreeNode node in currentSelectedTreeNodes)
			{
				currentSelectionList.Add(new TTreeNodeFindInfo { fullName = node.fullName, id = node.id });
			}
			return currentSelectionList;
		}

		private List<TTreeNodeFindInfo> saveCurrentCommunicationTreeNodesState()
		{
			List<TTreeNodeFindInfo> currentCommunicationList = new List<TTreeNodeFindInfo>(currentCommunicationTreeNodes.Count);
			foreach (ITV4TreeNode node in currentCommunicationTreeNodes)
			{
				currentCommunicationList.Add(new TTreeNodeFindInfo { fullName = node.fullName, id = node.id });
			}
			return currentCommunicationList;
		}

		private void restoreCurrentSelectionState(List<TTreeNodeFindInfo> a_currentSelectionList, out bool a_bCurrentDirectoryConverted, out bool a_bSelectedTreeNodesConverted)
		{
			a_bCurrentDirectoryConverted = false;
			a_bSelectedTreeNodesConverted = false;

			if (a_currentSelectionList.Count == 0)
			{
				// curent selection list is empty
				return;
			}

			//set new tree root node as fallback
			ITV4DirectoryTreeNode currentDirectory = findTreeNode(a_currentSelectionList[0]) as ITV4DirectoryTreeNode;
			if (currentDirectory == null)
			{
				setCurrentDirectory((ITV4DirectoryTreeNode)m_Database.currentTreeTable.rootNode);
				return;
			}
			a_bCurrentDirectoryConverted = true;
			a_bSelectedTreeNodesConverted = true;
			setCurrentDirectory(currentDirectory);

			// initial value: matching
			ObservableCollection<IBaseTreeNode> selectedNodesList = new ObservableCollection<IBaseTreeNode>();
			for (int index = 1; index < a_currentSelectionList.Count; ++index)
			{
				IBaseTreeNode childNode = findTreeNode(a_currentSelectionList[index]);
				if (childNode != null)
				{
					selectedNodesList.Add(childNode);
				}
				else
				{
					a_bSelectedTreeNodesConverted = false;
				}
			}

			// The collection is swapped for a new one, so the handler is moved to it. The change
			// event is raised once by hand, not once per restored node.
			m_currentSelectedNodesList.CollectionChanged -= new NotifyCollectionChangedEventHandler(m_selectedNodesList_CollectionChanged);
			m_currentSelectedNodesList = selectedNodesList;
			m_currentSelectedNodesList.CollectionChanged += new NotifyCollectionChangedEventHandler(m_selectedNodesList_CollectionChanged);

			if (currentSelectedTreeNodesChangedEvent != null)
			{
				currentSelectedTreeNodesChangedEvent(this, EventArgs.Empty);
			}
		}

		private void restoreCurrentCommTreeNode(List<TTreeNodeFindInfo> a_currentCommList, out bool a_bCurrentCommTreeNodesConverted)
		{
			a_bCurrentCommTreeNodesConverted = true;
			List<IBaseTreeNode> currentCommunicationList = new List<IBaseTreeNode>();
			for (int index = 0; index < a_currentCommList.Count; ++index)
			{
				IBaseTreeNode childNode = findTreeNode(a_currentCommList[index]);
				if (childNode != null)
				{
					currentCommunicationList.Add(childNode);
				}
				else
				{
					a_bCurrentCommTreeNodesConverted = false;
				}
			}
			m_currentCommunicationNodesList = currentCommunicationList;
		}

		private IBaseTreeNode findTreeNode(TTreeNodeFindInfo a_TreeNodeFindInfo)
		{
			foreach (ITV4TreeNode node in m_Database.currentTreeTable.nodeList)
			{
				// A node matches by full name or by id, and the first match in list order wins.
				// After a conversion, a different node with the same id can be picked.
				if ((node.fullName == a_TreeNodeFindInfo.fullName) || (node.id == a_TreeNodeFindInfo.id))
				{
					return node;
				}
			}
			return null;
		}

		/// <summary>
		/// The dataset is treated as consistent when no readable normal parameter is free of
		/// errors. Otherwise a save with an inconsistent dataset needs the user's confirmation.
		/// </summary>
		private bool checkConsistentDatasetForSave()
		{
			bool normalParameterAvailable = false;
			foreach (IBaseTreeNode node in m_Database.currentTreeTable.nodeList)
			{
				if (node.treeItemType == TTreeItemTypes.parameter && node.isItemReadable)
				{
					ITV4Parameter parameter = node.treeItemParameter as ITV4Parameter;
					if (parameter.parameterSource == TParameterDataSource.normalParameter && string.IsNullOrEmpty(parameter.errorMessage))
					{
						normalParameterAvailable = true;
						break;
					}
				}
			}
			if (normalParameterAvailable == false)
			{
				return true;
			}
			if (projectData.consistentDataSet)
			{
				return true;
			}
			return inconsistentSaveDatasetCallback();
		}

		private void doEdit(IBaseTreeNode a_node)
		{
			try
			{
				if (a_node.treeItemType == TTreeItemTypes.directory)
				{
					openDirectory((ITV4DirectoryTreeNode)a_node);
				}
				if (a_node.treeItemType == TTreeItemTypes.parameter)
				{
					doEditParameter(a_node, null);
				}
			}
			catch (Exception exc)
			{
				showHandledExceptionCallback(exc);
			}
		}

		/// <summary>
		/// Edits one parameter node; a null a_strNewValue means the parameter's own doEdit action
		/// chooses the value. m_bEditing blocks re-entry, so an edit started from inside another
		/// edit is dropped silently. The finally block always clears the flag, including on the
		/// early returns.
		/// </summary>
		private void doEditParameter(IBaseTreeNode a_ParameterTreeNode, string a_strNewValue)
		{
			if (m_bEditing)
			{
				return;
			}
			try
			{
				m_bEditing = true;
				if (!a_ParameterTreeNode.isItemVisible)
				{
					return;
				}
				// Online, a parameter is edited only if its directory has the individual flag set.
				// A node that is readable but neither writeable nor locked is also skipped.
				if (isOnlineMode)
				{
					if (!a_ParameterTreeNode.parentDirectoryTreeNode.treeItemDirectory.individualFlag)
					{
						return;
					}
					if (a_ParameterTreeNode.isItemReadable && !a_ParameterTreeNode.isItemWriteable && !a_ParameterTreeNode.isItemLocked)
					{
						return;
					}
				}
				ITV4Parameter parameter = a_ParameterTreeNode.treeItemParameter as ITV4Parameter;
				// The previous value is kept so it can be restored when postEdit rejects the
				// change, or when doEdit fails after a new value was assigned.
				string oldValue = parameter.Value;

				// Every path below must reach popTV4Action. An exception thrown in between skips
				// the pop, and the action stays pushed.
				m_Database.pushTV4Action(TTV4Action.mouseEvent);

				// A locked node is never edited locally. Online, when it is writeable and has
				// executeFlag set, it is only written to the device as it stands.
				if (a_ParameterTreeNode.isItemLocked)
				{
					if (isOnlineMode && a_ParameterTreeNode.isItemWriteable && parameter.executeFlag)
					{
						// Database processing is paused before the write. The only resume shown is
						// in the unlocked branch below.
						pauseDatabaseProcessing();
						communicationManager.writeParameterNodeInOnlineMode(a_ParameterTreeNode);
					}
				}
				else
				{
					if (m_Database.delayMethodInvoker.invokeActionMethod(parameter.preEdit))
					{
						// wasOnline records that processing was paused here and still has to be
						// resumed. It is cleared once the value is handed to
						// writeParameterNodeInOnlineMode, so in that case the resume is left to
						// that path.
						bool wasOnline = false;
						if (isOnlineMode)
						{
							pauseDatabaseProcessing();
							wasOnline = true;
						}

						bool specialValueDone = false;
						if (a_strNewValue != null)
						{
							parameter.Value = a_strNewValue;
							// A toggle combo is complete once the value is assigned, so its
							// interactive doEdit is skipped.
							if (parameter is IBaseComboParameter && ((IBaseComboParameter)parameter).isToggle)
							{
								specialValueDone = true;
							}
						}

						if (specialValueDone || m_Database.delayMethodInvoker.invokeEditActionMethod(parameter.doEdit, a_ParameterTreeNode).result == TResult.ok)
						{
							if (!m_Database.delayMethodInvoker.invokeActionMethod(parameter.postEdit))
							{
								parameter.Value = oldValue;
							}
							else
							{
								// Any accepted edit marks the dataset as no longer matching the
								// device. A later save then goes through
								// checkConsistentDatasetForSave.
								setInconsistentDeviceDataset();
								parameter.errorMessage = null;
								if (isOnlineMode && a_ParameterTreeNode.isItemWriteable)
								{
									// The resume below is skipped after an online write, because
									// writeParameterNodeInOnlineMode takes over the paused
									// processing.
									wasOnline = false;
									communicationManager.writeParameterNodeInOnlineMode(a_ParameterTreeNode);
								}
							}
						}
						else
						{
							if (a_strNewValue != null)
							{
								parameter.Value = oldValue;
							}
						}
						if (wasOnline)
						{
							resumeDatabaseProcessing();
							wasOnline = false;
						}
					}
				}
				// Global validation runs after every edit attempt, even a rejected one, so
				// dependent availability and error states are recomputed.
				m_Database.currentMainTable.globalValidate();
				m_Database.popTV4Action();
				fireEvents();
				return;
			}
			finally
			{
				m_bEditing = false;
			}
		}

		/// <summary>
		/// true if the data has been modified
		/// </summary>
		private bool m_bModified;

		private ITV4DirectoryTreeNode m_currentDirectory;
		private IBaseTreeNode m_currentHoverTreeNode;

		/// <summary>
		/// Name of the current file
		/// </summary>
		private string m_strFileName;

		/// <summary>
		/// data base information
		/// </summary>
		private CTV4BaseDatabase m_Database;
		private readonly CViewChangeManager m_viewChangeManager = new CViewChangeManager();
	}
}
