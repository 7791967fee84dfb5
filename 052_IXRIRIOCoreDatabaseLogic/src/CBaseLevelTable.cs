using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>The user levels of a database: ids and their display names (parallel arrays).</summary>
	public class CBaseLevelTable : IBaseLevelTable
	{
		public int[] ids { get; set; } = new int[0];
		public string[] names { get; set; } = new string[0];
	}
}
