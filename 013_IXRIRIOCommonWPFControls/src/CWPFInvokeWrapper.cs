using System;
using System.Windows.Threading;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Runs delegates on the thread of a WPF object (a window, or the Application).
    /// </summary>
    public class CWPFInvokeWrapper : IInvokeObject
    {
        private Dispatcher m_dispatcher;

        public CWPFInvokeWrapper(DispatcherObject a_owner)
        {
            m_dispatcher = a_owner.Dispatcher;
        }

        public bool isInvokeRequired
        {
            get { return !m_dispatcher.CheckAccess(); }
        }

        public object invoke(Delegate a_method, params object[] a_args)
        {
            return m_dispatcher.Invoke(a_method, a_args);
        }

        public void beginInvoke(Delegate a_method, params object[] a_args)
        {
            m_dispatcher.BeginInvoke(a_method, a_args);
        }

        /// <summary>Runs what is queued above background priority on the owning thread.</summary>
        public void pumpInvokes()
        {
            m_dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
        }
    }
}
