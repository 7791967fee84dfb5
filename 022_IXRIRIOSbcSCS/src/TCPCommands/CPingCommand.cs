/*
 * Answers a ping whose sizes the caller chooses: it takes both sizes from the input, consumes any
 * dummy payload, and sends back random bytes of the requested length.
 */
using System;

namespace IXRIRIO.SbcSCS.TCPCommands
{
    internal class CPingCommand : CTCPCommand
    {
        internal override void execute()
        {
            int iDataToSend = m_tcpConnection.sbc.readInt32FromInputBuffer("BytesToSend");
            int iDataToReceive = m_tcpConnection.sbc.readInt32FromInputBuffer("BytesToReceive");

            if (iDataToSend > 0)
            {
                // The payload is read only to remove it from the input buffer; its contents are
                // ignored.
                m_tcpConnection.sbc.readBYTEArrayFromInputBuffer("DummyData");
            }
            if (iDataToReceive > 0)
            {
                // Nothing is sent when the requested size is zero or negative.
                byte[] buffer = new byte[iDataToReceive];
                Random random = new Random();
                random.NextBytes(buffer);

                m_tcpConnection.sbc.writeBYTEArrayToSendBuffer(buffer, "DummyData");
            }
        }
    }
}
