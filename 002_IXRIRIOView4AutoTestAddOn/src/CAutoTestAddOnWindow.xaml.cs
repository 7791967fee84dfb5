/*
 * Holds the state and the IAddOnWindow members of the add-on panel, whose event handlers live in
 * CAutoTestAddOnWindow.cs. The host reads fixed values for id, docking, order and size from here.
 * The title comes from the resource manager and follows the current language. Selecting a test in
 * the tree opens its file in the matching editor.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4.AutoTestAddOn.Funktionstest;
using IXRIRIO.View4.AutoTestAddOn.TestCreation.View;
using IXRIRIO.View4.AutoTestAddOn.TestControlCreation;
using IXRIRIO.CoreObjects;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.View4.AutoTestAddOn
{
    public partial class CAutoTestAddOnWindow : UserControl, IAddOnWindow, INotifyPropertyChanged,ITestEnvironmentProvider
    {
        private CDesignAutoTestControl m_CDesignAutoTestControl;
        private string[] m_selectedFiles;
        /// <summary>
        /// An ObservableCollection, so the Clear and Add calls in the handlers raise collection
        /// change notifications for any bound view. functionTestList always returns this same
        /// instance.
        /// </summary>
        private IList<CFunctionTestXML> m_functionTestList = new ObservableCollection<CFunctionTestXML>();
        private CFunctionTestXML m_selectedFunctionTest;
        private CTestControlCreationWindow m_testControlWindow;
        protected CWPFLanguageResourceManager m_rm;

        public IBaseDatabase database
        {
            get;
            private set;
        }

        public IApplicationRemoteControl appRemoteControl
        {
            get;
            private set;
        }
        public CFunctionTestControlUnit functionTestControlUnit
        {
            get;
            private set;
        }
        public IList<CFunctionTestXML> functionTestList
        {
            get
            {
                return m_functionTestList;
            }
        }

        public double functionTestsProgress
        {
            get;
            set;
        }

        public bool isCalledByCommandLineArgs {
            get;
            private set;
        }
        public bool isTestCreationEnabled
        {
            get;
            private set;
        }
        /// <summary>
        /// Acts only when the value changes. It raises PropertyChanged, then opens a control file
        /// in the test control window or another existing file in the design control. It passes
        /// false where the context menu Edit handler passes true, and any other path is only
        /// selected.
        /// </summary>
        public CFunctionTestXML selectedFunctionTest
        {
            get
            {
                return m_selectedFunctionTest;
            }
            set
            {
                if (m_selectedFunctionTest != value)
                {
                    m_selectedFunctionTest = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(nameof(selectedFunctionTest)));
                    }
                    if (CTestControlFile.isControlFile(m_selectedFunctionTest.fullName))
                    {
                        m_testControlWindow.loadTestControlFromPath(m_selectedFunctionTest.fullName, false);
                    }
                    else if (File.Exists(m_selectedFunctionTest.fullName))
                    {
                        m_CDesignAutoTestControl.openXMLForEditing(m_selectedFunctionTest.fullName, false);
                    }
                }
            }
        }
        /// <summary>
        /// A fixed id that is parsed anew on each read but is always the same value.
        /// </summary>
        public Guid guid
        {
            get
            {
                return (Guid.Parse("2163DEBC-9176-4334-A994-E529044FF4E9"));
            }
        }

        public TDockSituations defaultDock
        {
            get
            {
                return TDockSituations.bottomDocked;
            }
        }

        public TDockSituations allowedDocking
        {
            get
            {
                return TDockSituations.allowAll;
            }
        }
        public Guid mergeWithWindow
        {
            get
            {
                return Guid.Empty;
            }
        }

        public int order
        {
            get
            {
                return 0;
            }
        }

        public FrameworkElement frameworkElement
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Read from m_rm on every get, so it follows the current language; updatedLanguage raises
        /// PropertyChanged for it.
        /// </summary>
        public string windowTitle
        {
            get
            {
                return (m_rm.getString("strAutoTestAddOnWindowTitle"));
            }
        }

        public Size requestedSize
        {
            get
            {
                return new Size (300.0, 100.0);
            }
        }    

        public event EventHandler visiblityRequestedEvent;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies the title first, then retranslates all controls of the panel. setLanguage must
        /// already have set the new language on m_rm.
        /// </summary>
        protected virtual void updatedLanguage()
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(nameof(windowTitle)));
            }
            m_rm.translateControl((FrameworkElement)this);
        }

        /// <summary>
        /// Called by setDatabase and on every language change of the database.
        /// </summary>
        private void setLanguage(String a_strLanguage)
        {
            m_rm.setLanguage(a_strLanguage);
            updatedLanguage();
        }

    }
}
