/*
 * Fetches the latest values for a named group; send writes only the group name. read decodes, in
 * this order, a flag, the parameter ids, and the data array when the flag is set. Then come
 * per-parameter error codes and texts, and timestamps split into low and high 32-bit halves. The
 * order of these reads must match the order the server writes them.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;
    using IXRIRIO.BaseInterfacesAndTypes;

    internal class CGetGroupUpdateCommand : CTCPCommand
    {
        internal String groupName { private get; set; }
 
        internal String[] id { get; private set; }

        internal String[] data { get; private set; }

        internal RWParameterErrorEnum[] errorEnum { get; private set; }

        internal String[] errorText { get; private set; }

        internal long[] timeStamp { get; private set; }

        protected override Byte commandCode
        {
            get { return 22; }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeStringToSendBuffer(groupName, "groupName");
        }

        protected override void read()
        {
            base.read();
            // When the server reports no data, data is set to null rather than keeping an earlier
            // call's array, so callers must handle null.
            bool isdataSend = m_tcpClientConnection.sbc.readBOOLFromInputBuffer("dataSend");
            id = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("parameterIDs");
            if (isdataSend)
            {
                data = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("data");
            }
            else
            {
                data = null;
            }
            Byte[] errorEnumbytes = m_tcpClientConnection.sbc.readBYTEArrayFromInputBuffer("errorEnum");
            errorEnum = new RWParameterErrorEnum[errorEnumbytes.Length];
            for (int i = 0; i < errorEnum.Length; i++)
            {
                // Each byte is cast straight to the enum, so a code the enum does not name still
                // comes through as its raw number.
                errorEnum[i] = (RWParameterErrorEnum)errorEnumbytes[i];
            }
            errorText = m_tcpClientConnection.sbc.readStringArrayFromInputBuffer("errorText");
            var timeStampLow = m_tcpClientConnection.sbc.readInt32ArrayFromInputBuffer("timeStampLow");
            var timeStampHigh = m_tcpClientConnection.sbc.readInt32ArrayFromInputBuffer("timeStampHigh");
            // The length comes from the low-half array, and the high-half array is indexed with
            // the same i, so the two are expected to be the same length.
            timeStamp = new long[timeStampLow.Length];
            for (int i = 0; i < timeStamp.Length; i++)
            {
                // Both halves are cast to uint first, so a negative low half is not sign-extended.
                // For example, low -1 and high 1 give 4294967295 + 4294967296 = 8589934591.
                timeStamp[i] = (uint)timeStampLow[i] + ((long)((uint)timeStampHigh[i]) << 32);
            }
      
        }

    }
}
