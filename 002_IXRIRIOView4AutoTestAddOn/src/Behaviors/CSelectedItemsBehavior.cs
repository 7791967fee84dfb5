/*
 * Keeps a ListView's multi-selection and a bindable IList in step in both directions. When the
 * bound list is set (SelectedItems_Changed) or the behavior attaches (OnAttached), the ListView
 * selection is rebuilt from the list, and if the list raises INotifyCollectionChanged both change
 * handlers are hooked. User selection changes are copied into the list by
 * ListView_SelectionChanged, and list changes are copied into the selection by
 * SourceCollection_Changed. The two flags stop the echo that would otherwise occur when one
 * handler's edit raises the other handler's event. A list without change notification is only
 * copied once into the selection.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Xaml.Behaviors;

namespace IXRIRIO.View4.AutoTestAddOn.Behaviors
{
  internal class CSelectedItemsBehavior
    : Behavior<ListView>
  {
    #region InstanceFields
    /// <summary>
    /// The change callback runs when the binding supplies a different list object, not when the
    /// contents of the current list change.
    /// </summary>
    public static readonly DependencyProperty SelectedItemsProperty =
                      DependencyProperty.Register
                      (
                        "SelectedItems",
                        typeof(IList), typeof(CSelectedItemsBehavior),
                        new FrameworkPropertyMetadata
                        (
                          null,
                          new PropertyChangedCallback(SelectedItems_Changed)
                        )
                      );
    /// <summary>
    /// True while ListView_SelectionChanged edits the bound list, so SourceCollection_Changed skips
    /// the CollectionChanged events that this edit raises.
    /// </summary>
    private bool m_isUpdatingSource;
    /// <summary>
    /// True while SourceCollection_Changed edits the ListView selection, so
    /// ListView_SelectionChanged skips the SelectionChanged events that edit raises.
    /// </summary>
    private bool m_isUpdatingTarget;
    #endregion //InstanceFields

    #region InstanceProperties
    public IList SelectedItems
    {
      get { return (IList)GetValue(SelectedItemsProperty); }
      set { SetValue(SelectedItemsProperty, value); }
    }
    #endregion //Properties

    #region Event Handling methods
    private void ListView_SelectionChanged(object a_sender, SelectionChangedEventArgs a_selectionChangedEventArgs)
    {
      var listView = a_sender as ListView;
      if (listView == null)
        return;

      // SelectionChanged is a bubbling routed event, so without this check a ComboBox or other
      // selector inside an item would push its own items into the list.
      if (a_selectionChangedEventArgs.OriginalSource != listView)
        return;

      if (m_isUpdatingTarget)
        return;

      if (SelectedItems == null)
        return;

      try
      {
        m_isUpdatingSource = true;

        // Removals run before additions, so an item that is both removed and added in one event
        // (removed {A}, added {A}) ends up present in the list.
        foreach (object item in a_selectionChangedEventArgs.RemovedItems)
          SelectedItems.Remove(item);

        foreach (object item in a_selectionChangedEventArgs.AddedItems)
          SelectedItems.Add(item);
      }

      finally
      {
        m_isUpdatingSource = false;
      }
    }

    private static void SelectedItems_Changed(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_propertyChangedEventArgs)
    {
      var selectedItemsBehavior = a_dependencyObject as CSelectedItemsBehavior;
      if (selectedItemsBehavior == null)
        return;

      INotifyCollectionChanged oldINotifyCollectionChanged = a_propertyChangedEventArgs.OldValue as INotifyCollectionChanged;
      INotifyCollectionChanged newINotifyCollectionChanged = a_propertyChangedEventArgs.NewValue as INotifyCollectionChanged;

      if (oldINotifyCollectionChanged != null)
      {
        oldINotifyCollectionChanged.CollectionChanged -= selectedItemsBehavior.SourceCollection_Changed;
        if (selectedItemsBehavior.AssociatedObject != null)
          selectedItemsBehavior.AssociatedObject.SelectionChanged -= selectedItemsBehavior.ListView_SelectionChanged;
      }

      // If no ListView is attached yet, nothing is hooked here; OnAttached does the first copy and
      // the hooking once the behavior attaches.
      if (newINotifyCollectionChanged != null && selectedItemsBehavior.AssociatedObject != null)
      {
        // Clearing and then adding each list element makes the selection equal to the new list.
        // SelectionChanged is subscribed only afterwards, so this copy is not written back into
        // the list.
        selectedItemsBehavior.AssociatedObject.SelectedItems.Clear();

        foreach (object item in (IEnumerable)newINotifyCollectionChanged)
          selectedItemsBehavior.AssociatedObject.SelectedItems.Add(item);

        selectedItemsBehavior.AssociatedObject.SelectionChanged += selectedItemsBehavior.ListView_SelectionChanged;
        newINotifyCollectionChanged.CollectionChanged += selectedItemsBehavior.SourceCollection_Changed;
      }
    }

    private void SourceCollection_Changed(object a_sender, NotifyCollectionChangedEventArgs a_notifyCollectionChangedEventArgs)
    {
      if (m_isUpdatingSource)
        return;

      try
      {
        m_isUpdatingTarget = true;

        // A Reset carries no item lists, so the whole selection is cleared. Other actions remove
        // OldItems and then add NewItems, which also covers Replace and Move.
        if (a_notifyCollectionChangedEventArgs.Action == NotifyCollectionChangedAction.Reset)
        {
          AssociatedObject.SelectedItems.Clear();
        }
        if (a_notifyCollectionChangedEventArgs.OldItems != null)
        {
          foreach (object item in a_notifyCollectionChangedEventArgs.OldItems)
            AssociatedObject.SelectedItems.Remove(item);
        }

        if (a_notifyCollectionChangedEventArgs.NewItems != null)
        {
          foreach (object item in a_notifyCollectionChangedEventArgs.NewItems)
            AssociatedObject.SelectedItems.Add(item);
        }
      }
      finally
      {
        m_isUpdatingTarget = false;
      }
    }
    #endregion //Event Handling methods

    #region OverridenMethods
    protected override void OnAttached()
    {
      base.OnAttached();

      if (SelectedItems != null)
      {
        AssociatedObject.SelectedItems.Clear();

        foreach (object item in SelectedItems)
          AssociatedObject.SelectedItems.Add(item);

        var notifyCollectionChanged = SelectedItems as INotifyCollectionChanged;
        if (notifyCollectionChanged != null)
        {
          AssociatedObject.SelectionChanged += ListView_SelectionChanged;
          // Removing before adding leaves exactly one subscription, even if SelectedItems_Changed
          // has already hooked the same list.
          notifyCollectionChanged.CollectionChanged -= SourceCollection_Changed;
          notifyCollectionChanged.CollectionChanged += SourceCollection_Changed;
        }
      }
    }

    protected override void OnDetaching()
    {
      base.OnDetaching();

      if (AssociatedObject != null)
      {
        AssociatedObject.SelectionChanged -= ListView_SelectionChanged;
      }
    }
    #endregion //OverridenMethods
  }
}
