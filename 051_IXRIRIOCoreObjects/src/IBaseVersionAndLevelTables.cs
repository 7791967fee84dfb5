namespace IXRIRIO.CoreObjects
{
	/// <summary>The versions of a database as its users see them: the current version's number and name.</summary>
	public interface IBaseVersionTable
	{
		int currentVersionNr { get; }
		string currentVersionName { get; }
	}

	/// <summary>The user levels of a database: ids and their names, parallel arrays.</summary>
	public interface IBaseLevelTable
	{
		int[] ids { get; }
		string[] names { get; }
	}
}
