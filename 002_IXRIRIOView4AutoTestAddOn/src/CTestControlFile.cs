using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4.AutoTestAddOn
{
  /// <summary>
  /// A test control file: the table "Testconfiguration" lists the tests to run (ID, Test,
  /// "Anzahl Durchfuehrung" = how often) and "Testfiles" the file of each test (TestName, FilePath,
  /// relative to the control file or absolute). A listed file may be another control file.
  /// </summary>
  public class CTestControlFile
    : CTurboDataSetFileBase<CTestControlFile>
  {
    private const string TEST_CONFIGURATION_TABLE = "Testconfiguration";
    private const string TEST_FILES_TABLE = "Testfiles";
    private const string ID_COLUMN = "ID";
    private const string TEST_COLUMN = "Test";
    private const string COUNT_COLUMN = "Anzahl Durchfuehrung";
    private const string TEST_NAME_COLUMN = "TestName";
    private const string FILE_PATH_COLUMN = "FilePath";

    /// <summary>(index, test name, execution count) in the order of execution.</summary>
    public IList<Tuple<string, string, string>> testConfiguration { get; } = new List<Tuple<string, string, string>>();

    /// <summary>The file of each test by its name.</summary>
    public IDictionary<string, string> testFiles { get; } = new Dictionary<string, string>();

    protected override void Load(CTurboDataSet a_turboDataSet)
    {
      CTurboDataTable configuration = a_turboDataSet.getTable(TEST_CONFIGURATION_TABLE);
      for (int i = 0; i < configuration.rowCount; i++)
      {
        string strIndex = configuration.containsColumn(ID_COLUMN) ? configuration.getItem(ID_COLUMN, i) : i.ToString();
        testConfiguration.Add(new Tuple<string, string, string>(strIndex, configuration.getItem(TEST_COLUMN, i), configuration.getItem(COUNT_COLUMN, i)));
      }
      CTurboDataTable files = a_turboDataSet.getTable(TEST_FILES_TABLE);
      for (int i = 0; i < files.rowCount; i++)
      {
        testFiles[files.getItem(TEST_NAME_COLUMN, i)] = files.getItem(FILE_PATH_COLUMN, i);
      }
    }

    protected override void Save(CTurboDataSet a_turboDataSet)
    {
      CTurboDataTable configuration = new CTurboDataTable(TEST_CONFIGURATION_TABLE);
      configuration.addColumn(ID_COLUMN);
      configuration.addColumn(TEST_COLUMN);
      configuration.addColumn(COUNT_COLUMN);
      foreach (Tuple<string, string, string> entry in testConfiguration)
      {
        configuration.addRow(entry.Item1, entry.Item2, entry.Item3);
      }
      a_turboDataSet.addTable(configuration);

      CTurboDataTable files = new CTurboDataTable(TEST_FILES_TABLE);
      files.addColumn(TEST_NAME_COLUMN);
      files.addColumn(FILE_PATH_COLUMN);
      foreach (KeyValuePair<string, string> file in testFiles)
      {
        files.addRow(file.Key, file.Value);
      }
      a_turboDataSet.addTable(files);
    }

    /// <summary>Whether the file exists and holds both tables of a control file.</summary>
    public static bool isControlFile(string a_strFileName)
    {
      if (!File.Exists(a_strFileName)) return false;
      try
      {
        CTurboDataSet dataSet = new CTurboDataSet();
        dataSet.readXml(a_strFileName);
        return dataSet.getTable(TEST_CONFIGURATION_TABLE) != null && dataSet.getTable(TEST_FILES_TABLE) != null;
      }
      catch (Exception)
      {
        return false;
      }
    }
  }
}
