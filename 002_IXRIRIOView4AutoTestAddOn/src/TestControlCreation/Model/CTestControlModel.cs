namespace IXRIRIO.View4.AutoTestAddOn.TestControlCreation.Model
{
    using IXRIRIO.View4.AutoTestAddOn.Funktionstest;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Data model for test control
    /// </summary>
    class CTestControlModel : IXRIRIO.Common.CNotifyPropertyChangedObject, ITestModelItem
    {
        #region constants

        /// <summary>
        /// Message constant for not supported or missing file exception
        /// </summary>
        const string NOT_SUPPORTED_OR_MISSING_FILE_MESSAGE = ". Not supported or missing file! ";
        /// <summary>
        /// Message constant for test file entry not found exception
        /// </summary>
        const string TEST_FILE_ENTRY_NOT_FOUND_MESSAGE = " entry not found in Testfiles table";

        #endregion

        #region attributes

        /// <summary>
        /// Children of model
        /// </summary>
        ObservableCollection<ITestModelItem> m_children = new ObservableCollection<ITestModelItem>();

        CTestControlFile m_testControlFile;

        string m_strName = string.Empty;
        string m_strPath = string.Empty;

        #endregion

        #region constructors

        [System.Diagnostics.DebuggerStepThrough]
        public CTestControlModel() : this(new CTestControlFile())
        {

        }
        /// <summary>
        /// Constructor with test control file
        /// </summary>
        /// <param name="a_testControlFile">Test control file</param>
        [System.Diagnostics.DebuggerStepThrough]
        public CTestControlModel(CTestControlFile a_testControlFile):this(a_testControlFile, Path.GetFileNameWithoutExtension(a_testControlFile.FileName), 1, a_testControlFile.AbsoluteFileName)
        {

        }

        /// <summary>
        /// Builds the whole child tree from the file at once: every testConfiguration entry becomes
        /// a child in file order, and nested control files are loaded recursively.
        /// </summary>
        public CTestControlModel(CTestControlFile a_testControlFile, string a_strName, int a_nExecutionCount, string a_strPath)
        {
            m_testControlFile = a_testControlFile;

            // set name and path. Management with default name and empty path. Path can be absolute or relative
            name = String.IsNullOrEmpty(a_strName) ? "New test control" : a_strName;
            // Stored as given; zero or negative counts are not rejected here.
            executionCount = a_nExecutionCount;
            path = String.IsNullOrEmpty(a_strPath) ? string.Empty : a_strPath;

            string strAbsoluteTestFilePath = string.Empty;
            string strFileErrorMessage = string.Empty;
            string strEntryErrorMessage = string.Empty;
            string strTestEntryPath = string.Empty;
            string strTestName = string.Empty;
            int nTestExecutionCount;

            // for each test specify path and name
            foreach (var item in m_testControlFile.testConfiguration)
            {
                strTestName = item.Item2;

                // The result is discarded; a non-numeric index makes Convert.ToInt32 throw a
                // FormatException, which aborts loading of the whole control file.
                Convert.ToInt32(item.Item1);
                nTestExecutionCount = Convert.ToInt32(item.Item3);
                
                strEntryErrorMessage = string.Empty;
                strTestEntryPath = string.Empty;

                // try to get relative path
                try
                {
                    // The indexer throws when the name has no testFiles entry; the entry is then
                    // marked with an error instead of aborting the load.
                    strTestEntryPath = m_testControlFile.testFiles[item.Item2].Trim('\\');   // remove leading backslash if existing (due to XML file)
                }
                catch
                {
                    // if not get error message
                    strEntryErrorMessage = TEST_FILE_ENTRY_NOT_FOUND_MESSAGE;
                }
                
                // converte relative path to full path by merging relative file path with test control path directory
                strAbsoluteTestFilePath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(a_testControlFile.AbsoluteFileName), strTestEntryPath));

                // if file is test control file 
                if(CTestControlFile.isControlFile(strAbsoluteTestFilePath) && string.IsNullOrEmpty(strEntryErrorMessage))
                {
                    // Compares exact path strings only, so a control file that references itself
                    // stops the recursion; a longer cycle across several files is not caught by
                    // this check.
                    if (strAbsoluteTestFilePath != a_testControlFile.AbsoluteFileName)    // prevent self reference (infinite loop) by checking full path of new test control file with full file path of test control (currently loaded)
                    {
                        // add new test control model
                        children.Add(new CTestControlModel(CTestControlFile.loadFromXml(strAbsoluteTestFilePath), strTestName, nTestExecutionCount, strTestEntryPath));
                    }
                }
                else if (CTestFile.isTestFile(strAbsoluteTestFilePath) && string.IsNullOrEmpty(strEntryErrorMessage))     // if it is a valid test file and there is no entry error message
                {
                    // add test model
                    children.Add(new CTestModel(strTestName, nTestExecutionCount, strTestEntryPath));
                }
                else
                {
                    // add test model (but not valid)
                    strFileErrorMessage = NOT_SUPPORTED_OR_MISSING_FILE_MESSAGE + strAbsoluteTestFilePath;
                    // Entries with a missing name, a missing file or an unsupported type are still
                    // kept as invalid children, so saving keeps them and isValid of the control
                    // becomes false.
                    children.Add(new CTestModel(strTestName, nTestExecutionCount, strTestEntryPath, false, strFileErrorMessage));
                }
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Children of model, can be tests and test control) 
        /// </summary>
        public ObservableCollection<ITestModelItem> children { get { return m_children; } }

        /// <summary>
        /// Execution count of test control
        /// </summary>
        public int executionCount { get; set; }

        /// <summary>
        /// True if all children are valid, false otherwise
        /// </summary>
        public bool isValid { get { return m_children.All(item => item.isValid); } }

        /// <summary>
        /// Name of test control
        /// </summary>
        public string name
        {
            get { return m_strName; }
            set { if (m_strName != value) { m_strName = value; raisePropertyChangedEvent("name"); } }
        }

        /// <summary>
        /// Path of test control
        /// </summary>
        public string path
        {
            get { return m_strPath; }
            set { if (m_strPath != value) { m_strPath = value; raisePropertyChangedEvent("path"); } }
        }

        #endregion

        #region methods

        /// <summary>
        /// Get relative path between two paths
        /// </summary>
        /// <param name="a_strFolderPath">Folder path</param>
        /// <param name="a_strFullFilePath">Full file path</param>
        /// <returns>Relative path</returns>
        public string getRelativePath(string a_strFolderPath, string a_strFullFilePath)
        {
            // The first argument is a file path; only its directory is used as the base, e.g.
            // "C:\a\ctl.xml" gives "C:\a\".
            string strFolderPath = Path.GetDirectoryName(a_strFolderPath);

            // Folder must end in a slash
            if (!strFolderPath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                // Without a trailing separator, Uri treats the last folder as a file and the
                // relative result would miss one level.
                strFolderPath += Path.DirectorySeparatorChar;
            }

            Uri filePathAbsolute = new Uri(a_strFullFilePath);
            Uri folderPathAbsolute = new Uri(strFolderPath);

            // Uri escapes characters such as spaces as "%20" and uses "/", so the result is
            // unescaped and given platform separators, e.g. "C:\a\t 1.tst" from "C:\a\" gives "t
            // 1.tst".
            return Uri.UnescapeDataString(folderPathAbsolute.MakeRelativeUri(filePathAbsolute).ToString().Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Insert new children at given position (paths can be files or directories)
        /// </summary>
        /// <param name="a_nPosition">Position where elements should be inserted</param>
        /// <param name="a_strNewFilePaths">New path for inserting</param>
        /// <param name="a_bReplace">True if new file paths are used to replace paths at a_nPosition</param>
        internal void insertChildren(int a_nPosition, IList<string> a_strNewFilePaths, bool a_bReplace = false)
        {
            // if replace then delete previous items at given position
            if (a_bReplace)
            {
                // In replace mode the old item at a_nPosition is removed before inserting, so the
                // new items take exactly its place.
                m_children.RemoveAt(a_nPosition);
            }

            string strTestName = string.Empty;
            int nExecutionCount = 1;    // set values for view (can be changed later in GUI)
            string strRelativePath = string.Empty;
            string strError = string.Empty;

            // reverse loop
            foreach (string strFileName in a_strNewFilePaths.Reverse())
            {
                try
                {
                    // Without a saved control file the path is kept as given; otherwise it is made
                    // relative to the control file's folder.
                    strRelativePath = m_testControlFile.AbsoluteFileName == null ? strFileName : getRelativePath(m_testControlFile.AbsoluteFileName, strFileName);

                    strTestName = Path.GetFileNameWithoutExtension(strFileName);
                    // If the same relative path already exists, the name of an existing child with
                    // the same file name is reused; FirstOrDefault returns null when no such name
                    // exists, which throws and lands in the catch.
                    strTestName = children.Any(item => item.path == strRelativePath) ? children.FirstOrDefault(item => item.name == strTestName).name : strTestName;
                }
                catch (Exception a_exception)
                {
                    // The error text stays set for later files of the same call, since it is never
                    // reset inside the loop.
                    strError = a_exception.ToString();
                }

                ITestModelItem item;
                // if file is test control file 
                if (CTestControlFile.isControlFile(strFileName))
                {
                    item = new CTestControlModel(CTestControlFile.loadFromXml(strFileName), strTestName, nExecutionCount, strRelativePath);
                }
                else  // test model with prepared values (execution 1, relative path and ...)
                {
                    item = CTestFile.isTestFile(strFileName) ? new CTestModel(strTestName, nExecutionCount, strRelativePath) : new CTestModel(strTestName, nExecutionCount, strRelativePath, false, strError); ;
                }

                // Every item is inserted at the same index, so the reversed loop leaves the
                // inserted files in their original order, e.g. [a,b] inserts b then a in front of
                // it, giving a,b.
                m_children.Insert(a_nPosition, item);
            }
        }

        /// <summary>
        /// Load test control file and reset children (same as constructor)
        /// </summary>
        /// <param name="a_strFullFileName">Full file name with path</param>
        internal void loadTestControl(string a_strFullFileName)
        {
            // The file is loaded before clearing, so a failed load leaves the current children as
            // they were.
            CTestControlFile testControlFile = CTestControlFile.loadFromXml(a_strFullFileName);

            m_children.Clear();
            m_children.Add(new CTestControlModel(testControlFile));
        }

        /// <summary>
        /// Init new test control
        /// </summary>
        internal void newTestControl()
        {
            m_children.Clear();
            m_children.Add(new CTestControlModel());
        }

        /// <summary>
        /// Save control file with given path
        /// </summary>
        /// <param name="a_strFullFileName">Path</param>
        internal void saveTestControl(string a_strFullFileName)
        {
            m_testControlFile.testConfiguration.Clear();
            m_testControlFile.testFiles.Clear();

            string strPath;
            string strRelativePath;
            string directoryPath;

            // add children to control object
            foreach (ITestModelItem child in children)
            {
                // Entries are written in child order with their position as index; child names are
                // used as testFiles keys, so two children with the same name leave only the last
                // path.
                m_testControlFile.testConfiguration.Add(new Tuple<string, string, string>(children.IndexOf(child).ToString(), child.name, child.executionCount.ToString()));

                // check if child path is rooted (absolute path)
                if (!Path.IsPathRooted(child.path))
                {
                    directoryPath = Path.GetDirectoryName(a_strFullFileName);


                    // check if child is test control (getFullPath throws ArgumentException error if last char is DirectorySeparatorChar)
                    if (child is CTestControlModel)
                    {
                        strPath = Path.Combine(directoryPath, child.path);

                        // check if path exists, if not path maybe new thus location is test control name + relative child (since test control will be deleted)
                        if (!File.Exists(strPath))
                        {
                            // A new nested control with no file yet is placed in a subfolder named
                            // after the child, e.g. "C:\a\Sub\sub.xml" for name "Sub" and path
                            // "sub.xml".
                            strPath = Path.Combine(directoryPath, child.name, child.path);
                        }
                    }
                    else if (child is CTestModel)   // check if child is test
                    {
                        strPath = Path.Combine(directoryPath, child.path);  // child.path should be the relative path
                    }
                    else
                    {
                        throw new ArgumentOutOfRangeException("Unknown ITestModelItem object!");
                    }
                }
                else
                {
                    strPath = child.path;
                }

                // Stored paths are always relative to the file being saved, even when the child
                // held an absolute path.
                strRelativePath = getRelativePath(a_strFullFileName, strPath);

                m_testControlFile.testFiles[child.name] = strRelativePath;

                
                // if child is test control then save file
                if (child is CTestControlModel)
                {
                    ((CTestControlModel)child).saveTestControl(strPath);
                }
            }

            // if directory does not exist then create new directory
            if (!Directory.Exists(Path.GetDirectoryName(a_strFullFileName)))
            {
                // Creates the folder only when missing, so the save below does not fail on a new
                // location.
                Directory.CreateDirectory(Path.GetDirectoryName(a_strFullFileName));
            }

            // The path is updated before the save call, so it holds the new location even if the
            // save then throws.
            path = a_strFullFileName;
            m_testControlFile.Save(a_strFullFileName, null);
        }

        #endregion
    }
}
