// Stand-in for IXRIRIO.CommunicationDNA.WindowsBLE.CWinBLEScanner, the WinRT Bluetooth LE
// advertisement scanner (Windows only). This machine has no BLE radio: the stand-in keeps the
// list of device addresses that were seen and hears none.
using System.Collections.Generic;

namespace IXRIRIO.CommunicationDNA.WindowsBLE
{
    public class CWinBLEScanner
    {
        private List<string> m_devices = new List<string>();

        /// <summary>Addresses of the serial-over-BLE devices heard advertising.</summary>
        public IList<string> devices
        {
            get
            {
                lock (m_devices)
                {
                    return m_devices.ToArray();
                }
            }
        }
    }
}
