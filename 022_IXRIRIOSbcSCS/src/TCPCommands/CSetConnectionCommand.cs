
/*
 * Sets the client connection's connection from a string taken from the input buffer.
 */
namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CSetConnectionCommand : CTCPCommand
    {
        internal override void execute()
        {
            string connectionString = m_tcpConnection.sbc.readStringFromInputBuffer("connection");
            m_tcpConnection.clientConnnection.connection = connectionString;
        }
    }
}
