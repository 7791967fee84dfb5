/*
 * Asks the server to write a named group asynchronously. It sends only the group name and reads no
 * reply fields beyond the shared status.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CWriteGroupAsyncCommand : CTCPCommand
    {
        internal String groupName { private get; set; }

        protected override Byte commandCode
        {
            get { return 26; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(groupName, "groupName");
        }
    }
}
