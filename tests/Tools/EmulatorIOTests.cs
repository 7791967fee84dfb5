using System.Linq;
using System.Net;
using IXRIRIO.EmulatorIOCommunication;
using IXRIRIO.EmulatorIOServer;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.Tests.HostModel;
using IXRIRIO.TV4Interfaces;
using Xunit;

namespace IXRIRIO.Tests.Tools
{
    [Collection("HostModel")]
    public class EmulatorIOTests
    {
        // Job 008: the add-on's connection learns a server's IOs, reads its outputs and writes its
        // inputs (what readParameters/writeParameters do per connection); a server that is gone
        // makes the exchange throw, which the add-on turns into the parameters' error.
        [Fact]
        public void connectionReadsOutputsWritesInputsAndFailsWhenTheServerIsGone()
        {
            CEmulatorIOServer server = new CEmulatorIOServer(0);
            server.addDevice(0, "Tank",
                new CEmulatorIO() { name = "Level", unit = "%", isInput = false, value = 42.5 },
                new CEmulatorIO() { name = "Valve", unit = "%", isInput = true, max = 100 });
            CDeviceCommunication connection = new CDeviceCommunication(new IPEndPoint(IPAddress.Loopback, server.port), new CDirectExecuteInvokeWrapper(), 1000, true);

            connection.sendReceive(0, true, null);
            Assert.Equal("Tank", connection.serverTitle);
            Assert.Equal(42.5, connection.IOs.Single(io => !io.isInput && io.name == "Level").Value);

            IIOInfo valve = connection.IOs.Single(io => io.isInput);
            valve.Value = 150;
            connection.sendReceive(0, true, new[] { valve });
            Assert.Equal(100, server.getValue(0, "Valve", true));

            server.setValue(0, "Level", false, 7);
            connection.sendReceive(0, false, null);
            Assert.Equal(7, connection.IOs.Single(io => io.name == "Level").Value);

            server.Dispose();
            connection.Dispose();
            Assert.ThrowsAny<System.Exception>(() => connection.sendReceive(0, false, null));
        }

        // Issue 18, job 3: the parameter of an in/out IO pair takes the input's range (0..16), not the
        // output's (0..10), as the add-on's addConnection (WPF) picks it and hands it to the host.
        [Fact]
        public void parameterOfAnInOutPairTakesTheInputsRange()
        {
            using (CEmulatorIOServer server = new CEmulatorIOServer(0))
            {
                server.addDevice(0, "Tank",
                    new CEmulatorIO() { name = "Valve", isInput = false, max = 10 },
                    new CEmulatorIO() { name = "Valve", isInput = true, max = 16 });
                CDeviceCommunication connection = new CDeviceCommunication(new IPEndPoint(IPAddress.Loopback, server.port), new CDirectExecuteInvokeWrapper(), 1000, true);
                connection.sendReceive(0, true, null);
                IGrouping<string, IIOInfo> x = connection.IOs.OrderBy(io => io.name).GroupBy(io => io.name).Single();
                IIOInfo ioInfoIn = x.FirstOrDefault(x2 => x2.isInput) ?? x.First();
                CKernel.run(() =>
                {
                    ITV4DirectoryTreeNode folder = CKernel.manager.createVirtualDirectory((IBaseDirectoryTreeNode)CKernel.database.currentTreeTable.rootNode, new CUserDirectoryType());
                    IBaseParameter valve = CKernel.manager.createVirtualValueParameter(ioInfoIn.name, folder, TTreeItemFlags.has_communicationItem | TTreeItemFlags.parameter_input | TTreeItemFlags.parameter_output,
                        "", "", "%0." + ioInfoIn.decimalPlaces + "lf", ioInfoIn.unit, ioInfoIn.min, ioInfoIn.max, ioInfoIn.min, "127.0.0.1:" + server.port).treeItemParameter;
                    Assert.Equal("0..16", valve.rangeString);
                    valve.Value = "16";
                    Assert.False(valve.invalidFlag);
                    CKernel.manager.deleteVirtualTreeNode(folder);
                });
                connection.Dispose();
            }
        }
    }
}
