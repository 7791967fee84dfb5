/*
 * Repeatedly reads one replaceable list of parameters from the device, writing results or errors
 * into the parameter objects themselves. readParametersCyclic swaps the list under its lock and
 * raises the change flag. workerMain reads a snapshot each round and pauses 100 ms between rounds
 * unless the list was changed. The progress callback runs during the device read, parks at a safe
 * point, and cancels the read when the list changed, the port closed, a pre-command check failed
 * or termination was requested.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using System.Collections.Generic;
using System.Threading;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;
using System;

namespace IXRIRIO.SSPSCM2
{
    internal class CSSPCyclicThread : CCommunicationThread
    {
        private List<CReadWriteParameter> m_cyclicList = new List<CReadWriteParameter>();
        private bool m_bCyclicListChanged;

        internal CSSPCyclicThread(CSSPSCM2 a_sspscm)
            : base(a_sspscm)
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
                if (m_bTerminate) break;

                // Monitor is used instead of lock because the list must be released on both
                // branches before safePoint or the device read, so neither waits while holding it.
                Monitor.Enter(m_cyclicList);
                if (m_cyclicList.Count == 0)
                {
                    Monitor.Exit(m_cyclicList);
                    safePoint();
                }
                else
                {
                    CReadWriteParameter[] pars = m_cyclicList.ToArray();
                    Monitor.Exit(m_cyclicList);
                    // Cleared after taking the snapshot so a replacement arriving during this
                    // round sets it again, which cancels the read through progress and skips the
                    // sleep.
                    m_bCyclicListChanged = false;
                    m_sspscm.doDelayOperationsAtSafePoint();

                    try
                    {
                        string message;
                        RWParameterErrorEnum errorEnum = m_sspscm.preCommandAction(out message);
                        if (errorEnum != RWParameterErrorEnum.NoError)
                        {
                            // A failed pre-command check skips the device and stamps every
                            // snapshot entry with its error and the current time.
                            foreach (var par in pars)
                            {
                                par.errorEnum = errorEnum;
                                par.errorText = message;
                                par.timeStamp = CPerformanceCounter.getAbsoluteMS();
                            }
                        }
                        else
                        {
                            m_sspscm.ssp.readParametersFromDevice(pars, true, progress);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception from the read is recorded as a communication error on
                        // every snapshot entry, so the loop keeps running.
                        foreach (var par in pars)
                        {
                            par.errorEnum = RWParameterErrorEnum.DeviceCommunicationError;
                            par.errorText = ex.Message;
                            par.timeStamp = CPerformanceCounter.getAbsoluteMS();
                        }
                    }
                    if (!m_bCyclicListChanged)
                    {
                        Thread.Sleep(100);
                    }
                }
            }
            return 0;
        }

        void progress(object a_sender, CProgressEventArgs a_args)
        {
            string message;
            RWParameterErrorEnum errorEnum = m_sspscm.preCommandAction(out message);
            if (errorEnum != RWParameterErrorEnum.NoError)
            {
                CReadWriteParameter[] pars;
                // Takes a fresh copy because the list may have been replaced since the read
                // started.
                lock (m_cyclicList)
                {
                    pars = m_cyclicList.ToArray();
                }
                foreach (var par in pars)
                {
                    par.errorEnum = errorEnum;
                    par.errorText = message;
                    par.timeStamp = CPerformanceCounter.getAbsoluteMS();
                }
                a_args.cancel = true;
            }
            safePoint();
            if (!m_sspscm.ssp.isOpen)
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
            m_sspscm.checkBaudrateFallback();
        }

        public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
        {
            lock (m_cyclicList)
            {
                m_cyclicList.Clear();
                // Capacity is set after Clear so it matches the new count; an empty input leaves
                // the thread idling in safePoint.
                m_cyclicList.Capacity = a_ParameterList.Count;
                m_cyclicList.AddRange(a_ParameterList);
                m_bCyclicListChanged = true;
            }
        }
    }
}
