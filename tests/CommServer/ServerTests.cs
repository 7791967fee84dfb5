/*
 * Runs the SCS2 server and its client together over loopback TCP. startServer picks a free port
 * and sets a read-write and a read-only password, connect logs in by answering the password
 * request, and stop disconnects and shuts the server down. The tests drive a simulated HART
 * device, attached to a named port, through a HART module on the server. They cover reading,
 * writing and cyclic reading of parameters, password checks, monitoring functions with saving and
 * notifications, module switches, and link measurement. waitFor polls for results that arrive on
 * other threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.HART;
using IXRIRIO.SbcSCS;
using IXRIRIO.SbcSCSClient;
using Xunit;

namespace IXRIRIO.Tests.CommServer
{
    /// <summary>The SCS2 server (CTCPServer) and its client (CTCPClientConnection) over loopback.</summary>
    public class ServerTests
    {
        internal static int freePort()
        {
            // Binding port 0 yields a port that is free at this moment; the listener is stopped so
            // the server can take it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int nPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return nPort;
        }

        internal static CTCPServer startServer(out int a_nPort)
        {
            CTCPServer server = new CTCPServer();
            // A login with "rw" gives a read-write session and one with "ro" a read-only session,
            // as the second test checks.
            server.rwPassword = "rw";
            server.readOnlyPassword = "ro";
            a_nPort = freePort();
            server.startServer(a_nPort, true);
            return server;
        }

        internal static CTCPClientConnection connect(int a_nPort, string a_strPassword)
        {
            CTCPClientConnection client = new CTCPClientConnection();
            // Answers every password request with the given password.
            client.requestPasswordEvent += (sender, e) => e.password = a_strPassword;
            client.connectToServer(new object[] { "127.0.0.1", 0, a_nPort });
            return client;
        }

        internal static void stop(CTCPServer a_server, CTCPClientConnection a_client)
        {
            try
            {
                // The client may be null or already disconnected. The server is stopped and closed
                // in any case, even if disconnecting throws.
                if (a_client != null && a_client.isServerConnected)
                    a_client.disconnectFromServer();
            }
            finally
            {
                a_server.stopServer();
                a_server.close();
            }
        }

        private static void waitFor(Func<bool> a_condition)
        {
            // Polls up to 200 times at 50 ms, about 10 s, then asserts once more so that a timeout
            // fails the test.
            for (int i = 0; i < 200 && !a_condition(); i++)
                Thread.Sleep(50);
            Assert.True(a_condition());
        }

        [Fact]
        public void clientReadsWritesAndCyclesParametersOfAHARTDeviceThroughTheServer()
        {
            CHARTDevice device = new CHARTDevice { expandedDeviceType = 0xE1AB, serialNumber = 0x123456 };
            device.values["PV_UNIT"] = "32";
            device.values["PV"] = "21.5";
            device.values["TAG"] = "TT-1";
            // The device answers on COM71 with the values set above, keyed by parameter id; the
            // client later names this port as its connection.
            CHARTDevice.attach("COM71", device);
            int nPort;
            CTCPServer server = startServer(out nPort);
            CTCPClientConnection client = null;
            try
            {
                client = connect(nPort, "rw");
                client.setScmTypeName("IXRIRIO.HARTSCM2.CHARTSCM2, HARTSCM2");
                Assert.Equal("HARTSCM2 for CEL-Devices", client.moduleName);
                client.connection = "COM71";
                // The database file is looked up in the test output folder.
                client.setCommunicationParameters(new SortedList<string, string> {
                    { "databasefilename", System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExampleHARTDatabase.xml") }, { "busaddress", "0" } });
                Assert.Equal("0", client.getCommunicationParameter("busaddress"));
                client.connectToDevice();
                Assert.True(client.isDeviceConnected);

                List<CReadWriteParameter> read = new List<CReadWriteParameter> { new CReadWriteParameter { id = "PV" }, new CReadWriteParameter { id = "TAG" } };
                client.readGroupAsync("read", read);
                // Results arrive asynchronously, and a non-zero timeStamp marks a parameter as
                // done.
                waitFor(() => read.All(p => p.timeStamp != 0));
                Assert.Equal(new[] { "21.5", "TT-1" }, read.Select(p => p.data));

                List<CReadWriteParameter> write = new List<CReadWriteParameter> { new CReadWriteParameter { id = "TAG", data = "TT-2" } };
                client.writeGroupAsync("write", write);
                waitFor(() => write[0].timeStamp != 0);
                Assert.Equal(RWParameterErrorEnum.SUCCESS, write[0].errorEnum);
                // The write reaches the simulated device's own dictionary.
                Assert.Equal("TT-2", device.values["TAG"]);

                List<CReadWriteParameter> cyclic = new List<CReadWriteParameter> { new CReadWriteParameter { id = "PV" } };
                client.readGroupCyclicRegister("cyclic", cyclic);
                waitFor(() => cyclic[0].data == "21.5");
                // Locked because the cyclic reads go on while the value changes.
                lock (device.values)
                    device.values["PV"] = "30";
                // The new value shows up without another request, which shows the reads repeat.
                waitFor(() => cyclic[0].data == "30");

                client.abortAsyncGroupAction("cyclic");
                // The 500 ms give a read already under way time to finish before the last
                // timestamp is taken; a second later the timestamp must not have changed.
                Thread.Sleep(500);
                long nLastUpdate = cyclic[0].timeStamp;
                Thread.Sleep(1000);
                Assert.Equal(nLastUpdate, cyclic[0].timeStamp);
                client.disconnectFromDevice();
            }
            finally
            {
                stop(server, client);
            }
        }

        [Fact]
        public void wrongPasswordIsRefusedAfterThreeTriesAndReadOnlySessionRefusesWrites()
        {
            int nPort;
            CTCPServer server = startServer(out nPort);
            CTCPClientConnection client = null;
            try
            {
                CTCPClientConnection wrong = new CTCPClientConnection();
                int nTries = 0;
                // Counts password requests; the connection attempt throws after the third wrong
                // answer.
                wrong.requestPasswordEvent += (sender, e) => { nTries++; e.password = "guess"; };
                Assert.ThrowsAny<Exception>(() => wrong.connectToServer(new object[] { "127.0.0.1", 0, nPort }));
                Assert.Equal(3, nTries);
                Assert.False(wrong.isServerConnected);

                client = connect(nPort, "ro");
                Assert.True(client.getServerProperties().bReadOnly);
                // In the read-only session, writing and registering a monitoring function are
                // refused with InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => client.writeGroupAsync("w", new List<CReadWriteParameter> { new CReadWriteParameter { id = "PV", data = "1" } }));
                TOnlineMonitoringFunctionDesc desc = new TOnlineMonitoringFunctionDesc { functionName = "f" };
                Assert.Throws<InvalidOperationException>(() => client.registerMonitorFunction(ref desc));
            }
            finally
            {
                stop(server, client);
            }
        }

        [Fact]
        public void monitoringFunctionsAreRegisteredListedUnregisteredSavedAndLoaded()
        {
            int nPort;
            CTCPServer server = startServer(out nPort);
            server.saveMonitoringFunctions = true;
            server.startServer(nPort, true);   // a restart, as SCSDlg's Apply does
            int nChanges = 0;
            // Attached after the restart, so only the registration below is counted.
            server.monitorFunctionsChangedEvent += (sender, e) => nChanges++;
            CTCPClientConnection client = null;
            try
            {
                client = connect(nPort, "rw");
                TOnlineMonitoringFunctionDesc desc = new TOnlineMonitoringFunctionDesc
                {
                    functionName = "too hot", function = "PV > 80", parameterIDs = new[] { "PV" }, notifyOnBackToNormal = true, notifyDelay = 5, metaData = new byte[] { 7 }
                };
                // desc is passed by ref and comes back with the id assigned at registration.
                client.registerMonitorFunction(ref desc);
                Assert.NotEqual(Guid.Empty, desc.id);
                Assert.Equal(1, nChanges);
                TOnlineMonitoringFunctionDesc listed = client.getMonitorFunctions().Single(f => f.id == desc.id);
                Assert.Equal(new object[] { "too hot", "PV > 80", "PV", true, 5, (byte)7 },
                             new object[] { listed.functionName, listed.function, listed.parameterIDs[0], listed.notifyOnBackToNormal, listed.notifyDelay, listed.metaData[0] });

                // A new server instance that loads the saved functions finds the registration, so
                // saving does not depend on the running instance.
                CTCPServer restarted = new CTCPServer();
                restarted.loadSavedMonitoringFunctions();
                Assert.Contains(restarted.getMonitorFunctions(), f => f.onlineMonitorFunctionDesc.id == desc.id && f.onlineMonitorFunctionDesc.functionName == "too hot");

                client.unregisterMonitorFunction(desc.id);
                Assert.DoesNotContain(client.getMonitorFunctions(), f => f.id == desc.id);
                // After unregistering, the saved set no longer holds the function either.
                restarted = new CTCPServer();
                restarted.loadSavedMonitoringFunctions();
                Assert.DoesNotContain(restarted.getMonitorFunctions(), f => f.onlineMonitorFunctionDesc.id == desc.id);
            }
            finally
            {
                stop(server, client);
            }
        }

        [Fact]
        public void moduleNameFollowsTheSCMAfterASwitch()
        {
            int nPort;
            CTCPServer server = startServer(out nPort);
            CTCPClientConnection client = null;
            try
            {
                client = connect(nPort, "rw");
                client.setScmTypeName("IXRIRIO.HARTSCM2.CHARTSCM2, HARTSCM2");
                Assert.Equal("HARTSCM2 for CEL-Devices", client.moduleName);
                // Switching the SCM within the same session replaces the reported module name.
                client.setScmTypeName("IXRIRIO.SSPSCM2.CSSPSCM2, SSPSCM2");
                Assert.Equal("SSPSCM2", client.moduleName);
            }
            finally
            {
                stop(server, client);
            }
        }

        [Fact]
        public void registeredMonitoringFunctionNotifiesWhenTheDeviceValueCrossesItsLimitAndReturnsAndOnABreak()
        {
            CHARTDevice device = new CHARTDevice { expandedDeviceType = 0xE1AB, serialNumber = 0x654321 };
            device.values["PV"] = "21.5";
            CHARTDevice.attach("COM72", device);
            int nPort;
            CTCPServer server = startServer(out nPort);
            CTCPClientConnection client = null;
            try
            {
                client = connect(nPort, "rw");
                client.setScmTypeName("IXRIRIO.HARTSCM2.CHARTSCM2, HARTSCM2");
                client.connection = "COM72";
                client.setCommunicationParameters(new SortedList<string, string> {
                    { "databasefilename", System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExampleHARTDatabase.xml") }, { "busaddress", "0" } });
                // Notifications go to the "log" method, which is checked below in the server's log
                // entries.
                client.setNotificationMethod(new[] { "log" });
                TOnlineMonitoringFunctionDesc desc = new TOnlineMonitoringFunctionDesc
                {
                    functionName = "too hot", function = "PV > 80", parameterIDs = new[] { "PV" }, errorMessage = "PV above 80",
                    notifyOnBackToNormal = true, notifyOnCommunicationBreak = true
                };
                // Set before registering, so the function is saved.
                server.saveMonitoringFunctions = true;
                client.registerMonitorFunction(ref desc);
                client.disconnectFromServer();
                // The client is already disconnected, so stop only shuts the server down.
                stop(server, client);
                // SCS2 started again: it loads the saved function, with its SCM, connection and parameters, and watches it alone
                server = new CTCPServer();
                server.saveMonitoringFunctions = true;
                server.loadSavedMonitoringFunctions();
                // The new server loads the saved function before it starts on the same port, and
                // it checks the device with no client connected.
                server.startServer(nPort, true);
                Func<string> notification = () => server.getMonitorFunctions().Single(f => f.onlineMonitorFunctionDesc.id == desc.id).notification;
                // PV is still 21.5, below the limit, so after 1.5 s there must be no notification.
                Thread.Sleep(1500);
                Assert.Null(notification());

                lock (device.values)
                    device.values["PV"] = "90";
                waitFor(() => notification() == "PV above 80");
                // The log message is built as "[method] function name: error message".
                Assert.Contains(server.getLogEntries(), e => e.source == "Notification" && e.message == "[log] too hot: PV above 80");
                lock (device.values)
                    device.values["PV"] = "30";
                // Once PV is back below the limit, the notification becomes the error message with
                // "Back to normal: " in front, because notifyOnBackToNormal is set.
                waitFor(() => notification() == "Back to normal: PV above 80");
                device.answers = false;
                // With the device silent, notifyOnCommunicationBreak yields a notification
                // starting with "Communication break:".
                waitFor(() => notification().StartsWith("Communication break: PV"));
                client = connect(nPort, "rw");
                // The function is unregistered so it does not stay saved for later server starts.
                client.unregisterMonitorFunction(desc.id);
            }
            finally
            {
                stop(server, client);
            }
        }

        [Fact]
        public void linkIsMeasuredAfterLoginAndADeadServerIsNoticed()
        {
            int nPort;
            CTCPServer server = startServer(out nPort);
            CTCPClientConnection client = connect(nPort, "rw");
            try
            {
                // Ping time and throughput in both directions are measured during login, so they
                // are already set when connect returns.
                Assert.True(client.pingTime > TimeSpan.Zero);
                Assert.True(client.bytesPerSecondToServer > 0 && client.bytesPerSecondFromServer > 0);
                Assert.Single(server.getTCPConnections());

                server.stopServer();
                server.close();
                // Gives the client up to 100 × 50 ms, about 5 s, to notice that the server is
                // gone.
                for (int i = 0; i < 100 && client.isServerConnected; i++)
                    Thread.Sleep(50);
                Assert.False(client.isServerConnected);
            }
            finally
            {
                stop(server, client);
            }
        }
    }
}
