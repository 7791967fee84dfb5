/*
 * Checks that SCS2's server core, running in an AppDomain based on SCS2's output folder, loads a
 * device module from that folder. The test builds the folder path from its own output path and
 * creates the domain. It then makes a CScs2Domain inside that domain and asks it to load the
 * SSPSCM2 module, getting back the module name and the folder the assembly came from.
 */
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
            /// <summary>
            /// Runs inside the SCS2 domain. It sets the type name, finds the loaded assembly whose
            /// name follows the comma in "Type, Assembly", and returns the module name and that
            /// assembly's folder joined by '|'. First throws if that assembly is not loaded.
            /// </summary>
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
            // The parent of the test output folder names the configuration; for example, a base of
            // .../Debug/net48 gives "Debug".
            string strConfiguration = Path.GetFileName(Path.GetDirectoryName(strTestDir));
            string strScs2Dir = Path.GetFullPath(Path.Combine(strTestDir, "..", "..", "..", "..", "025_IXRIRIO", "bin", "SCS2", strConfiguration, "net48"));
            Assert.True(File.Exists(Path.Combine(strScs2Dir, "SCS2.exe")), strScs2Dir);
            // Mono shares an assembly file's image between domains: the domain gets its own copy of this one, alone in a folder.
            string strCopy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), Path.GetFileName(typeof(CScs2Domain).Assembly.Location));
            Directory.CreateDirectory(Path.GetDirectoryName(strCopy));
            File.Copy(typeof(CScs2Domain).Assembly.Location, strCopy);
            // ApplicationBase makes the new domain probe SCS2's folder for assemblies.
            AppDomain domain = AppDomain.CreateDomain("SCS2", null, new AppDomainSetup { ApplicationBase = strScs2Dir });
            try
            {
                CScs2Domain scs2 = (CScs2Domain)domain.CreateInstanceFromAndUnwrap(strCopy, typeof(CScs2Domain).FullName);
                string[] result = scs2.loadScm("IXRIRIO.SSPSCM2.CSSPSCM2, SSPSCM2").Split('|');
                Assert.False(string.IsNullOrEmpty(result[0]));
                Assert.Equal(strScs2Dir, result[1]);
            }
            finally
            {
                // The domain is unloaded before the copy is deleted, because the copy is loaded in
                // it.
                AppDomain.Unload(domain);
                Directory.Delete(Path.GetDirectoryName(strCopy), true);
            }
        }
    }
}
