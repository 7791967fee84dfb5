/*
 * Asks the server to abort an asynchronous action on a named group. It sends only the group name
 * after the command byte and reads no reply fields beyond the shared status.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CAbortAsyncGroupActionCommand : CTCPCommand
    {
        internal String groupName { private get; set; }

        protected override Byte commandCode
        {
            get { return 25; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(groupName, "groupName");
        }
    }
}
