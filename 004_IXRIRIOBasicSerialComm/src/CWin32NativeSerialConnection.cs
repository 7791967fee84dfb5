/*
 * Drives a Windows serial port through raw Win32 calls wrapped by CSerialPInvoke. The constructor
 * turns the protocol's parity into a DCB parity code and a bits-per-byte count.
 * openConnectionInternal opens the port, configures its queues, line settings and event mask, and
 * stores the handle in m_hDevice. setTimeout, clearCommunication, sendData and receiveData all act
 * on that handle, so they need a successful open first, and closeConnectionInternal releases the
 * handle and the sleep timer. With software RTS/CTS flow control, sendData raises RTS, writes
 * synchronously, waits out the estimated wire time and then drops RTS.
 */
using System;
using System.Diagnostics;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.BasicSerialComm
{
    /// <summary>
    /// Serial port connection managed by Win32 native API.
    /// </summary>
    public class CWin32NativeSerialConnection : CSerialConnection
    {
        #region Private Properties
        /// <summary>
        /// Win32 handle of the open port; IntPtr.Zero while closed, and reset to it after a failed
        /// open, a failed timeout setup or a close.
        /// </summary>
        private IntPtr m_hDevice = IntPtr.Zero;
        private byte m_nParity;
        private FlowControl m_flowControl;
        /// <summary>
        /// Sleep timer used only by sendData under RTS_CTS_SOFTWARE; openConnectionInternal creates
        /// it when flow control is not NONE, and closeConnectionInternal disposes it.
        /// </summary>
        private CMMSleep m_sleep;

        /// <summary>
        /// The connection header of Serial Port COM device.
        /// </summary>
        public const string CONNECTION_HEADER = "COM";

        /// <summary>
        /// The number of bits sent per byte, used to compute the transmission time.
        /// </summary>
        private int m_nBitCount = 10;
        #endregion

        #region Public API
        /// <summary>
        /// Initialize a new instance of CWin32NativeSerialConnection.
        /// </summary>
        public CWin32NativeSerialConnection(ISerialProtocol a_SerialProtocol)
            : base(a_SerialProtocol, true)
        {
            m_nParity = 0;
            // The values are the Win32 DCB parity codes. Any parity adds one bit per byte, so a
            // frame is start + 8 data + parity + stop = 11 bits instead of 10, and sendData uses
            // that count for its wait.
            switch (a_SerialProtocol.parity)
            {
                case ParityType.NONE:
                    m_nParity = 0;
                    break;
                case ParityType.EVEN:
                    m_nParity = 2;
                    m_nBitCount = 11;
                    break;
                case ParityType.ODD:
                    m_nParity = 1;
                    m_nBitCount = 11;
                    break;
                case ParityType.MARK:
                    m_nParity = 3;
                    m_nBitCount = 11;
                    break;
                case ParityType.SPACE:
                    m_nParity = 4;
                    m_nBitCount = 11;
                    break;
                default:
                    // An unknown parity value is rejected when the object is built, not when the
                    // port is opened.
                    throw new NotImplementedException();
            }
            m_flowControl = a_SerialProtocol.flowControl;
        }
        #endregion

        #region protected Functions impl
        /// <summary>
        /// Open the current native device.
        /// _Note_ Parity Setting is a little inconsistent between MCU and PC .
        /// Setting for MCU : NO Parity = 0, EVEN Parity = 2, ODD Parity = 1, MARK Parity = 3, SPACE Parity = 4.
        /// Setting for PC :  NO Parity = 0, ODD Parity = 1,  EVEN Parity = 2, MARK Parity = 3, SPACE Parity = 4.
        /// REF : http://msdn.microsoft.com/en-us/library/aa363214%28VS.85%29.aspx.
        /// </summary>
        protected override void openConnectionInternal()
        {
            Trace.WriteLine("CRS232SSP::openConnectionInternal()");

            String port;
            byte portNumber=0;
            try
            {
                // Takes the first ';'-separated segment and strips the COM header, so "COM12;..."
                // gives "12" and port 12; a non-numeric port is reported with the localized
                // open-failure message.
                portNumber = Byte.Parse(m_SerialProtocol.connection.Split(';')[0].Substring(CONNECTION_HEADER.Length));
            }
            catch (FormatException)
            {
                throw new Exception(m_SerialProtocol.rm.getString("strUnableToOpenCOMPortException"));
            }
            // Builds the short device name, for example "COM12:".
            port = CONNECTION_HEADER + (portNumber) + ":";

            m_hDevice = CSerialPInvoke.CreateFile(port, CSerialPInvoke.GENERIC_READ | CSerialPInvoke.GENERIC_WRITE, 0, IntPtr.Zero, CSerialPInvoke.OPEN_EXISTING, 0, IntPtr.Zero);
            // Ports 10 and above are retried through the \\.\COM device path, for example
            // \\.\COM12, which Windows needs for those numbers.
            if (portNumber >= 10 && m_hDevice.ToInt32() == CSerialPInvoke.INVALID_HANDLE_VALUE)
            { // if there are more than 9 ports connected since XP SP3 map are \\.\COM20
                port = @"\\.\COM" + portNumber.ToString();

                m_hDevice = CSerialPInvoke.CreateFile(port, CSerialPInvoke.GENERIC_READ | CSerialPInvoke.GENERIC_WRITE, 0, IntPtr.Zero, CSerialPInvoke.OPEN_EXISTING, 0, IntPtr.Zero);
            }

            // If every attempt failed there is no handle, so the field is reset to IntPtr.Zero
            // before throwing.
            if (m_hDevice.ToInt32() == CSerialPInvoke.INVALID_HANDLE_VALUE)
            {
                m_hDevice = IntPtr.Zero;
                throw new Exception(m_SerialProtocol.rm.getString("strUnableToOpenCOMPortException"));
            }

            // Sets 256-byte input and output queues and discards anything still pending before the
            // line settings change.
            CSerialPInvoke.SetupComm(m_hDevice, 256, 256);
            CSerialPInvoke.PurgeComm(m_hDevice, CSerialPInvoke.PURGE_TXABORT | CSerialPInvoke.PURGE_RXABORT | CSerialPInvoke.PURGE_TXCLEAR | CSerialPInvoke.PURGE_RXCLEAR);

            CSerialPInvoke.DCB dcb;
            // Starts from the driver's current DCB, so any fields not set below keep their values.
            CSerialPInvoke.GetCommState(m_hDevice, out dcb);
            dcb.BaudRate = m_SerialProtocol.baud;
            dcb.ByteSize = 8;
            dcb.Parity = m_nParity;
            dcb.StopBits = 0;
            // The packed flag word differs between no flow control and the other modes, and the
            // sleep timer is created only when flow control is on, because sendData uses it to
            // time how long RTS is held.
            if (m_flowControl == FlowControl.NONE)
            {
                dcb.fPackedData = 0x1011;
            }
            else
            {
                dcb.fPackedData = 0x13;
                m_sleep = new CMMSleep();
            }
            dcb.wReserved = 0;
            dcb.XonLim = 2048;
            dcb.XoffLim = 512;
            dcb.ByteSize = 8;
            dcb.Parity = m_nParity;
            dcb.StopBits = CSerialPInvoke.ONESTOPBIT;
            dcb.XonChar = 0x11;
            dcb.XoffChar = 0x13;
            dcb.ErrorChar = 0;
            dcb.EofChar = 0;
            dcb.EvtChar = 0;
            dcb.wReserved1 = 0;

            // A rejected configuration closes the handle and clears the field, so the connection
            // is left closed.
            if (!CSerialPInvoke.SetCommState(m_hDevice, ref dcb))
            {
                CSerialPInvoke.CloseHandle(m_hDevice);
                m_hDevice = IntPtr.Zero;
                throw new Exception(m_SerialProtocol.rm.getString("strCOMProtocolException"));
            }

            // Setting the event mask is the last step; a failure here also closes the handle and
            // throws.
            if (!CSerialPInvoke.SetCommMask(m_hDevice, 4))
            {
                CSerialPInvoke.CloseHandle(m_hDevice);
                m_hDevice = IntPtr.Zero;
                throw new Exception(m_SerialProtocol.rm.getString("strCOMProtocolException"));
            }
        }

        /// <summary>
        /// Close the connection.
        /// </summary>
        protected override void closeConnectionInternal()
        {
            Trace.WriteLine("CRS232SSP::closeConnectionInternal()");
            // The lock stops concurrent close calls from closing the handle or disposing the timer
            // twice; a second call finds both cleared and does nothing.
            lock (this)
            {
                if (m_hDevice != IntPtr.Zero)
                {
                    CSerialPInvoke.CloseHandle(m_hDevice);
                    m_hDevice = IntPtr.Zero;
                }

                if (m_sleep != null)
                {
                    m_sleep.Dispose();
                    m_sleep = null;
                }
            }
        }

        public override void setTimeout(int a_nTimeout)
        {
            // Win32 computes each total timeout as multiplier × bytes + constant, and the
            // multiplier is 1 plus the whole milliseconds one 10-bit byte takes: 9600 baud gives 1
            // + (uint)1.04 = 2 ms per byte, 115200 baud gives 1 + 0 = 1. a_nTimeout also limits
            // the gap allowed between received bytes.
            CSerialPInvoke.COMMTIMEOUTS time_out = new CSerialPInvoke.COMMTIMEOUTS
            {
                ReadIntervalTimeout = (uint)a_nTimeout,
                ReadTotalTimeoutMultiplier = 1 + (uint)(10.0 / m_SerialProtocol.baud * 1000),
                WriteTotalTimeoutMultiplier = 1 + (uint)(10.0 / m_SerialProtocol.baud * 1000),
                ReadTotalTimeoutConstant = (uint)a_nTimeout,
                WriteTotalTimeoutConstant = (uint)a_nTimeout,
            };

            // On failure the port is closed and m_hDevice cleared, so the connection has to be
            // reopened before it can be used again.
            if (!CSerialPInvoke.SetCommTimeouts(m_hDevice, ref time_out))
            {
                CSerialPInvoke.CloseHandle(m_hDevice);
                m_hDevice = IntPtr.Zero;
                throw new Exception(m_SerialProtocol.rm.getString("strCOMProtocolException"));
            }
        }

        public override bool clearCommunication()
        {
            //Clean the current Com Status
            int nError = 0;
            CSerialPInvoke.COMSTAT uCOMStat = default(CSerialPInvoke.COMSTAT);

            // ClearCommError resets the port's error state and reports in cbInQue how many bytes
            // wait in the input queue; if this first call fails, the method still returns true.
            if (CSerialPInvoke.ClearCommError(m_hDevice, ref nError, ref uCOMStat))
            {
                // Discard noise data to improve the "SerialSSB::EXECUTE COMMAND Error issue"
                while (uCOMStat.cbInQue > 0)
                {
                    // Reads exactly the queued count. A failed or short read returns false;
                    // otherwise the bytes go to onNoiseData, and the queue is checked again until
                    // it is empty or the check fails.
                    byte[] byteBuffer = new byte[uCOMStat.cbInQue];

                    UInt32 nResult;
                    bool bIsSuccess = CSerialPInvoke.ReadFile(m_hDevice, byteBuffer, uCOMStat.cbInQue, out nResult, IntPtr.Zero);

                    // Error Detection
                    if (!bIsSuccess || nResult != uCOMStat.cbInQue)
                    {
                        m_SerialProtocol.addLogLine("SerialSSP::executeCommand() send to device FAILED ! Could not read Noise !", SerialDebugMode.DEBUG);
                        return false;
                    }

                    m_SerialProtocol.onNoiseData(byteBuffer);

                    m_SerialProtocol.addLogLine("SerialSSP::executeCommand() Noise received before sending data to device. Skipping...", SerialDebugMode.DEBUG);

                    //Clean the current Com Status
                    if (!CSerialPInvoke.ClearCommError(m_hDevice, ref nError, ref uCOMStat))
                        break;
                }
            }

            return true;
        }

        /// <summary>
        /// Sned data to the connection.
        /// </summary>
        /// <param name="a_nData">Arrary of data to send.</param>
        public override bool sendData(Byte[] a_nData)
        {
            //Get RTS/CTS 
            if (m_flowControl == FlowControl.RTS_CTS_SOFTWARE)
            {
                // RTS is raised before the write and cleared only after the estimated transmission
                // time further down.
                CSerialPInvoke.EscapeCommFunction(m_hDevice, CSerialPInvoke.SETRTS);
            }

            // Times the write so that its duration can be subtracted from the RTS wait.
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            UInt32 nResult;
            // Synchronous write with no OVERLAPPED structure; a partial count, for example after
            // the write timeout from setTimeout expires, is treated as a failure.
            bool bIsSuccess = CSerialPInvoke.WriteFile(m_hDevice, a_nData, (uint)a_nData.Length, out nResult, IntPtr.Zero);

            // Error Detection
            if (!bIsSuccess)
            {
                m_SerialProtocol.addLogLine("sendData to device FAILED !", SerialDebugMode.DEBUG);
                return false;
            }
            
            if (nResult != (uint)a_nData.Length)
            {
                m_SerialProtocol.addLogLine("sendData to device FAILED !", SerialDebugMode.DEBUG);
                return false;
            }

            if (m_flowControl == FlowControl.RTS_CTS_SOFTWARE)
            {
                // The wait is the time for length+1 bytes at m_nBitCount bits each, minus the time
                // already spent writing, plus 2 ms, in integer milliseconds. For 20 bytes, no
                // parity and 9600 baud: 21 × 10 × 1000 / 9600 = 21, minus 5 ms elapsed, plus 2,
                // gives 18 ms.
                var nTolarance = 2;

                //Checking and adding extra time before releasing BUSY line .
                int nBusyTime = (int)(((a_nData.Length + 1) * m_nBitCount * 1000) / m_SerialProtocol.baud - stopWatch.ElapsedMilliseconds) + nTolarance;

                //restore RTS/CTS 
                m_sleep.sleep(nBusyTime);  //sleep milliseconds ,.

                // RTS is cleared only after that wait, once the bytes are expected to have left
                // the port.
                CSerialPInvoke.EscapeCommFunction(m_hDevice, CSerialPInvoke.CLRRTS);
            }

            stopWatch.Stop();

            return true;
        }

        /// <summary>
        /// Receive data from the connection.
        /// </summary>
        /// <param name="a_nArray">The data in the read port content.</param>
        /// <param name="a_nCount">Number of bytes read from the port.</param>
        public override bool receiveData(byte[] a_nArray, UInt32 a_nCount)
        {
            UInt32 nResult;
            // Blocking read of exactly a_nCount bytes into a_nArray, which must hold at least that
            // many; it ends early when the timeouts from setTimeout expire.
            bool bIsSuccess = CSerialPInvoke.ReadFile(m_hDevice, a_nArray, a_nCount, out nResult, IntPtr.Zero);

            // Error Detection
            // Task assumes there are enough data in the buffer
            // Task errors out if this is not the case
            if (!bIsSuccess)
            {
                m_SerialProtocol.onMonitorTimeout();
                m_SerialProtocol.addLogLine("receiveData from device FAILED !", SerialDebugMode.DEBUG);
                return false;
            }

            // A short read is handled like a failed one: both notify the protocol through
            // onMonitorTimeout, then log and return false.
            if (nResult != a_nCount)
            {
                m_SerialProtocol.onMonitorTimeout();
                m_SerialProtocol.addLogLine("receiveData from device FAILED !", SerialDebugMode.DEBUG);
                return false;
            }

            return true;
        }
        #endregion

    } // EOF CWin32NativeSerialConnection

} // EO namespace IXRIRIO.BasicSerialComm
