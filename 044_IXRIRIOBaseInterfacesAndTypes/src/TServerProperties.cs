/*
 * Holds a server's flags, limits and identifying names as plain public fields, with no behaviour
 * of its own.
 */
namespace IXRIRIO.BaseInterfacesAndTypes
{
	public struct TServerProperties
	{
		public bool bAdditionalServices;
		public bool bMultiSCM;
		public bool bReadOnly;
		public bool bWebServer;
		public int nMaxGroups;
		public int nMaxItems;
		public int nServerCommandDelay;
		public string strComputerName;
		public string strServer;
		public string strUserName;
	}
}
