using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.CommunicationUtils.Exceptions;

namespace IXRIRIO.allSbcModules
{
    /// <summary>
    /// Flow control per stream. A sender may have at most ackBufferSize blocks that the peer has
    /// not yet consumed; the receiver reports consumed blocks on its next frame, or by itself
    /// after a short wait when it has nothing else to send.
    /// </summary>
    public class CAckManager
    {
        private const int ACK_DELAY_MS = 100;

        private CFramer m_Framer;
        private object m_lock = new object();
        private bool[] m_bOpen = new bool[CFramer.MAX_STREAMS];
        private bool[] m_bSendAck = new bool[CFramer.MAX_STREAMS];
        private int[] m_nAckBufferSize = new int[CFramer.MAX_STREAMS];
        private int[] m_nUnacked = new int[CFramer.MAX_STREAMS];
        private int[] m_nUnsent = new int[CFramer.MAX_STREAMS];
        private Thread m_AckThread;
        private volatile bool m_bTerminate;

        public CAckManager(CFramer a_Framer)
        {
            m_Framer = a_Framer;
        }

        public void openStream(int a_nStream)
        {
            lock (m_lock)
            {
                m_bOpen[a_nStream] = true;
                m_nUnacked[a_nStream] = 0;
            }
        }

        public void closeStream(int a_nStream)
        {
            lock (m_lock)
            {
                m_bOpen[a_nStream] = false;
                m_nUnacked[a_nStream] = 0;
                m_nUnsent[a_nStream] = 0;
                Monitor.PulseAll(m_lock);
            }
        }

        public void setSendAck(int a_nStream, bool a_bSendAck)
        {
            lock (m_lock)
                m_bSendAck[a_nStream] = a_bSendAck;
        }

        public void setAckBufferSize(int a_nStream, int a_nAckBufferSize)
        {
            lock (m_lock)
                m_nAckBufferSize[a_nStream] = a_nAckBufferSize;
        }

        /// <summary>
        /// Called before a block is sent: waits while the peer's window is full.
        /// </summary>
        public void sendPackage(int a_nStream)
        {
            lock (m_lock)
            {
                if (!m_bSendAck[a_nStream])
                    return;
                DateTime dStart = DateTime.Now;
                while (m_bOpen[a_nStream] && m_nAckBufferSize[a_nStream] > 0 && m_nUnacked[a_nStream] >= m_nAckBufferSize[a_nStream])
                {
                    if (!m_Framer.isConnected || (DateTime.Now - dStart).TotalMilliseconds > 2 * m_Framer.timeout)
                        throw new CConnectionLostException(this);
                    Monitor.Wait(m_lock, ACK_DELAY_MS);
                }
                m_nUnacked[a_nStream]++;
            }
        }

        /// <summary>
        /// The acks to piggy-back on the frame being sent; they count as reported.
        /// </summary>
        public CAck[] sendAck()
        {
            lock (m_lock)
            {
                List<CAck> acks = new List<CAck>();
                for (int i = 0; i < CFramer.MAX_STREAMS; i++)
                {
                    if (m_nUnsent[i] > 0)
                    {
                        acks.Add(new CAck { stream = i, unsendCount = m_nUnsent[i] });
                        m_nUnsent[i] = 0;
                    }
                }
                return acks.ToArray();
            }
        }

        public void ackRecv(int a_nStream, int a_nUnsendCount)
        {
            lock (m_lock)
            {
                m_nUnacked[a_nStream] = Math.Max(0, m_nUnacked[a_nStream] - a_nUnsendCount);
                Monitor.PulseAll(m_lock);
            }
        }

        /// <summary>
        /// A received block of the stream has been consumed.
        /// </summary>
        public void readPackage(int a_nStream)
        {
            lock (m_lock)
            {
                if (m_bSendAck[a_nStream])
                    m_nUnsent[a_nStream]++;
            }
        }

        private bool hasUnsentAcks()
        {
            lock (m_lock)
            {
                foreach (int n in m_nUnsent)
                    if (n > 0)
                        return true;
                return false;
            }
        }

        public void startAckThread()
        {
            m_bTerminate = false;
            m_AckThread = new Thread(ackThread);
            m_AckThread.IsBackground = true;
            m_AckThread.Start();
        }

        public void stopAckThread()
        {
            m_bTerminate = true;
        }

        /// <summary>
        /// Sends acks that no data frame took along within ACK_DELAY_MS, in an otherwise empty
        /// Pong frame.
        /// </summary>
        private void ackThread()
        {
            while (!m_bTerminate)
            {
                Thread.Sleep(ACK_DELAY_MS);
                if (!m_bTerminate && hasUnsentAcks() && m_Framer.isConnected)
                    m_Framer.pong();
            }
        }
    }
}
