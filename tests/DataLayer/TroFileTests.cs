using System;
using System.IO;
using System.Text;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace IXRIRIO.Tests.DataLayer
{
    public class TroFileTests
    {
        [Fact]
        public void parameterFileReadsBackIntoTheSameValues()
        {
            // The extra ticks make the round trip keep the time to the tick, not rounded to whole
            // seconds.
            DateTime created = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Local).AddTicks(1234);
            // The line break in the remark has to survive the file as written.
            CTroProjectData project = new CTroProjectData("Plant", "Hall 2", "me", "more\ntext", created, created.AddDays(1)) { consistentDataSet = true };
            CTroParameterData parameters = new CTroParameterData();
            parameters.add(new CTroParameter { troItem = "4711", Value = "12.5", state = 6 });
            // An empty value must read back as "", not null or a missing row.
            parameters.add(new CTroParameter { troItem = "4712", Value = "", state = 0 });
            CTroFile file = new CTroFile(project, new CTroHeaderData("T5573", "210", 330, false, "TROVIS-VIEW 4"), parameters);
            CTurboDataTable extra = new CTurboDataTable("EmulatorIOCommunication");
            extra.addColumn("Value");
            extra.addRow("x");
            // The data set of the file gets a table beyond the project, header and parameter data,
            // as a device module's form adds one.
            file.dataSet.addTable(extra);
            string path = Path.GetTempFileName();
            file.writeToFile(path);

            CTroFile back = new CTroFile();
            back.readFromFile(path);
            File.Delete(path);
            Assert.Equal(new object[] { "T5573", "210", 330, false, "TROVIS-VIEW 4" },
                new object[] { back.headerData.database, back.headerData.version, back.headerData.fileVersion, back.headerData.readOnly, back.headerData.generator });
            Assert.Equal(new object[] { "Plant", "Hall 2", "me", "more\ntext", created, created.AddDays(1), true },
                new object[] { back.projectData.project, back.projectData.where, back.projectData.who, back.projectData.more, back.projectData.creationTime, back.projectData.lastModifiedTime, back.projectData.consistentDataSet });
            Assert.Equal(2, back.parameterData.count);
            Assert.Equal(new object[] { "4711", "12.5", 6 }, new object[] { back.parameterData.getAt(0).troItem, back.parameterData.getAt(0).Value, back.parameterData.getAt(0).state });
            Assert.Equal("", back.parameterData.getAt(1).Value);
            // Only the added table is in dataSet after reading; project, header and parameters are
            // read into their own objects.
            Assert.Equal(1, back.dataSet.tableCount);
            Assert.Equal("x", back.dataSet.getTable("EmulatorIOCommunication").getItem("Value", 0));
        }

        [Fact]
        public void streamWithoutParameterTablesIsRejected()
        {
            CTroFile file = new CTroFile();
            file.headerData.database = "keep";
            MemoryStream stream = new MemoryStream();
            new CTurboDataSet().saveXml(stream);
            // An empty data set has no parameter tables, so the read throws.
            Assert.Throws<InvalidDataException>(() => file.readTrovisView3Stream(new MemoryStream(stream.ToArray())));
            // The header is still the one set above, so nothing is assigned before the check
            // fails.
            Assert.Equal("keep", file.headerData.database);
        }
    }
}
