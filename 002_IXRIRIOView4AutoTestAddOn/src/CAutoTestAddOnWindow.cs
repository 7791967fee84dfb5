/*
 * Runs the auto test add-on panel by connecting a CFunctionTestControlUnit to the buttons, the
 * test tree and the context menu. Tests come from files picked in a dialog, from a command-line
 * run in startAddOnsCompleted, or from a single test started from the context menu. Every load
 * path follows the same order: generateTreeView, then add rootFunctionTest to functionTestList,
 * then loadDataToCFunctionTestXMLs. A run then also calls loadThisFunctionTests and
 * MultipleFunctionTestsControlUnit. Button states are set when a run begins and restored by the
 * unit's IsTestingActiveChanged event, while database and appRemoteControl stay null until
 * setDatabase is called.
 */
using Microsoft.Win32;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.View4.AutoTestAddOn.Funktionstest;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.View;
using IXRIRIO.View4.AutoTestAddOn.TestControlCreation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.View4.AutoTestAddOn
{
    public partial class CAutoTestAddOnWindow : UserControl, IAddOnWindow, INotifyPropertyChanged,ITestEnvironmentProvider
    {
        /// <summary>
        /// InitializeComponent runs first because it creates the named controls used below, such as
        /// m_ctrlProgressBar. The resource manager must exist before it is handed to the unit and
        /// used to translate the controls. The unit receives this window as its environment
        /// provider.
        /// </summary>
        public CAutoTestAddOnWindow(CDesignAutoTestControl a_CCreateTestXMLControl, CTestControlCreationWindow a_testControlWindow)
        {
            InitializeComponent();
            m_CDesignAutoTestControl = a_CCreateTestXMLControl;
            m_testControlWindow = a_testControlWindow;
            functionTestControlUnit = new CFunctionTestControlUnit(this);
            functionTestControlUnit.IsTestingActiveChanged+= functionTestControlUnit_IsTestingActiveChanged;
            m_ctrlProgressBar.DataContext = functionTestControlUnit;
            m_rm = new CWPFLanguageResourceManager("AutoTestAddOnWindowLanguages.xml");
            functionTestControlUnit.RM = m_rm;
            m_rm.translateControl(this);
        }

        /// <summary>
        /// Mirrors the unit's testing state on the controls: while a run is active only Abort can
        /// be used and the cursor waits. When the run ends, loading and starting are allowed again.
        /// Start is not touched in the active branch because the start handlers disable it
        /// themselves.
        /// </summary>
        private void functionTestControlUnit_IsTestingActiveChanged(object a_sender, System.EventArgs a_eventArgs)
        {
            if(functionTestControlUnit.isTestingActive)
            {
                m_ctrlAbortButton.IsEnabled = true;
                m_ctrlFileLoadButton.IsEnabled = false;
                m_ctrlAutoTestAddOnWindow.Cursor = Cursors.Wait;
            }
            else
            {
                m_ctrlAutoTestAddOnWindow.Cursor = Cursors.Arrow;
                m_ctrlAbortButton.IsEnabled = false;
                m_ctrlFileLoadButton.IsEnabled = true;
                m_ctrlTestStartButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Only sets isAborted on the shared unit and disables the button. The button is enabled
        /// again by a start handler or by the active branch of
        /// functionTestControlUnit_IsTestingActiveChanged.
        /// </summary>
        private void m_ctrlAbortButton_Click(object a_sender, RoutedEventArgs e)
        {
            functionTestControlUnit.isAborted = true; 
            m_ctrlAbortButton.IsEnabled = false;
        }

        /// <summary>
        /// Cancelling the dialog changes nothing. On OK, the list is cleared so the tree shows only
        /// the new root, and the chosen paths are kept in m_selectedFiles for the start button.
        /// </summary>
        private void m_ctrlFileLoadButton_Click(object a_sender, RoutedEventArgs e)
        {
            OpenFileDialog l_openFileDialog = new OpenFileDialog();
            l_openFileDialog.Filter = "XML Dateien|*.xml";
            l_openFileDialog.Multiselect = true;
            if (l_openFileDialog.ShowDialog() == true)
            {
                functionTestList.Clear();
                // Files picked by hand are not a batch run; a command-line start may have set this
                // flag to true.
                functionTestControlUnit.areFunctionTestsStartedByBatchFile = false;
                functionTestControlUnit.generateTreeView(l_openFileDialog.FileNames);
                m_selectedFiles = l_openFileDialog.FileNames;
                functionTestList.Add(functionTestControlUnit.rootFunctionTest);
                functionTestControlUnit.loadDataToCFunctionTestXMLs(m_selectedFiles, m_rm);

                m_ctrlTestStartButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// The remote control is read from the database's additional values under
        /// "ApplicationRemoteControl", and the direct cast throws if that value has another type.
        /// The current language is applied at once, and later changes arrive through
        /// languageChangedEvent.
        /// </summary>
        internal void setDatabase(IBaseDatabase a_database)
        {
            database = a_database;
            appRemoteControl = (IApplicationRemoteControl)a_database.getAdditionalValue("ApplicationRemoteControl");
            database.languageChangedEvent += Database_languageChangedEvent;
            setLanguage(database.language);
        }

        private void Database_languageChangedEvent(object sender, EventArgs e)
        {
            setLanguage(database.language);
        }

        /// <summary>
        /// Shows the progress bar exactly while loading is disabled, which
        /// functionTestControlUnit_IsTestingActiveChanged ties to an active run.
        /// </summary>
        private void m_ctrlFileLoadButton_IsEnabledChanged(object a_sender, DependencyPropertyChangedEventArgs e)
        {
            m_ctrlProgressBar.Visibility = (m_ctrlFileLoadButton.IsEnabled == true) ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// Rebuilds the tree and reloads the data from m_selectedFiles before each run, so every
        /// run starts from a freshly built tree. A log path is created only when DirectoryPath is
        /// still null, so later runs reuse the first one.
        /// </summary>
        private void m_ctrlTestStartButton_Click(object a_sender, RoutedEventArgs e)
        {
            functionTestList.Clear();
            functionTestControlUnit.generateTreeView(m_selectedFiles);
            if(functionTestControlUnit.DirectoryPath == null)
            {
                functionTestControlUnit.setTestLogPath();
            }
            functionTestControlUnit.isAborted = false;
            functionTestList.Add(functionTestControlUnit.rootFunctionTest);
            functionTestControlUnit.loadDataToCFunctionTestXMLs(m_selectedFiles,m_rm);

            m_ctrlAbortButton.IsEnabled = true;
            m_ctrlTestStartButton.IsEnabled = false;
            functionTestControlUnit.loadThisFunctionTests(m_selectedFiles);
            functionTestControlUnit.MultipleFunctionTestsControlUnit();
        }

        /// <summary>
        /// The menu item's Tag holds the test node the menu was opened on. The root node and
        /// control files are refused with a message. Any other test is started alone by its id,
        /// after the same abort reset and log path setup as the start button.
        /// </summary>
        private void m_ctrlContextMenuStartTestItem_Click(object sender, RoutedEventArgs e)
        {
            CFunctionTestXML l_functionTest = (CFunctionTestXML)(((MenuItem)sender).Tag);
            if (l_functionTest.id == functionTestControlUnit.rootFunctionTest.id || CTestControlFile.isControlFile(l_functionTest.fullName))
            {
                MessageBox.Show(m_rm.getString("strDirectStartViaContextMenu"));
                return;
            }
            functionTestControlUnit.isAborted = false;
            m_ctrlAbortButton.IsEnabled = true;
            m_ctrlTestStartButton.IsEnabled = false;
            functionTestControlUnit.TestStartedByContextMenu = true;
            if (functionTestControlUnit.DirectoryPath == null)
            {
                functionTestControlUnit.setTestLogPath();
            }
            functionTestControlUnit.startFunctionTestsByID(new List<string>() { l_functionTest.id });
        }

        /// <summary>
        /// Picks the editor by kind of file: control files go to the test control window, and other
        /// existing files go to the design control. If the file is missing, the message
        /// distinguishes the root node from a test whose file did not load.
        /// </summary>
        private void m_ctrlContextMenuEditTestItem_Click(object sender, RoutedEventArgs e)
        {
            CFunctionTestXML l_functionTest = ((CFunctionTestXML)((MenuItem)sender).Tag);
            if(CTestControlFile.isControlFile(l_functionTest.fullName))
            {
                m_testControlWindow.loadTestControlFromPath(l_functionTest.fullName, true);
            }
            else if(File.Exists(l_functionTest.fullName))
            {
                m_CDesignAutoTestControl.openXMLForEditing(l_functionTest.fullName, true);
            }
            else
            {
                if (l_functionTest.id == functionTestControlUnit.rootFunctionTest.id)
                {
                    MessageBox.Show(m_rm.getString("strBaseNodeEdit"));
                }
                else
                {
                    MessageBox.Show(m_rm.getString("strFileNotLoaded"));
                }
            }
        }

        /// <summary>
        /// Clears the status, error text and success result of the dictionary entry with this id,
        /// then reloads only this file's data. The indexer throws if the id is not a key of
        /// m_functiontestDictionary.
        /// </summary>
        private void m_ctrlContextMenuReloadTestItem_Click(object sender, RoutedEventArgs e)
        {
            CFunctionTestXML l_functionTest = ((CFunctionTestXML)((MenuItem)sender).Tag);
            if (File.Exists(l_functionTest.fullName))
            {
                functionTestControlUnit.m_functiontestDictionary[l_functionTest.id].setNewStatus(CFunctionTestXML.MyTestStatus.NoState);
                functionTestControlUnit.m_functiontestDictionary[l_functionTest.id].errorText = "";
                functionTestControlUnit.m_functiontestDictionary[l_functionTest.id].TestResultOnSuccess = "";
                functionTestControlUnit.loadDataToCFunctionTestXMLs(new string[] {l_functionTest.fullName}, m_rm);
            }
            else
            {
                MessageBox.Show(m_rm.getString("strFileNotLoaded"));
            }

        }

        /// <summary>
        /// Scans the arguments twice: the first loop sets the option flags, so they are already in
        /// place when the second loop starts a run. Matching uses Contains, so an option is found
        /// anywhere inside an argument.
        /// </summary>
        internal void startAddOnsCompleted(bool a_isTestCreationEnabled)
        {
            isTestCreationEnabled = a_isTestCreationEnabled;
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
            {
                if(args[i].Contains("/CreateTestDoc"))
                    functionTestControlUnit.shouldTestDocuBeCreated = true;

                if (args[i].Contains("/DataLoggerAsXML"))
                    functionTestControlUnit.saveDataLoggerAsXML = true;
            }
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].Contains("/startAutoTest:"))
                {
                    functionTestControlUnit.areFunctionTestsStartedByBatchFile = true;
                    // Strips the option text and splits on ';' while keeping empty entries:
                    // "/startAutoTest:a.xml;b.xml" gives {"a.xml", "b.xml"}, and a trailing ';'
                    // adds an empty string.
                    string[] l_functionTestsToLoad = (args[i].Replace("/startAutoTest:", "")).Split(new string[] { ";" }, StringSplitOptions.None);
                    functionTestControlUnit.generateTreeView(l_functionTestsToLoad);
                    // Unlike the button handlers, this path calls setTestLogPath even when
                    // DirectoryPath is already set.
                    functionTestControlUnit.setTestLogPath();
                    functionTestList.Add(functionTestControlUnit.rootFunctionTest);
                    // Receives the files named on the command line.
                    functionTestControlUnit.loadDataToCFunctionTestXMLs(l_functionTestsToLoad,m_rm);
                    functionTestControlUnit.loadThisFunctionTests(l_functionTestsToLoad);
                    functionTestControlUnit.MultipleFunctionTestsControlUnit();
                }
            }
        }
    }
}
