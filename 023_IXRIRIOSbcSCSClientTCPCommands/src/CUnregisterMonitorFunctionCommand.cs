/*
 * Removes a registered monitoring function by sending its Guid as text under the field name id.
 * The text uses Guid.ToString's default hyphenated form.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CUnregisterMonitorFunctionCommand : CTCPCommand
    {
        internal Guid functionDescGuid { private get; set; }

        protected override Byte commandCode
        {
            get { return 18; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(this.functionDescGuid.ToString(), "id");
        }
    }
}
