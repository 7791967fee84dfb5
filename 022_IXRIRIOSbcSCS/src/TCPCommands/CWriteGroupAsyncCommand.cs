/*
 * Starts an asynchronous write of all parameters in a named group and records WRITE_ASYNC as the
 * group's action.
 */
using System;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CWriteGroupAsyncCommand : CTCPCommand
    {
        /// <summary>
        /// Method to write all parameter of the given group asynchronously
        /// </summary>
        internal override void execute()
        {
            string strGroupName = m_tcpConnection.sbc.readStringFromInputBuffer("groupName");

            // Checked before the group lookup, so a read-only connection gets
            // InvalidOperationException even for an unknown group name.
            if (m_tcpConnection.isReadOnly)
            {
                throw (new InvalidOperationException("This is a read-only connection."));
            }

            if( !m_tcpConnection.groupsDict.ContainsKey(strGroupName) )
            {
                throw new ArgumentException("There is no group:" + strGroupName, "strGroupName");
            }

            //else
            CTCPGroup writeGroup = m_tcpConnection.groupsDict[strGroupName];
            m_tcpConnection.clientConnnection.writeGroupAsync(writeGroup.groupName, writeGroup.parameters);
            // Set only after the write call returns, so a failing call leaves the previous action
            // in place.
            writeGroup.groupAction = GroupAction.WRITE_ASYNC; 
        }
    }
}
