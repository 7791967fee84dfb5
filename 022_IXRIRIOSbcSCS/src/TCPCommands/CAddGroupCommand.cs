/*
 * Registers a named parameter group for this connection. Empty or duplicate names throw. Otherwise
 * a new CTCPGroup is stored in the connection's dictionary, and nothing is sent to the client core
 * here.
 */
using System;
using IXRIRIO.SbcSCS.TCPCommands;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    class CAddGroupCommand : CTCPCommand
    {
        internal override void execute()
        {
            string strGroupName = m_tcpConnection.sbc.readStringFromInputBuffer("groupName");
            bool bSendData = m_tcpConnection.sbc.readBOOLFromInputBuffer("sendData");
            string[] parameterIDs = m_tcpConnection.sbc.readStringArrayFromInputBuffer("parameterIDs");
            string[] data = null;
            // All fields are read before validation. The data array is present in the request only
            // when sendData is true, and otherwise the group gets no initial data.
            if (bSendData)
                data = m_tcpConnection.sbc.readStringArrayFromInputBuffer("data");


            if (string.IsNullOrEmpty(strGroupName))
                throw new ArgumentException("An empty group name is not allowed.", "strGroupName");
            if (m_tcpConnection.groupsDict.ContainsKey(strGroupName))
                throw new ArgumentException("There is already a group:" + strGroupName, "a_strGroupName");
            CTCPGroup group = new CTCPGroup(strGroupName, parameterIDs, data);

            m_tcpConnection.groupsDict.Add(strGroupName, group);
        }
     }
}
