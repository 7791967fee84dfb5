/*
 * Runs a worker thread that handles device communication one command at a time. Callers queue
 * command objects, and the loop in workerMain runs them in order. Results go back through
 * callbacks and through events sent to the invoke object's thread. Alongside the queue, an online
 * mode registers a cyclic read group. Its readings are buffered by an event handler and applied on
 * each loop pass through a pre-read, assign, post-read and global-validate sequence. Server and
 * device state is read live from the communication interface, which initCommunication must create
 * before most members are used; a shared stop flag lets long actions be cut short.
 */
namespace IXRIRIO.TrovisView4Logic
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using CommunicationUtils;
    using CoreObjects;
    using PureBaseTools;
    using IXRIRIO.TV4Interfaces;
    using BaseInterfacesAndTypes;

    /// <summary>
    /// Derives from CMyWorkerThread; workerMain below is the thread body, and m_bTerminate and
    /// m_IInvokeObject used here come from that base class.
    /// </summary>
    internal class CTV4CommunicationThread : CMyWorkerThread
    {
        private const string GROUP_NAME = "ASYNCHRON";

        /// <summary>
        /// Total item count of all distinct SIF objects in the current read or write, set by
        /// threadCalculateSifsActionsCount and added to m_nProgressCount to form the progress
        /// denominator.
        /// </summary>
        private int m_nSIFProgressCount;

        /// <summary>
        /// Items of SIF objects already finished in threadReadWriteSifs; grows by each finished
        /// SIF's item count.
        /// </summary>
        private int m_nSIFProgressOffset;

        /// <summary>
        /// Progress reported by the SIF that is running now, passed in through its progress
        /// delegate and reset to 0 when it finishes.
        /// </summary>
        private int m_nCurrentSIFProgress;

        /// <summary>
        /// Number of parameters in the running asynchronous group action; each counts as one unit
        /// in the progress sum.
        /// </summary>
        private int m_nProgressCount;

        /// <summary>
        /// Percentage 0 to 100 of the running asynchronous group action as returned by
        /// getAsyncGroupState.
        /// </summary>
        private int m_nCurrentProgressInPercent;
        /// <summary>
        /// Interface created by initCommunication for the database's library; most members
        /// dereference it without a null check, so it must exist first.
        /// </summary>
        private ISdcBaseGUI m_ISdcBaseGUI;

        internal bool threadIsServerConnected => isServerConnected;
        /// <summary>
        /// Reads the live server state. When it is false, including when no interface exists yet,
        /// the getter also marks the device connection closed, which raises the change event, and
        /// drops online mode, so the flags agree after any query.
        /// </summary>
        internal bool isServerConnected
        {
            get
            {
                bool bRet = false;
                if (m_ISdcBaseGUI != null && m_ISdcBaseGUI.remoteClientConnection != null)
                {
                    bRet = m_ISdcBaseGUI.remoteClientConnection.isServerConnected;
                }
                if (!bRet)
                {
                    isDeviceConnectionOpen = false;
                    m_bOnline = false;
                }
                return bRet;
            }
        }

        /// <summary>
        /// True only while a pre-read or post-read pass of online processing runs on the invoke
        /// thread; set and cleared in try/finally so an exception cannot leave it set.
        /// </summary>
        internal bool isInOnlineInvoke { get; private set; }

        private bool m_bIsDeviceConntectionOpen;
        /// <summary>
        /// Set by threadConnectToDevice and cleared on disconnect; the getter also drops it to
        /// false as soon as the server connection is lost.
        /// </summary>
        internal bool isDeviceConnectionOpen
        {
            get
            {
                if (m_ISdcBaseGUI == null)
                    return false;

                if (!m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
                    isDeviceConnectionOpen = false;

                return m_bIsDeviceConntectionOpen;
            }
            private set
            {
                // The event fires only on a real change, so repeated false assignments from the
                // getters stay silent.
                if (m_bIsDeviceConntectionOpen != value)
                {
                    m_bIsDeviceConntectionOpen = value;
                    if (isDeviceConnectionOpenChangedEvent != null)
                        isDeviceConnectionOpenChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        internal bool isDeviceConnected
        {
            get
            {
                // Any exception, including one from a missing interface, is reported as not
                // connected instead of propagating.
                try
                {
                    if (!m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
                        return false;
                    return m_ISdcBaseGUI.remoteClientConnection.isDeviceConnected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        internal string serverName
        {
            get
            {
                // Returns null when not connected; the isServerConnected check may also reset the
                // device and online flags.
                if (isServerConnected)
                    return m_ISdcBaseGUI.remoteClientConnection.getServerProperties().strComputerName;
                return null;
            }
        }

        internal bool serverReadOnly
        {
            get
            {
                // Without a server connection the result is false.
                if (!isServerConnected)
                    return false;
                return m_ISdcBaseGUI.remoteClientConnection.getServerProperties().bReadOnly;
            }
        }

        internal int itemCount
        {
            get
            {
                // Locked because other threads queue commands while the worker dequeues.
                lock (m_CommunicationCommandQueue)
                {
                    return m_CommunicationCommandQueue.Count;
                }
            }
        }


        internal CTV4CommunicationManager communicationManager { get; private set;}

        internal CConnectionManager connectionManager { get; private set;}


        /// <summary>
        /// Stop request written by other threads and polled by the worker during long actions; the
        /// backing field is volatile, so no lock is needed to see updates.
        /// </summary>
        internal bool stopCommunication
        {
            get
            {
                return m_bStopCommunication;
            }
            set
            {
                m_bStopCommunication = value;
            }
        }

        internal string scs2InfoPath { get; set; }

        private volatile bool m_bStopCommunication;

        /// <summary>
        /// True between threadStartOnlineMode and threadStopOnlineMode; isServerConnected also
        /// clears it when the server is gone.
        /// </summary>
        private bool m_bOnline;

        /// <summary>
        /// Pending commands; every access locks this object.
        /// </summary>
        private Queue<CTV4BaseCommunicationCommand> m_CommunicationCommandQueue = new Queue<CTV4BaseCommunicationCommand>();

        /// <summary>
        /// Signalled when a command is queued or the thread stops, waking the worker before its 10
        /// ms wait ends.
        /// </summary>
        private AutoResetEvent m_StartCommunicationItemsAutoResetEvent = new AutoResetEvent(initialState: false);
        
        /// <summary>
        /// Poll interval in milliseconds for asynchronous group actions; 1000 until a server
        /// connection is set up, then twice the ping time.
        /// </summary>
        private int m_nUpdateTime = 1000;
        
        /// <summary>
        /// Online-mode map from communication id to the communication parameters that id feeds; its
        /// keys become the cyclic read group.
        /// </summary>
        private COrderdDictionary<string, List<CTV4CommunicationParameter>> m_DictOnlineCommunicationStringsToParameter;

        /// <summary>
        /// Online-mode parameters keyed by base parameter; the values are searched for PmAs and
        /// passed to setPmAErrorMessagesOnAPErrors.
        /// </summary>
        private COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> m_OnlineCommParametersDict;

        private CTV4DatabaseFunctions m_OnlineDatabaseFunctions;

        /// <summary>
        /// Per online communication parameter, the parameters processOnlineMode resets and
        /// pre-reads with it; every parameter in the online map must be a key, because the indexer
        /// is used directly.
        /// </summary>
        private Dictionary<CTV4CommunicationParameter, IList<CTV4CommunicationParameter>> m_OnlineAPtoPmADict;

        /// <summary>
        /// Tree nodes given at online start and returned unchanged by threadStopOnlineMode.
        /// </summary>
        private List<IBaseTreeNode> m_OnlineNodeList;

        /// <summary>
        /// Language code passed to new adapters and used for error texts; changed by
        /// threadSetLanguage.
        /// </summary>
        private string m_strLanguage = "eng";

        /// <summary>
        /// Nesting count of pauseDatabaseProcessing calls; online database processing is skipped
        /// while it is above zero.
        /// </summary>
        private volatile int m_nPauseDatabaseProcessing = 0;

        /// <summary>
        /// True while online or externally claimed database processing runs;
        /// pauseDatabaseProcessing waits until it is false.
        /// </summary>
        private volatile bool m_bInDatabaseProcessing = false;
        
        /// <summary>
        /// Readings delivered by the cyclic online group, added by the event handler and drained by
        /// processOnlineMode, both under a lock on this list.
        /// </summary>
        private List<CNotifyReadWriteParameter> m_onlineReadedParametersList = new List<CNotifyReadWriteParameter>();
        
        /// <summary>
        /// Library name the current interface was created for; initCommunication builds a new
        /// interface only when the database names a different one.
        /// </summary>
        private string m_strCurrentSDCLibraryName = "";

        /// <summary>
        /// Online readings stamped below this value are discarded. doAsyncGroupAction raises it to
        /// the newest timestamp of a user read or write, so an older cyclic value cannot overwrite
        /// that fresh result; threadConnectToDevice resets it to 0.
        /// </summary>
        private long m_nOnlineProcessingLimitTimeStamp;

        internal event CTV4CommunicationManager.progressEventHandler progressChangedEvent;

        /// <summary>
        /// Set while an online-problem notification is pending, so later problems are dropped until
        /// the handler has run.
        /// </summary>
        private volatile bool m_bInOnlineModeProblem;

        internal event CTV4CommunicationManager.communicationCommandDoneEventHandler communicationCommandDoneEvent;

        internal event EventHandler
            <COnlineProblemEventArgs> onlineModeProblemEvent;

        internal event EventHandler isDeviceConnectionOpenChangedEvent;

        /// <summary>
        /// Starts without a communication interface; initCommunication must run before connecting
        /// or reading.
        /// </summary>
        internal CTV4CommunicationThread(CTV4CommunicationManager a_communicationManager)
        {
            isInOnlineInvoke = false;
            communicationManager = a_communicationManager;
            connectionManager = new CConnectionManager();
        }

        /// <summary>
        /// Builds a new adapter on the current interface, language and invoke object.
        /// </summary>
        internal IEasyCommunicationAdapter createNewEasyCommunicationAdapter() =>
            new CEasyCommunicationAdapter(m_ISdcBaseGUI, m_strLanguage, communicationManager.applicationControlManager.invokeObject);
        
        /// <summary>
        /// Merges both progress sources into one percentage: the finished share of the group action
        /// plus SIF offset and current SIF progress, divided by group count plus SIF count.
        /// Example: 10 parameters at 50 percent give 5; with SIF count 20, offset 4 and current 2
        /// the result is (5+4+2)*100/30, truncated to 36. The event is posted with beginInvoke, so
        /// the worker does not wait for the handler.
        /// </summary>
        protected void threadOnProgressChanged(string a_strAction, bool a_bError, object a_tag)
        {
            double num1 = m_nProgressCount * m_nCurrentProgressInPercent / 100.0;
            double num = m_nProgressCount + m_nSIFProgressCount;
            byte progress = (byte)((num1 + m_nSIFProgressOffset + m_nCurrentSIFProgress) * 100.0 / num);
            if (progressChangedEvent != null)
            {
                communicationManager.applicationControlManager.invokeObject.beginInvoke(progressChangedEvent, 
                    this, 
                    new CProgressEventArgs(a_strAction, 
                    (byte)progress, 
                    a_bError) 
                    { tag = a_tag 
                });
            }
        }

        /// <summary>
        /// Clears SIF and percentage progress so the next command starts from zero. It then raises
        /// the done event synchronously on the invoke thread, or directly on the worker thread when
        /// there is no invoke object.
        /// </summary>
        private void threadOnCommunicationDone(
            CTV4BaseCommunicationCommand a_CommunicationCommand, string a_strError, bool a_bRefesh,
            CommunicationResultType a_resultType, Exception a_errorException = null)
        {
            m_nSIFProgressCount = 0;
            m_nSIFProgressOffset = 0;
            m_nCurrentSIFProgress = 0;
            m_nCurrentProgressInPercent = 0;
            if (communicationCommandDoneEvent != null)
            {
                if (communicationManager.applicationControlManager.invokeObject != null)
                {
                    object[] args = new object[]
                    {
                        a_CommunicationCommand,
                        new CCommandDoneEventArgs(
                            a_strError, 
                            a_bRefesh, 
                            a_resultType,
                            a_errorException)
                    };
                    communicationManager.applicationControlManager.invokeObject.invoke(communicationCommandDoneEvent, 
                        args);
                }
                else
                {
                    communicationCommandDoneEvent(a_CommunicationCommand, 
                        new CCommandDoneEventArgs(
                            a_strError, 
                            a_bRefesh,
                            a_resultType, 
                            a_errorException));
                }
            }
        }

        internal void addNewCommunicationCommand(CTV4BaseCommunicationCommand a_CommunicationCommand) => 
            addNewCommunicationCommand(a_CommunicationCommand, false);

        /// <summary>
        /// Initializes the command with this thread, queues it and wakes the worker. With
        /// a_bInsertAtTopOfQueue the queue is rebuilt with the new command first: queue A, B plus C
        /// on top gives C, A, B.
        /// </summary>
        internal void addNewCommunicationCommand(CTV4BaseCommunicationCommand a_CommunicationCommand, bool a_bInsertAtTopOfQueue)
        {
            a_CommunicationCommand.init(this);
            lock (m_CommunicationCommandQueue)
            {
                // A stop request left from earlier work is cancelled when the queue is empty, so
                // the new first command is not stopped at once.
                if (m_CommunicationCommandQueue.Count==0)
                {
                    // erste Nachricht im Command Puffer
                    stopCommunication = false;
                }
                if (a_bInsertAtTopOfQueue && m_CommunicationCommandQueue.Count > 0)
                {
                    CTV4BaseCommunicationCommand[] adBuf = m_CommunicationCommandQueue.ToArray();
                    m_CommunicationCommandQueue.Clear();
                    m_CommunicationCommandQueue.Enqueue(a_CommunicationCommand);
                    foreach(CTV4BaseCommunicationCommand d in adBuf)
                    {
                        m_CommunicationCommandQueue.Enqueue(d);
                    }
                }
                else
                {
                    m_CommunicationCommandQueue.Enqueue(a_CommunicationCommand);
                }
            }
            // Signalled after the lock is released; the worker checks the queue under the lock
            // anyway.
            m_StartCommunicationItemsAutoResetEvent.Set();
        }

        /// <summary>
        /// Forwarded to the interface; valid indexes follow otherDialogNames.
        /// </summary>
        internal int getOtherDialogCount() => 
            m_ISdcBaseGUI.otherDialogNames.Length;

        internal string getOtherDialogName(int a_nIndex) =>
            m_ISdcBaseGUI.otherDialogNames[a_nIndex];

        internal string serverDialogName => m_ISdcBaseGUI.serverDialogName;

        internal string connectionDialogName => m_ISdcBaseGUI.connectionDialogName;

        internal bool hasConnectionDialog => m_ISdcBaseGUI.hasConnectionDialog;

        internal bool hasAddressingDialog => m_ISdcBaseGUI.hasAddressingDialog;

        internal string addressingDialogName => m_ISdcBaseGUI.addressingDialogName;

        /// <summary>
        /// Builds a fresh interface only when the database's library differs from the one in use.
        /// The old one is disconnected and disposed first, and the new one takes the database
        /// language.
        /// </summary>
        internal void initCommunication(CTV4BaseDatabase a_database)
        {
            CTV4DatabaseFunctions databaseFunctions = new CTV4DatabaseFunctions
            {
                database = a_database
            };
            string sdcLibrary = databaseFunctions.getSdcLibrary();
            if (sdcLibrary != m_strCurrentSDCLibraryName)
            {
                m_strCurrentSDCLibraryName = sdcLibrary;
                if (m_ISdcBaseGUI != null)
                {
                    if (isServerConnected)
                        m_ISdcBaseGUI.remoteClientConnection.disconnectFromServer();
                    if (m_ISdcBaseGUI is IDisposable)
                        ((IDisposable)m_ISdcBaseGUI).Dispose();
                    m_ISdcBaseGUI = null;
                }
                m_ISdcBaseGUI = CTV4ApplicationControlManager.provider.createCommunicationInterface(sdcLibrary);
                m_ISdcBaseGUI.language = a_database.language;
            }
            // Runs on every call, even with an unchanged library, so current database parameters
            // and directory SIFs reach the interface.
            threadSetCommunicationParameters(databaseFunctions);
            setSifsCommunication(databaseFunctions);
        }

        /// <summary>
        /// Stops further online passes, then polls every 50 ms until a pass already running ends.
        /// Pending invokes are pumped while waiting because a running pass calls invoke and could
        /// not finish if this caller is the thread that serves those invokes. Each call needs a
        /// matching resumeDatabaseProcessing.
        /// </summary>
        internal void pauseDatabaseProcessing()
        {
            m_nPauseDatabaseProcessing++;
            while (m_bInDatabaseProcessing)
            {
                Thread.Sleep(50);
                communicationManager.applicationControlManager.invokeObject.pumpInvokes();
            }
        }

        /// <summary>
        /// Lets other code claim database processing under the same pause rule: returns false while
        /// paused, otherwise sets the flag that pauseDatabaseProcessing waits on, which
        /// endDatabaseProcessing must clear.
        /// </summary>
        internal bool beginDatabaseProcessing()
        {
            if (m_nPauseDatabaseProcessing > 0)
            {
                return false;
            }
            m_bInDatabaseProcessing = true;
            return true;
        }

        internal void endDatabaseProcessing()
        {
            m_bInDatabaseProcessing = false;
        }

        /// <summary>
        /// Throws on an unmatched call, so the counter never goes below zero.
        /// </summary>
        internal void resumeDatabaseProcessing()
        {
            if (m_nPauseDatabaseProcessing == 0)
            {
                throw new InvalidOperationException("resumeDatabaseProcessing() without matching pauseDatabaseProcessing()");
            }
            m_nPauseDatabaseProcessing--;
        }

        internal void setCommunicationParameters(SortedList<string, string> a_communicationParameters) =>
            m_ISdcBaseGUI.setCommunicationParameters(a_communicationParameters);

        internal string getCommunicationParameter(string a_strParameterName) =>
            m_ISdcBaseGUI.getCommunicationParameter(a_strParameterName);

        internal IList<string> getCommunicationParameterNames() =>
            m_ISdcBaseGUI.getCommunicationParameterNames();

        /// <summary>
        /// Remote connections use the caller's time. Local ones read the parameter timestamp as
        /// milliseconds of UTC ticks and convert it to local time; a timeStamp of 1000 becomes
        /// 10,000,000 ticks.
        /// </summary>
        internal DateTime getLastDeviceTime(CReadWriteParameter a_rwParameter, DateTime a_now)
        {
            if (!m_ISdcBaseGUI.remoteClientConnection.isLocalConnection)
                return a_now;
            else
                return new DateTime(a_rwParameter.timeStamp * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc).ToLocalTime();
        }

        /// <summary>
        /// Drops pending commands without calling their callbacks, unlike clearQueueWithError.
        /// </summary>
        internal void threadClearQueue()
        {
            lock(m_CommunicationCommandQueue)
            {
                m_CommunicationCommandQueue.Clear();
            }
        }

        /// <summary>
        /// Copies the database's communication parameters into the interface.
        /// </summary>
        internal void threadSetCommunicationParameters(CTV4DatabaseFunctions a_databaseFunctions)
        {
            SortedList<string, string> param = a_databaseFunctions.getCommunicationParameters();
            setCommunicationParameters(param);
        }

        /// <summary>
        /// Acts only when no server is connected. It reports progress and pushes parameters. It
        /// then runs the server dialog, which itself sets up the connection, pushes parameters
        /// again and sets up the connection once more.
        /// </summary>
        internal void threadConnectToServer(CTV4DatabaseFunctions a_databaseFunctions, object a_tag)
        {
            if (!m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
            {
                threadOnProgressChanged(CTV4LanguageManager.languageManager.getString("strServerConnecting"), false, a_tag);
                threadSetCommunicationParameters(a_databaseFunctions);
                threadShowServerDialog(a_databaseFunctions, false);
                threadSetCommunicationParameters(a_databaseFunctions);
                setupNewServerConnection(a_databaseFunctions);
            }
        }

        internal void threadDisconnectFromServer(object a_tag)
        {
            // Exceptions from the progress report or the disconnect are swallowed, so shutdown
            // paths such as the end of workerMain always continue.
            Trace.WriteLine("CTV4CommunicationThread::threadDisconnectFromServer()");
            if (m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
            {
                // get disconnect even if hard error!
                try
                {
                    threadOnProgressChanged(CTV4LanguageManager.languageManager.getString("strServerDisconnecting"), false, a_tag);
                    m_ISdcBaseGUI.remoteClientConnection.disconnectFromServer();
                }
                catch
                {
                    // ignored
                }
            }
        }

        /// <summary>
        /// Skipped when already open. Resetting the limit timestamp lets all online readings
        /// through again. The flag is set only after connectToDevice returns, so a connect that
        /// throws leaves the connection marked closed.
        /// </summary>
        internal void threadConnectToDevice(CTV4DatabaseFunctions a_databaseFunctions, object a_tag)
        {
            if (!isDeviceConnectionOpen)
            {
                threadOnProgressChanged(CTV4LanguageManager.languageManager.getString("strConnecting"), false, a_tag);
                m_nOnlineProcessingLimitTimeStamp = 0;       // force new onlinemode processing 
                threadSetCommunicationParameters(a_databaseFunctions);
                m_ISdcBaseGUI.remoteClientConnection.connectToDevice();
                isDeviceConnectionOpen = true;
            }
        }

        /// <summary>
        /// The finally block marks the connection closed even if disconnectFromDevice throws; the
        /// disconnect call itself is skipped when the server is already gone.
        /// </summary>
        internal void threadDisconnectFromDevice(object a_tag)
        {
            if (isDeviceConnectionOpen)
            {
                threadOnProgressChanged(CTV4LanguageManager.languageManager.getString("strDisconnecting"), false, a_tag);
                try
                {
                    if (m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
                    {
                        m_ISdcBaseGUI.remoteClientConnection.disconnectFromDevice();
                    }
                }
                finally
                {
                    isDeviceConnectionOpen = false;
                }
            }
        }

        /// <summary>
        /// Checks the local flag, then the server, then the device; the server check may also reset
        /// the device and online flags.
        /// </summary>
        internal bool threadTestDeviceResponding()
        {
            if (!isDeviceConnectionOpen)
                return false;
            if (!threadIsServerConnected)
                return false;
            return m_ISdcBaseGUI.remoteClientConnection.isDeviceConnected;
        }
       
        internal void threadSetLanguage(string a_strLanguage)
        {
            m_ISdcBaseGUI.language = a_strLanguage;
            m_strLanguage = a_strLanguage;
        }

        /// <summary>
        /// From the caller's view this is synchronous: it returns only after the asynchronous group
        /// finishes or is stopped.
        /// </summary>
        internal void threadRead(IList<CReadWriteParameter> a_readWriteParameters, string a_strAction, out bool a_bTerminatedByUser, object a_tag)
        {
            doAsyncGroupAction(a_readWriteParameters, false, a_strAction, out a_bTerminatedByUser, a_tag);
        }

        internal void threadWrite(IList<CReadWriteParameter> a_readWriteParameters, string a_strAction, out bool a_bTerminatedByUser, object a_tag)
        {
            doAsyncGroupAction(a_readWriteParameters, true, a_strAction, out a_bTerminatedByUser, a_tag);
        }
        /// <summary>
        /// Sums read or write item counts over distinct SIF objects, because several directories
        /// can share one. It must run before threadReadWriteSifs so the progress denominator
        /// includes them.
        /// </summary>
        internal void threadCalculateSifsActionsCount(ICollection<CTV4Directory> a_dirs, bool a_bWrite)
        {
            m_nSIFProgressCount = 0;
            m_nCurrentSIFProgress = 0;
            m_nSIFProgressOffset = 0;
            HashSet<ISIFDataCoreWrapper> hashSet = new HashSet<ISIFDataCoreWrapper>();
            foreach (CTV4Directory item in a_dirs)
            {
                if (!hashSet.Contains(item.sif))
                {
                    if (a_bWrite)
                    {
                        m_nSIFProgressCount += item.sif.getWriteItemCount();
                    }
                    else
                    {
                        m_nSIFProgressCount += item.sif.getReadItemCount();
                    }
                    hashSet.Add(item.sif);
                }
            }
        }

        /// <summary>
        /// A stop request pending on entry is consumed and reported as terminated without touching
        /// any SIF. Otherwise each distinct SIF is read or written once, in directory order.
        /// </summary>
        internal void threadReadWriteSifs(ICollection<CTV4Directory> a_dirs, bool a_bWrite, out bool a_bTerminatedByUser, object a_tag)
        {
            a_bTerminatedByUser = false;
            if (stopCommunication)
            {
                stopCommunication = false;
                a_bTerminatedByUser = true;
            }
            else
            {
                m_nSIFProgressOffset = 0;
                HashSet<ISIFDataCoreWrapper> hashSet = new HashSet<ISIFDataCoreWrapper>();
                foreach (CTV4Directory item in a_dirs)
                {
                    if (!hashSet.Contains(item.sif))
                    {
                        hashSet.Add(item.sif);

                        // Progress callback from the SIF: a stop request closes the device
                        // connection while the SIF runs, and each call stores the SIF's progress
                        // and reports the combined value.
                        progressDelegate pd = delegate (int a_nProgress, bool a_bError, string a_strSIFActionName)
                        {
                            if (stopCommunication)
                                threadDisconnectFromDevice(a_tag);
                            m_nCurrentSIFProgress = a_nProgress;
                            threadOnProgressChanged(a_strSIFActionName, a_bError, a_tag);
                        };
                        bool ret;
                        if (a_bWrite)
                        {
                            ret = item.sif.write(pd);
                        }
                        else
                        {
                            ret = item.sif.read(pd);
                        }
                        // Stop is checked before the result, so a user abort is reported as
                        // terminated rather than as a failure.
                        if (stopCommunication)
                        {
                            stopCommunication = false;
                            a_bTerminatedByUser = true;
                            break;
                        }
                        // A failed SIF ends the whole action with a localized exception, which
                        // workerMain turns into an error result.
                        if (!ret)
                        {
                            throw new Exception(CTV4LanguageManager.languageManager.getString("error_sifReading"));
                        }
                        // The finished SIF's items move from current progress into the offset.
                        m_nCurrentSIFProgress = 0;
                        if (a_bWrite)
                        {
                            m_nSIFProgressOffset += item.sif.getWriteItemCount();
                        }
                        else
                        {
                            m_nSIFProgressOffset += item.sif.getReadItemCount();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called from another thread, it sends itself synchronously to the invoke thread. There it
        /// shows the server dialog and then reapplies the update time and SIF communication for the
        /// resulting connection.
        /// </summary>
        internal void threadShowServerDialog(CTV4DatabaseFunctions a_databaseFunctions, bool a_bShowAlways)
        {
            if (communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                communicationManager.applicationControlManager.invokeObject.invoke(new showServerDialogDelegate(threadShowServerDialog), new object[2]
                {
                    a_databaseFunctions,
                    a_bShowAlways
                });
                return;
            }
            m_ISdcBaseGUI.showServerDialog(a_bShowAlways, scs2InfoPath);
            setupNewServerConnection(a_databaseFunctions);
        }

        /// <summary>
        /// Sends itself to the invoke thread when needed, so the dialog always opens there.
        /// </summary>
        internal void threadShowConnectionDialog()
        {
            if (communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                communicationManager.applicationControlManager.invokeObject.invoke(new showConnectionDialogDelegate(threadShowConnectionDialog));
            }
            else
                m_ISdcBaseGUI.showConnectionDialog();
        }

        internal void threadShowAddressingDialog()
        {
            if (communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                communicationManager.applicationControlManager.invokeObject.invoke(new showAddressingDialogDelegate(threadShowAddressingDialog));
                return;
            }
            // Uses the address of the current main table; no dialog is shown when there is none,
            // and the dialog result replaces its processed value.
            IBaseParameter address = CTV4ApplicationControlManager.applicationControlManager.database.currentMainTable.address;
            if (address == null)
                return;
            string text = m_ISdcBaseGUI.showAddressingDialog(address.getProcessed());
            address?.setProcessed(text);
        }

        internal void threadShowOtherDialog(int a_nOtherDialogId)
        {
            if (communicationManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                communicationManager.applicationControlManager.invokeObject.invoke(
                    new showOtherDialogDelegate(threadShowOtherDialog), 
                    a_nOtherDialogId);
                return;
            }
            m_ISdcBaseGUI.showOtherDeviceDialog(a_nOtherDialogId);
        }

        /// <summary>
        /// The poll interval becomes twice the ping time, truncated before doubling (a 40.7 ms ping
        /// gives 80). Then every SIF is bound to the current connection.
        /// </summary>
        private void setupNewServerConnection(CTV4DatabaseFunctions a_databaseFunctions)
        {
            m_nUpdateTime = (int)m_ISdcBaseGUI.remoteClientConnection.pingTime.TotalMilliseconds * 2;
            setSifsCommunication(a_databaseFunctions);
        }

        internal string threadGetParameterError(CReadWriteParameter a_rwParameter) =>
            m_ISdcBaseGUI.getParameterErrorText(a_rwParameter);

        /// <summary>
        /// Stores the online maps for processOnlineMode. It then registers one notifying parameter
        /// per communication id as the cyclic group ONLINE_GROUP.
        /// </summary>
        internal void threadStartOnlineMode(COrderdDictionary<string, List<CTV4CommunicationParameter>> a_dictOnlineCommunicationStringsToParameter,
            COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict,
            Dictionary<CTV4CommunicationParameter, IList<CTV4CommunicationParameter>> a_OnlineAPtoPmADict,
            CTV4DatabaseFunctions a_OnlineDatabaseFunctions, 
            List<IBaseTreeNode> a_OnlineNodeList)
        {
            m_OnlineCommParametersDict = a_commParametersDict;
            m_DictOnlineCommunicationStringsToParameter = a_dictOnlineCommunicationStringsToParameter;
            m_OnlineDatabaseFunctions = a_OnlineDatabaseFunctions;
            m_OnlineAPtoPmADict = a_OnlineAPtoPmADict;
            m_OnlineNodeList = a_OnlineNodeList;

            ICollection<string> collection = a_dictOnlineCommunicationStringsToParameter.Keys;
            List<CReadWriteParameter> readWriteParameters = new List<CReadWriteParameter>(collection.Count);
            foreach (string id in collection)
            {
                CNotifyReadWriteParameter par = new CNotifyReadWriteParameter
                {
                    id = id
                };
                // Readings come back through this event and are buffered for processOnlineMode.
                par.parameterProcessedEvent += onlineMode_parameterProcessedEvent;
                readWriteParameters.Add(par);
            }
            m_ISdcBaseGUI.remoteClientConnection.readGroupCyclicRegister("ONLINE_GROUP", readWriteParameters);
            // Set only after registration returns, so a register that throws leaves online mode
            // off.
            m_bOnline = true;
        }

        /// <summary>
        /// Returns null when online mode is not active. Otherwise it clears the group if the server
        /// is still there and discards buffered readings. It then returns the node list given at
        /// start.
        /// </summary>
        internal List<IBaseTreeNode> threadStopOnlineMode()
        {
            if (!m_bOnline)
                return null;
            if (m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
                m_ISdcBaseGUI.remoteClientConnection.clearGroup("ONLINE_GROUP");
            m_bOnline = false;
            lock (m_onlineReadedParametersList)
            {
                m_onlineReadedParametersList.Clear();
            }
            return m_OnlineNodeList;
        }

        /// <summary>
        /// Each pass handles online readings, then drains the command queue. After termination the
        /// device and then the server are disconnected.
        /// </summary>
        protected override int workerMain()
        {
            while (!m_bTerminate)
            {
                // Returns after 10 ms or when signalled, so online readings are handled even while
                // no command arrives.
                m_StartCommunicationItemsAutoResetEvent.WaitOne(10, false);

                processOnlineMode();

                // Drains the whole queue before the next wait; a terminate request ends the drain
                // between commands.
                bool processNextItem = true;
                while (processNextItem)
                {
                    if (m_bTerminate)
                        break;
                    CTV4BaseCommunicationCommand nextCommand = null;
                    lock (m_CommunicationCommandQueue)
                    {
                        if (m_CommunicationCommandQueue.Count > 0)
                            nextCommand = m_CommunicationCommandQueue.Dequeue();
                    }
                    if (nextCommand == null)
                    {
                        processNextItem = false;
                        continue;
                    }

                    try
                    {
                        // A stop request that meets a new command while online takes the
                        // application offline first; the flag is then cleared so it does not stop
                        // this command.
                        if (CTV4ApplicationControlManager.applicationControlManager.isOnlineMode &&
                            stopCommunication)
                        {
                            CTV4ApplicationControlManager.applicationControlManager.goOffline();
                        }
                        stopCommunication = false;
                        bool requestParameterTreeInvalidate, requestContinue;
                        bool bRefresh = nextCommand.execute(out requestParameterTreeInvalidate,
                            out requestContinue);
                        // A command that asks to continue goes back to the tail with no callback
                        // or event yet, so commands queued meanwhile run before its next step.
                        if (requestContinue)
                        {
                            addNewCommunicationCommand(nextCommand);
                            continue;
                        }
                        // The callback reports success only on the final step; events report
                        // VERSION_CONVERTED when the command asked for a tree invalidate.
                        if(nextCommand.callback != null && nextCommand.isFinalStep)
                        {
                            nextCommand.callback(true, requestParameterTreeInvalidate, nextCommand.isTerminatedByUser, false, nextCommand.tag);
                        }
                        if (nextCommand.fireEvents)
                        {
                            if (requestParameterTreeInvalidate)
                                threadOnCommunicationDone(nextCommand, null, bRefresh, CommunicationResultType.VERSION_CONVERTED);
                            else
                                threadOnCommunicationDone(nextCommand, null, bRefresh, CommunicationResultType.NO_ERROR);
                        }
                    }
                    catch (CGetLastErrorException ex)
                    {
                        // A failure cancels every queued command, whose callbacks are told so,
                        // before this command's own failure is reported with the localized error
                        // text.
                        clearQueueWithError();
                        if (nextCommand.callback != null)
                            nextCommand.callback(false, false, nextCommand.isTerminatedByUser, false, nextCommand.tag);
                        if (nextCommand.fireEvents)
                            threadOnCommunicationDone(nextCommand, ex.ToString(m_strLanguage), true,
                                CommunicationResultType.ERROR, null);
                    }
                    catch (Exception ex)
                    {
                        // Other exceptions take the same path but report the message and pass the
                        // exception along.
                        clearQueueWithError();
                        if (nextCommand.callback != null)
                            nextCommand.callback(false, false, nextCommand.isTerminatedByUser, false, nextCommand.tag);
                        if (nextCommand.fireEvents)
                            threadOnCommunicationDone(nextCommand, ex.Message, true, CommunicationResultType.ERROR, ex);
                    }
                }
            }
            if (isDeviceConnectionOpen)
                threadDisconnectFromDevice(null);
            if (m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
                threadDisconnectFromServer(null);
            return 0;
        }

        /// <summary>
        /// Snapshot and clear under the lock, then run callbacks after it is released; this is the
        /// only path that passes true as the fourth callback argument.
        /// </summary>
        private void clearQueueWithError()
        {
            List<CTV4BaseCommunicationCommand> ad;
            lock (m_CommunicationCommandQueue)
            {
                ad = new List<CTV4BaseCommunicationCommand>(m_CommunicationCommandQueue);
                m_CommunicationCommandQueue.Clear();
            }
            foreach (CTV4BaseCommunicationCommand element in ad)
            {
                if (element.callback != null)
                    element.callback(false, false, false, true, element.tag);
            }
        }

        /// <summary>
        /// Hands the invoke object to the base before stopping; setting the event wakes the worker
        /// at once so it re-checks its terminate flag.
        /// </summary>
        public override void stopThread()
        {
            m_IInvokeObject = communicationManager.applicationControlManager.invokeObject;
            base.stopThread();
            m_StartCommunicationItemsAutoResetEvent.Set();
        }

        /// <summary>
        /// After the worker has ended, a server connection still open is closed here as well.
        /// </summary>
        public override void waitForTerminate(bool a_bDoEvents)
        {
            base.waitForTerminate(a_bDoEvents);
            if (m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
                m_ISdcBaseGUI.remoteClientConnection.disconnectFromServer();
        }

        /// <summary>
        /// Binds each distinct SIF of the database directories to the current connection and
        /// refreshes it, on the invoke thread when one exists and directly otherwise.
        /// </summary>
        private void setSifsCommunication(CTV4DatabaseFunctions a_databaseFunctions)
        {
            MethodInvoker methodInvoker = delegate
            {
                HashSet<ISIFDataCoreWrapper> hashSet = new HashSet<ISIFDataCoreWrapper>();
                foreach (CTV4Directory value in a_databaseFunctions.database.directoryTable.directories.Values)
                {
                    if (!hashSet.Contains(value.sif))
                    {
                        hashSet.Add(value.sif);
                        value.sif.setCommunication(m_ISdcBaseGUI.remoteClientConnection);
                        value.sif.updateToSIF();
                    }
                }
            };
            if (communicationManager.applicationControlManager.invokeObject == null)
                methodInvoker();
            else
                communicationManager.applicationControlManager.invokeObject.invoke(methodInvoker);
        }
        /// <summary>
        /// Buffers each cyclic reading for the worker and ignores readings once online mode is off.
        /// </summary>
        private void onlineMode_parameterProcessedEvent(object sender, EventArgs e)
        {
            if (!m_bOnline)
                return;
            CNotifyReadWriteParameter par = (CNotifyReadWriteParameter)sender;
            if (par.timeStamp < m_nOnlineProcessingLimitTimeStamp)
                return; // older than last processed Onlinecycle from user read/write -> skip
            // An error reading raises a device-error problem and is still buffered, so its error
            // text reaches the parameters.
            if (par.errorEnum == RWParameterErrorEnum.ERROR)
            {
                onOnlineModeProblem(COnlineProblemEventArgs.OnlineModeProblemType.DEVICE_ERROR);
            }
            lock (m_onlineReadedParametersList)
            {
                m_onlineReadedParametersList.Add(par);
            }
        }

        /// <summary>
        /// The guard is set before posting and cleared by the posted delegate after the handler has
        /// run; problems raised in between are dropped.
        /// </summary>
        internal void onOnlineModeProblem(COnlineProblemEventArgs.OnlineModeProblemType a_onlineModeProblemType)
        {
            if (m_bInOnlineModeProblem)
                return;

            m_bInOnlineModeProblem = true;
            if(onlineModeProblemEvent != null)
            {
                communicationManager.applicationControlManager.invokeObject.beginInvoke(new Action(delegate
                {
                    // Subscribers are checked again because the delegate runs later on the invoke
                    // thread.
                    if (onlineModeProblemEvent != null)
                        onlineModeProblemEvent(this, new COnlineProblemEventArgs(a_onlineModeProblemType));
                    m_bInOnlineModeProblem = false;
                }));
            }
        }

        /// <summary>
        /// One online pass over the buffered readings. Pre-read, assign and post-read steps each
        /// run synchronously on the invoke thread, followed by PmA error filling and global
        /// validation. The in-processing flag covers the whole pass so pauseDatabaseProcessing can
        /// wait for it.
        /// </summary>
        private void processOnlineMode()
        {
            List<CNotifyReadWriteParameter> parameterList;
            if (!m_bOnline)
                return;

            // A lost server raises a problem, but readings already buffered are still processed.
            if(!m_ISdcBaseGUI.remoteClientConnection.isServerConnected)
            {
                onOnlineModeProblem(COnlineProblemEventArgs.OnlineModeProblemType.CONNECTION_BROKEN);
            }

            // Readings are taken under the lock, skipping those below the limit timestamp or with
            // ids no longer in the online map; the buffer is cleared in every case.
            lock (m_onlineReadedParametersList)
            {
                if (m_onlineReadedParametersList.Count == 0)
                    return;
                parameterList = new List<CNotifyReadWriteParameter>(m_onlineReadedParametersList.Count);
                foreach (CNotifyReadWriteParameter par in m_onlineReadedParametersList)
                {
                    if (par.timeStamp >= m_nOnlineProcessingLimitTimeStamp &&
                        m_DictOnlineCommunicationStringsToParameter.ContainsKey(par.id))
                    {
                        parameterList.Add(par);
                    }
                }
                m_onlineReadedParametersList.Clear();
            }
            // When paused, the readings just taken are discarded rather than kept for later.
            if (m_nPauseDatabaseProcessing > 0)
                return;
            m_bInDatabaseProcessing = true;
            try
            {
                List<CTV4CommunicationParameter> allCommunicationParams =
                    new List<CTV4CommunicationParameter>(parameterList.Count);

                bool bError = false;

                foreach (CNotifyReadWriteParameter par in parameterList)
                {
                    // One id can feed several communication parameters.
                    allCommunicationParams.AddRange(m_DictOnlineCommunicationStringsToParameter[par.id]);
                }

                // Each parameter's listed partners come before it: for cp with entries X and Y the
                // list grows by X, Y, cp.
                List<CTV4CommunicationParameter> allAffectedStuff = 
                    new List<CTV4CommunicationParameter>(allCommunicationParams.Count);

                foreach (CTV4CommunicationParameter cp in allCommunicationParams)
                {
                    foreach (CTV4CommunicationParameter parA in m_OnlineAPtoPmADict[cp])
                    {
                        allAffectedStuff.Add(parA);
                    }
                    allAffectedStuff.Add(cp);
                }

                // Every parameter is reset before any pre-read starts.
                communicationManager.applicationControlManager.invokeObject.invoke(new invokePrePostDelegate(delegate(List<CTV4CommunicationParameter> args)
                {
                    isInOnlineInvoke = true;
                    try
                    {
                        foreach (CTV4CommunicationParameter parA in args)
                        {
                            parA.reset();
                        }
                        foreach (CTV4CommunicationParameter parA in args)
                        {
                            parA.executePreRead();
                        }
                    }
                    finally
                    {
                        isInOnlineInvoke = false;
                    }
                }), allAffectedStuff);

                {
                    // Only parameters whose pre function succeeded take the reading. An OK reading
                    // sets value and device time; any other sets the interface's error text and
                    // marks the pass as failed.
                    MethodInvoker readDelegate = new MethodInvoker(delegate
                    {
                        DateTime currentTime = DateTime.Now;
                        foreach (CNotifyReadWriteParameter par in parameterList)
                        {
                            foreach (CTV4CommunicationParameter cp in m_DictOnlineCommunicationStringsToParameter[par.id])
                            {
                                if (cp.state != CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED)
                                    continue;
                                if (par.errorEnum == RWParameterErrorEnum.OK)
                                {
                                    cp.assignReadedValue(par.data, getLastDeviceTime(par, currentTime));
                                }
                                else
                                {
                                    cp.assignTransferError(m_ISdcBaseGUI.getParameterErrorText(par), getLastDeviceTime(par, currentTime));
                                    bError = true;
                                }
                            }
                        }
                    });
                    communicationManager.applicationControlManager.invokeObject.invoke(readDelegate);
                }

                List<CTV4CommunicationParameter> filteredPars;
                {
                    // The post step covers parameters that ended in transfer success or failure,
                    // each followed by its PmAs. Parameters without a communicationItem are marked
                    // assigned after post-read.
                    filteredPars = new List<CTV4CommunicationParameter>(allCommunicationParams.Count);
                    foreach (CTV4CommunicationParameter cp in allCommunicationParams)
                    {
                        // erreichbar auch bei Lesefehler
                        // Achtung Lesefehler kann auch schon durch anderen Online-modus ausgelöst sein!
                        if (cp.state != CTV4CommunicationParameter.TStateCommunication.TRANSFER_SUCCEEDED &&
                            cp.state != CTV4CommunicationParameter.TStateCommunication.TRANSFER_FAILED)
                            continue;
                        filteredPars.Add(cp);
                        foreach (CTV4CommunicationParameter cpa in CTV4DatabaseFunctions.getPmAs(cp, m_OnlineCommParametersDict.Values))
                        {
                            filteredPars.Add(cpa);
                        }
                    }
                    communicationManager.applicationControlManager.invokeObject.invoke(new invokePrePostDelegate(delegate(List<CTV4CommunicationParameter> args)
                    {
                        isInOnlineInvoke = true;
                        try
                        {
                            foreach (CTV4CommunicationParameter cp in args)
                            {
                                cp.executePostRead();
                                if (String.IsNullOrEmpty(cp.parameter.communicationItem))
                                {
                                    cp.changeToAssigned(DateTime.Now);
                                }
                            }
                        }
                        finally
                        {
                            isInOnlineInvoke = false;
                        }
                    }), filteredPars);
                }


                // Fill all PMA
                CTV4DatabaseFunctions.setPmAErrorMessagesOnAPErrors(m_OnlineCommParametersDict, DateTime.Now);

                // Global validation runs once per pass on the invoke thread with the communication
                // action plus a tree-invalidate request.
                communicationManager.applicationControlManager.invokeObject.invoke(new invokeGlobalValidateDelegate(m_OnlineDatabaseFunctions.executeGlobalValidate), m_OnlineDatabaseFunctions.getCommunicationTV4Action() | TTV4Action.REQUEST_OBJECT_TREE_INVALIDATE);

                // A failed post function on a parameter with statusFlag set reports an application
                // problem; the guard in onOnlineModeProblem keeps this to one pending
                // notification.
                foreach (CTV4CommunicationParameter cp in filteredPars)
                {
                    if (cp.state == CTV4CommunicationParameter.TStateCommunication.POST_FUNCTION_FAILED &&
                        cp.parameter.statusFlag)
                    {
                        onOnlineModeProblem(COnlineProblemEventArgs.OnlineModeProblemType.APPLICATION);
                    }
                }

                // Transfer errors end online mode only when the application is set to stop on
                // error.
                if (bError && CTV4ApplicationControlManager.applicationControlManager.stopOnlineModeOnError)
                {
                    CTV4ApplicationControlManager.applicationControlManager.goOffline();
                }
            }
            finally
            {
                // Cleared in finally, so a pass that throws cannot block pauseDatabaseProcessing.
                m_bInDatabaseProcessing = false;
            }
        }

        /// <summary>
        /// Starts an asynchronous read or write of the group ASYNCHRON and polls it to completion,
        /// feeding the percentage into progress. Afterwards it raises the online limit timestamp.
        /// </summary>
        private void doAsyncGroupAction(IList<CReadWriteParameter> a_readWriteParameters, bool a_bWrite, string a_strAction, out bool a_bTerminatedByUser, object a_tag)
        {
            a_bTerminatedByUser = false;
            m_nCurrentProgressInPercent = 0;
            // The progress count is set before the empty checks, so an empty call still resets the
            // group share.
            m_nProgressCount = a_readWriteParameters == null ? 0 : a_readWriteParameters.Count;
            if (a_readWriteParameters == null)
                return;
            if (a_readWriteParameters.Count == 0)
                return;
            if (a_bWrite)
            {
                m_ISdcBaseGUI.remoteClientConnection.writeGroupAsync("ASYNCHRON", a_readWriteParameters);
            }
            else
            {
                m_ISdcBaseGUI.remoteClientConnection.readGroupAsync("ASYNCHRON", a_readWriteParameters);
            }
            byte nProgress = 0;
            RWParameterErrorEnum state;
            do
            {
                // Stop is checked before each sleep. The group is aborted and cleared, the flag
                // consumed and termination reported, and the limit timestamp stays unchanged.
                if (stopCommunication)
                {
                    m_ISdcBaseGUI.remoteClientConnection.abortAsyncGroupAction("ASYNCHRON");
                    m_ISdcBaseGUI.remoteClientConnection.clearGroup("ASYNCHRON");
                    stopCommunication = false;
                    a_bTerminatedByUser = true;
                    return;
                }
                // Sleeps the poll interval, then reports progress with the error flag set when the
                // group state is not OK.
                Thread.Sleep(m_nUpdateTime);
                m_ISdcBaseGUI.remoteClientConnection.getAsyncGroupState("ASYNCHRON", out state, out nProgress);
                m_nCurrentProgressInPercent = nProgress;
                threadOnProgressChanged(a_strAction, state != RWParameterErrorEnum.OK, a_tag);
            }
            while (nProgress < 100);
            m_ISdcBaseGUI.remoteClientConnection.clearGroup("ASYNCHRON");
            // Raises the limit to the newest parameter timestamp: readings stamped 500 and 800
            // with limit 600 give 800, so online readings older than this action are ignored.
            foreach (CReadWriteParameter par in a_readWriteParameters)
            {
                if(m_nOnlineProcessingLimitTimeStamp<par.timeStamp)
                    m_nOnlineProcessingLimitTimeStamp = par.timeStamp;
            }
        }
        /// <summary>
        /// Delegate types used to send calls through the invoke object; each signature matches the
        /// method it wraps.
        /// </summary>
        private delegate void showAddressingDialogDelegate();

        private delegate void showServerDialogDelegate(CTV4DatabaseFunctions a_databaseFunctions, bool a_bShowAlways);

        private delegate void showConnectionDialogDelegate();

        private delegate void showOtherDialogDelegate(int a_nOtherDialogId);

        private delegate void invokeGlobalValidateDelegate(TTV4Action a_tv4Action);

        private delegate void invokePrePostDelegate(List<CTV4CommunicationParameter> args);
    }
}
