/*
 * Looks up one communication parameter by name. send writes the name, and read stores the returned
 * string in parameterValue only after the status byte shows success.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CGetCommunicationParameterCommand : CTCPCommand
    {
        internal String parameterName { private get; set; }

        internal string parameterValue { get; private set; }

        protected override Byte commandCode
        {
            get { return 9; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(parameterName, "parameterName");
        }

        protected override void read()
        {
            base.read();
            // If the base status check throws, this line is never reached and parameterValue keeps
            // its earlier value.
            this.parameterValue = m_tcpClientConnection.sbc.readStringFromInputBuffer("parameterValue");
        }
    }
}
