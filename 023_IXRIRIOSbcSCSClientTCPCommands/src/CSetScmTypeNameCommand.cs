/*
 * Sends the SCM type name string after the command byte and reads no reply fields beyond the
 * shared status.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CSetScmTypeNameCommand : CTCPCommand
    {
        internal String scmTypeName { private get; set; }

        protected override Byte commandCode
        {
            get { return (Byte)4; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(scmTypeName, "scmTypeName");
        }
    }
}
