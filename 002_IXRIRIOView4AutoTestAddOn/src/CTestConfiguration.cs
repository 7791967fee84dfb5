using System;
using System.Collections.Generic;
using System.IO;

using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.View4.AutoTestAddOn.Funktionstest;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel;
using IXRIRIO.BaseResourceManager;
using System.Collections.ObjectModel;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.AutoTestAddOn
{
    /// <summary>
    /// This class contains all relevant test description variables which are imported out of the xml test.
    /// </summary>
    public class CTestConfiguration
    {
        private CTurboDataSet m_DataloggerData = new CTurboDataSet();
        private IList<IAutoTestAddOnParameter> m_configurationList = new ObservableCollection<IAutoTestAddOnParameter>();
        private string[] m_DataLoggerYAxis;
        private string[] m_DataLoggerXAxis;
        private IList<IAutoTestAddOnParameter> m_startParameter = new ObservableCollection<IAutoTestAddOnParameter>();
        private IList<IAutoTestAddOnParameter> m_watchList = new ObservableCollection<IAutoTestAddOnParameter>();
        private List<int> m_SSPdisplayAddresses = new List<int>();
        private string m_howToCheckDisplay = string.Empty;
        private bool m_bSaveParamsToDocu = true;
        private bool m_bsaveTroFile = false;
        private bool m_bSaveDataLoggerData = false;
        private int m_bDataLoggerId = -1;
        private bool m_bStopIfFailed = false;
        private string[] m_mantisEntries = { string.Empty };
        private string[] m_requirements = { string.Empty};

        private IBaseDatabase m_DataBase;
        private string m_description = string.Empty;
        private string m_device = string.Empty;
        private string m_filePathName = string.Empty;
        private string m_mailAdresses = string.Empty;
        private string m_strFailText;
        private CWPFLanguageResourceManager m_rm = null;


        public string DataloggerPicFile;

        /// <summary>
        /// Set the languageresourcemanager
        /// </summary>
        /// <param name="a_rm"></param>
        public void SetLanguageResourceManager(CWPFLanguageResourceManager a_rm)
        {
            m_rm = a_rm;
        }

        #region Properties


        public CTurboDataSet DataloggerData
        {
            get { 
                return m_DataloggerData;
            }
            private set { m_DataloggerData = value; }
        }

        public int dataLoggerId
        {
            get { return m_bDataLoggerId; }
            set { m_bDataLoggerId = value; }
        }


        /// <summary>
        /// List of Parameter Values to adjust before performing the test.
        /// </summary>
        public IList<IAutoTestAddOnParameter> configurationList
        {
            get { return m_configurationList; }
            set { m_configurationList = value; }
        }


        /// <summary>
        /// True - parameter lists will be documented in the test report
        /// </summary>
        /// <returns></returns>
        public bool DocumentateParamLists
        {
            get { return m_bSaveParamsToDocu; }
            set { m_bSaveParamsToDocu = value; }
        }

        /// <summary>
        /// Are there any active Values activated in the Watchparameterlist for this test
        /// </summary>
        public bool ActiveValuesExists{ get; private set; }

        /// <summary>
        /// Display-Name of Device on SSP or SPI Display -
        /// Device catalog of the Accessory Display Program is SSP -
        /// Device catalog of the Accessory Display Program is SPI
        /// </summary>
        public string Device
        {
            get { return m_device; }
            set { m_device = value; }
        }

        /// <summary>
        /// Description of this test.
        /// </summary>
        public string description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// SSP Display Addresses as String
        /// </summary>
        public string DisplayAdresses { get; set; }

        /// <summary>
        /// SPI Display Comport as String
        /// </summary>
        public string DisplayComPort { get; private set; }

        /// <summary>
        /// True if at least one sub-test to test the display (xml sheet KSR) is activated
        /// </summary>
        public bool DisplayTestsActivated { get; private set; }

        /// <summary>
        /// Fail Text for TestCreation if LM.xml Label was not configured correctly
        /// </summary>
        public string FailText
        {
            get { return m_strFailText; }
            set { m_strFailText = value; }
        }

        /// <summary>
        /// Filename of the test - generated on the basis of the file path name
        /// </summary>
        public string TestFileName { get; set; }

        /// <summary>
        /// Full File name of the test
        /// </summary>
        public string filePathName
        {
            get { return m_filePathName; }
            set { m_filePathName = value; }
        }

        /// <summary>
        /// Function test xml belonging to this test configuration
        /// </summary>
        public CFunctionTestXML FunctionTestXML { get; set; }

        /// <summary>
        /// True - The test in the xml file was valid - False - There was an error in the xml file (check error message)
        /// </summary>
        public bool generateSuccesfull { get; private set; }

        /// <summary>
        /// "SSP" or "SPI" if any display Data will be tested (empty if there will be no display testing)
        /// </summary>
        public string HowToCheckDisplay
        {
            get { return m_howToCheckDisplay; }
            set { m_howToCheckDisplay = value; }
        }

        /// <summary>
        /// Line count in Watch_Param and Configure_Param
        /// </summary>
        public int LineCount { get; private set; }
        
        /// <summary>
        /// Email address to send failure message to.
        /// </summary>
        public string mailAdresses
        {
            get { return m_mailAdresses; }
            set { m_mailAdresses = value; }
        }

        /// <summary>
        /// True - there is an email address filled in the test configuration worksheet
        /// </summary>
        public bool mailAdressExists { get; private set; }

        /// <summary>
        /// List of parameters to monitor after performing the test.
        /// </summary>
        public IList<IAutoTestAddOnParameter> monitoringParameterList
        {
            get { return m_watchList; }
            set { m_watchList = value; }
        }


        /// <summary>
        /// Should the datalogger data be saved
        /// </summary>
        public bool saveDataLoggerData
        {
            get { return m_bSaveDataLoggerData; }
            set { m_bSaveDataLoggerData = value; }
        }

        /// <summary>
        /// Should the tro file be saved to the result folder.
        /// </summary>
        public bool saveTroFile
        {
            get { return m_bsaveTroFile; }
            set { m_bsaveTroFile = value; }
        }

       /// <summary>
       /// SSP TreeIDs to test - For addresses see RS485-Networkview
       /// </summary>
        public List<int> SSPDisplayAdresses
        {
            get { return m_SSPdisplayAddresses; }
            set { m_SSPdisplayAddresses = value; }
        }


        /// <summary>
        /// List of parameter to set at test start.
        /// </summary>
        public IList<IAutoTestAddOnParameter> startParameterList
        {
            get { return m_startParameter; }
        }

        /// <summary>
        /// Stop test if test fails
        /// </summary>
        public bool stopIfFailed
        {
            get { return m_bStopIfFailed; }
            set { m_bStopIfFailed = value; }
        }

        /// <summary>
        /// Mantisentries for beeing tracable
        /// </summary>
        public string[] mantisEntries
        {
            get { return m_mantisEntries; }
            set { m_mantisEntries = value; }
        }

        /// <summary>
        /// Requirements of other internal departments (to deliverable them in the tsf file next to mantis and the test documentation)
        /// </summary>
        public string[] requirements
        {
            get { return m_requirements; }
            set { m_requirements = value; }
        }
       
        /// <summary>
        /// Names of the Parameters which the user wants to observe during the runtime of the test
        /// </summary>
        public string[] DataLoggerXAxis
        {
            get { return m_DataLoggerXAxis; }
        }

        /// <summary>
        /// Names of the Parameters whose values the viewer wants to see during the runtime of the test
        /// </summary>
        public string[] DataLoggerYAxis
        {
            get { return m_DataLoggerYAxis; }
        }
#endregion
        /// <summary>
        /// TestConfiguration Construktor sets search database
        /// </summary>
        /// <param name="a_database">Netview</param>
        public CTestConfiguration(IBaseDatabase a_database)
        {
            m_DataBase = a_database;
        }

        /// <summary>
        /// TestConfiguration Construktor sets search database and functiontextxml
        /// </summary>
        /// <param name="a_database">Netview</param>
        public CTestConfiguration(IBaseDatabase a_database,CFunctionTestXML a_FunctionTestXml):this(a_database)
        {
            FunctionTestXML = a_FunctionTestXml;
        }

        /// <summary>
        /// Add a list of columns to the existing table with the name "a_columnName"
        /// </summary>
        /// <param name="a_dataTable"></param>
        /// <param name="a_columnNames"></param>       
        private void addListOfColumnsToTable(CTurboDataTable a_dataTable, string[] a_columnNames)
        {
            foreach (string columnName in a_columnNames)
            {
                a_dataTable.addColumn(columnName);
            }
        }


        /// <summary>
        /// Takes the content of the CTurboDataTable(Nr 2): Configure_Param. List which shows the Values the user wants
        /// to set before the functiontest runs. Creates a new list with the parameters and values of the changed test sheet.
        /// </summary>
        /// <param name="a_ConfigureDataTable">DataSet of XML Testsheet</param>
        private bool loadConfigureParamTable(CTurboDataTable a_ConfigureDataTable, out string a_sFailText)
        {
            // The list is cleared first, so a failed load leaves it partly filled up to the row
            // that failed.
            m_configurationList.Clear();
            if (a_ConfigureDataTable.rowCount > 0)
            {
                int idColumnID = a_ConfigureDataTable.indexOfColumn("ID");
                int idColumnItemID = a_ConfigureDataTable.indexOfColumn("ItemID");
                int indexColumnName = a_ConfigureDataTable.indexOfColumn("Name");
                int indexColumnValue = a_ConfigureDataTable.indexOfColumn("Value");
                int indexColumnVerifyRead = a_ConfigureDataTable.indexOfColumn("verifyRead");
                int configParamTore; //TreeID of this Configure Param
                // Declared outside the row loop and reset to -1 at the start of each row.
                int wpTore = -1;   //TreeID of the parameter which is used as reference
                int? iColumnIndexCbDisplay = null;
                int? iColumnIndexDisplayData = null;
                int? iColumnIndexDisplayArea = null;
                int? iColumnIndexCrossReferenceParameter = null;
                if (a_ConfigureDataTable.containsColumn("crossReferenceParameter"))
                {
                    iColumnIndexCrossReferenceParameter = a_ConfigureDataTable.indexOfColumn("crossReferenceParameter");
                }

                if (a_ConfigureDataTable.containsColumn("checkDisplay"))
                {
                    iColumnIndexCbDisplay = a_ConfigureDataTable.indexOfColumn("checkDisplay");
                    if (a_ConfigureDataTable.containsColumn("DisplayData"))
                    {
                        iColumnIndexDisplayData = a_ConfigureDataTable.indexOfColumn("DisplayData");
                    }
                }
                if (a_ConfigureDataTable.containsColumn("DisplayArea"))
                {
                    iColumnIndexDisplayArea = a_ConfigureDataTable.indexOfColumn("DisplayArea");
                }
                //Parse XML Testsheet to new list.
                for (int iRowCounter = 0; iRowCounter < a_ConfigureDataTable.rowCount; iRowCounter++)
                {
                    bool bCheckDisplay = false;
                    // The default is one empty area rather than an empty list, so items without a
                    // DisplayArea column still hold one entry.
                    List<string> displayArea = new List<string>() {""};
                    bool parameterSetShouldBeSuccessfull = true;
                    string strDisplayData = string.Empty;
                    string[] row = a_ConfigureDataTable.getRow(iRowCounter);
                    if (iColumnIndexCbDisplay != null)
                    {
                        bool.TryParse(row[Convert.ToInt16(iColumnIndexCbDisplay)], out bCheckDisplay);
                    }
                    if (iColumnIndexDisplayArea != null)
                    {
                        // Splitting keeps empty entries. "A;;B" gives { "A", "", "B" }.
                        displayArea = new List<string>(row[a_ConfigureDataTable.indexOfColumn("DisplayArea")].Split(new[] { ";" }, StringSplitOptions.None));
                    }
                    if (iColumnIndexDisplayData != null)
                    {
                        strDisplayData = row[Convert.ToInt16(iColumnIndexDisplayData)];
                    }
                    if (a_ConfigureDataTable.containsColumn("WriteShouldBeSuccessfull"))
                    {
                        if (row[a_ConfigureDataTable.indexOfColumn("WriteShouldBeSuccessfull")].ToLower() == "false")
                        {
                            parameterSetShouldBeSuccessfull = false;
                        }
                    }
                    int iPostWriteDelay;
                    // A missing or non-numeric delay is treated as 0 ms. The "PostWriteDelay [ms]"
                    // column must exist, though, because indexOfColumn is used without a check.
                    if (!int.TryParse(row[a_ConfigureDataTable.indexOfColumn("PostWriteDelay [ms]")], out iPostWriteDelay))
                    {
                        iPostWriteDelay = 0;
                    }


                    // An empty cross reference cell skips the lookup. A cross reference that
                    // cannot be found leaves wpTore at -1, and the row is then handled as a plain
                    // value row.
                    wpTore = -1;
                    if (iColumnIndexCrossReferenceParameter != null && row[Convert.ToInt16(iColumnIndexCrossReferenceParameter)] != "")
                    {
                        wpTore = searchForTreeID(row[Convert.ToInt16(iColumnIndexCrossReferenceParameter)], "WatchParam");
                    }
                    if (wpTore != -1)
                    {
                        configParamTore = searchForTreeID(row[idColumnItemID], "Configure_Param");
                        if (configParamTore != -1)
                        {
                            // Convert.ToInt32 and Convert.ToBoolean throw on malformed ID, ItemID
                            // or verifyRead cells. The caller catches this and reports the
                            // message.
                            m_configurationList.Add(new CConfigurationParameterItem(Convert.ToInt32(row[idColumnID]), Convert.ToInt32(row[idColumnItemID]), configParamTore, row[Convert.ToInt16(iColumnIndexCrossReferenceParameter)], wpTore, iRowCounter, iPostWriteDelay, row[indexColumnName], row[indexColumnValue], Convert.ToBoolean(row[indexColumnVerifyRead]), row[a_ConfigureDataTable.indexOfColumn("MessageBoxData")], bCheckDisplay, strDisplayData, displayArea, parameterSetShouldBeSuccessfull));
                        }
                        else
                        {
                            a_sFailText = m_rm.getString("strAbtVar") + row[indexColumnName] + m_rm.getString("strConfigParaNotFound");
                            return false;
                        }
                    }
                    //if there is a value, try to set the parameter whose id in column ItemID
                    else if (row[a_ConfigureDataTable.indexOfColumn("Value")] != "")
                    {
                        configParamTore = searchForTreeID(row[idColumnItemID], "Configure_Param");
                        if (configParamTore != -1)
                        {
                            m_configurationList.Add(new CConfigurationParameterItem(Convert.ToInt32(row[idColumnID]), Convert.ToInt32(row[idColumnItemID]), configParamTore, iRowCounter, iPostWriteDelay, row[indexColumnName], row[indexColumnValue], Convert.ToBoolean(row[indexColumnVerifyRead]), row[a_ConfigureDataTable.indexOfColumn("MessageBoxData")], bCheckDisplay, strDisplayData, displayArea, parameterSetShouldBeSuccessfull));
                        }
                        else
                        {
                            a_sFailText = m_rm.getString("strAbtVar") + row[indexColumnName] + m_rm.getString("strConfigParaNotFound");
                            return false;
                        }
                    }
                }
                a_sFailText = null;
                return true;
            }
            a_sFailText = null;
            return true;
        }

        /// <summary>
        /// Takes the content of the CTurboDataTable(Nr 1): Start_Param. List which shows the Values the user wants
        /// to set before the functiontest runs. Creates a new list with the parameters and values of the changed test sheet.
        /// </summary>
        /// <param name="a_XMLTestTable">DataSet of XML Testsheet </param>
        private bool loadStartParamTable(CTurboDataTable a_XMLTestTable, out string a_sFailText)
        {
            m_startParameter.Clear();
            bool parameterSetShouldBeSuccessfull = true;
            bool bCheckDisplay = false;
            // Only the first row of Start_Param is read, and it must exist. There is always at
            // most one start parameter.
            string[] row = a_XMLTestTable.getRow(0);
            string strDisplayData = string.Empty;
            List<string> displayArea = new List<string>() { "" };
            if (a_XMLTestTable.containsColumn("DisplayArea"))
            {
                displayArea = new List<string>(row[a_XMLTestTable.indexOfColumn("DisplayArea")].Split(new[] {";"},StringSplitOptions.None));
            }
            if (a_XMLTestTable.containsColumn("DisplayData"))
            {
                strDisplayData = row[a_XMLTestTable.indexOfColumn("DisplayData")];
            }

            if (a_XMLTestTable.containsColumn("checkDisplay"))
            {
                bool.TryParse(row[a_XMLTestTable.indexOfColumn("checkDisplay")], out bCheckDisplay);
            }

            if (a_XMLTestTable.containsColumn("WriteShouldBeSuccessfull"))
            {
                if (row[a_XMLTestTable.indexOfColumn("WriteShouldBeSuccessfull")].ToLower() == "false")
                {
                    parameterSetShouldBeSuccessfull = false;
                }
            }
            int configParamTore = searchForTreeID(row[a_XMLTestTable.indexOfColumn("ItemID")], "Start_Param");          
            a_sFailText = null;
            if (configParamTore != -1)
            {
                // The row index is fixed at 0. PostActionDelay must be an integer here, unlike
                // PostWriteDelay, which falls back to 0.
                m_startParameter.Add(new CStartParameterItem(Convert.ToInt32(row[a_XMLTestTable.indexOfColumn("ID")]), Convert.ToInt32(row[a_XMLTestTable.indexOfColumn("ItemID")]), configParamTore, 0, row[a_XMLTestTable.indexOfColumn("Name")], row[a_XMLTestTable.indexOfColumn("StartValue")], Convert.ToInt32(row[a_XMLTestTable.indexOfColumn("PostActionDelay [ms]")]), row[a_XMLTestTable.indexOfColumn("MessageBoxData")], bCheckDisplay, strDisplayData, displayArea, parameterSetShouldBeSuccessfull));
                return true;
            }
            a_sFailText = m_rm.getString("strToStartPara")+ row[a_XMLTestTable.indexOfColumn("Name")] + m_rm.getString("strTreeIDError");
            return false;
        }

        /// <summary>
        /// Renames outdated column names of the xml file which come from the predecessor testbaseadd f.e.
        /// PostActionDelay or PostWriteDelay
        /// </summary>
        /// <param name="a_strXMLTestPath">Filepath to the xml autotest.</param>
        private void renameOutdatedColumns(string a_strXMLTestPath)
        {
            CTurboDataSet TurboDataSet = new CTurboDataSet();
            TurboDataSet.readXml(a_strXMLTestPath);
            CTurboDataTable table = TurboDataSet.getTable("Configure_Param");
            // Renames the older German column headers to the names the loaders expect. The
            // TestConfiguration and Watch_Param tables are left unchanged.
            if (table != null && table.containsColumn("Wartezeit nach Schreibversuch [ms]"))
            {
                table.setColumnName(table.indexOfColumn("Wartezeit nach Schreibversuch [ms]"), "PostWriteDelay [ms]");
            }
            table = TurboDataSet.getTable("Start_Param");

            if (table != null && table.containsColumn("Wartezeit nach Aktionsstart [ms]"))
            {
                table.setColumnName(table.indexOfColumn("Wartezeit nach Aktionsstart [ms]"),"PostActionDelay [ms]");
            }
            TurboDataSet.saveXml(a_strXMLTestPath);
        }

        /// <summary>
        /// Loads all the relevant Data from an xml file and converts it to internal C# datasets.
        /// </summary>
        /// <param name="a_strXMLTestPath">Filepath to the xml autotest.</param>
        public void loadTestConfiguration(string a_strXMLTestPath)
        {
            // Rewrites the file on disk before reading it, so old column names are saved back
            // under their current names even when the load later fails.
            renameOutdatedColumns(a_strXMLTestPath);
            DisplayTestsActivated = false;//is used to check if the display Query and login should be done
            CTurboDataSet tds = new CTurboDataSet();
            tds.readXml(a_strXMLTestPath);
            //save filepath and filename in TestFileName and filePathName
            filePathName = a_strXMLTestPath;
            // Splits on '.', '\', '//' and ':', so the second to last piece is the file name
            // without its extension. Example: "C:\Tests\Motor.xml" gives { "C", "", "Tests",
            // "Motor", "xml" }, and TestFileName is "Motor". A dot inside the file name itself
            // cuts the name down to its last dotted part.
            string[] x = filePathName.Split(new[] { ".", "\\", "//" ,":"}, StringSplitOptions.None);
            TestFileName = x[x.Length - 2];
            generateSuccesfull = false;
            try
            {
                //load datasettable of testconfig worksheet
                mailAdressExists = proofMailAddyInTestConfigXML(tds.getTable("TestConfiguration"), out m_strFailText);
                // The result of loadTestDescription is ignored, so a missing "Testbeschreibung" or
                // a bad DataLoggerID does not stop the load.
                loadTestDescription(tds.getTable("TestConfiguration"));
                
                if (generateSuccesfull == true)
                {
                    //set flag back to false
                    generateSuccesfull = false;
                    //Load the activation, tree ids and lists for the datetime and configuration picture testing
                    DisplayTestsActivated = loadDisplayTestData(tds);
                    // Holds the display fail text apart because every validateTable call below
                    // overwrites m_strFailText. It is appended again at the end.
                    string strFailtextDisplay = m_strFailText;
                    //load set startvalue table - check if correct columns are included, else show generate error message
                    if (DisplayTestsActivated && validateTable(tds.getTable("Configure_Param"), new[] { "ID", "ItemID", "Name", "Value", "verifyRead", "MessageBoxData", "PostWriteDelay [ms]", "checkDisplay", "DisplayData", "DisplayArea" }, "Im Tabellenblatt Configure_Param fehlt die Spalte: " , out m_strFailText) || validateTable(tds.getTable("Configure_Param"), new[] { "ID", "ItemID", "Name", "Value", "verifyRead", "MessageBoxData", "PostWriteDelay [ms]" }, "Im Tabellenblatt Configure_Param fehlt die Spalte: " ,out m_strFailText))
                    {
                        // Configure_Param is loaded before Watch_Param and Start_Param. The first
                        // table that fails stops the chain and leaves its own fail text.
                        generateSuccesfull = loadConfigureParamTable(tds.getTable("Configure_Param"), out m_strFailText);
                        if (generateSuccesfull)
                        {
                            generateSuccesfull = false;
                            if (DisplayTestsActivated && validateTable(tds.getTable("Watch_Param"), new[] { "ID", "ItemID", "Name", "Pre_Values", "Active_Values", "Expected_Values", "TimeOut", "checkDisplay", "DisplayData", "DisplayArea" }, "Im Tabellenblatt Watch_Param fehlt die Spalte: " , out m_strFailText) || validateTable(tds.getTable("Watch_Param"), new[] { "ID", "ItemID", "Name", "Pre_Values", "Active_Values", "Expected_Values", "TimeOut" }, "Im Tabellenblatt Watch_Param fehlt die Spalte: " , out m_strFailText))
                            {
                                //Load watchparam table and check if it fits to xml-database. Show error message if not
                                generateSuccesfull = loadWatchParamTable(tds.getTable("Watch_Param"), out m_strFailText);
                                if (generateSuccesfull)
                                {
                                    generateSuccesfull = false;
                                    //load set startvalue table - check if correct columns are included, else show generate error message
                                    if (DisplayTestsActivated && validateTable(tds.getTable("Start_Param"), new[] { "ItemID", "ID", "Name", "StartValue", "PostActionDelay [ms]", "MessageBoxData", "checkDisplay", "DisplayData", "DisplayArea" }, "Im Tabellenblatt Start_Param fehlt die Spalte: " , out m_strFailText)
                                        ||
                                        validateTable(tds.getTable("Start_Param"), new[] { "ItemID", "ID", "Name", "StartValue", "PostActionDelay [ms]", "MessageBoxData" }, "Im Tabellenblatt Start_Param fehlt die Spalte: ", out m_strFailText))
                                    {
                                        generateSuccesfull = loadStartParamTable(tds.getTable("Start_Param"), out m_strFailText);                                           
                                    }
                                }
                            }
                        }
                    }
                    
                    // Joins the table fail text with the display fail text. Any text that is not
                    // empty here, including an invalid e-mail message from the mail check, marks
                    // the generation as failed.
                    m_strFailText += strFailtextDisplay;
                    if (m_strFailText != null && m_strFailText != "")
                    {
                        //if the display test fails, then set the generate successfull variable to false
                        generateSuccesfull = false;
                    }
                }
                //get the row count
                foreach (var table in tds.tables)
                {
                    // LineCount is never reset here, so loading a second file into the same
                    // instance adds to the earlier count.
                    LineCount += table.rowCount;
                }
            }
            catch (Exception e)
            {
                // Any exception, for example a missing table or a non-numeric ID, ends up as its
                // message in FailText with generateSuccesfull false.
                m_strFailText = e.Message;
                generateSuccesfull = false;
            }
        }

        /// <summary>
        /// Loads all the relevant Data for the descriptionFields one the frontend of the program.
        /// </summary>
        /// <param name="a_XMLTestTable"></param>
        /// <returns></returns>
        private bool loadTestDescription(CTurboDataTable a_XMLTestTable)
        {
            // Parameter documentation defaults to off when loading, although the field starts as
            // true. Only an explicit "true" in the sheet turns it back on.
            DocumentateParamLists = false;

            if (a_XMLTestTable.containsColumn("SaveTroFile"))
            {
                if (a_XMLTestTable.getRow(0)[a_XMLTestTable.indexOfColumn("SaveTroFile")].ToLower() == "true")
                {
                    saveTroFile = true;
                }
            }
            if (a_XMLTestTable.containsColumn("SaveDataLoggerData") && a_XMLTestTable.containsColumn("DataLoggerID"))
            {
                if (a_XMLTestTable.getRow(0)[a_XMLTestTable.indexOfColumn("SaveDataLoggerData")].ToLower() == "true")
                {
                    saveDataLoggerData = true;
                    int actualInt;
                    if (int.TryParse(a_XMLTestTable.getRow(0)[a_XMLTestTable.indexOfColumn("DataLoggerID")], out actualInt))
                    {
                        dataLoggerId = Convert.ToInt32(a_XMLTestTable.getRow(0)[a_XMLTestTable.indexOfColumn("DataLoggerID")]);
                    }
                    else return false;
                }
            }
            if (a_XMLTestTable.containsColumn("DataLoggerYAxis"))
            {
                m_DataLoggerYAxis = a_XMLTestTable.getRow(0)[a_XMLTestTable.indexOfColumn("DataLoggerYAxis")].Split(new[]{";"},StringSplitOptions.None);
            }
            if (a_XMLTestTable.containsColumn("DataLoggerXAxis"))
            {
                m_DataLoggerXAxis = a_XMLTestTable.getRow(0)[a_XMLTestTable.indexOfColumn("DataLoggerXAxis")].Split(new[] { ";" }, StringSplitOptions.None);
            }
            if (a_XMLTestTable.containsColumn("Anforderungen"))
            {
                // Spaces are removed and empty entries dropped. "R1; R2;;" becomes { "R1", "R2" },
                // and an empty cell gives an empty array.
                requirements = a_XMLTestTable.getRow(0)[a_XMLTestTable.indexOfColumn("Anforderungen")].Replace(" ",string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
            if (a_XMLTestTable.containsColumn("Mantiseintraege"))
            {
                mantisEntries = a_XMLTestTable.getRow(0)[a_XMLTestTable.indexOfColumn("Mantiseintraege")].Replace(" ", string.Empty).Split(new[] { ';' },StringSplitOptions.RemoveEmptyEntries);
            }

            if (a_XMLTestTable.containsColumn("SaveParamsToDocu"))
            {
                if (a_XMLTestTable.getRow(0)[a_XMLTestTable.indexOfColumn("SaveParamsToDocu")].ToLower() == "true")
                {
                    DocumentateParamLists = true;
                }
            }
            if (a_XMLTestTable.containsColumn("StopIfFailed"))
            {
                if (a_XMLTestTable.getRow(0)[a_XMLTestTable.indexOfColumn("StopIfFailed")].ToLower() == "true")
                {
                    stopIfFailed = true;
                }
            }
            if (a_XMLTestTable.containsColumn("Testbeschreibung"))
            {
                description = a_XMLTestTable.getRow(0)[a_XMLTestTable.indexOfColumn("Testbeschreibung")];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only for a valid SSP list of exactly 8 readable tree IDs, or for an SPI
        /// port that contains "com" or "usb". Every other case returns false, and some set
        /// m_strFailText.
        /// </summary>
        private bool loadDisplayTestData(CTurboDataSet TurboDataSet)
        {
            if (TurboDataSet.getTable("TestConfiguration").containsColumn("HowToCheckDisplay"))
            {
                if (TurboDataSet.getTable("TestConfiguration").getRow(0)[TurboDataSet.getTable("TestConfiguration").indexOfColumn("HowToCheckDisplay")].ToUpper() == "SSP" ||
                    TurboDataSet.getTable("TestConfiguration").getRow(0)[TurboDataSet.getTable("TestConfiguration").indexOfColumn("HowToCheckDisplay")].ToUpper() == "SPI")
                {
                    // This overwrites m_strFailText, which still holds the mail check result. On
                    // success it sets it to null and so clears an earlier invalid-email text.
                    if (validateTable(TurboDataSet.getTable("TestConfiguration"), new[] { "HowToCheckDisplay", "DisplayAdresses", "Device" }, "Für den Displaytest fehlt die Spalte: " , out m_strFailText))
                    {
                        DisplayAdresses = TurboDataSet.getTable("TestConfiguration").getRow(0)[TurboDataSet.getTable("TestConfiguration").indexOfColumn("DisplayAdresses")];
                        Device = TurboDataSet.getTable("TestConfiguration").getRow(0)[TurboDataSet.getTable("TestConfiguration").indexOfColumn("Device")];

                        if (TurboDataSet.getTable("TestConfiguration").getRow(0)[TurboDataSet.getTable("TestConfiguration").indexOfColumn("HowToCheckDisplay")].ToUpper() == "SSP")
                        {
                            this.HowToCheckDisplay = "SSP";
                            string[] snippetDisplayAdresses = DisplayAdresses.Split(new[] { ";" },StringSplitOptions.None);
                            // The SSP entry must hold exactly 8 addresses separated by ';'. Each
                            // one is looked up as a parameter ItemID in the tree.
                            if (snippetDisplayAdresses.Length == 8)
                            {
                                this.SSPDisplayAdresses = new List<int>();
                                for (int iRow = 0; iRow < snippetDisplayAdresses.Length; iRow++)
                                {
                                    if (searchForTreeID(snippetDisplayAdresses[iRow], "TestConfiguration") == -1)
                                    {
                                        m_strFailText = m_rm.getString("strTestAddError");
                                        break;
                                    }
                                    // The tree ID is looked up a second time and narrowed to
                                    // Int16, so a tree ID above 32767 throws an OverflowException.
                                    SSPDisplayAdresses.Add(Convert.ToInt16(searchForTreeID(snippetDisplayAdresses[iRow], "TestConfiguration")));
                                    // Returns true only after the eighth address. A failed lookup
                                    // breaks out of the loop and falls through to false.
                                    if (iRow == snippetDisplayAdresses.Length - 1)
                                        return true;
                                }
                            }
                            else
                            {
                                m_strFailText = m_rm.getString("strTestAddError");
                            }
                        }

                        else if (TurboDataSet.getTable("TestConfiguration").getRow(0)[TurboDataSet.getTable("TestConfiguration").indexOfColumn("HowToCheckDisplay")].ToUpper() == "SPI")
                        {
                            this.HowToCheckDisplay = "SPI";

                            DisplayComPort = TurboDataSet.getTable("TestConfiguration").getRow(0)[TurboDataSet.getTable("TestConfiguration").indexOfColumn("DisplayAdresses")];
                            // The check ignores case and only needs "com" or "usb" somewhere in
                            // the text. Otherwise the method returns false and adds no fail text.
                            if (DisplayComPort.ToLower().Contains("com") || DisplayComPort.ToLower().Contains("usb"))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        this.HowToCheckDisplay = string.Empty;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Takes the content of the CTurboDataTable(Nr 4): Watch_Param. List which shows the Values the user wants
        /// to watch after the functiontest runs. Creates a new list with the parameters and setvalues of the changed test sheet.
        /// </summary>
        /// <param name="a_XMLTestTable">DataSet of XML Testsheet</param>
        public bool loadWatchParamTable(CTurboDataTable a_XMLTestTable, out string a_sFailText)
        {
            // ActiveValuesExists is not reset with the list, so once it is true it stays true
            // across loads.
            m_watchList.Clear();
            if (a_XMLTestTable.rowCount > 0)
            {                
                int indexColumnID = a_XMLTestTable.indexOfColumn("ID");
                int indexColumnItemID = a_XMLTestTable.indexOfColumn("ItemID");
                int indexColumnName = a_XMLTestTable.indexOfColumn("Name");
                int indexColumnPreValue = a_XMLTestTable.indexOfColumn("Pre_Values");
                int indexColumnActiveValue = a_XMLTestTable.indexOfColumn("Active_Values");
                int indexColumnExpectedValue = a_XMLTestTable.indexOfColumn("Expected_Values");
                int indexColumnTimeOut = a_XMLTestTable.indexOfColumn("TimeOut");
                int? iColumnIndexCbDisplay = null;
                int? iColumnIndexDisplayData = null;

                if (a_XMLTestTable.containsColumn("checkDisplay"))
                {
                    iColumnIndexCbDisplay = a_XMLTestTable.indexOfColumn("checkDisplay");
                    if (a_XMLTestTable.containsColumn("DisplayData"))
                    {
                        iColumnIndexDisplayData = a_XMLTestTable.indexOfColumn("DisplayData");
                    }
                }
                //Parse XML Testsheet to new list.
                for (int iRowCounter = 0; iRowCounter < a_XMLTestTable.rowCount; iRowCounter++)
                {
                    int iWatchParamTreeId;
                    var row = a_XMLTestTable.getRow(iRowCounter);
                    //if no timeout value is found, set 0 as default
                    int iTimeOut;
                    // A missing or non-numeric timeout is treated as 0.
                    if (!int.TryParse(row[indexColumnTimeOut], out iTimeOut))
                    {
                        iTimeOut = 0;
                    }                                     
                    //set flag ActiveValuesExists if there is an active value
                    if (!ActiveValuesExists && row[a_XMLTestTable.indexOfColumn("Active_Values")] != "")
                    {
                        ActiveValuesExists = true;
                    }
                    //If there is a paramater in the list then try to parse parametro in the new list
                    if (row[indexColumnItemID] != "")
                    {
                        iWatchParamTreeId = searchForTreeID(row[indexColumnItemID], "WatchParam");
                        if (iWatchParamTreeId != -1)
                        {
                            // Display data is attached only when the checkDisplay, DisplayData and
                            // DisplayArea columns all exist. Otherwise the item is built without
                            // display fields.
                            if (!iColumnIndexCbDisplay.HasValue || !iColumnIndexDisplayData.HasValue || !a_XMLTestTable.containsColumn("DisplayArea"))
                            {
                                m_watchList.Add(new CMonitoringParameterItem(Convert.ToInt32(row[indexColumnID]), Convert.ToInt32(row[indexColumnItemID]), iWatchParamTreeId, iTimeOut, row[indexColumnName], row[indexColumnPreValue], row[indexColumnActiveValue], row[indexColumnExpectedValue]));
                            }
                            else
                            {
                                bool bCheckDisplay;
                                if (!bool.TryParse(row[Convert.ToInt16(iColumnIndexCbDisplay)],out bCheckDisplay))
                                {
                                    bCheckDisplay = false;
                                }
                                var displayArea = new List<string>(row[a_XMLTestTable.indexOfColumn("DisplayArea")].Split(new[] {";"},StringSplitOptions.None));
                                m_watchList.Add(new CMonitoringParameterItem(Convert.ToInt32(row[indexColumnID]), Convert.ToInt32(row[indexColumnItemID]), iWatchParamTreeId, iTimeOut, row[indexColumnName], row[indexColumnPreValue], row[indexColumnActiveValue], row[indexColumnExpectedValue], bCheckDisplay, row[Convert.ToInt16(iColumnIndexDisplayData)], displayArea));
                            }
                        }
                        else
                        {
                            //if the parameter whose id is in column ItemID is not found, set the fail text and exit
                            a_sFailText = m_rm.getString("strAbtVar") + row[indexColumnName] + m_rm.getString("strWatchParaNotFound");
                            return false;
                        }
                    }
                }
                a_sFailText = null;
                return true;
            }
            a_sFailText = null;
            return true;
        }


        private bool proofMailAddyInTestConfigXML(CTurboDataTable a_XMLTestTable, out string a_sFailText)
        {
            if (a_XMLTestTable != null)
            {
                if (a_XMLTestTable.containsColumn("Email testbericht"))
                {
                    //Save email adress.
                    int columnIndexEmail = a_XMLTestTable.indexOfColumn("Email testbericht");
                    this.mailAdresses = a_XMLTestTable.getRow(0)[columnIndexEmail];
                    //Check if email paasway sense.
                    if ((this.mailAdresses.Contains("@") && this.mailAdresses.Contains(".")))
                    {
                        string[] emailSnippletts = this.mailAdresses.Split(new char[] { '@', '.' });
                        if (emailSnippletts[0] != "" && emailSnippletts[1] != "" && emailSnippletts[2] != "")
                        {
                            this.generateSuccesfull = true;
                            a_sFailText = null;
                            return true;
                        }
                        // An invalid address still keeps generateSuccesfull true, so the rest of
                        // the tables load. The failure comes back only through the fail text.
                        this.generateSuccesfull = true;
                        a_sFailText = m_rm.getString("strInvalidEmail");
                        return false;
                    }
                    this.generateSuccesfull = true;
                    a_sFailText = m_rm.getString("strInvalidEmail");
                    return false;
                }
                this.generateSuccesfull = false;
                a_sFailText = m_rm.getString("strEmailTestReportError");
                return false;
            }
            this.generateSuccesfull = false;
            a_sFailText = m_rm.getString("strTestConfigWorksheetError");
            return false;
        }

        /// <summary>
        /// Saves the XmlDocument specified
        /// </summary>
        /// <param name="a_strFilePath">Path to xml file</param>
        /// <returns>True - everything is fine / False - Filepath wrong</returns>
        public bool saveAsXml(string a_strFilePath)
        {

            //if the filepath doesn't exist then return false
            string[] strSnippletArrayFilePath = a_strFilePath.Split(new[] { "\\", "//" }, StringSplitOptions.None);
            string strCalloutFilePath = "";
            for (int iSnippletCounter = 0; iSnippletCounter < strSnippletArrayFilePath.Length - 1; iSnippletCounter++)
            {
                strCalloutFilePath += strSnippletArrayFilePath[iSnippletCounter] + "\\";
            }
            if (Directory.Exists(strCalloutFilePath))
            {
                //Create Dataset for the Testconfigurator
                CTurboDataSet autoTestXmlDataset = new CTurboDataSet();

                #region buildxmldatabase
                //Build the datatabase that will finaly be saved as xml
                CTurboDataTable dataTableTestConfig = new CTurboDataTable("TestConfiguration");
                addListOfColumnsToTable(dataTableTestConfig, new[] { "Email testbericht", "Testbeschreibung", "HowToCheckDisplay", "DisplayAdresses", "Device","Anforderungen", "Mantiseintraege", "SaveDataLoggerData", "DataLoggerID", "SaveParamsToDocu", "StopIfFailed", "SaveTroFile", "DataLoggerYAxis", "DataLoggerXAxis" });

                CTurboDataTable dataTableStartParameter = new CTurboDataTable("Start_Param");
                addListOfColumnsToTable(dataTableStartParameter, new[] { "ID", "ItemID", "Name", "StartValue", "PostActionDelay [ms]", "MessageBoxData", "checkDisplay", "DisplayData", "DisplayArea", "WriteShouldBeSuccessfull" });

                CTurboDataTable dataTableConfigureParameter = new CTurboDataTable("Configure_Param");
                addListOfColumnsToTable(dataTableConfigureParameter, new[] { "ID", "ItemID", "Name", "Value", "verifyRead", "MessageBoxData", "PostWriteDelay [ms]", "checkDisplay", "DisplayData", "DisplayArea", "WriteShouldBeSuccessfull", "crossReferenceParameter" });

                CTurboDataTable dataTableWatchParameter = new CTurboDataTable("Watch_Param");
                addListOfColumnsToTable(dataTableWatchParameter, new[] { "ID", "ItemID", "Name", "Pre_Values", "Active_Values", "Expected_Values", "Type", "TimeOut", "checkDisplay", "DisplayData", "DisplayArea" });

                autoTestXmlDataset.addTable(dataTableTestConfig);
                autoTestXmlDataset.addTable(dataTableStartParameter);
                autoTestXmlDataset.addTable(dataTableConfigureParameter);
                autoTestXmlDataset.addTable(dataTableWatchParameter);


                CTurboDataTable dataTableTestConfiguration = autoTestXmlDataset.getTable("TestConfiguration");
                dataTableTestConfiguration.addRow(new[] { mailAdresses,
                                                          description,
                                                          HowToCheckDisplay,
                                                          DisplayAdresses,
                                                          Device,
                                                          string.Join(";", requirements),
                                                          string.Join(";", mantisEntries),
                                                          saveDataLoggerData.ToString(),
                                                          dataLoggerId.ToString(),
                                                          DocumentateParamLists.ToString(),
                                                          this.stopIfFailed.ToString(),
                                                          saveTroFile.ToString(),
                                                          m_DataLoggerYAxis != null ? string.Join(";", m_DataLoggerYAxis) : string.Empty,
                                                          m_DataLoggerXAxis != null ? string.Join(";", m_DataLoggerXAxis) : string.Empty});

                // Empty lists still write one blank row, which keeps the table in the saved XML.
                // These blank rows have fewer cells than the table has columns.
                if (startParameterList.Count == 0)
                {
                    autoTestXmlDataset.getTable("Start_Param").addRow(new string[9]);
                }
                else
                {
                    // Casting in the foreach throws if the list holds an item of another type.
                    foreach (CStartParameterItem item in startParameterList)
                    {
                        autoTestXmlDataset.getTable("Start_Param").addRow(
                            new[]{
                                item.id.ToString(),
                                item.itemId.ToString(),
                                item.name,
                                item.rawValue,
                                item.PostActionDelay.ToString(),
                                item.messageBoxData,
                                item.isDisplayCheckEnabled.ToString(),
                                string.Join(";",item.displayData),
                                string.Join(";",item.displayArea),   
                                item.checkWriteSuccess.ToString()});
                    }
                }

                if (configurationList.Count == 0)
                {
                    autoTestXmlDataset.getTable("Configure_Param").addRow(new string[10]);
                }
                else
                {
                    foreach (CConfigurationParameterItem item in configurationList)
                    {
                        autoTestXmlDataset.getTable("Configure_Param").addRow(
                            new[]{
                                item.id.ToString(),
                                item.itemId.ToString(),
                                item.name,
                                item.rawValue,
                                item.verifyRead.ToString(),
                                item.messageBoxData,
                                item.PostWriteDelay.ToString(),
                                item.isDisplayCheckEnabled.ToString(),
                                string.Join(";",item.displayData),
                                string.Join(";",item.displayArea),  
                                item.checkWriteSuccess.ToString(),  
                                item.crossReferenceParameterID});
                    }
                }

                if (monitoringParameterList.Count == 0)
                {
                    autoTestXmlDataset.getTable("Watch_Param").addRow(new string[10]);
                }
                else
                {
                    foreach (CMonitoringParameterItem item in monitoringParameterList)
                    {
                        autoTestXmlDataset.getTable("Watch_Param").addRow(
                            new[]{
                                item.id.ToString(),
                                item.itemId.ToString(),
                                item.name,
                                string.Join(",",item.preValues),
                                string.Join(",",item.activeValues),
                                string.Join(",",item.expectedValues),
                                item.type,
                                item.timeOut.ToString(),
                                item.isDisplayCheckEnabled.ToString(),
                                string.Join(";",item.displayData),
                                string.Join(";",item.displayArea)
                            });
                    }
                }

                #endregion
                autoTestXmlDataset.saveXml(a_strFilePath);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Search for a valid ID in the datatree. If this variable exists then return the Id. Else value is -1.
        /// </summary>
        /// <param name="ItemIdString">The Itemid for this specific variable.</param>
        /// <param name="a_tableName">The name of the table whose entries are to be checked.</param>
        /// <returns>The id of the corresponding tree node, -1 if none was found</returns>
        private int searchForTreeID(string ItemIdString, string a_tableName)
        {
            //If the id string is empty then don't proceed the function.
            if (ItemIdString != "")
            {
                //Find variable in Variable search tree.  
                foreach (IBaseTreeNode foundnode in m_DataBase.currentTreeTable.nodeList)
                {
                    //Search only in parameter nodes
                    if (foundnode.treeItemType == TTreeItemTypes.CParam)
                    {
                        //If a node with the ID of the ItemId string is found then return it if it is readable or should be written (later check), if the check connmand isn't written in the autotest xml
                        if (Convert.ToInt32(ItemIdString) == foundnode.treeItemParameter.id)
                        {    
                            // Parameters written by Start_Param or Configure_Param are accepted
                            // even when they are not readable. For watched parameters and display
                            // addresses, the node must be readable.
                            if ((foundnode.isItemReadable) || a_tableName == "Start_Param" || a_tableName=="Configure_Param")
                            {
                                return foundnode.id;
                            }
                        }
                    }   
                }
            }
            return -1;
        }


        /// <summary>
        /// Checks if the colum names which were entered exist as xml column name 
        /// </summary>       
        public bool validateTable(CTurboDataTable a_XmlTable, string[] a_strColumns , string a_strWarning, out string a_sFailText)
        {
            if (a_XmlTable != null)
            {
                if (a_strColumns != null)
                {
                    foreach (var column in a_strColumns)
                    {
                        if (!a_XmlTable.containsColumn(column))
                        {
                            a_sFailText = a_strWarning + column;
                            return false;
                        }
                    }
                    a_sFailText = null;
                    return true;
                }
                // This fixed English text does not go through the resource manager, unlike the
                // other messages.
                a_sFailText = "There must be at least one column name entered.";
                return false;
            }
            a_sFailText = m_rm.getString("strWorksheetError");
            return false;
        }
    }
}
