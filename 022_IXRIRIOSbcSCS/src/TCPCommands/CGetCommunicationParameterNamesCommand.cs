/*
 * Copies the client connection's communication parameter names into an array, in list order, and
 * appends them to the reply as parameterNames.
 */
using System;
using System.Collections.Generic;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    class CGetCommunicationParameterNamesCommand : CTCPCommand
    {
        internal override void execute()
        {
            IList<string> names = m_tcpConnection.clientConnnection.getCommunicationParameterNames();
            string[] a_strParameterNames = new string[names.Count];
            names.CopyTo(a_strParameterNames, 0);
            m_tcpConnection.sbc.writeStringArrayToSendBuffer(a_strParameterNames, "parameterNames");
        }
    }
}
