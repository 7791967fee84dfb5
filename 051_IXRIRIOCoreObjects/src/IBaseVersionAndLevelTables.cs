namespace IXRIRIO.CoreObjects
{
	/// <summary>The user levels of a database: ids and their names, parallel arrays.</summary>
	public interface IBaseLevelTable
	{
		int[] ids { get; }
		string[] names { get; }
	}
}
