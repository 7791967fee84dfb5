using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.BasicSerialComm
{
    public enum ParityType
    {
        NONE,
        EVEN,
        ODD,
        MARK,
        SPACE,
    }

    public enum FlowControl
    {
        NONE,
        /// <summary>RTS is raised by hand while sending.</summary>
        RTS_CTS_SOFTWARE,
    }

    public enum SerialDebugMode
    {
        DEBUG,
    }

    /// <summary>
    /// The protocol that uses a serial connection: its line settings, texts, log and monitor.
    /// </summary>
    public interface ISerialProtocol
    {
        ParityType parity { get; }
        FlowControl flowControl { get; }
        string connection { get; }
        int baud { get; }
        CBaseLanguageResourceManager rm { get; }
        void addLogLine(string a_strLine, SerialDebugMode a_mode);
        /// <summary>Bytes that arrived unasked and were dropped.</summary>
        void onNoiseData(byte[] a_nData);
        /// <summary>An answer did not arrive in time.</summary>
        void onMonitorTimeout();
    }

    /// <summary>
    /// Creates the connection that a protocol's connection string names, and lists the
    /// connections this machine offers.
    /// </summary>
    public interface IBasicSerialCommPlatformProvider
    {
        CSerialConnection createNewConnectionInstance(ISerialProtocol a_protocol);
        IList<CConnectionInfo> getPossibleConnections();
    }

    /// <summary>
    /// A byte link to a device (COM port, USB adapter, emulator, ...).
    /// </summary>
    public abstract class CSerialConnection
    {
        protected ISerialProtocol m_SerialProtocol;
        private bool m_bOpen;

        /// <param name="a_bHasLineTiming">True for links with real line timing (a COM port).</param>
        protected CSerialConnection(ISerialProtocol a_SerialProtocol, bool a_bHasLineTiming)
        {
            m_SerialProtocol = a_SerialProtocol;
            hasLineTiming = a_bHasLineTiming;
        }

        public bool hasLineTiming { get; private set; }

        public bool isOpen
        {
            get { return m_bOpen; }
        }

        public void openConnection()
        {
            lock (this)
            {
                if (!m_bOpen)
                {
                    openConnectionInternal();
                    m_bOpen = true;
                }
            }
        }

        public void closeConnection()
        {
            lock (this)
            {
                if (m_bOpen)
                {
                    m_bOpen = false;
                    closeConnectionInternal();
                }
            }
        }

        protected abstract void openConnectionInternal();
        protected abstract void closeConnectionInternal();
        /// <summary>Timeout in ms for the next sends and receives.</summary>
        public abstract void setTimeout(int a_nTimeout);
        /// <summary>Drops unasked input (reported as noise); false on a failure.</summary>
        public abstract bool clearCommunication();
        public abstract bool sendData(byte[] a_nData);
        /// <summary>Reads exactly a_nCount bytes; false (and a monitor timeout) if they don't arrive.</summary>
        public abstract bool receiveData(byte[] a_nArray, UInt32 a_nCount);
    }
}
