using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;
using IXRIRIO.SSP;

namespace IXRIRIO.SSPSCM2
{
    /// <summary>
    /// Module to communicate with SSP controllers. Three workers (write before read before
    /// cyclic) share the link; between single requests each worker passes a safe point where the
    /// link can change hands and delayed changes (the baud rate fallback) take effect.
    /// </summary>
    public class CSSPSCM2 : ISCM, IDisposable
    {
        /// <summary>Requests in a row without an answer before the fallback baud rate is tried.</summary>
        private const int FALLBACK_TIMEOUTS = 2;

        private CSSP m_SSP = new CSSP();
        private bool m_bConnected;
        private string m_strConnection;
        private int m_nFallbackBaud;
        private int m_nDelayedBaud;
        private CSSPWriteThread m_writeThread;
        private CSSPReadThread m_readThread;
        private CSSPCyclicThread m_cycleThread;

        public CSSPSCM2()
        {
            m_cycleThread = new CSSPCyclicThread(this);
            m_readThread = new CSSPReadThread(this);
            m_writeThread = new CSSPWriteThread(this);

            m_readThread.startThread();
            m_writeThread.startThread();
            m_cycleThread.startThread();
        }

        internal CSSP ssp
        {
            get { return m_SSP; }
        }

        internal RWParameterErrorEnum preCommandAction(out string a_strErrorText)
        {
            a_strErrorText = "";

            return m_bConnected ? RWParameterErrorEnum.NoError : RWParameterErrorEnum.NOTCONNECTED;
        }

        public string moduleName
        {
            get { return "SSPSCM2"; }
        }

        public void connectToDevice()
        {
            lock (this)
            {
                stopAllThreads();
                m_SSP.openConnection();
                m_bConnected = true;
            }

            selectRunningThreadAsync();
        }

        public void disconnectFromDevice()
        {
            if (m_bConnected)
            {
                lock (this)
                {
                    stopAllThreads();
                    m_SSP.closeConnection();
                    m_bConnected = false;
                }
            }
        }

        public string connection
        {
            set
            {
                m_strConnection = value;
                m_SSP.connection = value;
            }
            get
            {
                return m_strConnection;
            }
        }

        public string language
        {
            set { m_SSP.language = value; }
            get { return m_SSP.language; }
        }

        public ILogging log
        {
            set { m_SSP.log = value; }
            get { return m_SSP.log; }
        }

        public void readParametersFromDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            m_readThread.readParametersFromDevice(a_strActionName, a_ParameterList, a_progressDelegate);
            selectRunningThreadAsync();
        }

        public void writeParametersToDeviceAsync(string a_strActionName, IList<CReadWriteParameter> a_ParameterList, ProgressDelegate a_progressDelegate)
        {
            m_writeThread.writeParametersToDeviceAsync(a_strActionName, a_ParameterList, a_progressDelegate);
            selectRunningThreadAsync();
        }

        public void readParametersCyclic(IList<CReadWriteParameter> a_ParameterList)
        {
            m_cycleThread.readParametersCyclic(a_ParameterList);
            selectRunningThreadAsync();
        }

        /// <summary>
        /// Parks the workers and asks the controller for an answer.
        /// </summary>
        public bool isDeviceConnected()
        {
            bool bAnswered;

            lock (this)
            {
                if (!m_bConnected)
                {
                    return false;
                }

                stopAllThreads();
                bAnswered = m_SSP.ping();
            }

            selectRunningThreadAsync();
            return bAnswered;
        }

        public IList<string> getPossibleConnections()
        {
            return CSSP.provider.getPossibleConnections().Select(c => c.connection).ToList();
        }

        public void setCommunicationParameter(string a_strParameterName, string a_strParameterValue)
        {
            switch (a_strParameterName.ToLowerInvariant())
            {
                case "baud":
                    m_SSP.baud = Int32.Parse(a_strParameterValue);
                    break;
                case "fallbackbaud":
                    m_nFallbackBaud = Int32.Parse(a_strParameterValue);
                    break;
            }
        }

        public string getCommunicationParameter(string a_strParameterName)
        {
            switch (a_strParameterName.ToLowerInvariant())
            {
                case "baud":
                    return m_SSP.baud.ToString();
                case "fallbackbaud":
                    return m_nFallbackBaud.ToString();
                default:
                    return "";
            }
        }

        public IList<string> getCommunicationParameterNames()
        {
            return new string[] { "baud", "fallbackbaud" };
        }

        public bool isCommunicationParameterSetCompatible(SortedList<string, string> a_ParameterSet)
        {
            foreach (KeyValuePair<string, string> parameter in a_ParameterSet)
            {
                if (parameter.Key.ToLowerInvariant() == "baud" && parameter.Value != m_SSP.baud.ToString())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// After FALLBACK_TIMEOUTS unanswered requests the fallback baud rate is taken at the next
        /// safe point.
        /// </summary>
        internal void checkBaudrateFallback()
        {
            if (m_nFallbackBaud > 0 && m_SSP.baud != m_nFallbackBaud && m_SSP.consecutiveTimeouts >= FALLBACK_TIMEOUTS)
            {
                m_nDelayedBaud = m_nFallbackBaud;
            }
        }

        internal void doDelayOperationsAtSafePoint()
        {
            // Every worker passes its safe points, so the change is taken exactly once.
            int nBaud = Interlocked.Exchange(ref m_nDelayedBaud, 0);

            if (nBaud != 0)
            {
                if (m_SSP.log != null)
                {
                    m_SSP.log.addLogLine("SSPSCM2", "No answer at " + m_SSP.baud + " Bd, falling back to " + nBaud + " Bd", 1);
                }

                m_SSP.baud = nBaud;
            }
        }

        private void selectRunningThreadAsync()
        {
            ThreadPool.QueueUserWorkItem((o) => selectRunningThread());
        }

        private void stopAllThreads()
        {
            lock (this)
            {
                if (m_writeThread == null || m_readThread == null || m_cycleThread == null)
                {
                    return;
                }

                m_writeThread.allowRunning(false);
                m_readThread.allowRunning(false);
                m_cycleThread.allowRunning(false);
            }
        }

        /// <summary>
        /// Parks all workers, then lets the first with work run: write, read, cyclic.
        /// </summary>
        internal void selectRunningThread()
        {
            lock (this)
            {
                if (m_writeThread == null || m_readThread == null || m_cycleThread == null)
                {
                    return;
                }

                stopAllThreads();

                if (m_writeThread.hasWork)
                {
                    m_writeThread.allowRunning(true);
                }
                else if (m_readThread.hasWork)
                {
                    m_readThread.allowRunning(true);
                }
                else if (m_cycleThread.hasWork)
                {
                    m_cycleThread.allowRunning(true);
                }
            }
        }

        /// <summary>
        /// Stops the workers one by one, waiting outside the lock (a worker at a safe point takes
        /// it), then closes the link.
        /// </summary>
        public void Dispose()
        {
            foreach (Func<CCommunicationThread> take in new Func<CCommunicationThread>[] {
                () => { var t = m_readThread; m_readThread = null; return t; },
                () => { var t = m_writeThread; m_writeThread = null; return t; },
                () => { var t = m_cycleThread; m_cycleThread = null; return t; } })
            {
                CCommunicationThread thread;

                lock (this)
                {
                    thread = take();

                    if (thread != null)
                    {
                        thread.stopThread();
                    }
                }

                if (thread != null)
                {
                    thread.waitForTerminate();
                }
            }

            if (m_bConnected)
            {
                m_SSP.closeConnection();
                m_bConnected = false;
            }
        }
    }
}
