using IXRIRIO.BaseInterfacesAndTypes;
using System.Collections.Generic;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;
using System;

namespace IXRIRIO.SSPSCM2
{
    /// <summary>
    /// Writes queued requests in order; it has the link before the read and cyclic threads.
    /// </summary>
    internal class CSSPWriteThread : CCommunicationThread
    {
        private class CWriteQueueEntry
        {
            public IList<CReadWriteParameter> parameterList { get; set; }
            public string actionName { get; set; }
            public ProgressDelegate progressDelegate { get; set; }
        }

        private Queue<CWriteQueueEntry> m_writeQueue = new Queue<CWriteQueueEntry>();
        private CWriteQueueEntry m_currentWriteQueueEntry;

        internal CSSPWriteThread(CSSPSCM2 a_sspscm)
            : base(a_sspscm)
        {
        }

        public override bool hasWork
        {
            get
            {
                lock (m_writeQueue)
                {
                    return m_currentWriteQueueEntry != null || m_writeQueue.Count > 0;
                }
            }
        }

        protected override int workerMain()
        {
            while (!m_bTerminate)
            {
                safePoint();
                if (m_bTerminate) break;

                lock (m_writeQueue)
                {
                    if (m_writeQueue.Count > 0)
                    {
                        m_currentWriteQueueEntry = m_writeQueue.Dequeue();
                    }
                }

                if (m_currentWriteQueueEntry == null)
                {
                    safePoint();
                    continue;
                }

                m_sspscm.doDelayOperationsAtSafePoint();

                try
                {
                    string message;
                    RWParameterErrorEnum errorEnum = m_sspscm.preCommandAction(out message);

                    if (errorEnum != RWParameterErrorEnum.NoError)
                    {
                        foreach (var par in m_currentWriteQueueEntry.parameterList)
                        {
                            par.errorEnum = errorEnum;
                            par.errorText = message;
                            par.timeStamp = CPerformanceCounter.getAbsoluteMS();
                        }
                    }
                    else
                    {
                        m_sspscm.ssp.writeParametersToDevice(m_currentWriteQueueEntry.parameterList, progress);
                    }
                }
                catch (Exception ex)
                {
                    foreach (var par in m_currentWriteQueueEntry.parameterList)
                    {
                        par.errorEnum = RWParameterErrorEnum.DeviceCommunicationError;
                        par.errorText = ex.Message;
                        par.timeStamp = CPerformanceCounter.getAbsoluteMS();
                    }
                }

                lock (m_writeQueue)
                {
                    m_currentWriteQueueEntry = null;
                }
            }
            return 0;
        }

        /// <summary>
        /// Between single writes: forwards progress, yields at a safe point, may cancel.
        /// </summary>
        void progress(object a_sender, CProgressEventArgs a_args)
        {
            if (m_currentWriteQueueEntry.progressDelegate != null)
            {
                CProgressEventArgs args = new CProgressEventArgs() { actionName = m_currentWriteQueueEntry.actionName };
                m_currentWriteQueueEntry.progressDelegate(m_sspscm, args);
                if (args.cancel)
                {
                    a_args.cancel = true;
                }
            }
            safePoint();
            if (!m_sspscm.ssp.isOpen || m_bTerminate)
            {
                a_args.cancel = true;
            }
            m_sspscm.checkBaudrateFallback();
        }

        internal void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            lock (m_writeQueue)
            {
                m_writeQueue.Enqueue(new CWriteQueueEntry()
                {
                    parameterList = a_ParameterList, actionName = a_strActionName, progressDelegate = a_progressDelegate
                });
            }
        }
    }
}
