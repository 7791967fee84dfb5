/*
 * Base of every TCP command. commandLoop sets the connection, then calls execute, and this base
 * version answers unknown command bytes by throwing NotSupportedException.
 */
using System;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CTCPCommand
    {
        protected CTCPConnectionThread m_tcpConnection;

        internal void setTCPConnection(CTCPConnectionThread a_TCPConnection)
        {
            m_tcpConnection = a_TCPConnection;
        }

        internal virtual void execute()
        {
            throw new NotSupportedException("Unknown command.");
        }
    }
}
