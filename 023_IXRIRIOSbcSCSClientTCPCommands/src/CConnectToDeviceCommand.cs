/*
 * Sends only the connect command byte and waits up to 20000 milliseconds for the reply instead of
 * the default timeout.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CConnectToDeviceCommand : CTCPCommand
    {
        protected override Byte commandCode
        {
            get { return 10; }
        }

        protected override int getWaitTimeout()
        {
            return 20000;
        }
    }
}
