/*
 * Drives a local serial port for the protocol. The static detectCOMPorts offers each port name the
 * system reports as a connection string, and openConnectionInternal opens the chosen port with the
 * protocol's baud and parity, eight data bits and one stop bit. Every other method uses the open
 * SerialPort, so a successful open must come first. When flow control is RTS_CTS_SOFTWARE,
 * sendData raises RTS for the length of each transmission. Send failures are logged and return
 * false; a read timeout is also reported to the protocol.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.BasicSerialComm
{
    /// <summary>
    /// A COM port through System.IO.Ports; the first ';' field of the connection string is the
    /// port name.
    /// </summary>
    public class CRS232SerialConnection : CSerialConnection
    {
        private SerialPort m_port;

        public CRS232SerialConnection(ISerialProtocol a_SerialProtocol)
            : base(a_SerialProtocol, true)
        {
        }

        public static IEnumerable<CConnectionInfo> detectCOMPorts()
        {
            List<CConnectionInfo> ports = new List<CConnectionInfo>();

            foreach (string strPort in SerialPort.GetPortNames())
            {
                ports.Add(new CConnectionInfo() { connection = strPort });
            }

            return ports;
        }

        protected override void openConnectionInternal()
        {
            Parity parity;

            // Any parity value other than the four listed opens the port without parity.
            switch (m_SerialProtocol.parity)
            {
                case ParityType.EVEN: parity = Parity.Even; break;
                case ParityType.ODD: parity = Parity.Odd; break;
                case ParityType.MARK: parity = Parity.Mark; break;
                case ParityType.SPACE: parity = Parity.Space; break;
                default: parity = Parity.None; break;
            }

            m_port = new SerialPort(m_SerialProtocol.connection.Split(';')[0], m_SerialProtocol.baud, parity, 8, StopBits.One);

            try
            {
                m_port.Open();
            }
            catch (Exception)
            {
                // Any failure to open becomes the localized message, and m_port stays null, so
                // closeConnectionInternal does nothing afterwards.
                m_port = null;
                throw new Exception(m_SerialProtocol.rm.getString("strUnableToOpenCOMPortException"));
            }
        }

        protected override void closeConnectionInternal()
        {
            if (m_port != null)
            {
                m_port.Close();
                m_port = null;
            }
        }

        public override void setTimeout(int a_nTimeout)
        {
            m_port.ReadTimeout = a_nTimeout;
            m_port.WriteTimeout = a_nTimeout;
        }

        public override bool clearCommunication()
        {
            int nCount = m_port.BytesToRead;

            if (nCount > 0)
            {
                byte[] noise = new byte[nCount];

                nCount = m_port.Read(noise, 0, nCount);
                Array.Resize(ref noise, nCount);
                m_SerialProtocol.onNoiseData(noise);
                m_SerialProtocol.addLogLine("Noise received before sending data to device. Skipping...", SerialDebugMode.DEBUG);
            }

            return true;
        }

        public override bool sendData(byte[] a_nData)
        {
            bool bRts = m_SerialProtocol.flowControl == FlowControl.RTS_CTS_SOFTWARE;

            try
            {
                // This is set on every send, so RTS stays low during a send whenever flow control
                // is not RTS_CTS_SOFTWARE.
                m_port.RtsEnable = bRts;
                m_port.Write(a_nData, 0, a_nData.Length);

                if (bRts)
                {
                    // RTS drops once the last byte has left the line.
                    while (m_port.BytesToWrite > 0)
                    {
                        System.Threading.Thread.Sleep(1);
                    }

                    // Adds a wait scaled to the frame. For 10 bytes at 9600 baud, integer division
                    // gives 11 * 11000 / 9600 = 12 ms, plus 2 makes 14 ms; at 115200 baud the same
                    // frame waits 1 + 2 = 3 ms. A baud of 0 throws DivideByZeroException here,
                    // which the catch turns into false.
                    System.Threading.Thread.Sleep((a_nData.Length + 1) * 11000 / m_SerialProtocol.baud + 2);
                    m_port.RtsEnable = false;
                }
            }
            catch (Exception e)
            {
                m_SerialProtocol.addLogLine("sendData to device FAILED ! " + e.Message, SerialDebugMode.DEBUG);
                return false;
            }

            return true;
        }

        public override bool receiveData(byte[] a_nArray, UInt32 a_nCount)
        {
            int nRead = 0;

            try
            {
                while (nRead < a_nCount)
                {
                    // SerialPort.Read blocks until at least one byte arrives or ReadTimeout
                    // passes. A timeout discards the bytes already read and fails the whole call.
                    nRead += m_port.Read(a_nArray, nRead, (int)a_nCount - nRead);
                }
            }
            catch (TimeoutException)
            {
                m_SerialProtocol.onMonitorTimeout();
                m_SerialProtocol.addLogLine("receiveData from device FAILED !", SerialDebugMode.DEBUG);
                return false;
            }

            return true;
        }
    }
}
