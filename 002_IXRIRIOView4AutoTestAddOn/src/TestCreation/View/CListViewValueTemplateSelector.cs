/*
 * Maps a list-view entry to a cell template by the cell type the entry reports. The mapping
 * matches CListViewMultiValuesTemplateSelector, except that ComboBox entries receive
 * ComboBoxCellTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.ViewModel;

namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.View
    {
    class CListViewValueTemplateSelector : DataTemplateSelector
        {
        #region Properties

        #region ComboBoxCellTemplate Property
        internal DataTemplate ComboBoxCellTemplate
            {
            get;
            set;
            }
        #endregion //ComboBoxCellTemplate Property

        #region TextBoxCellTemplate Property
        internal DataTemplate TextBoxCellTemplate
            {
            get;
            set;
            }
        #endregion //TextBoxCellTemplate Property

        #endregion //Properties


        #region Public Methods

        /// <summary>
        /// Returns null for a null item, for an item that is not an IAutoTestAddOnListViewEntry, or
        /// for an unhandled cell type. Empty yields a new blank DataTemplate each time. The two
        /// template properties are returned as they stand, which is null if they were never
        /// assigned.
        /// </summary>
        public override DataTemplate SelectTemplate(object a_item, DependencyObject a_container)
            {
            if (a_item != null)
                {
                IAutoTestAddOnListViewEntry viewEntry = a_item as IAutoTestAddOnListViewEntry;

                if (viewEntry != null)
                    switch (viewEntry.determineCellTemplateType())
                        {
                        case EAutoTestAddOnEntryCellTemplateType.ComboBox:
                            return ComboBoxCellTemplate;
                        case EAutoTestAddOnEntryCellTemplateType.Empty:
                            return new DataTemplate();
                        case EAutoTestAddOnEntryCellTemplateType.TextBox:
                            return TextBoxCellTemplate;
                        default:
                            break;
                        }
                }
            return null;
            #endregion //Public Methods
            }
        }
    }
