// Stand-in for a HART field device (or a remote-I/O multiplexer with its sub-devices) on a
// HART modem. Part of the CHART stand-in: it keeps the device's parameter values by id, its
// identity (expanded device type, 24-bit serial number) and, for a multiplexer, the sub-devices
// at their card and channel. A test can make it stop answering or answer with an error.
using System.Collections.Generic;

namespace IXRIRIO.HART
{
    public class CHARTDevice
    {
        private static Dictionary<string, CHARTDevice> s_devices = new Dictionary<string, CHARTDevice>();

        public ushort expandedDeviceType { get; set; }
        public int serialNumber { get; set; }
        public byte card { get; set; }
        public byte channel { get; set; }
        /// <summary>Parameter values by id.</summary>
        public Dictionary<string, string> values { get; } = new Dictionary<string, string>();
        public List<CHARTDevice> subDevices { get; } = new List<CHARTDevice>();
        /// <summary>False: the device is silent (the master sees timeouts).</summary>
        public bool answers { get; set; } = true;
        /// <summary>Non-empty: every command is answered with this error.</summary>
        public string errorText { get; set; }
        /// <summary>Sub-device selected by command 84 (1-based, 0 = none).</summary>
        internal int selectedSubDevice { get; set; }

        /// <summary>Connects the device to the modem on a port (e.g. "COM3").</summary>
        public static void attach(string a_strPort, CHARTDevice a_device)
        {
            lock (s_devices)
            {
                s_devices[a_strPort] = a_device;
            }
        }

        internal static CHARTDevice onPort(string a_strPort)
        {
            lock (s_devices)
            {
                CHARTDevice device;

                s_devices.TryGetValue(a_strPort ?? "", out device);
                return device;
            }
        }
    }
}
