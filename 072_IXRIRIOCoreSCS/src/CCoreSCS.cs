/*
 * Keeps the server's client sessions, a list of monitoring functions and a log. Sessions are added
 * and dropped under one lock. Registering or unregistering a function changes the list under its
 * own lock, optionally rewrites the XML file and raises monitorFunctionsChangedEvent. After
 * startMonitoring, a one-shot timer, re-armed at the end of each pass, calls watch on each
 * function; watch reads the device through the function's own session, evaluates its term and
 * calls back notify. close releases sessions, the timer and each function's watching session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.Evaluator;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// The core behind the SCS2 server: one client connection per TCP session, the server-wide
    /// monitoring functions (optionally saved, watched once a second while the server runs) and
    /// the log.
    /// </summary>
    public class CCoreSCS
    {
        /// <summary>
        /// Because the timer is re-armed only after a full pass, this is the pause between the end
        /// of one pass and the start of the next, so passes never overlap.
        /// </summary>
        private const int MONITOR_INTERVAL_MS = 1000;

        /// <summary>
        /// The lock on this list also guards m_monitorTimer.
        /// </summary>
        private List<CMonitorFunction> m_monitorFunctions = new List<CMonitorFunction>();
        /// <summary>
        /// Holds only sessions made by createNewClientConnection; the watching sessions that
        /// CMonitorFunction opens are not added.
        /// </summary>
        private List<CCoreClientConnection> m_clientConnections = new List<CCoreClientConnection>();
        /// <summary>
        /// Null before startMonitoring and after close; the tick checks it to end a pass that races
        /// with close.
        /// </summary>
        private Timer m_monitorTimer;

        /// <summary>
        /// Raised on register, unregister, load and each notification; notification handlers run on
        /// the timer thread while the function list is locked.
        /// </summary>
        public event EventHandler monitorFunctionsChangedEvent;

        public CCoreSCS()
            : this(null)
        {
        }

        public CCoreSCS(ILogging a_externalLogging)
        {
            log = new CCoreLog(a_externalLogging);
            // The default lies under the user's application data folder; saving creates the
            // missing folders.
            monitoringFunctionsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                                   "IXRIRIO", "SCS2", "MonitoringFunctions.xml");
        }

        public CCoreLog log { get; private set; }

        /// <summary>When true, every change of the monitoring functions is written to monitoringFunctionsFile.</summary>
        public bool saveMonitoringFunctions { get; set; }

        public string monitoringFunctionsFile { get; set; }

        public IClientConnection createNewClientConnection()
        {
            CCoreClientConnection connection = new CCoreClientConnection(this);
            lock (m_clientConnections)
                m_clientConnections.Add(connection);
            return connection;
        }

        public void dropClientConnection(IClientConnection a_connection)
        {
            // Connections not made by this core are ignored.
            CCoreClientConnection connection = a_connection as CCoreClientConnection;
            if (connection == null)
                return;
            lock (m_clientConnections)
                m_clientConnections.Remove(connection);
            connection.close();
        }

        public void close()
        {
            List<CCoreClientConnection> connections;
            lock (m_clientConnections)
            {
                // The list is copied and cleared under the lock so that each close runs outside
                // it.
                connections = new List<CCoreClientConnection>(m_clientConnections);
                m_clientConnections.Clear();
            }
            foreach (CCoreClientConnection connection in connections)
                connection.close();
            // Disposing and nulling under the tick's lock means a tick already waiting finds null
            // and does not re-arm.
            lock (m_monitorFunctions)
            {
                if (m_monitorTimer != null)
                    m_monitorTimer.Dispose();
                m_monitorTimer = null;
                // The functions stay in the list; only their watching sessions are released.
                foreach (CMonitorFunction function in m_monitorFunctions)
                    function.close();
            }
        }

        /// <summary>Starts watching the monitoring functions, until close.</summary>
        public void startMonitoring()
        {
            // Due once after the interval, with no period; watchMonitorFunctions re-arms it.
            lock (m_monitorFunctions)
                m_monitorTimer = new Timer(watchMonitorFunctions, null, MONITOR_INTERVAL_MS, Timeout.Infinite);
        }

        private void watchMonitorFunctions(object a_state)
        {
            lock (m_monitorFunctions)
            {
                if (m_monitorTimer == null)
                    return;
                foreach (CMonitorFunction function in m_monitorFunctions)
                {
                    // A throwing function is logged at priority 1 and does not stop the others.
                    try
                    {
                        function.watch(this);
                    }
                    catch (Exception e)
                    {
                        log.addLogLine("CoreSCS", "Monitoring function " + function.onlineMonitorFunctionDesc.functionName + ": " + e.Message, 1);
                    }
                }
                m_monitorTimer.Change(MONITOR_INTERVAL_MS, Timeout.Infinite);
            }
        }

        /// <summary>
        /// Sends a notification of a_function through the notification method of the session
        /// that registered it: the server log, and the SCS2 monitoring display (through
        /// monitorFunctionsChangedEvent and CMonitorFunction.notification).
        /// </summary>
        internal void notify(CMonitorFunction a_function, string a_strText)
        {
            // notificationMethod may be null; ["a","b"] gives "[a;b] name: text".
            log.addLogLine("Notification", "[" + string.Join(";", a_function.notificationMethod ?? new string[0]) + "] "
                           + a_function.onlineMonitorFunctionDesc.functionName + ": " + a_strText, 0);
            if (monitorFunctionsChangedEvent != null)
                monitorFunctionsChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>Removes (and stops watching) the functions with a_id; call under the lock.</summary>
        private int removeMonitorFunctions(Guid a_id)
        {
            // Each matching function's session is closed before it leaves the list.
            foreach (CMonitorFunction function in m_monitorFunctions.Where(f => f.onlineMonitorFunctionDesc.id == a_id))
                function.close();
            // Returns how many were removed; every entry with the id goes, duplicates included.
            return m_monitorFunctions.RemoveAll(f => f.onlineMonitorFunctionDesc.id == a_id);
        }

        public IList<TLogEntry> getLogEntries()
        {
            return log.getEntries();
        }

        public IList<CMonitorFunction> getMonitorFunctions()
        {
            // A snapshot, so callers iterate without the lock; the elements are the live objects.
            lock (m_monitorFunctions)
                return m_monitorFunctions.ToArray();
        }

        /// <summary>The function keeps the SCM type, connection, communication parameters and notification method of a_connection.</summary>
        internal void registerMonitorFunction(ref TOnlineMonitoringFunctionDesc a_desc, CCoreClientConnection a_connection)
        {
            // Through ref the caller gets the new id when it passed Guid.Empty.
            if (a_desc.id == Guid.Empty)
                a_desc.id = Guid.NewGuid();
            // The session's settings are copied now; later changes to the session do not reach the
            // function.
            CMonitorFunction function = new CMonitorFunction(a_desc)
            {
                scmTypeName = a_connection.scmTypeName, connection = a_connection.connection, notificationMethod = a_connection.getNotificationMethod()
            };
            // Without an SCM type the function is never read; watch then only sends "Still alive".
            if (function.scmTypeName != null)
                function.communicationParameters = a_connection.getCommunicationParameterNames().Select(n => n + "=" + a_connection.getCommunicationParameter(n)).ToArray();
            lock (m_monitorFunctions)
            {
                // Registering an id that exists replaces it and closes the old watching session.
                removeMonitorFunctions(a_desc.id);
                m_monitorFunctions.Add(function);
            }
            log.addLogLine("CoreSCS", "Monitoring function registered: " + a_desc.functionName, 0);
            // Saving and the event happen outside the lock.
            monitorFunctionsChanged();
        }

        internal void unregisterMonitorFunction(Guid a_id)
        {
            int nRemoved;
            lock (m_monitorFunctions)
                nRemoved = removeMonitorFunctions(a_id);
            // The list is unchanged when this throws.
            if (nRemoved == 0)
                throw new ArgumentException("There is no monitoring function " + a_id, "a_id");
            log.addLogLine("CoreSCS", "Monitoring function unregistered: " + a_id, 0);
            monitorFunctionsChanged();
        }

        private void monitorFunctionsChanged()
        {
            if (saveMonitoringFunctions)
            {
                // The file is written from a snapshot, outside the lock.
                List<CMonitorFunction> functions = new List<CMonitorFunction>(getMonitorFunctions());
                Directory.CreateDirectory(Path.GetDirectoryName(monitoringFunctionsFile));
                // The whole file is rewritten; notification is XmlIgnore and the private watch
                // state is not saved.
                using (StreamWriter writer = new StreamWriter(monitoringFunctionsFile))
                    new XmlSerializer(typeof(List<CMonitorFunction>)).Serialize(writer, functions);
            }
            if (monitorFunctionsChangedEvent != null)
                monitorFunctionsChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>Adds the functions saved in monitoringFunctionsFile, if there is one.</summary>
        public void loadSavedMonitoringFunctions()
        {
            // A missing file adds nothing; an unreadable one throws from Deserialize.
            if (!File.Exists(monitoringFunctionsFile))
                return;
            List<CMonitorFunction> functions;
            using (StreamReader reader = new StreamReader(monitoringFunctionsFile))
                functions = (List<CMonitorFunction>)new XmlSerializer(typeof(List<CMonitorFunction>)).Deserialize(reader);
            lock (m_monitorFunctions)
            {
                foreach (CMonitorFunction function in functions)
                {
                    // A loaded function replaces one with the same id; the file is not rewritten
                    // here.
                    removeMonitorFunctions(function.onlineMonitorFunctionDesc.id);
                    m_monitorFunctions.Add(function);
                }
            }
            log.addLogLine("CoreSCS", functions.Count + " monitoring functions loaded.", 0);
            if (monitorFunctionsChangedEvent != null)
                monitorFunctionsChangedEvent(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A registered monitoring function with the SCM type, connection, communication parameters
    /// and notification method of the session that registered it, saved with it. The core's
    /// watch reads its parameterIDs cyclically through a session of its own with that SCM and
    /// evaluates function with the ids as variables. True for notifyDelay seconds: errorMessage is
    /// sent; then false: "Back to normal" if notifyOnBackToNormal; a failing read or connect:
    /// "Communication break" once if notifyOnCommunicationBreak; "Still alive" after
    /// stillAliveNotificationDelay seconds (0: never) without a notification.
    /// </summary>
    public class CMonitorFunction
    {
        /// <summary>
        /// Null until a connect succeeds and after close; each tick retries connect while it is
        /// null.
        /// </summary>
        private CCoreClientConnection m_watcher;
        /// <summary>
        /// Filled cyclically by the watching session after connect registers it.
        /// </summary>
        private List<CReadWriteParameter> m_parameters;
        /// <summary>
        /// -1 while the term is false; otherwise the time it first became true.
        /// </summary>
        private long m_nTrueSince = -1;
        /// <summary>
        /// True after errorMessage was sent, until the term turns false again.
        /// </summary>
        private bool m_bActive;
        /// <summary>
        /// True while a communication break has been reported, so it is reported once.
        /// </summary>
        private bool m_bBroken;
        /// <summary>
        /// Zero until the first watch, so "Still alive" counts from the first tick.
        /// </summary>
        private long m_nLastNotification;

        /// <summary>For the XmlSerializer.</summary>
        public CMonitorFunction()
        {
        }

        public CMonitorFunction(TOnlineMonitoringFunctionDesc a_desc)
        {
            onlineMonitorFunctionDesc = a_desc;
        }

        public TOnlineMonitoringFunctionDesc onlineMonitorFunctionDesc { get; set; }
        public string scmTypeName { get; set; }
        public string connection { get; set; }
        /// <summary>One "name=value" per communication parameter.</summary>
        public string[] communicationParameters { get; set; }
        public string[] notificationMethod { get; set; }

        /// <summary>The last notification sent, as SCS2's monitoring display shows it.</summary>
        [XmlIgnore]
        public string notification { get; private set; }

        internal void watch(CCoreSCS a_core)
        {
            TOnlineMonitoringFunctionDesc desc = onlineMonitorFunctionDesc;
            long nNow = CPerformanceCounter.getAbsoluteMS();
            if (m_nLastNotification == 0)
                m_nLastNotification = nNow;
            // Any notification restarts this count; with a delay of 60, "Still alive" comes 60000
            // ms after the last one, even during a break.
            if (desc.stillAliveNotificationDelay > 0 && nNow - m_nLastNotification >= desc.stillAliveNotificationDelay * 1000L)
                notify(a_core, "Still alive");
            if (scmTypeName == null)
                return;
            try
            {
                // Connects on the first tick and again after a failed connect or close.
                if (m_watcher == null)
                    connect(a_core);
                // A timeStamp of 0 means no value yet; the tick ends without evaluating or
                // changing the break state.
                if (m_parameters.Any(p => p.timeStamp == 0))
                    return;
                // Any failed parameter counts as a communication break.
                CReadWriteParameter failed = m_parameters.FirstOrDefault(p => p.errorEnum != RWParameterErrorEnum.SUCCESS);
                if (failed != null)
                    throw new IOException(failed.id + ": " + failed.errorText);
            }
            catch (Exception e)
            {
                // After a read failure the session stays open; only a failed connect leaves
                // m_watcher null.
                if (!m_bBroken && desc.notifyOnCommunicationBreak)
                    notify(a_core, "Communication break: " + e.Message);
                m_bBroken = true;
                return;
            }
            m_bBroken = false;
            // The term sees each value under its parameter id.
            Hashtable variables = new Hashtable();
            foreach (CReadWriteParameter parameter in m_parameters)
                variables[parameter.id] = parameter.data;
            // An evaluation error propagates to watchMonitorFunctions, which logs it.
            bool bTrue = CEvaluator.evaluateTerm(desc.function, variables).bValue;
            if (!bTrue)
                m_nTrueSince = -1;
            else if (m_nTrueSince < 0)
                m_nTrueSince = nNow;
            // With notifyDelay 5 and the term true since 10000 ms, a tick at 15000 ms or later
            // sends errorMessage; a false tick in between restarts the wait, and 0 sends on the
            // first true tick.
            if (bTrue && !m_bActive && nNow - m_nTrueSince >= desc.notifyDelay * 1000L)
            {
                m_bActive = true;
                notify(a_core, desc.errorMessage);
            }
            else if (!bTrue && m_bActive)
            {
                // Only an error already sent is followed by "Back to normal"; a true stretch
                // shorter than notifyDelay sends nothing.
                m_bActive = false;
                if (desc.notifyOnBackToNormal)
                    notify(a_core, "Back to normal: " + desc.errorMessage);
            }
        }

        private void notify(CCoreSCS a_core, string a_strText)
        {
            notification = a_strText;
            // Restarts the "Still alive" countdown.
            m_nLastNotification = CPerformanceCounter.getAbsoluteMS();
            a_core.notify(this, a_strText);
        }

        private void connect(CCoreSCS a_core)
        {
            // This session is not in the core's session list; only this function closes it.
            CCoreClientConnection watcher = new CCoreClientConnection(a_core);
            try
            {
                watcher.setScmTypeName(scmTypeName);
                if (connection != null)
                    watcher.connection = connection;
                SortedList<string, string> parameters = new SortedList<string, string>();
                // Each entry is split at its first '=', so "a=b=c" gives name "a" and value "b=c";
                // an entry without '=' throws, which watch reports as a communication break.
                foreach (string parameter in communicationParameters ?? new string[0])
                    parameters[parameter.Substring(0, parameter.IndexOf('='))] = parameter.Substring(parameter.IndexOf('=') + 1);
                watcher.setCommunicationParameters(parameters);
                watcher.connectToDevice();
                // Parameters are made fresh for each connect.
                m_parameters = (onlineMonitorFunctionDesc.parameterIDs ?? new string[0]).Select(id => new CReadWriteParameter { id = id }).ToList();
                watcher.readGroupCyclicRegister("monitor", m_parameters);
            }
            catch (Exception)
            {
                // A failed connect releases its session and leaves m_watcher null, so the next
                // tick tries again.
                watcher.close();
                throw;
            }
            m_watcher = watcher;
        }

        /// <summary>Stops the watching session and releases its device.</summary>
        internal void close()
        {
            // Taking and clearing the field first makes a second close do nothing.
            CCoreClientConnection watcher = m_watcher;
            m_watcher = null;
            if (watcher == null)
                return;
            watcher.clearAllGroups();
            watcher.disconnectFromDevice();
            watcher.close();
        }
    }

    /// <summary>
    /// timeStamp is in milliseconds from CPerformanceCounter.getAbsoluteMS; this file logs priority
    /// 0 for events and 1 for failing functions.
    /// </summary>
    public struct TLogEntry
    {
        public long timeStamp;
        public int priority;
        public string source;
        public string message;
    }

    /// <summary>
    /// Keeps the log lines of the server and hands each on to the external log (the SCS2 window).
    /// </summary>
    public class CCoreLog : ILogging
    {
        private ILogging m_externalLogging;
        /// <summary>
        /// Every line is kept here for getEntries.
        /// </summary>
        private List<TLogEntry> m_entries = new List<TLogEntry>();

        public CCoreLog(ILogging a_externalLogging)
        {
            m_externalLogging = a_externalLogging;
        }

        public void addLogLine(string a_strSource, string a_strLine, int a_nPrio)
        {
            TLogEntry entry = new TLogEntry { timeStamp = CPerformanceCounter.getAbsoluteMS(), priority = a_nPrio, source = a_strSource, message = a_strLine };
            lock (m_entries)
                m_entries.Add(entry);
            // The external log is called outside the lock, on the caller's thread.
            if (m_externalLogging != null)
                m_externalLogging.addLogLine(a_strSource, a_strLine, a_nPrio);
        }

        internal IList<TLogEntry> getEntries()
        {
            // A snapshot, so later lines do not change what the caller holds.
            lock (m_entries)
                return m_entries.ToArray();
        }
    }
}
