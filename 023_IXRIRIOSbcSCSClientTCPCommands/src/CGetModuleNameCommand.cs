/*
 * Requests the module name. Nothing is sent after the command byte, and read stores the single
 * returned string in moduleName once the status byte shows success.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CGetModuleNameCommand : CTCPCommand
    {

        internal String moduleName { get; private set; }

        protected override Byte commandCode
        {
            get { return 5; }
        }

        protected override void read()
        {
            base.read();
            this.moduleName = m_tcpClientConnection.sbc.readStringFromInputBuffer("moduleName");            
        }
    }
}
