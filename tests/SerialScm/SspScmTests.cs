/*
 * Runs the SSP SCM against simulated controllers attached under serial connection names, using the
 * logging and parameter helpers from the HART tests. One test covers a read before connecting,
 * writes, reads, cyclic polling and the connected check. The other shows a fallback baud rate
 * taking over when the controller is silent at the first rate.
 */
using System.Linq;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.SSP;
using IXRIRIO.SSPSCM2;
using Xunit;

namespace IXRIRIO.Tests.SerialScm
{
    public class SspScmTests
    {
        [Fact]
        public void ReadsWritesAndPollsAController()
        {
            CSSPDevice device = new CSSPDevice() { baud = 19200 };
            device.values["0x0010"] = "21";
            device.values["0x0011"] = "off";
            CSSPDevice.attach("COM31", device);

            using (CSSPSCM2 scm = new CSSPSCM2())
            {
                scm.log = new CTestLog();
                scm.connection = "COM31";
                scm.setCommunicationParameter("baud", "19200");
                CReadWriteParameter[] early = CTestLog.parameters("0x0010");
                scm.readParametersFromDeviceAsync("read", early, null);
                CTestLog.waitDone(early);
                // A read made before connectToDevice is still answered, with NOTCONNECTED.
                Assert.Equal(RWParameterErrorEnum.NOTCONNECTED, early[0].errorEnum);

                scm.connectToDevice();
                CReadWriteParameter[] write = CTestLog.parameters("0x0011=on", "0x9999=1");
                scm.writeParametersToDeviceAsync("write", write, null);
                CReadWriteParameter[] read = CTestLog.parameters("0x0010", "0x0011");
                // The read is queued behind the write and already sees 0x0011 as "on".
                scm.readParametersFromDeviceAsync("read", read, null);
                CTestLog.waitDone(write);
                CTestLog.waitDone(read);
                // 0x9999 is not among the device's values, so only that write fails.
                Assert.Equal(RWParameterErrorEnum.DeviceCommunicationError, write[1].errorEnum);
                Assert.Equal(new[] { "21", "on" }, read.Select(p => p.data));

                CReadWriteParameter[] cyclic = CTestLog.parameters("0x0010");
                scm.readParametersCyclic(cyclic);
                lock (device.values) device.values["0x0010"] = "22";
                for (int i = 0; i < 1000 && cyclic[0].data != "22"; i++) System.Threading.Thread.Sleep(10);
                Assert.Equal("22", cyclic[0].data);
                Assert.True(scm.isDeviceConnected());
                device.answers = false;
                // Once the device is silent, the connected check fails right away.
                Assert.False(scm.isDeviceConnected());
            }
        }

        [Fact]
        public void FallsBackToTheSecondBaudRateWhenTheControllerIsSilent()
        {
            CSSPDevice device = new CSSPDevice() { baud = 9600 };
            device.values["A"] = "1";
            CSSPDevice.attach("COM32", device);

            using (CSSPSCM2 scm = new CSSPSCM2())
            {
                scm.log = new CTestLog();
                scm.connection = "COM32";
                scm.setCommunicationParameter("baud", "38400");
                scm.setCommunicationParameter("fallbackbaud", "9600");
                scm.connectToDevice();
                // The controller only answers at 9600. The first read times out at 38400, and by
                // the fourth the SCM has switched to the fallback rate, which baud then reports.
                CReadWriteParameter[] read = CTestLog.parameters("A", "A", "A", "A");
                scm.readParametersFromDeviceAsync("read", read, null);
                CTestLog.waitDone(read);
                Assert.Equal(RWParameterErrorEnum.TIMEOUT, read[0].errorEnum);
                Assert.Equal("1", read[3].data);
                Assert.Equal("9600", scm.getCommunicationParameter("baud"));
            }
        }
    }
}
