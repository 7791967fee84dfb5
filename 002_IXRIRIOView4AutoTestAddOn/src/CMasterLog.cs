/*
 * Builds and writes a master log that summarizes several test-run logs. completeMasterLog appends
 * a block per run, adds up the failure counters and appends the list of defective XML files. It
 * then prepends an overall summary, so the finished text reads top-down as totals, per-run blocks,
 * then the defect list. safeLogFileinternal writes that text to MasterLog.txt and clears it, so
 * completeMasterLog has to run before saving.
 */
using System.Collections.Generic;
using System.IO;

namespace IXRIRIO.View4.AutoTestAddOn
{
    class CMasterLog : CLogFileBase
    {
        /// <summary>
        /// Entries added through defectTestXMLFiles go into this same list and are printed by
        /// completeMasterLog.
        /// </summary>
        private List<string> m_defectTestXMLFiles = new List<string>();

        public IList<string> defectTestXMLFiles
        { get { return m_defectTestXMLFiles; } }


        public void completeMasterLog(List<CTestRunLogFile> a_TestRunLogs)
        {
            foreach (CTestRunLogFile testRunLog in a_TestRunLogs)
            {
              
                // Each block opens with a line of 121 dashes, since i runs from 0 to 120
                // inclusive.
                for (int i = 0; i <= 120; i++)
                {
                    LogfileText += "-";
                }

                LogfileText += System.Environment.NewLine + testRunLog.AufrufendeDatei + ":" + System.Environment.NewLine;

                LogfileText += "TestAnzahl Gesamt: " + System.Convert.ToString(testRunLog.TestCount) + System.Environment.NewLine;
                // Runs whose XML failed are never started, so started = TestCount - failedXMLs,
                // and succeeded also subtracts failedTests; e.g. 10 tests, 2 XML failures and 3
                // failed tests give 8 started and 5 successful.
                LogfileText += "Tests gestartet: " + System.Convert.ToString(testRunLog.TestCount-testRunLog.failedXMLs) + System.Environment.NewLine;
                LogfileText += "Tests nicht erfolgreich: " + System.Convert.ToString(testRunLog.failedTests) + System.Environment.NewLine;
                LogfileText += "Tests erfolgreich: " + System.Convert.ToString(testRunLog.TestCount - testRunLog.failedXMLs - testRunLog.failedTests) + System.Environment.NewLine;
                LogfileText += "Tests nicht gestartet (XML-Fehler): " + System.Convert.ToString(testRunLog.failedXMLs) + System.Environment.NewLine;

                LogfileText += System.Environment.NewLine + System.Environment.NewLine;
                // Only the failure counters are summed here, not TestCount, so the totals below
                // use whatever TestCount the master log already holds. The sums add onto any
                // existing values.
                failedTests += testRunLog.failedTests;
                failedXMLs += testRunLog.failedXMLs;     
            }

            for (int i = 0; i <= 120; i++)
            {
                LogfileText += "-";
            }

            if (m_defectTestXMLFiles.Count > 0)
            {
                LogfileText += System.Environment.NewLine + "Fehlerhafte XML-Dateien:" + System.Environment.NewLine;

                for (int i = 0; i <= 120; i++)
                {
                    LogfileText += "-";
                }
                LogfileText += System.Environment.NewLine;

                foreach (string defectXML in m_defectTestXMLFiles)
                {
                    LogfileText += defectXML + System.Environment.NewLine + System.Environment.NewLine;
                }

                // With defects present, a newline and 121 dashes go in front of the whole text,
                // not only the defect list, framing the per-run part from above.
                LogfileText = System.Environment.NewLine + LogfileText;

                for (int i = 0; i <= 120; i++)
                {
                    LogfileText = "-" + LogfileText;
                }                
            }



                LogfileText = System.Environment.NewLine+ System.Environment.NewLine +LogfileText;
            
            // The summary lines are prepended in reverse, so the finished text starts with
            // "Gesamtübersicht", followed by the total, started, failed, successful and
            // not-started counts in that order.
            LogfileText = "Tests nicht gestartet (XML-Fehler): " + System.Convert.ToString(failedXMLs) + System.Environment.NewLine + LogfileText;
            LogfileText = "Tests erfolgreich: " + System.Convert.ToString(TestCount - failedXMLs - failedTests) + System.Environment.NewLine + LogfileText;
            LogfileText = "Tests nicht erfolgreich: " + System.Convert.ToString(failedTests) + System.Environment.NewLine + LogfileText;
            LogfileText = "Tests gestartet: " + System.Convert.ToString(TestCount - failedXMLs) + System.Environment.NewLine + LogfileText;
            LogfileText = "TestAnzahl Gesamt: " + System.Convert.ToString(TestCount) + System.Environment.NewLine + LogfileText;
            LogfileText = "Gesamtübersicht: " + System.Environment.NewLine + LogfileText;


        }

        protected override void safeLogFileinternal(string a_DirectoryPath, bool a_newFolder)
        {
            // File.CreateText overwrites an existing MasterLog.txt. The text is cleared after
            // writing so that a later completeMasterLog starts from empty text.
            StreamWriter sr = File.CreateText(Path.Combine(a_DirectoryPath,"MasterLog.txt"));
            sr.Write(LogfileText);
            sr.Close();
            LogfileText = "";
        }
    }
}
