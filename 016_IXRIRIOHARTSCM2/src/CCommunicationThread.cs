/*
 * Coordinates worker threads that share one device link and take turns using it. A worker passes
 * safePoint only while it holds permission. allowRunning(false) blocks the caller until that
 * worker reports it is parked. Two auto-reset events wake the waiting sides, and both waits also
 * poll every 100 ms so termination is noticed. At each safe point the worker asks the owner to
 * pick which thread runs next.
 */
using System.Threading;
using IXRIRIO.PureBaseTools;
using IXRIRIO.BaseInterfacesAndTypes;

namespace IXRIRIO.HARTSCM2
{
	abstract class CCommunicationThread : CMyBaseWorkerThread
	{
		private volatile bool m_bAllowRunning = false;
		private volatile bool m_bInSafePosition = false;
		private AutoResetEvent m_triggerAllowRunningEvent = new AutoResetEvent(false);
		private AutoResetEvent m_triggerSafePositionEvent = new AutoResetEvent(false);
		protected CHARTSCM2 m_HARTscm;

		internal CCommunicationThread(CHARTSCM2 a_HARTscm)
		{
			m_HARTscm = a_HARTscm;
		}

		public abstract bool hasWork { get; }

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

			// Withdrawing permission blocks here until the worker sits inside safePoint or is
			// terminating, so the caller knows it has stopped between steps.
			while (!m_bInSafePosition && !m_bTerminate)
			{
				m_triggerSafePositionEvent.WaitOne(100);
			}
		}

		protected void safePoint()
		{
			m_bInSafePosition = true;

			if (!m_bAllowRunning)
			{
				m_triggerSafePositionEvent.Set();
			}

			m_HARTscm.doDelayOperationsAtSafePoint();
			m_HARTscm.selectRunningThread();

			while (true)
			{
				while (!m_bAllowRunning && !m_bTerminate)
				{
					m_triggerAllowRunningEvent.WaitOne(100);
				}

				// The barrier orders this clear before the permission re-check, so a concurrent
				// withdrawal is seen and answered by parking again.
				m_bInSafePosition = false;
				Thread.MemoryBarrier();

				if (m_bAllowRunning || m_bTerminate)
				{
					break;
				}

				// Permission was withdrawn while leaving; park again and notify the caller.
				m_bInSafePosition = true;
				m_triggerSafePositionEvent.Set();
			}
		}
	}
}
