using System.IO;

namespace IXRIRIO.View4.AutoTestAddOn
{
    /// <summary>
    /// The log of the tests one control file started: &lt;control file name&gt;.txt, or
    /// Direkt_aufgerufeneXMLs.txt for test files chosen directly. The report e-mails attach it.
    /// </summary>
    class CTestRunLogFile : CLogFileBase
    {
        internal const string DIRECT_TESTS = "Gewählte XML Dateien";

        protected override void safeLogFileinternal(string a_DirectoryPath, bool a_newFolder)
        {
            string strName;
            if (AufrufendeDatei == DIRECT_TESTS)
            {
                strName = "Direkt_aufgerufeneXMLs.txt";
            }
            else
            {
                // the same name the e-mails attach: the part before the extension
                string[] parts = AufrufendeDatei.Split(new string[] { ".", @"\" }, System.StringSplitOptions.None);
                strName = parts[parts.Length - 2] + ".txt";
            }
            File.WriteAllText(Path.Combine(a_DirectoryPath, strName), LogfileText);
        }
    }
}
