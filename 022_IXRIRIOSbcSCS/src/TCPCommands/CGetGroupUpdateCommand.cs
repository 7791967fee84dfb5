/*
 * Reads a group name from the input buffer, asks that group of this connection for its pending
 * update data, and writes the result to the send buffer field by field, with log lines alongside.
 * An unknown name is not an error: every array stays null and the reply reports that no data was
 * sent. Error codes are narrowed to one byte each, and 64-bit timestamps are split into two 32-bit
 * halves, so they can be written as byte and Int32 arrays.
 */
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CGetGroupUpdateCommand : CTCPCommand
    {
        internal override void execute()
        {
            string strGroupName = m_tcpConnection.sbc.readStringFromInputBuffer("groupName");
            m_tcpConnection.addLogLine("CGetGroupUpdateCommand groupName=" + strGroupName);

            string[] parameterIDs = null;
            string[] data = null;
            RWParameterErrorEnum[] errorEnum = null;
            string[] errorText = null;
            long[] timeStamp = null;

            // Only a known group fills the out arrays; otherwise all five remain null.
            if (m_tcpConnection.groupsDict.ContainsKey(strGroupName))
            {
                CTCPGroup readGroup = m_tcpConnection.groupsDict[strGroupName];
                readGroup.getUpdateGroupData(out parameterIDs, out data, out errorEnum, out errorText, out timeStamp);
            }

            byte[] errorEnumByte = null;
            int i;

            if (errorEnum != null)
            {
                errorEnumByte = new byte[errorEnum.Length];
                for (i = 0; i < errorEnumByte.Length; i++)
                {
                    // The cast keeps only the low byte of each enum value.
                    errorEnumByte[i] = (byte)errorEnum[i];
                }
            }

            int[] timeStampLow = null;
            int[] timeStampHigh = null;

            if (timeStamp != null)
            {
                timeStampLow = new int[timeStamp.Length];
                timeStampHigh = new int[timeStamp.Length];
                for (i = 0; i < timeStamp.Length; i++)
                {
                    // Example: 0x0000000500000003 gives low 3 and high 5. A low half of 0xFFFFFFFF
                    // becomes -1 after the int cast, so rebuilding the value needs that half read
                    // as unsigned.
                    timeStampLow[i] = (int)(timeStamp[i] & 0x00000000FFFFFFFF);
                    timeStampHigh[i] = (int)(timeStamp[i] >> 32);
                }
            }

            m_tcpConnection.addLogLine("CGetGroupUpdateCommand dataSend=" + (data != null), 1);
            // This flag tells the reader whether a data array follows, because data is only
            // written when it is non-null while parameterIDs is written either way.
            m_tcpConnection.sbc.writeBOOLToSendBuffer(data != null, "dataSend");
            m_tcpConnection.addLogLine("parameterIDs", parameterIDs);
            m_tcpConnection.sbc.writeStringArrayToSendBuffer(parameterIDs, "parameterIDs");            
            if (data != null)
            {
                m_tcpConnection.addLogLine("data", data);
                m_tcpConnection.sbc.writeStringArrayToSendBuffer(data, "data");
            }
            m_tcpConnection.sbc.writeBYTEArrayToSendBuffer(errorEnumByte, "errorEnum");
            m_tcpConnection.addLogLineErrorArray("errorEnum", errorEnumByte);
            m_tcpConnection.sbc.writeStringArrayToSendBuffer(errorText, "errorText");
            m_tcpConnection.addLogLineStringArray("errorText", errorText);
            m_tcpConnection.addLogLineTimeStampArray("timeStamp", timeStampLow, timeStampHigh);
            m_tcpConnection.sbc.writeInt32ArrayToSendBuffer(timeStampLow, "timeStampLow");
            m_tcpConnection.sbc.writeInt32ArrayToSendBuffer(timeStampHigh, "timeStampHigh");
            m_tcpConnection.addLogLine("CGetGroupUpdateCommand end.");
        }
    }
}
