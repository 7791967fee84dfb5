/*
 * Contract for a view-model node wrapping an ITestModelItem: it exposes its parent
 * CTestControlViewModel, a type string and validity, and has two separate settable selection
 * flags.
 */
using IXRIRIO.View4.AutoTestAddOn.TestControlCreation.Model;

namespace IXRIRIO.View4.AutoTestAddOn.TestControlCreation.ViewModel
{
  interface ITestViewModelItem
  {
    #region Properties
    #region Read-Only Properties
    CTestControlViewModel parent { get; }
    string type { get; }
    ITestModelItem dataModel { get; }
    bool isValid { get; }
    #endregion

    #region Read-Write Properties
    bool isSelected { get; set; }
    bool isSelectedTreeViewItem { get; set; }
    #endregion
    #endregion
  }
}
