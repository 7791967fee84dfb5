/*
 * Reads a test-control XML through CTurboDataSet and turns it into the list of test XML paths to
 * run. The "Testconfiguration" table names each test and how often it runs, and the "Testfiles"
 * table maps test names to file paths. deliverTestXMLPaths joins the two tables by name and
 * resolves each path. It repeats each existing file by its run count and records missing files or
 * unmatched tests as German messages in ListOfFailedXMLPaths. TestCountInTestControl is set as a
 * side effect of that call.
 */
using IXRIRIO.TurboDataSet;
using System;
using System.IO;
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOn
{
    class CLoadDatafromTestControlXML
    {
        string m_strCurrentDir;

        public string TestControlXML { get; private set; }

        /// <summary>
        /// Stays null until the first failure message is added, so a null value means no message
        /// was recorded.
        /// </summary>
        public List<string> ListOfFailedXMLPaths { get; private set; }

        List<string> TestXMLs = new List<string>();

        public int TestCountInTestControl { get; set; }

        public CLoadDatafromTestControlXML(string a_TestControlXML, string a_strCurrentDir)
        {
            m_strCurrentDir = a_strCurrentDir;
            TestControlXML = a_TestControlXML;
        }

        public string[] deliverTestXMLPaths()
        {
            CTurboDataSet turboDataset = new CTurboDataSet();
            turboDataset.readXml(TestControlXML);
            CTurboDataTable turboDataTable = turboDataset.getTable("Testconfiguration");
            CTurboDataTable turboDataTable2 = turboDataset.getTable("Testfiles");
            // Counts configuration rows, including tests whose file later turns out missing, so it
            // can differ from the number of distinct paths returned.
            TestCountInTestControl = turboDataTable.getRowCount();
            
            for (int i = 0; i < turboDataTable.rowCount; i++)
            {
                string[] testConfigurationRow = turboDataTable.getRow(i);
                for (int j = 0; j < turboDataTable2.rowCount; j++)
                {
                    string[] testFilesRow = turboDataTable2.getRow(j);
                    int indexOfTestColumn = turboDataTable.indexOfColumn("Test");
                    int indexOfTestNameColumn = turboDataTable2.indexOfColumn("TestName");
                    int indexOfFilePathColumn = turboDataTable2.indexOfColumn("FilePath");
                    if (testConfigurationRow[indexOfTestColumn] == testFilesRow[indexOfTestNameColumn])
                    {
                        string filePath;

                        // A path without a colon is taken as relative and joined to the current
                        // directory with a backslash; e.g. tests\a.xml with current dir C:\run
                        // gives C:\run\tests\a.xml. Any colon, as in a drive letter, keeps the
                        // path as written.
                        if (!(testFilesRow[indexOfFilePathColumn].Contains(":")))
                        {
                            filePath = m_strCurrentDir + "\\" + testFilesRow[indexOfFilePathColumn];
                        }
                        else
                        {
                            filePath = (testFilesRow[indexOfFilePathColumn]);
                        }

                        if (File.Exists(filePath))
                        {
                            // The path is added once per run given in "Anzahl Durchfuehrung": a
                            // count of 3 adds the same path three times, while 0 or a negative
                            // count adds none.
                            for (int k = 0; k < Convert.ToInt32(testConfigurationRow[turboDataTable.indexOfColumn("Anzahl Durchfuehrung")]); k++)
                            {                                
                                TestXMLs.Add(filePath);
                            }

                            // Stops at the first matching Testfiles row, so later rows with the
                            // same TestName are never looked at.
                            break;
                        }
                        else
                        {
                            if (ListOfFailedXMLPaths == null)
                            {
                                ListOfFailedXMLPaths = new List<string>();
                            }
                            ListOfFailedXMLPaths.Add("Die Datei " + testFilesRow[turboDataTable2.indexOfColumn("FilePath")] + " konnte nicht gefunden werden" + Environment.NewLine);
                            break;
                        }
                    }
                    else if (j == turboDataTable2.rowCount - 1)
                    {
                        // Reached only when the last Testfiles row does not match, which means no
                        // row matched this test, so the test name goes into the message instead of
                        // a path. An empty Testfiles table produces no message at all.
                        if (ListOfFailedXMLPaths == null)
                        {
                            ListOfFailedXMLPaths = new List<string>();
                        }
                        ListOfFailedXMLPaths.Add("Die Datei " + testConfigurationRow[indexOfTestColumn] + " konnte nicht gefunden werden" + Environment.NewLine);                        
                    }
                }

            }
            return TestXMLs.ToArray();            
        }
    }
}
