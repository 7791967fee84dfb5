/*
 * Lets another thread pause this worker only where the worker allows it: allowRunning(false)
 * withdraws permission and blocks the caller until the worker has parked inside safePoint, and
 * safePoint keeps the worker parked until permission returns or termination is requested. At each
 * safe point the shared CSSPSCM2 also runs deferred operations and selects the running thread, so
 * derived loops must reach safePoint between device steps. The auto-reset events only cut the 100
 * ms polling waits short.
 */
using System.Threading;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.SSPSCM2
{
    internal abstract class CCommunicationThread : CMyBaseWorkerThread
    {
        protected CSSPSCM2 m_sspscm;

        /// <summary>
        /// Starts false, so a freshly started worker parks at its first safePoint until
        /// allowRunning(true) is called.
        /// </summary>
        private volatile bool m_bAllowRunning;
        private volatile bool m_bInSafePosition;

        private AutoResetEvent m_triggerAllowRunningEvent  = new AutoResetEvent(false);
        private AutoResetEvent m_triggerSafePositionEvent = new AutoResetEvent(false);

        internal CCommunicationThread(CSSPSCM2 a_sspscm)
        {
            m_sspscm = a_sspscm;
        }

        public bool isInSafePosition
        {
            get
            {
                return m_bInSafePosition;
            }
        }

        public void allowRunning(bool a_bAllowRunning)
        {
            if (a_bAllowRunning == m_bAllowRunning)
            {
                return;
            }

            m_bAllowRunning = a_bAllowRunning;
            m_triggerAllowRunningEvent.Set();

            if (m_bAllowRunning)
            {
                return;
            }

            // Returns at once if the worker is already parked; otherwise waits until its next
            // safePoint sets m_bInSafePosition.
            while (!m_bInSafePosition && !m_bTerminate)
            {
                m_triggerSafePositionEvent.WaitOne(100);
            }
        }

        public abstract bool hasWork { get; }

        protected void safePoint()
        {
            m_bInSafePosition = true;
            if (!m_bAllowRunning)
            {
                m_triggerSafePositionEvent.Set();
            }
            m_sspscm.doDelayOperationsAtSafePoint();
            m_sspscm.selectRunningThread();

            while (true)
            {
                while (!m_bAllowRunning && !m_bTerminate)
                {
                    m_triggerAllowRunningEvent.WaitOne(100);
                }

                m_bInSafePosition = false;
                Thread.MemoryBarrier();
                if (m_bAllowRunning || m_bTerminate)
                {
                    break;
                }
                // Disallowed again while leaving; park once more and tell the waiter.
                m_bInSafePosition = true;
                m_triggerSafePositionEvent.Set();
            }
        }
    }
}
