using System;
using System.Collections.Generic;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TV4Interfaces
{
	/// <summary>
	/// What add-ons and device modules may ask of the View4 kernel: files, the modified state,
	/// communication, online mode, editing, versions, printing, export, the user tree, rebuild events,
	/// context menus, flashing, layout and the command bus between add-ons.
	/// </summary>
	public interface IApplicationRemoteControl
	{
		event EventHandler appStartedEvent;
		event EventHandler fileNameChangedEvent;
		event EventHandler<CAppClosingEventArgs> appClosingEvent;
		event EventHandler appNotClosingEvent;
		event EventHandler isOnlineModeChangedEvent;
		event EventHandler<COnlineProblemEventArgs> onlineModeProblemEvent;
		event EventHandler fatalCommunicationErrorEvent;
		event EventHandler isDeviceConnectionOpenChangedEvent;
		event EventHandler currentDirectoryChangedEvent;
		event EventHandler currentHoverTreeNodeChangedEvent;
		event EventHandler currentSelectedTreeNodesChangedEvent;
		event EventHandler defaultsLoadedEvent;
		event EventHandler versionChangingEvent;
		event EventHandler versionChangedEvent;
		event EventHandler versionNotChangedEvent;
		event EventHandler parametersRebuildAndTreeVisualsEvent;
		event EventHandler<CRebuildAllEventArgs> allChangedEvent;
		event EventHandler rebuildNothingEvent;
		event EventHandler<CFlashItemsEventArgs> flashItemsEvent;
		event EventHandler<CFlashGUIElementsEventArgs> flashGUIElementsEvent;
		event EventHandler resetLayoutEvent;
		event EventHandler<CContextMenuPopupEventArgs> contextMenuPopupEvent;
		event EventHandler<CFileOperationEventArgs> startLoadingFileEvent;
		event EventHandler<CFileOperationEventArgs> finishLoadingFileEvent;
		event EventHandler<CFileOperationEventArgs> saveFileEvent;
		event EventHandler<CTroFileIDEventArgs> loadTroFileIDEvent;
		event EventHandler<CTroFileIDEventArgs> saveTroFileIDEvent;
		event EventHandler<CParameterCommunicationEventArgs> readParametersEvent;
		event EventHandler<CParameterCommunicationEventArgs> readOnlineParametersEvent;
		event EventHandler<CParameterCommunicationEventArgs> writeParametersEvent;
		string fileName { get; set; }
		string localFilesPath { get; }
		string localFamilyFilesPath { get; }
		/// <summary>The per-user folder of the current module's own files (databases a module saves for its user).</summary>
		string localModuleFilesPath { get; }
		bool isOnlineMode { get; }
		bool isUserInterfaceKernel { get; }
		bool isDeviceConnectionOpen { get; }
		ITV4DirectoryTreeNode currentDirectory { get; }
		IBaseTreeNode currentHoverTreeNode { get; }
		IList<IBaseTreeNode> currentSelectedTreeNodes { get; }
		List<IBaseTreeNode> clipboardData { get; }
		IList<CTV4ContextMenuItem> treeViewContextMenuItems { get; }
		IXRIRIO.TroFileManager.CTroProjectData projectData { get; set; }
		void newFile();
		void newFile(string a_strModuleKey, int a_nVersionNr, params string[] a_strAddCommandLineArgs);
		bool loadFile();
		bool saveFile(IBaseDirectoryTreeNode a_directoryTreeNode);
		bool saveFileAs(IBaseDirectoryTreeNode a_directoryTreeNode);
		bool loadFile(string a_strPath);
		void saveFileAs(string a_strPath, IBaseDirectoryTreeNode a_directoryTreeNode);
		bool checkSaveRequired();
		bool appClosing();
		bool isModified();
		void clearModified();
		void setModified();
		void setInconsistentDeviceDataset();
		void setCommunicationParams(SortedList<string, string> a_communicationParameters);
		string getCommunicationParamameter(string a_strParameterName);
		IList<string> getCommunicationParameterNames();
		void beginConnectToDevice( Guid a_guid, asyncCommunicationDelegate a_callback, bool a_bCheckVersionAndStatus, object a_tag);
		void beginDisconnectFromDevice( Guid a_guid, asyncCommunicationDelegate a_callback, object a_tag);
		void beginReadCompleteDevice( asyncCommunicationDelegate a_callback, object a_tag);
		void beginWriteCompleteDevice( asyncCommunicationDelegate a_callback, object a_tag, bool a_bAlwaysConfirmCompleteWrite);
		void beginReadCurrentDirectory( asyncCommunicationDelegate a_callback, object a_tag);
		void beginWriteCurrentDirectory( asyncCommunicationDelegate a_callback, object a_tag);
		void beginReadCurrentSelectedTreeNodes( asyncCommunicationDelegate a_callback, object a_tag);
		void beginWriteCurrentSelectedTreeNodes( asyncCommunicationDelegate a_callback, object a_tag);
		void beginReadTreeNodes( IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, object a_tag);
		void beginWriteTreeNodes( IList<IBaseTreeNode> a_treeNodes, bool a_bIncludeChildren, bool a_bShowProgress, bool a_bCheckStatus, bool a_bIgnoreCommExceptions, asyncCommunicationDelegate a_callback, bool a_bCheckInvalidValues, object a_tag);
		void goOnline();
		void goOffline();
		void pauseDatabaseProcessing();
		void resumeDatabaseProcessing();
		void addDirectoryToOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode);
		void removeDirectoryFromOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode);
		void beginExecuteDelegateInCommunicationThread( Delegate a_method, params object[] a_args);
		void beginShowConnectionDialog( asyncCommunicationDelegate a_callback, object a_tag);
		void beginShowAddressingDialog( asyncCommunicationDelegate a_callback, object a_tag);
		void beginShowServerDialog( asyncCommunicationDelegate a_callback, object a_tag);
		bool openDirectory( IBaseDirectoryTreeNode a_directory);
		void previewOpenDirectory( ITV4DirectoryTreeNode a_directory);
		void editCurrentSelectedTreeNodes();
		void setCurrentSelectedTreeNodesToDefault();
		void setCurrentSelectedTreeNodesToMin();
		void setCurrentSelectedTreeNodesToMax();
		void setCurrentDirectoryToDefault();
		void setTreeNodesToMin( IList<IBaseTreeNode> a_treeNodes );
		void setTreeNodesToMax( IList<IBaseTreeNode> a_treeNodes );
		void setTreeNodesToDefault( IList<IBaseTreeNode> a_treeNodes );
		bool convertVersion( int a_nVersionNr, out bool a_bCurrentDirectoryConverted, out bool a_bSelectedTreeNodesConverted, out bool a_bCurrentCommTreeNodesConverted);
		void loadDefaults();
		void printDirectory(IBaseDirectoryTreeNode a_directoryTreeNode);
		void printViewContent(IBaseDirectoryTreeNode a_directoryTreeNode);
		void printFrameworkElement(FrameworkElement a_frameworkElement);
		void exportFileDialog(IBaseDirectoryTreeNode a_directoryTreeNode);
		void exportFile(string a_strFilename, IBaseDirectoryTreeNode a_directoryTreeNode);
		ITV4DirectoryTreeNode createVirtualDirectory(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode, IDirectoryType a_directoryType);
		ITV4TreeNode createVirtualSeparator(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode);
		ITV4TreeNode createVirtualValueParameter( string a_strName, IBaseTreeNode a_ParentTreeNode, TTreeItemFlags a_treeItemFlags, string a_strShortName, string a_strComment, string a_strEdit, string a_strUnit, double a_fMinValue, double a_fMaxValue, double a_fDefaultValue, string a_strCommunicationID, int a_nDesiredParameterID = 0);
		ITV4TreeNode addVirtualTreeNode(IBaseTreeNode a_NewParentTreeNode, IBaseTreeNode a_OriginalTreeNode, IDirectoryType a_directoryType, bool a_bCommit);
		IList<ITV4TreeNode> addVirtualTreeNodesWithSubParameters(ITV4DirectoryTreeNode a_ParentDirectoryTreeNode, IList<IBaseTreeNode> a_OriginalTreeNodes, IDirectoryType a_directoryType);
		void deleteVirtualTreeNode(IBaseTreeNode a_TreeNodeToDelete);
		void reorderVirtualTreeNodes(IList<IBaseTreeNode> a_VirtualTreeNodes, IBaseTreeNode a_InsertAtVirtualTreeNode);
		void saveVirtualTreeToDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType);
		void loadVirtualTreeFromDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType);
		void doDragNDrop(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation);
		void fireEvents();
		void fireEvents(bool a_bForce);
		void suspendEventSystem();
		void resumeEventSystem();
		void invalidateAll();
		void createTreeViewContextMenuItems(ITV4DirectoryTreeNode a_Node, bool a_bOnline);
		void flashTreeNodes(IEnumerable<CFlashInfo> a_ItemsToFlash, Guid a_callerGUID);
		void flashGUIElements(IList<string> a_GUIElementsToFlash);
		object getGUIElementRect(string a_strGUIElementName);
		object getTreeNodeRect(IBaseTreeNode a_treeNode);
		void resetLayout();
		void registerCommand(string a_strCommandName, Delegate a_ExecuteCallback);
		void executeCommand(string a_strCommandName, params object[] a_args);
		void ensureVisibilityOfTreeNode( IBaseTreeNode a_treeNode );
		void focusTreeNode(IBaseTreeNode a_treeNode);
		void onContextMenuPopup( object a_sender, CContextMenuPopupEventArgs a_args );
		CTV4VersionInfo getVersionInfo();
	}
}
