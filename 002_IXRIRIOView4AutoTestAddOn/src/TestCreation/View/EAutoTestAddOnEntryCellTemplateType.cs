namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.View
{
  /// <summary>
  /// Do not change order! It is used in binding for when-Triggers from Cell-Templates
  /// </summary>
  public enum EAutoTestAddOnEntryCellTemplateType
  {
    /// <summary>
    /// Implicit values are ComboBox = 0, Empty = 1, TextBox = 2.
    /// </summary>
    ComboBox,
    Empty,
    TextBox
  }
}
