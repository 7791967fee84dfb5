/*
 * Removes one named group from this connection and throws for an unknown name.
 */
using System;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    class CClearGroupCommand : CTCPCommand
    {
        internal override void execute()
        {
            string strGroupName = m_tcpConnection.sbc.readStringFromInputBuffer("groupName");
            if (!m_tcpConnection.groupsDict.ContainsKey(strGroupName))
                throw new ArgumentException("There is no group:" + strGroupName, "strGroupName");

            CTCPGroup group = m_tcpConnection.groupsDict[strGroupName];
            m_tcpConnection.groupsDict.Remove(strGroupName);
            // The client connection is told to clear the group only when its action is not
            // NOTHING. A group that was just added and never used is removed locally only.
            if (group.groupAction != GroupAction.NOTHING) // do we need to do anything with this group in the client core?
                ((IClientDeviceCommunication)m_tcpConnection.clientConnnection).clearGroup(strGroupName);
        }
    }
}
