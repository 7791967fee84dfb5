/*
 * Holds the contents of a test file as four tables of string rows: test configuration, watch,
 * start and configure parameters. Load and Save override the CTurboDataSetFileBase hooks. Load
 * appends each row of the four named tables to the matching list, and Save writes the lists back
 * as new tables whose columns come from fixed column-name arrays. Rows stay raw string arrays, so
 * callers address columns by index and must keep each row in the order of its column-name array.
 * isTestFile checks a path for the four tables without building an instance.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.Common;
using IXRIRIO.Common.TypeExtensions;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOn.Funktionstest
{
  public class CTestFile
    : CTurboDataSetFileBase<CTestFile>
  {
    #region Private Fields
    /// <summary>
    /// Load, Save and isTestFile all look tables up by these names, so renaming one stops existing
    /// files from being recognised or read.
    /// </summary>
    private const string CONFIGURE_PARAM_TABLE = "Configure_Param";
    private const string START_PARAM_TABLE = "Start_Param";
    private const string TEST_CONFIGURATION_TABLE = "TestConfiguration";
    private const string WATCH_PARAM_TABLE = "Watch_Param";

    /// <summary>
    /// Save writes these strings as column headers exactly as given, including spaces and unit
    /// suffixes such as " [ms]".
    /// </summary>
    private const string ID_COLUMN = "ID";
    private const string ITEM_ID_COLUMN = "ItemID";
    private const string NAME_COLUMN = "Name";
    private const string VALUE_COLUMN = "Value";
    private const string VERIFY_READ_COLUMN = "verifyRead";
    private const string MESSAGE_BOX_DATA_COLUMN = "MessageBoxData";
    private const string POST_WRITE_DELAY_COLUMN = "PostWriteDelay [ms]";
    private const string CHECK_DISPLAY_COLUMN = "checkDisplay";
    private const string DISPLAY_DATA_COLUMN = "DisplayData";
    private const string DISPLAY_AREA_COLUMN = "DisplayArea";
    private const string WRITE_SHOULD_BE_SUCCESSFULL_COLUMN = "WriteShouldBeSuccessfull";

    private const string START_VALUE_COLUMN = "StartValue";
    private const string POST_ACTION_DELAY_COLUMN = "PostActionDelay [ms]";

    private const string PRE_VALUES_COLUMN = "Pre_Values";
    private const string ACTIVE_VALUES_COLUMN = "Active_Values";
    private const string EXPECTED_VALUES_COLUMN = "Expected_Values";
    private const string TYPE_COLUMN = "Type";
    private const string TIME_OUT_COLUMN = "TimeOut";

    private const string EMAIL_COLUMN = "Email testbericht";
    private const string TEST_DESCRIPTION_COLUMN = "Testbeschreibung";
    private const string HOW_TO_CHECK_DISPLAY_COLUMN = "HowToCheckDisplayColumn";
    private const string DISPLAY_ADRESSES_COLUMN = "DisplayAdressess";
    private const string DEVICE_COLUMN = "Device";
    private const string REQUIREMENT_COLUMN = "Anforderungen";
    private const string MANTIS_ENTRIES_COLUMN = "Mantiseintraege";
    private const string SAVE_DATA_LOGGER_DATA_COLUMN = "SaveDataLoggerData";
    private const string DATA_LOGGER_ID_COLUMN = "DataLoggerID";
    private const string SAVE_PARAMS_TO_DOCU_COLUMN = "SaveParamsToDocu";

    // Configure_Param
    private List<string[]> m_configurationParameter = new List<string[]>();
    /// <summary>
    /// This order fixes what each index of a configure row means, e.g. index 3 is Value, index 4
    /// verifyRead and index 6 PostWriteDelay [ms].
    /// </summary>
    private string[] m_configurationParameterColumnNames = new string[] { ID_COLUMN, ITEM_ID_COLUMN, NAME_COLUMN, VALUE_COLUMN, VERIFY_READ_COLUMN, MESSAGE_BOX_DATA_COLUMN, POST_WRITE_DELAY_COLUMN, CHECK_DISPLAY_COLUMN, DISPLAY_DATA_COLUMN, DISPLAY_AREA_COLUMN, WRITE_SHOULD_BE_SUCCESSFULL_COLUMN };

    // Start_Param
    private List<string[]> m_startParameter = new List<string[]>();
    /// <summary>
    /// In start rows index 3 is StartValue and index 4 PostActionDelay [ms]. There is no verifyRead
    /// column, so checkDisplay sits at index 6 here but at index 7 in configure rows.
    /// </summary>
    private string[] m_startParameterColumnNames = new string[] { ID_COLUMN, ITEM_ID_COLUMN, NAME_COLUMN, START_VALUE_COLUMN, POST_ACTION_DELAY_COLUMN, MESSAGE_BOX_DATA_COLUMN, CHECK_DISPLAY_COLUMN, DISPLAY_DATA_COLUMN, DISPLAY_AREA_COLUMN, WRITE_SHOULD_BE_SUCCESSFULL_COLUMN };

    // TestConfiguration
    private List<string[]> m_testConfiguration = new List<string[]>();
    /// <summary>
    /// This table has no ID column, so index 0 of a row is the Email testbericht value. Two entries
    /// are literals rather than constants, so Save writes the headers "HowToCheckDisplay" and
    /// "DisplayAdresses".
    /// </summary>
    private string[] m_testConfigurationColumnNames = new string[] { EMAIL_COLUMN, TEST_DESCRIPTION_COLUMN, "HowToCheckDisplay", "DisplayAdresses", DEVICE_COLUMN, REQUIREMENT_COLUMN, MANTIS_ENTRIES_COLUMN, SAVE_DATA_LOGGER_DATA_COLUMN, DATA_LOGGER_ID_COLUMN, SAVE_PARAMS_TO_DOCU_COLUMN };

    // Watch_Param
    private List<string[]> m_watchParameter = new List<string[]>();
    /// <summary>
    /// In watch rows indexes 3 to 5 hold Pre_Values, Active_Values and Expected_Values, index 6
    /// Type and index 7 TimeOut.
    /// </summary>
    private string[] m_watchParameterColumnNames = new string[] { ID_COLUMN, ITEM_ID_COLUMN, NAME_COLUMN, PRE_VALUES_COLUMN, ACTIVE_VALUES_COLUMN, EXPECTED_VALUES_COLUMN, TYPE_COLUMN, TIME_OUT_COLUMN, CHECK_DISPLAY_COLUMN, DISPLAY_DATA_COLUMN, DISPLAY_AREA_COLUMN };
    #endregion //Private Fields

    #region Public Properties
    /// <summary>
    /// Returns the live list rather than a copy, so rows that callers add or change here are
    /// exactly what Save writes.
    /// </summary>
    public List<string[]> configurationParameter
    {
      get
      {
        return m_configurationParameter;
      }
    }

    public List<string[]> startParameter
    {
      get
      {
        return m_startParameter;
      }
    }

    public List<string[]> testConfiguration
    {
      get
      {
        return m_testConfiguration;
      }
    }

    public List<string[]> watchParameter
    {
      get
      {
        return m_watchParameter;
      }
    }
    #endregion //Public Properties

    #region OverridenMethods
    /// <summary>
    /// Rows are appended to the existing lists without clearing them first, and their lengths are
    /// not checked against the column-name arrays.
    /// </summary>
    protected override void Load(CTurboDataSet a_turboDataSet)
    {
      a_turboDataSet.getTable(TEST_CONFIGURATION_TABLE).foreachRowDo(item =>
      {
        m_testConfiguration.Add(item);
      });

      a_turboDataSet.getTable(WATCH_PARAM_TABLE).foreachRowDo(item =>
      {
        m_watchParameter.Add(item);
      });

      a_turboDataSet.getTable(START_PARAM_TABLE).foreachRowDo(item =>
      {
        m_startParameter.Add(item);
      });

      a_turboDataSet.getTable(CONFIGURE_PARAM_TABLE).foreachRowDo(item =>
      {
        m_configurationParameter.Add(item);
      });
    }

    /// <summary>
    /// Each table is built fresh: first the columns from its name array, then every row, then it is
    /// added to the data set. The write order differs from Load's order, which does not matter
    /// because Load finds tables by name.
    /// </summary>
    protected override void Save(CTurboDataSet a_turboDataSet)
    {
      // TestConfiguration
      CTurboDataTable turboDataTable = new CTurboDataTable(TEST_CONFIGURATION_TABLE);
      foreach (string s in m_testConfigurationColumnNames)
      {
        turboDataTable.addColumn(s);
      }

      foreach (string[] s in m_testConfiguration)
      {
        turboDataTable.addRow(s);
      }
      a_turboDataSet.addTable(turboDataTable);

      // Configure_Param
      turboDataTable = new CTurboDataTable(CONFIGURE_PARAM_TABLE);
      foreach (string s in m_configurationParameterColumnNames)
      {
        turboDataTable.addColumn(s);
      }

      foreach (string[] s in m_configurationParameter)
      {
        turboDataTable.addRow(s);
      }
      a_turboDataSet.addTable(turboDataTable);

      // Start_Param
      turboDataTable = new CTurboDataTable(START_PARAM_TABLE);
      foreach (string s in m_startParameterColumnNames)
      {
        turboDataTable.addColumn(s);
      }

      foreach (string[] s in m_startParameter)
      {
        turboDataTable.addRow(s);
      }
      a_turboDataSet.addTable(turboDataTable);

      // Watch_Param
      turboDataTable = new CTurboDataTable(WATCH_PARAM_TABLE);
      foreach (string s in m_watchParameterColumnNames)
      {
        turboDataTable.addColumn(s);
      }

      foreach (string[] s in m_watchParameter)
      {
        turboDataTable.addRow(s);
      }
      a_turboDataSet.addTable(turboDataTable);
    }
    #endregion //OverridenMethods

    #region PublicFunctions
    /// <summary>
    /// Tests if Filename given opens and filters with all table names
    /// </summary>
    public static bool isTestFile(string a_strFileName)
    {
      // A missing path returns false before any read is attempted.
      if (!System.IO.File.Exists(a_strFileName)) return false;

      var tds = new CTurboDataSet();
      tds.readXml(a_strFileName);
      // The file counts as a test file only when all four tables are present; their columns and
      // rows are not inspected, so empty tables still pass.
      if (tds.getTable(WATCH_PARAM_TABLE) != null && tds.getTable(TEST_CONFIGURATION_TABLE) != null && tds.getTable(START_PARAM_TABLE) != null && tds.getTable(CONFIGURE_PARAM_TABLE) != null)
        return true;

      return false;
    }
    #endregion
  }
}
