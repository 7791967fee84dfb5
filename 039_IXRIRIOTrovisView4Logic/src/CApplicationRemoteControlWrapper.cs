using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System.Windows;
using IXRIRIO.TroFileManager;


namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// This class embraces a TV4Interface to be called from an other thread.
    /// </summary>
    public class CApplicationRemoteControlWrapper : IApplicationRemoteControl
    {
        /// <summary>
        /// the interface that the class embraces to be called from an other thread.
        /// </summary>
        private IApplicationRemoteControl m_wrappedInterface;

        /// <summary>
        /// initializes the wrapper.
        /// </summary>
        /// <param name="a_wrappedInterface">The interface that shell be hold by the wrapper.</param>
        public CApplicationRemoteControlWrapper(IApplicationRemoteControl a_wrappedInterface)
        {
            // Holds the wrapped interface for the whole lifetime of the wrapper and hooks every
            // event it exposes. No subscription is removed anywhere in this class, so the wrapped
            // interface keeps this wrapper reachable for as long as it lives itself.
            m_wrappedInterface = a_wrappedInterface;

            // Each wrapped event is routed to a private handler that re-raises the same-named
            // event of this wrapper through invokeObject. A new event added to
            // IApplicationRemoteControl needs a subscription here, a handler, and a public event,
            // or its subscribers on this wrapper are never called.
            m_wrappedInterface.allChangedEvent += new EventHandler<CRebuildAllEventArgs>(m_wrappedInterface_allChangedEvent);
            m_wrappedInterface.appClosingEvent += new EventHandler<CAppClosingEventArgs>(m_wrappedInterface_appClosingEvent);
            m_wrappedInterface.appNotClosingEvent += new EventHandler(m_wrappedInterface_appNotClosingEvent);
            m_wrappedInterface.appStartedEvent += new EventHandler(m_wrappedInterface_appStartedEvent);
            m_wrappedInterface.contextMenuPopupEvent += new EventHandler<CContextMenuPopupEventArgs>(m_wrappedInterface_contextMenuPopupEvent);
            m_wrappedInterface.currentDirectoryChangedEvent += new EventHandler(m_wrappedInterface_currentDirectoryChangedEvent);
            m_wrappedInterface.currentHoverTreeNodeChangedEvent += new EventHandler(m_wrappedInterface_currentHoverTreeNodeChangedEvent);
            m_wrappedInterface.currentSelectedTreeNodesChangedEvent += new EventHandler(m_wrappedInterface_currentSelectedTreeNodesChangedEvent);
            m_wrappedInterface.defaultsLoadedEvent += new EventHandler(m_wrappedInterface_defaultsLoadedEvent);
            m_wrappedInterface.fatalCommunicationErrorEvent += new EventHandler(m_wrappedInterface_fatalCommunicationErrorEvent);
            m_wrappedInterface.fileNameChangedEvent += new EventHandler(m_wrappedInterface_fileNameChangedEvent);
            m_wrappedInterface.flashGUIElementsEvent += new EventHandler<CFlashGUIElementsEventArgs>(m_wrappedInterface_flashGUIElementsEvent);
            m_wrappedInterface.flashItemsEvent += new EventHandler<CFlashItemsEventArgs>(m_wrappedInterface_flashItemsEvent);
            m_wrappedInterface.isDeviceConnectionOpenChangedEvent += new EventHandler(m_wrappedInterface_isDeviceConnectionOpenChangedEvent);
            m_wrappedInterface.isOnlineModeChangedEvent += new EventHandler(m_wrappedInterface_isOnlineModeChangedEvent);
            m_wrappedInterface.onlineModeProblemEvent += new EventHandler<COnlineProblemEventArgs>(m_wrappedInterface_onlineModeProblemEvent);
            m_wrappedInterface.parametersRebuildAndTreeVisualsEvent += new EventHandler(m_wrappedInterface_parametersRebuildAndTreeVisualsEvent);
            m_wrappedInterface.rebuildNothingEvent += new EventHandler(m_wrappedInterface_rebuildNothingEvent);
            m_wrappedInterface.resetLayoutEvent += new EventHandler(m_wrappedInterface_resetLayoutEvent);
            m_wrappedInterface.versionChangedEvent += new EventHandler(m_wrappedInterface_versionChangedEvent);
            m_wrappedInterface.versionChangingEvent += new EventHandler(m_wrappedInterface_versionChangingEvent);
            m_wrappedInterface.versionNotChangedEvent += new EventHandler(m_wrappedInterface_versionNotChangedEvent);
            m_wrappedInterface.startLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(m_wrappedInterface_startLoadingFileEvent);
            m_wrappedInterface.finishLoadingFileEvent += new EventHandler<CFileOperationEventArgs>(m_wrappedInterface_finishLoadingFileEvent);
            m_wrappedInterface.saveFileEvent += new EventHandler<CFileOperationEventArgs>(m_wrappedInterface_saveFileEvent);

            m_wrappedInterface.saveTroFileIDEvent += new EventHandler<CTroFileIDEventArgs>(m_wrappedInterface_saveTroFileIDEvent);
            m_wrappedInterface.loadTroFileIDEvent += new EventHandler<CTroFileIDEventArgs>(m_wrappedInterface_loadTroFileIDEvent);
            
            m_wrappedInterface.readParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(m_wrappedInterface_readParametersEvent);
            m_wrappedInterface.readOnlineParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(m_wrappedInterface_readOnlineParametersEvent);
            m_wrappedInterface.writeParametersEvent += new EventHandler<CParameterCommunicationEventArgs>(m_wrappedInterface_writeParametersEvent);

            // Every forwarded event and every call dereferences invokeObject, so it must be
            // non-null whenever the wrapped interface raises an event or a member of this wrapper
            // is called. This default is used until the internal setter replaces it.
            invokeObject = new IXRIRIO.PureBaseTools.CDirectExecuteInvokeWrapper();
        }


        /// <summary>
        /// Every method call, forwarded event and asynchronous completion goes through whichever
        /// invoker is set here at the moment it happens. A completion reads this property when it
        /// arrives, not when the operation was started, so replacing the invoker also affects
        /// operations already in progress. The property getters, projectData and
        /// isUserInterfaceKernel do not use it.
        /// </summary>
        internal IInvokeObject invokeObject
        { get; set; }

        private void m_wrappedInterface_writeParametersEvent(object sender, CParameterCommunicationEventArgs e)
        {
            // Re-raises the wrapped event through the invoker. The null check only skips the
            // invoke when this wrapper has no subscribers at the time the wrapped event fires. The
            // lambda reads the event field again when it actually runs. Subscribers receive the
            // wrapped interface as sender, not this wrapper, and the very same event args
            // instance.
            if (writeParametersEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    writeParametersEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_readParametersEvent(object sender, CParameterCommunicationEventArgs e)
        {
            if (readParametersEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    readParametersEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_readOnlineParametersEvent(object sender, CParameterCommunicationEventArgs e)
        {
            if (readOnlineParametersEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    readOnlineParametersEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_saveFileEvent(object sender, CFileOperationEventArgs e)
        {
            if (saveFileEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    saveFileEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_saveTroFileIDEvent(object sender, CTroFileIDEventArgs e)
        {
            if (saveTroFileIDEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    saveTroFileIDEvent(sender, e);
                }));
        }


        private void m_wrappedInterface_loadTroFileIDEvent(object sender, CTroFileIDEventArgs e)
        {
            if (loadTroFileIDEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    loadTroFileIDEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_finishLoadingFileEvent(object sender, CFileOperationEventArgs e)
        {
            if (finishLoadingFileEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    finishLoadingFileEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_startLoadingFileEvent(object sender, CFileOperationEventArgs e)
        {
            if (startLoadingFileEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    startLoadingFileEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_versionNotChangedEvent(object sender, EventArgs e)
        {
            if (versionNotChangedEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    versionNotChangedEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_versionChangingEvent(object sender, EventArgs e)
        {
            if (versionChangingEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    versionChangingEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_versionChangedEvent(object sender, EventArgs e)
        {
            if (versionChangedEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    versionChangedEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_resetLayoutEvent(object sender, EventArgs e)
        {
            if (resetLayoutEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    resetLayoutEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_rebuildNothingEvent(object sender, EventArgs e)
        {
            if (rebuildNothingEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    rebuildNothingEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_parametersRebuildAndTreeVisualsEvent(object sender, EventArgs e)
        {
            if (parametersRebuildAndTreeVisualsEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    parametersRebuildAndTreeVisualsEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_onlineModeProblemEvent(object sender, COnlineProblemEventArgs e)
        {
            if (onlineModeProblemEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    onlineModeProblemEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_isOnlineModeChangedEvent(object sender, EventArgs e)
        {
            if (isOnlineModeChangedEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    isOnlineModeChangedEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            if (isDeviceConnectionOpenChangedEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    isDeviceConnectionOpenChangedEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_flashItemsEvent(object sender, CFlashItemsEventArgs e)
        {
            if (flashItemsEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    flashItemsEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_flashGUIElementsEvent(object sender, CFlashGUIElementsEventArgs e)
        {
            if (flashGUIElementsEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    flashGUIElementsEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_fileNameChangedEvent(object sender, EventArgs e)
        {
            if (fileNameChangedEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    fileNameChangedEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_fatalCommunicationErrorEvent(object sender, EventArgs e)
        {
            if (fatalCommunicationErrorEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    fatalCommunicationErrorEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_defaultsLoadedEvent(object sender, EventArgs e)
        {
            if (defaultsLoadedEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    defaultsLoadedEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_currentSelectedTreeNodesChangedEvent(object sender, EventArgs e)
        {
            if (currentSelectedTreeNodesChangedEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    currentSelectedTreeNodesChangedEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_currentHoverTreeNodeChangedEvent(object sender, EventArgs e)
        {
            if (currentHoverTreeNodeChangedEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    currentHoverTreeNodeChangedEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            if (currentDirectoryChangedEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    currentDirectoryChangedEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_contextMenuPopupEvent(object sender, CContextMenuPopupEventArgs e)
        {
            if (contextMenuPopupEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    contextMenuPopupEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_appNotClosingEvent(object sender, EventArgs e)
        {
            if (appNotClosingEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    appNotClosingEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_appClosingEvent(object sender, CAppClosingEventArgs e)
        {
            // The receiver may prevent closing through these args. Because the same args instance
            // is passed on, a change made by a subscriber of this wrapper is visible to the
            // wrapped interface only if invoke runs the delegate before this handler returns.
            if (appClosingEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    appClosingEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            if (allChangedEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    allChangedEvent(sender, e);
                }));
        }

        private void m_wrappedInterface_appStartedEvent(object sender, EventArgs e)
        {
            if (appStartedEvent != null)
                invokeObject.invoke(new MethodInvoker(() => 
                {
                    appStartedEvent(sender, e);
                }));
        }

        private void invokingAsyncCommunicationCallback(
            bool a_bSuccessful,
            bool a_bVersionConverted,
            bool a_bAbortedByUser,
            bool a_bAbortedByOtherCommand,
            object a_tag)
        {
            // The tag passed to the wrapped interface by every begin* method here is an object[]
            // built as {caller callback, caller tag}. Index 0 must hold an
            // asyncCommunicationDelegate or null, and index 1 the caller's own tag. A tag of any
            // other shape makes these casts throw on the thread that reports completion. For
            // example, beginReadCompleteDevice(cb, "x") sends {cb, "x"}, so tagParas[0] is cb and
            // tagParas[1] is "x".
            object[] tagParas = (object[])a_tag;
            // Only elements 0 and 1 are read. The extra element that beginWriteCompleteDevice
            // appends is carried along but never used here.
            asyncCommunicationDelegate delg = (asyncCommunicationDelegate)tagParas[0];
            object pTag = tagParas[1];
            // A caller that passed a null callback gets no notification; the completion is dropped
            // here. Otherwise the caller's delegate receives the four flags unchanged and its
            // original tag, not the packed array.
            if (delg != null)
                invokeObject.invoke(delg, a_bSuccessful, a_bVersionConverted, a_bAbortedByUser, a_bAbortedByOtherCommand, pTag);
        }

        #region IApplicationRemoteControl Members

        /// <summary>
        /// Event is fired when the application was started >sucessfully<!
        /// </summary>
        public event EventHandler appStartedEvent;

        /// <summary>
        /// event is called when the name of the file was changed.
        /// </summary>
        public event EventHandler fileNameChangedEvent;

        /// <summary>
        /// Event is fired when the App is closing.
        /// The event-receiver may prevent closing the application.
        /// </summary>
        public event EventHandler<CAppClosingEventArgs> appClosingEvent;

        /// <summary>
        /// Event is fired when closing the application was prevented.
        /// </summary>
        public event EventHandler appNotClosingEvent;

        /// <summary>
        /// Event is fired when the online-mode has changed.
        /// </summary>
        public event EventHandler isOnlineModeChangedEvent;

        /// <summary>
        /// Event is raised when the Device-Kernel could not start Online mode.
        /// </summary>
        public event EventHandler<COnlineProblemEventArgs> onlineModeProblemEvent;

        /// <summary>
        /// Event is raised when communication is lost and could not be established
        /// automatically again.
        /// </summary>
        public event EventHandler fatalCommunicationErrorEvent;

        /// <summary>
        /// Event is fired whenever the device connection status has changed.
        /// </summary>
        public event EventHandler isDeviceConnectionOpenChangedEvent;

        /// <summary>
        /// Event is fired whenever the current directory has changed.
        /// </summary>
        public event EventHandler currentDirectoryChangedEvent;

        /// <summary>
        /// Event is fired whenever the current hover tree node has changed.
        /// </summary>
        public event EventHandler currentHoverTreeNodeChangedEvent;

        /// <summary>
        /// Event is fired whenever the current selected tree nodes have changed.
        /// </summary>
        public event EventHandler currentSelectedTreeNodesChangedEvent;

        /// <summary>
        /// Event is fired after the defaults have been loaded.
        /// </summary>
        public event EventHandler defaultsLoadedEvent;

        /// <summary>
        /// Fired at the beginning of the conver-version function.
        /// </summary>
        public event EventHandler versionChangingEvent;

        /// <summary>
        /// Fired at the end of the convert-version function, if version conversion succeeded.
        /// </summary>
        public event EventHandler versionChangedEvent;

        /// <summary>
        /// Fired at the end of the convert-version function, if version conversion failed or nothing to do.
        /// </summary>
        public event EventHandler versionNotChangedEvent;

        /// <summary>
        /// Event is raised when controller parameters shall be rebuild,
        /// and both the TreeView content and the active view shall be updated.
        /// </summary>
        public event EventHandler parametersRebuildAndTreeVisualsEvent;

        /// <summary>
        /// Event is raised when the whole GUI (including all views and the tree) shall be rebuilt.
        /// </summary>
        public event EventHandler<CRebuildAllEventArgs> allChangedEvent;

        /// <summary>
        /// Event is raised when nothing but a repaint of the GUI is necessary.
        /// </summary>
        public event EventHandler rebuildNothingEvent;

        /// <summary>
        /// Event is raised when tree nodes shall be flashed (old method)
        /// </summary>
        public event EventHandler<CFlashItemsEventArgs> flashItemsEvent;

        /// <summary>
        /// Event is raised when local gui elements in view shall be flashed.
        /// </summary>
        public event EventHandler<CFlashGUIElementsEventArgs> flashGUIElementsEvent;

        /// <summary>
        /// Event is raised when the user selects "Reset Layout"
        /// </summary>
        public event EventHandler resetLayoutEvent;

        /// <summary>
        /// Event is raised when the content of the context menu of an underlying object in the common tree control
        /// is about to be shown.
        /// </summary>
        public event EventHandler<CContextMenuPopupEventArgs> contextMenuPopupEvent;

        /// <summary>
        /// Fired just before a file operation starts
        /// </summary>
        public event EventHandler<CFileOperationEventArgs> startLoadingFileEvent;

        /// <summary>
        /// Fired immediately after a file operation completed
        /// </summary>
        public event EventHandler<CFileOperationEventArgs> finishLoadingFileEvent;

        /// <summary>
        /// Fired after a file has been saved
        /// </summary>
        public event EventHandler<CFileOperationEventArgs> saveFileEvent;

        /// <summary>
        /// Fired just before a trofile is loaded from webserver
        /// </summary>
        public event EventHandler<CTroFileIDEventArgs> loadTroFileIDEvent;

        /// <summary>
        /// Fired just before a trofile is saved to the webserver
        /// </summary>
        public event EventHandler<CTroFileIDEventArgs> saveTroFileIDEvent;

        /// <summary>
        /// Event is raised to inform of a parameter being read
        /// </summary>
        public event EventHandler<CParameterCommunicationEventArgs> readParametersEvent;

        /// <summary>
        /// Event is raised to inform of a parameter being read online mode
        /// </summary>
        public event EventHandler<CParameterCommunicationEventArgs> readOnlineParametersEvent;

        /// <summary>
        /// Event is raised to inform of a parameter being written
        /// </summary>
        public event EventHandler<CParameterCommunicationEventArgs> writeParametersEvent;

        public string localFilesPath => m_wrappedInterface.localFilesPath;

        public string localFamilyFilesPath => m_wrappedInterface.localFamilyFilesPath;

        public string localModuleFilesPath => m_wrappedInterface.localModuleFilesPath;

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public string fileName
        {
            get
            {
                // The getter reads the wrapped interface directly on the calling thread without
                // going through invokeObject, while the setter below is invoked. Only the setter
                // is traced.
                return m_wrappedInterface.fileName;
            }
            set
            {
                // Logged on the calling thread before the invoke, so the log entry exists even if
                // the invoked assignment later fails. The null branch exists because calling
                // value.ToString() on a null reference would throw.
                if (value == null)
                {
                    Trace.WriteLine("IApplicationRemoteControl:fileName set to null.");
                }
                else
                {
                    Trace.WriteLine("IApplicationRemoteControl:fileName set to " + value.ToString());
                }
                // value is captured by the lambda, so the wrapped interface receives exactly the
                // string passed in, including null.
                invokeObject.invoke(new MethodInvoker(() =>
                {
                    m_wrappedInterface.fileName = value;
                }));
            }
        }

        /// <summary>
        /// Returns whether the user interface is in online-mode or offline-mode.
        /// </summary>
        public bool isOnlineMode
        {
            get
            {
                // This getter reads the wrapped interface directly on the calling thread; it does
                // not go through invokeObject.
                return m_wrappedInterface.isOnlineMode;
            }
        }

        /// <summary>
        /// Getter for determining whether the device dll is a user interface kernel or a background worker:
        /// Returns true if the device kernel is a user interface kernel which can be embedded in an interface application.
        /// Returns false if the device kernel is a background worker which may not be used in GUI applications.
        /// </summary>
        public bool isUserInterfaceKernel
        {
            get
            {
                // This is a constant true that is never forwarded to the wrapped interface,
                // whatever the wrapped kernel would report.
                return true;
            }
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public bool isDeviceConnectionOpen
        {
            get
            {
                // This getter reads the wrapped interface directly on the calling thread; it does
                // not go through invokeObject.
                return m_wrappedInterface.isDeviceConnectionOpen;
            }
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public ITV4DirectoryTreeNode currentDirectory
        {
            get
            {
                // This getter reads the wrapped interface directly on the calling thread; it does
                // not go through invokeObject.
                return m_wrappedInterface.currentDirectory;
            }
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public IBaseTreeNode currentHoverTreeNode
        {
            get
            {
                // This getter reads the wrapped interface directly on the calling thread; it does
                // not go through invokeObject.
                return m_wrappedInterface.currentHoverTreeNode;
            }
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public IList<IBaseTreeNode> currentSelectedTreeNodes
        {
            get
            {
                // Whatever list object the wrapped interface returns is handed to the caller as
                // is. The read happens on the calling thread.
                return m_wrappedInterface.currentSelectedTreeNodes;
            }
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public List<IBaseTreeNode> clipboardData
        {
            get
            {
                // Whatever list object the wrapped interface returns is handed to the caller as
                // is. The read happens on the calling thread.
                return m_wrappedInterface.clipboardData;
            }
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public IList<CTV4ContextMenuItem> treeViewContextMenuItems
        {
            get
            {
                // Whatever list object the wrapped interface returns is handed to the caller as
                // is. The read happens on the calling thread.
                return m_wrappedInterface.treeViewContextMenuItems;
            }
        }

        /// <summary>
        /// the project data associated with a project file / root directory, e.g. the strongVisView document URL this shall be saved with / sent to
        /// </summary>
        public IXRIRIO.TroFileManager.CTroProjectData projectData
        {
            // Both accessors go straight to the wrapped interface on the calling thread, without
            // invokeObject and without tracing.
            get { return m_wrappedInterface.projectData; }
            set { m_wrappedInterface.projectData = value; }
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void newFile()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:newFile()");
                m_wrappedInterface.newFile();
            }));
        }

        /// <summary>
        /// Creates a new unnamed file. It is checked whether to save the
        /// current file before loosing it.
        /// </summary>
        /// <param name="a_strModuleKey">Device Id</param>
        /// <param name="a_nVersionNr">Version Nr</param>
        /// <param name="a_strAddCommandLineArgs">remaining command line args</param>
        public void newFile(string a_strModuleKey, int a_nVersionNr, params string[] a_strAddCommandLineArgs)
        {
            // The trace and the call both run inside the delegate, on the invoker's thread. With
            // no extra arguments, params supplies an empty array and nothing extra is logged. For
            // example, newFile("K", 3, "a", "b") logs "IApplicationRemoteControl:newFile(K,3,a,b)"
            // as one line, because the parts are written with Trace.Write and only ")" ends the
            // line.
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.Write("IApplicationRemoteControl:newFile(");
                Trace.Write(a_strModuleKey + "," + a_nVersionNr);
                // An explicitly passed null array makes this loop throw inside the delegate,
                // before the wrapped newFile is reached.
                foreach (string str in a_strAddCommandLineArgs)
                    Trace.Write("," + str);
                Trace.WriteLine(")");
                m_wrappedInterface.newFile(a_strModuleKey, a_nVersionNr, a_strAddCommandLineArgs);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public bool loadFile()
        {
            bool retVal = false;
            // The lambda writes retVal on whatever thread the invoker uses. The value is read
            // right after invoke returns, so the result is the wrapped one only when invoke runs
            // the delegate before returning. Otherwise false is returned. The same holds for every
            // value-returning method below.
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:loadFile()");
                retVal = m_wrappedInterface.loadFile();
            }));
            // This trace runs on the calling thread after invoke, while the call trace above runs
            // inside the delegate. In the log, the "return" line follows the call line only if
            // invoke runs the delegate before returning.
            Trace.WriteLine("\treturn " + retVal.ToString());
            return retVal;
        }

        /// <summary>
        /// Saves the current file with the given name if it has been modified since the last save.
        /// </summary>
        /// <param name="a_directoryTreeNode">The directory tree node that is to be used for saving</param>
        public bool saveFile(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            bool retVal = false;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // The node's id is read for the log before the wrapped call, so a null
                // a_directoryTreeNode throws inside the delegate and saveFile is never called on
                // the wrapped interface.
                Trace.WriteLine("IApplicationRemoteControl:saveFile(" + a_directoryTreeNode.id + ")");
                retVal = m_wrappedInterface.saveFile(a_directoryTreeNode);
            }));
            Trace.WriteLine("\treturn " + retVal.ToString());
            return retVal;
        }

        /// <summary>
        /// Saves the current file, but it asks for the file name.
        /// </summary>
        public bool saveFileAs(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            bool retVal = false;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // The node's id is read for the log before the wrapped call, so a null node throws
                // before saveFileAs reaches the wrapped interface.
                Trace.WriteLine("IApplicationRemoteControl:saveFileAs(" + a_directoryTreeNode.id + ")");
                retVal = m_wrappedInterface.saveFileAs(a_directoryTreeNode);
            }));
            Trace.WriteLine("\treturn " + retVal.ToString());
            return retVal;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public bool loadFile(string a_strPath)
        {
            bool retVal = false;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // String concatenation turns a null path into an empty string in the log, so only
                // the wrapped loadFile decides how a null path is handled.
                Trace.WriteLine("IApplicationRemoteControl:loadFile(" + a_strPath + ")");
                retVal = m_wrappedInterface.loadFile(a_strPath);
            }));
            Trace.WriteLine("\treturn " + retVal.ToString());
            return retVal;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void saveFileAs(string a_strPath, IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // A null path logs as empty, but a null directory node throws on .id before the
                // wrapped call.
                Trace.WriteLine("IApplicationRemoteControl:saveFileAs(" + a_strPath + "," + a_directoryTreeNode.id + ")");
                m_wrappedInterface.saveFileAs(a_strPath, a_directoryTreeNode);
            }));
        }

        /// <summary>
        /// Checks whether a file shall be saved or not, depending on the current modified / connection states.
        /// </summary>
        /// <returns>true if file operation shall be continued or false if it shall be canceled.</returns>
        public bool checkSaveRequired()
        {
            bool retVal = false;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:checkSaveRequired()");
                // This result decides whether a file operation continues, and it is false whenever
                // the delegate has not run by the time invoke returns.
                retVal = m_wrappedInterface.checkSaveRequired();
            }));
            Trace.WriteLine("\treturn " + retVal.ToString());
            return retVal;
        }

        /// <summary>
        /// The application will be closed as soon as there are no more devices connected. The event <code>appClosingEvent</code> is raised at first. If any application
        /// does not agree for window closing, the application will not be closed.
        /// </summary>
        /// <returns>true, if application is closing</returns>
        public bool appClosing()
        {
            bool retVal = false;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:appClosing()");
                // The wrapped appClosing raises appClosingEvent. That event reaches subscribers of
                // this wrapper through a second invoke, nested inside this one.
                retVal = m_wrappedInterface.appClosing();
            }));
            Trace.WriteLine("\treturn " + retVal.ToString());
            return retVal;
        }

        /// <summary>
        /// Let the user interface query, if the user changed something or did not
        /// save changes nonvolatile.
        /// </summary>
        /// <returns>true if something has been changed</returns>
        public bool isModified()
        {
            bool retVal = false;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:isModified()");
                retVal = m_wrappedInterface.isModified();
            }));
            Trace.WriteLine("\treturn " + retVal.ToString());
            return retVal;
        }

        /// <summary>
        /// Works as a part of IApplicationControlManagerBase
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void clearModified()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:clearModified()");
                m_wrappedInterface.clearModified();
            }));
        }

        /// <summary>
        /// Works as a part of IKernelControlManagerBase
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void setModified()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:setModified()");
                m_wrappedInterface.setModified();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void setInconsistentDeviceDataset()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:setInconsistentDeviceDataset()");
                m_wrappedInterface.setInconsistentDeviceDataset();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void setCommunicationParams(SortedList<string, string> a_communicationParameters)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:setCommunicationParams()");
                // A SortedList enumerates in key order, so the parameters are logged sorted by
                // key, not in the order they were added. A null list throws here, before the
                // wrapped call.
                foreach (KeyValuePair<string, string> kvp in a_communicationParameters)
                {
                    Trace.WriteLine("\t" + kvp.Key + ":" + kvp.Value);
                }
                // The same SortedList instance that was just logged is passed on to the wrapped
                // interface.
                m_wrappedInterface.setCommunicationParams(a_communicationParameters);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public string getCommunicationParamameter(string a_strParameterName)
        {
            string strRet = null;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // This call is not traced, unlike the other calls in this class. If the delegate
                // has not run by the time invoke returns, null is returned.
                strRet = m_wrappedInterface.getCommunicationParamameter(a_strParameterName);
            }));
            return strRet;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public IList<string> getCommunicationParameterNames()
        {
            IList<string> strRet = null;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // This call is not traced. If the delegate has not run by the time invoke returns,
                // null is returned.
                strRet = m_wrappedInterface.getCommunicationParameterNames();
            }));
            return strRet;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginConnectToDevice(
                Guid a_guid, 
                asyncCommunicationDelegate a_callback, 
                bool a_bCheckVersionAndStatus,
                object a_tag)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // A null callback is accepted and logged as {NULL}. The wrapped operation is still
                // started, and its completion is dropped in invokingAsyncCommunicationCallback.
                Trace.WriteLine("IApplicationRemoteControl:beginConnectToDevice(" +
                    a_guid.ToString()                               + "," +
                    (a_callback == null ? "{NULL}" : a_callback.ToString()) +  "," +
                    a_bCheckVersionAndStatus.ToString()             + ")");
                // The wrapped interface never sees the caller's callback. It gets
                // invokingAsyncCommunicationCallback plus a packed tag, so the completion is
                // routed back through invokeObject before the caller's delegate runs.
                m_wrappedInterface.beginConnectToDevice(
                    a_guid,
                    invokingAsyncCommunicationCallback,
                    a_bCheckVersionAndStatus,
                    new object[] {a_callback,a_tag});
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginDisconnectFromDevice(
                Guid a_guid,
                asyncCommunicationDelegate a_callback,
                object a_tag)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:beginDisconnectFromDevice(" +
                    a_guid.ToString()                               + "," +
                    (a_callback == null ? "{NULL}" : a_callback.ToString()) +  ")");
                m_wrappedInterface.beginDisconnectFromDevice(
                    a_guid,
                    invokingAsyncCommunicationCallback,
                    new object[] { a_callback, a_tag });
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginReadCompleteDevice(
                asyncCommunicationDelegate a_callback, 
                object a_tag)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:beginReadCompleteDevice(" +
                    (a_callback == null ? "{NULL}" : a_callback.ToString()) +  ")");
                // The caller's callback and tag travel inside the packed array and are unpacked
                // again in invokingAsyncCommunicationCallback.
                m_wrappedInterface.beginReadCompleteDevice(
                    invokingAsyncCommunicationCallback,
                    new object[] { a_callback, a_tag });
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginWriteCompleteDevice(
                asyncCommunicationDelegate a_callback, 
                object a_tag,
                bool a_bAlwaysConfirmCompleteWrite)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:beginWriteCompleteDevice(" +
                    (a_callback == null ? "{NULL}" : a_callback.ToString()) +  ")");
                // Unlike the other begin* methods, the packed tag has three elements. The confirm
                // flag is passed separately as well, and invokingAsyncCommunicationCallback reads
                // only the first two elements.
                m_wrappedInterface.beginWriteCompleteDevice(
                    invokingAsyncCommunicationCallback,
                    new object[] { a_callback, a_tag, a_bAlwaysConfirmCompleteWrite },
                    a_bAlwaysConfirmCompleteWrite);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginReadCurrentDirectory(
                asyncCommunicationDelegate a_callback, 
                object a_tag)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:beginReadCurrentDirectory(" +
                    (a_callback == null ? "{NULL}" : a_callback.ToString()) +  ")");
                m_wrappedInterface.beginReadCurrentDirectory(
                    invokingAsyncCommunicationCallback,
                    new object[] { a_callback, a_tag });
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginWriteCurrentDirectory(
                asyncCommunicationDelegate a_callback, 
                object a_tag)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:beginWriteCurrentDirectory(" +
                    (a_callback == null ? "{NULL}" : a_callback.ToString()) +  ")");
                m_wrappedInterface.beginWriteCurrentDirectory(
                    invokingAsyncCommunicationCallback,
                    new object[] { a_callback, a_tag });
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginReadCurrentSelectedTreeNodes(
                asyncCommunicationDelegate a_callback, 
                object a_tag)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:beginReadCurrentSelectedTreeNodes(" +
                    (a_callback == null ? "{NULL}" : a_callback.ToString()) +  ")");
                m_wrappedInterface.beginReadCurrentSelectedTreeNodes(
                    invokingAsyncCommunicationCallback,
                    new object[] { a_callback, a_tag });
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginWriteCurrentSelectedTreeNodes(
                asyncCommunicationDelegate a_callback, 
                object a_tag)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:beginWriteCurrentSelectedTreeNodes(" +
                    (a_callback == null ? "{NULL}" : a_callback.ToString()) +  ")");
                m_wrappedInterface.beginWriteCurrentSelectedTreeNodes(
                    invokingAsyncCommunicationCallback,
                    new object[] { a_callback, a_tag });
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginReadTreeNodes(
                IList<IBaseTreeNode> a_treeNodes, 
                bool a_bIncludeChildren, 
                bool a_bShowProgress, 
                bool a_bCheckStatus, 
                bool a_bIgnoreCommExceptions, 
                asyncCommunicationDelegate a_callback, 
                object a_tag)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // The log entry spans several lines: a header, one line per node id, then a line
                // with the flags that starts with a comma. An empty list logs only the header and
                // the flags line.
                Trace.WriteLine("IApplicationRemoteControl:beginReadTreeNodes(");
                // a_treeNodes is enumerated for the log and then passed on unchanged, so it must
                // be non-null, and every node in it must be non-null too, or the delegate throws
                // before the read starts.
                foreach (IBaseTreeNode node in a_treeNodes)
                {
                    Trace.WriteLine("\t" + node.id);
                }
                Trace.WriteLine("," + a_bIncludeChildren.ToString()
                    + "," + a_bShowProgress.ToString()
                    + "," + a_bCheckStatus.ToString()
                    + "," + a_bIgnoreCommExceptions.ToString()
                    + "," + (a_callback == null ? "{NULL}" : a_callback.ToString()) + ")");
                m_wrappedInterface.beginReadTreeNodes(
                    a_treeNodes,
                    a_bIncludeChildren,
                    a_bShowProgress,
                    a_bCheckStatus,
                    a_bIgnoreCommExceptions,
                    invokingAsyncCommunicationCallback,
                    new object[] { a_callback, a_tag });
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginWriteTreeNodes(
                IList<IBaseTreeNode> a_treeNodes, 
                bool a_bIncludeChildren, 
                bool a_bShowProgress, 
                bool a_bCheckStatus, 
                bool a_bIgnoreCommExceptions, 
                asyncCommunicationDelegate a_callback, 
                bool a_bCheckInvalidValues, 
                object a_tag)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:beginWriteTreeNodes(");
                // The same rules apply as for beginReadTreeNodes: the list and each node in it
                // must be non-null. This log line additionally ends with the invalid-values flag.
                foreach (IBaseTreeNode node in a_treeNodes)
                {
                    Trace.WriteLine("\t" + node.id);
                }
                Trace.WriteLine("," + a_bIncludeChildren.ToString()
                    + "," + a_bShowProgress.ToString()
                    + "," + a_bCheckStatus.ToString()
                    + "," + a_bIgnoreCommExceptions.ToString()
                    + "," + (a_callback == null ? "{NULL}" : a_callback.ToString())
                    + "," + a_bCheckInvalidValues.ToString() + ")");
                // Note the argument order: the callback comes before a_bCheckInvalidValues, and
                // the packed tag comes last.
                m_wrappedInterface.beginWriteTreeNodes(
                    a_treeNodes,
                    a_bIncludeChildren,
                    a_bShowProgress,
                    a_bCheckStatus,
                    a_bIgnoreCommExceptions,
                    invokingAsyncCommunicationCallback,
                    a_bCheckInvalidValues,
                    new object[] { a_callback, a_tag });
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void goOnline()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:goOnline()");
                m_wrappedInterface.goOnline();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void goOffline()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:goOffline()");
                m_wrappedInterface.goOffline();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void pauseDatabaseProcessing()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:pauseDatabaseProcessing()");
                m_wrappedInterface.pauseDatabaseProcessing();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void resumeDatabaseProcessing()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:resumeDatabaseProcessing()");
                m_wrappedInterface.resumeDatabaseProcessing();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void addDirectoryToOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:addDirectoryToOnlineMode(" + a_directoryTreeNode.id + ")");
                m_wrappedInterface.addDirectoryToOnlineMode(a_directoryTreeNode);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void removeDirectoryFromOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:removeDirectoryFromOnlineMode(" + a_directoryTreeNode.id + ")");
                m_wrappedInterface.removeDirectoryFromOnlineMode(a_directoryTreeNode);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginExecuteDelegateInCommunicationThread(
                Delegate a_method,
                params object[] a_args)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // a_method must be non-null because its ToString() is logged. The arguments are
                // not logged and are passed on as the same array.
                Trace.WriteLine("IApplicationRemoteControl:beginExecuteDelegateInCommunicationThread(" +
                    a_method.ToString() + ",...)");
                // The delegate is handed over untouched, without being routed through
                // invokeObject. Only the call that schedules it goes through the invoker.
                m_wrappedInterface.beginExecuteDelegateInCommunicationThread(a_method,a_args);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginShowConnectionDialog(
                asyncCommunicationDelegate a_callback, 
                object a_tag)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:beginShowConnectionDialog(" +
                    (a_callback == null ? "{NULL}" : a_callback.ToString()) +  ")");
                m_wrappedInterface.beginShowConnectionDialog(
                    invokingAsyncCommunicationCallback,
                    new object[] { a_callback, a_tag });
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginShowAddressingDialog(
                asyncCommunicationDelegate a_callback, 
                object a_tag)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:beginShowAddressingDialog(" +
                    (a_callback == null ? "{NULL}" : a_callback.ToString()) +  ")");
                m_wrappedInterface.beginShowAddressingDialog(
                    invokingAsyncCommunicationCallback,
                    new object[] { a_callback, a_tag });
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void beginShowServerDialog(
                asyncCommunicationDelegate a_callback, 
                object a_tag)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:beginShowServerDialog(" +
                    (a_callback == null ? "{NULL}" : a_callback.ToString()) +  ")");
                m_wrappedInterface.beginShowServerDialog(
                    invokingAsyncCommunicationCallback,
                    new object[] { a_callback, a_tag });
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public bool openDirectory(
                IBaseDirectoryTreeNode a_directory)
        {
            bool retVal = false;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // a_directory must be non-null because its id is logged before the wrapped call.
                // The result is false if the delegate has not run by the time invoke returns.
                Trace.WriteLine("IApplicationRemoteControl:openDirectory(" +
                    a_directory.id                                              +  ")");
                retVal = m_wrappedInterface.openDirectory(
                     a_directory);
            }));
            Trace.WriteLine("\treturn " + retVal.ToString());
            return retVal;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void previewOpenDirectory(
                ITV4DirectoryTreeNode a_directory)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:previewOpenDirectory(" +
                    a_directory.id                                              +  ")");
                m_wrappedInterface.previewOpenDirectory(
                     a_directory);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void editCurrentSelectedTreeNodes()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:editCurrentSelectedTreeNodes()");
                m_wrappedInterface.editCurrentSelectedTreeNodes();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void setCurrentSelectedTreeNodesToDefault()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:setCurrentSelectedTreeNodesToDefault()");
                m_wrappedInterface.setCurrentSelectedTreeNodesToDefault();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void setCurrentSelectedTreeNodesToMin()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:setCurrentSelectedTreeNodesToMin()");
                m_wrappedInterface.setCurrentSelectedTreeNodesToMin();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void setCurrentSelectedTreeNodesToMax()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:setCurrentSelectedTreeNodesToMax()");
                m_wrappedInterface.setCurrentSelectedTreeNodesToMax();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void setCurrentDirectoryToDefault()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:setCurrentDirectoryToDefault()");
                m_wrappedInterface.setCurrentDirectoryToDefault();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void setTreeNodesToMin( IList<IBaseTreeNode> a_treeNodes )
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:setTreeNodesToMin(");
                // The list must be non-null and each node must be non-null, because every id is
                // logged before the wrapped call.
                foreach (IBaseTreeNode node in a_treeNodes)
                {
                    Trace.WriteLine("\t" + node.id);
                }
                Trace.WriteLine(")");
                m_wrappedInterface.setTreeNodesToMin(a_treeNodes);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void setTreeNodesToMax( IList<IBaseTreeNode> a_treeNodes )
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:setTreeNodesToMax(");
                // The list must be non-null and each node must be non-null, because every id is
                // logged before the wrapped call.
                foreach (IBaseTreeNode node in a_treeNodes)
                {
                    Trace.WriteLine("\t" + node.id);
                }
                Trace.WriteLine(")");
                m_wrappedInterface.setTreeNodesToMax(a_treeNodes);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void setTreeNodesToDefault( IList<IBaseTreeNode> a_treeNodes )
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:setTreeNodesToDefault(");
                // The list must be non-null and each node must be non-null, because every id is
                // logged before the wrapped call.
                foreach (IBaseTreeNode node in a_treeNodes)
                {
                    Trace.WriteLine("\t" + node.id);
                }
                Trace.WriteLine(")");
                m_wrappedInterface.setTreeNodesToDefault(a_treeNodes);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public bool convertVersion(
                int a_nVersionNr, 
                out bool a_bCurrentDirectoryConverted, 
                out bool a_bSelectedTreeNodesConverted,
                out bool a_bCurrentCommTreeNodesConverted)
        {
            // C# forbids using out parameters inside a lambda, so the delegate writes into these
            // locals instead. They are copied to the out parameters only after invoke has
            // returned. Each local starts as false, so if the delegate has not run by then, the
            // caller gets false for the result and for all three flags.
            bool retVal = false;
            bool bCurrentDirectoryConverted = false;
            bool bSelectedTreeNodesConverted = false;
            bool bCurrentCommTreeNodesConverted = false;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:convertVersion(" + a_nVersionNr + ")");
                // The three out values are assigned on the thread that runs the delegate. They
                // reach the caller only through the locals captured above.
                retVal = m_wrappedInterface.convertVersion(a_nVersionNr, out bCurrentDirectoryConverted, out bSelectedTreeNodesConverted, out bCurrentCommTreeNodesConverted);
            }));
            // The out values are logged on the calling thread after invoke, so they show the
            // values the caller is about to receive.
            Trace.WriteLine("\treturn " + retVal.ToString()
                + " (a_bCurrentDirectoryConverted=" + bCurrentDirectoryConverted.ToString() +
                ",a_bSelectedTreeNodesConverted=" + bSelectedTreeNodesConverted.ToString() +
                ",a_bCurrentCommTreeNodesConverted" + bCurrentCommTreeNodesConverted.ToString() + ")");
            // This copy has to stay after the invoke call and after the trace. Moving it into the
            // lambda would not compile, because out parameters cannot be captured.
            a_bCurrentDirectoryConverted = bCurrentDirectoryConverted;
            a_bSelectedTreeNodesConverted = bSelectedTreeNodesConverted;
            a_bCurrentCommTreeNodesConverted = bCurrentCommTreeNodesConverted;
            return retVal;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void loadDefaults()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:loadDefaults()");
                m_wrappedInterface.loadDefaults();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void printDirectory(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:printDirectory(" + a_directoryTreeNode.id + ")");
                m_wrappedInterface.printDirectory(a_directoryTreeNode);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void printViewContent(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:printViewContent(" + a_directoryTreeNode.id + ")");
                m_wrappedInterface.printViewContent(a_directoryTreeNode);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void printFrameworkElement(FrameworkElement a_frameworkElement)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // Name is read inside the delegate, so on whichever thread the invoker runs it. A
                // WPF element allows this only from the thread of its own dispatcher. A null
                // element throws here, before the wrapped call.
                Trace.WriteLine("IApplicationRemoteControl:printFrameworkElement(" + a_frameworkElement.Name + ")");
                m_wrappedInterface.printFrameworkElement(a_frameworkElement);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void exportFileDialog(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:exportFileDialog(" + a_directoryTreeNode.id + ")");
                m_wrappedInterface.exportFileDialog(a_directoryTreeNode);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void exportFile(string a_strFilename, IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:exportFile(" + a_strFilename + "," + a_directoryTreeNode.id + ")");
                m_wrappedInterface.exportFile(a_strFilename, a_directoryTreeNode);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public ITV4DirectoryTreeNode createVirtualDirectory(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode, IDirectoryType a_directoryType)
        {
            ITV4DirectoryTreeNode ret = null;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // The parent node must be non-null. a_directoryType is logged through string
                // concatenation, which logs its ToString() result, or nothing if it is null.
                Trace.WriteLine("IApplicationRemoteControl:createVirtualDirectory(" + a_ParentDirectoryTreeNode.id + "," + a_directoryType + ")");
                ret = m_wrappedInterface.createVirtualDirectory(a_ParentDirectoryTreeNode, a_directoryType);
            }));
            // A null result is logged as "return{null}" so that ret.id is never read on null. ret
            // stays null as well if the delegate has not run by the time invoke returns.
            if (ret == null)
            {
                Trace.WriteLine("\treturn{null}");
            }
            else
            {
                Trace.WriteLine("\treturn " + ret.id);
            }
            return ret;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public ITV4TreeNode createVirtualSeparator(IBaseDirectoryTreeNode a_ParentDirectoryTreeNode)
        {
            ITV4TreeNode ret = null;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // The parent node must be non-null because its id is logged first.
                Trace.WriteLine("IApplicationRemoteControl:createVirtualSeparator(" + a_ParentDirectoryTreeNode.id + ")");
                ret = m_wrappedInterface.createVirtualSeparator(a_ParentDirectoryTreeNode);
            }));
            // A null result is logged without reading its id.
            if (ret == null)
            {
                Trace.WriteLine("\treturn{null}");
            }
            else
            {
                Trace.WriteLine("\treturn " + ret.id);
            }
            return ret;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public ITV4TreeNode createVirtualValueParameter(
                string a_strName,
                IBaseTreeNode a_ParentTreeNode,
                TTreeItemFlags a_treeItemFlags,
                string a_strShortName,
                string a_strComment,
                string a_strEdit,
                string a_strUnit,
                double a_fMinValue,
                double a_fMaxValue,
                double a_fDefaultValue,
                string a_strCommunicationID,
                int a_nDesiredParameterID = 0)
        {
            ITV4TreeNode ret = null;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // Only the name, the parent id and the flags are logged; the remaining arguments
                // are passed on without being traced. The parent must be non-null. When the caller
                // omits a_nDesiredParameterID, the default of 0 is forwarded explicitly.
                Trace.WriteLine("IApplicationRemoteControl:createVirtualValueParameter(" +
                    a_strName + "," +
                    a_ParentTreeNode.id + "," +
                    a_treeItemFlags + ",...)");
                ret = m_wrappedInterface.createVirtualValueParameter(
                   a_strName,
                   a_ParentTreeNode,
                   a_treeItemFlags,
                   a_strShortName,
                   a_strComment,
                   a_strEdit,
                   a_strUnit,
                   a_fMinValue,
                   a_fMaxValue,
                   a_fDefaultValue,
                   a_strCommunicationID,
                   a_nDesiredParameterID);
            }));
            // A null result is logged without reading its id.
            if (ret == null)
            {
                Trace.WriteLine("\treturn{null}");
            }
            else
            {
                Trace.WriteLine("\treturn " + ret.id);
            }
            return ret;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public ITV4TreeNode addVirtualTreeNode(IBaseTreeNode a_NewParentTreeNode, IBaseTreeNode a_OriginalTreeNode, IDirectoryType a_directoryType, bool a_bCommit)
        {
            ITV4TreeNode ret = null;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // Both tree nodes must be non-null because their ids are logged. a_directoryType
                // may be null, in which case it logs as empty.
                Trace.WriteLine("IApplicationRemoteControl:addVirtualTreeNode(" +
                    a_NewParentTreeNode.id + "," +
                    a_OriginalTreeNode.id + "," +
                    a_directoryType + "," +
                    a_bCommit.ToString() + ")");
                ret = m_wrappedInterface.addVirtualTreeNode(a_NewParentTreeNode, a_OriginalTreeNode, a_directoryType, a_bCommit);
            }));
            // A null result is logged without reading its id.
            if (ret == null)
            {
                Trace.WriteLine("\treturn{null}");
            }
            else
            {
                Trace.WriteLine("\treturn " + ret.id);
            }
            return ret;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public IList<ITV4TreeNode> addVirtualTreeNodesWithSubParameters(ITV4DirectoryTreeNode a_ParentDirectoryTreeNode, IList<IBaseTreeNode> a_OriginalTreeNodes, IDirectoryType a_directoryType)
        {
            IList<ITV4TreeNode> ret = null;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // The list is logged only by its Count, so it must be non-null. The parent
                // directory must be non-null as well.
                Trace.WriteLine("IApplicationRemoteControl:addVirtualTreeNodesWithSubParameters(" +
                    a_ParentDirectoryTreeNode.id + "," +
                    a_OriginalTreeNodes.Count + "," +
                    a_directoryType + ")");
                ret = m_wrappedInterface.addVirtualTreeNodesWithSubParameters(a_ParentDirectoryTreeNode, a_OriginalTreeNodes, a_directoryType);
            }));
            Trace.WriteLine("\treturn");
            // The returned list is enumerated for the log with no null check, so this method
            // requires a non-null result, which includes the delegate having run before invoke
            // returned.
            foreach (IBaseTreeNode btn in ret)
            {
                Trace.WriteLine("\t\t" + btn.id);
            }
            return ret;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void deleteVirtualTreeNode(IBaseTreeNode a_TreeNodeToDelete)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // The node must be non-null because its id is logged before the wrapped call.
                Trace.WriteLine("IApplicationRemoteControl:deleteVirtualTreeNode(" + a_TreeNodeToDelete.id + ")");
                m_wrappedInterface.deleteVirtualTreeNode(a_TreeNodeToDelete);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void reorderVirtualTreeNodes(IList<IBaseTreeNode> a_VirtualTreeNodes, IBaseTreeNode a_InsertAtVirtualTreeNode)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // a_InsertAtVirtualTreeNode is logged through its ToString(), not its id, and a
                // null insert point logs as empty. The list must be non-null because its Count is
                // read.
                Trace.WriteLine("IApplicationRemoteControl:reorderVirtualTreeNodes(" +
                    a_VirtualTreeNodes.Count + "," + a_InsertAtVirtualTreeNode + ")");
                m_wrappedInterface.reorderVirtualTreeNodes(a_VirtualTreeNodes, a_InsertAtVirtualTreeNode);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void saveVirtualTreeToDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // The dataset is not logged; only the directory type is. Both arguments are
                // forwarded unchanged.
                Trace.WriteLine("IApplicationRemoteControl:saveVirtualTreeToDataset(...," + a_dirType + ")");
                m_wrappedInterface.saveVirtualTreeToDataset(a_dataset, a_dirType);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void loadVirtualTreeFromDataset(CTurboDataSet a_dataset, IDirectoryType a_dirType)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // The dataset is not logged; only the directory type is. Both arguments are
                // forwarded unchanged.
                Trace.WriteLine("IApplicationRemoteControl:loadVirtualTreeFromDataset(...," + a_dirType + ")");
                m_wrappedInterface.loadVirtualTreeFromDataset(a_dataset, a_dirType);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void doDragNDrop(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // a_source and a_operation are logged through ToString() by concatenation, and a
                // null source logs as empty. a_nodes must be non-null because its Count is read.
                Trace.WriteLine("IApplicationRemoteControl:doDragNDrop(" + a_source + "," + a_nodes.Count + ","+
                    a_operation + ")");
                m_wrappedInterface.doDragNDrop(a_source, a_nodes, a_operation);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void fireEvents()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // This call and the overload below are forwarded through the invoker like every
                // other call. Any events the wrapped interface raises as a result come back
                // through the event handlers above.
                Trace.WriteLine("IApplicationRemoteControl:fireEvents()");
                m_wrappedInterface.fireEvents();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void fireEvents(bool a_bForce)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:fireEvents(" + a_bForce.ToString() + ")");
                m_wrappedInterface.fireEvents(a_bForce);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void suspendEventSystem()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // This only forwards the suspend request. The event handlers of this wrapper keep
                // forwarding whatever the wrapped interface still raises.
                Trace.WriteLine("IApplicationRemoteControl:suspendEventSystem()");
                m_wrappedInterface.suspendEventSystem();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void resumeEventSystem()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:resumeEventSystem()");
                m_wrappedInterface.resumeEventSystem();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void invalidateAll()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:invalidateAll()");
                m_wrappedInterface.invalidateAll();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void createTreeViewContextMenuItems(ITV4DirectoryTreeNode a_Node, bool a_bOnline)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // a_Node must be non-null because its id is logged. The resulting items are read
                // later through treeViewContextMenuItems, which does not use the invoker.
                Trace.WriteLine("IApplicationRemoteControl:createTreeViewContextMenuItems(" + a_Node.id + "," + a_bOnline.ToString() +")");
                m_wrappedInterface.createTreeViewContextMenuItems(a_Node, a_bOnline);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void flashTreeNodes(IEnumerable<CFlashInfo> a_ItemsToFlash, Guid a_callerGUID)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // Count() enumerates a_ItemsToFlash once for the log, and the wrapped interface
                // enumerates it again. A lazily evaluated sequence is therefore evaluated twice,
                // and a sequence that can be enumerated only once reaches the wrapped call already
                // used up.
                Trace.WriteLine("IApplicationRemoteControl:flashTreeNodes(" + a_ItemsToFlash.Count() + "," +
                    a_callerGUID + ")");
                m_wrappedInterface.flashTreeNodes(a_ItemsToFlash, a_callerGUID);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void flashGUIElements(IList<string> a_GUIElementsToFlash)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // a_GUIElementsToFlash must be non-null because its Count is logged. The names
                // themselves are not logged.
                Trace.WriteLine("IApplicationRemoteControl:flashGUIElements(" + a_GUIElementsToFlash.Count + ")");
                m_wrappedInterface.flashGUIElements(a_GUIElementsToFlash);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public object getGUIElementRect(string a_strGUIElementName)
        {
            object ret = null;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // A null name logs as empty and is passed on unchanged.
                Trace.WriteLine("IApplicationRemoteControl:getGUIElementRect(" + a_strGUIElementName + ")");
                ret = m_wrappedInterface.getGUIElementRect(a_strGUIElementName);
            }));
            // A null result is logged as "return{null}". Otherwise the object's own ToString()
            // text is logged.
            if ( ret == null )
            {
                Trace.WriteLine("\treturn{null}");
            }
            else
            {
                Trace.WriteLine("\treturn " + ret.ToString());
            }
            return ret;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public object getTreeNodeRect(IBaseTreeNode a_treeNode)
        {
            object ret = null;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // a_treeNode must be non-null because its id is logged.
                Trace.WriteLine("IApplicationRemoteControl:getTreeNodeRect(" + a_treeNode.id + ")");
                ret = m_wrappedInterface.getTreeNodeRect(a_treeNode);
            }));
            // A null result is logged without calling ToString().
            if (ret == null)
            {
                Trace.WriteLine("\treturn{null}");
            }
            else
            {
                Trace.WriteLine("\treturn " + ret.ToString());
            }
            return ret;
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void resetLayout()
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:resetLayout()");
                m_wrappedInterface.resetLayout();
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void registerCommand(string a_strCommandName, Delegate a_ExecuteCallback)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // a_ExecuteCallback is logged through its ToString() by concatenation, and a null
                // callback logs as empty. The delegate is registered as passed, without being
                // routed through invokeObject.
                Trace.WriteLine("IApplicationRemoteControl:registerCommand(" + a_strCommandName + "," + a_ExecuteCallback + ")");
                m_wrappedInterface.registerCommand( a_strCommandName, a_ExecuteCallback );
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void executeCommand(string a_strCommandName, params object[] a_args)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // The arguments are not logged and are forwarded as the same array.
                Trace.WriteLine("IApplicationRemoteControl:executeCommand(" + a_strCommandName + ",...)");
                m_wrappedInterface.executeCommand( a_strCommandName, a_args );
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void ensureVisibilityOfTreeNode( IBaseTreeNode a_treeNode )
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // a_treeNode must be non-null because its id is logged.
                Trace.WriteLine("IApplicationRemoteControl:ensureVisibilityOfTreeNode(" + a_treeNode.id + ")");
                m_wrappedInterface.ensureVisibilityOfTreeNode( a_treeNode );
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void focusTreeNode(IBaseTreeNode a_treeNode)
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // a_treeNode must be non-null because its id is logged.
                Trace.WriteLine("IApplicationRemoteControl:focusTreeNode(" + a_treeNode.id + ")");
                m_wrappedInterface.focusTreeNode(a_treeNode);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public void onContextMenuPopup( 
                    object a_sender, 
                    CContextMenuPopupEventArgs a_args )
        {
            invokeObject.invoke(new MethodInvoker(() =>
            {
                // Both arguments are logged through their ToString(), and a null argument logs as
                // empty. The same args instance is forwarded to the wrapped interface.
                Trace.WriteLine("IApplicationRemoteControl:onContextMenuPopup(" + a_sender + "," + a_args + ")");
                m_wrappedInterface.onContextMenuPopup(a_sender, a_args);
            }));
        }

        /// <summary>
        /// This method has the same signature as the IApplicationRemoteControl interface, but is invoking the methods in the target thread!
        /// </summary>
        public CTV4VersionInfo getVersionInfo()
        {
            CTV4VersionInfo retVer = null;
            invokeObject.invoke(new MethodInvoker(() =>
            {
                Trace.WriteLine("IApplicationRemoteControl:getVersionInfo()");
                retVer = m_wrappedInterface.getVersionInfo();
            }));
            // retVer is used without a null check, so this method requires a non-null result,
            // which includes the delegate having run before invoke returned.
            Trace.WriteLine("\treturn " + retVer.ToString());
            return retVer;
        }

        #endregion
    }
}
