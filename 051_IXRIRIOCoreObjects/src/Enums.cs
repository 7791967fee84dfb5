/*
 * Declares the enums the core objects share. Many values have several names, and any alias
 * compares equal to its kind: CParam == parameter == 2, so code may test any spelling. ToString of
 * such a value may give back any one of its names.
 */
using System;

namespace IXRIRIO.CoreObjects
{
	/// <summary>
	/// Kind of a tree node. The callers name each kind in several spellings; every spelling of one
	/// kind is the same value.
	/// </summary>
	public enum TTreeItemTypes
	{
		root = 0,
		itiTreeItemRoot = root,

		directory = 1,
		Directory = directory, DIRECTORY = directory, TIT_Directory = directory, itiTreeItemDirectory = directory,
		directoryNode = directory, itiDirectory = directory, iTreeDirectory = directory, typeDirectory = directory,
		BaseDirectoryTreeNode = directory,

		parameter = 2,
		Parameter = parameter, PARAMETER = parameter, itiTreeItemParameter = parameter, parameterNode = parameter,
		nodeParameter = parameter, iTreeParameter = parameter, ttiTreeItem = parameter, itiItem = parameter,
		CParam = parameter, itWorksheet = parameter,

		separator = 3,
		Separator = separator, SEPARATOR = separator, tTTSeparator = separator,

		statusNode = 4,
		parameterTableItem = 5,
		itButton = 6
	}

	/// <summary>
	/// Bits combine: writeable | errorExists is 0x9, so test a flag with a mask, not with ==.
	/// </summary>
	[Flags]
	public enum TParameterFlags
	{
		none = 0,
		writeable = 0x1,
		hasInfo = 0x2,
		hasCommunication = 0x4,
		errorExists = 0x8,
		NoLimitTest = 0x10
	}

	[Flags]
	public enum TTreeItemFlags
	{
		none = 0,
		has_communicationItem = 0x1,
		parameter_input = 0x2,
		parameter_output = 0x4,
		parameter_localOnly = 0x8
	}

	[Flags]
	public enum TDependencyResolveFlags
	{
		None = 0,
		resolveAutoDependencies = 1,
		/// <summary>
		/// ResolveAll is the same bit as resolveAutoDependencies, value 1.
		/// </summary>
		ResolveAll = resolveAutoDependencies
	}

	public enum TResult
	{
		ok,
		delayed,
		error
	}

	public enum EClientServerContexts
	{
		client,
		server
	}

	public enum ProviderMessageBoxButtons
	{
		OK, Ok = OK, mbbOK = OK,
		OKCancel, OkCancel = OKCancel,
		/// <summary>
		/// NO here is an alias of YesNo, value 2; the answer No is ProviderMessageBoxResultEx.NO.
		/// </summary>
		YesNo, NO = YesNo,
		YesNoCancel
	}

	public enum ProviderMessageBoxIcon
	{
		None, Error, mbiError = Error, Hand = Error, Information, Question, mbiQuestion = Question, Warning
	}

	public enum ProviderMessageBoxDefaultButton
	{
		Button1, mbdbOK = Button1, Button2, Button3
	}

	public enum ProviderMessageBoxResultEx
	{
		/// <summary>
		/// Values run OK 0, CANCEL 1, Yes 2, NO 3, BTN1 4, BTN2 5. CMessageBoxButtonTexts.Show
		/// turns OK or Yes into BTN1 and every other answer into BTN2.
		/// </summary>
		OK, Ok = OK, CANCEL, mbrCancel = CANCEL, Yes, mbrSave = Yes, NO, mbrNoSave = NO, BTN1, BTN2
	}
}
