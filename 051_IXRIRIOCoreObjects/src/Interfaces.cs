/*
 * Declares the contracts between a module's database, its tree of directories, parameters and
 * separators, the device modules and the host. An IBaseDatabase reaches the main, tree, parameter,
 * version and level tables of its current version. CBaseDatabase fetches each of these anew
 * through versionTable.currentTables, so they follow the selected version. Parameter and directory
 * actions take a list of delayed operations and answer an IActionResult of ok, delayed or error,
 * and IDelayMethodInvoker runs such methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace IXRIRIO.CoreObjects
{
	/// <summary>What a device module (SIF) and a pre/post action see of one tree item.</summary>
	public interface ITreeItem
	{
		int id { get; }
		string name { get; }
		string shortName { get; }
		string comment { get; }
		string unit { get; }
		string Value { get; set; }
		int intValue { get; set; }
		double doubleValue { get; set; }
		string errorMessage { get; set; }
		TParameterFlags parameterFlags { get; set; }
		TTreeItemFlags treeItemFlags { get; set; }
		double minValue { get; }
		double maxValue { get; }
	}

	public interface IBaseParameter : ITreeItem
	{
		string defaultValue { get; }
		string communicationItem { get; }
		bool hasCommunicationEntries { get; }
		bool readFlag { get; }
		bool writeFlag { get; }
		bool visibleFlag { get; }
		bool statusFlag { get; }
		bool executeFlag { get; }
		bool actionFlag { get; }
		bool invalidFlag { get; }
		bool communicationFlag { get; }
		bool modifiedFlag { get; set; }
		IBaseDatabase database { get; }

		string getProcessed();
		void setProcessed(string a_strValue);
		string getProcessedFromRaw(string a_strRaw);
		string getRawFromProcessed(string a_strProcessed);

		/// <summary>
		/// Each action gets the list of delayed operations. An answer built by CSimpleActionResult
		/// carries an empty delayedPropertyStore and a result of ok or error, never delayed.
		/// </summary>
		IActionResult preRead(IList<IDelayedOperation> a_delayedOperations);
		IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations);
		IActionResult postRead(IList<IDelayedOperation> a_delayedOperations);
		IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations);
		IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations);
		IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations);
		/// <summary>
		/// A CSimpleEditActionResult answers error when the user cancels and ok otherwise, and
		/// converts from a bool only explicitly.
		/// </summary>
		IEditActionResult doEdit(IBaseTreeNode a_treeNode, IList<IDelayedOperation> a_delayedOperations);

		IList<IBaseParameter> getDirectCommunicationDependetParameters();
		string rangeString { get; }
		int iconIndex { get; }
		bool isDefaultValueConst { get; }
		IEnumerable<IBaseParameter> getDependentParameters(string a_strSource, TDependencyResolveFlags a_resolveFlags);

		event TParameterValueChangedDelegate parameterValueChangedEvent;
		/// <summary>
		/// Handlers get a CancelEventArgs whose Cancel they may set; the other two events carry
		/// plain EventArgs.
		/// </summary>
		event Action<IBaseParameter, CancelEventArgs> beforeParameterValueChangedEvent;
		event TParameterFlagsChangedDelegate parameterFlagsChangedEvent;
	}

	public interface IBaseComboParameter : IBaseParameter
	{
		bool isToggle { get; }
		/// <summary>
		/// Redeclares rangeString, hiding the one inherited from IBaseParameter. A reference of
		/// this type reads this one, and a single public property of an implementing class serves
		/// both unless either is implemented explicitly.
		/// </summary>
		string rangeString { get; }
		IBaseUserTable getLinkedTable();
		string getValueColumn();
		string getNameColumn();
	}

	public interface IBaseDirectory
	{
		int id { get; }
		string name { get; }
		bool hasSIF { get; }
		string SIFClassName { get; }
		string SIFAssemblyName { get; }
		int cyclicTime { get; }
		bool individualFlag { get; }
		IBaseDatabase database { get; }

		IList<ITreeItem> getSIFCreateParams();
		IList<ITreeItem> getSIFUpdateToSIFParams();
		IList<ITreeItem> getSIFUpdateFromSIFParams();
		IList<ITreeItem> getSIFReadParams();
		IList<ITreeItem> getSIFWriteParams();

		IActionResult preRead(IList<IDelayedOperation> a_delayedOperations);
		IActionResult preWrite(IList<IDelayedOperation> a_delayedOperations);
		IActionResult postRead(IList<IDelayedOperation> a_delayedOperations);
		IActionResult postWrite(IList<IDelayedOperation> a_delayedOperations);
		IActionResult preEdit(IList<IDelayedOperation> a_delayedOperations);
		IActionResult postEdit(IList<IDelayedOperation> a_delayedOperations);
		IActionResult cyclicAction(IList<IDelayedOperation> a_delayedOperations);
	}

	public interface IBaseSeparator
	{
		int id { get; }
		string name { get; }
	}

	public interface IBaseTreeNode
	{
		int id { get; }
		TTreeItemTypes treeItemType { get; }
		IBaseParameter treeItemParameter { get; }
		IBaseDirectory treeItemDirectory { get; }
		IBaseSeparator treeItemSeparator { get; }
		IBaseTreeNode parentTreeNode { get; }
		IBaseDirectoryTreeNode parentDirectoryTreeNode { get; }
		IList<IBaseTreeNode> childNodes { get; }
		bool isItemReadable { get; }
		bool isItemWriteable { get; }
		bool isItemLocked { get; }
		bool isItemVisible { get; }
		bool isTreeNodeWriteable { get; }
		bool isTreeNodeVisible { get; }
		bool isInvalid { get; }
		bool visibleFlag { get; }
		string help { get; }
		bool isChildOf(IBaseTreeNode a_node);
		event TTreeFlagsChangedDelegate treeFlagsChangedEvent;
	}

	public interface IBaseDirectoryTreeNode : IBaseTreeNode
	{
		int directoryID { get; }
	}

	public interface IBaseTreeTable
	{
		IBaseTreeNode rootNode { get; }
		IDictionary<int, IBaseTreeNode> nodeDictionary { get; }
		IList<IBaseTreeNode> nodeList { get; }
		IList<IBaseTreeNode> getParameterTreeNodes(IBaseParameter a_parameter);
		int getNextIDOfNode(IBaseTreeNode a_node);
		IEnumerable<IBaseParameter> getDependentParameters(string a_strSourceCol, int a_nTID, TDependencyResolveFlags a_resolveFlags);
	}

	public interface IBaseParameterTable
	{
		IDictionary<int, IBaseParameter> parameters { get; }
	}

	public interface IBaseSdcTable
	{
		string protocolName { get; }
		string library { get; }
		string dataSource { get; }
	}

	public interface IBaseMainTable
	{
		/// <summary>
		/// CBaseMainTable indexes its protocol list with sdcCurrentProtocolIndex, so an empty list
		/// or an index past its end throws ArgumentOutOfRangeException here.
		/// </summary>
		IBaseSdcTable currentSdcProtocolTable { get; }
		/// <summary>
		/// CBaseMainTable does this by calling validate on its database's current tree table.
		/// </summary>
		void globalValidate();
		/// <summary>
		/// CBaseMainTable starts with 0.001, so 1.0004 and 1.0, which are 0.0004 apart, count as
		/// equal.
		/// </summary>
		double precision { get; }
		/// <summary>The file name of an icon of the module (its ICON rows in order), or null for an unknown index.</summary>
		string getIconFilename(int a_nIconIndex);
	}

	public interface IBaseVersionTable
	{
		int currentVersionNr { get; }
		string currentVersionName { get; }
		int getVersionCount();
		int getVersionNr(int a_nIndex);
	}

	public interface IBaseDatabase
	{
		string moduleName { get; }
		/// <summary>
		/// CBaseDatabase raises it only when userLevel is set to a different value; setting the
		/// same level again raises nothing.
		/// </summary>
		event EventHandler userLevelChangedEvent;
		IBaseMainTable currentMainTable { get; }
		IBaseTreeTable currentTreeTable { get; }
		IBaseParameterTable currentParameterTable { get; }
		string language { get; set; }
		/// <summary>
		/// The base database answers null for every key and drops every value set.
		/// </summary>
		object getAdditionalValue(string a_strKey);
		void setAdditionalValue(string a_strKey, object a_value);
		int userLevel { get; set; }
		/// <summary>
		/// In CBaseDatabase the language setter raises nothing; the event comes only through
		/// onLanguageChanged.
		/// </summary>
		event EventHandler languageChangedEvent;
		IBaseVersionTable versionTable { get; }
		IBaseLevelTable currentLevelTable { get; }
		/// <summary>
		/// CBaseDatabase builds a new Version on each read: 4.2 when isVersion42OrNewer is set,
		/// else 4.0.
		/// </summary>
		Version databaseVersion { get; }
	}

	/// <summary>What the database tells a device module about the running application.</summary>
	public interface IApplicationInfo
	{
		string language { get; }
		string applicationTitle { get; }
		object getAdditionalValue(string a_strKey);
		void setAdditionalValue(string a_strKey, object a_value);
		/// <summary>
		/// CBaseDatabase implements both interfaces and answers itself here.
		/// </summary>
		IBaseDatabase getDatabase();
	}

	public interface IActionResult
	{
		TResult result { get; }
		/// <summary>
		/// CSimpleActionResult leaves this list empty.
		/// </summary>
		IList<IDelayedOperation> delayedPropertyStore { get; }
	}

	public interface IEditActionResult : IActionResult
	{
	}

	/// <summary>An operation an action asks the host to do (e.g. "showMessageBox") before it is called again.</summary>
	public interface IDelayedOperation
	{
		bool isCompleted { get; set; }
		string operationName { get; }
		object[] operationArguments { get; }
		object[] results { get; set; }
	}

	public interface IDelayMethodInvoker
	{
		/// <summary>
		/// The overloads differ in what they hand the method besides the delayed list: nothing, a
		/// parameter list, an index, or a from and to version. The edit overload gives back the
		/// method's IEditActionResult instead of a bool.
		/// </summary>
		bool invokeActionMethod(Func<IList<IDelayedOperation>, IActionResult> a_method);
		bool invokeActionMethod(Func<IList<IBaseParameter>, IList<IDelayedOperation>, IActionResult> a_method, IList<IBaseParameter> a_paramList);
		bool invokeActionMethod(Func<int, IList<IDelayedOperation>, IActionResult> a_method, int a_nIndex);
		IEditActionResult invokeEditActionMethod(Func<IBaseTreeNode, IList<IDelayedOperation>, IEditActionResult> a_method, IBaseTreeNode a_ParameterTreeNode);
		bool invokeVersionConversionMethod(Func<int, int, IList<IDelayedOperation>, IActionResult> a_method, int a_nFrom, int a_nTo);
	}

	public interface IMessageBoxProvider
	{
		/// <summary>
		/// The extension classes reduce to this call, and the short forms pass an empty description
		/// and Button1. CMessageBoxButtonTexts picks OK or OKCancel by the number of button texts.
		/// </summary>
		ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton);
	}
}
