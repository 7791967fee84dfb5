/*
 * Clears one named group on the server by sending its name after the command byte; the reply
 * carries only the shared status.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CClearGroupCommand : CTCPCommand
    {
        internal String groupName { private get; set; }

        protected override Byte commandCode
        {
            get { return 20; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(groupName, "groupName");
        }
    }
}
