/*
 * Sends a string array of notification method settings after the command byte; no reply fields are
 * read beyond the status.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CSetNotificationMethodCommand : CTCPCommand
    {
        internal String[] parameters { private get; set; }

        protected override Byte commandCode
        {
            get { return (Byte)13; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringArrayToSendBuffer(this.parameters, "parameters");
        }
    }
}
