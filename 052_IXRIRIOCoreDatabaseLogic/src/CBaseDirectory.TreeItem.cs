using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>
	/// A directory seen as a tree item, as the list view and the search add-on see the nodes of the tree:
	/// its id and name; a directory has no short name, comment, unit, value or limits.
	/// </summary>
	public abstract partial class CBaseDirectory
	{
		string ITreeItem.shortName { get { return ""; } }
		string ITreeItem.comment { get { return ""; } }
		string ITreeItem.unit { get { return ""; } }
		string ITreeItem.Value { get { return ""; } set { } }
		int ITreeItem.intValue { get { return 0; } set { } }
		double ITreeItem.doubleValue { get { return 0; } set { } }
		string ITreeItem.errorMessage { get { return ""; } set { } }
		TParameterFlags ITreeItem.parameterFlags { get { return TParameterFlags.none; } set { } }
		TTreeItemFlags ITreeItem.treeItemFlags { get { return TTreeItemFlags.none; } set { } }
		double ITreeItem.minValue { get { return 0; } }
		double ITreeItem.maxValue { get { return 0; } }
	}
}
