/*
 * Sends name-value pairs to set communication parameters: first a count, then each name followed
 * by its value.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;
    using System.Collections.Generic;

    internal class CSetCommunicationParametersCommand : CTCPCommand
    {
        internal SortedList<String, String> parameters { private get; set; }

        protected override Byte commandCode
        {
            get { return 8; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeInt32ToSendBuffer(parameters.Count, "count");
            // SortedList enumerates in key order, so pairs go out sorted by name. An empty list
            // sends only a count of 0.
            foreach (var entry in this.parameters)
            {
                m_tcpClientConnection.sbc.writeStringToSendBuffer(entry.Key, "parameterName");
                m_tcpClientConnection.sbc.writeStringToSendBuffer(entry.Value, "parameterValue");
            }
        }
    }
}
