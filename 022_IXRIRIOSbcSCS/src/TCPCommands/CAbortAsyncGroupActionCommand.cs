/*
 * Aborts the asynchronous action of a named group by passing the name to the client connection. A
 * name this connection doesn't know throws, which becomes an error reply.
 */
using System;
using IXRIRIO.BaseInterfacesAndTypes;
     
namespace IXRIRIO.SbcSCS.TCPCommands
{
    class CAbortAsyncGroupActionCommand : CTCPCommand
    {
        internal override void execute()
        {
            string strGroupName = m_tcpConnection.sbc.readStringFromInputBuffer("groupName");
            if (!m_tcpConnection.groupsDict.ContainsKey(strGroupName))
                throw new ArgumentException("There is no group:" + strGroupName, "strGroupName");
            ((IClientDeviceCommunication)m_tcpConnection.clientConnnection).abortAsyncGroupAction(strGroupName);
        }
    }
}
