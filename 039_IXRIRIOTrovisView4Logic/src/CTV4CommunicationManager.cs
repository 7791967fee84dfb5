/*
 * Queues device and server communication work onto one CTV4CommunicationThread and drives the
 * multi-step sequences built from those queued commands. Callers go through doCommunication, which
 * unpacks positional arguments and creates a command object. Each command stores its arguments in
 * the same positional layout, so the done handler and redoLastCommunication can replay it. Going
 * online, going offline, waiting for a device reconnect and showing the connection or addressing
 * dialog are small state machines. Their step fields advance each time the completion of the
 * previous command re-enters doCommunication. Online mode also keeps a list of watched
 * directories, a one-shot cycle timer and a delayed reactivation time, and events are marshalled
 * through the application control manager's invoke object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using IXRIRIO.CommunicationUtils;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    public class CTV4CommunicationManager
    {
        /// <summary>
        /// Set once in the constructor; its invokeObject is used to raise events on the thread that
        /// owns it.
        /// </summary>
        internal CTV4ApplicationControlManager applicationControlManager { get; private set; }

        /// <summary>
        /// Created in the constructor. The three public events below store their handlers on this
        /// object, so the thread object raises them, not this class.
        /// </summary>
        internal CTV4CommunicationThread communicationThread { get; private set; }

        #region events
        public delegate void communicationCommandDoneEventHandler(object a_sender, CCommandDoneEventArgs a_args);
        public delegate void progressEventHandler(object a_sender, CProgressEventArgs a_args);
        public delegate void ConvertVersionEventHandler(object a_Sender, CConverVersionEventArgs a_args);
        /// <summary>
        /// Parameterless delegate that onlineTimerTick uses to marshal fireEvents through the
        /// invoke object.
        /// </summary>
        private delegate void methodInvoker();

        /// <summary>
        /// Handlers are added to and removed from the communication thread's own event, so
        /// subscribing here is the same as subscribing there.
        /// </summary>
        public event progressEventHandler progressChangedEvent
        {
            add { communicationThread.progressChangedEvent += value; }
            remove { communicationThread.progressChangedEvent -= value; }
        }
        public event communicationCommandDoneEventHandler communicationCommandDoneEvent
        {
            add { communicationThread.communicationCommandDoneEvent += value; }
            remove { communicationThread.communicationCommandDoneEvent -= value; }
        }
        public event EventHandler isDeviceConnectionOpenChangedEvent
        {
            add { communicationThread.isDeviceConnectionOpenChangedEvent += value; }
            remove { communicationThread.isDeviceConnectionOpenChangedEvent -= value; }
        }

        public event ConvertVersionEventHandler convertVersionEvent;
        /// <summary>
        /// Raised through invokeObject.invoke. When no handler is attached, nothing is marshalled
        /// at all.
        /// </summary>
        internal void invokeConvertVersionEvent(object a_sender, CConverVersionEventArgs a_args)
        {
            if (convertVersionEvent != null)
                applicationControlManager.invokeObject.invoke(convertVersionEvent, a_sender, a_args);
        }

        public event CancelEventHandler invalidWriteParametersEvent;
        /// <summary>
        /// The CancelEventArgs instance is passed through unchanged, so a handler can set Cancel on
        /// the very object the caller holds.
        /// </summary>
        internal void invokeInvalidWriteParametersEvent(object a_sender, CancelEventArgs a_args)
        {
            if (invalidWriteParametersEvent != null)
                applicationControlManager.invokeObject.invoke(invalidWriteParametersEvent, a_sender, a_args);
        }

        public event CancelEventHandler actionWriteDeviceConfirmedEvent;
        /// <summary>
        /// Same pattern as invalidWriteParametersEvent: marshalled with invoke and skipped entirely
        /// when nobody has subscribed.
        /// </summary>
        internal void invokeActionWriteDeviceConfirmedEvent(object a_sender, CancelEventArgs a_args)
        {
            if (actionWriteDeviceConfirmedEvent != null)
                applicationControlManager.invokeObject.invoke(actionWriteDeviceConfirmedEvent, a_sender, a_args);
        }

        public event EventHandler<CCommunicationCommandStartEventArgs> communicationCommandStartEvent;
        /// <summary>
        /// Without subscribers the method returns at once. With subscribers, the calling thread
        /// blocks on signalReady, which has no timeout, so a handler that never signals it holds
        /// this thread indefinitely.
        /// </summary>
        internal void invokeCommunicationCommandStartEvent(object a_sender, CCommunicationCommandStartEventArgs a_args)
        {
            if (communicationCommandStartEvent != null)
            {
                // to avoid a dead lock (A locks, processes this event, waits for B; B holds the applicationControManager.invokeMlock
                //  and does a synchronous cross-thread call and waits for A -> dead lock), this must be done asynchronously!
                applicationControlManager.invokeObject.beginInvoke(communicationCommandStartEvent, a_sender, a_args);
                // but for other reasons (e.g. to avoid an external locking the COM port currently used), the communication must be paused
                //  until the external is is done (from this thread);
                a_args.signalReady.WaitOne();
            }
        }
        #endregion events

        /// <summary>
        /// Read once, at construction, from the provider setting in milliseconds. restartOnlineMode
        /// adds it to DateTime.Now to get the reactivation time.
        /// </summary>
        private readonly TimeSpan REACTIVATE_ONLINE_DELAY = TimeSpan.FromMilliseconds(CTV4ApplicationControlManager.provider.onlineReactivationTime);
        /// <summary>
        /// DateTime.MinValue means no reactivation is pending. Any other value is the moment after
        /// which onlineTimerTick restarts the online mode that restartOnlineMode stopped.
        /// </summary>
        private DateTime m_ReactivateOnlineTime = DateTime.MinValue;
        /// <summary>
        /// Guards m_ReactivateOnlineTime together with the start and stop steps that read or reset
        /// it in goOnline, goOffline, restartOnlineMode, onlineCycleTimer and onlineTimerTick.
        /// </summary>
        private object m_ReactivateOnlineTimeLockObject = new object();

        /// <summary>
        /// Set true only in the second step of goOnline and false only in the first step of
        /// goOffline. The reconnect sequence leaves it true.
        /// </summary>
        private bool m_bOnline;
        /// <summary>
        /// True once the reconnect sequence has passed its connect step; while it is set,
        /// onlineTimerTick polls isDeviceConnected.
        /// </summary>
        private bool m_bOnlineWaitForDeviceReconnect;
        /// <summary>
        /// At most one parameter node waits for an online write. writeParameterNodeInOnlineMode
        /// throws if this is already set, and onlineWrite clears it when it queues the write.
        /// </summary>
        private IBaseTreeNode m_onlineWriteNode;

        /// <summary>
        /// The thread must exist before the done and problem handlers are attached to it. The cycle
        /// timer is created with infinite due time and period, so it does not fire until
        /// startOnlineMode arms it. The online directory list is already filled by its field
        /// initializer when its CollectionChanged handler is attached here.
        /// </summary>
        public CTV4CommunicationManager(CTV4ApplicationControlManager a_applicationControlManager)
        {
            applicationControlManager = a_applicationControlManager;
            communicationThread = new CTV4CommunicationThread(this);
            communicationThread.communicationCommandDoneEvent += new communicationCommandDoneEventHandler(communicationThread_communicationCommandDoneEvent);
            communicationThread.onlineModeProblemEvent += communicationThread_onlineModeProblemEvent;

            m_onlineCycleTimer = new Timer(onlineCycleTimer, null, Timeout.Infinite, Timeout.Infinite);

            m_OnlineDirectoriesList.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(m_OnlineDirectoriesList_CollectionChanged);
        }

        /// <summary>
        /// actual or problem read/write online command done
        /// </summary>
        private void communicationThread_communicationCommandDoneEvent(object a_sender, CCommandDoneEventArgs a_args)
        {
            // The sender is cast without a check, so every command raising this event must derive
            // from CTV4BaseCommunicationCommand.
            CTV4BaseCommunicationCommand command = (CTV4BaseCommunicationCommand)a_sender;
            // These are the stepped commands: on success the same command and arguments go back to
            // doCommunication, which runs the next step. For example, goOnline first queues a
            // connect tagged goOnline; when that connect finishes here, goOnline runs its second
            // step and starts online mode.
            if ((command.command == TCommunicationCommand.goOnline) ||
                (command.command == TCommunicationCommand.goOffline) ||
                (command.command == TCommunicationCommand.goOfflineAndOnline) ||
                (command.command == TCommunicationCommand.onlineWaitForDeviceReconnect) ||
                (command.command == TCommunicationCommand.onlineWrite) ||
                (command.command == TCommunicationCommand.showConnectionDlg) ||
                (command.command == TCommunicationCommand.showAddressingDlg)
                )
            {
                // On error, an onlineWrite is still re-entered, so onlineWrite finds no pending
                // node and resumes database processing. Every other stepped command takes the
                // cleanup path below.
                if (a_args.resultType != CommunicationResultType.ERROR)
                {
                    doCommunication(command.command, command.commandArgs);
                }
                else
                {
                    // if there was an error in one of the multiple communication steps a complete cleanup is necessary
                    if (command.command == TCommunicationCommand.onlineWrite)
                        doCommunication(command.command, command.commandArgs);
                    else
                    {
                        // Queues a plain disconnect with the failed command's guid, callback and
                        // tag, then resets every step field so the next request of each sequence
                        // starts from its first step. disconnect is not in the stepped list, so
                        // its completion does not re-enter.
                        doCommunication(TCommunicationCommand.disconnect, ((CTV4BaseCommunicationCommand)a_sender).guid, ((CTV4BaseCommunicationCommand)a_sender).callback, ((CTV4BaseCommunicationCommand)a_sender).tag);
                        m_GoOnlineStep = GoOnlineStep.CONNECT_TO_DEVICE;
                        m_OnlineWaitForDeviceStep = OnlineWaitStep.STOP_ONLINE;
                        m_GoOfflineStep = GoOfflineStep.GO_OFFLINE;
                        m_ShowConnectionDlgStep = ShowConnectionDlgStep.CONNECT_TO_SERVER;
                        m_ShowAddressingDlgStep = ShowAddressingDlgStep.CONNECT_TO_SERVER;
                    }
                }
            }
            // Independent of the command type: any completed command can request a refresh of the
            // application's events.
            if (a_args.isRefreshRequired)
                CTV4ApplicationControlManager.applicationControlManager.fireEvents();
        }

        /// <summary>
        /// A communication error or a missing device ends online mode. A closed connection starts
        /// the reconnect sequence, but only while that sequence is at STOP_ONLINE, so a closure
        /// reported while the sequence is already running does not start it a second time.
        /// </summary>
        private void communicationThread_onlineModeProblemEvent(object a_sender, COnlineProblemEventArgs a_args)
        {
            if ((a_args.onlineModeProblem == COnlineProblemEventArgs.OnlineModeProblemType.deviceCommError) ||
                (a_args.onlineModeProblem == COnlineProblemEventArgs.OnlineModeProblemType.deviceNotFound))
            {
                doCommunication(TCommunicationCommand.goOffline);
            }
            if ((a_args.onlineModeProblem == COnlineProblemEventArgs.OnlineModeProblemType.deviceConnectionClosed)
                && (m_OnlineWaitForDeviceStep == OnlineWaitStep.STOP_ONLINE))
            {
                doCommunication(TCommunicationCommand.onlineWaitForDeviceReconnect);
            }
        }

        /// <summary>
        /// Slot 0 of the online list follows the current directory. When it differs while online,
        /// slot 0 is cleared. The assignment raises CollectionChanged, which calls
        /// restartOnlineMode, and startOnlineMode later fills slot 0 with the new current
        /// directory. While slot 0 is null, onlineCycleTimer does nothing.
        /// </summary>
        internal void currentDirectoryChanged()
        {
            if (m_bOnline && !m_bOnlineWaitForDeviceReconnect)
            {
                if (applicationControlManager.currentDirectory != m_OnlineDirectoriesList[0])
                    m_OnlineDirectoriesList[0] = null;
            }
        }

        #region communication properties
        /// <summary>
        /// Reports this manager's own online flag, not a state of the communication thread.
        /// </summary>
        public bool isOnlineMode
        {
            get { return m_bOnline; }
        }
        public bool isServerConnected
        {
            get { return communicationThread.isServerConnected; }
        }
        public bool isDeviceConnectionOpen
        {
            get { return communicationThread.isDeviceConnectionOpen; }
        }
        public bool isDeviceConnected
        {
            get { return communicationThread.isDeviceConnected; }
        }

        public string serverName
        {
            get { return communicationThread.serverName; }
        }
        /// <summary>
        /// Only sets a flag on the communication thread; how and when the thread reacts is decided
        /// there.
        /// </summary>
        public void stopCommunication()
        {
            communicationThread.stopCommunication = true;
        }
        public string serverDialogName
        {
            get { return communicationThread.serverDialogName; }
        }
        public string connectionDialogName
        {
            get { return communicationThread.connectionDialogName; }
        }

        public bool hasConnectionDialog { get { return communicationThread.hasConnectionDialog; } }
        public bool hasAddressingDialog { get { return communicationThread.hasAddressingDialog; } }

        public string addressingDialogName
        {
            get { return communicationThread.addressingDialogName; }
        }
        /// <summary>
        /// Both read and write map to the thread's scs2InfoPath.
        /// </summary>
        public string scs2RegistryPath
        {
            get { return communicationThread.scs2InfoPath; }
            set { communicationThread.scs2InfoPath = value; }
        }
        #endregion communication properties

        /// <summary>
        /// Starts the communication thread that processes the queued commands.
        /// </summary>
        public void startupCommunication()
        {
            communicationThread.startThread();
        }
        /// <summary>
        /// Requests the stop first and then blocks in waitForTerminate, so the call returns only
        /// after that wait has ended.
        /// </summary>
        public void shutDownCommunication()
        {
            communicationThread.stopThread();
            communicationThread.waitForTerminate(true);
        }

        /// <summary>
        /// Each step field below holds the step that the next call of its sequence will run. The
        /// error path of the done handler resets all of them to their first value.
        /// </summary>
        enum OnlineWaitStep { STOP_ONLINE, DISCONNECT, CONNECT, WAIT_FOR_DEVICE }
        OnlineWaitStep m_OnlineWaitForDeviceStep = OnlineWaitStep.STOP_ONLINE;
        enum GoOnlineStep { CONNECT_TO_DEVICE, GO_ONLINE }
        GoOnlineStep m_GoOnlineStep = GoOnlineStep.CONNECT_TO_DEVICE;
        enum GoOfflineStep { GO_OFFLINE, DISCONNECT_FROM_DEVICE, GO_ONLINE_AGAIN }
        GoOfflineStep m_GoOfflineStep = GoOfflineStep.GO_OFFLINE;
        enum ShowConnectionDlgStep { CONNECT_TO_SERVER, SHOW_DIALOG }
        ShowConnectionDlgStep m_ShowConnectionDlgStep = ShowConnectionDlgStep.CONNECT_TO_SERVER;
        enum ShowAddressingDlgStep { CONNECT_TO_SERVER, SHOW_DIALOG }
        ShowAddressingDlgStep m_ShowAddressingDlgStep = ShowAddressingDlgStep.CONNECT_TO_SERVER;

        /// <summary>
        /// Maps a command to its worker method by casting positional arguments. The layouts match
        /// the commandArgs arrays the workers store, so a stored command can be replayed unchanged;
        /// for readTreeNodes, index 4 is the ignore-exceptions flag and index 5 the callback. A
        /// wrong argument count or type fails with an index or invalid-cast exception.
        /// </summary>
        internal void doCommunication(TCommunicationCommand a_CommunicationCommand, params object[] a_arguments)
        {
            switch (a_CommunicationCommand)
            {
                case TCommunicationCommand.readDevice:
                    readFromDevice((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
                    break;
                case TCommunicationCommand.readSelectedListViewNodes:
                    readListView((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
                    break;
                case TCommunicationCommand.readTreeNodes:
                    readTreeNodes((IList<IBaseTreeNode>)a_arguments[0], (Boolean)a_arguments[1], (Boolean)a_arguments[2], (Boolean)a_arguments[3], (asyncCommunicationDelegate)a_arguments[5], (Boolean)a_arguments[4],
                        TCommunicationCommand.readTreeNodes, a_arguments[6]);
                    break;
                case TCommunicationCommand.readCurrentDirectory:
                    readCurrentDirectory((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
                    break;
                case TCommunicationCommand.writeDevice:
                    writeToDevice((asyncCommunicationDelegate)a_arguments[0], a_arguments[1], (bool)a_arguments[2]);
                    break;
                case TCommunicationCommand.writeSelectedListViewNodes:
                    writeListView((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
                    break;
                case TCommunicationCommand.writeTreeNodes:
                    writeTreeNodes((IList<IBaseTreeNode>)a_arguments[0], (bool)a_arguments[1], (Boolean)a_arguments[2], (Boolean)a_arguments[3], (asyncCommunicationDelegate)a_arguments[5], (bool)a_arguments[4],
                        TCommunicationCommand.writeTreeNodes, (bool)a_arguments[6], a_arguments[7]);
                    break;
                case TCommunicationCommand.writeCurrentDirectory:
                    writeCurrentDirectory((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
                    break;
                case TCommunicationCommand.connect:
                    // Three layouts are accepted. {guid} checks version and status with no
                    // callback. {guid, callback, tag} also checks. {guid, callback, check flag,
                    // tag} is the layout that connect stores, so replays use it. Any other count
                    // throws ArgumentException.
                    if (a_arguments.Length == 1)
                    {
                        connect(true, (Guid)a_arguments[0], null, TCommunicationCommand.connect, false, null);
                    }
                    else if (a_arguments.Length == 3)
                    {
                        connect(true, (Guid)a_arguments[0], (asyncCommunicationDelegate)a_arguments[1], TCommunicationCommand.connect, false, a_arguments[2]);
                    }
                    else if (a_arguments.Length == 4)
                    {
                        connect((bool)a_arguments[2], (Guid)a_arguments[0], (asyncCommunicationDelegate)a_arguments[1], TCommunicationCommand.connect, false, a_arguments[3]);
                    }
                    else
                        throw new ArgumentException();
                    break;
                case TCommunicationCommand.disconnect:
                    // Arguments are {guid, callback, tag}, the order the done handler's cleanup
                    // passes them in.
                    disconnect((Guid)a_arguments[0], (asyncCommunicationDelegate)a_arguments[1], TCommunicationCommand.disconnect, false, a_arguments[2]);
                    break;
                case TCommunicationCommand.goOnline:
                    // Stepped command: any arguments are ignored, and the state comes from
                    // m_GoOnlineStep.
                    goOnline();
                    break;
                case TCommunicationCommand.goOffline:
                    // do not wait for disconnect handler as this state gets also called from communication thread
                    goOffline(TCommunicationCommand.goOffline);
                    break;
                case TCommunicationCommand.goOfflineAndOnline:
                    // do not wait for disconnect handler as this state gets also called from communication thread
                    goOffline(TCommunicationCommand.goOfflineAndOnline);
                    break;
                case TCommunicationCommand.onlineWaitForDeviceReconnect:
                    onlineWaitForDeviceReconnect();
                    break;
                case TCommunicationCommand.onlineWrite:
                    onlineWrite();
                    break;
                case TCommunicationCommand.executeDelegate:
                    // Index 0 is the delegate and index 1 its argument array.
                    executeDelegate((Delegate)a_arguments[0], (object[])a_arguments[1]);
                    break;
                case TCommunicationCommand.showConnectionDlg:
                    showConnectionDlg((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
                    break;
                case TCommunicationCommand.showServerDlg:
                    showServerDlg((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
                    break;
                case TCommunicationCommand.showAddressingDlg:
                    showAddressingDlg((asyncCommunicationDelegate)a_arguments[0], a_arguments[1]);
                    break;
                // Reached for any command without a case of its own, such as
                // refreshCurrentDirectory; none is accepted and does nothing.
                default:
                    throw new Exception("Unknown communicationCommand!");
                case TCommunicationCommand.none:
                    break;
            }
        }

        /// <summary>
        /// Replays a stored command depending on which node sets the caller reports as converted.
        /// Device reads and writes, connect and goOnline are replayed unconditionally, with the
        /// goOnline sequence reset so that it connects first. Directory, selection and tree-node
        /// commands are replayed only when their matching flag is true.
        /// </summary>
        internal void redoLastCommunication(CTV4BaseCommunicationCommand a_command,
            bool a_bCurrentDirectoryConverted, bool a_bSelectedTreeNodesConverted, bool a_bCurrentCommTreeNodesConverted)
        {
            switch (a_command.command)
            {
                case TCommunicationCommand.readDevice:
                case TCommunicationCommand.writeDevice:
                case TCommunicationCommand.connect:
                case TCommunicationCommand.goOnline:
                    m_GoOnlineStep = GoOnlineStep.CONNECT_TO_DEVICE;
                    doCommunication(a_command.command, a_command.commandArgs);
                    break;
                case TCommunicationCommand.readCurrentDirectory:
                case TCommunicationCommand.writeCurrentDirectory:
                    if (a_bCurrentDirectoryConverted)
                        doCommunication(a_command.command, a_command.commandArgs);
                    break;
                case TCommunicationCommand.readSelectedListViewNodes:
                case TCommunicationCommand.writeSelectedListViewNodes:
                    if (a_bSelectedTreeNodesConverted)
                        doCommunication(a_command.command, a_command.commandArgs);
                    break;
                case TCommunicationCommand.readTreeNodes:
                case TCommunicationCommand.writeTreeNodes:
                    if (a_bCurrentCommTreeNodesConverted)
                    {
                        // The stored node list is replaced by a copy of
                        // currentCommunicationTreeNodes. The copy matters: readTreeNodes and
                        // writeTreeNodes clear that list and then AddRange their argument, so
                        // passing the list itself would leave it empty.
                        a_command.commandArgs[0] = CTV4ApplicationControlManager.applicationControlManager.currentCommunicationTreeNodes.ToArray();
                        doCommunication(a_command.command, a_command.commandArgs);
                    }
                    break;
                case TCommunicationCommand.refreshCurrentDirectory:
                case TCommunicationCommand.disconnect:
                default:
                    // do nothing
                    break;
            }
        }

        #region doCommunication
        /// <summary>
        /// Reads the whole device by queuing the root node of the current tree table. The stored
        /// arguments {callback, tag} fit the readDevice layout of doCommunication.
        /// </summary>
        private void readFromDevice(asyncCommunicationDelegate a_callback, object a_tag)
        {
            IList<IBaseTreeNode> tmpCommunicationNode = new List<IBaseTreeNode>();
            tmpCommunicationNode.Add(applicationControlManager.database.currentTreeTable.rootNode);
            communicationThread.addNewCommunicationCommand(new CTV4ReadCommunicationCommand(a_callback, tmpCommunicationNode, TCommunicationCommand.readDevice, new object[] { a_callback, a_tag }, true, a_tag));
        }
        /// <summary>
        /// Like readFromDevice, but the confirm flag is stored at index 2 so that a replay keeps
        /// it.
        /// </summary>
        private void writeToDevice(asyncCommunicationDelegate a_callback, object a_tag, bool a_bAlwaysConfirmCompleteWrite)
        {
            IList<IBaseTreeNode> tmpCommunicationNode = new List<IBaseTreeNode>();
            tmpCommunicationNode.Add(applicationControlManager.database.currentTreeTable.rootNode);
            communicationThread.addNewCommunicationCommand(new CTV4WriteCommunicationCommand(a_callback, tmpCommunicationNode, TCommunicationCommand.writeDevice, new object[] { a_callback, a_tag, a_bAlwaysConfirmCompleteWrite }, true, true, a_bAlwaysConfirmCompleteWrite, a_tag));
        }
        /// <summary>
        /// With no current directory nothing is queued, so the callback is not called for this
        /// request.
        /// </summary>
        private void readCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag)
        {
            if (applicationControlManager.currentDirectory == null)
                return;
            List<IBaseTreeNode> tmpCommunicationNode = new List<IBaseTreeNode>();
            IBaseTreeNode treeNode = CTV4ApplicationControlManager.applicationControlManager.currentDirectory;
            tmpCommunicationNode.Add(treeNode);
            communicationThread.addNewCommunicationCommand(new CTV4ReadCommunicationCommand(a_callback, tmpCommunicationNode, TCommunicationCommand.readCurrentDirectory, new object[] { a_callback, a_tag }, true, a_tag));
        }
        private void writeCurrentDirectory(asyncCommunicationDelegate a_callback, object a_tag)
        {
            if (applicationControlManager.currentDirectory == null)
                return;
            List<IBaseTreeNode> tmpCommunicationNode = new List<IBaseTreeNode>();
            IBaseTreeNode treeNode = CTV4ApplicationControlManager.applicationControlManager.currentDirectory;
            tmpCommunicationNode.Add(treeNode);
            // Unlike writeToDevice, the argument in the position where writeToDevice passes its
            // confirm flag is fixed to true here.
            communicationThread.addNewCommunicationCommand(new CTV4WriteCommunicationCommand(a_callback, tmpCommunicationNode, TCommunicationCommand.writeCurrentDirectory, new object[] { a_callback, a_tag }, true, true, true, a_tag));
        }
        /// <summary>
        /// Returns without queuing when nothing is selected, so the callback is not invoked.
        /// </summary>
        private void readListView(asyncCommunicationDelegate a_callback, object a_tag)
        {
            if (applicationControlManager.currentSelectedTreeNodes.Count == 0)
                return;
            communicationThread.addNewCommunicationCommand(
                new CTV4ReadCommunicationCommand(
                a_callback,
                CTV4ApplicationControlManager.applicationControlManager.currentSelectedTreeNodes,
                TCommunicationCommand.readSelectedListViewNodes,
                new object[] { a_callback, a_tag }, true, a_tag));
        }
        /// <summary>
        /// Same empty-selection rule as readListView. As in writeCurrentDirectory, the flag in the
        /// confirm position is true.
        /// </summary>
        private void writeListView(asyncCommunicationDelegate a_callback, object a_tag)
        {
            if (applicationControlManager.currentSelectedTreeNodes.Count == 0)
                return;
            communicationThread.addNewCommunicationCommand(
                new CTV4WriteCommunicationCommand(
                a_callback,
                CTV4ApplicationControlManager.applicationControlManager.currentSelectedTreeNodes,
                TCommunicationCommand.writeSelectedListViewNodes,
                new object[] { a_callback, a_tag }, true, true, true, a_tag));
        }

        /// <summary>
        /// Records the requested nodes as the current communication nodes before queuing;
        /// redoLastCommunication later copies them back into the arguments. The stored arguments
        /// follow doCommunication's readTreeNodes layout, with the ignore flag before the callback.
        /// </summary>
        private void readTreeNodes(IList<IBaseTreeNode> a_treeNodes, Boolean a_bIncludeChildren, Boolean a_bShowProgress, Boolean a_bCheckStatus, asyncCommunicationDelegate a_callback, Boolean a_bIgnoreCommExceptions,
            TCommunicationCommand a_command, object a_tag)
        {
            CTV4ApplicationControlManager.applicationControlManager.currentCommunicationTreeNodes.Clear();
            CTV4ApplicationControlManager.applicationControlManager.currentCommunicationTreeNodes.AddRange(a_treeNodes);

            communicationThread.addNewCommunicationCommand(
                new CTV4ReadCommunicationCommand(
                a_treeNodes, a_bCheckStatus, a_bIncludeChildren, a_bIgnoreCommExceptions, a_callback, a_bShowProgress,
                a_command,
                new object[] { a_treeNodes, a_bIncludeChildren, a_bShowProgress, a_bCheckStatus, a_bIgnoreCommExceptions, a_callback, a_tag }, true, a_tag));
        }

        /// <summary>
        /// Same as readTreeNodes, with the invalid-values check stored at index 6 and the tag at
        /// index 7.
        /// </summary>
        private void writeTreeNodes(IList<IBaseTreeNode> a_treeNodes, Boolean a_bIncludeChildren, Boolean a_bShowProgress, Boolean a_bCheckStatus, asyncCommunicationDelegate a_callback, Boolean a_bIgnoreCommExceptions,
            TCommunicationCommand a_command, Boolean a_bCheckInvalidValues, object a_tag)
        {
            CTV4ApplicationControlManager.applicationControlManager.currentCommunicationTreeNodes.Clear();
            CTV4ApplicationControlManager.applicationControlManager.currentCommunicationTreeNodes.AddRange(a_treeNodes);

            communicationThread.addNewCommunicationCommand(new CTV4WriteCommunicationCommand(
                a_treeNodes, a_bCheckStatus, a_bIncludeChildren, a_callback, a_bShowProgress, a_bIgnoreCommExceptions, a_command,
                new object[] { a_treeNodes, a_bIncludeChildren, a_bShowProgress, a_bCheckStatus, a_bIgnoreCommExceptions, a_callback, a_bCheckInvalidValues, a_tag }, true, a_bCheckInvalidValues, a_tag));
        }
        /// <summary>
        /// The command stores {guid, callback, check flag, tag}, the four-argument connect layout.
        /// The last parameter decides whether the command is put at the top of the queue.
        /// </summary>
        private void connect(Boolean a_bCheckVersionAndStatusParams, Guid a_guid, asyncCommunicationDelegate a_callback, TCommunicationCommand a_command, Boolean a_bInsertAtTopOfQueue, object a_tag)
        {
            communicationThread.addNewCommunicationCommand(new CTV4ConnectToDeviceCommunicationCommand(a_bCheckVersionAndStatusParams, a_guid, a_callback, a_command, new object[] { a_guid, a_callback, a_bCheckVersionAndStatusParams, a_tag }, true, a_tag), a_bInsertAtTopOfQueue);
        }
        /// <summary>
        /// Stores {guid, callback, tag}, matching the disconnect layout of doCommunication.
        /// </summary>
        private void disconnect(Guid a_guid, asyncCommunicationDelegate a_callback, TCommunicationCommand a_command, Boolean a_bInsertAtTopOfQueue, object a_tag)
        {
            communicationThread.addNewCommunicationCommand(new CTV4DisconnectFromDeviceCommunicationCommand(a_guid, a_callback, a_command, new object[] { a_guid, a_callback, a_tag }, true, a_tag), a_bInsertAtTopOfQueue);
        }
        /// <summary>
        /// Two steps. The first call advances the step to GO_ONLINE, clears the reconnect flag and
        /// queues a connect with m_onlineModeConnectGuid tagged goOnline. When that connect
        /// completes, the done handler calls again: the step is reset, online mode starts at the
        /// top of the queue, m_bOnline becomes true and listeners are notified. When already online
        /// the call returns at once, which is also what happens when the start command, itself
        /// tagged goOnline, completes after m_bOnline was set.
        /// </summary>
        private void goOnline()
        {
            if (m_bOnline)
                return;
            if (m_GoOnlineStep == GoOnlineStep.CONNECT_TO_DEVICE)
            {
                m_bOnlineWaitForDeviceReconnect = false;
                m_GoOnlineStep++;
                connect(true, m_onlineModeConnectGuid, null, TCommunicationCommand.goOnline, false, null);
            }
            else
            {
                m_GoOnlineStep = GoOnlineStep.CONNECT_TO_DEVICE;
                lock (m_ReactivateOnlineTimeLockObject)
                {
                    startOnlineMode(true);
                    // Cleared here so that no reactivation left pending from an earlier stop makes
                    // onlineTimerTick start online mode a second time.
                    m_ReactivateOnlineTime = DateTime.MinValue;
                }
                m_bOnline = true;
                CTV4ApplicationControlManager.applicationControlManager.onIsOnlineChanged();
            }
        }
        /// <summary>
        /// Three steps, all under the lock. GO_OFFLINE queues a stop tagged with a_command, clears
        /// both flags and notifies listeners. The stop's completion re-enters at
        /// DISCONNECT_FROM_DEVICE, which queues a top-of-queue disconnect of the online connection.
        /// That completion re-enters at GO_ONLINE_AGAIN, which resets the step and, for
        /// goOfflineAndOnline only, starts the goOnline sequence.
        /// </summary>
        private void goOffline(TCommunicationCommand a_command)
        {
            lock (m_ReactivateOnlineTimeLockObject)
            {
                if (m_GoOfflineStep == GoOfflineStep.GO_OFFLINE)
                {
                    m_ReactivateOnlineTime = DateTime.MinValue;
                    m_GoOfflineStep++;
                    stopOnlineMode(a_command);
                    m_bOnline = false;
                    m_bOnlineWaitForDeviceReconnect = false;
                    CTV4ApplicationControlManager.applicationControlManager.onIsOnlineChanged();
                }
                else if (m_GoOfflineStep == GoOfflineStep.DISCONNECT_FROM_DEVICE)
                {
                    m_GoOfflineStep++;
                    disconnect(m_onlineModeConnectGuid, null, a_command, true, null);
                }
                else if (m_GoOfflineStep == GoOfflineStep.GO_ONLINE_AGAIN)
                {
                    m_GoOfflineStep = GoOfflineStep.GO_OFFLINE;
                    if (a_command == TCommunicationCommand.goOfflineAndOnline)
                        doCommunication(TCommunicationCommand.goOnline);
                }
            }
        }
        /// <summary>
        /// Four steps, each run when the previous command's completion re-enters through the done
        /// handler: stop online mode, disconnect, reconnect without version and status checks, then
        /// set the wait flag and reset. m_bOnline stays true, so onlineTimerTick keeps polling and
        /// restarts through goOfflineAndOnline once the device is connected again.
        /// </summary>
        private void onlineWaitForDeviceReconnect()
        {
            switch (m_OnlineWaitForDeviceStep)
            {
                case OnlineWaitStep.STOP_ONLINE:
                    stopOnlineMode(TCommunicationCommand.onlineWaitForDeviceReconnect);
                    m_OnlineWaitForDeviceStep++;
                    break;
                case OnlineWaitStep.DISCONNECT:
                    disconnect(m_onlineModeConnectGuid, null, TCommunicationCommand.onlineWaitForDeviceReconnect, true, null);
                    m_OnlineWaitForDeviceStep++;
                    break;
                case OnlineWaitStep.CONNECT:
                    connect(false, m_onlineModeConnectGuid, null, TCommunicationCommand.onlineWaitForDeviceReconnect, true, null);
                    m_OnlineWaitForDeviceStep++;
                    break;
                case OnlineWaitStep.WAIT_FOR_DEVICE:
                    m_bOnlineWaitForDeviceReconnect = true;
                    m_OnlineWaitForDeviceStep = OnlineWaitStep.STOP_ONLINE;
                    break;
                default:
                    throw new Exception("Unknown m_OnlineWaitForDeviceStep value!");
            }
        }

        /// <summary>
        /// Only one node can be pending. A second call before onlineWrite has taken the first
        /// throws InvalidOperationException.
        /// </summary>
        internal void writeParameterNodeInOnlineMode(IBaseTreeNode a_ParameterTreeNode)
        {
            if (m_onlineWriteNode != null)
                throw new InvalidOperationException();

            m_onlineWriteNode = a_ParameterTreeNode;

            doCommunication(TCommunicationCommand.onlineWrite);
        }
        /// <summary>
        /// Runs twice per write. First it queues the write of the pending node. When that write
        /// finishes, the done handler calls it again with no node pending, which resumes the
        /// thread's database processing. The field is cleared before queuing so that the second
        /// call takes the resume branch.
        /// </summary>
        private void onlineWrite()
        {
            if (m_onlineWriteNode != null)
            {
                // The edit-veto handler is detached from the node's parameter before its value is
                // written.
                m_onlineWriteNode.treeItemParameter.beforeParameterValueChangedEvent -= currentEditParameter_beforeParameterValueChangedEvent;
                List<IBaseTreeNode> tmpNodeCollection = new List<IBaseTreeNode>() { m_onlineWriteNode };
                m_onlineWriteNode = null;
                communicationThread.addNewCommunicationCommand(new CTV4WriteCommunicationCommand(tmpNodeCollection, false, false, null, true, false,
                    TCommunicationCommand.onlineWrite, null, false, true, null));
            }
            else
            {
                communicationThread.resumeDatabaseProcessing();
            }
        }

        /// <summary>
        /// The delegate and its arguments are packed into one state array, which
        /// executeDelegateCallback unpacks.
        /// </summary>
        private void executeDelegate(Delegate a_delegate, object[] a_args)
        {
            communicationThread.addNewCommunicationCommand(new CTV4ExecuteDelegateCommand(executeDelegateCallback, new object[] { a_delegate, a_args }, TCommunicationCommand.executeDelegate, null, true));
        }
        /// <summary>
        /// Two steps. If the server is not connected, a server-connect command tagged
        /// showConnectionDlg is queued and the method returns; its completion re-enters with step
        /// SHOW_DIALOG. If the server is already connected, the same call falls through to the
        /// unnamed block and queues the dialog directly. Either way, the step is reset after the
        /// dialog command is queued.
        /// </summary>
        private void showConnectionDlg(asyncCommunicationDelegate a_callback, object a_tag)
        {
            if (m_ShowConnectionDlgStep == ShowConnectionDlgStep.CONNECT_TO_SERVER)
            {
                m_ShowConnectionDlgStep = ShowConnectionDlgStep.SHOW_DIALOG;
                if (!communicationThread.isServerConnected)
                {
                    CTV4ConnectToServerCommunicationCommand a_command = new CTV4ConnectToServerCommunicationCommand(TCommunicationCommand.showConnectionDlg, a_callback, new object[] { a_callback, a_tag }, false, a_tag);
                    communicationThread.addNewCommunicationCommand(a_command);
                    return;
                }
            }
            {
                CTV4ShowDialogCommunicationCommand a_command = new CTV4ShowDialogCommunicationCommand(CTV4ShowDialogCommunicationCommand.TComunicationDialogType.connectionDialog, a_callback, new object[] { a_callback, a_tag }, true, a_tag);
                communicationThread.addNewCommunicationCommand(a_command);
                m_ShowConnectionDlgStep = ShowConnectionDlgStep.CONNECT_TO_SERVER;
            }
        }
        /// <summary>
        /// Same two-step pattern as showConnectionDlg, for the addressing dialog.
        /// </summary>
        private void showAddressingDlg(asyncCommunicationDelegate a_callback, object a_tag)
        {
            if (m_ShowAddressingDlgStep == ShowAddressingDlgStep.CONNECT_TO_SERVER)
            {
                m_ShowAddressingDlgStep = ShowAddressingDlgStep.SHOW_DIALOG;
                if (!communicationThread.isServerConnected)
                {
                    CTV4ConnectToServerCommunicationCommand a_command = new CTV4ConnectToServerCommunicationCommand(TCommunicationCommand.showAddressingDlg, a_callback, new object[] { a_callback, a_tag }, false, a_tag);
                    communicationThread.addNewCommunicationCommand(a_command);
                    return;
                }
            }
            {
                CTV4ShowDialogCommunicationCommand a_command = new CTV4ShowDialogCommunicationCommand(CTV4ShowDialogCommunicationCommand.TComunicationDialogType.addressingDialog, a_callback, new object[] { a_callback, a_tag }, true, a_tag);
                communicationThread.addNewCommunicationCommand(a_command);
                m_ShowAddressingDlgStep = ShowAddressingDlgStep.CONNECT_TO_SERVER;
            }
        }

        /// <summary>
        /// Has no server-connect step; the dialog command is queued at once.
        /// </summary>
        private void showServerDlg(asyncCommunicationDelegate a_callback, object a_tag)
        {
            CTV4ShowDialogCommunicationCommand a_command = new CTV4ShowDialogCommunicationCommand(CTV4ShowDialogCommunicationCommand.TComunicationDialogType.serverDialog, a_callback, new object[] { a_callback, a_tag }, true, a_tag);
            communicationThread.addNewCommunicationCommand(a_command);
        }
        #endregion doCommunication

        /// <summary>
        /// Vetoes a parameter value change that comes from a thread needing marshalling, or that
        /// arrives while the communication thread is inside an online invoke. Otherwise Cancel is
        /// left as the caller set it.
        /// </summary>
        private void currentEditParameter_beforeParameterValueChangedEvent(IBaseParameter a_sender, CancelEventArgs a_args)
        {
            if (communicationThread.communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                a_args.Cancel = true;
                return;
            }
            if (communicationThread.isInOnlineInvoke)
            {
                a_args.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// One-shot timer: every arming uses an infinite period, so each run has to re-arm it.
        /// </summary>
        private Timer m_onlineCycleTimer;
        /// <summary>
        /// Off the invoke object's thread, the callback disarms the timer and reruns itself through
        /// invoke. On that thread, under the lock, it runs the slot-0 directory's cyclic action
        /// through the delay invoker and re-arms after cyclicTime seconds; for example, cyclicTime
        /// 5 gives 5000 ms. A false result from the invoker ends online mode instead of re-arming.
        /// </summary>
        private void onlineCycleTimer(object o)
        {
            if (communicationThread.communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                // use manual timer to avoid potential dead locks
                m_onlineCycleTimer.Change(Timeout.Infinite, Timeout.Infinite);
                communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new TimerCallback(onlineCycleTimer), o);
            }
            else
            {
                lock (m_ReactivateOnlineTimeLockObject)
                {
                    // A pending reactivation, offline mode or an empty slot 0 ends the cycle
                    // without re-arming; startOnlineMode arms the timer again.
                    if (m_ReactivateOnlineTime != DateTime.MinValue)
                        return;

                    if (!isOnlineMode)
                        return;
                    if (m_OnlineDirectoriesList[0] == null)
                        return;
                    if (!applicationControlManager.database.delayMethodInvoker.invokeActionMethod(
                        new Func<IList<IDelayedOperation>, IActionResult>(m_OnlineDirectoriesList[0].treeItemDirectory.cyclicAction)))
                    {
                        doCommunication(TCommunicationCommand.goOffline);
                        return;
                    }
                    // Re-armed only after the action has returned, so a slow action delays the
                    // next run instead of overlapping it.
                    m_onlineCycleTimer.Change(m_OnlineDirectoriesList[0].treeItemDirectory.cyclicTime * 1000, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Reentrancy guard: a tick arriving while another tick is running is skipped.
        /// </summary>
        private volatile bool m_bInOnlineTick;
        /// <summary>
        /// While online, fires the application's events, then either finishes the reconnect wait or
        /// performs a due reactivation.
        /// </summary>
        internal void onlineTimerTick()
        {
            // Without an invoke object nothing can be marshalled, so the tick is skipped.
            if (communicationThread.communicationManager.applicationControlManager.invokeObject == null)
                return;
            if (m_bInOnlineTick)
                return;
            m_bInOnlineTick = true;
            try
            {
                if (m_bOnline)
                {
                    // fireEvents is marshalled to the invoke object's thread when needed, so its
                    // handlers run there on every online tick.
                    if (communicationThread.communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
                        communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
                            new methodInvoker(applicationControlManager.fireEvents));
                    else
                    {
                        CTV4ApplicationControlManager.applicationControlManager.fireEvents();
                    }

                    if (m_bOnlineWaitForDeviceReconnect)
                    {
                        // Once the device is back, the flag is cleared first so that later ticks
                        // do not trigger the restart again. goOfflineAndOnline then runs the full
                        // offline sequence followed by goOnline.
                        if (communicationThread.isDeviceConnected)
                        {
                            m_bOnlineWaitForDeviceReconnect = false;
                            doCommunication(TCommunicationCommand.goOfflineAndOnline);
                        }
                    }
                    else
                    {
                        lock (m_ReactivateOnlineTimeLockObject)
                        {
                            // Example: restartOnlineMode at time t with a 2000 ms delay sets t+2
                            // s, and the first tick after that starts online mode at the end of
                            // the queue. The time is cleared after startOnlineMode because its
                            // slot-0 assignment raises CollectionChanged, which calls
                            // restartOnlineMode while online. That call sees a pending time, so it
                            // queues no stop, and the time it sets is overwritten here.
                            if ((m_ReactivateOnlineTime != DateTime.MinValue) && (DateTime.Now > m_ReactivateOnlineTime))
                            {
                                startOnlineMode(false);
                                m_ReactivateOnlineTime = DateTime.MinValue;
                            }
                        }
                    }
                }
            }
            catch (CGetLastErrorException)
            {
                // The error is reported, as a device communication error, only when the server
                // connection is gone; otherwise this exception is swallowed. Other exception types
                // propagate after the guard is reset.
                if (!communicationThread.isServerConnected)
                {
                    communicationThread.onOnlineModeProblem(COnlineProblemEventArgs.OnlineModeProblemType.deviceCommError);
                }
            }
            finally
            {
                m_bInOnlineTick = false;
            }

        }

        private List<IBaseTreeNode> m_autoReadOrgTreeNodeList;
        /// <summary>
        /// Parameters whose value changes restart online mode; null while nothing is registered.
        /// </summary>
        private HashSet<IBaseParameter> m_autoReadTreeParameters;
        /// <summary>
        /// Collects the parameters that the given nodes depend on, attaches the restart handler to
        /// each and returns the set. unregsiterAutoReadOnlineTreeParameters detaches from the set
        /// stored here.
        /// </summary>
        internal HashSet<IBaseParameter> registerAutoReadOnlineTreeParameters(List<IBaseTreeNode> a_nodeList)
        {
            m_autoReadOrgTreeNodeList = a_nodeList;
            m_autoReadTreeParameters = findAutoReadOnlineTreeParameters(a_nodeList);
            foreach (IBaseParameter parameter in m_autoReadTreeParameters)
                parameter.parameterValueChangedEvent += autoTreeDepParameterValueChangedEvent;
            return m_autoReadTreeParameters;
        }
        /// <summary>
        /// Returns at once when nothing is registered. It clears the set afterwards, so a second
        /// call does nothing.
        /// </summary>
        internal void unregsiterAutoReadOnlineTreeParameters()
        {
            if (m_autoReadTreeParameters == null)
                return;

            foreach (IBaseParameter parameter in m_autoReadTreeParameters)
                parameter.parameterValueChangedEvent -= autoTreeDepParameterValueChangedEvent;
            m_autoReadTreeParameters = null;
        }
        /// <summary>
        /// For each node, gathers the node itself, every node inside it when it is a directory, and
        /// all its ancestor directories. It then adds the parameters that the READ, WRITE, VISIBLE
        /// and LOCKED attributes of those nodes depend on. The HashSet removes duplicates, so a
        /// parameter driving both READ and VISIBLE of one node appears once.
        /// </summary>
        private HashSet<IBaseParameter> findAutoReadOnlineTreeParameters(List<IBaseTreeNode> a_nodeList)
        {
            HashSet<IBaseParameter> parameters = new HashSet<IBaseParameter>();
            foreach (IBaseTreeNode node in a_nodeList)
            {
                HashSet<IBaseTreeNode> nodes = new HashSet<IBaseTreeNode>();
                nodes.Add(node);
                // Contents are listed through getAllTreeNodesInDirectory(false); the cast expects
                // directory nodes to be CTV4DirectoryTreeNode.
                if (node.treeItemType == TTreeItemTypes.directory)
                    foreach (IBaseTreeNode tn in ((CTV4DirectoryTreeNode)node).getAllTreeNodesInDirectory(false))
                    {
                        if (!nodes.Contains(tn))
                            nodes.Add(tn);
                    }
                // Walks up through parentDirectoryTreeNode until it is null, so dependencies of
                // every ancestor directory are watched too.
                for (IBaseDirectoryTreeNode dirNode = node.parentDirectoryTreeNode; dirNode != null; dirNode = dirNode.parentDirectoryTreeNode)
                    nodes.Add(dirNode);
                foreach (IBaseTreeNode nd in nodes)
                {
                    IEnumerable<IBaseParameter> readParams = applicationControlManager.database.currentTreeTable.getDependentParameters("READ", nd.id, TDependencyResolveFlags.None);
                    IEnumerable<IBaseParameter> writeParams = applicationControlManager.database.currentTreeTable.getDependentParameters("WRITE", nd.id, TDependencyResolveFlags.None);
                    IEnumerable<IBaseParameter> visibleParams = applicationControlManager.database.currentTreeTable.getDependentParameters("VISIBLE", nd.id, TDependencyResolveFlags.None);
                    IEnumerable<IBaseParameter> lockedParams = applicationControlManager.database.currentTreeTable.getDependentParameters("LOCKED", nd.id, TDependencyResolveFlags.None);
                    foreach (IBaseParameter param in readParams.Concat(writeParams.Concat(visibleParams.Concat(lockedParams))))
                    {
                        if (!parameters.Contains(param))
                            parameters.Add(param);
                    }
                }
            }
            // Added for every directory in the current tree table, not only for the requested
            // nodes.
            foreach (IBaseTreeNode node in applicationControlManager.database.currentTreeTable.nodeList.Where(tn => tn.treeItemType == TTreeItemTypes.directory))
            {
                IEnumerable<IBaseParameter> visibleParams = applicationControlManager.database.currentTreeTable.getDependentParameters("VISIBLE", node.id, TDependencyResolveFlags.None);
                foreach (IBaseParameter param in visibleParams)
                {
                    if (!parameters.Contains(param))
                        parameters.Add(param);
                }
            }
            return parameters;
        }
        /// <summary>
        /// A watched parameter change only schedules a delayed restart; further changes within the
        /// delay push the restart back.
        /// </summary>
        private void autoTreeDepParameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            restartOnlineMode();
        }

        /// <summary>
        /// Refreshes slot 0 with the current directory and arms the cycle timer at once if that
        /// directory's cyclicTime is positive. It then queues a start command holding a snapshot
        /// array of the online list, at the top of the queue when requested, and marks the device
        /// dataset inconsistent. Slot 0 must be non-null after the assignment, because its
        /// cyclicTime is read directly.
        /// </summary>
        private void startOnlineMode(bool a_bInsertAtTopOfQueue)
        {
            // update online directories list from online tree(s)
            m_OnlineDirectoriesList[0] = CTV4ApplicationControlManager.applicationControlManager.currentDirectory;

            if (m_OnlineDirectoriesList[0].treeItemDirectory.cyclicTime > 0)
                m_onlineCycleTimer.Change(0, Timeout.Infinite);

            // to avoid access exceptions when adding the goOnline command to the queue
            IBaseTreeNode[] tmpList = new IBaseTreeNode[m_OnlineDirectoriesList.Count];
            m_OnlineDirectoriesList.CopyTo(tmpList, 0);

            CTV4StartOnlineModeCommand goOnlineCommand = new CTV4StartOnlineModeCommand(callbackHandlerGoOnline, tmpList, TCommunicationCommand.goOnline, null, true);
            communicationThread.addNewCommunicationCommand(goOnlineCommand, a_bInsertAtTopOfQueue);
            CTV4ApplicationControlManager.applicationControlManager.setInconsistentDeviceDataset();
        }

        /// <summary>
        /// Restarts only when still online and the start was aborted by another command. Success,
        /// failure or an abort by the user leave the state as it is.
        /// </summary>
        private void callbackHandlerGoOnline(Boolean a_bSuccessful, Boolean a_bVersionConverted, Boolean a_bAbortedByUser, Boolean a_bAbortedByOtherCommand, object a_tag)
        {
            if (m_bOnline)
            {
                if (a_bAbortedByOtherCommand)
                    restartOnlineMode();
            }
        }
        /// <summary>
        /// Disarms the cycle timer and queues a stop tagged with a_command. For goOffline and
        /// onlineWaitForDeviceReconnect, that tag makes the done handler run the sequence's next
        /// step; none and executeDelegate are not stepped commands.
        /// </summary>
        private void stopOnlineMode(TCommunicationCommand a_command)
        {
            m_onlineCycleTimer.Change(Timeout.Infinite, Timeout.Infinite);
            communicationThread.addNewCommunicationCommand(new CTV4StopOnlineModeCommand(a_command, null, true));
        }
        /// <summary>
        /// Slot 0 is skipped in the duplicate check because it belongs to the current directory, so
        /// that directory can also be added as an extra entry. A directory already present at index
        /// 1 or higher throws ArgumentException. Adding raises CollectionChanged, which restarts
        /// online mode when online.
        /// </summary>
        internal void addDirectoryToOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            for (int i = 1; i < m_OnlineDirectoriesList.Count; i++)
                if (m_OnlineDirectoriesList[i] == a_directoryTreeNode)
                    throw new ArgumentException("Directory is already added to the online-list!");

            m_OnlineDirectoriesList.Add(a_directoryTreeNode);
        }
        /// <summary>
        /// Only indices 1 and up are searched, so slot 0 cannot be removed here. A directory that
        /// is not found throws ArgumentException.
        /// </summary>
        internal void removeDirectoryFromOnlineMode(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            for (int i = 1; i < m_OnlineDirectoriesList.Count; i++)
                if (m_OnlineDirectoriesList[i] == a_directoryTreeNode)
                {
                    m_OnlineDirectoriesList.RemoveAt(i);
                    return;
                }
            throw new ArgumentException("Directory is not in the online-list!");
        }
        /// <summary>
        /// Any change of the online list, including the slot-0 updates, schedules a restart while
        /// online.
        /// </summary>
        private void m_OnlineDirectoriesList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (m_bOnline)
                restartOnlineMode();
        }
        /// <summary>
        /// The first call while online queues a stop and sets the deadline; later calls before the
        /// restart only move the deadline. With a 2000 ms delay, calls at t=0 s and t=1 s give one
        /// stop command and a deadline of t=3 s. When offline, the call does nothing.
        /// </summary>
        private void restartOnlineMode()
        {
            lock (m_ReactivateOnlineTimeLockObject)
            {
                if (m_bOnline)
                {
                    if (m_ReactivateOnlineTime == DateTime.MinValue)
                        stopOnlineMode(TCommunicationCommand.none);
                    m_ReactivateOnlineTime = DateTime.Now + REACTIVATE_ONLINE_DELAY;
                }
            }
        }

        /// <summary>
        /// Identifies the online-mode connection in all its connect and disconnect commands; fixed
        /// for the lifetime of this instance.
        /// </summary>
        private Guid m_onlineModeConnectGuid = Guid.NewGuid();
        /// <summary>
        /// Starts with one null entry, so slot 0, reserved for the current directory, always
        /// exists.
        /// </summary>
        private ObservableCollection<IBaseTreeNode> m_OnlineDirectoriesList = new ObservableCollection<IBaseTreeNode>(new IBaseTreeNode[] { null });

        /// <summary>
        /// While online, online mode is first stopped with a stop tagged executeDelegate, which the
        /// done handler does not step. The delegate is then queued as an executeDelegate command.
        /// </summary>
        internal void beginExecuteDelegateInCommunicationThread(Delegate a_method, object[] a_args)
        {
            if (m_bOnline)
                stopOnlineMode(TCommunicationCommand.executeDelegate);
            doCommunication(TCommunicationCommand.executeDelegate, a_method, a_args);
        }
        /// <summary>
        /// Unpacks the {delegate, arguments} state built by executeDelegate and calls the delegate
        /// by reflection. An exception from the delegate arrives wrapped in
        /// TargetInvocationException and skips the restart below.
        /// </summary>
        private void executeDelegateCallback(object a_state)
        {
            object[] objs = (object[])a_state;
            Delegate method = (Delegate)objs[0];
            object[] args = (object[])objs[1];

            method.Method.Invoke(method.Target, args);

            if (m_bOnline)
                restartOnlineMode();
        }

        #region call license routines
        /// <summary>
        /// Handlers receive the parameter list and may drop entries; updateCommParametersDict then
        /// trims the dictionary to match.
        /// </summary>
        internal event EventHandler<CParameterCommunicationEventArgs> readParametersEvent;
        internal event EventHandler<CParameterCommunicationEventArgs> writeParametersEvent;
        internal event EventHandler<CParameterCommunicationEventArgs> readOnlineParametersEvent;

        /// <summary>
        /// With no handler attached, the dictionary is left unchanged. Otherwise the handlers get a
        /// list of its keys through the invoke object, and the dictionary is trimmed to what they
        /// kept.
        /// </summary>
        internal void invokeReadParametersEvent(COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict)
        {
            if (readParametersEvent == null)
                return;
            CParameterCommunicationEventArgs args = new CParameterCommunicationEventArgs(a_commParametersDict.Keys.ToList<IBaseParameter>());
            applicationControlManager.invokeObject.invoke(readParametersEvent, applicationControlManager, args);
            updateCommParametersDict(a_commParametersDict, args);
        }
        /// <summary>
        /// Same flow as invokeReadParametersEvent, for parameters about to be written.
        /// </summary>
        internal void invokeWriteParametersEvent(COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict)
        {
            if (writeParametersEvent == null)
                return;
            CParameterCommunicationEventArgs args = new CParameterCommunicationEventArgs(a_commParametersDict.Keys.ToList<IBaseParameter>());
            applicationControlManager.invokeObject.invoke(writeParametersEvent, applicationControlManager, args);
            updateCommParametersDict(a_commParametersDict, args);
        }
        /// <summary>
        /// Same flow as invokeReadParametersEvent, for parameters read in online mode.
        /// </summary>
        internal void invokeOnlineReadParametersEvent(COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict)
        {
            if (readOnlineParametersEvent == null)
                return;
            CParameterCommunicationEventArgs args = new CParameterCommunicationEventArgs(a_commParametersDict.Keys.ToList<IBaseParameter>());
            applicationControlManager.invokeObject.invoke(readOnlineParametersEvent, applicationControlManager, args);
            updateCommParametersDict(a_commParametersDict, args);
        }
        /// <summary>
        /// Keys the handlers removed are dropped from the dictionary. The keys are copied with
        /// ToArray first, so removing entries does not disturb the enumeration. Adding is not
        /// allowed: any returned parameter missing from the dictionary throws NotSupportedException
        /// after the removals. For example, with keys A, B and C, returning A and C removes B,
        /// while returning A and D throws.
        /// </summary>
        private static void updateCommParametersDict(COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict, CParameterCommunicationEventArgs a_args)
        {
            foreach (IBaseParameter parameter in a_commParametersDict.Keys.Where(parameter => !a_args.communicationParameters.Contains(parameter)).ToArray())
                a_commParametersDict.Remove(parameter);

            if (a_args.communicationParameters.Where(parameter => !a_commParametersDict.ContainsKey(parameter)).Any())
                throw new NotSupportedException();
        }
        #endregion call license routines
    }
}
