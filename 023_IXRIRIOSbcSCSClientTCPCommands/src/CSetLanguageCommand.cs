/*
 * Sends the language string after the command byte to set the server's language. It reads no reply
 * fields beyond the shared status.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CSetLanguageCommand : CTCPCommand
    {
        internal String language { private get; set; }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(language, "Language");
        }

        protected override Byte commandCode
        {
            get { return (Byte)2; }
        }

        /// <summary>
        /// The override leaves the shared send-and-receive sequence unchanged by deferring straight
        /// to the base.
        /// </summary>
        protected override void executeInternal()
        {
            base.executeInternal();
        }
    }
}
