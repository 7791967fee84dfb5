using System;
using System.Collections.Generic;


namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel
{
  /// <summary>
  /// Base class for the entries of an AutomaticTest
  /// </summary>
  public class CAutoTestBasisParameter : IAutoTestAddOnParameter
  {
    #region Constructor
    /// <summary>
    /// Constructor without nameId
    /// </summary>
    public CAutoTestBasisParameter(int a_nItemID, int a_nTreeId)
    {
      // Only item and tree ids are set here; id and name keep their defaults of 0 and null.
      this.itemId = a_nItemID;
      this.treeId = a_nTreeId;
    }
    /// <summary>
    /// Constructor with nameId
    /// </summary>
    public CAutoTestBasisParameter(int a_nID, int a_nItemID, int a_nTreeId, string a_strName) : this(a_nItemID, a_nTreeId)
    {
      this.id = a_nID;
      this.name = a_strName;
    }

    public CAutoTestBasisParameter(int a_nID, int a_nItemID, int a_nTreeId, string a_strName, 
      bool a_checkDisplay, string a_DisplayData, List<string> a_AreaToCheck) : this(a_nID, a_nItemID, a_nTreeId, a_strName)
    {
      isDisplayCheckEnabled = a_checkDisplay;
      // Display data is split on semicolons with empty entries kept, so "a;;b" gives three entries
      // with an empty middle one. A null string throws here.
      displayData = new List<string>(a_DisplayData.Split(new string[] { ";" }, StringSplitOptions.None));
      // The caller's list is stored, not copied, so later changes to it show up here.
      displayArea = a_AreaToCheck;
    }
    #endregion

    #region Parameters
    /// <summary>
    /// The Area on the display to check
    /// </summary>
    public List<string> displayArea
    {
      get
      {
        return m_displayArea;
      }
      set
      {
        m_displayArea = value;
      }
    }

    /// <summary>
    /// The displayData wich should arrive at this position.
    /// </summary>
    public List<string> displayData
    {
      get
      {
        return m_displayData;
      }
      set
      {
        m_displayData = value;
      }
    }

    /// <summary>
    /// The Name of the Parameter
    /// </summary>
    public string name { get; private set; }

    /// <summary>
    /// Unique ID of the parameter itself
    /// </summary>
    public int id { get; set; }

    /// <summary>
    /// Unique ID of the Parameter in Trovis
    /// </summary>
    public int itemId { get; private set; }

    /// <summary>
    /// Tree ID of the file
    /// </summary>
    public int treeId { get; private set; }

    /// <summary>
    /// Should the display also be compared
    /// </summary>
    public bool isDisplayCheckEnabled { get; set; }
    #endregion Parameters

    #region Variables
    /// <summary>
    /// The Area on the display to check
    /// </summary>
    private List<string> m_displayArea = new List<string>();

    /// <summary>
    /// The displayData wich should arrive at this position.
    /// </summary>
    private List<string> m_displayData = new List<string>();
    #endregion
  }

  /// <summary>
  /// Class which represents an Configuration-Entry for Automatic Test
  /// </summary>
  public class CConfigurationParameterItem : CAutoTestBasisParameter
  {

    /// <summary>
    /// New entries check write success and write "0" unless told otherwise.
    /// </summary>
    private bool m_checkWriteSuccess = true;
    private string m_strRawValue = "0";
    private string m_crossReferenceParameterID = string.Empty;
    private string m_crossReferenceParameterValue = "";
    private bool  m_isCrossReferenceUpdated = false;
    #region Constructor
    /// <summary>
    /// Standard-Constructor for a CAutomaticTest Entry
    /// </summary>
    /// <param name="a_nId">Unique ID of the Parameter in the XML-File</param>
    /// <param name="a_nItemId">ID of the Item in the Trovis</param>
    public CConfigurationParameterItem(int a_nId, int a_nItemId, int a_nTreeId, string a_strName) : base(a_nId, a_nItemId, a_nTreeId, a_strName)
    { }

    /// <summary>
    /// Standard-Constructor for a CAutomaticTest Entry
    /// </summary>
    /// <param name="a_nID">Unique ID of the Parameter in the XML-File</param>
    /// <param name="a_nItemID">ID of the Item in the Trovis</param>
    public CConfigurationParameterItem(int a_nID, int a_nItemID, int a_nTreeId, int a_nActualRow, int a_PostWriteDelay, string a_strName,
      string a_nValue, bool a_bVerifyRead, string a_MessageBoxData, bool a_writeShouldBeSuccessfull = true) : base(a_nID, a_nItemID, a_nTreeId, a_strName)
    {
      actualRowInXML = a_nActualRow;

      // PostWriteDelay is only set by the longer constructors; the short one leaves it 0.
      PostWriteDelay = a_PostWriteDelay;

      rawValue = a_nValue;

      verifyRead = a_bVerifyRead;

      messageBoxData = a_MessageBoxData;

      checkWriteSuccess = a_writeShouldBeSuccessfull;
    }

    ///  <summary>
    ///  Standard-Constructor for a CAutomaticTest Entry
    ///  </summary>
    ///  <param name = "a_nID" > Unique ID of the Parameter in the XML-File</param>
    ///  <param name = "a_nItemID" > ID of the Item in the Trovis</param>
    public CConfigurationParameterItem(int a_nID, int a_nItemID, int a_nTreeId, int a_nActualRow, int a_PostWriteDelay, string a_strName,
    string a_nValue, bool a_bVerifyRead, string a_MessageBoxData, bool a_checkDisplay, string a_DisplayData, List<string> a_AreaToCheck, bool a_writeShouldBeSuccessfull = true) : base
    (a_nID, a_nItemID, a_nTreeId, a_strName, a_checkDisplay, a_DisplayData, a_AreaToCheck)
    {
      actualRowInXML = a_nActualRow;

      PostWriteDelay = a_PostWriteDelay;

      rawValue = a_nValue;

      verifyRead = a_bVerifyRead;

      messageBoxData = a_MessageBoxData;

      checkWriteSuccess = a_writeShouldBeSuccessfull;
    }

    /// <summary>
    /// Standard-Constructor for a CAutomaticTest Entry
    /// </summary>
    /// <param name="a_nID">Unique ID of the Parameter in the XML-File</param>
    /// <param name="a_nItemID">ID of the Item in the Trovis</param>
    public CConfigurationParameterItem(int a_nID, int a_nItemID, int a_nTreeId, string a_strCrossReferenceParameterID, int a_nCrossReferenceParameterTID, int a_nActualRow, int a_PostWriteDelay, string a_strName,
    string a_nValue, bool a_bVerifyRead, string a_MessageBoxData, bool a_checkDisplay, string a_DisplayData, List<string> a_AreaToCheck, bool a_writeShouldBeSuccessfull = true)
      : base(a_nID, a_nItemID, a_nTreeId, a_strName, a_checkDisplay, a_DisplayData, a_AreaToCheck)
    {
      actualRowInXML = a_nActualRow;

      PostWriteDelay = a_PostWriteDelay;

      rawValue = a_nValue;

      verifyRead = a_bVerifyRead;

      messageBoxData = a_MessageBoxData;

      checkWriteSuccess = a_writeShouldBeSuccessfull;

      // Only this constructor sets the cross reference; the others keep an empty ID and a TID of
      // 0.
      crossReferenceParameterID = a_strCrossReferenceParameterID;

      crossReferenceParameterTID = a_nCrossReferenceParameterTID;
    }
    #endregion
    #region Parameters

    /// <summary>
    /// row position in AutomaticTest.xml file
    /// </summary>
    public int actualRowInXML { get; private set; }

    /// <summary>
    /// Checks the post acknowledgement of the TLT to see if the writing was successfull, like it should be.
    /// </summary>
    public bool checkWriteSuccess
    {
      get
      {
        return m_checkWriteSuccess;
      }
      set
      {
        m_checkWriteSuccess = value;
      }
    }

    /// <summary>
    /// Message-Box data when item was changed
    /// </summary>
    public string messageBoxData { get; private set; }

    /// <summary>
    /// The Value to either write or read
    /// </summary>
    public string rawValue
    {
      get
      {
        return m_strRawValue;
      }
      set
      {
        m_strRawValue = value;
      }
    }

    /// <summary>
    /// Should the Value be read after Writing?
    /// </summary>
    public bool verifyRead { get; set; }

    /// <summary>
    /// how long to wait after write 
    /// </summary>
    public int PostWriteDelay { get; set; }

    public string crossReferenceParameterID { 
      get 
      {
        return m_crossReferenceParameterID;
      }
      set 
      {
        m_crossReferenceParameterID = value;
      }
    }
    public int crossReferenceParameterTID { get; set; }

    /// <summary>
    /// Setting a cross-reference value also overwrites rawValue and marks the entry as updated; the
    /// flag is never reset within this class.
    /// </summary>
    public string crossReferenceParameterValue
    {
      get
      {
        return m_crossReferenceParameterValue;
      }
      set
      {
        rawValue = value;
        m_crossReferenceParameterValue = value;
        m_isCrossReferenceUpdated =  true;
      }
    }

    public bool isCrossReferenceUpdated
    {
      get
      {
        return m_isCrossReferenceUpdated;
      }
      private set
      {
        m_isCrossReferenceUpdated = value;
      }
    }
    #endregion
  }

  /// <summary>
  /// Class which represents an Monitoring-Entry for Automatic Test
  /// </summary>
  public class CMonitoringParameterItem : CAutoTestBasisParameter
  {
    #region Constructor
    /// <summary>
    /// Standard-Constructor for a CAutomaticTest Entry
    /// </summary>
    /// <param name="a_nId">Unique ID of the Parameter in the XML-File</param>
    /// <param name="a_nItemId">ID of the Item in the Trovis</param>
    public CMonitoringParameterItem(int a_nId, int a_nItemId, int a_nTreeId, string a_strName) : base(a_nId, a_nItemId, a_nTreeId, a_strName)
    { }


    /// <summary>
    /// Standard-Constructor for a CAutomaticTest Entry
    /// </summary>
    /// <param name="a_nID">Unique ID of the Parameter in the XML-File</param>
    /// <param name="a_nItemID">ID of the Item in the Trovis</param>
    public CMonitoringParameterItem(int a_nID, int a_nItemID, int a_nTreeId, int a_timeOut, string a_strName,
      string a_strPreValues, string a_strActiveValues, string a_expectedValue) : base(a_nID, a_nItemID, a_nTreeId, a_strName)
    {
      // Pre, expected and active values are split on commas with empty entries kept, so "1,,2"
      // gives three items and "" gives one empty item. A null string throws.
      preValues = a_strPreValues.Split(new string[] { "," }, StringSplitOptions.None);

      expectedValues = a_expectedValue.Split(new string[] { "," }, StringSplitOptions.None);

      activeValues = a_strActiveValues.Split(new string[] { "," }, StringSplitOptions.None);
      // The four-argument constructor leaves these lists empty and timeOut at 0.
      timeOut = a_timeOut;
      
    }

    /// <summary>
    /// Standard-Constructor for a CAutomaticTest Entry
    /// </summary>
    /// <param name="a_nID">Unique ID of the Parameter in the XML-File</param>
    /// <param name="a_nItemID">ID of the Item in the Trovis</param>
    public CMonitoringParameterItem(int a_nID, int a_nItemID, int a_nTreeId, int a_timeOut, string a_strName,
      string a_strPreValues, string a_strActiveValues, string a_expectedValue,
       bool a_checkDisplay, string a_DisplayData, List<string> a_AreaToCheck) : base(a_nID, a_nItemID, a_nTreeId, a_strName, a_checkDisplay, a_DisplayData, a_AreaToCheck)
    {
      preValues = a_strPreValues.Split(new string[] { "," }, StringSplitOptions.None);

      expectedValues = a_expectedValue.Split(new string[] { "," }, StringSplitOptions.None);

      activeValues = a_strActiveValues.Split(new string[] { "," }, StringSplitOptions.None);
      timeOut = a_timeOut;
    }
    #endregion
    #region Parameters
    public IList<string> activeValues
    {
      get
      {
        return m_activeValues;
      }
      set
      {
        m_activeValues = value;
      }
    }

    public IList<string> expectedValues
    {
      get
      {
        return m_expectedValues;
      }
      set
      {
        m_expectedValues = value;
      }
    }
    public DateTime firstTimeProofed { get; set; }

    public IList<string> preValues
    {
      get
      {
        return m_preValues;
      }
      set
      {
        m_preValues = value;
      }
    }

    public int timeOut { get; set; }

    /// <summary>
    /// Never assigned here, so it stays null.
    /// </summary>
    public string type { get; private set; }
    #endregion

    #region Variables
    private IList<string> m_activeValues = new List<string>();
    private IList<string> m_expectedValues = new List<string>();
    private IList<string> m_preValues = new List<string>();
    #endregion
  }

  /// <summary>
  /// Class which represents an Start-Entry for AutomaticTest
  /// </summary>
  public class CStartParameterItem : CAutoTestBasisParameter
  {
    /// <summary>
    /// Same defaults as configuration entries: write success is checked and the start value is "0".
    /// </summary>
    private bool m_checkWriteSuccess = true;
    private string m_strRawValue = "0";
    #region Constructor
    /// <summary>
    /// Standard-Constructor for a CAutomaticTest Entry
    /// </summary>
    /// <param name="a_nId">Unique ID of the Parameter in the XML-File</param>
    /// <param name="a_nItemId">ID of the Item in the Trovis</param>
    public CStartParameterItem(int a_nId, int a_nItemId, int a_nTreeId, string a_strName) : base(a_nId, a_nItemId, a_nTreeId, a_strName)
    { }

    /// <summary>
    /// Standard-Constructor for a CAutomaticTest Entry
    /// </summary>
    /// <param name="a_nID">Unique ID of the Parameter in the XML-File</param>
    /// <param name="a_nItemID">ID of the Item in the Trovis</param>
    public CStartParameterItem(int a_nID, int a_nItemID, int a_nTreeId, int a_actualRow, string a_strName,
      string a_startValue, int PostActionDelay, string a_MessageBoxData, bool a_writeShouldBeSuccessfull = true) : base(a_nID, a_nItemID, a_nTreeId, a_strName)
    {
      this.PostActionDelay = PostActionDelay;

      actualRowInXML = a_actualRow;

      rawValue = a_startValue;

      messageBoxData = a_MessageBoxData;

      checkWriteSuccess = a_writeShouldBeSuccessfull;
    }


    /// <summary>
    /// Standard-Constructor for a CAutomaticTest Entry
    /// </summary>
    /// <param name="a_nID">Unique ID of the Parameter in the XML-File</param>
    /// <param name="a_nItemID">ID of the Item in the Trovis</param>
    public CStartParameterItem(int a_nID, int a_nItemID, int a_nTreeId, int a_actualRow, string a_strName,
      string a_startValue, int PostActionDelay, string a_MessageBoxData, bool a_checkDisplay, string a_DisplayData, List<string> a_AreaToCheck, bool a_writeShouldBeSuccessfull = true) : base
      (a_nID, a_nItemID, a_nTreeId, a_strName, a_checkDisplay, a_DisplayData, a_AreaToCheck)
    {
      this.PostActionDelay = PostActionDelay;

      actualRowInXML = a_actualRow;

      rawValue = a_startValue;

      messageBoxData = a_MessageBoxData;

      checkWriteSuccess = a_writeShouldBeSuccessfull;
    }
    #endregion
    #region Parameters
    /// <summary>
    /// row position in AutomaticTest.xml file
    /// </summary>
    public int actualRowInXML { get; private set; }

    /// <summary>
    /// Checks the post acknowledgement of the TLT to see if the writing was successfull, like it should be.
    /// </summary>
    public bool checkWriteSuccess
    {
      get
      {
        return m_checkWriteSuccess;
      }
      set
      {
        m_checkWriteSuccess = value;
      }
    }

    /// <summary>
    /// Message-Box data when item was changed
    /// </summary>
    public string messageBoxData { get; private set; }

    /// <summary>
    /// post action delay in ms
    /// </summary>
    public int PostActionDelay { get; set; }
    
    /// <summary>
    /// The Value to either write or read
    /// </summary>
    public string rawValue
    {
      get
      {
        return m_strRawValue;
      }
      set
      {
        m_strRawValue = value;
      }
    }

    /// <summary>
    /// Not set by any constructor, so it stays null until assigned.
    /// </summary>
    public string crossReferenceParameter { get; set; }
    #endregion
  }
}
