/*
 * Reads the server's property record. No payload is sent, and read fills a TServerProperties from
 * four booleans, three 32-bit integers and three strings. The fields are read in the order the
 * server writes them.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;
    using IXRIRIO.BaseInterfacesAndTypes;

    internal class CReceiveServerProperiesCommand : CTCPCommand
    {
        internal TServerProperties serverProperties { get; private set; }

        protected override Byte commandCode
        {
            get { return 1; }
        }

        protected override void read()
        {
            base.read();
            // Filled in a local and assigned at the end, so the property changes only if all ten
            // reads succeed. The local shares the property's name, which is why the final
            // assignment uses this.
            TServerProperties serverProperties = new TServerProperties();
            serverProperties.bAdditionalServices = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("bAdditionalServices");
            serverProperties.bMultiSCM = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("bMultiSCM");
            serverProperties.bReadOnly = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("bReadOnly");
            serverProperties.bWebServer = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("bWebServer");
            serverProperties.nMaxGroups = m_tcpClientConnection.sbc.readInt32FromInputBuffer("nMaxGroups");
            serverProperties.nMaxItems = m_tcpClientConnection.sbc.readInt32FromInputBuffer("nMaxItems");
            serverProperties.nServerCommandDelay = m_tcpClientConnection.sbc.readInt32FromInputBuffer("nServerCommandDelay");
            serverProperties.strComputerName = m_tcpClientConnection.sbc.readStringFromInputBuffer("strComputerName");
            serverProperties.strServer = m_tcpClientConnection.sbc.readStringFromInputBuffer("strServer");
            serverProperties.strUserName = m_tcpClientConnection.sbc.readStringFromInputBuffer("strUserName");
            this.serverProperties = serverProperties;
        }
    }
}
