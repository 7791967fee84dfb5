/*
 * One selectable row for CMultiSelectControl, holding a label and a selected flag. Both are plain
 * auto-properties without change notification, so the control's summary updates only when it
 * recomputes.
 */
namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.ViewModel
    {
    public class CMultiSelectItem
        {
        #region Properties

        #region text Property
        public string text
            {
            get;
            set;
            }
        #endregion //text Property

        #region isSelected Property
        public bool isSelected
            {
            get;
            set;
            }
        #endregion //isSelected Property

        #endregion //Properties


        #region Constructor

        public CMultiSelectItem()
            {
            }

        #endregion //Constructor
        }
    }
