// Stand-in for IXRIRIO.SSP.CSSP, the SSP protocol engine, and the SSP controller it talks to;
// the SSP wire protocol is not in this code. CSSPDevice keeps the controller's parameter values
// by id and the baud rate it listens at; CSSP answers reads from those values and stores writes,
// one request per parameter with a progress call before each. A controller that is silent, or
// listens at another baud rate, gives timeouts; one with errorText set answers with that error.
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SSP
{
    public class CSSPDevice
    {
        private static Dictionary<string, CSSPDevice> s_devices = new Dictionary<string, CSSPDevice>();

        public Dictionary<string, string> values { get; } = new Dictionary<string, string>();
        public int baud { get; set; } = 9600;
        public bool answers { get; set; } = true;
        public string errorText { get; set; }

        /// <summary>Connects the controller to a port (e.g. "COM3").</summary>
        public static void attach(string a_strPort, CSSPDevice a_device)
        {
            lock (s_devices)
            {
                s_devices[a_strPort] = a_device;
            }
        }

        internal static CSSPDevice onPort(string a_strPort)
        {
            lock (s_devices)
            {
                CSSPDevice device;

                s_devices.TryGetValue(a_strPort ?? "", out device);
                return device;
            }
        }
    }

    public class CSSP
    {
        /// <summary>Lists the ports a controller can be on.</summary>
        public static IBasicSerialCommPlatformProvider provider = new CWindowsBasicSerialCommProvider(new string[] { "COM", "USB", "EMULATOR" });

        public bool isOpen { get; private set; }
        public string connection { get; set; }
        public int baud { get; set; } = 9600;
        public string language { get; set; }
        public ILogging log { get; set; }
        /// <summary>Requests in a row that got no answer.</summary>
        public int consecutiveTimeouts { get; private set; }

        public void openConnection()
        {
            isOpen = true;
            consecutiveTimeouts = 0;
        }

        public void closeConnection()
        {
            isOpen = false;
        }

        /// <summary>An empty request: true if the controller answers it.</summary>
        public bool ping()
        {
            CSSPDevice device = isOpen ? CSSPDevice.onPort(connection == null ? null : connection.Split(';')[0]) : null;
            bool bAnswered = device != null && device.answers && device.baud == baud;

            consecutiveTimeouts = bAnswered ? 0 : consecutiveTimeouts + 1;
            return bAnswered;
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
            foreach (CReadWriteParameter parameter in a_parameters.ToArray())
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

                CSSPDevice device = isOpen ? CSSPDevice.onPort(connection == null ? null : connection.Split(';')[0]) : null;

                if (device == null || !device.answers || device.baud != baud)
                {
                    consecutiveTimeouts++;
                    parameter.errorEnum = RWParameterErrorEnum.TIMEOUT;
                    parameter.errorText = "No answer from device";
                }
                else
                {
                    consecutiveTimeouts = 0;
                    parameter.errorText = device.errorText;

                    lock (device.values)
                    {
                        string strValue = null;

                        if (parameter.errorText == null && !device.values.TryGetValue(parameter.id, out strValue))
                        {
                            parameter.errorText = "Unknown variable";
                        }
                        else if (parameter.errorText == null && a_bWrite)
                        {
                            device.values[parameter.id] = parameter.data;
                        }
                        else if (parameter.errorText == null)
                        {
                            parameter.data = strValue;
                        }
                    }

                    parameter.errorEnum = parameter.errorText == null ? RWParameterErrorEnum.NoError : RWParameterErrorEnum.DeviceCommunicationError;
                }

                parameter.timeStamp = CPerformanceCounter.getAbsoluteMS();
            }
        }
    }
}
