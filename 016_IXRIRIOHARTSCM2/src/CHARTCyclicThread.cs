/*
 * Reads a replaceable list of parameters over and over, one full pass at a time with a 100 ms
 * pause between passes. The thread yields at safePoint before each pass and from the progress
 * callback during a pass. readParametersCyclic swaps in a new list under the list lock and raises
 * a change flag, which cancels the running pass and skips the pause. Failures before or during a
 * pass are written into every parameter of the snapshot, all with the same timestamp.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.HART;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.PureBaseTools;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.HARTSCM2
{
	class CHARTCyclicThread : CCommunicationThread
	{
		private List<CReadWriteParameter> m_cyclicList = new List<CReadWriteParameter>();
		private bool m_bCyclicListChanged = false;

		internal CHARTCyclicThread(CHARTSCM2 a_HARTscm)
			: base(a_HARTscm)
		{
		}

		public override bool hasWork
		{
			get
			{
				lock (m_cyclicList)
				{
					return m_cyclicList.Count > 0;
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

				// Monitor.Enter/Exit is used instead of lock so the empty case can release the
				// lock before parking again.
				Monitor.Enter(m_cyclicList);

				if (m_cyclicList.Count == 0)
				{
					Monitor.Exit(m_cyclicList);
					safePoint();
					continue;
				}

				// The pass works on this snapshot, so a concurrent readParametersCyclic that
				// replaces the list does not disturb it.
				CReadWriteParameter[] params_list = m_cyclicList.ToArray();
				Monitor.Exit(m_cyclicList);

				// The flag is cleared after the snapshot. A replacement arriving later sets it
				// again, and progress then stops this pass.
				m_bCyclicListChanged = false;
				m_HARTscm.doDelayOperationsAtSafePoint();

				try
				{
					String errorText;
					RWParameterErrorEnum error = m_HARTscm.preCommandAction(out errorText);

					if (error != RWParameterErrorEnum.SUCCESSFUL)
					{
						long lTimeStamp = CPerformanceCounter.getAbsoluteMS();

						foreach (CReadWriteParameter p in params_list)
						{
							p.errorEnum = error;
							p.errorText = errorText;
							p.timeStamp = lTimeStamp;
						}
					}
					else
					{
						m_HARTscm.HART.readParametersFromDevice(params_list, true, this.progress);
					}
				}
				catch (Exception e)
				{
					long lTimeStamp = CPerformanceCounter.getAbsoluteMS();

					foreach (CReadWriteParameter p in params_list)
					{
						p.errorEnum = RWParameterErrorEnum.PARAMFAIL;
						p.errorText = e.Message;
						p.timeStamp = lTimeStamp;
					}
				}

				if (!m_bCyclicListChanged)
				{
					Thread.Sleep(100);
				}
			}

			return 0;
		}

		private void progress(object a_sender, CProgressEventArgs a_args)
		{
			String errorText;
			RWParameterErrorEnum error = m_HARTscm.preCommandAction(out errorText);

			if (error != RWParameterErrorEnum.SUCCESSFUL)
			{
				CReadWriteParameter[] params_list;

				lock (m_cyclicList)
				{
					params_list = m_cyclicList.ToArray();
				}

				long lTimeStamp = CPerformanceCounter.getAbsoluteMS();

				foreach (CReadWriteParameter p in params_list)
				{
					p.errorEnum = error;
					p.errorText = errorText;
					p.timeStamp = lTimeStamp;
				}

				a_args.cancel = true;
			}

			// Parks mid-pass so that a write or read thread with queued work can take the link
			// before this pass goes on.
			safePoint();

			if (!m_HARTscm.HART.isOpen)
			{
				a_args.cancel = true;
			}

			if (m_bCyclicListChanged)
			{
				a_args.cancel = true;
			}

			if (m_bTerminate)
			{
				a_args.cancel = true;
			}
		}

		public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
		{
			lock (m_cyclicList)
			{
				m_cyclicList.Clear();
				m_cyclicList.Capacity = a_ParameterList.Count;
				// The old parameters are dropped. Only the new list is read from the next pass on.
				m_cyclicList.AddRange(a_ParameterList);

				m_bCyclicListChanged = true;
			}
		}
	}
}
