/*
 * Requests the list of connections the server offers. Nothing is sent after the command byte, and
 * read stores the returned string array in possibleConnections.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CGetPossibleConnectionsCommand : CTCPCommand
    {

        internal String[] possibleConnections { get; private set; }

        protected override Byte commandCode
        {
            get { return 6; }
        }

        protected override void read()
        {
            base.read();
            this.possibleConnections = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("possibleConnections");
        }
    }
}
