using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.BasicSerialComm
{
    /// <summary>
    /// A device on the WinUSB driver ("WINUSB&lt;n&gt;"). WinUSB exists only on Windows: here
    /// no device is detected and opening fails with the "unable to open" text.
    /// </summary>
    public class CWinUSBSerialConnection : CSerialConnection
    {
        public CWinUSBSerialConnection(ISerialProtocol a_SerialProtocol)
            : base(a_SerialProtocol, false)
        {
        }

        public static IEnumerable<CConnectionInfo> detectWinUSBPorts()
        {
            return new CConnectionInfo[0];
        }

        protected override void openConnectionInternal()
        {
            throw new Exception(m_SerialProtocol.rm.getString("strUnableToOpenConnection"));
        }

        protected override void closeConnectionInternal()
        {
        }

        public override void setTimeout(int a_nTimeout)
        {
        }

        public override bool clearCommunication()
        {
            return false;
        }

        public override bool sendData(byte[] a_nData)
        {
            return false;
        }

        public override bool receiveData(byte[] a_nArray, UInt32 a_nCount)
        {
            m_SerialProtocol.onMonitorTimeout();
            return false;
        }
    }
}
