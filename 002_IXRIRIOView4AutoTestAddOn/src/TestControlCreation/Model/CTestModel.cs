namespace IXRIRIO.View4.AutoTestAddOn.TestControlCreation.Model
{
    /// <summary>
    /// Test model item
    /// </summary>
    class CTestModel : IXRIRIO.Common.CNotifyPropertyChangedObject, ITestModelItem
    {
        #region attributes

        /// <summary>
        /// Name of test file
        /// </summary>
        string m_strName;

        /// <summary>
        /// Absolute or relative path to test file
        /// </summary>
        string m_strPath;

        #endregion

        #region constructors

        /// <summary>
        /// Shortcut for a valid test with no error text.
        /// </summary>
        public CTestModel(string a_strName, int a_nExecutionCount, string a_strPath):this(a_strName, a_nExecutionCount, a_strPath, true, string.Empty)
        { }

        /// <summary>
        /// Every test model is created with a fixed validity; it is not re-checked later when path
        /// or name change.
        /// </summary>
        public CTestModel(string a_strName, int a_nExecutionCount, string a_strPath, bool a_bIsValid, string a_strError)
        {
            name = a_strName;
            executionCount = a_nExecutionCount;
            path = a_strPath;
            isValid = a_bIsValid;
            error = a_strError;
        }

        #endregion

        #region properties

        /// <summary>
        /// Error message if any occured else string.Empty
        /// </summary>
        public string error { get; private set; }

        /// <summary>
        /// Execution count of test
        /// </summary>
        public int executionCount { get; set; }

        bool m_bIsValid = true;
        /// <summary>
        /// True if file is valid, false otherwise (not existing file or wrong structure)
        /// </summary>
        public bool isValid
        {
            get
            {
                // Validity is decided only when the model is constructed.
                return m_bIsValid;
            }
            private set
            {
                if (m_bIsValid != value)
                {
                    m_bIsValid = value;
                    raisePropertyChangedEvent("isValid");
                }
            }
        }
        
        /// <summary>
        /// Name of test
        /// </summary>
        public string name
        {
            get { return m_strName; }
            // Unlike path, setting the name raises no change event, so bound views are not told
            // about it.
            set { m_strName = value; }
        }

        /// <summary>
        /// Absolute or relative path of test
        /// </summary>
        public string path
        { 
            get { return m_strPath; }
            set
            {
                // The event fires only on a real change, which the view model relies on to forward
                // path updates.
                if (m_strPath != value)
                {
                    m_strPath = value;
                    raisePropertyChangedEvent("path");
                }
            }
        }

        #endregion
    }
}
