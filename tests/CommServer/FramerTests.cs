/*
 * Tests the framed stream protocol over real loopback TCP sockets. framerPair connects a client
 * framer and a server framer, and openStreams opens every stream on both ends. The tests then
 * write typed, named values into per-stream output buffers, send each buffer as one block with
 * writeBuffer, and read the values back in order on the other end. Covered are per-stream signing
 * with a shared secret, the acknowledgement window, how often a dropped block is acknowledged, and
 * relaying through two framers that route to each other.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IXRIRIO.allSbcModules;
using Xunit;

namespace IXRIRIO.Tests.CommServer
{
    public class FramerTests
    {
        /// <summary>A connected pair of framers over loopback: [0] client, [1] server.</summary>
        internal static CTCPFramer[] framerPair()
        {
            // Port 0 lets the system pick a free port; the listener is stopped once its one
            // connection is accepted.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            Socket server = listener.AcceptSocket();
            listener.Stop();
            return new[] { new CTCPFramer(new CBinaryFormatter(), new CTCPSocketConnection(client, false), "test client"),
                           new CTCPFramer(new CBinaryFormatter(), new CTCPSocketConnection(server, true), "test server") };
        }

        internal static void openStreams(CTCPFramer a_client, CTCPFramer a_server)
        {
            for (int i = 0; i < CFramer.MAX_STREAMS; i++)
            {
                // Every stream gets a window of 4 blocks, which the loops in the first test rely
                // on.
                a_client.openStream(i, true, 4, i + 1);
                a_server.openStream(i, true, 4, i + 1);
            }
        }

        [Fact]
        public void framersExchangeSignedTypedValuesAndDropWrongSignatures()
        {
            CTCPFramer[] pair = framerPair();
            CTCPFramer client = pair[0], server = pair[1];
            try
            {
                openStreams(client, server);
                // Only stream 1 is signed; stream 0 stays unsigned.
                client.setSharedSecrect(1, "secret");
                server.setSharedSecrect(1, "secret");

                client.writeInt32ToOutputBuffer(0, -7, "i");
                client.writeStringArrayToOutputBuffer(0, new[] { "a", null, "ü" }, "sa");
                client.writeBuffer(0);
                client.writeInt16ArrayToOutputBuffer(1, new short[] { 1, -2 }, "ia");
                client.writeStringToOutputBuffer(1, null, "s");
                client.writeBuffer(1);

                // Stream 1 is read before stream 0 although it was sent later, so streams are
                // buffered independently. Values come back in the order written, including the
                // null entries and the non-ASCII string.
                Assert.True(server.isDataAvailable(1, 5000));
                Assert.Equal(new short[] { 1, -2 }, server.readInt16ArrayFromInputBuffer(1, "ia"));
                Assert.Null(server.readStringFromInputBuffer(1, "s"));
                Assert.True(server.isDataAvailable(0, 5000));
                Assert.Equal(-7, server.readInt32FromInputBuffer(0, "i"));
                Assert.Equal(new[] { "a", null, "ü" }, server.readStringArrayFromInputBuffer(0, "sa"));

                // the window of 4 blocks only lets more through because the reads are acked
                for (int i = 0; i < 10; i++)
                {
                    server.writeBYTEToOutputBuffer(2, (byte)i, "b");
                    server.writeBuffer(2);
                    Assert.True(client.isDataAvailable(2, 5000));
                    Assert.Equal((byte)i, client.readBYTEFromInputBuffer(2, "b"));
                }

                // signed with another secret: dropped, yet acked, so more than a window of them
                // does not stall the stream; signed correctly: taken
                client.setSharedSecrect(1, "wrong");
                // Six blocks are more than the window of 4. If dropped blocks were not
                // acknowledged, the correctly signed block below could not get through.
                for (int i = 0; i < 6; i++)
                {
                    client.writeBYTEArrayToOutputBuffer(1, new byte[] { 1 }, "x");
                    client.writeBuffer(1);
                }
                // Waits 1000 ms to be sure none of the wrongly signed blocks is delivered.
                Assert.False(server.isDataAvailable(1, 1000));
                client.setSharedSecrect(1, "secret");
                client.writeBYTEArrayToOutputBuffer(1, new byte[] { 2 }, "x");
                client.writeBuffer(1);
                Assert.True(server.isDataAvailable(1, 5000));
                Assert.Equal(new byte[] { 2 }, server.readBYTEArrayFromInputBuffer(1, "x"));
            }
            finally
            {
                client.closeAll();
                server.closeAll();
            }
        }

        /// <summary>Dropping a block that was already read to its end acknowledges it only once.</summary>
        [Fact]
        public void droppingAFullyReadBlockAcknowledgesItOnlyOnce()
        {
            // With acks enabled for stream 0, the buffer reports blocks to this manager, and
            // sendAck returns the pending entries.
            CAckManager ack = new CAckManager(null);
            ack.setSendAck(0, true);
            CInputBuffer buffer = new CInputBuffer(ack, 0);
            buffer.addCollection(new CDataNodeCollection { new CDataNode { objectByte = 1 } });
            buffer.addCollection(new CDataNodeCollection { new CDataNode { objectByte = 2 } });

            // Reading the only node reaches the end of block 1, and dropping the block afterwards
            // must not count it again: the manager holds one entry with a count of 1.
            Assert.Equal((byte)1, buffer.readNode().objectByte);
            buffer.dropCurrentBlock();

            Assert.Equal(1, ack.sendAck().Single().unsendCount);
            // Dropping discards only the current block, and reading goes on with block 2.
            Assert.Equal((byte)2, buffer.readNode().objectByte);
        }

        [Fact]
        public void routingRelaysFramesBetweenTwoFramerPairs()
        {
            CTCPFramer[] left = framerPair(), right = framerPair();
            CTCPFramer a = left[0], gatewayA = left[1], gatewayB = right[0], b = right[1];
            try
            {
                // Each gateway forwards what it receives to the other, so a and b talk through two
                // TCP links.
                gatewayA.startRouting(gatewayB);
                gatewayB.startRouting(gatewayA);
                // b opens its stream on its own thread while a opens on this one, so both ends
                // open the stream at the same time across the relay.
                new Thread(() => b.openStream(0, true, 4, 1)).Start();
                a.openStream(0, true, 4, 1);

                a.writeStringToOutputBuffer(0, "hello", "s");
                a.writeInt32ArrayToOutputBuffer(0, new[] { 1, 2 }, "ia");
                a.writeBuffer(0);
                Assert.True(b.isDataAvailable(0, 5000));
                Assert.Equal("hello", b.readStringFromInputBuffer(0, "s"));
                Assert.Equal(new[] { 1, 2 }, b.readInt32ArrayFromInputBuffer(0, "ia"));

                b.writeInt16ToOutputBuffer(0, 5, "n");
                b.writeBuffer(0);
                Assert.True(a.isDataAvailable(0, 5000));
                Assert.Equal(5, a.readInt16FromInputBuffer(0, "n"));
                // Routing is still active after traffic in both directions.
                Assert.True(gatewayA.stillRouting());
            }
            finally
            {
                foreach (CTCPFramer f in new[] { a, gatewayA, gatewayB, b })
                    f.closeAll();
            }
        }
    }
}
