/*
 * Tests how CEL packs single SSP GET_VAR reads into combined generated reads, and how the serial
 * provider picks a connection from a connection string. The test class itself is the
 * ISerialProtocol handed to the provider. Its connection property selects the connection type, and
 * its timeout callback counts monitor timeouts during the emulator round trip.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.BasicSerialComm;
using IXRIRIO.CommunicationDatabase;
using IXRIRIO.CommunicationDatabase.SSP;
using IXRIRIO.SSP;
using Xunit;

namespace IXRIRIO.Tests.SerialScm
{
    public class CelAndSerialTests : ISerialProtocol
    {
        /// <summary>
        /// Registers a readable command "cmd" + id over one fixed-size two-byte parameter. Its read
        /// bytes start with GET_VAR, followed by the given source and command bytes.
        /// </summary>
        private static void addGetVar(CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand> a_db, string a_strId, byte a_nSrc, byte a_nCmd, int a_nReadDelay, bool a_bVirtual = false)
        {
            a_db.addCommand(new CCommunicationCommand<CSSPReadCommand, CSSPWriteCommand>()
            {
                id = "cmd" + a_strId, isReadable = true, readDelay = a_nReadDelay,
                readCommand = new CSSPReadCommand() { isVirtualCommand = a_bVirtual, command = new byte[] { (byte)CSSPCommand.ECommand.GET_VAR, a_nSrc, 0, 1, a_nCmd, 0 } },
                Struct = new CItemStruct<CSSPReadCommand, CSSPWriteCommand>(new CParameter<CSSPReadCommand, CSSPWriteCommand>() { id = a_strId, size = 2, isFixedSize = true }),
            });
        }

        [Fact]
        public void PacksSingleGetVarReadsIntoCombinedCommandsWithinTheAccessTime()
        {
            var db = new CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand>();
            addGetVar(db, "P3", 3, 0x05, 450);
            addGetVar(db, "P1", 2, 0x10, 450);
            addGetVar(db, "P2", 2, 0x11, 450);
            addGetVar(db, "PV", 2, 0x12, 50, true);
            var manager = new CCELSSPCommunicationDatabaseManager() { database = db };

            // P1 and P2 share source 2 and end up in one command, P3 with source 3 ends up in
            // another, and the virtual PV is in neither. The source-2 command comes first although
            // P3 was asked for first.
            var commands = manager.createCELCommands(new[] { "P3", "P1", "PV", "P2" });

            Assert.Equal(2, commands.Count);
            Assert.Equal(new byte[] { 0, 1, 2, 0, 2, 0x10, 0, 0x11, 0 }, commands[0].readCommand.command);
            Assert.Equal(new[] { "P1", "P2" }, commands[0].Struct.parameters.Select(p => p.id));
            Assert.Equal(new byte[] { 0, 1, 3, 0, 1, 5, 0 }, commands[1].readCommand.command);
            // Packed commands are marked as generated and read-only.
            Assert.True(commands[1].isGenerated && commands[1].isReadable && !commands[1].isWriteable);
        }

        /// <summary>Two parameters read through the same address each resolve to that address in a combined read.</summary>
        [Fact]
        public void ParametersSharingAReadAddressBothResolveToIt()
        {
            var db = new CCommunicationDatabase<CSSPReadCommand, CSSPWriteCommand>();
            addGetVar(db, "P1", 2, 0x10, 450);
            // Same source and command byte as P1, so both ids address one read.
            addGetVar(db, "P1b", 2, 0x10, 450);
            var manager = new CCELSSPCommunicationDatabaseManager() { database = db };

            foreach (string strId in new[] { "P1", "P1b" })
            {
                var commands = manager.createCELCommands(new[] { strId });
                Assert.Single(commands);
                Assert.Equal(new byte[] { 0, 1, 2, 0, 1, 0x10, 0 }, commands[0].readCommand.command);
                // Each combined read carries only the parameter that was asked for, not every
                // parameter at that address.
                Assert.Equal(new[] { strId }, commands[0].Struct.parameters.Select(p => p.id));
            }
        }

        public ParityType parity { get { return ParityType.NONE; } }
        public FlowControl flowControl { get { return FlowControl.NONE; } }
        public string connection { get; set; }
        public int baud { get { return 9600; } }
        public CBaseLanguageResourceManager rm { get { return new CBaseLanguageResourceManager(); } }
        /// <summary>
        /// Counted by onMonitorTimeout; the emulator test expects exactly one.
        /// </summary>
        public int timeouts;
        public void addLogLine(string a_strLine, SerialDebugMode a_mode) { }
        public void onNoiseData(byte[] a_nData) { }
        public void onMonitorTimeout() { timeouts++; }

        [Fact]
        public void ProviderListsConnectionsAndCreatesTheOneAConnectionStringNames()
        {
            var provider = new CWindowsBasicSerialCommProvider(new[] { "COM", "EMULATOR" });
            Assert.Equal("EMULATOR", provider.getPossibleConnections().Last().connection);

            connection = "COM3";
            Assert.IsType<CRS232SerialConnection>(provider.createNewConnectionInstance(this));
            connection = "USB0";
            Assert.Null(provider.createNewConnectionInstance(this));

            // Port 0 lets the system choose a free port, which then goes into the EMULATOR
            // connection string.
            TcpListener emulator = new TcpListener(IPAddress.Loopback, 0);
            emulator.Start();
            connection = "EMULATOR:" + ((IPEndPoint)emulator.LocalEndpoint).Port;
            CSerialConnection link = provider.createNewConnectionInstance(this);
            link.openConnection();
            link.setTimeout(200);
            // The listener was started before openConnection, so the connection made there is
            // accepted here.
            using (NetworkStream device = emulator.AcceptTcpClient().GetStream())
            {
                Assert.True(link.sendData(new byte[] { 1, 2 }));
                byte[] request = new byte[2];
                device.Read(request, 0, 2);
                // The fake device answers with a single byte, the sum 1 + 2 = 3.
                device.Write(new byte[] { (byte)(request[0] + request[1]) }, 0, 1);
                byte[] answer = new byte[2];
                // Two bytes were asked for and only one came, so the receive fails after the
                // timeout set above. It keeps the byte it got and reports one monitor timeout.
                Assert.False(link.receiveData(answer, 2));
                Assert.Equal(3, answer[0]);
                Assert.Equal(1, timeouts);
            }
            link.closeConnection();
            emulator.Stop();
        }
    }
}
