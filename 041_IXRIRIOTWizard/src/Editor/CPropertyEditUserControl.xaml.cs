/*
 * Edits the property list of one layout-table entry. Setting layoutTableEntry rebuilds
 * availableProperties: the entry type's supported property types, minus highlight and minus any
 * type already present. Adding through the combo box or deleting through a row button changes the
 * entry's properties and rebuilds that list again. Other handlers write a property's Value
 * directly: a toggle switches it between "{}" and "", and the decoration check boxes join their
 * tags. namedColors offers the names of the Color properties of Colors.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using IXRIRIO.BaseLayoutEngine.DataModel;
using IXRIRIO.CommonWPFControls;
using System.Reflection;
using System.Windows.Data;
using System.ComponentModel;


namespace IXRIRIO.TWizard.Editor
{
    public partial class CPropertyEditUserControl : UserControl
    {
        public static readonly DependencyProperty layoutTableEntryProperty =
            DependencyProperty.Register("layoutTableEntry", typeof(CLayoutTableEntry), typeof(CPropertyEditUserControl),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(layoutTableEntryPropertyChangedCallback)));

        public static readonly DependencyProperty availablePropertiesProperty =
            DependencyProperty.Register("availableProperties", typeof(IList<CPropertyType>), typeof(CPropertyEditUserControl),
                new FrameworkPropertyMetadata(null));

        private static void layoutTableEntryPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CPropertyEditUserControl ctrl = (CPropertyEditUserControl)d;
            // A null entry only empties the list, because updateAvailableProperties reads
            // layoutTableEntry and would throw.
            if (e.NewValue == null)
            {
                ctrl.availableProperties.Clear();
                return;
            }
            ctrl.updateAvailableProperties();
        }

        public IList<string> namedColors
        {
            get
            {
                List<string> entries = new List<string>();
                var srcClassType = typeof(Colors);

                // A new list is built by reflection on every read, and only the property names are
                // returned, not the colors.
                foreach (PropertyInfo info in srcClassType.GetProperties(BindingFlags.Static | BindingFlags.Public))
                    if (info.PropertyType == typeof(Color))
                    {
                        var c = (Color)info.GetValue(null, null);
                        entries.Add(info.Name);
                    }

                return entries;
            }
        }
        public CLayoutTableEntry layoutTableEntry
        {
            get { return (CLayoutTableEntry)GetValue(layoutTableEntryProperty); }
            set { SetValue(layoutTableEntryProperty, value); }
        }

        public IList<CPropertyType> availableProperties
        {
            get { return (IList<CPropertyType>)GetValue(availablePropertiesProperty); }
            set { SetValue(availablePropertiesProperty, value); }
        }
        public CPropertyEditUserControl()
        {
            this.InitializeComponent();
            // Each instance gets its own ObservableCollection, since the registered default is
            // null. This lets bound controls see the Clear and Add calls made in
            // updateAvailableProperties.
            availableProperties = new ObservableCollection<CPropertyType>();
        }

        private void m_ctrlDeleteButton_Click(object sender, RoutedEventArgs e)
        {
            CProperty prop = ((Button)sender).DataContext as CProperty;
            layoutTableEntry.properties.Remove(prop);
            // Rebuilding makes the removed property's type selectable again.
            updateAvailableProperties();
        }

        private void updateAvailableProperties()
        {
            availableProperties.Clear();
            // Example: supported types highlight, X and Y, with an X property already present,
            // leaves only Y in the list.
            foreach (CPropertyType pt in layoutTableEntry.layoutEntryType.supportedPropertyTypes)
            {
                if (pt == CPropertyType.highlight) continue;
                bool vorhanden = false;
                foreach (var prop in layoutTableEntry.properties)
                {
                    if (prop.propertyType == pt)
                    {
                        vorhanden = true;
                        break;
                    }
                }
                if (!vorhanden)
                {
                    availableProperties.Add(pt);
                }
            }

        }
        private void m_ctrlAddCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_ctrlAddCombobox.SelectedItem != null)
            {
                // The added type then drops out of the list, so it cannot be added twice. Clearing
                // the list removes the selected item, and the null check above ignores the
                // resulting second SelectionChanged.
                CProperty newProperty = layoutTableEntry.generateNewProperty((CPropertyType)m_ctrlAddCombobox.SelectedItem);
                layoutTableEntry.properties.Add(newProperty);
                updateAvailableProperties();
            }
        }

        private void m_ctrlFunctionToogleButton_Click(object sender, RoutedEventArgs e)
        {
            CProperty prop = ((ToggleButton)sender).DataContext as CProperty;
            // Either branch overwrites the earlier Value. Refresh re-evaluates the default view
            // over the properties so the rows redraw with the new Value.
            if (((ToggleButton)sender).IsChecked.GetValueOrDefault() == true)
            {
                prop.Value = "{}";
                ICollectionView view = CollectionViewSource.GetDefaultView(layoutTableEntry.properties);
                view.Refresh();
            }
            else
            {
                prop.Value = "";
                ICollectionView view = CollectionViewSource.GetDefaultView(layoutTableEntry.properties);
                view.Refresh();
            }
        }

        private void TextDecorationsCheckBox_Click(object sender, RoutedEventArgs e)
        {
            CProperty prop = ((CheckBox)sender).DataContext as CProperty;

            string val = "";

            // The check boxes sit together in this enclosing StackPanel.
            StackPanel panel = (StackPanel)(((CheckBox)sender).getLogicalParentByType(typeof(StackPanel)));

            // Every child is cast to CheckBox, so any other child type throws
            // InvalidCastException. Boxes without a Tag are skipped. Example: checked tags A and B
            // give "A,B", and none checked gives "".
            foreach (CheckBox cb in panel.Children)
            {
                if (cb.Tag != null)
                {
                    if (cb.IsChecked.GetValueOrDefault() == true)
                    {
                        if (val.Length > 0)
                            val += ",";
                        val += cb.Tag.ToString();
                    }
                }
            }

            // Each click replaces Value with the full list rebuilt from the boxes' current states.
            prop.Value = val;
        }
    }
}
