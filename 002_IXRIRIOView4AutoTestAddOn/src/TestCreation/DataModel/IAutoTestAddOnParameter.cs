/*
 * Contract for one test parameter: name, itemId and treeId are read-only, while id, the
 * display-check switch and the displayData and displayArea lists can be set.
 */
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel
{
  public interface IAutoTestAddOnParameter
  {
    #region Properties
    #region Read-Write Properties
    List<string> displayArea { get; set; }
    List<string> displayData { get; set; }
    int id { get; set; }
    bool isDisplayCheckEnabled { get; set; }
    #endregion

    #region Read-Only Properties
    string name { get; }
    int itemId { get; }
    int treeId { get; }
    #endregion
    #endregion
  }
}
