/*
 * Fetches the list of communication parameter names. Nothing is sent after the command byte, and
 * read stores the returned string array once the base status check has passed.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CGetCommunicationParameterNamesCommand : CTCPCommand
    {
        /// <summary>
        /// Lists valid communication parameter names
        /// </summary>
        internal String[] parameterNames { get; private set; }

        protected override Byte commandCode
        {
            get { return 27; }
        }

        protected override void read()
        {
            base.read();
            this.parameterNames = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("parameterNames");
        }
    }
}
