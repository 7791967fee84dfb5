using System;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CReadGroupAsyncCommand : CTCPCommand
    {
        internal override void execute()
        {
            string strGroupName = m_tcpConnection.sbc.readStringFromInputBuffer("groupName");
            // An unknown group name throws ArgumentException instead of sending an empty reply.
            if( !m_tcpConnection.groupsDict.ContainsKey(strGroupName) )
            {
                throw new ArgumentException("There is no group:" + strGroupName, "strGroupName");
            }

            //else
            CTCPGroup readGroup = m_tcpConnection.groupsDict[strGroupName];
            //Auch wenn es keine Parameter in der Gruppe gibt muss man den Aufruf durchreichen.
            //Grund dafür ist, dass der Aufruf "Ist Operation fertig?" isOperationPending
            //die Info benötigt ob eine normale oder eine cyclische Operation aufgerufen wurde.
            //Dieser Aufruf ist aber für die Parameterliste egal.
            m_tcpConnection.clientConnnection.readGroupAsync(readGroup.groupName, readGroup.parameters);

            // READ_ASYNC is recorded only after readGroupAsync returns, so if that call throws,
            // the previous action stays in place.
            readGroup.groupAction = GroupAction.READ_ASYNC;
        }
    }
}
