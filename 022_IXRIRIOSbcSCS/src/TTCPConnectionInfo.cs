/*
 * Holds the name of the client computer and user for a connection.
 */
namespace IXRIRIO.SbcSCS
{
    public struct TTCPConnectionInfo
    {
        public string clientComputerName;
        public string clientUserName;
    }
}
