using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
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
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int nPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return nPort;
        }

        internal static CTCPServer startServer(out int a_nPort)
        {
            CTCPServer server = new CTCPServer();
            server.rwPassword = "rw";
            server.readOnlyPassword = "ro";
            a_nPort = freePort();
            server.startServer(a_nPort, true);
            return server;
        }

        internal static CTCPClientConnection connect(int a_nPort, string a_strPassword)
        {
            CTCPClientConnection client = new CTCPClientConnection();
            client.requestPasswordEvent += (sender, e) => e.password = a_strPassword;
            client.connectToServer(new object[] { "127.0.0.1", 0, a_nPort });
            return client;
        }

        internal static void stop(CTCPServer a_server, CTCPClientConnection a_client)
        {
            try
            {
                if (a_client != null && a_client.isServerConnected)
                    a_client.disconnectFromServer();
            }
            finally
            {
                a_server.stopServer();
                a_server.close();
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
                wrong.requestPasswordEvent += (sender, e) => { nTries++; e.password = "guess"; };
                Assert.ThrowsAny<Exception>(() => wrong.connectToServer(new object[] { "127.0.0.1", 0, nPort }));
                Assert.Equal(3, nTries);
                Assert.False(wrong.isServerConnected);

                client = connect(nPort, "ro");
                Assert.True(client.getServerProperties().bReadOnly);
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
            CTCPClientConnection client = null;
            try
            {
                client = connect(nPort, "rw");
                TOnlineMonitoringFunctionDesc desc = new TOnlineMonitoringFunctionDesc
                {
                    functionName = "too hot", function = "PV > 80", parameterIDs = new[] { "PV" }, notifyOnBackToNormal = true, notifyDelay = 5, metaData = new byte[] { 7 }
                };
                client.registerMonitorFunction(ref desc);
                Assert.NotEqual(Guid.Empty, desc.id);
                TOnlineMonitoringFunctionDesc listed = client.getMonitorFunctions().Single(f => f.id == desc.id);
                Assert.Equal(new object[] { "too hot", "PV > 80", "PV", true, 5, (byte)7 },
                             new object[] { listed.functionName, listed.function, listed.parameterIDs[0], listed.notifyOnBackToNormal, listed.notifyDelay, listed.metaData[0] });

                CTCPServer restarted = new CTCPServer();
                restarted.loadSavedMonitoringFunctions();
                Assert.Contains(restarted.getMonitorFunctions(), f => f.onlineMonitorFunctionDesc.id == desc.id && f.onlineMonitorFunctionDesc.functionName == "too hot");

                client.unregisterMonitorFunction(desc.id);
                Assert.DoesNotContain(client.getMonitorFunctions(), f => f.id == desc.id);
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
        public void linkIsMeasuredAfterLoginAndADeadServerIsNoticed()
        {
            int nPort;
            CTCPServer server = startServer(out nPort);
            CTCPClientConnection client = connect(nPort, "rw");
            try
            {
                Assert.True(client.pingTime > TimeSpan.Zero);
                Assert.True(client.bytesPerSecondToServer > 0 && client.bytesPerSecondFromServer > 0);
                Assert.Single(server.getTCPConnections());

                server.stopServer();
                server.close();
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
