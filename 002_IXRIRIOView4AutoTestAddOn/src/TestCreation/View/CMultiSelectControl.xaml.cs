/*
 * Keeps a comma-separated summary of the selected items in a bound list, along with their
 * positions, and announces changes. The entries dependency property holds CMultiSelectItem
 * objects. Replacing that list, or a checkbox change routed to CheckBox_CheckedChanged, reruns
 * getCheckedItemString. That method rebuilds selectedIndices and returns the text written into the
 * checkedItems dependency property. Only the checkbox path also raises SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.View
    {
    /// <summary>
    /// Interaction logic for CMultiSelectControl.xaml
    /// </summary>
    public partial class CMultiSelectControl : UserControl
        {
        #region Variables

        /// <summary>
        /// Registered with an empty-string default, so the summary is empty until it is first
        /// recomputed.
        /// </summary>
        static readonly DependencyProperty checkedItemsProperty = DependencyProperty.Register("checkedItems", typeof(string), typeof(CMultiSelectControl), new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// The change callback fires when a different list is assigned to entries, not when items
        /// inside the current list change or are reselected.
        /// </summary>
        static readonly DependencyProperty entriesProperty = DependencyProperty.Register("entries", typeof(IList<ViewModel.CMultiSelectItem>), typeof(CMultiSelectControl), new FrameworkPropertyMetadata { PropertyChangedCallback = entries_Changed });
        /// <summary>
        /// Backs selectedIndices. getCheckedItemString clears and refills this same instance, so
        /// callers holding the list see updates in place.
        /// </summary>
        IList<int> m_selectedIndices = new List<int>();

        #endregion //Variables



        #region Properties

        #region checkedItemsProperty
        public string checkedItems
            {
            get
                {
                return (string)GetValue(checkedItemsProperty);
                }
            set
                {
                SetValue(checkedItemsProperty, value);
                }
            }
        #endregion //checkedItemsProperty

        #region entriesProperty
        public IList<ViewModel.CMultiSelectItem> entries
            {
            get
                {
                return (IList<ViewModel.CMultiSelectItem>)GetValue(entriesProperty);
                }
            set
                {
                SetValue(entriesProperty, value);
                }
            }
        #endregion //entriesProperty

        #region selectedIndices Property
        public IList<int> selectedIndices
            {
            get
                {
                return this.m_selectedIndices;
                }
            private set
                {
                this.m_selectedIndices = value;
                }
            }
        #endregion //selectedIndices Property

        #endregion //Properties



        #region Events

        public event RoutedEventHandler SelectionChanged;

        #endregion //Events



        #region Constructor

        public CMultiSelectControl()
            {
            InitializeComponent();
            }

        #endregion //Constructor



        #region Private Methods

        /// <summary>
        /// The summary is recomputed first, so SelectionChanged handlers read the updated
        /// checkedItems and selectedIndices. The original routed event arguments are passed on
        /// unchanged.
        /// </summary>
        private void CheckBox_CheckedChanged(object a_sender, RoutedEventArgs a_routedEventArgs)
            {
            this.checkedItems = getCheckedItemString();
            if (this.SelectionChanged != null)
                {
                this.SelectionChanged(this, a_routedEventArgs);
                }
            }

        /// <summary>
        /// Static because it is the dependency property callback. It casts the sender back to the
        /// control and refreshes checkedItems without raising SelectionChanged.
        /// </summary>
        static void entries_Changed(DependencyObject a_dependencyObject, DependencyPropertyChangedEventArgs a_dependencyPropertyChangedEventArgs)
            {
            CMultiSelectControl l_multiSelectControl = (CMultiSelectControl)a_dependencyObject;
            l_multiSelectControl.checkedItems = l_multiSelectControl.getCheckedItemString();
            }

        private string getCheckedItemString()
            {
            // With no list, returns an empty string and leaves selectedIndices as it was.
            if (this.entries == null)
                {
                return "";
                }

            this.selectedIndices.Clear();
            string l_strCurrentValue = string.Empty;

            for (int i = 0; i < this.entries.Count; i++)
                {
                if (this.entries[i].isSelected)
                    {
                    l_strCurrentValue += this.entries[i].text + ", ";
                    if (!this.selectedIndices.Contains(i))
                        {
                        this.selectedIndices.Add(i);
                        }
                    }
                }
            // Strips the trailing separator. For example, selected texts "A" and "C" at indices 0
            // and 2 build "A, C, ", which becomes "A, C", with selectedIndices holding 0 and 2.
            // Any commas or spaces that end the last selected text itself are stripped as well.
            return l_strCurrentValue.TrimEnd(',', ' ');
            }

        #endregion //Private Methods
        }
    }
