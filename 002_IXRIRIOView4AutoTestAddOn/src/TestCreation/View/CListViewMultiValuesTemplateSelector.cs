/*
 * Picks the cell template for a list-view entry. The entry reports its own cell type, and the
 * selector maps that type to a template held in one of its two properties. If a property was never
 * assigned, the matching cells get a null template.
 */
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.ViewModel;

namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.View
    {
    class CListViewMultiValuesTemplateSelector : DataTemplateSelector
        {
        #region Properties

        #region MultiSelectControlCellTemplate Property
        internal DataTemplate MultiSelectControlCellTemplate
            {
            get;
            set;
            }
        #endregion //MultiSelectControlCellTemplate Property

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
        /// An item that is null, does not implement IAutoTestAddOnListViewEntry, or reports a type
        /// outside the three handled cases falls through to null. An Empty entry gets a fresh,
        /// blank DataTemplate on every call. A ComboBox entry is mapped to
        /// MultiSelectControlCellTemplate.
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
                            return MultiSelectControlCellTemplate;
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
