using System.IO;
using IXRIRIO.Tests.HostModel;
using IXRIRIO.TV4Interfaces;
using Xunit;
using static IXRIRIO.Tests.HostCommunication.CHost;

namespace IXRIRIO.Tests.HostCommunication
{
	/// <summary>A write and a read once over the memory pen's file, the module's memory module protocol.</summary>
	[Collection("HostCommunication")]
	public class MemoryPenRunTests
	{
		[Fact]
		public void writeAndReadBackThroughTheMemoryPenFile()
		{
			string strFile = Path.GetTempFileName();
			File.WriteAllBytes(strFile, new byte[2048]);
			run(() =>
			{
				protocol(1).communicationParameters["Filename"] = strFile;
				protocol(1).communicationParameters["FillWithZero"] = "true";	// a new pen: its CRC blocks are written whole
				CKernel.database.currentMainTable.sdcCurrentProtocolIndex = 1;
				edit(2, "3100");
				edit(7, "TANK 3");
				IXRIRIO.CoreObjects.IBaseTreeNode[] nodes = new[] { node(1), node(8) };
				Assert.True(call(cb => manager.beginWriteTreeNodes(nodes, true, false, false, false, cb, true, null)), lastError);
				edit(2, "2000");
				edit(7, "X");
				Assert.True(call(cb => manager.beginReadTreeNodes(nodes, true, false, false, false, cb, null)));
				Assert.Equal(new[] { "3100", "TANK 3" }, new[] { parameter(2).Value, parameter(7).Value });
				Assert.Equal(TParameterDataSource.memoryModuleDataSource, ((ITV4Parameter)parameter(2)).parameterSource);
			});
		}

		/// <summary>A complete write onto a blank pen (a new file), then a complete read of it.</summary>
		[Fact]
		public void completeWriteAndReadOfABlankPen()
		{
			string strFile = Path.GetTempFileName();
			File.WriteAllBytes(strFile, new byte[2048]);
			run(() =>
			{
				protocol(1).communicationParameters["Filename"] = strFile;
				CKernel.database.currentMainTable.sdcCurrentProtocolIndex = 1;
				edit(2, "3200");
				Assert.True(call(cb => manager.beginWriteCompleteDevice(cb, null, false)), lastError);
				edit(2, "2000");
				Assert.True(call(cb => manager.beginReadCompleteDevice(cb, null)), lastError);
				Assert.Equal("3200", parameter(2).Value);
			});
		}
	}
}
