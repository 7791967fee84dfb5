/*
 * Asks the server to read a named group asynchronously. It sends the group name after the command
 * byte and reads no reply fields beyond the shared status.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CReadGroupAsyncCommand : CTCPCommand
    {
        internal String groupName { private get; set; }

        protected override Byte commandCode
        {
            get { return 23; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(groupName, "groupName");
        }
    }
}
