/*
 * Lets a WPF TreeView drive the IEditableObject protocol of its selected data item from the
 * keyboard: F2 starts an edit, Enter commits it and Escape discards it. Moving the selection
 * cancels any edit still open on the previously selected item, so the new selection never leaves
 * an unfinished edit behind it. OnAttached hooks both handlers onto the associated TreeView and
 * OnDetaching removes them again.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace IXRIRIO.View4.AutoTestAddOn.Behaviors
{
  internal class CSelectedEditableItemBehavior
    : Behavior<TreeView>
  {
    #region InstanceFields

    /// <summary>
    /// Backs SelectedItem as a bindable dependency property whose default value is null.
    /// </summary>
    public static readonly DependencyProperty SelectedItemProperty =
                    DependencyProperty.Register("SelectedItem", typeof(object), typeof(CSelectedEditableItemBehavior),
                                                new FrameworkPropertyMetadata(null));
    #endregion //InstanceFields

    #region InstanceProperties
    public object SelectedItem
    {
      get { return GetValue(SelectedItemProperty); }
      set { SetValue(SelectedItemProperty, value); }
    }
    #endregion //Properties

    #region Event Handling Methods
    private void AssociatedObject_KeyDown(object a_sender, KeyEventArgs a_keyEventArgs)
    {
      // With no selection, or with a selected item that does not implement IEditableObject, this
      // is null and the key is ignored.
      var treeViewItemCopy = (a_sender as TreeView).SelectedItem as IEditableObject;
      if (treeViewItemCopy == null) return;

      // Other keys pass through, and the event is never marked Handled, so the TreeView still does
      // its own key processing afterwards.
      switch (a_keyEventArgs.Key)
      {
        case Key.Enter:
          treeViewItemCopy.EndEdit();
          return;

        case Key.Escape:
          treeViewItemCopy.CancelEdit();
          return;

        case Key.F2:
          treeViewItemCopy.BeginEdit();
          return;
      }
    }

    private void AssociatedObject_SelectedItemChanged(object a_sender, RoutedPropertyChangedEventArgs<object> a_routedPropertyChangedEventArgs)
    {
      if (!(a_sender is TreeView)) return;

      // Only the item being left is touched; the newly selected item keeps whatever edit state it
      // already had.
      if (a_routedPropertyChangedEventArgs.OldValue != null)
      {
        (a_routedPropertyChangedEventArgs.OldValue as IEditableObject)?.CancelEdit();
      }
    }
    #endregion //Event Handling methods

    #region OverriddenMethods
    protected override void OnAttached()
    {
      base.OnAttached();
      AssociatedObject.SelectedItemChanged += AssociatedObject_SelectedItemChanged;
      AssociatedObject.KeyDown += AssociatedObject_KeyDown;
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();

      if (AssociatedObject != null)
      {
        AssociatedObject.SelectedItemChanged -= AssociatedObject_SelectedItemChanged;
        AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
      }
    }
    #endregion //OverridenMethods
  }
}
