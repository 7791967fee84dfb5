/*
 * Asks whether the device is connected and reads one boolean into connected. It allows 20000
 * milliseconds for the reply instead of the default timeout.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CIsDeviceConnectedCommand : CTCPCommand
    {
        internal bool connected { get; private set; }

        protected override Byte commandCode
        {
            get { return 12; }
        }

        protected override void read()
        {
            base.read();
            this.connected = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("connected");
        }

        protected override int getWaitTimeout()
        {
            return 20000;
        }
    }
}
