using System;
using System.Linq;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SbcSCS;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.View4;
using Xunit;

namespace IXRIRIO.Tests.ViewStart
{
	[Collection("HostCommunication")]
	public class ViewStartTests
	{
		/// <summary>
		/// View4's start as App runs it, up to the main window: the command line names module and version,
		/// the installed module's database is set up (with the printer), the kernel started with its add-ons, and stopped again as the exit does.
		/// It runs in an AppDomain of its own, as the kernel is a singleton that the host model tests start too.
		/// Then the started View4 loads a file of version 3 and connects to a device of version 2 (View4HostTests). The connect loads the SSP SCM into the tests'
		/// domain, so this runs after the parallel tests, as Scs2FolderTests must load it first from SCS2's folder.
		/// </summary>
		[Fact]
		public void startLoadsTheModuleTheCommandLineNames()
		{
			AppDomain domain = AppDomain.CreateDomain("View4", null, AppDomain.CurrentDomain.SetupInformation);
			int nPort;
			CTCPServer server = View4HostTests.startServerWithADeviceOfVersion2(out nPort);
			domain.SetData("port", nPort);
			domain.DoCallBack(start);
			server.stopServer();
			Assert.Equal("Trovis5000\\Trovis5007 v2, 95, add-ons 0, edit, print, started", domain.GetData("result"));
			Assert.Equal("loaded, 3300, The file was saved with another version.", domain.GetData("loadAFileOfVersion3"));
			Assert.Equal("version 2, connected 2 times, open", domain.GetData("connectToADeviceOfVersion2"));
			AppDomain.Unload(domain);
		}

		private static void start()
		{
			string strModuleKey;
			int nVersionNr;
			CProgramm.parseCommandLine(new[] { "/script:a.py", "/db", "Trovis5007:2" }, out strModuleKey, out nVersionNr);
			CProgramm.createDatabase(CProgramm.getModuleFullKey(strModuleKey), "eng", new CDirectExecuteInvokeWrapper());
			CProgramm.start(nVersionNr);
			string strStarted = "";
			CProgramm.applicationControlManager.appStartedEvent += (s, e) => strStarted = "started";
			CProgramm.applicationControlManager.appStarted();
			AppDomain.CurrentDomain.SetData("result", CProgramm.database.moduleFullKey + " v" + CProgramm.database.versionTable.currentVersionNr + ", "
				+ CProgramm.database.currentParameterTable.parameters[10].Value + ", add-ons " + CProgramm.applicationControlManager.addOns.Count
				+ (CTV4ValueParameter.editDelegate != null && CProgramm.database.getAdditionalValue("MessageBoxProvider") is CView4MessageBoxProvider ? ", edit, " : ", ")
				+ (CProgramm.applicationControlManager.printDirectoryCallback != null ? "print, " : "") + strStarted);
			AppDomain.CurrentDomain.SetData("loadAFileOfVersion3", View4HostTests.loadAFileOfVersion3());
			CProgramm.applicationControlManager.setVersion(0);
			AppDomain.CurrentDomain.SetData("connectToADeviceOfVersion2", View4HostTests.connectToADeviceOfVersion2());
			CProgramm.exit();
		}
	}
}
