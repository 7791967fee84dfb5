/*
 * Sends only the disconnect command byte and waits up to 20000 milliseconds for the reply instead
 * of the default timeout.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CDisconnectFromDeviceCommand : CTCPCommand
    {
        protected override Byte commandCode
        {
            get { return 11; }
        }

        protected override int getWaitTimeout()
        {
            return 20000;
        }
    }
}
