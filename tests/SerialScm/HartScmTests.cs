/*
 * Drives the HART SCM against simulated devices attached under serial connection names. It reads,
 * writes and cyclically polls parameters, finds a sub device behind a remote IO multiplexer, and
 * gets timeouts from a silent device. CTestLog collects the SCM's log lines and also supplies two
 * helpers shared with the SSP tests: one builds parameter lists from "id" or "id=data" strings,
 * the other waits until the asynchronous calls have time-stamped every parameter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;
using IXRIRIO.HART;
using IXRIRIO.HARTSCM2;
using Xunit;

namespace IXRIRIO.Tests.SerialScm
{
    internal class CTestLog : ILogging
    {
        public List<string> lines = new List<string>();

        public void addLogLine(string a_strSource, string a_strLine, int a_nPrio)
        {
            // Log calls can come from outside the test thread during asynchronous reads, so each
            // add takes the list's lock.
            lock (lines) lines.Add(a_strSource + ": " + a_strLine);
        }

        internal static CReadWriteParameter[] parameters(params string[] a_idAndData)
        {
            // "PV=2.5" gives id PV and data "2.5"; a plain "PV" gives null data, the form used for
            // reads.
            return a_idAndData.Select(s => new CReadWriteParameter() { id = s.Split('=')[0], data = s.Contains("=") ? s.Split('=')[1] : null }).ToArray();
        }

        /// <summary>Waits until every parameter has been handled (time stamp set).</summary>
        internal static void waitDone(IList<CReadWriteParameter> a_parameters)
        {
            // Polls every 10 ms for up to 10 seconds. A parameter that still has no time stamp
            // then fails the assertion instead of hanging the test.
            DateTime end = DateTime.Now.AddSeconds(10);

            while (a_parameters.Any(p => p.timeStamp == 0) && DateTime.Now < end)
            {
                Thread.Sleep(10);
            }

            Assert.All(a_parameters, p => Assert.NotEqual(0, p.timeStamp));
        }
    }

    public class HartScmTests
    {
        private static CHARTSCM2 connect(string a_strConnection)
        {
            CHARTSCM2 scm = new CHARTSCM2();

            scm.log = new CTestLog();
            scm.connection = a_strConnection;
            // The database file is expected next to the test assembly.
            scm.setCommunicationParameter("DatabaseFileName", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExampleHARTDatabase.xml"));
            scm.setCommunicationParameter("busaddress", "0");
            scm.connectToDevice();
            return scm;
        }

        [Fact]
        public void ReadsWritesAndPollsADeviceAfterIdentifyingIt()
        {
            CHARTDevice device = new CHARTDevice() { expandedDeviceType = 4660, serialNumber = 0x12AB34 };
            device.values["PV"] = "1.5";
            device.values["PV_UNIT"] = "32";
            device.values["TAG"] = "TT-01";
            // Attaches the simulated device under COM21, the connection the SCM opens below.
            CHARTDevice.attach("COM21", device);

            using (CHARTSCM2 scm = connect("COM21"))
            {
                CReadWriteParameter[] read = CTestLog.parameters("PV", "TAG", "NOPE");
                scm.readParametersFromDeviceAsync("read", read, null);
                CTestLog.waitDone(read);
                Assert.Equal(new[] { "1.5", "TT-01" }, read.Take(2).Select(p => p.data));
                Assert.Equal(RWParameterErrorEnum.SUCCESSFUL, read[0].errorEnum);
                // NOPE is not a known parameter, so only that read fails while the others succeed.
                Assert.Equal(RWParameterErrorEnum.PARAMFAIL, read[2].errorEnum);

                CReadWriteParameter[] write = CTestLog.parameters("PV=2.5", "TAG=TT-02");
                scm.writeParametersToDeviceAsync("write", write, null);
                CTestLog.waitDone(write);
                Assert.All(write, p => Assert.Equal(RWParameterErrorEnum.SUCCESSFUL, p.errorEnum));
                Assert.Equal("TT-02", device.values["TAG"]);

                CReadWriteParameter[] cyclic = CTestLog.parameters("PV");
                scm.readParametersCyclic(cyclic);
                CTestLog.waitDone(cyclic);
                Assert.Equal("2.5", cyclic[0].data);
                lock (device.values) device.values["PV"] = "3.5";
                // Waits up to 1000 × 10 ms for the cyclic read to pick up the changed device
                // value.
                for (int i = 0; i < 1000 && cyclic[0].data != "3.5"; i++) Thread.Sleep(10);
                Assert.Equal("3.5", cyclic[0].data);
                // Replaces the cyclic list with an empty one before the SCM is disposed.
                scm.readParametersCyclic(new CReadWriteParameter[0]);

                Assert.True(scm.isDeviceConnected());
                Assert.DoesNotContain("COM15", scm.getPossibleConnections());
            }
        }

        [Fact]
        public void FindsTheRemoteIOSubDeviceAtItsCardAndChannel()
        {
            CHARTDevice sub = new CHARTDevice() { card = 2, channel = 3, expandedDeviceType = 300, serialNumber = 0xABCDEF };
            sub.values["PV"] = "7";
            CHARTDevice mux = new CHARTDevice() { expandedDeviceType = 100, serialNumber = 0x000102 };
            mux.subDevices.Add(new CHARTDevice() { card = 1, channel = 0, expandedDeviceType = 200, serialNumber = 5 });
            mux.subDevices.Add(sub);
            CHARTDevice.attach("COM22", mux);

            // Connection options follow the port after ';', with their names in a different case
            // in the two connections. Card 2, channel 3 select the sub device that holds PV = 7.
            using (CHARTSCM2 scm = connect("COM22;RemoteIOPollingAddress=5;remoteiocard=2;remoteiochannel=3"))
            {
                CReadWriteParameter[] read = CTestLog.parameters("PV");
                scm.readParametersFromDeviceAsync("read", read, null);
                CTestLog.waitDone(read);
                Assert.Equal("7", read[0].data);
            }

            // No sub device sits at card 9, channel 9, so the read fails and its data stays null.
            using (CHARTSCM2 scm = connect("COM22;remoteiopollingaddress=5;remoteiocard=9;remoteiochannel=9"))
            {
                CReadWriteParameter[] read = CTestLog.parameters("PV");
                scm.readParametersFromDeviceAsync("read", read, null);
                CTestLog.waitDone(read);
                Assert.Equal(RWParameterErrorEnum.PARAMFAIL, read[0].errorEnum);
                Assert.Null(read[0].data);
            }
        }

        [Fact]
        public void ASilentDeviceGivesTimeoutsAndCountsAsNotConnected()
        {
            // Setting answers to false makes the device never reply.
            CHARTDevice.attach("COM23", new CHARTDevice() { answers = false });

            using (CHARTSCM2 scm = connect("COM23"))
            {
                CReadWriteParameter[] write = CTestLog.parameters("PV=1");
                scm.writeParametersToDeviceAsync("write", write, null);
                CTestLog.waitDone(write);
                Assert.Equal(RWParameterErrorEnum.TIMEOUT, write[0].errorEnum);
                // After the timeout the SCM no longer counts the device as connected.
                Assert.False(scm.isDeviceConnected());
            }
        }
    }
}
