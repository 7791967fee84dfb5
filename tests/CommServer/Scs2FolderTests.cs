using System;
using System.IO;
using System.Linq;
using IXRIRIO.CoreSCS;
using Xunit;

namespace IXRIRIO.Tests.CommServer
{
    /// <summary>SCS2's own output folder holds the SCMs the device modules name.</summary>
    public class Scs2FolderTests
    {
        /// <summary>Runs in an AppDomain whose base is SCS2's output folder, as SCS2.exe does.</summary>
        public class CScs2Domain : MarshalByRefObject
        {
            public string loadScm(string a_strTypeName)
            {
                CCoreClientConnection connection = (CCoreClientConnection)new CCoreSCS().createNewClientConnection();
                connection.setScmTypeName(a_strTypeName);
                string strAssembly = a_strTypeName.Split(',')[1].Trim();
                return connection.moduleName + "|" + Path.GetDirectoryName(AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == strAssembly).Location);
            }
        }

        [Fact]
        public void serverCoreLoadsTheModulesSCMFromSCS2sFolder()
        {
            string strTestDir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            string strConfiguration = Path.GetFileName(Path.GetDirectoryName(strTestDir));
            string strScs2Dir = Path.GetFullPath(Path.Combine(strTestDir, "..", "..", "..", "..", "025_IXRIRIO", "bin", "SCS2", strConfiguration, "net48"));
            Assert.True(File.Exists(Path.Combine(strScs2Dir, "SCS2.exe")), strScs2Dir);
            AppDomain domain = AppDomain.CreateDomain("SCS2", null, new AppDomainSetup { ApplicationBase = strScs2Dir });
            // a copy of this assembly: Mono shares an image's resolved references between domains, so this one would
            // bring the SSPSCM2 that another test already loaded from the test folder
            string strCopy = Path.Combine(Path.GetTempPath(), "scs2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strCopy);
            File.Copy(typeof(CScs2Domain).Assembly.Location, Path.Combine(strCopy, "IXRIRIO.Tests.dll"));
            try
            {
                CScs2Domain scs2 = (CScs2Domain)domain.CreateInstanceFromAndUnwrap(Path.Combine(strCopy, "IXRIRIO.Tests.dll"), typeof(CScs2Domain).FullName);
                string[] result = scs2.loadScm("IXRIRIO.SSPSCM2.CSSPSCM2, SSPSCM2").Split('|');
                Assert.False(string.IsNullOrEmpty(result[0]));
                Assert.Equal(strScs2Dir, result[1]);
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(strCopy, true);
            }
        }
    }
}
