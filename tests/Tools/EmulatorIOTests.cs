using System.Linq;
using System.Net;
using IXRIRIO.EmulatorIOCommunication;
using IXRIRIO.EmulatorIOServer;
using IXRIRIO.PureBaseTools;
using Xunit;

namespace IXRIRIO.Tests.Tools
{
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
    }
}
