/*
 * Multiplexes up to three numbered logical streams over one connection object and, optionally,
 * relays them between two such connections. Callers queue typed, named nodes per stream and
 * writeBuffer sends them as one frame, with an optional MD5 node over the data and a per-stream
 * secret. Open, Close, their acks, Ping and Pong go out as control frames, each built by setting
 * the shared write formatter's fields while holding its monitor and then calling the subclass's
 * sendFrame. Per-stream status flags are set partly here and partly through the stati property,
 * and the open, close and data-wait methods poll them every 20 ms. When startRouting pairs two
 * framers, one CFrameRouterThread per stream copies each received frame from the other framer into
 * this one, and open and close requests are forwarded across the pair instead of being answered
 * directly.
 */
using System;
using System.Net.Sockets;
using System.IO;
using System.Diagnostics;
using System.Threading;
using IXRIRIO.BaseInterfaces;
using IXRIRIO.PureBaseTools;
using System.Security.Cryptography;
using IXRIRIO.CommunicationUtils.Exceptions;

namespace IXRIRIO.allSbcModules
{
    /// <summary>
    /// Subclasses supply the wire format through sendFrame, readNextFrame and getProtocolNumber.
    /// Every sendFrame call in this class is made while holding the m_WriteFormatter monitor, after
    /// streamType, data and ack have been set on it.
    /// </summary>
    public abstract class CFramer : IfSbc, IDisposable
    {
        /// <summary>
        /// Bit flags: openack (3) is open (1) combined with ack (2). prepareOpenStream sets the
        /// open bit, the open waits require exactly openack, and the close waits require exactly
        /// closed (0).
        /// </summary>
        [Flags]
        internal enum TStatus
        {
            closed = 0,
            open = 1,
            ack = 2,
            openack = 3
        }

        /// <summary>
        /// Every access to m_ixririoConnection in this class takes a reader lock on this object
        /// with an infinite timeout (-1).
        /// </summary>
        protected ReaderWriterLock m_ixririoConnectionSync = new ReaderWriterLock();
        /// <summary>
        /// Created with the framer but started only by the keepAlivePing setter.
        /// </summary>
        private CPingThread m_PingThread = new CPingThread();

        /// <summary>
        /// Reads and writes use separate formatter instances, so frame-building state is not shared
        /// between directions. The write formatter also serves as the send lock.
        /// </summary>
        private CFormatter m_WriteFormatter;
        private CFormatter m_ReadFormatter;

        /// <summary>
        /// Arrays like this one are indexed by stream number 0 to MAX_STREAMS - 1; any other stream
        /// number throws IndexOutOfRangeException on access.
        /// </summary>
        private CInputBuffer[] m_InputBuffer = new CInputBuffer[CFramer.MAX_STREAMS];
        private CDataNodeCollection[] m_WriteData = new CDataNodeCollection[MAX_STREAMS];
        /// <summary>
        /// Milliseconds. openStream waits up to 2 * timeout (20000 ms by default), while
        /// closeStream waits up to timeout.
        /// </summary>
        private int m_nTimeout = 10000;

        private CQoSManager m_QoSManager;
        private CAckManager m_AckManager;

        /// <summary>
        /// An empty string means writeBuffer adds no MD5 node for that stream.
        /// </summary>
        private string[] m_strSharedSecret = new string[MAX_STREAMS];
        /// <summary>
        /// One hash object shared by all streams. It is used only inside writeBuffer while the
        /// write formatter monitor is held.
        /// </summary>
        private MD5 m_md5Hash = MD5.Create();

        internal CAckManager ackManager
        {
            get
            {
                return m_AckManager;
            }
        }

        internal CInputBuffer[] inputBuffer
        {
            get
            {
                return m_InputBuffer;
            }
        }

        protected IfSc m_ixririoConnection;

        /// <summary>
        /// Status per stream, polled by openStream, closeStream and isDataAvailable and reset to
        /// closed by closeAll.
        /// </summary>
        private volatile TStatus[] m_Stati = new TStatus[MAX_STREAMS];
        /// <summary>
        /// Set by openReceived on this framer. openAckWaiterThread polls the same flag on the
        /// paired framer and clears it before that framer sends OpenAck.
        /// </summary>
        private volatile bool[] m_bServerWaitingOpen = new bool[MAX_STREAMS];

        /// <summary>
        /// Streams are numbered 0, 1 and 2.
        /// </summary>
        public const int MAX_STREAMS = 3;

        /// <summary>
        /// Started in the constructor. keepAlivePing starts pinging only while this thread is
        /// running.
        /// </summary>
        private CFramerReadThread m_ReadThread;
        private bool m_bKeepAlivePing = false;

        internal CFramer.TStatus[] stati
        {
            get
            {
                return m_Stati;
            }
        }


        internal CPingThread pingThread
        {
            get
            {
                return m_PingThread;
            }
        }

        /// <summary>
        /// One router per stream. The entries stay null until startRouting and are stopped and
        /// nulled again by closeAll.
        /// </summary>
        private CFrameRouterThread[] m_RouterThread = new CFrameRouterThread[MAX_STREAMS];
        /// <summary>
        /// Null unless startRouting was called. While null, Open and Close requests are
        /// acknowledged directly instead of being forwarded.
        /// </summary>
        private CFramer m_OtherRoutingFramer;

        public abstract void sendFrame();

        public abstract bool readNextFrame();

        public abstract int getProtocolNumber();

        /// <summary>
        /// Not validated. With 0, for example, an open or close wait throws after its first 20 ms
        /// sleep unless the status already matches.
        /// </summary>
        public int timeout
        {
            get
            {
                return m_nTimeout;
            }
            set
            {
                m_nTimeout = value;
            }
        }

        /// <summary>
        /// Fills every per-stream slot before starting the read, ack and QoS threads, so no thread
        /// started here can see an empty slot. The passed formatter is used only for its type: both
        /// formatters are new instances of that type, which therefore needs a public parameterless
        /// constructor.
        /// </summary>
        public CFramer(CFormatter a_Formatter, IfSc a_IfSc, string a_strConnectionName)
        {
            this.m_WriteFormatter = (CFormatter)Activator.CreateInstance(a_Formatter.GetType());
            this.m_ReadFormatter = (CFormatter)Activator.CreateInstance(a_Formatter.GetType());

            m_AckManager = new CAckManager(this);
            m_QoSManager = new CQoSManager();

            m_ixririoConnection = a_IfSc;
            // Gives the ping thread a back reference to this framer.
            m_PingThread.ifsbc = this;

            for (int i = 0; i < CFramer.MAX_STREAMS; i++)
            {
                this.m_Stati[i] = TStatus.closed;
                this.m_bServerWaitingOpen[i] = false;
                this.m_WriteData[i] = new CDataNodeCollection();
                this.m_InputBuffer[i] = new CInputBuffer(m_AckManager,i);
                this.m_RouterThread[i] = null;
                this.m_strSharedSecret[i] = "";
            }

            m_ReadThread = new CFramerReadThread(this, a_strConnectionName);
            m_ReadThread.startThread();
            m_AckManager.startAckThread();
            m_QoSManager.startQoSThread();

            m_md5Hash.Initialize();
        }

        public CFormatter writeFormatter
        {
            get
            {
                return m_WriteFormatter;
            }
        }

        public CFormatter readFormatter
        {
            get
            {
                return m_ReadFormatter;
            }
        }

        /// <summary>
        /// Returns "" for a stream that has no secret set.
        /// </summary>
        internal String getSharedSecrect(int a_nStream)
        {
            return m_strSharedSecret[a_nStream];
        }

        /// <summary>
        /// Passing "" turns the MD5 node off. A null secret passes the != "" test in writeBuffer,
        /// and Encoding.GetBytes then throws ArgumentNullException.
        /// </summary>
        public void setSharedSecrect(int a_nStream, String a_strSharedSecret)
        {
            m_strSharedSecret[a_nStream] = a_strSharedSecret;
        }

        /// <summary>
        /// Registers the stream with the ack and QoS managers and then sets only the open bit. It
        /// throws when the open bit is already set, which includes the openack state because 3
        /// &amp; 1 is 1. No frame is sent here.
        /// </summary>
        internal void prepareOpenStream(int a_nStream, bool a_bSendAck, int a_nAckBufferSize, int a_nPriority)
        {
            if ((m_Stati[a_nStream] & TStatus.open) == TStatus.open)
                throw new CStreamAlreadyOpenException(this);

            m_AckManager.openStream(a_nStream);
            m_AckManager.setSendAck(a_nStream, a_bSendAck);
            m_AckManager.setAckBufferSize(a_nStream, a_nAckBufferSize);
            m_QoSManager.openStream(a_nStream, a_nPriority);

            // The status array is the lock object for flag updates.
            lock (m_Stati)
            {
                m_Stati[a_nStream] |= TStatus.open;
            }
        }
        /// <summary>
        /// The server side sends nothing: it waits until the ack bit arrives to make the status
        /// openack. The client side sends an Open frame and then waits the same way. Both sides
        /// throw CConnectionLostException after 2 * timeout, and only the client calls closeAll
        /// first.
        /// </summary>
        public void openStream(int a_nStream, bool a_bSendAck, int a_nAckBufferSize, int a_nPriority)
        {
            prepareOpenStream(a_nStream, a_bSendAck, a_nAckBufferSize, a_nPriority);

            if (isServer)
            {
                DateTime dStart = DateTime.Now;
                while (m_Stati[a_nStream] != (TStatus.openack))
                {
                    Thread.Sleep(20);
                    TimeSpan span = DateTime.Now - dStart;
                    if (span.TotalMilliseconds > 2 * timeout)
                    {
                        throw new CConnectionLostException(this);
                    }
                }
                return;
            }

            lock (m_WriteFormatter)
            {
                // Empty ack and data arrays make the frame carry only the control text in
                // streamType.
                m_WriteFormatter.ack = new CAck[0];
                m_WriteFormatter.data = new CDataNodeCollection();
                // Fields are separated by semicolons. For example, stream 1 with sendAck true,
                // buffer 64 and priority 2 gives "Open;1;True;64;2", because bool.ToString yields
                // "True".
                m_WriteFormatter.streamType = "Open;" + a_nStream + ";" + a_bSendAck.ToString() + ";" + a_nAckBufferSize.ToString() + ";" + a_nPriority;
                sendFrame();
                Trace.WriteLine("Open gesendet :" + a_nStream + " IsServer:" + isServer.ToString());
            }

            DateTime dStartClient = DateTime.Now;
            while (m_Stati[a_nStream] != TStatus.openack)
            {
                Thread.Sleep(20);
                if ((DateTime.Now - dStartClient).TotalMilliseconds > 2 * timeout)
                {
                    closeAll();
                    throw new CConnectionLostException(this);
                }
            }
        }

        /// <summary>
        /// The control text has no separator: stream 2 gives "OpenAck2".
        /// </summary>
        internal void sendOpenAck(int a_nStream)
        {
            lock (m_WriteFormatter)
            {
                m_WriteFormatter.ack = new CAck[0];
                m_WriteFormatter.data = new CDataNodeCollection();
                m_WriteFormatter.streamType = "OpenAck" + a_nStream;
                sendFrame();
                Trace.WriteLine("OpenAck gesendet :" + a_nStream + " IsServer:" + isServer.ToString());
            }
        }

        /// <summary>
        /// Only a routed framer forwards the ack, through the paired framer's connection. Otherwise
        /// nothing happens here.
        /// </summary>
        internal void openAckReceived(int a_nStream)
        {
            if (m_OtherRoutingFramer != null)
                m_OtherRoutingFramer.sendOpenAck(a_nStream);
        }

        /// <summary>
        /// There are three cases. If the paired framer is the server side, its stream is prepared
        /// locally, because a server's openStream sends no frame, and a one-shot timer runs
        /// openAckWaiterThread off the calling thread. If the paired framer is the client side,
        /// this stream is opened and the paired openStream sends Open onward, blocking this call
        /// for up to 2 * timeout. Without routing, OpenAck is sent back at once.
        /// </summary>
        internal void openReceived(int a_nStream, bool a_bSendAck, int a_nAckBufferSize, int a_nPriority)
        {
            if (m_OtherRoutingFramer != null)
            {
                if (m_OtherRoutingFramer.isServer)
                {
                    m_bServerWaitingOpen[a_nStream] = true;
                    m_OtherRoutingFramer.prepareOpenStream(a_nStream, a_bSendAck, a_nAckBufferSize, a_nPriority);

                    object[] obj = new object[2];
                    // The timer is created disabled (Infinite, Infinite) so that obj[0] holds it
                    // before the callback can run. Change(0, Infinite) then fires it once
                    // immediately.
                    Timer sendingTimer = new System.Threading.Timer(new TimerCallback(openAckWaiterThread), obj, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                    obj[0] = sendingTimer;
                    obj[1] = a_nStream;
                    sendingTimer.Change(0, System.Threading.Timeout.Infinite);

                }
                else
                {
                    prepareOpenStream(a_nStream, a_bSendAck, a_nAckBufferSize, a_nPriority);
                    m_OtherRoutingFramer.openStream(a_nStream, a_bSendAck, a_nAckBufferSize, a_nPriority);
                }
            }
            else
            {
                sendOpenAck(a_nStream);
            }
        }

        /// <summary>
        /// Runs as a timer callback, so nobody receives a thrown exception. On timeout both framers
        /// are closed and the exception is only traced. The finally block disposes the one-shot
        /// timer on every path.
        /// </summary>
        void openAckWaiterThread(object a_o)
        {
            object[] objs = (object[])a_o;
            int a_nStream = (int) objs[1];
            Timer dummySendingTimer = (Timer)objs[0];
            try 
            {
                DateTime dTimeOutCounter = DateTime.Now;
                while (m_OtherRoutingFramer.m_bServerWaitingOpen[a_nStream] == false)
                {
                    System.Threading.Thread.Sleep(20);
                    if ((DateTime.Now - dTimeOutCounter).TotalMilliseconds > timeout * 2)
                    {
                        m_OtherRoutingFramer.closeAll();
                        closeAll();
                        Trace.WriteLine(new CConnectionLostException(this).ToString());
                        return;
                    }
                }
                // Clearing the flag makes a later Open on the same stream wait again.
                m_OtherRoutingFramer.m_bServerWaitingOpen[a_nStream] = false;
                m_OtherRoutingFramer.sendOpenAck(a_nStream);
            }
            finally
            {
                dummySendingTimer.Dispose();
            }
        }

        /// <summary>
        /// Drops the stream's pending and received data and unregisters it from the ack and QoS
        /// managers. m_Stati is left unchanged.
        /// </summary>
        internal void afterCloseStream(int a_nStream)
        {
            m_WriteData[a_nStream].Clear();
            m_InputBuffer[a_nStream].clear();
            m_AckManager.closeStream(a_nStream);
            m_QoSManager.closeStream(a_nStream);
        }

        private void sendCloseAck(int a_nStream)
        {
            lock (m_WriteFormatter)
            {
                m_WriteFormatter.ack = new CAck[0];
                m_WriteFormatter.data = new CDataNodeCollection();
                // Stream 0 gives "CloseAck0".
                m_WriteFormatter.streamType = "CloseAck" + a_nStream;
                sendFrame();
            }
        }

        /// <summary>
        /// If the paired framer is the server side, it sends a CloseAck over its own connection and
        /// clears its own stream state. If it is the client side, its closeStream sends Close
        /// onward and waits for the close to finish, and only then is this framer's stream state
        /// cleared. Without routing, CloseAck is sent back directly.
        /// </summary>
        internal void closeReceived(int a_nStream)
        {
            if (m_OtherRoutingFramer != null)
            {
                if (m_OtherRoutingFramer.isServer)
                {
                    m_OtherRoutingFramer.sendCloseAck(a_nStream);
                    m_OtherRoutingFramer.afterCloseStream(a_nStream);
                }
                else
                {
                    m_OtherRoutingFramer.closeStream(a_nStream);
                    afterCloseStream(a_nStream);
                }
            }
            else
                sendCloseAck(a_nStream);
        }

        /// <summary>
        /// Only a routed framer forwards the ack.
        /// </summary>
        internal void closeAckReceived(int a_nStream)
        {
            if (m_OtherRoutingFramer != null)
                m_OtherRoutingFramer.sendCloseAck(a_nStream);
        }

        /// <summary>
        /// Both sides wait up to timeout (not twice it) for the status to become closed, and only
        /// then clear the stream through afterCloseStream. A timeout throws
        /// CConnectionLostException and skips that cleanup.
        /// </summary>
        public void closeStream(int a_nStream)
        {
            if (isServer)
            {
                DateTime dStartCloseServer = DateTime.Now;
                while (m_Stati[a_nStream] != TStatus.closed)
                {
                    Thread.Sleep(20);
                    TimeSpan span = DateTime.Now - dStartCloseServer;
                    if (span.TotalMilliseconds > timeout)
                    {
                        throw new CConnectionLostException(this);
                    }
                }
                afterCloseStream(a_nStream);
                return;
            }

            lock (m_WriteFormatter)
            {
                m_WriteFormatter.ack = new CAck[0];
                m_WriteFormatter.data = new CDataNodeCollection();
                m_WriteFormatter.streamType = "Close" + a_nStream;
                try
                {
                    // Send errors are swallowed, so the status wait below alone decides success or
                    // timeout.
                    sendFrame();
                }
                catch
                {
                }
            }

            DateTime dStartCloseClient = DateTime.Now;
            while (m_Stati[a_nStream] != TStatus.closed)
            {
                Thread.Sleep(20);
                if ((DateTime.Now - dStartCloseClient).TotalMilliseconds > timeout)
                {
                    throw new CConnectionLostException(this);
                }
            }
            afterCloseStream(a_nStream);
        }

        /// <summary>
        /// Runs closeAll on a new thread. A router thread calls this, and closeAll stops and waits
        /// for the router threads, so the router thread is not the one doing that waiting.
        /// </summary>
        internal void closeAllAsync()
        {
            Thread thCloseAll = new Thread(closeAll);
            thCloseAll.Start();
        }

        /// <summary>
        /// Stop requests go to all four workers first, but closeAll waits only for the ping and
        /// read threads. The connection is then closed under the reader lock, and every stream is
        /// reset with fresh collections, fresh input buffers and empty secrets. It locks this, the
        /// same monitor used by keepAlivePing. No method in this class restarts the read thread
        /// afterwards.
        /// </summary>
        public virtual void closeAll()
        {
            lock (this)
            {
                m_AckManager.stopAckThread();
                m_QoSManager.stopQoSThread();
                m_PingThread.stopThread();
                m_ReadThread.stopThread();

                m_PingThread.waitForTerminate();
                m_ReadThread.waitForTerminate();

                m_ixririoConnectionSync.AcquireReaderLock(-1);
                try
                {
                    m_ixririoConnection.close();
                }
                finally
                {
                    m_ixririoConnectionSync.ReleaseReaderLock();
                }

                for (int nStream = 0; nStream < CFramer.MAX_STREAMS; nStream++)
                {
                    m_Stati[nStream] = TStatus.closed;
                    m_bServerWaitingOpen[nStream] = false;

                    m_WriteData[nStream] = new CDataNodeCollection();
                    m_InputBuffer[nStream] = new CInputBuffer(m_AckManager, nStream);
                    m_strSharedSecret[nStream] = "";

                    // Router threads are stopped last and their slots nulled, so stillRouting must
                    // not be called after this.
                    if (m_RouterThread[nStream] != null)
                    {
                        m_RouterThread[nStream].stopThread();
                        m_RouterThread[nStream].waitForTerminate();
                        m_RouterThread[nStream] = null;
                    }
                }
            }
        }

        public virtual bool isConnected
        {
            get
            {
                m_ixririoConnectionSync.AcquireReaderLock(-1);
                try
                {
                    return m_ixririoConnection.isConnected;
                }
                finally
                {
                    m_ixririoConnectionSync.ReleaseReaderLock();
                }
            }
        }

        public bool isServer
        {
            get
            {
                m_ixririoConnectionSync.AcquireReaderLock(-1);
                try
                {
                    return m_ixririoConnection.isServer;
                }
                finally
                {
                    m_ixririoConnectionSync.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Setting true starts the ping thread only if the read thread is running and the ping
        /// thread is not already running. Otherwise only the flag is stored. Setting false stops
        /// the ping thread and waits for it.
        /// </summary>
        public bool keepAlivePing
        {
            get
            {
                lock (this)
                {
                    return m_bKeepAlivePing;
                }
            }
            set
            {
                lock (this)
                {
                    if (value == true)
                    {
                        if (m_ReadThread.isRunning && !m_PingThread.isRunning)
                        {
                            m_PingThread.startThread();
                        }
                    }
                    else
                    {
                        if (m_PingThread.isRunning)
                        {
                            m_PingThread.stopThread();
                            m_PingThread.waitForTerminate();
                        }
                    }
                    m_bKeepAlivePing = value;
                }
            }
        }

        /// <summary>
        /// Each write method adds one named node to the stream's pending collection while holding
        /// that collection's lock. Nothing is sent until writeBuffer, and the stream's open state
        /// is not checked here.
        /// </summary>
        public void writeBYTEToOutputBuffer(int a_nStream, byte a_nByte, String a_strDesc)
        {
            lock (m_WriteData[a_nStream])
            {
                CDataNode objNode = m_WriteFormatter.createNode();
                objNode.name = a_strDesc;
                objNode.objectByte = a_nByte;
                m_WriteData[a_nStream].Add(objNode);
            }
        }

        public void writeInt16ToOutputBuffer(int a_nStream, short a_nInt16, String a_strDesc)
        {
            lock (m_WriteData[a_nStream])
            {
                CDataNode objNode = m_WriteFormatter.createNode();
                objNode.name = a_strDesc;
                objNode.objectInt16 = a_nInt16;
                m_WriteData[a_nStream].Add(objNode);
            }
        }

        public void writeInt32ToOutputBuffer(int a_nStream, int a_nInt32, String a_strDesc)
        {
            lock (m_WriteData[a_nStream])
            {
                CDataNode objNode = m_WriteFormatter.createNode();
                objNode.name = a_strDesc;
                objNode.objectInt32 = a_nInt32;
                m_WriteData[a_nStream].Add(objNode);
            }
        }

        public void writeStringToOutputBuffer(int a_nStream, String a_strString, String a_strDesc)
        {
            lock (m_WriteData[a_nStream])
            {
                CDataNode objNode = m_WriteFormatter.createNode();
                objNode.name = a_strDesc;
                objNode.objectString = a_strString;
                m_WriteData[a_nStream].Add(objNode);
            }
        }

        public void writeBYTEArrayToOutputBuffer(int a_nStream, byte[] a_nBytes, String a_strDesc)
        {
            // A null array becomes an empty one, so the receiver reads an empty array rather than
            // null. The other array writers do the same.
            if (a_nBytes == null)
                    a_nBytes = new byte[0];
            lock (m_WriteData[a_nStream])
            {
                CDataNode objNode = m_WriteFormatter.createNode();
                objNode.name = a_strDesc;
                objNode.objectByteArray = a_nBytes;
                m_WriteData[a_nStream].Add(objNode);
            }
        }

        public void writeInt16ArrayToOutputBuffer(int a_nStream, short[] a_nInt16s, String a_strDesc)
        {
            if (a_nInt16s == null)
                a_nInt16s = new short[0];
            lock (m_WriteData[a_nStream])
            {
                CDataNode objNode = m_WriteFormatter.createNode();
                objNode.name = a_strDesc;
                objNode.objectInt16Array = a_nInt16s;
                m_WriteData[a_nStream].Add(objNode);
            }
        }

        public void writeInt32ArrayToOutputBuffer(int a_nStream, int[] a_nInt32s, String a_strDesc)
        {
            if (a_nInt32s == null)
                a_nInt32s = new int[0];
            lock (m_WriteData[a_nStream])
            {
                CDataNode objNode = m_WriteFormatter.createNode();
                objNode.name = a_strDesc;
                objNode.objectInt32Array = a_nInt32s;
                m_WriteData[a_nStream].Add(objNode);
            }
        }

        public void writeStringArrayToOutputBuffer(int a_nStream, String[] a_strStrings, String a_strDesc)
        {
            if (a_strStrings == null)
                a_strStrings = new string[0];
            lock (m_WriteData[a_nStream])
            {
                CDataNode objNode = m_WriteFormatter.createNode();
                objNode.name = a_strDesc;
                objNode.objectStringArray = a_strStrings;
                m_WriteData[a_nStream].Add(objNode);
            }
        }

        /// <summary>
        /// Discards queued nodes that have not been sent.
        /// </summary>
        public void clearWriteBuffer(int a_nStream)
        {
            lock (m_WriteData[a_nStream])
            {
                m_WriteData[a_nStream].Clear();
            }
        }

        /// <summary>
        /// Uses the stream's shared secret whenever one is set.
        /// </summary>
        public void writeBuffer(int a_nStream)
        {
            writeBuffer(a_nStream, true);
        }

        /// <summary>
        /// Holding the stream's collection lock for the whole call keeps writers from adding nodes
        /// mid-send. If the connection is down, it returns silently and the nodes stay queued for
        /// the next call. An exception from sendFrame skips dataSended and Clear, so the queued
        /// nodes, including any MD5 node just added, stay in the collection.
        /// </summary>
        public void writeBuffer(int a_nStream, bool a_bUseSharedSecret)
        {
            lock (m_WriteData[a_nStream])
            {
                // Only a fully closed stream is rejected. A stream with just the open bit set is
                // accepted.
                if (m_Stati[a_nStream] == TStatus.closed)
                    throw new CStreamNotOpenException(this);

                m_AckManager.sendPackage(a_nStream);

                if (!isConnected)
                    return;

                // The QoS manager receives the queued byte size before the send, and dataSended
                // follows it.
                m_QoSManager.sendData(a_nStream, m_WriteData[a_nStream].getCompleteSize());

                lock (m_WriteFormatter)
                {
                    // Data frames use the bare stream number as their type, for example "1", which
                    // sets them apart from the named control frames.
                    m_WriteFormatter.streamType = a_nStream.ToString();

                    // The digest covers the queued nodes' bytes followed by the UTF-8 bytes of the
                    // secret. The "MD5" node is appended after hashing, so the digest does not
                    // cover itself.
                    if (a_bUseSharedSecret && m_strSharedSecret[a_nStream] != "")
                    {
                        CByteArray objByteArray = m_WriteData[a_nStream].getByteArray();
                        objByteArray.add(System.Text.Encoding.UTF8.GetBytes(m_strSharedSecret[a_nStream]));
                        m_md5Hash.Initialize();
                        byte[] data = m_md5Hash.ComputeHash(objByteArray.getData());
                        CDataNode objNode = m_WriteFormatter.createNode();
                        objNode.name = "MD5";
                        m_md5Hash.Initialize();
                        objNode.objectByteArray = data;
                        m_WriteData[a_nStream].Add(objNode);
                    }
                    m_WriteFormatter.data = m_WriteData[a_nStream];
                    m_WriteFormatter.ack = m_AckManager.sendAck();

                    sendFrame();
                }
                m_QoSManager.dataSended(a_nStream);
                m_WriteData[a_nStream].Clear();
            }
        }

        /// <summary>
        /// Waits at most 500 ms for the send lock and returns false if the lock is busy. Exceptions
        /// from sendFrame propagate to the caller after the monitor is released, unlike pong.
        /// </summary>
        public bool ping()
        {
            if (Monitor.TryEnter(m_WriteFormatter,500))
            {
                try
                {
                    m_WriteFormatter.streamType = "Ping";
                    m_WriteFormatter.data = new CDataNodeCollection();
                    m_WriteFormatter.ack = m_AckManager.sendAck();
                    sendFrame();
                }
                finally
                {
                    Monitor.Exit(m_WriteFormatter);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same frame shape as ping, but every sendFrame exception is caught and reported as false.
        /// </summary>
        public bool pong()
        {
            if (Monitor.TryEnter(m_WriteFormatter, 500))
            {
                try
                {
                    m_WriteFormatter.streamType = "Pong";
                    m_WriteFormatter.data = new CDataNodeCollection();
                    m_WriteFormatter.ack = m_AckManager.sendAck();
                    sendFrame();
                    return true;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    Monitor.Exit(m_WriteFormatter);
                }
            }
            return false;
        }

        /// <summary>
        /// Each read method consumes the next node. It throws a generic Exception when the node has
        /// a non-empty name different from a_strDesc; for example, a node named "Count" read as
        /// "Size" throws. An empty received name matches any request.
        /// </summary>
        public byte readBYTEFromInputBuffer(int a_nStream, String a_strDesc)
        {
            CDataNode objNode = m_InputBuffer[a_nStream].readNode();
            if ((objNode.name != "") && (objNode.name != a_strDesc))
                throw new Exception("Empfangener Name " + objNode.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            return objNode.objectByte;
        }

        public short readInt16FromInputBuffer(int a_nStream, String a_strDesc)
        {
            CDataNode objNode = m_InputBuffer[a_nStream].readNode();
            if ((objNode.name != "") && (objNode.name != a_strDesc))
                throw new Exception("Empfangener Name " + objNode.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            return objNode.objectInt16;
        }

        public int readInt32FromInputBuffer(int a_nStream, String a_strDesc)
        {
            CDataNode objNode = m_InputBuffer[a_nStream].readNode();
            if ((objNode.name != "") && (objNode.name != a_strDesc))
                throw new Exception("Empfangener Name " + objNode.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            return objNode.objectInt32;
        }

        public String readStringFromInputBuffer(int a_nStream, String a_strDesc)
        {
            CDataNode objNode = m_InputBuffer[a_nStream].readNode();
            if ((objNode.name != "") && (objNode.name != a_strDesc))
                throw new Exception("Empfangener Name " + objNode.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            return objNode.objectString;
        }

        public byte[] readBYTEArrayFromInputBuffer(int a_nStream, String a_strDesc)
        {
            CDataNode objNode = m_InputBuffer[a_nStream].readNode();
            if ((objNode.name != "") && (objNode.name != a_strDesc))
                throw new Exception("Empfangener Name " + objNode.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            return objNode.objectByteArray;
        }

        public short[] readInt16ArrayFromInputBuffer(int a_nStream, String a_strDesc)
        {
            CDataNode objNode = m_InputBuffer[a_nStream].readNode();
            if ((objNode.name != "") && (objNode.name != a_strDesc))
                throw new Exception("Empfangener Name " + objNode.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            return objNode.objectInt16Array;
        }

        public int[] readInt32ArrayFromInputBuffer(int a_nStream, String a_strDesc)
        {
            CDataNode objNode = m_InputBuffer[a_nStream].readNode();
            if ((objNode.name != "") && (objNode.name != a_strDesc))
                throw new Exception("Empfangener Name " + objNode.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            return objNode.objectInt32Array;
        }

        public string[] readStringArrayFromInputBuffer(int a_nStream, String a_strDesc)
        {
            CDataNode objNode = m_InputBuffer[a_nStream].readNode();
            if ((objNode.name != "") && (objNode.name != a_strDesc))
                throw new Exception("Empfangener Name " + objNode.name + " stimmt nicht mit abgefragten Namen " + a_strDesc + " überein.");
            return objNode.objectStringArray;
        }

        /// <summary>
        /// Hands the drop to the stream's input buffer.
        /// </summary>
        public void dropCurrentBlockInInputBuffer(int a_nStream)
        {
            m_InputBuffer[a_nStream].dropCurrentBlock();
        }

        /// <summary>
        /// Waits up to a_nTimeout for the stream to reach openack and then passes the full
        /// a_nTimeout to the input buffer again. With 20 ms, for example, the call can take about
        /// 40 ms or more.
        /// </summary>
        public bool isDataAvailable(int a_nStream, int a_nTimeout)
        {
            DateTime dStart = DateTime.Now;
            TimeSpan span = TimeSpan.FromMilliseconds(0);
            while ((span.TotalMilliseconds < a_nTimeout)
                    && (m_Stati[a_nStream] != TStatus.openack)
                  )
            {
                System.Threading.Thread.Sleep(20);
                span = DateTime.Now - dStart;
            }
            return m_InputBuffer[a_nStream].isDataAvailable(a_nTimeout);
        }

        /// <summary>
        /// Peeks without consuming, so the following read still returns this node.
        /// </summary>
        public Type getNextType(int a_nStream)
        {
            CDataNode objNode = m_InputBuffer[a_nStream].peekNode();
            return objNode.objectType;
        }

        public int getObjectCountInFrame(int a_nStream)
        {
            return m_InputBuffer[a_nStream].getObjectCountInFrame();
        }

        public String getNextName(int a_nStream)
        {
            CDataNode objNode = m_InputBuffer[a_nStream].peekNode();
            return objNode.name;
        }

        /// <summary>
        /// A framer that is not a CFramer fails the cast with InvalidCastException. Each router
        /// copies frames received by a_Framer into this framer's output on the same stream number.
        /// </summary>
        public void startRouting(IfSbc a_Framer)
        {
            m_OtherRoutingFramer = (CFramer)a_Framer;
            for (int i=0;i<MAX_STREAMS;i++)
            {
                m_RouterThread[i] = new CFrameRouterThread(m_OtherRoutingFramer, this, i);
                m_RouterThread[i].startThread();
            }
        }

        /// <summary>
        /// Call only after startRouting, because this reads the paired framer and every router
        /// slot. The nested isConnected call takes a second reader lock, which ReaderWriterLock
        /// allows on the same thread.
        /// </summary>
        public bool stillRouting()
        {
            m_ixririoConnectionSync.AcquireReaderLock(-1);
            try
            {
                if (!isConnected)
                    return false;

                if (!m_OtherRoutingFramer.isConnected)
                    return false;

                for (int nStream = 0; nStream < CFramer.MAX_STREAMS; nStream++)
                {
                    if (!m_RouterThread[nStream].isRunning)
                        return false;
                }
                return true;
            }
            finally
            {
                m_ixririoConnectionSync.ReleaseReaderLock(); 
            }
        }

        /// <summary>
        /// Disposes the input buffers once, because the null check makes repeated calls do nothing.
        /// It does not stop threads or close the connection; closeAll does that.
        /// </summary>
        public void Dispose()
        {
            if (this.m_InputBuffer == null) return;
            foreach (CInputBuffer inputBuffer in m_InputBuffer)
            {
                inputBuffer.Dispose();
            }
            m_InputBuffer = null;
        }

    }

    /// <summary>
    /// Relays one stream in one direction: it reads each complete frame from m_FramerOther and
    /// resends its nodes through m_FramerThis.
    /// </summary>
    public class CFrameRouterThread : CMyBaseWorkerThread
    {
        private CFramer m_FramerOther;
        private CFramer m_FramerThis;
        private int m_nStream;

        public CFrameRouterThread(CFramer a_FramerOther, CFramer a_FramerThis, int a_nStream)
        {
            m_nStream = a_nStream;
            m_FramerOther = a_FramerOther;
            m_FramerThis = a_FramerThis;
        }

        /// <summary>
        /// Exits when termination is requested, when the source framer disconnects, or when
        /// resending fails. The last two cases also close m_FramerThis asynchronously.
        /// </summary>
        protected override int workerMain()
        {
            while (!m_bTerminate)
            {
                if (!m_FramerOther.isConnected)
                {
                    m_FramerThis.closeAllAsync();
                    return 0;
                }
                if (m_FramerOther.isDataAvailable(m_nStream, 20))
                {
                    // The count is taken before the loop, because every read below consumes one
                    // node.
                    int nObjectCount = m_FramerOther.getObjectCountInFrame(m_nStream);
                    for (int i = 0; i < nObjectCount; i++)
                    {
                        Type objType = m_FramerOther.getNextType(m_nStream);
                        // Passing the peeked name back into the read makes the name check always
                        // match.
                        String strName = m_FramerOther.getNextName(m_nStream);

                        // Type.Name gives the runtime type's short name, such as "Int32" or
                        // "Byte[]" for a byte array. Any other type throws out of workerMain
                        // without closing either framer.
                        switch (objType.Name)
                        {
                            case "Byte":
                                m_FramerThis.writeBYTEToOutputBuffer(m_nStream, m_FramerOther.readBYTEFromInputBuffer(m_nStream, strName), strName);
                                break;
                            case "Int16":
                                m_FramerThis.writeInt16ToOutputBuffer(m_nStream, m_FramerOther.readInt16FromInputBuffer(m_nStream, strName), strName);
                                break;
                            case "Int32":
                                m_FramerThis.writeInt32ToOutputBuffer(m_nStream, m_FramerOther.readInt32FromInputBuffer(m_nStream, strName), strName);
                                break;
                            case "String":
                                m_FramerThis.writeStringToOutputBuffer(m_nStream, m_FramerOther.readStringFromInputBuffer(m_nStream, strName), strName);
                                break;
                            case "Byte[]":
                                m_FramerThis.writeBYTEArrayToOutputBuffer(m_nStream, m_FramerOther.readBYTEArrayFromInputBuffer(m_nStream, strName), strName);
                                break;
                            case "Int16[]":
                                m_FramerThis.writeInt16ArrayToOutputBuffer(m_nStream, m_FramerOther.readInt16ArrayFromInputBuffer(m_nStream, strName), strName);
                                break;
                            case "Int32[]":
                                m_FramerThis.writeInt32ArrayToOutputBuffer(m_nStream, m_FramerOther.readInt32ArrayFromInputBuffer(m_nStream, strName), strName);
                                break;
                            case "String[]":
                                m_FramerThis.writeStringArrayToOutputBuffer(m_nStream, m_FramerOther.readStringArrayFromInputBuffer(m_nStream, strName), strName);
                                break;
                            default:
                                throw new Exception("Unbekannter Datentyp empfangen:" + objType.Name);
                        }
                    }
                    try
                    {
                        // Uses the shared secret of m_FramerThis, so the relayed frame gets its
                        // own MD5 node when that framer has a secret set.
                        m_FramerThis.writeBuffer(m_nStream);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(e.ToString());
                        m_FramerThis.closeAllAsync();
                        return 0;
                    }
                }
            }
            return 0;
        }
    }
}
