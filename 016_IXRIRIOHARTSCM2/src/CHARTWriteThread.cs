/*
 * Queues batches of parameters to be written to a HART device and works through them one at a time
 * on a background worker. Callers enqueue with writeParametersToDeviceAsync. workerMain polls the
 * queue, runs the device's pre-command check and offers the caller's delegate a chance to cancel.
 * It then writes the list, passing progress as the callback, which can cancel mid-write. Failures
 * are not thrown back to callers; they are stamped onto each parameter of the batch. The queue
 * object is also the lock for the current-entry field, which hasWork reads to report queued or
 * in-flight work.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.HARTSCM2
{
    ///*************************************************************************
    //
    //    Class responsible for writing to a HART device in an asynchronous thread.
    //
    ///*************************************************************************
    internal class CHARTWriteThread : CCommunicationThread
    {
        //------------------------------------------------------------------------
        //
        // Class that holds a task to write parameters to the device
        //
        //------------------------------------------------------------------------
        private class CWriteQueueEntry
        {
            /// <summary>
            /// Results and errors are written back onto these same parameter objects, so the caller
            /// sees them through its own list.
            /// </summary>
            public IList<IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter> parameterList { get; set; }
            public string actionName { get; set; }
            public ProgressDelegate progressDelegate { get; set; }
        }

        //---------------------- Functions ---------------------------------------
        internal CHARTWriteThread(CHARTSCM2 a_HARTscm) : base(a_HARTscm) { }

        //------------------------------------------------------------------------
        //
        // The thread's main function
        //
        //------------------------------------------------------------------------
        protected override int workerMain()
        {
            while (false == m_bTerminate)
            {
                // Termination is rechecked right after safePoint returns, so no new entry is
                // started once shutdown is flagged.
                safePoint();
                if (m_bTerminate) break;

                // Has something been queued up?
                int n;
                // Only workerMain dequeues in this class, so a nonzero count read here still holds
                // when the second lock is taken below.
                lock (m_writeQueue)
                {
                    n = m_writeQueue.Count;
                }
                if (0 == n)
                {
                    // No sleep happens here, so any wait on an empty queue comes from safePoint
                    // alone.
                    safePoint();
                    continue;
                }

                // Get the next entry
                lock (m_writeQueue)
                {
                    // Dequeue and assignment share one lock, so hasWork never sees the entry as
                    // neither queued nor current.
                    m_currentWriteQueueEntry = m_writeQueue.Dequeue();
                }

                // Do operations that were delayed by the main thread
                m_HARTscm.doDelayOperationsAtSafePoint();

                try
                {
                    // Perform the write action
                    string errorMessage;
                    // On failure every parameter gets the returned code, message and one shared
                    // timestamp, and the write is skipped; continue still runs the finally block.
                    IXRIRIO.BaseInterfacesAndTypes.RWParameterErrorEnum rEnum = m_HARTscm.preCommandAction(out errorMessage);
                    if (IXRIRIO.BaseInterfacesAndTypes.RWParameterErrorEnum.OK != rEnum)
                    {
                        long ts2 = CPerformanceCounter.getAbsoluteMS();
                        foreach (var parameter in m_currentWriteQueueEntry.parameterList)
                        {
                            parameter.errorEnum = rEnum;
                            parameter.errorText = errorMessage;
                            parameter.timeStamp = ts2;
                        }
                        continue;
                    }

                    // Cancelling here drops the whole batch without setting any error on its
                    // parameters.
                    if (null != m_currentWriteQueueEntry.progressDelegate)
                    {
                        CProgressEventArgs args = new CProgressEventArgs();
                        args.actionName = m_currentWriteQueueEntry.actionName;
                        m_currentWriteQueueEntry.progressDelegate(m_HARTscm, args);
                        if (args.cancel) continue;
                    }

                    // progress is passed as the callback, so cancellation can also happen during
                    // the write.
                    m_HARTscm.HART.writeParametersToDevice(m_currentWriteQueueEntry.parameterList, progress);
                }
                catch (Exception ex)
                {
                    // Any exception marks every parameter in the batch as SPECIFIC_ERROR with the
                    // exception message, and the loop carries on with the next entry.
                    long ts = CPerformanceCounter.getAbsoluteMS();
                    foreach (var parameter in m_currentWriteQueueEntry.parameterList)
                    {
                        parameter.errorEnum = IXRIRIO.BaseInterfacesAndTypes.RWParameterErrorEnum.SPECIFIC_ERROR;
                        parameter.errorText = ex.Message;
                        parameter.timeStamp = ts;
                    }
                }
                finally
                {
                    // Cleared under the lock so hasWork stops reporting this entry only once it is
                    // fully handled.
                    lock (m_writeQueue)
                    {
                        m_currentWriteQueueEntry = null;
                    }
                }
            }

            return 0;
        }

        //------------------------------------------------------------------------
        //
        // Function called while writing to the device
        //
        //------------------------------------------------------------------------
        private void progress(object a_sender, CProgressEventArgs a_args)
        {
            // The current entry is non-null here, since it is set before the write and cleared
            // only in the finally block after it.
            if (null != m_currentWriteQueueEntry.progressDelegate)
            {
                CProgressEventArgs args = new CProgressEventArgs();
                args.actionName = m_currentWriteQueueEntry.actionName;
                m_currentWriteQueueEntry.progressDelegate(m_HARTscm, args);
                // a_args.cancel is only ever set to true, never reset, so a cancel from any of
                // these checks sticks.
                if (args.cancel) a_args.cancel = true;
            }
            safePoint();
            if (false == m_HARTscm.HART.isOpen) a_args.cancel = true;
            if (m_bTerminate) a_args.cancel = true;
        }

        //---------------------- Properties --------------------------------------
        public override bool hasWork
        {
            get
            {
                lock (m_writeQueue)
                {
                    // Reports work while an entry is in flight, even if the queue itself is empty.
                    if (null != m_currentWriteQueueEntry) return true;
                    return 0 < m_writeQueue.Count;
                }
            }
        }

        //------------------------------------------------------------------------
        //
        // Add a list of parameters to write to the queue
        //
        //------------------------------------------------------------------------
        internal void writeParametersToDeviceAsync(string a_strActionName, IList<IXRIRIO.BaseInterfacesAndTypes.CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            // Entries hold references to the caller's list and delegate, not copies. Nothing
            // checks for duplicates, so the same list can be queued twice.
            lock (m_writeQueue)
            {
                CWriteQueueEntry entry = new CWriteQueueEntry();
                entry.parameterList = a_ParameterList;
                entry.actionName = a_strActionName;
                entry.progressDelegate = a_progressDelegate;
                m_writeQueue.Enqueue(entry);
            }
        }

        //------------- Members ----------------------------
        Queue<CWriteQueueEntry> m_writeQueue = new Queue<CWriteQueueEntry>();
        /// <summary>
        /// Null while idle; guarded by the lock on m_writeQueue.
        /// </summary>
        CWriteQueueEntry m_currentWriteQueueEntry = null;
    }
}
