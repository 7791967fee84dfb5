/*
 * Connects the serial protocol to a local emulator over a TCP socket, so the same send and receive
 * calls that drive hardware go to a process on this machine. openConnectionInternal reads the port
 * from the connection string and opens the socket. The data methods then share its NetworkStream,
 * so setTimeout and the rest need an open connection first. Send failures are logged and return
 * false, and short reads also report a timeout to the protocol.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.BasicSerialComm
{
    /// <summary>
    /// A link to a device emulator on this machine over TCP (127.0.0.1). "EMULATOR" uses
    /// DEFAULT_PORT, "EMULATOR:&lt;port&gt;" another port.
    /// </summary>
    public class CEmulatorSerialConnection : CSerialConnection
    {
        public const string CONNECTION_HEADER = "EMULATOR";
        public const int DEFAULT_PORT = 56100;

        private TcpClient m_client;
        private NetworkStream m_stream;

        public CEmulatorSerialConnection(ISerialProtocol a_SerialProtocol)
            : base(a_SerialProtocol, false)
        {
        }

        public static IEnumerable<CConnectionInfo> detectEmulatorPorts()
        {
            return new CConnectionInfo[] { new CConnectionInfo() { connection = CONNECTION_HEADER } };
        }

        protected override void openConnectionInternal()
        {
            // Only the text before the first ';' counts: "EMULATOR:56200;x" gives port 56200,
            // while "EMULATOR" or "EMULATOR;x" gives DEFAULT_PORT. A port that is not a number
            // throws FormatException here, before the try block.
            string strHeader = m_SerialProtocol.connection.Split(';')[0];
            int nPort = strHeader.StartsWith(CONNECTION_HEADER + ":") ? Int32.Parse(strHeader.Substring(CONNECTION_HEADER.Length + 1)) : DEFAULT_PORT;

            try
            {
                m_client = new TcpClient();
                m_client.Connect("127.0.0.1", nPort);
                // Turns off Nagle's algorithm, so short protocol frames are sent at once instead
                // of waiting to be batched.
                m_client.NoDelay = true;
                m_stream = m_client.GetStream();
            }
            catch (SocketException)
            {
                m_client = null;
                throw new Exception(m_SerialProtocol.rm.getString("strUnableToOpenConnection"));
            }
        }

        protected override void closeConnectionInternal()
        {
            if (m_client != null)
            {
                m_client.Close();
                m_client = null;
            }
        }

        public override void setTimeout(int a_nTimeout)
        {
            m_stream.ReadTimeout = a_nTimeout;
            m_stream.WriteTimeout = a_nTimeout;
        }

        public override bool clearCommunication()
        {
            while (m_stream.DataAvailable)
            {
                // Sized to the bytes the socket holds now. Read may return fewer, so the array is
                // cut to nCount before it goes to onNoiseData.
                byte[] noise = new byte[m_client.Available];
                int nCount = m_stream.Read(noise, 0, noise.Length);

                Array.Resize(ref noise, nCount);
                m_SerialProtocol.onNoiseData(noise);
            }

            return true;
        }

        public override bool sendData(byte[] a_nData)
        {
            try
            {
                m_stream.Write(a_nData, 0, a_nData.Length);
                return true;
            }
            catch (Exception e)
            {
                m_SerialProtocol.addLogLine("sendData to emulator FAILED ! " + e.Message, SerialDebugMode.DEBUG);
                return false;
            }
        }

        public override bool receiveData(byte[] a_nArray, UInt32 a_nCount)
        {
            int nRead = 0;

            try
            {
                while (nRead < a_nCount)
                {
                    // Read returns 0 only when the emulator has closed the socket, and it throws
                    // IOException once ReadTimeout passes; both end the loop with what was read.
                    // For example, asking for 8 bytes and getting 5 before a timeout leaves nRead
                    // at 5, so the check below fails.
                    int n = m_stream.Read(a_nArray, nRead, (int)a_nCount - nRead);

                    if (n == 0)
                    {
                        break;
                    }

                    nRead += n;
                }
            }
            catch (System.IO.IOException)
            {
            }

            if (nRead < a_nCount)
            {
                m_SerialProtocol.onMonitorTimeout();
                m_SerialProtocol.addLogLine("receiveData from emulator FAILED !", SerialDebugMode.DEBUG);
                return false;
            }

            return true;
        }
    }
}
