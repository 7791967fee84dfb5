using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// The core behind the SCS2 server: one client connection per TCP session, the server-wide
    /// monitoring functions (optionally saved) and the log.
    /// </summary>
    public class CCoreSCS
    {
        private List<CMonitorFunction> m_monitorFunctions = new List<CMonitorFunction>();
        private List<CCoreClientConnection> m_clientConnections = new List<CCoreClientConnection>();

        public event EventHandler monitorFunctionsChangedEvent;

        public CCoreSCS()
            : this(null)
        {
        }

        public CCoreSCS(ILogging a_externalLogging)
        {
            log = new CCoreLog(a_externalLogging);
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
                connections = new List<CCoreClientConnection>(m_clientConnections);
                m_clientConnections.Clear();
            }
            foreach (CCoreClientConnection connection in connections)
                connection.close();
        }

        public IList<TLogEntry> getLogEntries()
        {
            return log.getEntries();
        }

        public IList<CMonitorFunction> getMonitorFunctions()
        {
            lock (m_monitorFunctions)
                return m_monitorFunctions.ToArray();
        }

        internal void registerMonitorFunction(ref TOnlineMonitoringFunctionDesc a_desc)
        {
            if (a_desc.id == Guid.Empty)
                a_desc.id = Guid.NewGuid();
            lock (m_monitorFunctions)
            {
                Guid id = a_desc.id;
                m_monitorFunctions.RemoveAll(f => f.onlineMonitorFunctionDesc.id == id);
                m_monitorFunctions.Add(new CMonitorFunction(a_desc));
            }
            log.addLogLine("CoreSCS", "Monitoring function registered: " + a_desc.functionName, 0);
            monitorFunctionsChanged();
        }

        internal void unregisterMonitorFunction(Guid a_id)
        {
            int nRemoved;
            lock (m_monitorFunctions)
                nRemoved = m_monitorFunctions.RemoveAll(f => f.onlineMonitorFunctionDesc.id == a_id);
            if (nRemoved == 0)
                throw new ArgumentException("There is no monitoring function " + a_id, "a_id");
            log.addLogLine("CoreSCS", "Monitoring function unregistered: " + a_id, 0);
            monitorFunctionsChanged();
        }

        private void monitorFunctionsChanged()
        {
            if (saveMonitoringFunctions)
            {
                List<TOnlineMonitoringFunctionDesc> descs = new List<TOnlineMonitoringFunctionDesc>();
                foreach (CMonitorFunction function in getMonitorFunctions())
                    descs.Add(function.onlineMonitorFunctionDesc);
                Directory.CreateDirectory(Path.GetDirectoryName(monitoringFunctionsFile));
                using (StreamWriter writer = new StreamWriter(monitoringFunctionsFile))
                    new XmlSerializer(typeof(List<TOnlineMonitoringFunctionDesc>)).Serialize(writer, descs);
            }
            if (monitorFunctionsChangedEvent != null)
                monitorFunctionsChangedEvent(this, EventArgs.Empty);
        }

        /// <summary>Adds the functions saved in monitoringFunctionsFile, if there is one.</summary>
        public void loadSavedMonitoringFunctions()
        {
            if (!File.Exists(monitoringFunctionsFile))
                return;
            List<TOnlineMonitoringFunctionDesc> descs;
            using (StreamReader reader = new StreamReader(monitoringFunctionsFile))
                descs = (List<TOnlineMonitoringFunctionDesc>)new XmlSerializer(typeof(List<TOnlineMonitoringFunctionDesc>)).Deserialize(reader);
            lock (m_monitorFunctions)
            {
                foreach (TOnlineMonitoringFunctionDesc desc in descs)
                {
                    m_monitorFunctions.RemoveAll(f => f.onlineMonitorFunctionDesc.id == desc.id);
                    m_monitorFunctions.Add(new CMonitorFunction(desc));
                }
            }
            log.addLogLine("CoreSCS", descs.Count + " monitoring functions loaded.", 0);
            if (monitorFunctionsChangedEvent != null)
                monitorFunctionsChangedEvent(this, EventArgs.Empty);
        }
    }

    public class CMonitorFunction
    {
        public CMonitorFunction(TOnlineMonitoringFunctionDesc a_desc)
        {
            onlineMonitorFunctionDesc = a_desc;
        }

        public TOnlineMonitoringFunctionDesc onlineMonitorFunctionDesc { get; private set; }
    }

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
            if (m_externalLogging != null)
                m_externalLogging.addLogLine(a_strSource, a_strLine, a_nPrio);
        }

        internal IList<TLogEntry> getEntries()
        {
            lock (m_entries)
                return m_entries.ToArray();
        }
    }
}
