namespace IXRIRIO.CoreDatabaseLogic.LinkResolver
{
	/// <summary>A help link of a tree node: a file (relative to the module directory) or a URL, with an optional anchor.</summary>
	public class CBaseLinkResolver
	{
		public CBaseLinkResolver(string a_strLink)
		{
			link = a_strLink;
		}

		public string link { get; private set; }

		public override string ToString()
		{
			return link;
		}
	}
}
