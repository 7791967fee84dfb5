/*
 * Wraps an IAutoTestAddOnParameter for display in a list view, reading and writing its fields
 * directly so edits land on the parameter itself. Subclasses pass their parameter to the
 * constructor and reuse these columns.
 */
using System.Collections.Generic;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.DataModel;

namespace IXRIRIO.View4.AutoTestAddOn.TestCreation.ViewModel
    {
    class CAutoTestAddOnBaseListViewEntry
        {
        #region Properties

        #region id Property
        public int id
            {
            get
                {
                return this.baseParameter.id;
                }
            set
                {
                this.baseParameter.id = value;
                }
            }
        #endregion //id Property

        #region displayArea Property
        /// <summary>
        /// Exposes the parameter's list as one comma-joined string. Setting it splits on commas and
        /// drops empty pieces, so "1,,2," becomes "1" and "2". Spaces are kept, so "1, 2" gives "1"
        /// and " 2". A null value throws in Split.
        /// </summary>
        public string displayArea
            {
            get
                {
                return string.Join(",", this.baseParameter.displayArea);
                }
            set
                {
                this.baseParameter.displayArea = new List<string>(value.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries));
                }
            }
        #endregion //displayArea Property

        #region isDisplayCheckEnabled Property
        public bool isDisplayCheckEnabled
            {
            get
                {
                return this.baseParameter.isDisplayCheckEnabled;
                }
            set
                {
                this.baseParameter.isDisplayCheckEnabled = value;
                }
            }
        #endregion //isDisplayCheckEnabled Property

        #region multiId Property
        /// <summary>
        /// Read-only. Shows itemId in decimal followed by its eight-digit lowercase hex form; an
        /// integer itemId of 255 gives "255 (0x000000ff)".
        /// </summary>
        public string multiId
            {
            get
                {
                return string.Format("{0} (0x{0:x8})", this.baseParameter.itemId);
                }
            }
        #endregion //multiId Property

        #region name Property
        public string name
            {
            get
                {
                return this.baseParameter.name;
                }
            }
        #endregion //name Property

        #region baseParameter Property
        public IAutoTestAddOnParameter baseParameter
            {
            get;
            private set;
            }
        #endregion //baseParameter Property

        #endregion //Properties



        #region Constructor

        /// <summary>
        /// There is no null check. Every property reads through baseParameter, so a null parameter
        /// fails only on first access.
        /// </summary>
        public CAutoTestAddOnBaseListViewEntry(IAutoTestAddOnParameter a_parameter)
            {
            this.baseParameter = a_parameter;
            }

        #endregion //Constructor
        }
    }
