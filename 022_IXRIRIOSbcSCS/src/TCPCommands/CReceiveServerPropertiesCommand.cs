/*
 * Fetches the server properties from the client connection and writes ten of them to the send
 * buffer in a fixed order: four flags, three counts, then three strings. The reader must take them
 * in the same order. The read-only flag is the one value changed before sending.
 */
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CReceiveServerPropertiesCommand : CTCPCommand
    {
        internal override void execute()
        {
            TServerProperties serverProperties = m_tcpConnection.clientConnnection.getServerProperties();
            m_tcpConnection.sbc.writeBOOLToSendBuffer(serverProperties.bAdditionalServices, "bAdditionalServices");
            m_tcpConnection.sbc.writeBOOLToSendBuffer(serverProperties.bMultiSCM, "bMultiSCM");
            // Reported as read-only when either the server or this connection is read-only, so a
            // read-only connection never advertises write access.
            m_tcpConnection.sbc.writeBOOLToSendBuffer((serverProperties.bReadOnly || m_tcpConnection.isReadOnly), "bReadOnly");
            m_tcpConnection.sbc.writeBOOLToSendBuffer(serverProperties.bWebServer, "bWebServer");
            m_tcpConnection.sbc.writeInt32ToSendBuffer(serverProperties.nMaxGroups, "nMaxGroups");
            m_tcpConnection.sbc.writeInt32ToSendBuffer(serverProperties.nMaxItems, "nMaxItems");
            m_tcpConnection.sbc.writeInt32ToSendBuffer(serverProperties.nServerCommandDelay, "nServerCommandDelay");
            m_tcpConnection.sbc.writeStringToSendBuffer(serverProperties.strComputerName, "strComputerName");
            m_tcpConnection.sbc.writeStringToSendBuffer(serverProperties.strServer, "strServer");
            m_tcpConnection.sbc.writeStringToSendBuffer(serverProperties.strUserName, "strUserName");
        }
    }
}
