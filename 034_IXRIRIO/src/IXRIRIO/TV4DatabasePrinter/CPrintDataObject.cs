/*
 * Holds the state of one print job and drives it from page building to the printer. The
 * constructor loads the default printer's page settings, from which paper size and margins are
 * derived, and creates an empty fixed document. One InitParentData overload picks the print type
 * and its source. BuildPages then calls print to let the parent fill the document, lays out the
 * item list for multi-page jobs, combines pages, appends fullPageList and resets the page range,
 * after which PrintPages sends the result to the chosen printer queue. The optional setup dialog
 * shares progress, the stop request and the printing switch, and Translate yields real texts only
 * after CheckLanguage has succeeded.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Drawing.Printing;
using System.Printing;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Threading;

using IXRIRIO.PrUtils;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.TV4DatabasePrinter
{
    public class CPrintDataObject
    {
        /// <summary>
        /// Selects which source print uses; SinglePage and SIF are finished in one call and count
        /// as one page.
        /// </summary>
        public enum PrintTypes
        {
            Undefined = 0,
            SinglePage = 1,
            MultiplePages = 2,
            SIF = 3
        }

        /// <summary>
        /// Each InitParentData overload replaces this default.
        /// </summary>
        private PrintTypes m_Type = PrintTypes.MultiplePages;
        /// <summary>
        /// Its file-name part names the print job in PrintPages.
        /// </summary>
        private string m_strAppFilename = "UnnamedTV4Document";// the full Name of the Project-File
        private CTV4DatabasePrinter m_myParent = null;
        private IBaseTreeNode m_treeNode = null;
        private CTroProjectData m_projectData = null;
        private ITV4ParameterImageProvider m_parameterImageProvider = null;
        private FrameworkElement m_frameworkElement = null;
        private IBaseDatabase m_database = null;
        private CTV4Directory m_directoryWithSIF = null;

        private CPrintSetup m_SetupDialog = null;
        private TPrintOptions m_printOptions;

        /// <summary>
        /// Replaced by the printer's own value whenever PageSettings is assigned; it only decides
        /// whether paper width and height are swapped.
        /// </summary>
        private int m_LandscapeAngle = 270;
        private CWPFLanguageResourceManager m_resMgr = null;
        /// <summary>
        /// Set only by CheckLanguage; while false, Translate returns placeholders.
        /// </summary>
        private bool m_TranslateEnabled = false;
        private PrintDocument m_PrintDocument = null;
        private PageSettings m_PageSettings = null;
        private CPrFixedDocument m_MyFixedDocument = null;
        private CPrItemList m_PrItemListe = null;
        private CPrParameterList m_PrParamListe = null;
        /// <summary>
        /// Total page count and upper bound for PrintToPage.
        /// </summary>
        private int m_maxSeiten = 0;
        /// <summary>
        /// Selected range, 1-based and inclusive. The string setters keep 1 ≤ from ≤ to ≤
        /// maxSeiten; the int setters do no checking.
        /// </summary>
        private int m_iFromPage = 1;
        private int m_iToPage = 1;
        private bool m_Landscape = false;
        /// <summary>
        /// Paper size and margins use the units of System.Drawing.Printing page settings
        /// (hundredths of an inch), with width and height already swapped for landscape.
        /// </summary>
        private double m_PaperWidth = 0.0;
        private double m_PaperHeight = 0.0;
        private double m_MarginTop = 0.0;
        private double m_MarginLeft = 0.0;
        private double m_MarginBottom = 0.0;
        private double m_MarginRight = 0.0;
        private IMessageBoxProvider m_MsgBox = null;

        //var-inits for SaveOptions - extController - defaults: all checked
        private bool m_bCheckKundendaten = true;//default: true
        /// <summary>
        /// The cover sheet reads the customer-data flag to decide whether its customer section is
        /// printed.
        /// </summary>
        private bool m_bCheckInhaltsverzeichnis = true;//default: true
        private bool m_bCheckKommentare = true;//default: true
        private bool m_bCheckGrafiken = true;//default: true


        /// <summary>
        /// Finished pages that BuildPages appends to the fixed document after item layout and page
        /// combining.
        /// </summary>
        private List<CPrFixedPage> m_fullPageList = null;

        #region Constructor
        /// <summary>
        /// Page settings are loaded first, so paper size and margins are already set when the fixed
        /// document is created with this object.
        /// </summary>
        public CPrintDataObject()
        {
            InitPrinter();
            m_MyFixedDocument = new CPrFixedDocument(this);
            m_fullPageList = new List<CPrFixedPage>();
        }
        #endregion // Constructor

        #region public methods
        /// <summary>
        /// Multi-page overload. Fields set by other overloads are left as they were; print reads
        /// only those that belong to the chosen type.
        /// </summary>
        public void InitParentData(CTV4DatabasePrinter a_myParent, IBaseTreeNode a_treeNode, CTroProjectData a_projectData, ITV4ParameterImageProvider a_parameterImageProvider, TPrintOptions a_printOptions)
        {
            m_Type = PrintTypes.MultiplePages;
            m_myParent = a_myParent;
            m_treeNode = a_treeNode;
            m_projectData = a_projectData;
            m_parameterImageProvider = a_parameterImageProvider;
            m_printOptions = a_printOptions;
        }
        public void InitParentData(CTV4DatabasePrinter a_myParent, FrameworkElement a_frameworkElement, IBaseDatabase a_database, TPrintOptions a_printOptions)
        {
            m_Type = PrintTypes.SinglePage;
            m_myParent = a_myParent;
            m_frameworkElement = a_frameworkElement;
            m_database = a_database;
            m_printOptions = a_printOptions;
        }
        public void InitParentData(CTV4DatabasePrinter a_myParent, CTV4Directory a_directoryWithSIF, IBaseDatabase a_database, TPrintOptions a_printOptions)
        {
            m_Type = PrintTypes.SIF;
            m_myParent = a_myParent;
            m_directoryWithSIF = a_directoryWithSIF;
            m_database = a_database;
            m_printOptions = a_printOptions;
        }
        /// <summary>
        /// Creates the print document and copies its default page settings only when they are
        /// missing, so settings chosen earlier survive the repeated call from BuildPages.
        /// </summary>
        public void InitPrinter()
        {
            if (m_PrintDocument == null)
            {
                m_PrintDocument = new PrintDocument();
            }

            if (PageSettings == null)
            {
                PageSettings = m_PrintDocument.DefaultPageSettings;
                PrinterSettings = PageSettings.PrinterSettings;
            }
        }

        /// <summary>
        /// Names of all printers installed on this machine, read from the static InstalledPrinters
        /// list; the result does not depend on the current page settings.
        /// </summary>
        public StringCollection GetPrinterList()
        {
            StringCollection myRetVal = new StringCollection();

            foreach (string name in PrinterSettings.InstalledPrinters)
            {
                myRetVal.Add(name);
            }

            return myRetVal;
        }
        public bool Landscape
        {
            get { return m_Landscape; }
            set { m_Landscape = value; }
        }
        public double PaperWidth
        {
            get { return m_PaperWidth; }
        }
        public double PaperHeight
        {
            get { return m_PaperHeight; }
        }

        /// <summary>
        /// Example: width 827 with left and right margins of 100 each gives 627; overlapping
        /// margins give 0, never a negative width.
        /// </summary>
        public double UsableWidth
        {
            get
            {
                double retVal = PaperWidth - m_MarginLeft - m_MarginRight;
                if (retVal < 0)
                    retVal = 0;
                return retVal;
            }
        }
        public double UsableHeight
        {
            get
            {
                double retVal = PaperHeight - m_MarginTop - m_MarginBottom;
                if (retVal < 0)
                    retVal = 0;
                return retVal;
            }
        }

        /// <summary>
        /// Discards all pages and the full page list and starts a new empty fixed document; page
        /// range and maxSeiten are kept.
        /// </summary>
        public void Rebuild()
        {
            if (m_MyFixedDocument != null)
            {
                m_MyFixedDocument.RemovePages();
            }
            m_MyFixedDocument = new CPrFixedDocument(this);
            if (m_fullPageList != null)
            {
                m_fullPageList.Clear();
            }
            m_fullPageList = new List<CPrFixedPage>();
        }
        public void MakeNewItemList()
        {
            m_PrItemListe = new CPrItemList();
        }
        public void MakeNewParamList()
        {
            m_PrParamListe = new CPrParameterList();
        }

        /// <summary>
        /// Returns false when no pages resulted or the setup dialog requested a stop, and Stop is
        /// checked again after each stage. For MultiplePages, print itself does not set maxSeiten,
        /// so BuildPages returns false if it is still 0 after the parent's call.
        /// </summary>
        public bool BuildPages()
        {
            InitPrinter();

            // print returns true only for SinglePage and SIF, whose output is already complete;
            // that value later skips page combining.
            bool IsPrinted = print();
            if (maxSeiten == 0)
                return false;

            if (Stop == true) { return false; }

            if (PrintType == PrintTypes.MultiplePages)
            {
                // Set the status of the progress bar.
                if(m_SetupDialog != null)
                {
                    // The setup dialog reads progressMode 3 during item layout and 4 during page
                    // combining.
                    m_SetupDialog.progressMode = 3;
                }
                ItemListe.PrintAllItems(myDoc, iPrintFromPage, iPrintToPage, this);
            }
            else
            {
                // Single-page and SIF jobs always count as exactly one page.
                maxSeiten = 1;
            }

            if (Stop == true) { return false; }

            if (IsPrinted == false)
            {
                //Combine Pages - one page per sheet
                // Set the status of the progress bar.
                if(m_SetupDialog != null)
                {
                    m_SetupDialog.progressMode = 4;
                }
                // CombinePages returns the new page count, which replaces maxSeiten.
                maxSeiten = myDoc.CombinePages();
            }

            if (Stop == true) { return false; }

            if (fullPageList != null && fullPageList.Count > 0)
            {
                FixedPage myFixedPage;
                PageContent myPageContent;
                for (int i = 0; i < fullPageList.Count; i++)
                {
                    // Each FixedPage is wrapped in a PageContent to join the document's page
                    // collection, in list order.
                    myFixedPage = fullPageList[i].fixedPage;
                    myPageContent = new PageContent();
                    ((IAddChild)myPageContent).AddChild(myFixedPage);
                    myDoc.Pages.Add(myPageContent);
                }
            }

            // The end page is set before the start page because each setter checks against the
            // other. PrintToPage throws ArgumentOutOfRangeException if maxSeiten is below the
            // current start page, so the start page is first reset without the range check.
            iPrintFromPage = 1;
            PrintToPage = maxSeiten.ToString();
            PrintFromPage = "1";

            return true;
        }


        /// <summary>
        /// Dispatches to the parent's print_n overload that matches the type set by InitParentData;
        /// Undefined does nothing and returns false. InitParentData must come first, since
        /// m_myParent is used without a null check.
        /// </summary>
        public bool print()
        {
            bool retVal = false;
            switch (m_Type)
            {
                case PrintTypes.MultiplePages:
                    {
                        m_myParent.print_n(m_treeNode, m_projectData, m_parameterImageProvider, m_printOptions);

                        break;
                    }
                case PrintTypes.SinglePage:
                    {
                        m_myParent.print_n(m_frameworkElement, m_database, m_printOptions);
                        maxSeiten = 1;
                        retVal = true;
                        break;
                    }
                case PrintTypes.SIF:
                    {
                        m_myParent.print_n(m_directoryWithSIF, m_database, m_printOptions);
                        maxSeiten = 1;
                        retVal = true;
                        break;
                    }

                default: break;
            }
            return retVal;
        }
        /// <summary>
        /// Sends the built pages to PrinterName without showing the dialog; PrintDialog only
        /// carries the queue, orientation and page range. Returns false when there are no pages, no
        /// document, or a SystemException occurs.
        /// </summary>
        public bool PrintPages()
        {
            try
            {
                Debug.WriteLine(DateTime.Now.ToString("G") + " " + "Begin PrintPages");

                if (fullPageList == null || fullPageList.Count == 0)
                {
                    return false;
                }
                PrintDialog myDialog = new PrintDialog();

                Trace.WriteLine("Printer Name: \"" + PrinterName + "\"", "CPrintDataObject.PrintPages");
                //If the printer is a network printer - we have to create a print queue
                if (PrinterName.StartsWith(@"\\"))
                {
                    // A name like \\srv\laser is split at the first backslash after the leading
                    // pair: IndexOf gives 5, so the server is \\srv and the queue is laser. A name
                    // with no further backslash makes Substring throw, which the catch below turns
                    // into false.
                    int split = PrinterName.IndexOf(@"\", 2);
                    String serverName = PrinterName.Substring(0, split);
                    String printerName = PrinterName.Substring(split + 1);

                    Trace.WriteLine("Using network printer! Print Server Name: \"" + serverName + "\"; Print Queue Name: \"" + printerName + "\"", "CPrintDataObject.PrintPages");
                    PrintServer myPrintServer = new PrintServer(serverName);
                    myDialog.PrintQueue = myPrintServer.GetPrintQueue(printerName);
                }
                else
                {
                    //If we have a local printer - we can create the print queue in an efficient way using the print server of the local computer
                    Trace.WriteLine("Using local printer!", "CPrintDataObject.PrintPages");
                    LocalPrintServer myPrintServer = new LocalPrintServer();
                    myDialog.PrintQueue = myPrintServer.GetPrintQueue(PrinterName);
                }


                // The Landscape flag starts as the page settings' value, but callers can change it
                // before printing.
                if (Landscape == true)
                {
                    myDialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape;
                }
                else
                {
                    myDialog.PrintTicket.PageOrientation = System.Printing.PageOrientation.Portrait;
                }

                if (myDoc == null)
                {
                    return false;
                }
                int iFrom = iPrintFromPage;
                int iTo = iPrintToPage;
                myDialog.PageRange = new PageRange(iFrom, iTo);
                // Direct printing ignores the chosen range and always sends every page.
                if (PrintDirectly == true)
                {
                    myDialog.PageRangeSelection = PageRangeSelection.AllPages;
                    myDialog.PrintDocument(myDoc.DocumentPaginator, Path.GetFileName(fullFileName));
                    return true;
                }
                // A partial range prints through PageRangeDocumentPaginator with user pages
                // selected, and the full range uses the same paginator with AllPages. Example:
                // with 8 pages, 3 to 5 takes the first branch and 1 to 8 the second.
                if (iFrom > 1 || iTo < maxSeiten)
                {
                    myDialog.UserPageRangeEnabled = true;
                    myDialog.PageRangeSelection = PageRangeSelection.UserPages;
                    PageRangeDocumentPaginator pr = new PageRangeDocumentPaginator(myDoc.DocumentPaginator, myDialog.PageRange, this);
                    myDialog.PrintDocument(pr, Path.GetFileName(fullFileName));
                }
                else
                {
                    myDialog.PageRangeSelection = PageRangeSelection.AllPages;
                    PageRangeDocumentPaginator pr = new PageRangeDocumentPaginator(myDoc.DocumentPaginator, myDialog.PageRange, this);
                    myDialog.PrintDocument(pr, Path.GetFileName(fullFileName));
                }

                Debug.WriteLine(DateTime.Now.ToString("G") + " " + "End PrintPages");

                return true;
            }
            catch (SystemException se)
            {
                // An error is shown only while printing is enabled and a message box provider is
                // set; otherwise the failure appears only as the false return.
                if (PrintingEnabled == true)
                {
                    String strErrorString = se.Message;
                    strErrorString = strErrorString + "\r\n" + Translate("TV4Print.Printer") + ": " + PrinterName;

                    // Use the message box provider, if it is available:
                    if(m_MsgBox != null)
                    {
                        m_MsgBox.Show(
                            strErrorString,
                            Translate("TV4Print.ErrorCaption"),
                            ProviderMessageBoxButtons.OK,
                            ProviderMessageBoxIcon.Error);
                    }
                }
                return false;
            }
        }
        public bool TranslateEnabled
        {
            get { return m_TranslateEnabled; }
        }
        public bool ChkInhaltsverzeichnis
        {
            get { return m_bCheckInhaltsverzeichnis; }
            set { m_bCheckInhaltsverzeichnis = value; }
        }

        public bool ChkKundendaten
        {
            get { return m_bCheckKundendaten; }
            set { m_bCheckKundendaten = value; }
        }
        public bool ChkKommentare
        {
            get { return m_bCheckKommentare; }
            set { m_bCheckKommentare = value; }
        }
        public bool ChkGrafiken
        {
            get { return m_bCheckGrafiken; }
            set { m_bCheckGrafiken = value; }
        }
        public bool PrintDirectly
        {
            // True only when InitParentData received PRINT_DIRECTLY, which makes PrintPages skip
            // the range handling.
            get { return (m_printOptions == TPrintOptions.PRINT_DIRECTLY); }
        }

        public CWPFLanguageResourceManager ResMgr
        {
            get { return m_resMgr; }
            set { m_resMgr = value; }
        }

        /// <summary>
        /// Without a resource manager this reports "eng" and ignores assignments, whereas
        /// GetLanguage returns "" in that case.
        /// </summary>
        public String Language
        {
            get
            {
                if (m_resMgr != null)
                {
                    return m_resMgr.getLanguage();
                }
                else
                    return "eng";
            }
            set
            {
                if (m_resMgr != null)
                {
                    m_resMgr.setLanguage(value);
                }
            }
        }
        public String fullFileName
        {
            set { m_strAppFilename = value; }
            get { return m_strAppFilename; }
        }

        internal PrintDocument printDocument
        {
            get { return m_PrintDocument; }
            set { m_PrintDocument = value; }
        }
        /// <summary>
        /// Stores a clone and derives orientation, landscape angle, margins and paper size from it.
        /// Landscape with a nonzero angle swaps the dimensions: A4 at 827 by 1169 becomes 1169 wide
        /// and 827 high. A null value throws on Clone.
        /// </summary>
        internal PageSettings PageSettings
        {
            get { return m_PageSettings; }
            set
            {
                m_PageSettings = (PageSettings)value.Clone();
                m_Landscape = m_PageSettings.Landscape;
                m_LandscapeAngle = m_PageSettings.PrinterSettings.LandscapeAngle;
                m_MarginTop = m_PageSettings.Margins.Top;
                m_MarginLeft = m_PageSettings.Margins.Left;
                m_MarginBottom = m_PageSettings.Margins.Bottom;
                m_MarginRight = m_PageSettings.Margins.Right;
                if (m_Landscape && m_LandscapeAngle != 0)
                {
                    m_PaperWidth = m_PageSettings.PaperSize.Height;
                    m_PaperHeight = m_PageSettings.PaperSize.Width;
                }
                else
                {
                    m_PaperWidth = m_PageSettings.PaperSize.Width;
                    m_PaperHeight = m_PageSettings.PaperSize.Height;
                }
            }
        }
        public double MarginTop
        {
            get { return m_MarginTop; }
        }
        public double MarginLeft
        {
            get { return m_MarginLeft; }
        }
        public double MarginBottom
        {
            get { return m_MarginBottom; }
        }
        public double MarginRight
        {
            get { return m_MarginRight; }
        }
        /// <summary>
        /// Null while no page settings exist; assignments are then ignored.
        /// </summary>
        public PrinterSettings PrinterSettings
        {
            get
            {
                if (m_PageSettings != null)
                {
                    return m_PageSettings.PrinterSettings;
                }
                else
                    return null;
            }
            set
            {
                if (m_PageSettings != null)
                {
                    m_PageSettings.PrinterSettings = value;
                }
            }
        }
        /// <summary>
        /// Empty string when no settings are loaded; PrintPages then takes the local-printer
        /// branch.
        /// </summary>
        public String PrinterName
        {
            get
            {
                String retVal = "";
                if (m_PageSettings != null && m_PageSettings.PrinterSettings != null)
                {
                    retVal = m_PageSettings.PrinterSettings.PrinterName;
                }
                return retVal;
            }
        }

        public CPrFixedDocument PrFixedDocument
        {
            get { return m_MyFixedDocument; }
        }

        public FixedDocument FixedDocument
        {
            get
            {
                return m_MyFixedDocument.fixedDocument;
            }
        }

        /// <summary>
        /// Same object as PrFixedDocument.
        /// </summary>
        public CPrFixedDocument myDoc
        {
            get
            {
                return m_MyFixedDocument;
            }
        }

        public int maxSeiten
        {
            get { return m_maxSeiten; }
            set { m_maxSeiten = value; }
        }

        public PrintTypes PrintType
        {
            get { return m_Type; }
        }
        public CPrItemList ItemListe
        {
            get { return m_PrItemListe; }
        }
        public CPrParameterList ParamListe
        {
            get { return m_PrParamListe; }
        }

        public List<CPrFixedPage> fullPageList
        {
            get { return m_fullPageList; }
            set { m_fullPageList = value; }
        }


        /// <summary>
        /// Accepts only an integer from 1 to the current end page and throws otherwise; with the
        /// end page at 5, "6", "0" and "abc" all throw.
        /// </summary>
        public String PrintFromPage
        {
            get { return m_iFromPage.ToString(); }
            set
            {
                int val;

                bool retVal = Int32.TryParse(value, out val);

                if (retVal == true && val > 0 && val <= m_iToPage)
                {
                    m_iFromPage = val;
                }
                else
                {
                    throw new System.ArgumentOutOfRangeException("PageFrom", "Seitenzahl ungültig");
                }
            }
        }
        /// <summary>
        /// Unchecked; BuildPages uses it to reset the start page before PrintToPage validates
        /// against it.
        /// </summary>
        public int iPrintFromPage
        {
            get { return m_iFromPage; }
            set { m_iFromPage = value; }
        }

        /// <summary>
        /// Accepts an integer from the start page to maxSeiten; with maxSeiten 4 and start 2, "3"
        /// is accepted and "5" throws.
        /// </summary>
        public String PrintToPage
        {
            get { return m_iToPage.ToString(); }
            set
            {
                int val;

                bool retVal = Int32.TryParse(value, out val);
                if (retVal == true && val > 0 && val >= m_iFromPage && val <= m_maxSeiten)
                {
                    m_iToPage = val;
                }
                else
                {
                    throw new System.ArgumentOutOfRangeException("PageTo", "Seitenzahl ungültig");
                }
            }
        }
        public int iPrintToPage
        {
            get { return m_iToPage; }
            set { m_iToPage = value; }
        }

        internal CPrintSetup SetupDialog
        {
            get { return m_SetupDialog; }
            set { m_SetupDialog = value; }
        }

        /// <summary>
        /// Hidden keeps the bar's layout space. Without a setup dialog this reports false and
        /// ignores assignments.
        /// </summary>
        public bool ProgressBarVisible
        {
            get
            {
                if (m_SetupDialog == null)
                {
                    return false;
                }

                if (m_SetupDialog.m_ctrlProgressBar.Visibility == Visibility.Visible)
                {
                    return true;
                }

                return false;
            }
            set
            {
                if (m_SetupDialog == null)
                {
                    return;
                }

                if(value == true)
                {
                    m_SetupDialog.m_ctrlProgressBar.Visibility = Visibility.Visible;
                }
                else
                {
                    m_SetupDialog.m_ctrlProgressBar.Visibility = Visibility.Hidden;
                }
            }

        }

        /// <summary>
        /// Without a setup dialog this reads 0.0 and ignores assignments.
        /// </summary>
        public double ProgressValue
        {
            get
            {
                if (m_SetupDialog == null)
                {
                    return 0.0;
                }

                return m_SetupDialog.progressValue;
            }
            set
            {
                if (m_SetupDialog == null)
                {
                    return;
                }

                m_SetupDialog.progressValue = value;
            }
        }

        /// <summary>
        /// Without a setup dialog printing counts as enabled, so PrintPages still reports errors
        /// through the message box provider.
        /// </summary>
        public bool PrintingEnabled
        {
            get
            {
                if (m_SetupDialog == null)
                {
                    return true;
                }

                return m_SetupDialog.PrintingEnabled;
            }
        }

        /// <summary>
        /// Without a setup dialog no stop can be requested, so BuildPages runs through.
        /// </summary>
        internal bool Stop
        {
            get
            {
                if (m_SetupDialog == null)
                {
                    return false;
                }

                if (m_SetupDialog.Stop == true)
                {
                    return true;
                }

                // else
                return false;
            }
        }
        /// <summary>
        /// Probes the resource manager with a fixed key; only a reply of exactly "OK" enables
        /// translation. Each call resets the flag first, so a failed probe switches translation off
        /// again.
        /// </summary>
        public bool CheckLanguage()
        {
            m_TranslateEnabled = false;
            if (m_resMgr != null)
            {
                string retVal = m_resMgr.getString("TV4Print.CheckLanguage");
                if (retVal == "OK")
                {
                    m_TranslateEnabled = true;
                }
            }
            return m_TranslateEnabled;
        }
        public string GetLanguage()
        {
            string curLng = "";
            if (m_resMgr == null)
                return "";
            curLng = m_resMgr.getLanguage();
            return curLng;
        }
        /// <summary>
        /// Returns the language in effect before the change so the caller can restore it; returns
        /// "" without a resource manager.
        /// </summary>
        public string SetLanguage(string a_newLanguage)
        {
            if (m_resMgr == null)
                return "";
            string curLng = m_resMgr.currentLanguage;
            m_resMgr.setLanguage(a_newLanguage);
            return curLng;
        }
        /// <summary>
        /// Example before CheckLanguage: Translate("TV4Print.Printer") returns
        /// "&lt;ID:TV4Print.Printer&gt;", so untranslated labels show their key.
        /// </summary>
        public string Translate(string a_strRaw)
        {
            if (m_TranslateEnabled)
                return m_resMgr.getString(a_strRaw);
            else
                return "<ID:" + a_strRaw + ">";
        }

        /// <summary>
        /// Case-insensitive substring test on a printer name; the next method tests another
        /// fragment the same way, and a null name throws in both.
        /// </summary>
        public bool CheckXps(String a_name)
        {
            return (a_name.ToLowerInvariant().Contains("xps"));
        }
        public bool CheckPDFCreator(String a_name)
        {
            return (a_name.ToLowerInvariant().Contains("pdfcreator"));
        }

        #endregion //public methods
        #region internal variables
        /// <summary>
        /// Optional; when null, PrintPages reports printing errors only through its false return.
        /// </summary>
        internal IMessageBoxProvider MsgBox
        {
            get { return m_MsgBox; }
            set { m_MsgBox = value; }
        }
        #endregion //internal variables

    }

}
