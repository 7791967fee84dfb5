namespace IXRIRIO.CommonAddOn.LinksTable
{
    /// <summary>An add-on's _LINKS table: symbolic names for database links.</summary>
    public interface ILinksTable
    {
        /// <summary>The raw link ("&amp;T12" or "&amp;12") of a symbolic name, null if the table has none.</summary>
        string getRawLink(string a_strSymbolicName);
    }
}
