/*
 * Picks and builds serial connection objects for Windows, limited to the connection headers passed
 * to the constructor. createNewConnectionInstance either loads a type named in a ReflectionLoad
 * segment of the connection string or uses the first supported header that the string starts with,
 * and constructs the chosen type with the protocol. getPossibleConnections runs the detection
 * function of each supported header in priority order and joins their results. All three
 * dictionaries use the same header strings as keys, and the static constructor gives
 * CBLE_SUSConnection a Windows BLE scanner before the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CommunicationDNA.WindowsBLE;

namespace IXRIRIO.BasicSerialComm
{
    public class CWindowsBasicSerialCommProvider : IBasicSerialCommPlatformProvider
    {
        /// <summary>
        /// Initialize a new instance of CWindowsBasicSerialCommProvider with the supported connection headers.
        /// </summary>
        public CWindowsBasicSerialCommProvider(String[] a_strConnectionHeaders)
        {
            m_strConnectionHeaders = a_strConnectionHeaders;
        }

        static CWindowsBasicSerialCommProvider()
        {
            CBLE_SUSConnection.initScanner(new CWinBLEScanner());
        }

        public virtual CSerialConnection createNewConnectionInstance(ISerialProtocol a_protocol)
        {
            String[] connectionParams = a_protocol.connection.Split(';');
            for (int i = 0; i < connectionParams.Length; i++)
            {
                // A segment of the form ReflectionLoad:<assembly>:<type> is used only when the
                // string has more than one ';' segment. The assembly is loaded by name, and the
                // first type whose simple name matches is constructed with the protocol; if no
                // type matches, null is returned.
                if (connectionParams.Length > 1 && connectionParams[i].StartsWith("ReflectionLoad:"))
                {
                    var assembly = Assembly.Load(connectionParams[i].Split(':')[1]);
                    if (assembly == null)
                    {
                        return null;
                    }
                    string strTypeName = connectionParams[i].Split(':')[2];
                    var connType = assembly.GetTypes().Where(t => t.Name == strTypeName).FirstOrDefault();
                    if (connType == null)
                    {
                        return null;
                    }

                    return (CSerialConnection)Activator.CreateInstance(connType, a_protocol);
                }
            }


            // Otherwise the first supported header that the connection string starts with picks
            // the type, so "COM3" gives CRS232SerialConnection; a header missing from
            // m_strConnectionHeaders is never matched, and then null is returned.
            foreach (var entry in CONNECTION_TYPES.Where(c => m_strConnectionHeaders.Contains(c.Key)))
            {
                if (a_protocol.connection.StartsWith(entry.Key))
                {
                    return (CSerialConnection)Activator.CreateInstance(entry.Value, a_protocol);
                }
            }
            return null;
        }

        readonly Dictionary<string, Type> CONNECTION_TYPES = new Dictionary<string, Type>
        {
            {"EMULATOR",typeof(CEmulatorSerialConnection)},
            {@"COM",typeof(CRS232SerialConnection)},
            {@"WINUSB",typeof(CWinUSBSerialConnection)},
            {@"USB",typeof(CUSBSerialConnection)},
            {@"BLE_SUS:",typeof(CBLE_SUSConnection)},
        };

        readonly Dictionary<string, Func<IEnumerable<CConnectionInfo>>> DETECTION_METHODS = new Dictionary<string, Func<IEnumerable<CConnectionInfo>>>
        {
            {"EMULATOR",CEmulatorSerialConnection.detectEmulatorPorts},
            {@"COM",CRS232SerialConnection.detectCOMPorts},
            {@"WINUSB",CWinUSBSerialConnection.detectWinUSBPorts},
            {@"USB",CUSBSerialConnection.detectUSBPorts},
            {@"BLE_SUS:",CBLE_SUSConnection.detectSUSDevices},
        };

         /// <summary>
         /// A lower number means the header's detection runs earlier: WINUSB, USB, BLE_SUS:, COM,
         /// then EMULATOR.
         /// </summary>
         readonly Dictionary<string,int> CONNECTION_PRIORITIES = new Dictionary<string, int>
        {
            {"EMULATOR",4},
            {@"COM",3},
            {@"WINUSB",0},
            {@"USB",1},
            {@"BLE_SUS:",2},
        };
        /// <summary>
        /// Get the list of connections available on the current platform
        /// for the supported connection headers, ordered by priority.
        /// </summary>
        /// <returns>An IList containing the connections present on the machine
        /// </returns>
        public virtual IList<CConnectionInfo> getPossibleConnections()
        {
            var serialPorts = new List<CConnectionInfo>();

            // Supported headers that have no detection method are ignored; each method's results
            // are appended in priority order, and duplicates are not removed.
            foreach (var method in DETECTION_METHODS.Where(d => m_strConnectionHeaders.Contains(d.Key)).OrderBy(d => CONNECTION_PRIORITIES[d.Key]))
            {
                serialPorts.AddRange(method.Value());
            }

            return serialPorts;
        }

        private String[] m_strConnectionHeaders;
    }
}
