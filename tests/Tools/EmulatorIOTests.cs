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
        // 008: the add-on's connection learns a server's IOs, reads its outputs and writes its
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

        // What the host does with a parameter as 008's addConnection (WPF) creates it from an in/out
        // pair: the input's range (0..16, not the output's 0..10), and 008's C format "%0.<decimals>lf" as the shown
        // decimals and the step (value 4 in "%0.1lf" shows "4.0", step 0.1).
        [Fact]
        public void hostShowsAnIOParameterInTheAddOnsRangeAndFormat()
        {
            using (CEmulatorIOServer server = new CEmulatorIOServer(0))
            {
                server.addDevice(0, "Tank",
                    new CEmulatorIO() { name = "Valve", isInput = false, max = 10 },
                    new CEmulatorIO() { name = "Valve", isInput = true, max = 16 });
                CDeviceCommunication connection = new CDeviceCommunication(new IPEndPoint(IPAddress.Loopback, server.port), new CDirectExecuteInvokeWrapper(), 1000, true);
                connection.sendReceive(0, true, null);
                IIOInfo input = connection.IOs.Single(io => io.isInput);
                CKernel.run(() =>
                {
                    ITV4DirectoryTreeNode folder = CKernel.manager.createVirtualDirectory((IBaseDirectoryTreeNode)CKernel.database.currentTreeTable.rootNode, new CUserDirectoryType());
                    IBaseValueParameter valve = (IBaseValueParameter)CKernel.manager.createVirtualValueParameter(input.name, folder, TTreeItemFlags.has_communicationItem | TTreeItemFlags.parameter_input | TTreeItemFlags.parameter_output,
                        "", "", "%0." + input.decimalPlaces + "lf", input.unit, input.min, input.max, input.min, "127.0.0.1:" + server.port).treeItemParameter;
                    Assert.Equal("0..16", valve.rangeString);
                    valve.Value = "4";
                    Assert.Equal("4.0", valve.getProcessed());
                    Assert.Equal(0.1, valve.stepWidth, 10);
                    CKernel.manager.deleteVirtualTreeNode(folder);
                });
                connection.Dispose();
            }
        }
    }
}
