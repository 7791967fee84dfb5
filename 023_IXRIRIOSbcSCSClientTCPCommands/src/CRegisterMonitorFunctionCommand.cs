/*
 * Registers a monitoring function on the server. send writes every field of monitorFunctionDesc
 * except its id, in the same order CGetMonitorFunctionsCommand reads them after the id. read takes
 * the id the server assigns and stores it into the description.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;
    using IXRIRIO.BaseInterfacesAndTypes;

    internal class CRegisterMonitorFunctionCommand : CTCPCommand
    {
        /// <summary>
        /// Must be set before execute. After a successful call it holds the same description with
        /// its id replaced by the server's value.
        /// </summary>
        internal TOnlineMonitoringFunctionDesc monitorFunctionDesc { get; set; }

        protected override Byte commandCode
        {
            get { return 16; }
        }

        protected override void send()
        {
            // functionDescGuid will be written back to client.
            // we dont need write it to the server again.
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(monitorFunctionDesc.functionName, "functionName");
            m_tcpClientConnection.sbc.writeStringToSendBuffer(monitorFunctionDesc.function, "function");
            m_tcpClientConnection.sbc.writeStringToSendBuffer(monitorFunctionDesc.errorMessage, "errorMessage");
            m_tcpClientConnection.sbc.writeStringArrayToSendBuffer(monitorFunctionDesc.parameterIDs, "parameterIDs");
            m_tcpClientConnection.sbc.writeBOOLToSendBuffer(monitorFunctionDesc.notifyOnBackToNormal, "notifyOnBackToNormal");
            m_tcpClientConnection.sbc.writeBOOLToSendBuffer(monitorFunctionDesc.notifyOnCommunicationBreak, "notifyOnCommunicationBreak");
            m_tcpClientConnection.sbc.writeBOOLToSendBuffer(monitorFunctionDesc.notifyOnNotifyChance, "notifyOnNotifyChance");
            m_tcpClientConnection.sbc.writeInt32ToSendBuffer(monitorFunctionDesc.notifyDelay, "notifyDelay");
            m_tcpClientConnection.sbc.writeInt32ToSendBuffer(monitorFunctionDesc.stillAliveNotificationDelay, "stillAliveNotificationDelay");
            m_tcpClientConnection.sbc.writeBYTEArrayToSendBuffer(monitorFunctionDesc.metaData, "metaData");
        }

        protected override void read()
        {
            base.read();
            // The description is copied to a local, changed and assigned back through the setter,
            // which updates the property whether the type is a class or a struct.
            TOnlineMonitoringFunctionDesc desc = monitorFunctionDesc;
            // The Guid is parsed before any assignment, so malformed id text throws and leaves the
            // property's id unchanged.
            desc.id = new Guid(m_tcpClientConnection.sbc.readStringFromInputBuffer("id"));
            this.monitorFunctionDesc = desc;
        }
    }
}
