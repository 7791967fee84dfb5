namespace IXRIRIO.CoreObjects
{
	/// <summary>What add-ons see of a database's versions: the number of the current one (e.g. 10200034).</summary>
	public interface IBaseVersionTable
	{
		int currentVersionNr { get; }
	}
}
