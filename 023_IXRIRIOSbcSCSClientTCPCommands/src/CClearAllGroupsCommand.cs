/*
 * Sends only the command byte to clear every group; there is no payload and no reply field.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CClearAllGroupsCommand : CTCPCommand
    {
        protected override Byte commandCode
        {
            get { return 21; }
        }
    }
}
