/*
 * Sends only the command byte to trigger a test notification; no payload is sent and no reply
 * fields are read.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CTestNotificationCommand : CTCPCommand
    {
        protected override Byte commandCode
        {
            get { return (Byte)15; }
        }
    }
}
