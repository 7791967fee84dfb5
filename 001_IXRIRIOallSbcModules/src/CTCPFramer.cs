/*
 * Carries frames over an already connected TCP socket. Each frame goes out as a 4-byte length in
 * BitConverter's byte order, followed by the formatter's bytes. CTCPFramer serialises
 * writeFormatter into one block to send. For reading, it waits up to 200 ms for a block and
 * deserialises it into readFormatter. Any failed send or receive, and close, clear the connection
 * flag that isConnected reports.
 */
using System;
using System.Net.Sockets;
using IXRIRIO.BaseInterfaces;
using IXRIRIO.CommunicationUtils.Exceptions;

namespace IXRIRIO.allSbcModules
{
    /// <summary>
    /// Byte connection over a connected TCP socket. Frames travel as a 4-byte length and the
    /// formatter's bytes.
    /// </summary>
    public class CTCPSocketConnection : IfSc
    {
        private Socket m_socket;
        private bool m_bServer;
        /// <summary>
        /// Starts as true because the constructor receives a socket that is already connected.
        /// </summary>
        private volatile bool m_bConnected = true;
        /// <summary>
        /// Serialises callers of sendBlock, so the length prefix and payload of one block are never
        /// interleaved with another thread's block.
        /// </summary>
        private object m_sendLock = new object();

        public CTCPSocketConnection(Socket a_socket, bool a_bServer)
        {
            m_socket = a_socket;
            // Turns off Nagle's algorithm, so small frames are sent at once instead of waiting to
            // be coalesced.
            m_socket.NoDelay = true;
            m_bServer = a_bServer;
        }

        public bool isConnected
        {
            get { return m_bConnected; }
        }

        public bool isServer
        {
            get { return m_bServer; }
        }

        public void close()
        {
            // The flag is cleared first, so other threads stop sending and polling even if
            // Shutdown throws. Shutdown errors are ignored and Close still runs.
            m_bConnected = false;
            try
            {
                m_socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            m_socket.Close();
        }

        public void sendBlock(byte[] a_data)
        {
            // Example: a 3-byte payload becomes a 7-byte block whose first 4 bytes hold 3, sent in
            // a single Send call.
            byte[] block = new byte[a_data.Length + 4];
            BitConverter.GetBytes(a_data.Length).CopyTo(block, 0);
            a_data.CopyTo(block, 4);
            lock (m_sendLock)
            {
                try
                {
                    m_socket.Send(block);
                }
                catch (Exception)
                {
                    m_bConnected = false;
                    // A send error marks the connection lost and is reported to the caller as
                    // CConnectionLostException.
                    throw new CConnectionLostException(this);
                }
            }
        }

        /// <summary>
        /// The next block, or null when none began within a_nTimeout ms or the peer is gone.
        /// </summary>
        public byte[] receiveBlock(int a_nTimeout)
        {
            try
            {
                // Poll takes microseconds, so 200 ms becomes 200000. A readable socket whose peer
                // has closed makes Receive return 0, which receiveAll reports as a lost
                // connection.
                if (!m_bConnected || !m_socket.Poll(a_nTimeout * 1000, SelectMode.SelectRead))
                    return null;
                byte[] length = new byte[4];
                if (!receiveAll(length))
                    return null;
                // If the prefix is negative, allocating the array throws, and the catch below
                // marks the connection lost.
                byte[] data = new byte[BitConverter.ToInt32(length, 0)];
                return receiveAll(data) ? data : null;
            }
            catch (Exception)
            {
                m_bConnected = false;
                return null;
            }
        }

        /// <summary>
        /// Loops because Receive may return fewer bytes than requested. A result of 0 means the
        /// peer closed the connection.
        /// </summary>
        private bool receiveAll(byte[] a_buffer)
        {
            int nOffset = 0;
            while (nOffset < a_buffer.Length)
            {
                int n = m_socket.Receive(a_buffer, nOffset, a_buffer.Length - nOffset, SocketFlags.None);
                if (n <= 0)
                {
                    m_bConnected = false;
                    return false;
                }
                nOffset += n;
            }
            return true;
        }
    }

    /// <summary>
    /// The framer over a TCP socket.
    /// </summary>
    public class CTCPFramer : CFramer
    {
        private const int PROTOCOL_NUMBER = 1;
        private const int READ_POLL_MS = 200;

        private CTCPSocketConnection m_tcpConnection;

        public CTCPFramer(CFormatter a_Formatter, CTCPSocketConnection a_Connection, string a_strConnectionName)
            : base(a_Formatter, a_Connection, a_strConnectionName)
        {
        }

        private CTCPSocketConnection tcpConnection
        {
            // Casts the base framer's connection once and caches it for all later sends and reads.
            get { return m_tcpConnection ?? (m_tcpConnection = (CTCPSocketConnection)m_ixririoConnection); }
        }

        public override void sendFrame()
        {
            tcpConnection.sendBlock(writeFormatter.serialize());
        }

        public override bool readNextFrame()
        {
            // A null result, meaning a quiet 200 ms or a lost connection, returns false and leaves
            // readFormatter as it was.
            byte[] data = tcpConnection.receiveBlock(READ_POLL_MS);
            if (data == null)
                return false;
            readFormatter.deserialize(data);
            return true;
        }

        public override int getProtocolNumber()
        {
            return PROTOCOL_NUMBER;
        }
    }
}
