/*
 * Registers cyclic reading for a named group on the client connection and marks the group as
 * cyclic. An unknown name throws ArgumentException before anything is registered.
 */
using System;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CReadGroupCyclicRegisterCommand : CTCPCommand
    {
        internal override void execute()
        {
            string strGroupName = m_tcpConnection.sbc.readStringFromInputBuffer("groupName");
            if( !m_tcpConnection.groupsDict.ContainsKey(strGroupName) )
            {
                throw new ArgumentException("There is no group:" + strGroupName, "strGroupName");
            }

            //else
            CTCPGroup readGroup = m_tcpConnection.groupsDict[strGroupName];
            m_tcpConnection.clientConnnection.readGroupCyclicRegister(readGroup.groupName, readGroup.parameters);
            // Set after the call, so if registration throws, the group keeps its previous action.
            readGroup.groupAction = GroupAction.CYCLIC;
        }
    }
}
