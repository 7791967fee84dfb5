namespace IXRIRIO.IGfAllBase
{
	/// <summary>The bounds of one grid area of a graph (037 CGridInfo.axeBound); its callers only create it.</summary>
	public class CAxeBound
	{
	}
}
