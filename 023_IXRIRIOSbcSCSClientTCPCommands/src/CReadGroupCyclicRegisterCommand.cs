/*
 * Asks the server to register a named group for cyclic reading. It sends only the group name and
 * reads no reply fields beyond the shared status.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CReadGroupCyclicRegisterCommand : CTCPCommand
    {
        internal String groupName { private get; set; }

        protected override Byte commandCode
        {
            get { return 24; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(groupName, "groupName");
        }
    }
}
