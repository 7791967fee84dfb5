/*
 * Answers whether the client connection's device is connected by writing one bool flag.
 */
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CIsDeviceConnectedCommand : CTCPCommand
    {
        internal override void execute()
        {
            bool connected = m_tcpConnection.clientConnnection.isDeviceConnected;

            m_tcpConnection.sbc.writeBOOLToSendBuffer(connected, "connected");
        }
    }
}
