/*
 * Forwards a disconnect-from-device request to the client connection; the reply carries only
 * ReturnValue.
 */
namespace IXRIRIO.SbcSCS.TCPCommands
{
    class CDisconnectFromDeviceCommand : CTCPCommand
    {
        internal override void execute()
        {
            m_tcpConnection.clientConnnection.disconnectFromDevice();
        }
    }
}
