using System;
using System.Collections.Generic;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TV4Interfaces
{
	public delegate void WM_UpdateDelegate(EventArgs a_args, object a_sender);
	public delegate void WM_PrintDelegate(EventArgs a_args, object a_sender);
	public delegate void progressDelegate(int a_nProgress, bool a_bError, string a_strAction);
	public delegate void asyncCommunicationDelegate(bool a_bOk, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag);
	public delegate void ReadResultEventHandler(object a_sender, IReadItemEventArg a_args);
	public delegate void WriteResultEventHandler(object a_sender, IWriteItemEventArg a_args);
	public delegate void ErrorEventHandler(object a_sender, IErrorEventArg a_args);

	public enum TCommunicationCommand
	{
		none,
		connect,
		disconnect,
		readDevice,
		writeDevice,
		readCurrentDirectory,
		writeCurrentDirectory,
		readSelectedListViewNodes,
		writeSelectedListViewNodes,
		readTreeNodes,
		writeTreeNodes,
		refreshCurrentDirectory,
		goOnline,
		goOffline,
		goOfflineAndOnline,
		onlineWaitForDeviceReconnect,
		onlineWrite,
		executeDelegate,
		showConnectionDlg,
		showServerDlg,
		showAddressingDlg
	}

	public enum TDragOperation
	{
		treeViewMove,
		listViewMove
	}

	[Flags]
	public enum TDockSituations
	{
		None = 0,
		left = 0x1, Left = left, TDockLeft = left,
		right = 0x2, Right = right, RIGHT = right, TDockRight = right,
		top = 0x4, TOP = top, TDockTop = top,
		bottom = 0x8, bottomDocked = bottom, TDockBottom = bottom,
		floating = 0x10, FLOATING = floating, TDockFloating = floating, Undocked = floating,
		docked_document = 0x20, FULLMODE = docked_document,
		merge = 0x40,
		All = 0x7F, allowAll = All, allowAny = All
	}

	public enum TContextMenuPopupSource
	{
		cmpsTreeView, TreeView = cmpsTreeView,
		cmpsListView
	}

	// ------------------------------------------------------------ tree

	/// <summary>Asks a handler whether an item is visible, readable, writeable or locked; the handler may change result.</summary>
	public class CIsItemOverrideEventArgs : EventArgs
	{
		public CIsItemOverrideEventArgs(bool a_bResult)
		{
			result = a_bResult;
		}

		public bool result { get; set; }
	}

	public interface ITV4TreeNode : IBaseTreeNode
	{
		string fullName { get; }
		bool isItemInvalidAndWriteable { get; }
		int realTreeID { get; }
		event EventHandler<CIsItemOverrideEventArgs> isItemVisibleOverrideEvent;
		event EventHandler<CIsItemOverrideEventArgs> isItemReadableOverrideEvent;
		event EventHandler<CIsItemOverrideEventArgs> isItemWriteableOverrideEvent;
		event EventHandler<CIsItemOverrideEventArgs> isItemLockedOverrideEvent;
	}

	public interface ITV4DirectoryTreeNode : ITV4TreeNode, IBaseDirectoryTreeNode
	{
		IDirectoryType directoryType { get; }
		IBaseTreeNode[] getAllTreeNodesInDirectory(bool a_bRecursive);
	}

	public interface ITV4Parameter : IBaseParameter
	{
		TParameterDataSource parameterSource { get; set; }
		void setValueAndParameterSource(string a_strValue, TParameterDataSource a_parameterSource);
		DateTime lastDeviceTime { get; set; }
		event EventHandler lastDeviceTimeChangedEvent;
		int defaultColor { get; set; }
		bool parameterHasValueRange { get; }
		double defaultRangeMin { get; set; }
		double defaultRangeMax { get; set; }
		void setParameterSourceAccordingToCurrentAction();
		event EventHandler parameterSourceChanged;
		event EventHandler parameterSourceNotChanged;
		bool keepUnchangedByLoadingDefaultFlag { get; }
	}

	/// <summary>A directory whose shown name can be changed (a user's folder).</summary>
	public interface ITV4Directory
	{
		string currentLanguageName { get; set; }
		bool isNameEditable { get; }
		int[] columnWidth { get; set; }
	}

	/// <summary>The layout of a directory in the views; the same as ITV4Directory.</summary>
	public interface IDirectoryLayout : ITV4Directory
	{
	}

	/// <summary>What the host's tree may do with a directory of this type.</summary>
	public interface IDirectoryType
	{
		bool isPrintable { get; }
		bool isVisibleInNormalTree { get; }
		bool isSearchable { get; }
		System.Windows.Media.ImageSource closedFolderImage { get; }
		System.Windows.Media.ImageSource openFolderImage { get; }
		bool isInNavigation { get; }
		bool isDragAndDropMoveAllowed { get; }
		bool isCutable { get; }
		bool isPasteable { get; }
		bool isDeleteable { get; }
	}

	// ------------------------------------------------------------ device modules (SIF)

	/// <summary>The data part of a device module's own view (SIF): created, updated, read, written with its directory.</summary>
	public interface IfSIF4DataCore : IDisposable
	{
		WM_UpdateDelegate WM_UpdateEvent { get; set; }
		void setLanguage(string a_strLanguage);
		object create(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
		void updateToSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
		void updateFromSIF(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo);
		bool read(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate);
		bool write(IList<ITreeItem> a_params, IApplicationInfo a_applicationInfo, progressDelegate a_ProgressDelegate);
		int getReadItemCount();
		int getWriteItemCount();
		void reinitialize();
		bool checkModified();
		void clearModified();
		void readFromFile(IXRIRIO.TroFileManager.CTroFile a_file);
		void writeToFile(IXRIRIO.TroFileManager.CTroFile a_file);
		void setOperatingMode(bool a_bOnline);
		void setCommunication(IClientConnection a_Sdc);
		void exportToDataSet(CTurboDataSet a_dataSet);
	}

	/// <summary>The view part of a SIF; guiObject is a FrameworkElement, getMinPrintSize a Size.</summary>
	public interface IfSIF4GUI : IDisposable
	{
		IfSIF4DataCore IfSIF4DataCore { set; }
		void show();
		void hide();
		object guiObject { get; }
		object getMinPrintSize();
		void print(object a_graphics, object a_Rect);
	}

	/// <summary>The host's handle on a directory's SIF data core.</summary>
	public interface ISIFDataCoreWrapper : IDisposable
	{
		void create();
		void updateToSIF();
		bool read(progressDelegate a_ProgressDelegate);
		bool write(progressDelegate a_ProgressDelegate);
		void reinitialize();
		bool checkModified();
		void clearModified();
		void readFromFile(IXRIRIO.TroFileManager.CTroFile a_TroFile);
		void writeToFile(IXRIRIO.TroFileManager.CTroFile a_TroFile);
		void setOperatingMode(bool a_bOnline);
		void setCommunication(IClientConnection a_Sdc);
		int getReadItemCount();
		int getWriteItemCount();
		void exportToDataSet(CTurboDataSet a_ds);
	}

	// ------------------------------------------------------------ single items for add-ons

	public interface IReadItemEventArg
	{
		string Value { get; }
		int intValue { get; }
		double doubleValue { get; }
		string item { get; }
	}

	public interface IWriteItemEventArg
	{
		string item { get; }
	}

	public interface IErrorEventArg
	{
		string error { get; }
		string item { get; }
	}

	public interface IEasyCommunicationAdapter : IDisposable
	{
		IClientDeviceCommunication getClientDeviceCommunication();
		IRemoteClientConnection getRemoteClientConnection();
		IClientConnection getClientConnection();
		string getParameterErrorEnumText(RWParameterErrorEnum a_parameterErrorEnum);
		string getParameterErrorText(CReadWriteParameter a_readWriteParameter);
		event ErrorEventHandler errorResultEvent;
		event ReadResultEventHandler readAsyncResultEvent;
		event WriteResultEventHandler writeAsyncResultEvent;
		void abortAll();
		void abortAllAsync();
		void readAsync(string a_strItem);
		string readSyncWithMessageQueue(string a_strItem);
		void writeAsync(string a_strItem, string a_strValue);
		void writeAsync(string a_strItem, double a_fValue);
		void writeAsync(string a_strItem, int a_nValue);
		bool writeSyncWithMessageQueue(string a_strItem, string a_strValue);
		bool writeSyncWithMessageQueue(string a_strItem, int a_nValue);
		bool writeSyncWithMessageQueue(string a_strItem, double a_fValue);
		bool isDeviceConnectedWithMessageQueue();
		int readCommandDistance { get; set; }
		IXRIRIO.PureBaseTools.IInvokeObject invokeObject { get; set; }
	}

	// ------------------------------------------------------------ add-ons

	public interface ITV4AddOn
	{
		IList<IAddOnWindow> addOnWindows { get; }
		IList<IAddOnMenuItem> addOnMenuItems { get; }
		IList<IAddOnToolBarItem> addOnToolBarItems { get; }
		IList<IAddOnListViewColumn> addOnListViewColumns { get; }
		void setDatabase(IBaseDatabase a_database);
		void setRegistryPath(string a_strRegistryPath);
		void startAddOn();
		void startAddOnsCompleted();
	}

	public interface IAddOnWindow
	{
		Guid guid { get; }
		TDockSituations defaultDock { get; }
		TDockSituations allowedDocking { get; }
		Guid mergeWithWindow { get; }
		int order { get; }
		FrameworkElement frameworkElement { get; }
		string windowTitle { get; }
		Size requestedSize { get; }
		event EventHandler visiblityRequestedEvent;
	}

	public interface IAddOnMenuItem
	{
		string parentMenuItemName { get; }
		string nextName { get; }
		int nextOffset { get; }
		int order { get; }
		FrameworkElement menuItem { get; }
	}

	public interface IAddOnToolBarItem
	{
		string toolBarName { get; }
		string toolBarTitle { get; }
		string nextName { get; }
		int nextOffset { get; }
		int order { get; }
		FrameworkElement toolBarItem { get; }
	}

	public interface IAddOnListViewColumn
	{
		string bindingIndexerName { get; }
		System.Windows.Controls.GridViewColumn column { get; }
		event EventHandler refreshColumnContentEvent;
		string columnExportName { get; }
		bool includeInExport { get; }
		int insertIndex { get; }
		int order { get; }
		string getColumnExportValue(ITV4TreeNode a_treeNode);
		object getColumnValue(ITV4TreeNode a_treeNode);
	}

	// ------------------------------------------------------------ event args and host data

	public class CRebuildAllEventArgs : EventArgs
	{
		public CRebuildAllEventArgs(bool a_bByDatabaseChange)
		{
			byDatabaseChange = a_bByDatabaseChange;
		}

		public bool byDatabaseChange { get; private set; }
	}

	public class COnlineProblemEventArgs : EventArgs
	{
		/// <summary>What went wrong in online mode; the thread's and the manager's names for one fault are one value.</summary>
		public enum OnlineModeProblemType
		{
			deviceCommError, DEVICE_ERROR = deviceCommError,
			deviceNotFound,
			deviceConnectionClosed, CONNECTION_BROKEN = deviceConnectionClosed,
			APPLICATION
		}

		public COnlineProblemEventArgs(OnlineModeProblemType a_problem)
		{
			onlineModeProblem = a_problem;
		}

		public OnlineModeProblemType onlineModeProblem { get; private set; }
	}

	/// <summary>The parameters of one read, write or online cycle; a handler may remove some, never add.</summary>
	public class CParameterCommunicationEventArgs : EventArgs
	{
		public CParameterCommunicationEventArgs(List<IBaseParameter> a_parameters)
		{
			communicationParameters = a_parameters;
		}

		public List<IBaseParameter> communicationParameters { get; private set; }
	}

	public class CFileOperationEventArgs : EventArgs
	{
		public CFileOperationEventArgs(IXRIRIO.TroFileManager.CTroFile a_file)
		{
			troFile = a_file;
		}

		public IXRIRIO.TroFileManager.CTroFile troFile { get; private set; }

		public bool cancel { get; set; }
	}

	public class CTroFileIDEventArgs : EventArgs
	{
		public CTroFileIDEventArgs(int a_nID)
		{
			id = a_nID;
		}

		public int id { get; set; }
	}

	public class CAppClosingEventArgs : EventArgs
	{
		public bool cancelClosing { get; set; }
	}

	public class CContextMenuPopupEventArgs : EventArgs
	{
		public CContextMenuPopupEventArgs(object a_contextMenu, TContextMenuPopupSource a_source)
		{
			contextMenu = a_contextMenu;
			contextMenuPopupSource = a_source;
		}

		public object contextMenu { get; private set; }

		public TContextMenuPopupSource contextMenuPopupSource { get; private set; }

		/// <summary>Set by a handler to keep the menu from showing.</summary>
		public bool cancelPopup { get; set; }

		/// <summary>The add-on whose tree opens the menu, e.g. "UserTreeAddOn".</summary>
		public string addOnName { get; set; }

		/// <summary>Where the menu opens: the tree node under it, or null for free space.</summary>
		public object popupSituation { get; set; }
	}

	public class CFlashInfo
	{
		public CFlashInfo(IBaseTreeNode a_treeNode)
		{
			treeNode = a_treeNode;
		}

		public IBaseTreeNode treeNode { get; private set; }
	}

	public class CFlashItemsEventArgs : EventArgs
	{
		public IEnumerable<CFlashInfo> flashTreeNodes { get; set; }
		public Guid callerGUID { get; set; }
	}

	public class CFlashGUIElementsEventArgs : EventArgs
	{
		public IList<string> flashGUIElements { get; set; }
	}

	/// <summary>The versions of the module library and of the program, shown in the about box and written into files.</summary>
	public class CTV4VersionInfo
	{
		public CTV4VersionInfo(string a_strLibraryText, Version a_libraryVersion, bool a_bLibraryBeta, string a_strProgramText, Version a_programVersion, bool a_bProgramBeta, bool a_bNotFromMainPath)
		{
			libraryVersionText = a_strLibraryText;
			libraryVersion = a_libraryVersion;
			isLibraryBeta = a_bLibraryBeta;
			programVersionText = a_strProgramText;
			programVersion = a_programVersion;
			isProgramBeta = a_bProgramBeta;
			notFromMainPath = a_bNotFromMainPath;
		}

		public string libraryVersionText { get; private set; }
		public Version libraryVersion { get; private set; }
		public bool isLibraryBeta { get; private set; }
		public string programVersionText { get; private set; }
		public Version programVersion { get; private set; }
		public bool isProgramBeta { get; private set; }
		public bool notFromMainPath { get; private set; }

		/// <summary>e.g. "v1.02.00007 (v2.00.00001)": the program version, then the library's.</summary>
		public string tv4VersionText
		{
			get { return programVersionText + " (" + libraryVersionText + ")"; }
		}

		public override string ToString()
		{
			return tv4VersionText;
		}
	}

	/// <summary>One entry of the tree or list context menu: its kind and whether it can be chosen.</summary>
	public class CTV4ContextMenuItem
	{
		public enum TContextMenuEntryType
		{
			cmlContextMenu_Copy,
			cmlContextMenu_Paste,
			cmlContextMenu_Separator,
			cmlContextMenu_ResetToDefault,
			cmlContextMenu_ResetToMinValue,
			cmlContextMenu_ResetToMaxValue,
			cmlContextMenu_ParameterInformation,
			cmlContextMenu_AddressBookmarks,
			cmlContextMenu_Execute,
			cmtContextMenu_SeparatorLine,
			cmtContextMenu_SeparatorLine2,
			cmtContextMenu_SeparatorLine3,
			cmtContextMenu_ExportToFile,
			cmtContextMenu_ImportFromFile,
			cmtContextMenu_Print
		}

		public CTV4ContextMenuItem(bool a_bEnabled, TContextMenuEntryType a_type)
		{
			enabled = a_bEnabled;
			contextMenuType = a_type;
		}

		public bool enabled { get; set; }

		public TContextMenuEntryType contextMenuType { get; set; }
	}

	/// <summary>Marks the file's modified state (the host's and the kernel's part of IApplicationRemoteControl).</summary>
	public interface IApplicationControlManagerBase
	{
		void clearModified();
	}

	public interface IKernelControlManagerBase
	{
		void setModified();
	}
}
