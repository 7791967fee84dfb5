namespace IXRIRIO.TroFileManager.IDs
{
	/// <summary>
	/// Names of the tables in which a parameter file keeps its own parts, beside the tables of CTroFile.dataSet.
	/// </summary>
	public static class CTroTableIDs
	{
		public const string HEADER = "_TRO_HEADER";
		public const string PROJECT = "_TRO_PROJECT";
		public const string PARAMETER = "_TRO_PARAMETER";
	}
}
