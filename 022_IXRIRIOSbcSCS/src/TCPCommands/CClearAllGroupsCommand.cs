/*
 * Empties this connection's group dictionary, then asks the client connection to clear all of its
 * groups.
 */
using IXRIRIO.SbcSCS;
using IXRIRIO.BaseInterfaces;
using IXRIRIO.SdcCommands2;
using System.Security.Cryptography;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    class CClearAllGroupsCommand : CTCPCommand
    {
        internal override void execute()
        {
            m_tcpConnection.groupsDict.Clear();
            m_tcpConnection.clientConnnection.clearAllGroups();
        }
    }
}
