using System.Collections.Generic;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    /// <summary>
    /// Command to set the communication parameters
    /// </summary>
    internal class CSetCommunicationParametersCommand : CTCPCommand
    {
        /// <summary>
        /// Method to set the communication parameters received as name/value pairs
        /// </summary>
        internal override void execute()
        {
            int count = m_tcpConnection.sbc.readInt32FromInputBuffer("count");
            // count only sets the initial capacity of the list, and a negative count makes the
            // constructor throw.
            SortedList<string,string> sortedList = new SortedList<string,string>(count);
            for (int i = 0; i < count; i++)
            {
                string parameterName = m_tcpConnection.sbc.readStringFromInputBuffer("parameterName");
                string parameterValue =  m_tcpConnection.sbc.readStringFromInputBuffer("parameterValue");
                // Add throws on a duplicate or null parameter name, so each name may appear only
                // once. Entries are kept sorted by name.
                sortedList.Add(parameterName, parameterValue);
            }   
            m_tcpConnection.clientConnnection.setCommunicationParameters(sortedList);
        }
    }
}
