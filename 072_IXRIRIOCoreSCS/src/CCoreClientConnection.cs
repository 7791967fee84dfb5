/*
 * Serves one client session by holding an SCM instance created from a type name and passing
 * device, connection and parameter calls on to it. The connection and language are also kept
 * locally, so a later SCM receives them when it is created. Read, write and cyclic requests are
 * tracked as named groups in m_groups, guarded by its own lock. Each async call gets a progress
 * delegate that cancels the SCM's work once its group is marked aborted. Cyclic groups are merged
 * into one list for readParametersCyclic, and group state is read back from the time stamps and
 * error values that the SCM fills in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.GenericSCM2;

namespace IXRIRIO.CoreSCS
{
    /// <summary>
    /// The server side of one session: loads the SCM named by setScmTypeName and forwards the
    /// device, group and parameter calls to it. The SCM fills the group's parameter objects.
    /// </summary>
    public class CCoreClientConnection : IClientConnection, IClientDeviceCommunication
    {
        /// <summary>
        /// Book-keeping for one named group: the caller's parameter list itself, whether the group
        /// belongs to the merged cyclic list, and an abort flag. The flag is volatile because the
        /// progress delegate reads it on whatever thread the SCM calls it from, while client calls
        /// set it.
        /// </summary>
        private class CGroup
        {
            public IList<CReadWriteParameter> parameters;
            public bool cyclic;
            public volatile bool aborted;
        }

        private CCoreSCS m_core;
        private ISCM m_scm;
        private string m_strScmTypeName;
        private string m_strConnection;
        private string m_strLanguage = "eng";
        private string[] m_strNotificationMethod = new string[0];
        private Dictionary<string, CGroup> m_groups = new Dictionary<string, CGroup>();

        internal CCoreClientConnection(CCoreSCS a_core)
        {
            m_core = a_core;
        }

        /// <summary>
        /// Throws until setScmTypeName has succeeded, and again after close clears m_scm. Members
        /// that must work without an SCM read m_scm directly instead.
        /// </summary>
        private ISCM scm
        {
            get
            {
                if (m_scm == null)
                    throw new InvalidOperationException("No SCM type set.");
                return m_scm;
            }
        }

        /// <summary>
        /// a_strTypeName is an assembly-qualified type name, or the name of an assembly whose
        /// first ISCM class is taken.
        /// </summary>
        public void setScmTypeName(string a_strTypeName)
        {
            // With false, Type.GetType returns null instead of throwing. The assembly fallback
            // then takes the first concrete ISCM type in GetTypes order. Any load failure is
            // swallowed, so it ends in the ArgumentException below.
            Type type = Type.GetType(a_strTypeName, false);
            if (type == null)
            {
                try
                {
                    type = Assembly.Load(a_strTypeName).GetTypes().FirstOrDefault(t => typeof(ISCM).IsAssignableFrom(t) && !t.IsAbstract);
                }
                catch (Exception)
                {
                }
            }
            // The IsAssignableFrom test also rejects a type that Type.GetType found but that is
            // not an ISCM.
            if (type == null || !typeof(ISCM).IsAssignableFrom(type))
                throw new ArgumentException("Unknown SCM type: " + a_strTypeName, "a_strTypeName");

            // The old SCM is closed only after the new type resolves, so a bad name leaves the
            // current SCM in place. close also aborts and clears every group.
            close();
            ISCM newScm = (ISCM)Activator.CreateInstance(type);
            newScm.log = m_core.log;
            newScm.language = m_strLanguage;
            // The connection is passed on only if one has been set; otherwise the new SCM's
            // connection is left untouched.
            if (m_strConnection != null)
                newScm.connection = m_strConnection;
            m_scm = newScm;
            m_strScmTypeName = a_strTypeName;
            m_core.log.addLogLine("CoreSCS", "SCM loaded: " + type.FullName, 0);
        }

        public string scmTypeName
        {
            get { return m_strScmTypeName; }
        }

        public string moduleName
        {
            get { return scm.moduleName; }
        }

        public string connection
        {
            get { return m_strConnection; }
            set
            {
                // The value is stored even with no SCM loaded, so setScmTypeName can pass it on
                // later.
                m_strConnection = value;
                if (m_scm != null)
                    m_scm.connection = value;
            }
        }

        public string language
        {
            get { return m_strLanguage; }
            set
            {
                m_strLanguage = value;
                if (m_scm != null)
                    m_scm.language = value;
            }
        }

        public void setCommunicationParameters(SortedList<string, string> a_communicationParameters)
        {
            // Parameters go to the SCM one at a time in the SortedList's key order. If the SCM
            // throws, the loop stops and the earlier parameters stay applied.
            foreach (KeyValuePair<string, string> parameter in a_communicationParameters)
                scm.setCommunicationParameter(parameter.Key, parameter.Value);
        }

        public string getCommunicationParameter(string a_strParameterName)
        {
            return scm.getCommunicationParameter(a_strParameterName);
        }

        public IList<string> getCommunicationParameterNames()
        {
            return scm.getCommunicationParameterNames();
        }

        public IList<string> getPossibleConnections()
        {
            return scm.getPossibleConnections();
        }

        public void connectToDevice()
        {
            scm.connectToDevice();
        }

        public void disconnectFromDevice()
        {
            scm.disconnectFromDevice();
        }

        public bool isDeviceConnected
        {
            // Reports false rather than throwing when no SCM is loaded.
            get { return m_scm != null && m_scm.isDeviceConnected(); }
        }

        public TServerProperties getServerProperties()
        {
            TServerProperties properties = new TServerProperties();
            properties.strComputerName = Environment.MachineName;
            properties.strUserName = Environment.UserName;
            properties.strServer = "SCS2";
            return properties;
        }

        public int requestAdditionalService(string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams)
        {
            throw new NotSupportedException();
        }

        public void releaseAdditonalService(int a_nHandle)
        {
            throw new NotSupportedException();
        }

        #region notification and monitoring functions

        public string[] getNotificationMethod()
        {
            return m_strNotificationMethod;
        }

        public void setNotificationMethod(string[] a_strParams)
        {
            // null is stored as an empty array, so getNotificationMethod never returns null and
            // testNotification can join the entries.
            m_strNotificationMethod = a_strParams ?? new string[0];
        }

        /// <summary>The notification channel is the server log.</summary>
        public void testNotification()
        {
            m_core.log.addLogLine("CoreSCS", "Test notification: " + string.Join(";", m_strNotificationMethod), 0);
        }

        public IList<TOnlineMonitoringFunctionDesc> getMonitorFunctions()
        {
            return m_core.getMonitorFunctions().Select(f => f.onlineMonitorFunctionDesc).ToList();
        }

        public void registerMonitorFunction(ref TOnlineMonitoringFunctionDesc a_monitorFunctionDesc)
        {
            // this is passed so the core can tie the function to this session.
            m_core.registerMonitorFunction(ref a_monitorFunctionDesc, this);
        }

        public void unregisterMonitorFunction(Guid a_functionDescGuid)
        {
            m_core.unregisterMonitorFunction(a_functionDescGuid);
        }

        #endregion

        #region groups

        private CGroup startGroup(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            // Each parameter's timeStamp is reset to 0 because getAsyncGroupState counts a
            // parameter as done once its stamp is non-zero. A group of the same name is replaced,
            // and the old one is marked aborted, so its own progress delegate cancels its
            // still-running SCM work.
            CGroup group = new CGroup { parameters = a_Parameters };
            foreach (CReadWriteParameter parameter in a_Parameters)
                parameter.timeStamp = 0;
            lock (m_groups)
            {
                CGroup old;
                if (m_groups.TryGetValue(a_strGroupName, out old))
                    old.aborted = true;
                m_groups[a_strGroupName] = group;
            }
            return group;
        }

        private ProgressDelegate progress(CGroup a_group)
        {
            // The delegate captures this group object, not its name, so replacing the group
            // cancels only the old work and not the newer one.
            return (sender, e) => { if (a_group.aborted) e.cancel = true; };
        }

        public void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            CGroup group = startGroup(a_strGroupName, a_Parameters);
            scm.readParametersFromDeviceAsync(a_strGroupName, a_Parameters, progress(group));
        }

        public void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            CGroup group = startGroup(a_strGroupName, a_Parameters);
            scm.writeParametersToDeviceAsync(a_strGroupName, a_Parameters, progress(group));
        }

        public void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters)
        {
            // Registration returns at once. The parameters are read through the merged cyclic
            // list, not through an async call.
            startGroup(a_strGroupName, a_Parameters).cyclic = true;
            updateCyclicList();
        }

        /// <summary>The SCM reads one cyclic list: the parameters of all cyclic groups.</summary>
        private void updateCyclicList()
        {
            // The list is built under the lock but handed to the SCM after the lock is released,
            // so the SCM call never runs while m_groups is held.
            List<CReadWriteParameter> cyclicList = new List<CReadWriteParameter>();
            lock (m_groups)
            {
                foreach (CGroup group in m_groups.Values)
                    if (group.cyclic && !group.aborted)
                        cyclicList.AddRange(group.parameters);
            }
            if (m_scm != null)
                m_scm.readParametersCyclic(cyclicList);
        }

        public void abortAsyncGroupAction(string a_strGroupName)
        {
            CGroup group;
            lock (m_groups)
            {
                if (!m_groups.TryGetValue(a_strGroupName, out group))
                    return;
                group.aborted = true;
            }
            // Only a cyclic group needs the merged list rebuilt. An async group stops when its
            // progress delegate next sees the flag, and the group stays in m_groups until it is
            // cleared.
            if (group.cyclic)
                updateCyclicList();
        }

        public void clearGroup(string a_strGroupName)
        {
            // Aborting first takes a cyclic group out of the SCM's list. Removal alone would leave
            // its parameters in the SCM's cyclic list until the next rebuild.
            abortAsyncGroupAction(a_strGroupName);
            lock (m_groups)
                m_groups.Remove(a_strGroupName);
        }

        public void clearAllGroups()
        {
            List<string> names;
            // The names are copied because clearGroup takes the lock itself and changes the
            // dictionary while the loop runs.
            lock (m_groups)
                names = m_groups.Keys.ToList();
            foreach (string name in names)
                clearGroup(name);
        }

        public IList<CReadWriteParameter> getGroupMembers(string a_strGroupName)
        {
            lock (m_groups)
            {
                if (!m_groups.ContainsKey(a_strGroupName))
                    throw new ArgumentException("There is no group:" + a_strGroupName, "a_strGroupName");
                // Returns the caller's own list, the one the SCM writes into, not a copy.
                return m_groups[a_strGroupName].parameters;
            }
        }

        /// <summary>Progress is the share of parameters with a time stamp; the error is the one they share.</summary>
        public void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress)
        {
            IList<CReadWriteParameter> parameters = getGroupMembers(a_strGroupName);
            a_Error = RWParameterErrorEnum.SUCCESS;
            int nDone = 0;
            foreach (CReadWriteParameter parameter in parameters)
            {
                // A time stamp of 0 means the SCM has not yet finished with that parameter since
                // startGroup reset it.
                if (parameter.timeStamp == 0)
                    continue;
                nDone++;
                if (parameter.errorEnum != RWParameterErrorEnum.SUCCESS)
                    a_Error = (a_Error == RWParameterErrorEnum.SUCCESS || a_Error == parameter.errorEnum) ? parameter.errorEnum : RWParameterErrorEnum.ERROR_UNKNOWN;
            }
            // An integer percentage rounded down: 2 of 3 done gives 66. An empty group counts as
            // 100.
            a_nProgress = (byte)(parameters.Count == 0 ? 100 : nDone * 100 / parameters.Count);
        }

        #endregion

        /// <summary>Stops the groups and releases the SCM and its device.</summary>
        internal void close()
        {
            // m_scm is cleared first, so the scm property throws from here on. Groups are marked
            // aborted so their progress delegates cancel any running work.
            ISCM scm = m_scm;
            m_scm = null;
            lock (m_groups)
            {
                foreach (CGroup group in m_groups.Values)
                    group.aborted = true;
                m_groups.Clear();
            }
            if (scm == null)
                return;
            // The released SCM is given an empty cyclic list to stop cyclic reading. It is then
            // disposed only if it implements IDisposable.
            scm.readParametersCyclic(new List<CReadWriteParameter>());
            IDisposable disposable = scm as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }
    }
}
