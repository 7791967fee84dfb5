/*
 * Forwards a connect request to the client connection; the reply carries only ReturnValue.
 */
namespace IXRIRIO.SbcSCS.TCPCommands
{
    class CConnectToDeviceCommand : CTCPCommand
    {
        internal override void execute()
        {
            m_tcpConnection.clientConnnection.connectToDevice();
        }
    }
}
