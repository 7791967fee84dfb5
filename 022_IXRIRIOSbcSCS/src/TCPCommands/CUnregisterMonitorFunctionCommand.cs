/*
 * Unregisters the monitoring function whose id arrives as a string. Read-only connections are
 * refused.
 */
using System;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CUnregisterMonitorFunctionCommand : CTCPCommand
    {
        internal override void execute()
        {
            // The Guid constructor throws FormatException on a malformed string, before the
            // read-only check.
            Guid id = new System.Guid(m_tcpConnection.sbc.readStringFromInputBuffer("id"));

            if (m_tcpConnection.isReadOnly)
            {
                throw(new InvalidOperationException("This is a read-only connection."));
            }

            m_tcpConnection.clientConnnection.unregisterMonitorFunction(id);
        }
    }
}
