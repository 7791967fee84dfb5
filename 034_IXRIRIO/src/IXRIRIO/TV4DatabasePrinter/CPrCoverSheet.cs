/*
 * Lays out the printed cover sheet on pages of the fixed document's cover list. The caller sets
 * the device name, module and version properties, then calls FillCoverPages. That method writes a
 * title, a file section with creation and change times, a version section and, when project data
 * exist and customer data are switched on, a customer section. Labels come from the print data
 * object's Translate, and values start at one common horizontal position so they line up as a
 * second column. Long customer texts go through WriteLongTextBlock, which cuts them at punctuation
 * or spaces via FindPos, carries on across new cover pages and returns the page that later lines
 * must use.
 */
using System;
using IXRIRIO.PrUtils;
using IXRIRIO.TroFileManager;
using System.Windows;
using System.Globalization;

namespace IXRIRIO.TV4DatabasePrinter
{
    public class CPrCoverSheet
    {
        /// <summary>
        /// Horizontal position at which every value column starts, to the right of its translated
        /// label.
        /// </summary>
        private const double INFO_LEFT_MARGIN = 150.0;

        #region internal class variables

        private CTV4DatabasePrinter m_Parent;
        /// <summary>
        /// Source of translations, the fixed document, the file name and the customer-data switch.
        /// </summary>
        private CPrintDataObject m_PrintDaten;
        /// <summary>
        /// May be null; then both times are left blank and the sheet ends after the version block.
        /// </summary>
        private CTroProjectData m_projectData;
        private String m_strGeraeteName;
        private String m_strGeraeteModul;
        private String m_strVersion;

        #endregion //internal class variables

        #region Constructor
        internal CPrCoverSheet(CTV4DatabasePrinter a_Parent, CPrintDataObject a_PrintDaten, CTroProjectData a_projectData)
        {
            m_Parent = a_Parent;
            m_PrintDaten = a_PrintDaten;
            m_projectData = a_projectData;
        }
        #endregion //Constructor

        #region public methods
        #region Cover Page Stuff...

        public String GeraeteName
        {
            get { return m_strGeraeteName; }
            set { m_strGeraeteName = value; }
        }

        public String GeraeteModul
        {
            get { return m_strGeraeteModul; }
            set { m_strGeraeteModul = value; }
        }

        public string AppVersion
        {
            get { return m_strVersion; }
            set { m_strVersion = value; }
        }

        /// <summary>
        /// Writes the sections in page order onto a fresh cover-list page. The page reference is
        /// replaced whenever WriteLongTextBlock starts a new page, so each later label lands on the
        /// current page.
        /// </summary>
        public void FillCoverPages()
        {
            CPrFixedPage myPage = m_PrintDaten.PrFixedDocument.GetNewPage(CPrFixedDocument.ListTyp.COVERLIST, true);
            myPage.newLine(100);

            myPage.Title2(m_strGeraeteName);
            myPage.newLine(30);
            myPage.Trennzeile();

            String strPath = m_PrintDaten.fullFileName;
            String strFileName = System.IO.Path.GetFileName(strPath);
            // DateTime.MinValue only keeps the variables assigned; it is never printed, because
            // the writes below are guarded by the same null check.
            DateTime Erstellung = m_projectData != null ? m_projectData.creationTime : DateTime.MinValue;
            DateTime Aenderung = m_projectData != null ? m_projectData.lastModifiedTime : DateTime.MinValue;
            String dummyLine;

            // Heading of the file section
            myPage.newLine(24);
            dummyLine = m_PrintDaten.Translate("TV4Print.Cover_Datei");
            myPage.WriteTextWithAttr(dummyLine, FontWeights.Bold);

            // Line to display creation Time
            myPage.newLine(24);
            dummyLine = m_PrintDaten.Translate("TV4Print.Cover_Erstellung");
            myPage.WriteText(dummyLine);
            myPage.currPosX = INFO_LEFT_MARGIN;
            if (m_projectData != null)
                myPage.WriteText(Erstellung.ToString("g", CultureInfo.CurrentCulture));

            // Line to display m_projectData.lastModifiedTime
            myPage.newLine();
            dummyLine = m_PrintDaten.Translate("TV4Print.Cover_Aenderung");
            myPage.WriteText(dummyLine);
            myPage.currPosX = INFO_LEFT_MARGIN;
            if (m_projectData != null)
                myPage.WriteText(Aenderung.ToString("g", CultureInfo.CurrentCulture));

            myPage.newLine(24);
            myPage.Trennzeile();

            // Line to display application Version
            myPage.newLine(24);
            dummyLine = m_PrintDaten.Translate("TV4Print.Cover_Version");
            myPage.WriteTextWithAttr(dummyLine, FontWeights.Bold);
            myPage.newLine(24);
            // Fixed product label in the version block; unlike the other labels it is not
            // translated.
            dummyLine = "TROVIS-VIEW";
            myPage.WriteText(dummyLine);
            myPage.currPosX = INFO_LEFT_MARGIN;
            myPage.WriteText(AppVersion);

            // Line to display Module Version
            myPage.newLine();
            dummyLine = m_PrintDaten.Translate("TV4Print.Cover_Geraetemodul");
            myPage.WriteText(dummyLine);
            myPage.currPosX = INFO_LEFT_MARGIN;
            myPage.WriteText(this.GeraeteModul);

            myPage.newLine(24);
            myPage.Trennzeile();

            // The customer section needs both project data and ChkKundendaten; without either, the
            // sheet ends after the version separator.
            if (m_projectData == null) return;
            //Check if we want to see the Kundendaten
            if (!m_PrintDaten.ChkKundendaten)
                return;

            // Line to display Customer Data
            myPage.newLine(24);
            dummyLine = m_PrintDaten.Translate("TV4Print.Cover_Kundendaten");
            myPage.WriteTextWithAttr(dummyLine, FontWeights.Bold);

            // Line to display Project name
            myPage.newLine(24);
            dummyLine = m_PrintDaten.Translate("TV4Print.Cover_Projekt");
            myPage.WriteText(dummyLine);
            myPage.currPosX = INFO_LEFT_MARGIN;
            // Project, place and editor pass true: when a text overflows its page, a fresh page is
            // opened for the next label even if the text itself has ended. The description comes
            // last and passes false.
            myPage = WriteLongTextBlock(myPage, m_projectData.project, true);

            // Line to display where
            myPage.newLine();
            dummyLine = m_PrintDaten.Translate("TV4Print.Cover_Ort");
            myPage.WriteText(dummyLine);
            myPage.currPosX = INFO_LEFT_MARGIN;
            myPage = WriteLongTextBlock(myPage, m_projectData.where, true);

            // Line to display who
            myPage.newLine();
            dummyLine = m_PrintDaten.Translate("TV4Print.Cover_Bearbeiter");
            myPage.WriteText(dummyLine);
            myPage.currPosX = INFO_LEFT_MARGIN;
            myPage = WriteLongTextBlock(myPage, m_projectData.who, true);

            // Line to display description
            myPage.newLine();
            dummyLine = m_PrintDaten.Translate("TV4Print.Cover_Beschreibung");
            myPage.WriteText(dummyLine);
            myPage.currPosX = INFO_LEFT_MARGIN;
            myPage = WriteLongTextBlock(myPage, m_projectData.more, false);

            // The closing separator is written only when more than 36 units (two 18-unit lines) of
            // vertical space remain on the last page; otherwise the sheet ends without it.
            if(myPage.RestY>2*18)//bottom margin - ... see CPrFixedPage
            {
                myPage.newLine();
                myPage.newLine(24);
                myPage.Trennzeile();
            }
        }

        /// <summary>
        /// Writes a_Text from the current position and returns the page on which writing ended,
        /// which may be a new cover page; null or empty text writes nothing. CheckTextBlock
        /// returning false means the text fits. Otherwise a halving search finds a prefix length
        /// near the limit, FindPos moves it back to a break, that prefix is written, and the rest
        /// continues on a new page.
        /// </summary>
        private CPrFixedPage WriteLongTextBlock(CPrFixedPage a_currPage, String a_Text, bool a_MoreItems)
        {
            CPrFixedPage myRetVal = a_currPage;

            if (a_Text == null || a_Text == "")
                return myRetVal;

            bool bRet;
            String strRetVal = a_Text;
            String strTextLine = "";

            while (strRetVal.Length > 0)
            {
                // Trimming drops the blank left at the start of the remainder after a cut, and a
                // remainder of only whitespace ends the loop.
                strRetVal = strRetVal.Trim();
                if (strRetVal.Length == 0)
                    return myRetVal;

                bRet = myRetVal.CheckTextBlock(strRetVal);

                if (bRet == false)
                {
                    //kompletter Text passt
                    myRetVal.WriteTextML(strRetVal);
                    return myRetVal;
                }
                int iLength = strRetVal.Length;
                // Halving search over the prefix length: it moves forward after a prefix that fits
                // and back after one that does not. Example with 200 characters, where 100 fits,
                // 150 does not, 125 fits and 137 does not: iSearch goes 100, 150, 125, 137, and
                // the loop stops with myPos at 6.
                int myPos = iLength / 2; //take half of the length
                int iSearch = 0;
                int iSign = 1;
                while (myPos > 10)
                {
                    iSearch += iSign * myPos;
                    strTextLine = strRetVal.Substring(0, iSearch);
                    bRet = myRetVal.CheckTextBlock(strTextLine);
                    if (bRet)
                    {
                        iSign = -1;
                    }
                    else
                    {
                        iSign = +1;
                    }
                    myPos = myPos / 2;
                }
                //irgendwo in der nähe ist der Zeilenwechsel
                if (bRet)
                {
                    // After a final overflow iSign is -1, so this steps back two last steps: 137 -
                    // 12 = 125 in the example above. For a text under 22 characters the loop never
                    // runs and iSign stays +1; a 15-character text gives 2*7 = 14.
                    iSearch += iSign * 2 * myPos;
                }
                iSearch = FindPos(strRetVal, iSearch);

                strTextLine = strRetVal.Substring(0, iSearch);
                myRetVal.WriteTextML(strTextLine);
                // The remainder starts at the cut; its leading blank is removed by the Trim at the
                // top of the loop.
                if (strRetVal.Length > (iSearch + 1))
                    strRetVal = strRetVal.Substring(iSearch);
                else
                    strRetVal = "";
                //Check for new Page ?
                if (strRetVal.Length > 0 || a_MoreItems == true)
                {
                    myRetVal = m_PrintDaten.PrFixedDocument.GetNewPage(CPrFixedDocument.ListTyp.COVERLIST, true);
                    // The continuation page starts at the value column, so wrapped text stays
                    // aligned under the first line.
                    myRetVal.currPosX = INFO_LEFT_MARGIN;
                }
            }
            return myRetVal;
        }
        /// <summary>
        /// Scans backward from a_nPos over at most 101 characters, stopping at index 0, and returns
        /// the length of the prefix to print. A comma, semicolon, period or newline wins even when
        /// a space lies closer. Otherwise the space or tab nearest a_nPos is used, and with neither
        /// the cut stays at a_nPos. Example "ab cd, ef gh" with a_nPos 11: the space at 9 is
        /// remembered as 10, scanning goes on to the comma at 5, and 6 is returned.
        /// </summary>
        private int FindPos(String a_strRest, int a_nPos)
        {
            int iPos = a_nPos;
            int myRetVal = 0;
            bool bFound = false;
            for (int ii = 0; ii <= 100; ii++)
            {
                if (iPos-- < 1)
                    break;

                switch (a_strRest[iPos])
                {
                    case ',':
                    case ';':
                    case '.':
                    case '\n':
                        return iPos + 1;
                    case '\t':
                    case ' ':
                        if (bFound == false)
                        {
                            myRetVal = iPos + 1;
                            bFound = true;
                        }
                        break;
                    default:
                        break;
                }
            }
            if (myRetVal > 0)
                return myRetVal;

            return a_nPos;
        }

        #endregion //Cover Page Stuff...
        #endregion //public methods
    }
}
