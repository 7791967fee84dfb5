using Microsoft.Win32;

using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.View;

using System;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.ViewModel
{
  /// <summary>
  /// Adapts a CStartParameterItem to a list-view row and exposes its write-success check, delay and
  /// raw value. Values are converted between raw and processed form through the tree node's
  /// parameter. Combo parameters keep their value raw in both directions. Other parameters are
  /// converted with getProcessedFromRaw and getRawFromProcessed. When that conversion is not
  /// supported, a message box is shown and the processed text is stored as the raw value.
  /// determineCellTemplateType chooses ComboBox editing only for a combo parameter that
  /// hasValidEntries accepts.
  /// </summary>
  internal class CStartListViewEntry : CAutoTestAddOnBaseListViewEntry, IAutoTestAddOnListViewEntry
  {
    /// <summary>
    /// Also passed to the base constructor. Every setter here writes straight into this item, so
    /// edits in the row change the test entry itself.
    /// </summary>
    private CStartParameterItem m_startParameter;

    public bool checkWriteSuccess
    {
      get
      {
        return m_startParameter.checkWriteSuccess;
      }
      set
      {
        m_startParameter.checkWriteSuccess = value;
      }
    }

    /// <summary>
    /// Maps to PostActionDelay, which the data model documents in milliseconds.
    /// </summary>
    public int sleepTime
    {
      get
      {
        return m_startParameter.PostActionDelay;
      }
      set
      {
        m_startParameter.PostActionDelay = value;
      }
    }

    #region Constructor

    public CStartListViewEntry(IBaseTreeNode a_treeNode, CStartParameterItem a_startParameter) : base(a_startParameter)
    {
      treeNode = a_treeNode;
      m_startParameter = a_startParameter;
    }
    #endregion Constructor

    #region Properties

    public System.Windows.FrameworkElement frameworkElement { get; set; }
    /// <summary>
    /// True for a combo parameter that has no linked table, or whose table returns a non-empty
    /// first name. False for any other parameter. For example, a combo whose table gives "" first
    /// yields false.
    /// </summary>
    public bool hasValidEntries
    {
      get
      {
        if (treeNode.treeItemParameter is CComboParameter)
        {
          CComboParameter langCmbBxPara = (CComboParameter)treeNode.treeItemParameter;

          IBaseUserTable table = langCmbBxPara.getLinkedTable();

          if (table != null)
          {
            // names[0] needs the table to return at least one name.
            string[] names = table.getCurrentNameColumn(langCmbBxPara.id, langCmbBxPara.getValueColumn(), langCmbBxPara.getNameColumn(), langCmbBxPara.rangeString);

            string strName = names[0];

            if (string.IsNullOrEmpty(strName))
            {
              return false;
            }
          }
          return true;
        }
        return false;
      }
    }
    public IAutoTestAddOnParameter parameter
    {
      get
      {
        return baseParameter;
      }
    }
    public string processedValue
    {
      get
      {
        if(treeNode.treeItemParameter is CComboParameter)
        {
          return m_startParameter.rawValue;
        }
        else
        {
          // The cast throws InvalidCastException if the conversion returns an object that is not a
          // string.
          return (string)treeNode.treeItemParameter.getProcessedFromRaw(m_startParameter.rawValue);
        }
      }
      set
      {
        // Rows edited through a ComboBox must not take processed text, so the setter rejects them
        // before any conversion is tried.
        if (frameworkElement is ComboBox)
        {
          throw new ArgumentException("ComboBox processed values can not be converted!");
        }

        if (treeNode.treeItemParameter is CComboParameter)
        {
          m_startParameter.rawValue = value;
        }
        else
        {
          // Only NotSupportedException and NotImplementedException fall back to storing the
          // processed text; any other exception from the conversion propagates to the caller.
          try
          {
            m_startParameter.rawValue = (string)treeNode.treeItemParameter.getRawFromProcessed(value);
          }
          catch (NotSupportedException e)
          {
            MessageBox.Show("Can not get raw value from processed " + value + "! The processed value will be saved Instead. Exception: " + e.Message);

            m_startParameter.rawValue = value;
          }
          catch (NotImplementedException e)
          {
            MessageBox.Show("Can not get raw value from processed " + value + "! The processed value will be saved Instead. Exception: " + e.Message);

            m_startParameter.rawValue = value;
          }
        }
      }
    }

    /// <summary>
    /// Unlike processedValue, this converts even for combo parameters, which gives the display text
    /// for the stored raw value.
    /// </summary>
    public string processedComboValue
    {
      get
      {
        return (string)treeNode.treeItemParameter.getProcessedFromRaw(m_startParameter.rawValue);
      }
    }

    public string rawValue
    {
      get
      {
        return m_startParameter.rawValue;
      }
      set
      {
        m_startParameter.rawValue = value;
      }
    }
    public IBaseTreeNode treeNode { get; private set; }
    #endregion Properties

    #region Methods
    /// <summary>
    /// Any combo parameter without valid entries, and every other parameter, falls back to TextBox
    /// so the raw value can still be edited.
    /// </summary>
    public EAutoTestAddOnEntryCellTemplateType determineCellTemplateType()
    {

      if (treeNode.treeItemParameter is CComboParameter)
      {
        if (hasValidEntries)
        {
          return EAutoTestAddOnEntryCellTemplateType.ComboBox;
        }
        else
        {
          return EAutoTestAddOnEntryCellTemplateType.TextBox;
        }
      }
      else
      {
        return EAutoTestAddOnEntryCellTemplateType.TextBox;
      }
    }
    #endregion Methods
  }
}
