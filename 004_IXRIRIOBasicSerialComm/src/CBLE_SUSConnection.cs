/*
 * Lists BLE serial devices that a shared scanner has found, each as a connection string of
 * CONNECTION_HEADER plus the device address, for the caller to pick from. initScanner must be
 * called before detectSUSDevices, because the scanner is a static field shared by all instances
 * and a null one makes the loop throw. Opening a connection always throws the localized
 * unable-to-open text, and the data methods only report failure.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommunicationDNA.WindowsBLE;

namespace IXRIRIO.BasicSerialComm
{
    /// <summary>
    /// A serial-over-BLE ("SUS") device, "BLE_SUS:&lt;address&gt;", found by the process-wide
    /// scanner. The GATT link is WinRT (Windows only): here opening fails with the "unable to
    /// open" text.
    /// </summary>
    public class CBLE_SUSConnection : CSerialConnection
    {
        public const string CONNECTION_HEADER = "BLE_SUS:";

        private static CWinBLEScanner s_scanner;

        public CBLE_SUSConnection(ISerialProtocol a_SerialProtocol)
            : base(a_SerialProtocol, false)
        {
        }

        public static void initScanner(CWinBLEScanner a_scanner)
        {
            s_scanner = a_scanner;
        }

        public static IEnumerable<CConnectionInfo> detectSUSDevices()
        {
            List<CConnectionInfo> devices = new List<CConnectionInfo>();

            foreach (string strAddress in s_scanner.devices)
            {
                devices.Add(new CConnectionInfo() { connection = CONNECTION_HEADER + strAddress });
            }

            return devices;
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

        /// <summary>
        /// Reports a timeout to the protocol before failing, as the other connections do when a
        /// read runs short.
        /// </summary>
        public override bool receiveData(byte[] a_nArray, UInt32 a_nCount)
        {
            m_SerialProtocol.onMonitorTimeout();
            return false;
        }
    }
}
