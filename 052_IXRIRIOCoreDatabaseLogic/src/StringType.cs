namespace IXRIRIO.CoreDatabaseLogic
{
	/// <summary>The encoding a device keeps a text parameter in.</summary>
	public enum StringType
	{
		STRING_TYPE_ASCII,
		STRING_TYPE_UTF8,
		STRING_TYPE_UNICODE
	}
}
