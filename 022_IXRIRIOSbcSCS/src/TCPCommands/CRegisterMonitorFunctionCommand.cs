/*
 * Builds a monitoring function description from the input buffer, registers it on the client
 * connection, and returns the id it was given as a string. Read-only connections are refused with
 * InvalidOperationException.
 */
using System;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CRegisterMonitorFunctionCommand : CTCPCommand
    {
        internal override void execute()
        {
            TOnlineMonitoringFunctionDesc desc = new TOnlineMonitoringFunctionDesc();
            desc.functionName = m_tcpConnection.sbc.readStringFromInputBuffer("functionName");
            desc.function = m_tcpConnection.sbc.readStringFromInputBuffer("function");
            desc.errorMessage = m_tcpConnection.sbc.readStringFromInputBuffer("errorMessage");
            desc.parameterIDs = m_tcpConnection.sbc.readStringArrayFromInputBuffer("parameterIDs");
            desc.notifyOnBackToNormal = m_tcpConnection.sbc.readBOOLFromInputBuffer("notifyOnBackToNormal");
            desc.notifyOnCommunicationBreak = m_tcpConnection.sbc.readBOOLFromInputBuffer("notifyOnCommunicationBreak");
            desc.notifyOnNotifyChance = m_tcpConnection.sbc.readBOOLFromInputBuffer("notifyOnNotifyChance");
            desc.notifyDelay = m_tcpConnection.sbc.readInt32FromInputBuffer("notifyDelay");
            desc.stillAliveNotificationDelay = m_tcpConnection.sbc.readInt32FromInputBuffer("stillAliveNotificationDelay");
            desc.metaData = m_tcpConnection.sbc.readBYTEArrayFromInputBuffer("metaData");

            // Every field has already been read at this point, so the request's data is taken from
            // the input buffer even when the command is rejected here.
            if (m_tcpConnection.isReadOnly)
            {
                throw(new InvalidOperationException("This is a read-only connection."));
            }

            // The description is passed by ref, and the id sent back is read from desc after this
            // call, so it reflects any id the registration filled in.
            m_tcpConnection.clientConnnection.registerMonitorFunction(ref desc);

            m_tcpConnection.sbc.writeStringToSendBuffer(desc.id.ToString(), "id");
        }
    }
}
