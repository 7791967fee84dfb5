/*
 * Edits the ordered entries of a layout table in a ListView whose GridView columns change with
 * choiceMode: choice tables show ID and default columns, other tables show condition and else
 * columns. Row buttons insert, delete, open a property popup or jump the parent CTWizardEditorDlg
 * to a linked page, panel or choice. Rows can be reordered by drag and drop: the preview mouse
 * handlers arm m_bDragValid, DragOver marks the insertion gap with the two hover-item fields, and
 * Drop moves the entry. After every insert or move, checkIDs renumbers the entries. Selection is
 * mirrored into a highlight property on each entry, which is stripped again when the table changes
 * or the list is hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using IXRIRIO.BaseLayoutEngine.DataModel;
using System.Windows.Media;
using IXRIRIO.TWizard.DataModel;
using System.Threading;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.TWizard.Editor
{
  public partial class CEditLayoutEntriesUserControl : UserControl
  {
    /// <summary>
    /// Registered under the name "currentLayoutTable". A new value clears the highlight properties
    /// from the previous table and scrolls the list back to the top.
    /// </summary>
    public static readonly DependencyProperty currentLayoutTablePropery
        = DependencyProperty.Register("currentLayoutTable", typeof(CLayoutTable), typeof(CEditLayoutEntriesUserControl),
                                  new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None,
                                      new PropertyChangedCallback(currentLayoutTablePropertyChanged)));

    /// <summary>
    /// Defaults to false. Its callback rebuilds the column set, so switching modes at run time
    /// swaps the visible columns.
    /// </summary>
    public static readonly DependencyProperty choiceModeProperty
        = DependencyProperty.Register("choiceMode", typeof(bool), typeof(CEditLayoutEntriesUserControl),
                                  new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None,
                                      new PropertyChangedCallback(choiceModePropertyChanged)));

    /// <summary>
    /// Becomes true only when a left press lands inside a ListViewItem. Button up and the
    /// properties button clear it, and both the mouse-move and drop handlers do nothing while it is
    /// false.
    /// </summary>
    private bool m_bDragValid;
    /// <summary>
    /// Press position relative to the list view. It is used for the drag-distance threshold and to
    /// find the row being dragged.
    /// </summary>
    private Point m_dragStartPoint;
    /// <summary>
    /// Rows whose Background was replaced to mark the drop gap: the top row sits at the target
    /// index and the bottom row just before it. removeHoverItem clears these local values so the
    /// styled background shows again.
    /// </summary>
    private ListViewItem m_dragHoverItemTop;
    private ListViewItem m_dragHoverItemBottom;

    static CEditLayoutEntriesUserControl()
    {
    }

    /// <summary>
    /// Highlights are removed from the old table, not the new one, so entries of a table that is no
    /// longer shown do not keep the highlight properties that setHighlights added.
    /// </summary>
    private static void currentLayoutTablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((CEditLayoutEntriesUserControl)d).removeAllHighlights(e.OldValue as CLayoutTable);
      ((CEditLayoutEntriesUserControl)d).scrollToFirstItem();
    }

    private static void choiceModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((CEditLayoutEntriesUserControl)d).onChoiceModeChanged();
    }

    private void onChoiceModeChanged()
    {
      // The same column objects are cleared and re-added in mode order. Each mode shows six
      // columns, and the button column is always last.
      m_ctrlGridView.Columns.Clear();
      if (choiceMode)
      {
        m_ctrlGridView.Columns.Add(m_ctrlIDGridViewColumn);
        m_ctrlGridView.Columns.Add(m_ctrlTypeGridViewColumn);
        m_ctrlGridView.Columns.Add(m_ctrlPropertiesGridViewColumn);
        m_ctrlGridView.Columns.Add(m_ctrlValueGridViewColumn);
        m_ctrlGridView.Columns.Add(m_ctrlDefaultGridViewColumn);
        m_ctrlGridView.Columns.Add(m_ctrlButtonGridViewColumn);
      }
      else
      {
        m_ctrlGridView.Columns.Add(m_ctrlConditionGridViewColumn);
        m_ctrlGridView.Columns.Add(m_ctrlTypeGridViewColumn);
        m_ctrlGridView.Columns.Add(m_ctrlPropertiesGridViewColumn);
        m_ctrlGridView.Columns.Add(m_ctrlElseGridViewColumn);
        m_ctrlGridView.Columns.Add(m_ctrlValueGridViewColumn);
        m_ctrlGridView.Columns.Add(m_ctrlButtonGridViewColumn);
      }

    }

    public CLayoutTable currentLayoutTable
    {
      get { return (CLayoutTable)GetValue(currentLayoutTablePropery); }
      set { SetValue(currentLayoutTablePropery, value); }
    }

    public bool choiceMode
    {
      get { return (bool)GetValue(choiceModeProperty); }
      set { SetValue(choiceModeProperty, value); }
    }

    /// <summary>
    /// The property callback fires only when choiceMode changes away from false. This direct call
    /// is what gives a control that stays in non-choice mode its columns.
    /// </summary>
    public CEditLayoutEntriesUserControl()
    {
      InitializeComponent();
      onChoiceModeChanged();
    }

    private void scrollToFirstItem()
    {
      // Follows only the first child at each level. If that chain ends before a ScrollViewer, for
      // example before the template has produced children, nothing is scrolled.
      DependencyObject vChild = m_ctrlLayoutEntriesListView;
      while (vChild != null
          && VisualTreeHelper.GetChildrenCount(vChild) > 0)
      {
        vChild = VisualTreeHelper.GetChild(vChild, 0);

        if (vChild is ScrollViewer)
        {
          ScrollViewer vScollViewer = (ScrollViewer)vChild;
          vScollViewer.ScrollToTop();
          break;
        }
      }
    }

    private void m_ctrlLayoutTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      ComboBox vControl = (ComboBox)sender;
      // A null selection is ignored, so clearing the ComboBox never writes a null type to the
      // entry.
      if (vControl.SelectedItem == null)
      {
        return;
      }

      // The ComboBox's DataContext is the row's entry. After its type is written, the default view
      // is refreshed so the row templates are evaluated again for the new type.
      CLayoutEntryType vLayoutEntryType = (CLayoutEntryType)vControl.SelectedItem;
      ((CLayoutTableEntry)vControl.DataContext).layoutEntryType = vLayoutEntryType;

      // refresh the view
      ICollectionView collectionView = CollectionViewSource.GetDefaultView(currentLayoutTable.layoutEntries);
      collectionView.Refresh();
    }

    private void m_ctrlInserBeforeButton_Click(object sender, RoutedEventArgs e)
    {
      CLayoutTableEntry vLayoutEntry = ((FrameworkElement)sender).DataContext as CLayoutTableEntry;
      // The new entry takes the clicked row's index, which pushes the clicked row down by one.
      int vIndex = currentLayoutTable.layoutEntries.IndexOf(vLayoutEntry);

      // New entries always start with the first type the table allows.
      CLayoutEntryType vLayoutEntryType = currentLayoutTable.getPossibleLayoutEntryTypes()[0];
      currentLayoutTable.layoutEntries.Insert(vIndex, new CLayoutTableEntry(vLayoutEntryType, currentLayoutTable));

      // Renumbers the entries so the inserted one, and any entry it displaced, gets an ID that
      // fits the new order.
      checkIDs();
    }

    private void m_ctrlAfterBeforeButton_Click(object sender, RoutedEventArgs e)
    {
      CLayoutTableEntry vLayoutEntry = ((FrameworkElement)sender).DataContext as CLayoutTableEntry;
      int vIndex = currentLayoutTable.layoutEntries.IndexOf(vLayoutEntry);

      CLayoutEntryType vLayoutEntryType = currentLayoutTable.getPossibleLayoutEntryTypes()[0];
      // Inserting at index + 1 puts the new entry directly after the clicked row.
      currentLayoutTable.layoutEntries.Insert(vIndex + 1, new CLayoutTableEntry(vLayoutEntryType, currentLayoutTable));

      checkIDs();
    }

    /// <summary>
    /// Walks the entries in list order, tracking the last ID assigned or kept.
    /// </summary>
    private void checkIDs()
    {
      // Starts at -1, so in choice mode the first entry gets ID 0.
      int vLastID = -1;

      // In choice mode the entry that holds the default is found before renumbering, so the
      // default can follow that entry to its new ID.
      CChoiceTable vChoiceTable = currentLayoutTable as CChoiceTable;
      CLayoutTableEntry vDefaultEntry = null;
      if (choiceMode && vChoiceTable != null)
      {
        foreach (CLayoutTableEntry vEntry in currentLayoutTable.layoutEntries)
        {
          // If no entry carries the current default ID, vDefaultEntry stays null and defaultValue
          // is left as it was.
          if (vEntry.id == vChoiceTable.defaultValue)
          {
            vDefaultEntry = vEntry;
            break;
          }
        }
      }

      foreach (CLayoutTableEntry vLayoutEntry in currentLayoutTable.layoutEntries)
      {
        if (choiceMode)
        {
          // Choice tables are numbered densely 0, 1, 2, … by position.
          vLayoutEntry.id = vLastID + 1;
        }
        else
         if (vLayoutEntry.id <= vLastID)
        {
          // In other tables, IDs that already increase are kept. An ID that is not greater than
          // the previous one is raised to the next multiple of ten above it. Example: for IDs 10,
          // 20, 20, 15, the third becomes 20/10*10+10 = 30 and the fourth becomes 40. A first
          // entry with an ID of -1 or less becomes 10, because integer division gives -1/10 = 0.
          vLayoutEntry.id = (vLastID / 10) * 10 + 10;
        }

        vLastID = vLayoutEntry.id;
      }

      if (vDefaultEntry != null)
      {
        // Example: the default row has ID 2 at index 2. After an insert before it, that row has
        // index 3, gets ID 3, and defaultValue becomes 3.
        vChoiceTable.defaultValue = vDefaultEntry.id;
      }
    }

    private void m_ctrlDeleteButton_Click(object sender, RoutedEventArgs e)
    {
      // The last remaining entry cannot be deleted. Deleting does not call checkIDs, so the
      // remaining IDs keep their values.
      if (currentLayoutTable.layoutEntries.Count == 1)
      {
        // should never have the choice with zero entries
        return;
      }

      CLayoutTableEntry vLayoutEntry = ((FrameworkElement)sender).DataContext as CLayoutTableEntry;
      currentLayoutTable.layoutEntries.Remove(vLayoutEntry);
    }

    private void m_ctrlPropertiesButton_Click(object sender, RoutedEventArgs e)
    {
      // Clears the drag flag so that moving the pointer after this click cannot start a drag.
      m_bDragValid = false;
      // Selecting the row raises SelectionChanged, which sets highlights. The next call then
      // strips them again while the popup is open.
      m_ctrlLayoutEntriesListView.SelectedItem = ((Button)sender).DataContext;
      removeAllHighlights(currentLayoutTable);

      // create a popup and place it at the position of the button
      Popup vPopup = new Popup() { PopupAnimation = PopupAnimation.Fade, AllowsTransparency = true, Placement = PlacementMode.Right, PlacementTarget = (Button)sender, StaysOpen = false };
      Border vBorder = new Border() { Background = SystemColors.WindowBrush, BorderBrush = SystemColors.ControlDarkBrush, BorderThickness = new Thickness(1) };
      // The editor is bound to the same entry as the clicked row.
      CPropertyEditUserControl vPropertyEditUserControl = new CPropertyEditUserControl() { layoutTableEntry = (CLayoutTableEntry)((Button)sender).DataContext };
      vBorder.Child = vPropertyEditUserControl;
      vPopup.Child = vBorder;
      vPopup.IsOpen = true;
    }

    private void m_ctrlMoveNextPage_Click(object sender, RoutedEventArgs e)
    {
      CLayoutTableEntry vLayoutEntry = ((Button)sender).DataContext as CLayoutTableEntry;

      // The entry's value is cast directly to a page link. A link with no target page makes the
      // button do nothing.
      CPageTableLink vPageTableLink = (CPageTableLink)vLayoutEntry.Value.entryValue;
      if (vPageTableLink.link != null)
      {
        // The editor dialog is found by walking up the visual tree from this control.
        CTWizardEditorDlg vTWizardEditor = CVisualExtention.getVisualParentByType(this, typeof(CTWizardEditorDlg)) as CTWizardEditorDlg;
        vTWizardEditor.gotoPage(vPageTableLink.link);
      }
    }
    private void m_ctrlMoveToPanel_Click(object sender, RoutedEventArgs e)
    {
      CLayoutTableEntry vLayoutEntry = ((Button)sender).DataContext as CLayoutTableEntry;

      // Uses "as", so a value that is not a panel table leaves the button without effect.
      CPanelTable vPanelTable = vLayoutEntry.Value.entryValue as CPanelTable;
      if (vPanelTable != null)
      {
        CTWizardEditorDlg vTWizardEditor = CVisualExtention.getVisualParentByType(this, typeof(CTWizardEditorDlg)) as CTWizardEditorDlg;
        vTWizardEditor.gotoPanel(vPanelTable);
      }
    }

    private void m_ctrlMoveToChoice_Click(object sender, RoutedEventArgs e)
    {
      CLayoutTableEntry vLayoutEntry = ((Button)sender).DataContext as CLayoutTableEntry;

      CChoiceTable vChoiceTable = (CChoiceTable)vLayoutEntry.Value.entryValue;
      if (vChoiceTable != null)
      {
        CTWizardEditorDlg vTWizardEditor = CVisualExtention.getVisualParentByType(this, typeof(CTWizardEditorDlg)) as CTWizardEditorDlg;
        vTWizardEditor.gotoChoice(vChoiceTable);
      }
    }

    private void m_ctrlLayoutEntriesListView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      // Drag is disarmed on every press and re-armed only by the hit-test walk below.
      m_bDragValid = false;

      // only start dragging when the mouse is not over...
      m_dragStartPoint = e.GetPosition(m_ctrlLayoutEntriesListView);

      HitTestResult vHitTestResult = VisualTreeHelper.HitTest(m_ctrlLayoutEntriesListView, m_dragStartPoint);
      if (vHitTestResult != null)
      {
        // Walks up from the element under the pointer and stops at the first ContentPresenter or
        // ListViewItem. Dragging is allowed only when the ListViewItem is reached first.
        for (DependencyObject vCurrent = vHitTestResult.VisualHit; vCurrent != null; vCurrent = VisualTreeHelper.GetParent(vCurrent))
        {
          if (vCurrent is ContentPresenter)
          {
            // ... the ComboBox that is shown while editing
            break;
          }

          if (vCurrent is ListViewItem)
          {
            m_bDragValid = true;
            break;
          }
        }
      }
    }

    private void m_ctrlLayoutEntriesListView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
      m_bDragValid = false;
    }

    private void m_ctrlLayoutEntriesListView_PreviewMouseMove(object sender, MouseEventArgs e)
    {
      if (!m_bDragValid)
      {
        return;
      }

      // Moves that start over a TextBox, Button or Image never begin a drag, so those controls
      // keep their normal mouse behaviour.
      if (e.OriginalSource is TextBox)
      {
        return;
      }

      if (e.OriginalSource is Button)
      {
        return;
      }

      if (e.OriginalSource is Image)
      {
        return;
      }

      if (e.LeftButton == MouseButtonState.Pressed)
      {
        // The drag starts once the pointer moves past the system minimum drag distance on either
        // axis. Example: with a minimum of 4, a 5-pixel horizontal move is enough.
        if (Math.Abs(m_dragStartPoint.X - e.GetPosition(m_ctrlLayoutEntriesListView).X) > SystemParameters.MinimumHorizontalDragDistance
          || Math.Abs(m_dragStartPoint.Y - e.GetPosition(m_ctrlLayoutEntriesListView).Y) > SystemParameters.MinimumVerticalDragDistance)
        {
          // The start point, not the current point, identifies the dragged row, so the pressed row
          // is moved even if the pointer has since crossed onto another row.
          Object vData = GetObjectDataFromPoint(m_dragStartPoint);
          if (vData != null)
          {
            // Clearing the selection raises SelectionChanged, so every entry's highlight property
            // is reset to False during the drag.
            m_ctrlLayoutEntriesListView.SelectedItem = null;

            // DoDragDrop returns only when the drop completes or is cancelled. The gap marks are
            // then removed.
            DragDrop.DoDragDrop(m_ctrlLayoutEntriesListView, vData, DragDropEffects.Move);

            removeHoverItem();
          }

        }
      }


    }

    private object GetObjectDataFromPoint(Point a_point)
    {
      // Starts from the element under the point and climbs parents until ItemContainerGenerator
      // recognises one as a row container, then returns that row's data item. Climbing up to the
      // list view itself means the point is not over a row, and null is returned.
      UIElement vListViewItem = m_ctrlLayoutEntriesListView.InputHitTest(a_point) as UIElement;
      if (vListViewItem != null)
      {
        object vData = DependencyProperty.UnsetValue;
        while (vData == DependencyProperty.UnsetValue)
        {
          vData = m_ctrlLayoutEntriesListView.ItemContainerGenerator.ItemFromContainer(vListViewItem);
          if (vData == DependencyProperty.UnsetValue)
          {
            vListViewItem = VisualTreeHelper.GetParent(vListViewItem) as UIElement;
          }

          if (vListViewItem == m_ctrlLayoutEntriesListView)
          {
            return null;
          }
        }

        return vData;
      }
      return null;
    }

    private void removeHoverItem()
    {
      if (m_dragHoverItemTop != null)
      {
        m_dragHoverItemTop.ClearValue(ListViewItem.BackgroundProperty);
        m_dragHoverItemTop = null;
      }

      if (m_dragHoverItemBottom != null)
      {
        m_dragHoverItemBottom.ClearValue(ListViewItem.BackgroundProperty);
        m_dragHoverItemBottom = null;
      }
    }

    private void m_ctrlLayoutEntriesListView_DragOverPreview(object sender, DragEventArgs e)
    {
      // Each DragOver first clears the previous marks, so only the current gap is shown.
      removeHoverItem();

      // calculate index
      int vIndex = getTargetIndex(e);

      // get item at index
      ListViewItem vTopItem = m_ctrlLayoutEntriesListView.ItemContainerGenerator.ContainerFromIndex(vIndex) as ListViewItem;
      if (vTopItem != null)
      {
        // show target postion  
        LinearGradientBrush vLinearGradientBrush = ((LinearGradientBrush)vTopItem.Background).Clone();
        vLinearGradientBrush.GradientStops[0].Color = Colors.DarkGray;
        vTopItem.Background = vLinearGradientBrush;

        m_dragHoverItemTop = vTopItem;
      }

      vIndex--;
      // get item at index; a virtualized row has no container and gets no mark
      ListViewItem vBottomItem = vIndex >= 0 ? m_ctrlLayoutEntriesListView.ItemContainerGenerator.ContainerFromIndex(vIndex) as ListViewItem : null;
      if (vBottomItem != null)
      {
        // show target postion 
        LinearGradientBrush vLinearGradientBrush = ((LinearGradientBrush)vBottomItem.Background).Clone();
        vLinearGradientBrush.GradientStops[2].Color = Colors.DarkGray;
        vBottomItem.Background = vLinearGradientBrush;

        m_dragHoverItemBottom = vBottomItem;

        GeneralTransform vGeneralTransform = vBottomItem.TransformToVisual(m_ctrlLayoutEntriesListView);
        Point vBottomLeftPosition = vGeneralTransform.Transform(new Point(0, vBottomItem.ActualHeight));
        // When the marked row's bottom edge is within 30 pixels of the list's bottom edge, the
        // view scrolls down one step. The 50 ms sleep pauses the UI thread, which limits how fast
        // repeated DragOver events scroll.
        if (vBottomLeftPosition.Y > m_ctrlLayoutEntriesListView.ActualHeight - 30)
        {
          ScrollViewer vScrollViewer = CVisualExtention.getVisualChildByType(m_ctrlLayoutEntriesListView, typeof(ScrollViewer)) as ScrollViewer;
          if (vScrollViewer != null)
          {
            vScrollViewer.ScrollToVerticalOffset(vScrollViewer.VerticalOffset + 1);
            Thread.Sleep(50);
          }
        }

        // Scrolls up one step in the same way when that edge is within 40 pixels of the top.
        if (vBottomLeftPosition.Y < 40)
        {
          ScrollViewer vScrollViewer = CVisualExtention.getVisualChildByType(m_ctrlLayoutEntriesListView, typeof(ScrollViewer)) as ScrollViewer;
          if (vScrollViewer != null)
          {
            vScrollViewer.ScrollToVerticalOffset(vScrollViewer.VerticalOffset - 1);
            Thread.Sleep(50);
          }
        }
      }

      e.Handled = true;
    }

    private int getTargetIndex(DragEventArgs a_dragEventArgs)
    {
      // The result is the number of rows whose bottom edge lies at or above the pointer, which is
      // the index the dragged entry would be inserted at. Example: if the bottoms lie at 20, 40
      // and 60 and the pointer is at y 45, rows 0 and 1 are counted and 2 is returned.
      Point vMousePosition = a_dragEventArgs.GetPosition(m_ctrlLayoutEntriesListView);

      int vIndex = 0;
      bool vFoundContainer = false;

      foreach (CLayoutTableEntry vLayoutEntry in currentLayoutTable.layoutEntries)
      {
        ListViewItem vItem = m_ctrlLayoutEntriesListView.ItemContainerGenerator.ContainerFromItem(vLayoutEntry) as ListViewItem;
        if (vItem == null)
        {
          // Rows without a container lie above the visible rows until one with a container is
          // seen, and below them afterwards.
          if (vFoundContainer)
          {
            break;
          }

          vIndex++;
          continue;
        }

        // Once a realised row has been seen, the next row without a container ends the count. A
        // pointer below all visible rows therefore yields the index after the last visible row.
        vFoundContainer = true;
        GeneralTransform vGeneralTransform = vItem.TransformToVisual(m_ctrlLayoutEntriesListView);
        Point vBottomLeftPosition = vGeneralTransform.Transform(new Point(0, vItem.ActualHeight));
        if (vBottomLeftPosition.Y > vMousePosition.Y)
        {
          break;
        }

        vIndex++;
      }

      return vIndex;
    }

    private void m_ctrlLayoutEntriesListView_Drop(object sender, DragEventArgs e)
    {
      // Ignores drops that were not started by this list's own drag gesture.
      if (!m_bDragValid)
      {
        return;
      }

      CLayoutTableEntry vLayoutEntry = e.Data.GetData(e.Data.GetFormats()[0]) as CLayoutTableEntry;
      int vCurrentIndex = currentLayoutTable.layoutEntries.IndexOf(vLayoutEntry);
      int vTargetIndex = getTargetIndex(e);
      // Removing the entry first shifts later rows up by one. Example: moving index 1 to target 4
      // removes it and inserts at 3, which is still between the former rows 3 and 4.
      if (vCurrentIndex < vTargetIndex)
      {
        vTargetIndex--;
      }

      if (vTargetIndex != vCurrentIndex)
      {
        currentLayoutTable.layoutEntries.RemoveAt(vCurrentIndex);
        currentLayoutTable.layoutEntries.Insert(vTargetIndex, vLayoutEntry);
      }

      // In choice mode the IDs follow the new order, with the default tracking its row. Otherwise,
      // only out-of-order IDs are raised.
      checkIDs();

      // refresh the view
      ICollectionView collectionView = CollectionViewSource.GetDefaultView(currentLayoutTable.layoutEntries);
      collectionView.Refresh();

      e.Handled = true;
    }

    private void m_ctrlDefaultRadioButton_Checked(object sender, RoutedEventArgs e)
    {
      RadioButton vRadioButton = (RadioButton)sender;
      CLayoutTableEntry vLayoutEntry = (CLayoutTableEntry)vRadioButton.DataContext;
      // Casts without a check, so this handler expects the current table to be a CChoiceTable.
      CChoiceTable vChoiceTable = (CChoiceTable)currentLayoutTable;
      // Refreshes only on a real change, so re-checking the current default does nothing.
      if (vChoiceTable.defaultValue != vLayoutEntry.id)
      {
        vChoiceTable.defaultValue = vLayoutEntry.id;

        // refresh the view
        ICollectionView collectionView = CollectionViewSource.GetDefaultView(currentLayoutTable.layoutEntries);
        collectionView.Refresh();
      }
    }

    private void m_ctrlLayoutEntriesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      setHighlights();
    }

    private void setHighlights()
    {
      if (currentLayoutTable == null)
      {
        return;
      }

      foreach (CLayoutTableEntry vLayoutEntry in currentLayoutTable.layoutEntries)
      {
        // Each entry's highlight property is set to "True" or "False" to match its selection. Only
        // the first highlight property found is updated.
        bool vSelected = m_ctrlLayoutEntriesListView.SelectedItems.Contains(vLayoutEntry);

        bool vFoundHightligth = false;
        foreach (CProperty vProperty in vLayoutEntry.properties)
        {
          if (vProperty.propertyType == CPropertyType.highlight)
          {
            if (vSelected)
            {
              vProperty.Value = "True";
            }
            else
            {
              vProperty.Value = "False";
            }
            vFoundHightligth = true;
            break;
          }
        }

        if (!vFoundHightligth)
        {
          // Entries without a highlight property get one. bool.ToString gives the same "True" and
          // "False" strings as above.
          vLayoutEntry.properties.Add(new CProperty() { propertyType = CPropertyType.highlight, Value = vSelected.ToString() });
        }
      }
    }

    private void m_ctrlLayoutEntriesListView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Highlight properties exist only while the list is visible. Hiding strips them, and showing
      // rebuilds them from the current selection.
      if (IsVisible)
      {
        setHighlights();
      }
      else
      {
        removeAllHighlights(currentLayoutTable);
      }
    }

    private void removeAllHighlights(CLayoutTable a_table)
    {
      if (a_table==null)
      {
        return;
      }

      foreach (CLayoutTableEntry vLayoutEntry in a_table.layoutEntries)
      {
        // Removes only the first highlight property of each entry. The break also keeps the loop
        // from going on at the index that RemoveAt shifted.
        for (int i = 0; i < vLayoutEntry.properties.Count; i++)
        {
          if (vLayoutEntry.properties[i].propertyType == CPropertyType.highlight)
          {
            vLayoutEntry.properties.RemoveAt(i);
            break;
          }

        }
      }
    }

    private void pageTables_Filter(object sender, FilterEventArgs e)
    {
      // The filter checks the runtime type, so subclasses of the table type pass as well.
      e.Accepted = e.Item is CPageTable;
    }
    private void choiceTables_Filter(object sender, FilterEventArgs e)
    {
      e.Accepted = e.Item is CChoiceTable;
    }

    private void panelTables_Filter(object sender, FilterEventArgs e)
    {
      e.Accepted = e.Item is CPanelTable;
    }

    private void m_ctrlNumberToggleButton_Checked(object sender, RoutedEventArgs e)
    {
      // The entry's Value must be a CLayoutTableEntryPanelValue. Checking switches it to number
      // form, and unchecking switches it back to panel form.
      CLayoutTableEntry vLayoutEntry = ((ToggleButton)sender).DataContext as CLayoutTableEntry;
      ((CLayoutTableEntryPanelValue)vLayoutEntry.Value).convertToNumberValue();
    }

    private void m_ctrlNumberToggleButton_Unchecked(object sender, RoutedEventArgs e)
    {
      CLayoutTableEntry vLayoutEntry = ((ToggleButton)sender).DataContext as CLayoutTableEntry;
      ((CLayoutTableEntryPanelValue)vLayoutEntry.Value).convertToPanelValue();
    }
  }
}
