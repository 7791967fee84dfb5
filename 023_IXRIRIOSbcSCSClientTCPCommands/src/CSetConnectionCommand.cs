/*
 * Selects one connection on the server by sending its name after the command byte; the reply
 * carries only the shared status.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CSetConnectionCommand : CTCPCommand
    {
        internal String connection { private get; set; }

        protected override Byte commandCode
        {
            get { return 7; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(connection, "connection");
        }
    }
}
