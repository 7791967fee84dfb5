namespace IXRIRIO.IGfAllBase
{
	/// <summary>The metadata of one grid area for its outside consumer (037 CGridInfo.gridMetaData); its callers only create it.</summary>
	public class CGridMetaData
	{
	}
}
