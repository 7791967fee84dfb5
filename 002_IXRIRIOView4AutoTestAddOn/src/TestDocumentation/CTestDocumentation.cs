/*
 * Writes a test tree into a new Word file with the Open XML SDK. CreateTestDocumentation creates
 * the package at the path given to the constructor and gives it a main part with an empty body.
 * addTest then walks the tree depth-first and appends paragraphs in reading order: heading, status
 * line, text lines, then each child's block with its level one higher. The document is saved
 * before the using block closes the package.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using IXRIRIO.View4.AutoTestAddOn.Funktionstest;

namespace IXRIRIO.View4.AutoTestAddOn.TestDocumentation
{
    /// <summary>
    /// The report of a test run as a Word document: a heading per test file or control file (its
    /// depth gives the heading level), its result and its error or success text.
    /// </summary>
    public class CTestDocumentation
    {
        private readonly string m_strPath;

        public CTestDocumentation(string a_strDocxPath)
        {
            m_strPath = a_strDocxPath;
        }

        /// <summary>a_nStartLevel: the depth of a_root in the document (0: the run itself).</summary>
        public void CreateTestDocumentation(CFunctionTestXML a_root, int a_nStartLevel)
        {
            using (WordprocessingDocument document = WordprocessingDocument.Create(m_strPath, WordprocessingDocumentType.Document))
            {
                MainDocumentPart mainPart = document.AddMainDocumentPart();
                Body body = new Body();
                mainPart.Document = new Document(body);
                addTest(body, a_root, a_nStartLevel);
                mainPart.Document.Save();
            }
        }

        private static void addTest(Body a_body, CFunctionTestXML a_test, int a_nLevel)
        {
            // Heading size is in half-points and shrinks by 2 per level down to a floor: level 0
            // gives 28 (14 pt), level 2 gives 24 (12 pt), and level 4 or deeper gives 20 (10 pt),
            // the same as body text.
            a_body.AppendChild(paragraph(a_test.name, true, 28 - 2 * System.Math.Min(a_nLevel, 4)));
            a_body.AppendChild(paragraph(a_test.status.ToString(), false, 20));
            // A successful test shows its success text; any other status shows its description.
            string strText = a_test.status == CFunctionTestXML.MyTestStatus.Success ? a_test.TestResultOnSuccess : a_test.description;
            // A null text yields no paragraphs, and blank lines are dropped. Splitting on '\n' and
            // trimming '\r' turns "a\r\nb" into two paragraphs.
            foreach (string strLine in (strText ?? "").Split('\n'))
            {
                if (strLine.Trim().Length > 0)
                {
                    a_body.AppendChild(paragraph(strLine.TrimEnd('\r'), false, 20));
                }
            }
            foreach (CFunctionTestXML child in a_test.Children)
            {
                addTest(a_body, child, a_nLevel + 1);
            }
        }

        private static Paragraph paragraph(string a_strText, bool a_bBold, int a_nHalfPoints)
        {
            RunProperties properties = new RunProperties(new FontSize { Val = a_nHalfPoints.ToString() });
            if (a_bBold)
            {
                properties.AppendChild(new Bold());
            }
            // Preserve keeps leading and trailing spaces, which Word would otherwise collapse.
            return new Paragraph(new Run(properties, new Text(a_strText ?? "") { Space = SpaceProcessingModeValues.Preserve }));
        }
    }
}
