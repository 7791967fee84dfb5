/*
 * Exercises the link with a sized round trip. send writes how many bytes it will send and how many
 * it wants back, followed by that many random bytes. read consumes the returned payload when one
 * was requested.
 */
namespace IXRIRIO.SbcSCSClient.TCPCommands
{
    using System;

    internal class CPingCommand : CTCPCommand
    {
        internal int bytesToSend { private get; set; }

        internal int bytesToReceive { private get; set; }

        protected override void read()
        {
            base.read();
            // The returned array is read only to remove it from the input buffer and is then
            // discarded. With bytesToReceive of 0, no array is expected.
            if (bytesToReceive > 0)
            {
                m_tcpClientConnection.sbc.readBYTEArrayFromInputBuffer("DummyData");
            }
        }

        protected override void send()
        {
            base.send();
            m_tcpClientConnection.sbc.writeInt32ToSendBuffer(this.bytesToSend, "BytesToSend");
            m_tcpClientConnection.sbc.writeInt32ToSendBuffer(this.bytesToReceive, "BytesToReceive");
            // With bytesToSend of 0, only the two counts go out; a value of 16 adds a 16-byte
            // array of random bytes.
            if (this.bytesToSend > 0)
            {
                Byte[] dummyData = new Byte[this.bytesToSend];
                Random r = new Random();
                r.NextBytes(dummyData);
                m_tcpClientConnection.sbc.writeBYTEArrayToSendBuffer(dummyData, "DummyData");
            }
        }

        protected override Byte commandCode
        {
            get { return 3; }
        }
    }
}
