/*
 * Casts the client connection to IClientDeviceCommunication and appends its module name to the
 * reply as moduleName.
 */
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    class CGetModuleNameCommand : CTCPCommand
    {
        internal override void execute()
        {
            string strModuleName = ((IClientDeviceCommunication)m_tcpConnection.clientConnnection).moduleName;
            m_tcpConnection.sbc.writeStringToSendBuffer(strModuleName, "moduleName");
        }
    }
}
