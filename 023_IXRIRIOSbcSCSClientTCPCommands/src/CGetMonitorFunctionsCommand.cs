/*
 * Retrieves every monitoring function description held by the server. read takes a count, then for
 * each entry an id followed by ten fields. Those ten fields come in the same order
 * CRegisterMonitorFunctionCommand writes them. The finished array replaces monitorFunctions only
 * after all entries have been read.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;
    using IXRIRIO.BaseInterfacesAndTypes;

    internal class CGetMonitorFunctionsCommand : CTCPCommand
    {

        internal TOnlineMonitoringFunctionDesc[] monitorFunctions { get; private set; }

        protected override Byte commandCode
        {
            get { return 17; }
        }

        protected override void read()
        {
            base.read();
            int count = m_tcpClientConnection.sbc.readInt32FromInputBuffer("count");
            // A count of zero yields an empty array. Building into a local means a read that
            // throws partway leaves monitorFunctions as it was.
            TOnlineMonitoringFunctionDesc[] functions = new TOnlineMonitoringFunctionDesc[count];
            for (int i = 0; i < count; i++)
            {
                // The id arrives as text, and the Guid string constructor throws a FormatException
                // if that text is malformed.
                functions[i].id = new Guid(m_tcpClientConnection.sbc.readStringFromInputBuffer("id"));
                functions[i].functionName = m_tcpClientConnection.sbc.readStringFromInputBuffer("functionName");
                functions[i].function = m_tcpClientConnection.sbc.readStringFromInputBuffer("function");
                functions[i].errorMessage = m_tcpClientConnection.sbc.readStringFromInputBuffer("errorMessage");
                functions[i].parameterIDs = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("parameterIDs");
                functions[i].notifyOnBackToNormal = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("notifyOnBackToNormal");
                functions[i].notifyOnCommunicationBreak = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("notifyOnCommunicationBreak");
                functions[i].notifyOnNotifyChance = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("notifyOnNotifyChance");
                functions[i].notifyDelay = m_tcpClientConnection.sbc.readInt32FromInputBuffer("notifyDelay");
                functions[i].stillAliveNotificationDelay = m_tcpClientConnection.sbc.readInt32FromInputBuffer("stillAliveNotificationDelay");
                functions[i].metaData = m_tcpClientConnection.sbc.readBYTEArrayFromInputBuffer("metaData");
            }
            this.monitorFunctions = functions;
        }
    }
}
