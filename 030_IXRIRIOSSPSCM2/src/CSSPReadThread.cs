/*
 * Serves one-shot read requests in first-in first-out order. readParametersFromDevice only
 * enqueues an entry and returns. workerMain later dequeues it, runs the pre-command check, offers
 * the caller's progress delegate a chance to cancel, and reads the parameters from the device,
 * writing results or errors into the parameter objects. The entry being processed is kept in
 * m_currentReadQueueEntry so hasWork stays true while it runs, and the progress callback forwards
 * to the caller's delegate and parks at a safe point between device steps.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using System.Collections.Generic;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;
using System;

namespace IXRIRIO.SSPSCM2
{
    internal class CSSPReadThread : CCommunicationThread
    {
        private class CReadQueueEntry
        {
            public IList<CReadWriteParameter> parameterList { get; set; }
            public string actionName { get; set; }
            public ProgressDelegate progressDelegate { get; set; }
        }

        private Queue<CReadQueueEntry> m_readQueue = new Queue<CReadQueueEntry>();
        private CReadQueueEntry m_currentReadQueueEntry;

        internal CSSPReadThread(CSSPSCM2 a_sspscm)
            : base(a_sspscm)
        {
        }

        public override bool hasWork
        {
            get
            {
                lock (m_readQueue)
                {
                    // A dequeued entry still being read counts as work even when the queue is
                    // empty.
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
                if (m_bTerminate) break;

                int iQueueCount = 0;
                lock (m_readQueue)
                {
                    iQueueCount = m_readQueue.Count;
                }
                if (iQueueCount == 0)
                {
                    safePoint();
                    continue;
                }
                // Only workerMain dequeues from this private queue, so a count seen above zero
                // still holds here.
                lock (m_readQueue)
                {
                    m_currentReadQueueEntry = m_readQueue.Dequeue();
                }
                m_sspscm.doDelayOperationsAtSafePoint();

                try
                {
                    string message;
                    RWParameterErrorEnum errorEnum = m_sspscm.preCommandAction(out message);
                    // On a failed pre-command check every parameter of the entry gets the error
                    // and a timestamp, and the entry is dropped without touching the device.
                    if (errorEnum != RWParameterErrorEnum.NoError)
                    {
                        foreach (var par in m_currentReadQueueEntry.parameterList)
                        {
                            par.errorEnum = errorEnum;
                            par.errorText = message;
                            par.timeStamp = CPerformanceCounter.getAbsoluteMS();
                        }
                        m_currentReadQueueEntry = null;
                        continue;
                    }

                    // The delegate is asked once before the read; if it cancels, the entry is
                    // dropped and its parameters keep whatever values they had.
                    if (m_currentReadQueueEntry.progressDelegate != null)
                    {
                        CProgressEventArgs args = new CProgressEventArgs() 
                            { actionName = m_currentReadQueueEntry.actionName };
                        m_currentReadQueueEntry.progressDelegate(m_sspscm, args);
                        if (args.cancel)
                        {
                            m_currentReadQueueEntry = null;
                            continue;
                        }
                    }
                    
                    m_sspscm.ssp.readParametersFromDevice(m_currentReadQueueEntry.parameterList, false, progress);
                }
                catch (Exception ex)
                {
                    // An exception anywhere in the read marks every parameter of the entry as a
                    // communication error rather than ending the thread.
                    foreach (var par in m_currentReadQueueEntry.parameterList)
                    {
                        par.errorEnum = RWParameterErrorEnum.DeviceCommunicationError;
                        par.errorText = ex.Message;
                        par.timeStamp = CPerformanceCounter.getAbsoluteMS();
                    }
                }
                m_currentReadQueueEntry = null;
            }   // while
            return 0;
        }

        void progress(object a_sender, CProgressEventArgs a_args)
        {
            // Each device step gets a fresh args object carrying the request's action name; only
            // its cancel flag is copied back.
            if (m_currentReadQueueEntry.progressDelegate != null)
            {
                CProgressEventArgs args = new CProgressEventArgs() 
                    { actionName = m_currentReadQueueEntry.actionName };
                m_currentReadQueueEntry.progressDelegate(m_sspscm, args);
                if (args.cancel)
                {
                    a_args.cancel = true;
                }
            }
            safePoint();
            if (!m_sspscm.ssp.isOpen)
            {
                a_args.cancel = true;
            }
            if (m_bTerminate)
            {
                a_args.cancel = true;
            }
            m_sspscm.checkBaudrateFallback();
        }

        /// <summary>
        /// Returns right away; the caller learns the outcome from the parameter objects once the
        /// worker has processed the entry.
        /// </summary>
        internal void readParametersFromDevice(
            String a_strActionName,
            IList<CReadWriteParameter> a_ParameterList,
            ProgressDelegate a_progressDelegate)
        {
            lock (m_readQueue)
            {
                m_readQueue.Enqueue(new CReadQueueEntry()
                {
                    parameterList = a_ParameterList, actionName = a_strActionName, progressDelegate = a_progressDelegate
                });
            }
        }
    }
}
