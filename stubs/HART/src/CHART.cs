// Stand-in for IXRIRIO.HART.CHART, the HART master protocol engine, whose framing is not in
// this code. It keeps the settings the SCM gives it, loads a plain XML command database,
// addresses the CHARTDevice stand-in on its port (short address, or long address by expanded
// device type and serial number, reaching remote-I/O sub-devices) and answers reads and writes
// from that device's values, one bus command per parameter with a progress call before each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.GenericSCM2;
using IXRIRIO.HartCommunicationDatabase;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.HART
{
    public class CHART
    {
        private const string COMMAND_PREFIX = "$[Command:";

        /// <summary>Lists the ports a HART modem can be on.</summary>
        public static IBasicSerialCommPlatformProvider provider = new CWindowsBasicSerialCommProvider(new string[] { "COM", "USB" });

        private CCommunicationDatabase<CHartReadCommand, CHartWriteCommand> m_database;

        public bool isOpen { get; private set; }
        public string connection { get; set; }
        public string databaseFileName { get; private set; }
        public string language { get; set; }
        public ILogging log { get; set; }
        public int baud { get; set; } = 1200;
        public byte busAddress { get; set; }
        public int maxErrorRetries { get; set; }
        public int maxBusyRetries { get; set; }
        public int busyWait { get; set; }
        public bool enableCELOptimization { get; set; }
        public bool useShortAddressing { get; set; }
        public bool useRemoteIO { get; set; }
        public byte remoteIOPollingAddress { get; set; }
        public byte remoteIOCard { get; set; }
        public byte remoteIOChannel { get; set; }
        public ushort remoteIOExpandedDeviceType { get; set; }
        public int remoteIOSerialNr { get; set; }
        public ushort expandedDeviceType { get; set; }
        public int serialNumber { get; set; }
        public DateTime lastAswerReceived { get; private set; }

        /// <summary>The readable command with the shortest answer.</summary>
        public CCommunicationCommand<CHartReadCommand, CHartWriteCommand> fastestReadCommand
        {
            get
            {
                return m_database == null ? null : m_database.commands.Values.Where(c => c.isReadable).OrderBy(c => c.Struct.size).FirstOrDefault();
            }
        }

        public void loadDatabase(string a_strFileName)
        {
            m_database = new CCommunicationDatabase<CHartReadCommand, CHartWriteCommand>();

            foreach (XElement command in XDocument.Load(a_strFileName).Root.Elements("Command"))
            {
                CStruct<CHartReadCommand, CHartWriteCommand> strct = new CStruct<CHartReadCommand, CHartWriteCommand>();

                foreach (XElement parameter in command.Elements("Parameter"))
                {
                    strct.addParameter(new CParameter<CHartReadCommand, CHartWriteCommand>() { id = (string)parameter.Attribute("id"), size = (int)parameter.Attribute("size"), isFixedSize = true });
                }

                m_database.addCommand(new CCommunicationCommand<CHartReadCommand, CHartWriteCommand>()
                {
                    id = (string)command.Attribute("id"),
                    isReadable = true,
                    readCommand = new CHartReadCommand() { command = (byte)(int)command.Attribute("number") },
                    Struct = strct,
                });
            }

            databaseFileName = a_strFileName;
        }

        public void openConnection()
        {
            isOpen = true;
        }

        public void closeConnection()
        {
            isOpen = false;
        }

        public void stopMonitor()
        {
        }

        public void readParametersFromDevice(IList<CReadWriteParameter> a_parameters, bool a_bCyclic, ProgressDelegate a_progress)
        {
            transfer(a_parameters, false, a_progress);
        }

        public void writeParametersToDevice(IList<CReadWriteParameter> a_parameters, ProgressDelegate a_progress)
        {
            transfer(a_parameters, true, a_progress);
        }

        private void transfer(IList<CReadWriteParameter> a_parameters, bool a_bWrite, ProgressDelegate a_progress)
        {
            foreach (CReadWriteParameter parameter in a_parameters)
            {
                if (a_progress != null)
                {
                    CProgressEventArgs args = new CProgressEventArgs();

                    a_progress(this, args);

                    if (args.cancel)
                    {
                        return;
                    }
                }

                CHARTDevice device = addressedDevice();
                string strId = parameter.id.StartsWith(COMMAND_PREFIX) ? parameter.id.Substring(parameter.id.IndexOf("]$") + 2) : parameter.id;

                if (device == null || !device.answers)
                {
                    parameter.errorEnum = RWParameterErrorEnum.TIMEOUT;
                    parameter.errorText = "No answer from device";
                }
                else
                {
                    lastAswerReceived = DateTime.Now;
                    parameter.errorText = a_bWrite ? write(device, strId, parameter.data) : read(device, strId, parameter);
                    parameter.errorEnum = parameter.errorText == null ? RWParameterErrorEnum.SUCCESSFUL : RWParameterErrorEnum.PARAMFAIL;
                }

                parameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
            }
        }

        /// <summary>
        /// A short frame reaches the device on the port; a long frame the one whose expanded
        /// device type and serial number match, with remote I/O also among its sub-devices.
        /// </summary>
        private CHARTDevice addressedDevice()
        {
            CHARTDevice device = isOpen ? CHARTDevice.onPort(connection) : null;

            // A short frame here reaches the device on the port whatever busAddress holds, whereas
            // under HART a short frame reaches only the device whose polling address matches it.
            if (device == null || useShortAddressing)
            {
                return device;
            }

            IEnumerable<CHARTDevice> candidates = useRemoteIO ? device.subDevices.Concat(new CHARTDevice[] { device }) : new CHARTDevice[] { device };

            return candidates.FirstOrDefault(d => d.expandedDeviceType == expandedDeviceType && d.serialNumber == serialNumber);
        }

        private static string read(CHARTDevice a_device, string a_strId, CReadWriteParameter a_parameter)
        {
            if (!String.IsNullOrEmpty(a_device.errorText))
            {
                return a_device.errorText;
            }

            CHARTDevice subDevice = a_device.selectedSubDevice > 0 && a_device.selectedSubDevice <= a_device.subDevices.Count ? a_device.subDevices[a_device.selectedSubDevice - 1] : null;

            switch (a_strId)
            {
                case "$$COMMAND0_EXPANDED_DEVICE_TYPE":
                    a_parameter.data = a_device.expandedDeviceType.ToString();
                    return null;
                case "$$COMMAND0_SERIAL_NUMBER":
                    a_parameter.data = a_device.serialNumber.ToString("X6");
                    return null;
                case "$$COMMAND84_IO_CARD":
                case "$$COMMAND84_IO_CHANNEL":
                case "$$COMMAND84_SERIAL_NUMBER":
                case "$$COMMAND84_EXPANDED_DEVICE_TYPE":
                    if (subDevice == null)
                    {
                        return "Invalid sub-device index";
                    }

                    a_parameter.data = a_strId.EndsWith("CARD") ? subDevice.card.ToString()
                        : a_strId.EndsWith("CHANNEL") ? subDevice.channel.ToString()
                        : a_strId.EndsWith("SERIAL_NUMBER") ? subDevice.serialNumber.ToString("X6")
                        : subDevice.expandedDeviceType.ToString();
                    return null;
            }

            string strValue;

            lock (a_device.values)
            {
                if (!a_device.values.TryGetValue(a_strId, out strValue))
                {
                    return "Command not implemented";
                }
            }

            a_parameter.data = strValue;
            return null;
        }

        private static string write(CHARTDevice a_device, string a_strId, string a_strData)
        {
            if (!String.IsNullOrEmpty(a_device.errorText))
            {
                return a_device.errorText;
            }

            switch (a_strId)
            {
                case "$$COMMAND106_FLUSH_DELAYED_RESPONSE_ID":
                    // The stand-in keeps no delayed responses.
                    return null;
                case "$$COMMAND84_SUB_DEVICE_INDEX":
                    a_device.selectedSubDevice = Int32.Parse(a_strData);
                    return null;
            }

            lock (a_device.values)
            {
                if (!a_device.values.ContainsKey(a_strId))
                {
                    return "Command not implemented";
                }

                a_device.values[a_strId] = a_strData;
            }

            return null;
        }
    }
}
