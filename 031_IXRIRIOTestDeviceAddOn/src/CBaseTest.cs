using System;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.TestDeviceAddOn
{
    /// <summary>
    /// Base class for all tests.
    /// </summary>
    internal abstract class CBaseTest
    {
        #region public methods

        /// <summary>
        /// Execute test.
        /// </summary>
        public abstract void execute();

        #endregion public methods

        #region event progressEvent

        /// <summary>
        /// (Un)register progressEvent event handler.
        /// </summary>
        public event EventHandler<CProgressEventArgs> progressEvent;

        #endregion event progressEvent

        #region protected methods

        /// <summary>
        /// Fire the progress event.
        /// </summary>
        /// <param name="a_strText">Text to show.</param>
        protected void onProgress(string a_strText)
        {
            // Reading the handler into nothing else first is not done here, so a handler removed
            // on another thread between the check and the call could still race; the call only
            // runs when at least one handler is registered.
            if (progressEvent != null)
            {
                // A null text is passed by callers to signal that progress display should end.
                progressEvent(this, new CProgressEventArgs() { progressText = a_strText });
            }
        }

        #endregion protected methods

        #region protected calling conventions

        /// <summary>
        /// List of tree nodes to change.
        /// </summary>
        protected IList<CTreeNodeTestEntry> m_treeNodeList;

        /// <summary>
        /// The application remote control.
        /// </summary>
        protected IApplicationRemoteControl m_applicationRemoteControl;

        /// <summary>
        /// The database.
        /// </summary>
        protected IBaseDatabase m_database;

        /// <summary>
        /// Provider for message boxes.
        /// </summary>
        protected IMessageBoxProvider m_msgProvider;

        /// <summary>
        /// Invocation object for WPF dispatcher.
        /// </summary>
        protected IInvokeObject m_invokeObject;

        /// <summary>
        /// The database must carry "ApplicationRemoteControl" and "MessageBoxProvider" entries of
        /// the cast types, and the application's main window must be a CWPFInvokeWrapper, or
        /// construction throws an InvalidCastException.
        /// </summary>
        internal CBaseTest(IList<CTreeNodeTestEntry> a_treeNodeList, IBaseDatabase a_database)
        {
            m_treeNodeList = a_treeNodeList;
            m_database = a_database;
            m_applicationRemoteControl = (IApplicationRemoteControl)m_database.getAdditionalValue("ApplicationRemoteControl");
            m_msgProvider = (IMessageBoxProvider)m_database.getAdditionalValue("MessageBoxProvider");
            // Constructing a test therefore requires a running WPF application with its main
            // window already set.
            m_invokeObject = new CommonWPFControls.CWPFInvokeWrapper(System.Windows.Application.Current.MainWindow);
        }

        #endregion protected calling conventions
    }
}
