namespace IXRIRIO.View4.AutoTestAddOn.TestControlCreation.ViewModel
{
    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.View4.AutoTestAddOn.TestControlCreation.Model;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Input;

    /// <summary>
    /// View model for tests
    /// </summary>
    class CTestViewModel : IXRIRIO.Common.CNotifyPropertyChangedObject, ITestViewModelItem
    {
        #region attributes

        /// <summary>
        /// True if item is selected, false otherwise
        /// </summary>
        bool m_bIsSelected;

        /// <summary>
        /// True if item is selected in tree view, false otherwise
        /// </summary>
        bool m_bIsSelectedTreeViewItem;

        /// <summary>
        /// Parent of test (can be test control)
        /// </summary>
        CTestControlViewModel m_parent;

        /// <summary>
        /// Test model containing data
        /// </summary>
        IXRIRIO.View4.AutoTestAddOn.TestControlCreation.Model.CTestModel m_testModel;

        #endregion

        #region delegates

        public ICommand DeleteTestCommand { get; private set; }

        public ICommand ReplaceTestCommand { get; private set; }

        #endregion

        #region constructors

        /// <summary>
        /// Keeps the model and parent for the life of this view model and subscribes to model
        /// changes, so path edits made on the model reach the view.
        /// </summary>
        public CTestViewModel(CTestModel a_testModel, CTestControlViewModel a_parent)
        {
            m_testModel = a_testModel;
            m_parent = a_parent;

            // The handler stays attached for as long as the model lives; only "path" is forwarded,
            // so changes to isValid or name on the model raise nothing here.
            m_testModel.PropertyChanged += new PropertyChangedEventHandler(dataModel_PropertyChanged);

            DeleteTestCommand = new CDelegateCommand(onDeleteTest);
            ReplaceTestCommand = new CDelegateCommand(onReplaceTest);
        }

        #endregion

        #region properties

        /// <summary>
        /// Data model
        /// </summary>
        public ITestModelItem dataModel { get { return m_testModel; } }

        /// <summary>
        /// Execution count of test
        /// </summary>
        public int executionCount { get { return m_testModel.executionCount; } set { m_testModel.executionCount = value; } }

        /// <summary>
        /// True if item is selected, false otherwise
        /// </summary>
        public bool isSelected
        {
            get { return m_bIsSelected; }
            set
            {
                // Raises isSelected only on a real change, so a repeated set from the view does
                // not trigger another notification.
                if (m_bIsSelected != value)
                {
                    m_bIsSelected = value;
                    raisePropertyChangedEvent("isSelected");
                }
            }
        }

        /// <summary>
        /// True if item is selected in tree view, false otherwise
        /// </summary>
        public bool isSelectedTreeViewItem
        {
            get { return m_bIsSelectedTreeViewItem; }
            set
            {
                // Same guard as isSelected: repeated sets of the same value raise no event.
                if (m_bIsSelectedTreeViewItem != value)
                {
                    m_bIsSelectedTreeViewItem = value;
                    raisePropertyChangedEvent("isSelectedTreeViewItem");
                }
            }
        }

        /// <summary>
        /// True if test entry is valid
        /// </summary>
        public bool isValid { get { return m_testModel.isValid; } }

        /// <summary>
        /// Name of test
        /// </summary>
        public string name
        {
            get
            {
                // return name and error (if any)
                if (!isValid)
                {
                    // An invalid entry shows its error text appended to the name, e.g. a name "T1"
                    // with error ". Not supported or missing file! C:\x.tst" is shown as "T1. Not
                    // supported or missing file! C:\x.tst".
                    return m_testModel.name + m_testModel.error;
                }

                return m_testModel.name;
            }

            set
            {
                // Compares against the model's plain name, not the displayed name with the error
                // appended.
                if (m_testModel.name != value)
                {
                    m_testModel.name = value;
                    raisePropertyChangedEvent("name");
                }
            }
        }

        /// <summary>
        /// Parent of test view model
        /// </summary>
        public CTestControlViewModel parent { get { return m_parent; } }

        /// <summary>
        /// Absolute or relative path of test
        /// </summary>
        public string path
        {
            get { return m_testModel.path; }
            set
            {
                if (m_testModel.path != value)
                {
                    m_testModel.path = value;
                    raisePropertyChangedEvent("path");
                }
            }
        }

        /// <summary>
        /// Type for display
        /// </summary>
        public string type { get { return "Test"; } }

        #endregion

        #region event handling

        /// <summary>
        /// Event handling for command for deleting a child item
        /// </summary>
        /// <param name="a_sender">Sender</param>
        void onDeleteTest(object a_sender)
        {
            // Removes this item only from the parent view model's collection; the parent is
            // assumed to be set, since a null parent would throw here.
            m_parent.children.Remove(this);
        }
        /// <summary>
        /// Event handling for command for replacing a child item
        /// </summary>
        /// <param name="a_sender">Sender</param>
        void onReplaceTest(object a_sender)
        {
            // abort if parameter is null
            if (a_sender == null)
            {
                // A null parameter means nothing was chosen, so the item stays as it is.
                return;
            }

            // get full path (see XAML file)
            string strFullPath = ((string[])a_sender)[0];
            // replace test item
            m_parent.replaceTestItem(this, strFullPath);
        }

        /// <summary>
        /// Event handling if property was changed
        /// </summary>
        /// <param name="a_sender">Sender</param>
        /// <param name="a_propertyChangedEventArgs">Property changed arguments</param>
        void dataModel_PropertyChanged(object a_sender, PropertyChangedEventArgs a_propertyChangedEventArgs)
        {
            // forward path changes
            if (a_propertyChangedEventArgs.PropertyName == "path")
            {
                // Re-raised under the same name so bindings to path update when the model path
                // changes from elsewhere.
                raisePropertyChangedEvent("path");
            }
        }

        #endregion
    }

}
