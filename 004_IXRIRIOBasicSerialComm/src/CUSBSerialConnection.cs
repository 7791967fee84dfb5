using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.BasicSerialComm
{
    /// <summary>
    /// A USB serial adapter through the FTDI D2XX driver; "USB&lt;n&gt;" is the n-th adapter.
    /// </summary>
    public class CUSBSerialConnection : CSerialConnection
    {
        public const string CONNECTION_HEADER = "USB";

        private IntPtr m_hDevice = IntPtr.Zero;
        private uint m_nTimeout;

        public CUSBSerialConnection(ISerialProtocol a_SerialProtocol)
            : base(a_SerialProtocol, true)
        {
        }

        /// <summary>
        /// The adapters the driver reports; none where the driver is not installed.
        /// </summary>
        public static IEnumerable<CConnectionInfo> detectUSBPorts()
        {
            List<CConnectionInfo> ports = new List<CConnectionInfo>();
            uint nCount;

            try
            {
                if (CFT232RPInvoke.FT_CreateDeviceInfoList(out nCount) != CFT232RPInvoke.FT_STATUS.FT_OK)
                {
                    return ports;
                }
            }
            catch (DllNotFoundException)
            {
                return ports;
            }

            for (uint i = 0; i < nCount; i++)
            {
                ports.Add(new CConnectionInfo() { connection = CONNECTION_HEADER + i });
            }

            return ports;
        }

        protected override void openConnectionInternal()
        {
            if (CFT232RPInvoke.FT_Open(Int32.Parse(m_SerialProtocol.connection.Split(';')[0].Substring(CONNECTION_HEADER.Length)), out m_hDevice) != CFT232RPInvoke.FT_STATUS.FT_OK)
            {
                m_hDevice = IntPtr.Zero;
                throw new Exception(m_SerialProtocol.rm.getString("strUnableToOpenCOMPortException"));
            }

            byte nParity = (byte)m_SerialProtocol.parity;

            // D2XX parity codes: none 0, odd 1, even 2, mark 3, space 4.
            if (m_SerialProtocol.parity == ParityType.EVEN || m_SerialProtocol.parity == ParityType.ODD)
            {
                nParity = (byte)(m_SerialProtocol.parity == ParityType.ODD ? 1 : 2);
            }

            if (CFT232RPInvoke.FT_SetBaudRate(m_hDevice, (uint)m_SerialProtocol.baud) != CFT232RPInvoke.FT_STATUS.FT_OK
                || CFT232RPInvoke.FT_SetDataCharacteristics(m_hDevice, 8, 0, nParity) != CFT232RPInvoke.FT_STATUS.FT_OK)
            {
                closeConnectionInternal();
                throw new Exception(m_SerialProtocol.rm.getString("strCOMProtocolException"));
            }
        }

        protected override void closeConnectionInternal()
        {
            if (m_hDevice != IntPtr.Zero)
            {
                CFT232RPInvoke.FT_Close(m_hDevice);
                m_hDevice = IntPtr.Zero;
            }
        }

        public override void setTimeout(int a_nTimeout)
        {
            m_nTimeout = (uint)a_nTimeout;
            CFT232RPInvoke.FT_SetTimeouts(m_hDevice, m_nTimeout, m_nTimeout);
        }

        public override bool clearCommunication()
        {
            uint nCount;

            if (CFT232RPInvoke.FT_GetQueueStatus(m_hDevice, out nCount) != CFT232RPInvoke.FT_STATUS.FT_OK)
            {
                return false;
            }

            if (nCount > 0)
            {
                byte[] noise = new byte[nCount];

                CFT232RPInvoke.FT_Read(m_hDevice, noise, nCount, out nCount);
                m_SerialProtocol.onNoiseData(noise);
            }

            return true;
        }

        public override bool sendData(byte[] a_nData)
        {
            uint nWritten;

            return CFT232RPInvoke.FT_Write(m_hDevice, a_nData, (uint)a_nData.Length, out nWritten) == CFT232RPInvoke.FT_STATUS.FT_OK
                && nWritten == a_nData.Length;
        }

        public override bool receiveData(byte[] a_nArray, UInt32 a_nCount)
        {
            uint nRead;

            if (CFT232RPInvoke.FT_Read(m_hDevice, a_nArray, a_nCount, out nRead) != CFT232RPInvoke.FT_STATUS.FT_OK || nRead != a_nCount)
            {
                m_SerialProtocol.onMonitorTimeout();
                return false;
            }

            return true;
        }
    }
}
