/*
 * Code-behind of a dialog that edits one string held in the stringValue dependency property. The
 * window is its own DataContext, so its XAML binds straight to stringValue. The OK handler only
 * sets DialogResult to true, which closes a dialog opened with ShowDialog; the caller then reads
 * stringValue.
 */
using System.Windows;

namespace IXRIRIO.View4.AutoTestAddOn.Controls
{
  /// <summary>
  /// Interaktionslogik für CEditStringDialog.xaml
  /// </summary>
  public partial class CEditStringDialog
  {
    #region InstanceFields
    private static readonly DependencyProperty stringValueProperty = DependencyProperty.Register("stringValue", typeof(string), typeof(CEditStringDialog), new PropertyMetadata(string.Empty));
    #endregion //InstanceFields

    #region InstanceProperties
    public string stringValue
    {
      get { return (string)GetValue(stringValueProperty); }
      set { SetValue(stringValueProperty, value); }
    }
    #endregion //Properties

    #region Initialize
    public CEditStringDialog()
    {
      InitializeComponent();
      DataContext = this;
    }
    #endregion //Initialize

    #region Event Handling methods
    private void m_ctrlOkButton_Click(object a_sender, RoutedEventArgs a_routedEventArg)
    {
      DialogResult = true;
    }
    #endregion //EventHandlingMethods
  }
}
