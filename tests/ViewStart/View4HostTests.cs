using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.SbcSCS;
using IXRIRIO.SSP;
using IXRIRIO.Tests.CommServer;
using IXRIRIO.Tests.HostCommunication;
using IXRIRIO.TroFileManager;
using IXRIRIO.View4;
using Xunit;

namespace IXRIRIO.Tests.ViewStart
{
	/// <summary>
	/// What View4's start (CProgramm) joins to the kernel: the command line, the conversion to a connected device's
	/// version and the question for a file of a version the module lacks. The connect and the load run in
	/// the View4 that ViewStartTests starts in its AppDomain (a further AppDomain makes Mono's runs of the other
	/// AppDomain and SCS2 tests fail more often).
	/// </summary>
	[Collection("HostModel")]
	public class View4HostTests
	{
		/// <summary>The user, who answers each question with Yes.</summary>
		private class CUser : IMessageBoxProvider
		{
			public string lastText;

			public ProviderMessageBoxResultEx Show(string a_strText, string a_strDescText, string a_strCaption, ProviderMessageBoxButtons a_buttons, ProviderMessageBoxIcon a_icon, ProviderMessageBoxDefaultButton a_defaultButton)
			{
				lastText = a_strText;
				return ProviderMessageBoxResultEx.Yes;
			}
		}

		[Fact]
		public void aBadVersionOnTheCommandLineLeavesItUnset()
		{
			string strModuleKey;
			int nVersionNr;
			CProgramm.parseCommandLine(new[] { "/db", "Trovis5007:two" }, out strModuleKey, out nVersionNr);
			Assert.Equal("Trovis5007", strModuleKey);
			Assert.Equal(-1, nVersionNr);
		}

		/// <summary>For the connect, in the tests' own AppDomain: an SCS2 server with a device of version 2.50 on "COM78".</summary>
		internal static CTCPServer startServerWithADeviceOfVersion2(out int a_nPort)
		{
			CTCPServer server = ServerTests.startServer(out a_nPort);
			server.rwPassword = server.readOnlyPassword = null;
			CSSPDevice device = new CSSPDevice();
			device.values["28;9"] = "250";
			device.values["32;1"] = "0100";	// the device error as the module decodes it (POSTREAD: SyneMex PostReadSSPTypeA): type 1, byte 0
			CSSPDevice.attach("COM78", device);
			return server;
		}

		/// <summary>In the started View4 (ViewStartTests): a device of version 2 answers the connect.</summary>
		internal static string connectToADeviceOfVersion2()
		{
			object nPort = AppDomain.CurrentDomain.GetData("port");
			CProgramm.applicationControlManager.invokeObject = new CHost.CInvoker();
			// the test's server in place of the module's SCS2 address, in each version's protocol
			Action useTheTestServer = () =>
			{
				CBaseSdcTable protocol = CProgramm.database.currentMainTable.sdcProtocolTables[0];
				protocol.communicationParameters["Server"] = "127.0.0.1:" + nPort;
				protocol.communicationParameters["Connection"] = "COM78";
			};
			useTheTestServer();
			CProgramm.applicationControlManager.versionChangedEvent += (s, e) => useTheTestServer();
			CProgramm.database.currentMainTable.sdcCurrentProtocolIndex = 0;
			int nConnected = 0;
			CProgramm.applicationControlManager.beginConnectToDevice(Guid.NewGuid(), (bSuccess, bConverted, bByUser, bByOther, tag) => nConnected += bSuccess ? 1 : 100, true, null);
			for (DateTime end = DateTime.Now.AddSeconds(20); nConnected < 2 && DateTime.Now < end; Thread.Sleep(10))
				CProgramm.applicationControlManager.invokeObject.pumpInvokes();
			return "version " + CProgramm.database.versionTable.currentVersionNr + ", connected " + nConnected + " times, "
				+ (CProgramm.applicationControlManager.communicationManager.isDeviceConnectionOpen ? "open" : "closed");
		}

		/// <summary>In the started View4 (ViewStartTests): a file of version 3 is loaded.</summary>
		internal static string loadAFileOfVersion3()
		{
			CUser user = new CUser();
			CProgramm.database.messageBoxProvider = user;
			IDictionary<int, IBaseParameter> parameters = CProgramm.database.currentParameterTable.parameters;
			string strFile = Path.GetTempFileName();
			parameters[2].Value = "3300";
			CProgramm.applicationControlManager.saveFileAs(strFile, (IBaseDirectoryTreeNode)CProgramm.database.currentTreeTable.rootNode);
			CTroFile file = new CTroFile();
			file.readFromFile(strFile);
			file.headerData.version = "3";
			file.writeToFile(strFile + ".tro");
			parameters[2].Value = "2000";
			bool bLoaded = CProgramm.applicationControlManager.loadFile(strFile + ".tro");
			return (bLoaded ? "loaded, " : "refused, ") + parameters[2].Value + ", " + user.lastText;
		}
	}
}
