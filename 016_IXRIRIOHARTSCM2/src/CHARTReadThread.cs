/*
 * Serves queued one-shot read requests in arrival order. Callers enqueue an entry holding the
 * parameter list, the action name and an optional progress delegate. The worker dequeues one entry
 * per loop after passing safePoint. It checks the connection through preCommandAction and calls
 * the delegate once so the caller can cancel. It then reads using its own progress callback, which
 * forwards to the delegate, parks at safePoint, and cancels when the link is closed or the thread
 * is ending. Errors are written into every parameter of the entry.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.HART;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.HARTSCM2
{
	class CHARTReadThread : CCommunicationThread
	{
		private class CReadQueueEntry
		{
			public IList<CReadWriteParameter> parameterList { get; set; }
			public string actionName { get; set; }
			public ProgressDelegate progressDelegate { get; set; }
		}

		private Queue<CReadQueueEntry> m_readQueue = new Queue<CReadQueueEntry>();
		private CReadQueueEntry m_currentReadQueueEntry;

		internal CHARTReadThread(CHARTSCM2 a_HARTscm)
			: base(a_HARTscm)
		{
		}

		public override bool hasWork
		{
			get
			{
				lock (m_readQueue)
				{
					// The entry being processed counts as work, so the thread keeps its turn from
					// dequeue until it finishes.
					if (m_currentReadQueueEntry != null)
					{
						return true;
					}

					return m_readQueue.Count > 0;
				}
			}
		}

		protected override int workerMain()
		{
			while (!m_bTerminate)
			{
				safePoint();

				if (m_bTerminate)
				{
					break;
				}

				int cnt;

				lock (m_readQueue)
				{
					// The count is only a snapshot. Only this thread dequeues, so the later
					// Dequeue still finds an entry.
					cnt = m_readQueue.Count;
				}

				if (cnt == 0)
				{
					safePoint();
					continue;
				}

				lock (m_readQueue)
				{
					m_currentReadQueueEntry = m_readQueue.Dequeue();
				}

				m_HARTscm.doDelayOperationsAtSafePoint();

				try
				{
					String errorText;
					RWParameterErrorEnum error = m_HARTscm.preCommandAction(out errorText);

					if (error != RWParameterErrorEnum.SUCCESSFUL)
					{
						long lTimeStamp = CPerformanceCounter.getAbsoluteMS();

						foreach (CReadWriteParameter p in m_currentReadQueueEntry.parameterList)
						{
							p.errorEnum = error;
							p.errorText = errorText;
							p.timeStamp = lTimeStamp;
						}

						// continue still runs the finally block, which clears the current entry.
						continue;
					}

					if (m_currentReadQueueEntry.progressDelegate != null)
					{
						CProgressEventArgs args = new CProgressEventArgs();

						args.actionName = m_currentReadQueueEntry.actionName;
						m_currentReadQueueEntry.progressDelegate(m_HARTscm, args);

						// A cancel from the caller's delegate skips the device read for this
						// entry.
						if (args.cancel)
						{
							continue;
						}
					}

					m_HARTscm.HART.readParametersFromDevice(m_currentReadQueueEntry.parameterList, false, this.progress);
				}
				catch (Exception e)
				{
					long lTimeStamp = CPerformanceCounter.getAbsoluteMS();

					foreach (CReadWriteParameter p in m_currentReadQueueEntry.parameterList)
					{
						p.errorEnum = RWParameterErrorEnum.PARAMFAIL;
						p.errorText = e.Message;
						p.timeStamp = lTimeStamp;
					}
				}
				finally
				{
					// The entry is cleared under the queue lock so that hasWork stops counting it
					// as soon as it is done.
					lock (m_readQueue)
					{
						m_currentReadQueueEntry = null;
					}
				}
			}

			return 0;
		}

		private void progress(object a_sender, CProgressEventArgs a_args)
		{
			if (m_currentReadQueueEntry.progressDelegate != null)
			{
				CProgressEventArgs args = new CProgressEventArgs();

				args.actionName = m_currentReadQueueEntry.actionName;
				m_currentReadQueueEntry.progressDelegate(m_HARTscm, args);

				if (args.cancel)
				{
					a_args.cancel = true;
				}
			}

			// Parks between steps of a read so a pending write can take the link first.
			safePoint();

			if (!m_HARTscm.HART.isOpen)
			{
				a_args.cancel = true;
			}

			if (m_bTerminate)
			{
				a_args.cancel = true;
			}
		}

		internal void readParametersFromDevice(String a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
		{
			lock (m_readQueue)
			{
				CReadQueueEntry entry = new CReadQueueEntry();

				entry.parameterList = a_ParameterList;
				entry.actionName = a_strActionName;
				entry.progressDelegate = a_progressDelegate;
				m_readQueue.Enqueue(entry);
			}
		}
	}
}
