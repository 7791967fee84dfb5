/*
 * Reads the server's current notification method settings as a string array. No payload is sent,
 * and the array is stored after the status check passes.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CGetNotificationMethodCommand : CTCPCommand
    {
        internal String[] parameters { get; private set; }

        protected override Byte commandCode
        {
            get { return 14; }
        }

        protected override void read()
        {
            base.read();
            this.parameters = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("parameters");
        }
    }
}
