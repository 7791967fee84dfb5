/*
 * Writes the list of connections the client connection can use to the send buffer as a single
 * string array.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CGetPossibleConnectionsCommand : CTCPCommand
    {
        internal override void execute()
        {
            IList<string> possibleConnections = m_tcpConnection.clientConnnection.getPossibleConnections();

            // The list is copied into an array of its exact size because the buffer writer takes
            // an array.
            string[] possibleConnectionsArray = new string[possibleConnections.Count];
            possibleConnections.CopyTo(possibleConnectionsArray, 0);

            m_tcpConnection.sbc.writeStringArrayToSendBuffer(possibleConnectionsArray, "possibleConnections");
        }
    }
}
