/*
 * Accepts TCP connections on a background thread and queues each one as a ready framer. The accept
 * loop hands every socket to the thread pool. There, openConnection opens stream 0 and turns on
 * keep-alive pings before enqueueing the framer, and getServerConnection dequeues framers for the
 * caller. The pending queue is shared between pool threads and callers and is guarded by its own
 * lock, while the AutoResetEvent wakes a waiting caller. startServer and stopServer serialise on
 * the instance lock, and startServer first stops any earlier listener.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IXRIRIO.allSbcModules;
using IXRIRIO.BaseInterfaces;

namespace IXRIRIO.CommunicationTools
{
    /// <summary>
    /// TCP listener that turns each accepted socket into a framer with stream 0 open and
    /// hands it out through getServerConnection.
    /// </summary>
    public class CGenericServer
    {
        internal const int ACK_BUFFER_SIZE = 16;

        private TcpListener m_listener;
        private Thread m_acceptThread;
        private Queue<IfSbc> m_pendingConnections = new Queue<IfSbc>();
        private AutoResetEvent m_connectionEvent = new AutoResetEvent(false);
        private string m_strServiceTag;

        public void startServer(int a_nPort, bool a_bOnlyLocalConnection, string a_strServiceTag)
        {
            lock (this)
            {
                // Restarting on a new port first stops the old listener and waits for its accept
                // thread to end.
                stopServer();
                m_strServiceTag = a_strServiceTag;
                TcpListener listener = new TcpListener(a_bOnlyLocalConnection ? IPAddress.Loopback : IPAddress.Any, a_nPort);
                listener.Start();
                m_listener = listener;
                // The lambda captures the local listener rather than m_listener, so the loop keeps
                // its own listener after stopServer sets the field to null.
                m_acceptThread = new Thread(() => acceptLoop(listener));
                m_acceptThread.IsBackground = true;
                m_acceptThread.Start();
            }
        }

        /// <summary>Stops listening; connections already made stay open.</summary>
        public void stopServer()
        {
            lock (this)
            {
                if (m_listener != null)
                {
                    m_listener.Stop();
                    m_listener = null;
                    m_acceptThread.Join(); // the port is free again only once the blocked accept has returned

                }
            }
        }

        /// <summary>The next new connection; with a_bWait false null when none is pending.</summary>
        public IfSbc getServerConnection(bool a_bWait)
        {
            while (true)
            {
                lock (m_pendingConnections)
                {
                    if (m_pendingConnections.Count > 0)
                        return m_pendingConnections.Dequeue();
                }
                if (!a_bWait)
                    return null;
                // The queue is checked again at least every 200 ms while waiting, even if no Set
                // arrives.
                m_connectionEvent.WaitOne(200);
            }
        }

        private void acceptLoop(TcpListener a_listener)
        {
            while (true)
            {
                Socket socket;
                try
                {
                    socket = a_listener.AcceptSocket();
                }
                catch (Exception)
                {
                    return; // listener stopped
                }
                // Opening the stream runs on the thread pool, so a slow open on one socket does
                // not hold up accepting the next.
                ThreadPool.QueueUserWorkItem(openConnection, socket);
            }
        }

        private void openConnection(object a_socket)
        {
            CTCPFramer framer = new CTCPFramer(new CBinaryFormatter(), new CTCPSocketConnection((Socket)a_socket, true), m_strServiceTag);
            try
            {
                framer.openStream(0, true, ACK_BUFFER_SIZE, 1);
                framer.keepAlivePing = true;
            }
            catch (Exception)
            {
                // A socket whose openStream throws is closed and never queued, so
                // getServerConnection hands out only framers whose stream 0 opened.
                framer.closeAll();
                return;
            }
            lock (m_pendingConnections)
                m_pendingConnections.Enqueue(framer);
            // Set comes after the enqueue has released the lock, so a caller woken by it finds the
            // item in the queue.
            m_connectionEvent.Set();
        }
    }
}
