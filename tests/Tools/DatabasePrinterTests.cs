using IXRIRIO.CoreObjects;
using IXRIRIO.PrUtils;
using IXRIRIO.TV4ModuleDatabase;
using Xunit;

namespace IXRIRIO.Tests.Tools
{
    [Collection("HostModel")]
    public class DatabasePrinterTests
    {
        // 034: the table of contents numbers each heading by its level ("2.1.") and, once the
        // cover and contents pages are known, moves every entry's page number past them.
        [Fact]
        public void contentsNumberHeadingsByLevelAndShiftPagesPastTheFrontPages()
        {
            CContentItemList contents = new CContentItemList();
            Assert.Equal("", contents.AddItem("Root", 0, 1));
            Assert.Equal("1. Inputs", contents.AddItem("Inputs", 1, 1));
            Assert.Equal("2. Outputs", contents.AddItem("Outputs", 1, 2));
            Assert.Equal("2.1. Relay", contents.AddItem("Relay", 2, 2));
            Assert.Equal("2.2. Analog", contents.AddItem("Analog", 2, 3));
            Assert.Equal("3. Service", contents.AddItem("Service", 1, 4));
            Assert.Equal("3.1. Counters", contents.AddItem("Counters", 2, 4));

            contents.AddPageOffset(2);
            Assert.Equal(new[] { 3, 4, 4, 5, 6, 6 }, contents.List.ConvertAll(i => i.PageNo).ToArray());
        }

        // 055 for 034: the module's _LEVEL table fills the database's level table in its language; the
        // printer's footer shows the name of the database's user level from it (GetCurrentLevel, which
        // stops on a level the table lacks; CTV4DatabasePrinter itself does not load under Mono).
        [Fact]
        public void moduleLevelTableNamesTheUserLevelsTheModuleUses()
        {
            IBaseLevelTable levels = ((IBaseDatabase)new CModuleDatabase("Trovis5000\\Trovis5007", "deu")).currentLevelTable;
            Assert.Equal(new[] { 0, 1 }, levels.ids);
            Assert.Equal(new[] { "Bediener", "Service" }, levels.names);
        }
    }
}
