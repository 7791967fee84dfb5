/*
 * Opens the client end of the connection that CGenericServer accepts. It resolves the address,
 * connects a TCP socket within the timeout, wraps the socket in a framer and opens stream 0 with
 * the acknowledge buffer size the server also uses. The framer is returned as the IfSbc that
 * callers read and write through.
 */
using System;
using System.Net;
using System.Net.Sockets;
using IXRIRIO.allSbcModules;
using IXRIRIO.BaseInterfaces;

namespace IXRIRIO.CommunicationTools
{
    public static class CGenericClient
    {
        /// <summary>
        /// Connects to a CGenericServer and opens stream 0. An empty a_strIPAddress takes the
        /// IPv4 address from a_nIPAddress. a_bKeepAlivePing starts the framer's own pings.
        /// </summary>
        public static IfSbc connectToServer(string a_strIPAddress, int a_nIPAddress, int a_nPort, int a_nTimeout,
                                            bool a_bKeepAlivePing, string a_strServiceTag)
        {
            // A non-empty a_strIPAddress is first parsed as a literal address and only then looked
            // up by DNS, where the first IPv4 result is taken; the socket below is IPv4 only.
            IPAddress address;
            if (string.IsNullOrEmpty(a_strIPAddress))
                address = new IPAddress((long)(uint)a_nIPAddress);
            else if (!IPAddress.TryParse(a_strIPAddress, out address))
                address = Array.Find(Dns.GetHostAddresses(a_strIPAddress), a => a.AddressFamily == AddressFamily.InterNetwork);

            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IAsyncResult result = socket.BeginConnect(address, a_nPort, null, null);
            // WaitOne bounds the connect by a_nTimeout. On expiry the socket is closed. EndConnect
            // runs only after a successful wait and rethrows any connect error.
            if (!result.AsyncWaitHandle.WaitOne(a_nTimeout))
            {
                socket.Close();
                throw new TimeoutException("No connection to " + a_strIPAddress + ":" + a_nPort + " within " + a_nTimeout + " ms.");
            }
            socket.EndConnect(result);

            CTCPFramer framer = new CTCPFramer(new CBinaryFormatter(), new CTCPSocketConnection(socket, false), a_strServiceTag);
            framer.timeout = a_nTimeout;
            // ACK_BUFFER_SIZE is shared with CGenericServer, so both ends open stream 0 with the
            // same settings.
            framer.openStream(0, true, CGenericServer.ACK_BUFFER_SIZE, 1);
            framer.keepAlivePing = a_bKeepAlivePing;
            return framer;
        }
    }
}
