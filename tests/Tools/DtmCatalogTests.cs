using Microsoft.Win32;
using SIT_DTM;
using Xunit;

namespace IXRIRIO.Tests.Tools
{
    public class DtmCatalogTests
    {
        // 011: after the DTM package is installed or uninstalled, the FDT catalogue flag in
        // HKLM changes (a new GUID each time) and the comment tells which step ran for which module.
        [Fact]
        public void installAndUninstallFlagTheDtmCatalogue()
        {
            CDTM dtm = new CDTM() { name = "Demo DTM" };
            dtm.install();
            string strFirstFlag;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\FDT\DTMCatalogUpdates"))
            {
                Assert.Equal("Install:Demo DTM", key.GetValue("ModificationComment"));
                strFirstFlag = (string)key.GetValue("ModificationFlag");
            }
            dtm.uninstall();
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\FDT\DTMCatalogUpdates"))
            {
                Assert.Equal("Uninstall:Demo DTM", key.GetValue("ModificationComment"));
                Assert.NotEqual(strFirstFlag, key.GetValue("ModificationFlag"));
                Assert.Matches("^\\{[0-9a-f-]{36}\\}$", (string)key.GetValue("ModificationFlag"));
            }
        }
    }
}
