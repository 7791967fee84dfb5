/*
 * Contract for one row of the parameter list view: it wraps an IAutoTestAddOnParameter and its
 * IBaseTreeNode, keeps a raw and a processed value, and reports whether its entries are valid.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.View;
using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.ViewModel
{
  public interface IAutoTestAddOnListViewEntry
  {
    #region Methods
    /// <summary>
    /// Picks which of the ComboBox, Empty or TextBox cell templates this entry is shown with.
    /// </summary>
    EAutoTestAddOnEntryCellTemplateType determineCellTemplateType();
    #endregion

    #region Properties
    #region Read-Write Properties
    FrameworkElement frameworkElement { get; set; }
    string processedValue { get; set; }
    string rawValue { get; set; }
    #endregion

    #region Read-Only Properties
    bool hasValidEntries { get; }
    IAutoTestAddOnParameter parameter { get; }
    string processedComboValue { get; }
    IBaseTreeNode treeNode { get; }
    #endregion
    #endregion
  }
}
