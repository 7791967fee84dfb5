/*
 * Base for log files: it holds test counters and the log text, and safeLogFile passes its
 * arguments straight to the subclass's safeLogFileinternal to write them.
 */
namespace IXRIRIO.View4.AutoTestAddOn
{
    abstract class CLogFileBase
    {
        protected abstract void safeLogFileinternal(string a_DirectoryPath, bool a_newFolder);

        public int TestCount { get; set; }

        public int failedTests { get; set; }

        public int failedXMLs { get; set; }

        public string LogfileText { get; set; }

        public string AufrufendeDatei { get; set; }

        public void safeLogFile(string a_DirectoryPath, bool a_newFolder)
        {
            safeLogFileinternal(a_DirectoryPath,a_newFolder);
        }
    }
}
