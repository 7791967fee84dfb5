using System;
using System.IO;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace IXRIRIO.Tests.DataLayer
{
    public class TurboDataSetTests
    {
        [Fact]
        public void datasetWithSeveralTablesReadsBackFromXml()
        {
            CTurboDataSet ds = new CTurboDataSet();
            CTurboDataTable main = new CTurboDataTable("_MAIN");
            main.addColumn("ID");
            main.addRow("1");
            // Row 0 was added before this column, so it reads back with "" for Name.
            main.addColumn("Name");
            // The value holds characters XML must escape and a CRLF; the third value has no column
            // and is dropped.
            main.addRow("2", "two <&> \"x\"\r\nline", "dropped");
            ds.addTable(main);
            CTurboDataTable empty = new CTurboDataTable("_EMPTY");
            empty.addColumn("A");
            // A value of blanks only comes back as written, not trimmed, and an empty value stays
            // empty.
            empty.addRow("  ");
            empty.addRow("");
            ds.addTable(empty);
            string path = Path.GetTempFileName();
            ds.saveXml(path);

            CTurboDataSet back = new CTurboDataSet();
            back.readXml(path, false);
            File.Delete(path);
            Assert.Equal(2, back.tableCount);
            CTurboDataTable t = back.getTable("_MAIN");
            Assert.Equal(new[] { "ID", "Name" }, t.columns);
            Assert.Equal(new[] { "1", "" }, t.getRow(0));
            Assert.Equal("two <&> \"x\"\r\nline", t.getItem("Name", 1));
            Assert.Equal("2", t.getItem(0, 1));
            Assert.Equal(1, t.findRowIndex("ID", "2"));
            // A table is also found by its index, here the second table added.
            Assert.Equal(new[] { "  ", "" }, new[] { back.getTable(1).getItem("A", 0), back.getTable(1).getItem("A", 1) });
        }

        [Fact]
        public void missingTableOrColumnIsReported()
        {
            CTurboDataSet ds = new CTurboDataSet();
            CTurboDataTable t = new CTurboDataTable("T");
            t.addColumn("ID");
            t.addRow("1");
            ds.addTable(t);
            Assert.Null(ds.getTable("X"));
            Assert.False(t.containsColumn("Name"));
            // A missing column throws IOException here, while findRowIndex below answers -1 for a
            // missing value.
            Assert.Throws<IOException>(() => t.indexOfColumn("Name"));
            Assert.Equal(-1, t.findRowIndex(0, "2"));
            Assert.Throws<IOException>(() => t.getItem("Name", 0));
        }

        [Fact]
        public void sortOrdersNumbersByValueAndTextByCharacters()
        {
            CTurboDataTable t = new CTurboDataTable("T");
            t.addColumn("SortID");
            t.addColumn("Name");
            t.addRow("10", "b");
            t.addRow("9", "a");
            t.addRow("-1", "c");
            // "10" sorts after "9", so numeric texts are compared by value.
            t.sort("SortID");
            Assert.Equal(new[] { "-1", "9", "10" }, new[] { t.getItem(0, 0), t.getItem(0, 1), t.getItem(0, 2) });
            // Sorting by column index compares the names character by character.
            t.sort(1);
            Assert.Equal(new[] { "a", "b", "c" }, new[] { t.getItem(1, 0), t.getItem(1, 1), t.getItem(1, 2) });
        }
    }
}
