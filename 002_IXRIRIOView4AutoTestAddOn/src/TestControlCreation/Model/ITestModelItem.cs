/*
 * Contract for a model item in the test control tree: read-only name, validity and execution
 * count, plus a settable path.
 */
namespace IXRIRIO.View4.AutoTestAddOn.TestControlCreation.Model
{
  interface ITestModelItem
  {
    #region Properties
    #region Read-Only Properties
    int executionCount { get; }
    bool isValid { get; }
    string name { get; }
    #endregion

    #region Read-Write Properties
    string path { get; set; }
    #endregion
    #endregion
  }
}
