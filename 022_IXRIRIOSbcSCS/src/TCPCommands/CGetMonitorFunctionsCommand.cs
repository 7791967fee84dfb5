/*
 * Writes every monitoring function registered on the client connection to the send buffer. The
 * count goes first, then one fixed sequence of fields per function, with the id sent as its string
 * form. The reader has to take fields in exactly this order, so adding, removing or reordering a
 * write changes the wire format for every record after it.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CGetMonitorFunctionsCommand : CTCPCommand
    {
        internal override void execute()
        {
            IList<TOnlineMonitoringFunctionDesc> desc = m_tcpConnection.clientConnnection.getMonitorFunctions();

            // With an empty list only the count 0 is written and no records follow.
            m_tcpConnection.sbc.writeInt32ToSendBuffer(desc.Count, "count");
            for (int i = 0; i < desc.Count; i++)
            {
                m_tcpConnection.sbc.writeStringToSendBuffer(desc[i].id.ToString(), "id");
                m_tcpConnection.sbc.writeStringToSendBuffer(desc[i].functionName, "functionName");
                m_tcpConnection.sbc.writeStringToSendBuffer(desc[i].function, "function");
                m_tcpConnection.sbc.writeStringToSendBuffer(desc[i].errorMessage, "errorMessage");
                m_tcpConnection.sbc.writeStringArrayToSendBuffer(desc[i].parameterIDs, "parameterIDs");
                m_tcpConnection.sbc.writeBOOLToSendBuffer(desc[i].notifyOnBackToNormal, "notifyOnBackToNormal");
                m_tcpConnection.sbc.writeBOOLToSendBuffer(desc[i].notifyOnCommunicationBreak, "notifyOnCommunicationBreak");
                m_tcpConnection.sbc.writeBOOLToSendBuffer(desc[i].notifyOnNotifyChance, "notifyOnNotifyChance");
                m_tcpConnection.sbc.writeInt32ToSendBuffer(desc[i].notifyDelay, "notifyDelay");
                m_tcpConnection.sbc.writeInt32ToSendBuffer(desc[i].stillAliveNotificationDelay, "stillAliveNotificationDelay");
                m_tcpConnection.sbc.writeBYTEArrayToSendBuffer(desc[i].metaData, "metaData");
            }
        }
    }
}
