/*
 * Reads new notification method parameters and passes them to the client connection, refusing
 * read-only connections after the array has been read.
 */
using System;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CSetNotificationMethodCommand : CTCPCommand
    {
        internal override void execute()
        {
            string[] parameters = m_tcpConnection.sbc.readStringArrayFromInputBuffer("parameters");

            if (m_tcpConnection.isReadOnly)
            {
                throw (new InvalidOperationException("This is a read-only connection."));
            }

            m_tcpConnection.clientConnnection.setNotificationMethod(parameters);
        }
    }
}
