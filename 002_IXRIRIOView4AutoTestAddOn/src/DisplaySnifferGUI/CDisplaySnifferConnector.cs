/*
 * Reads a display image over a serial port at 115200 baud, 8 data bits, no parity, one stop bit,
 * with 2-second read and write timeouts. A transfer is requested by writing one 'x', after which
 * exactly m_nDisplaySize bytes are read in order into a buffer that is reused across transfers.
 * The port is closed after the read and on any failure, and the exception is rethrown.
 * CDisplaySnifferConnector runs both steps through fetchDisplayData. MySerialPort exposes them
 * separately, so its callers must call requestTransmission before collectDisplayBufferData.
 */
using System.IO.Ports;

namespace DisplaySnifferGUI
{
    public class CDisplaySnifferConnector
    {
        public const uint m_nPages = 8;
        public const uint m_nColumns = 128;
        /// <summary>
        /// Eight pages of 128 columns give 8 × 128 = 1024 bytes, one buffer entry per page and
        /// column.
        /// </summary>
        public const uint m_nDisplaySize = m_nPages * m_nColumns;
        private SerialPort port;
        private byte[] m_nDisplayBuffer;

        private CDisplaySnifferConnector()
        { }

        public CDisplaySnifferConnector(string ComPort)
        {
            port = new SerialPort(ComPort, 115200, Parity.None, 8, StopBits.One);
            // If the device stops sending, ReadByte throws a TimeoutException after 2000 ms, which
            // ends the transfer.
            port.ReadTimeout = 2000;
            port.WriteTimeout = 2000;
            m_nDisplayBuffer = new byte[m_nDisplaySize];
        }

        private void requestTransmission()
        {
            char[] buffer = new char[1] { 'x' };
            try
            {
                // The port is opened here for each request and closed after the read, so every
                // fetch starts from a closed port.
                port.Open();
                port.Write(buffer, 0, 1);
            }
            catch
            {
                if (port.IsOpen)
                {
                    port.Close();
                }
                throw;
            }
        }

        private void collectDisplayBufferData()
        {
            for (long i = 0; i < m_nDisplaySize; ++i)
            {
                try
                {
                    m_nDisplayBuffer[i] = (byte)port.ReadByte();
                }
                catch
                {
                    if (port.IsOpen)
                    {
                        port.Close();
                    }
                    throw;
                }
            }
            // After all 1024 bytes arrive, the port is closed so the next requestTransmission can
            // open it again.
            if (port.IsOpen)
            {
                port.Close();
            }
        }

        public void fetchDisplayData()
        {
            try
            {
                requestTransmission();
                // collectDisplayBufferData reads from the port opened by requestTransmission, so
                // this order is required.
                collectDisplayBufferData();
            }
            catch
            {
                throw;
            }
            finally
            {
                if (port.IsOpen)
                {
                    port.Close();
                }
            }
        }

        public byte getDisplayBufferByte(uint x)
        {
            // An index outside 0..1023 returns 0 instead of throwing; for example,
            // getDisplayBufferByte(1024) yields 0.
            if (x >= m_nDisplaySize)
            {
                return 0;
            }
            return m_nDisplayBuffer[x];
        }
        public byte[] getDisplayBuffer()
        {
            // The internal array itself is returned, so its contents change with the next
            // transfer.
            return m_nDisplayBuffer;
        }
    }

    public class MySerialPort
    {
        public const uint m_nPages = 8;
        public const uint m_nColumns = 128;
        public const uint m_nDisplaySize = m_nPages * m_nColumns;
        private SerialPort port;
        private byte[] m_nDisplayBuffer;

        private MySerialPort()
        { }

        public MySerialPort(string ComPort)
        {
            port = new SerialPort(ComPort, 115200, Parity.None, 8, StopBits.One);
            port.ReadTimeout = 2000;
            port.WriteTimeout = 2000;
            m_nDisplayBuffer = new byte[m_nDisplaySize];
        }

        /// <summary>
        /// The finalizer closes a port still left open, for example after requestTransmission was
        /// called without a following collectDisplayBufferData.
        /// </summary>
        ~MySerialPort()
        {
            if (port.IsOpen)
            {
                port.Close();
            }
        }

        public void requestTransmission()
        {
            char[] buffer = new char[1] { 'x' };
            try
            {
                port.Open();
                port.Write(buffer, 0, 1);
            }
            catch
            {
                if (port.IsOpen)
                {
                    port.Close();
                }
                throw;
            }
        }

        public void collectDisplayBufferData()
        {
            for (long i = 0; i < m_nDisplaySize; ++i)
            {
                try
                {
                    m_nDisplayBuffer[i] = (byte)port.ReadByte();
                }
                catch
                {
                    if (port.IsOpen)
                    {
                        port.Close();
                    }
                    throw;
                }
            }
            if (port.IsOpen)
            {
                port.Close();
            }
        }

        public byte getDisplayBufferByte(uint x)
        {
            if (x >= m_nDisplaySize)
            {
                return 0;
            }
            return m_nDisplayBuffer[x];
        }
        public byte[] getDisplayBuffer()
        {
            return m_nDisplayBuffer;
        }
    }
}
