/*
 * Holds module-wide state for a parameter database. It loads a per-module XML string table and
 * answers translateString from it, hands host objects to callers by string token, and sets
 * selected parameter tree nodes to their default, minimum or maximum values. It also turns bursts
 * of write notifications for a watched XML file into a single xmlFileChangedEvent. A stack of
 * actions, bound to one thread, tells callers which action is running and raises
 * tv4ActionChangedEvent when its top changes. Parameter pre- and post-edit hooks run through
 * CTV4DelayMethodInvoker, which calls a hook again after showing any message boxes it asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.Common;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TurboDataSet;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.CommunicationUtils;

using System.IO;
using System.Threading;
using System.Windows;
using IXRIRIO.BaseResourceManager;

using Microsoft.Win32;



namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Combines the core database with the operating-mode queries for user level, current action
    /// and allowed actions.
    /// </summary>
    public abstract class CTV4BaseDatabase : CBaseDatabase, IOperatingMode
    {
        private string m_strApplicationTitle;
        /// <summary>
        /// Language whose table is actually loaded; it changes only after loadLanguageTable has
        /// read a file.
        /// </summary>
        private string m_strCurrentLanguage;
        /// <summary>
        /// Language last requested through the language setter; it differs from
        /// m_strCurrentLanguage while languageFilePath is still unset.
        /// </summary>
        private string m_strNewLanguage;

        ///<summary>
        ///table with language-items
        ///</summary>
        private CTurboDataTable m_languageTable;
        /// <summary>
        /// Watches the file given to setXMLFileName; each call disposes the previous watcher and
        /// creates a new one.
        /// </summary>
        private FileSystemWatcher m_fileSystemWatcher;
        private string m_strLanguageFilePath;
        /// <summary>
        /// Nested actions in progress; the top entry is the current tv4Action, and each
        /// pushTV4Action needs a matching popTV4Action.
        /// </summary>
        private Stack<TTV4Action> m_tv4ActionStack = new Stack<TTV4Action>();
        private bool m_bForceLoadLanguageTable = false;
        private string m_strModuleKey;

        public IMessageBoxProvider messageBoxProvider
        {
            get;
            set;
        }

        public bool loadedFromMainPath
        {
            get;
            set;
        }

        /// <summary>
        /// Forwards to applicationControlManager, so that wrapper must be assigned before this
        /// property is read or written.
        /// </summary>
        public IInvokeObject invokeObject
        {
            get
            {
                return applicationControlManager.invokeObject;
            }
            set
            {
                applicationControlManager.invokeObject = value;
            }
        }

        private CTV4SettingsDatabase m_settingsDb;

        public override string applicationTitle
        {
            get
            {
                return m_strApplicationTitle;
            }
            set
            {
                m_strApplicationTitle = value;
            }
        }

        /// <summary>
        /// Thread that made the first pushTV4Action; later pushes and pops from any other thread
        /// throw.
        /// </summary>
        private Thread m_mainThread; //Used to identify backthreading errors

        public event EventHandler tv4ActionChangedEvent;

        internal CApplicationRemoteControlWrapper applicationControlManager
        {
            get;
            set;
        }

        public override string language
        {
            get
            {
                return m_strCurrentLanguage;
            }
            set
            {
                // Compares against the requested language, not the loaded one, so setting the same
                // value twice does nothing. onLanguageChanged still fires when the table cannot be
                // loaded yet because languageFilePath is unset.
                if (m_strNewLanguage != value)
                {
                    m_strNewLanguage = value;
                    loadLanguageTable();
                    onLanguageChanged();
                }
            }
        }

        public event EventHandler moduleLoadedInDefaultLanguageEvent;

        public Func<bool> isCommunicationAbortedDelegate
        {
            get;
            set; 
        }

        public string moduleDirectory
        {
            get;
            set;
        } = "";

        public bool isDebugMode
        {
            get;
            set;
        }

        /// <summary>
        /// When set, translated strings carry their numeric ID in front; read once per process by
        /// the static constructor.
        /// </summary>
        private static bool m_bShowStringIDs;

        /// <summary>
        /// Reads the showStringIDs value under the local-machine software key, and any nonzero
        /// integer turns the ID prefix on. A missing key or value, or a SecurityException on
        /// access, leaves it off.
        /// </summary>
        static CTV4BaseDatabase()
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IXRIRIO AG");
                if (key != null)
                {
                    object oValue = key.GetValue("showStringIDs");
                    if (oValue != null)
                    {
                        if ((int)oValue != 0)
                        {
                            m_bShowStringIDs = true;
                        }
                    }
                    key.Close();
                }
            }
            catch (System.Security.SecurityException)
            {
            }

        }

        /// <summary>
        /// Installs the invoker with a back reference, so pre- and post-edit hooks can show message
        /// boxes through this database's messageBoxProvider.
        /// </summary>
        public CTV4BaseDatabase() : base ()
        {
            delayMethodInvoker = new CTV4DelayMethodInvoker() { database = this };
        }

        public void init()
        {

        }

        /// <summary>
        /// Looks the ID up in the first column of the language table and returns the second column.
        /// Example: ID 42 with text Pressure yields Pressure, or $42:Pressure when string IDs are
        /// shown; an ID missing from the table yields $42.
        /// </summary>
        public override string translateString(int a_nID)
        {
            string strID = a_nID.ToString();

            ///String Handling
            if (m_languageTable == null)
            {
                // If language or path is still unset, loading returns early and the table stays
                // null, so the ID is returned as unknown.
                loadLanguageTable();
                if (m_languageTable == null)
                {
                    return "$" + strID;
                }
            }

            int nRecord = m_languageTable.findRowIndex(0, strID);
            string strDisplayValue;

            if (nRecord == -1)
            {
                strDisplayValue = "$" + strID;
            }
            else
            {
                strDisplayValue = m_languageTable.getItem(1, nRecord);
                if (m_bShowStringIDs)
                {
                    strDisplayValue = "$" + strID + ":" + strDisplayValue;
                }
            }


            return strDisplayValue;
        }

        /// <summary>
        /// Lets code that only holds the base database reach host objects by token. Tokens are
        /// matched exactly and case-sensitively, and unknown tokens give null.
        /// </summary>
        public override object getAdditionalValue(string a_strTolken)
        {
            switch (a_strTolken)
            {
                case "ModuleDirectory":
                    return moduleDirectory;
                case "DebugMode":
                    return isDebugMode;
                case "wpfFrameworkElement":
                    return wpfFrameworkElement;
                case "EasyCommunicationAdapter":
                    // Creates a new adapter on every request, taken from the global application
                    // control manager rather than this database's applicationControlManager.
                    return CTV4ApplicationControlManager.applicationControlManager.communicationManager.communicationThread.createNewEasyCommunicationAdapter() ;
                case "ApplicationRemoteControl":
                    return applicationControlManager;
                case "OperatingMode":
                    return this;
                case "MessageBoxProvider":
                    return messageBoxProvider;
                case "ModuleKey":
                    return moduleKey;
                case "ModuleFullKey":
                    return moduleFullKey;
                case "ModuleName":
                    return moduleName;
                case "ApplicationTitle":
                    return m_strApplicationTitle;
                case "IsCommunicationAbortedDelegate":
                    return isCommunicationAbortedDelegate;
                case "ClientServerContext":
                    // This database always reports the client side of the client/server context.
                    return EClientServerContexts.client;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Only the two tokens below can be set and any other token is ignored. A value of the
        /// wrong type throws InvalidCastException from the cast.
        /// </summary>
        public override void setAdditionalValue(string a_strTolken, object a_object)
        {

            switch (a_strTolken)
            {
                case "wpfFrameworkElement":
                    wpfFrameworkElement = (FrameworkElement)a_object;
                    break;
                case "MessageBoxProvider":
                    messageBoxProvider = (IMessageBoxProvider)a_object;
                    break;
            }
        }

        /// <summary>
        /// After the base handling, a rebuild of all views is signalled only when
        /// isVersion42OrNewer is true.
        /// </summary>
        protected override void onUserLevelChanged()
        {
            base.onUserLevelChanged();
            if (isVersion42OrNewer == true)
            {
                viewChangeManager.signalRebuildAll();
            }
        }

        ///<summary>
        ///Reread language-table
        ///</summary>
        private void loadLanguageTable()
        {
            //do nothing of some data is not available
            if (m_strNewLanguage == null)
            {
                return;
            }
            if (m_strLanguageFilePath == null)
            {
                return;
            }

            //do nothing, if language has not changed
            if (m_strNewLanguage == m_strCurrentLanguage && m_bForceLoadLanguageTable == false)
            {
                return;
            }

            // Reads moduleName_language.xml from languageFilePath; for module Pump and language
            // fra that is Pump_fra.xml. If that file is not available it reads Pump_eng.xml
            // instead and raises moduleLoadedInDefaultLanguageEvent.
            CTurboDataSet tdsLanguage = new CTurboDataSet();

            if (CTurboDataSet.isFileAvailable(System.IO.Path.Combine(m_strLanguageFilePath, moduleName + "_" + m_strNewLanguage + ".xml")) == true)
            {
                tdsLanguage.readXml(System.IO.Path.Combine(m_strLanguageFilePath, moduleName + "_" + m_strNewLanguage + ".xml"));
            }
            else
            {
                // The requested name is still cached as current below, so asking again for the
                // same language does not retry its file.
                tdsLanguage.readXml(System.IO.Path.Combine(m_strLanguageFilePath, moduleName + "_eng.xml"));
                moduleLoadedInDefaultLanguageEvent?.Invoke(this, EventArgs.Empty);
            }


            // Only the _LANGUAGE table of the file is kept.
            m_languageTable = tdsLanguage.getTable("_LANGUAGE");

            // Fills rows marked $$ from the English file before the table is used for lookups.
            replacePlaceholdersWithEnglish();

            //cache active language
            m_strCurrentLanguage = m_strNewLanguage;
            // Clearing the force flag here means a forced reload happens only once.
            m_bForceLoadLanguageTable = false;
        }

        /// <summary>
        /// Rows whose Name is exactly $$ mark untranslated texts, and each one takes the Name of
        /// the row with the same ID in moduleName_eng.xml. IDs missing from the English file keep
        /// $$. If that file does not exist, nothing is replaced.
        /// </summary>
        private void replacePlaceholdersWithEnglish()
        {
            if (m_strNewLanguage == "eng")
            {
                return; //English is base language
            }
            if (m_languageTable.findRowIndex("Name", "$$") < 0)
            {
                return; //No placeholders set at all.
            }

            //read English table
            CTurboDataSet tdsLanguage = new CTurboDataSet();
            string strPath = System.IO.Path.Combine(m_strLanguageFilePath, moduleName + "_eng.xml");
            if (!File.Exists(strPath))
            {
                return;
            }
            tdsLanguage.readXml(strPath);
            CTurboDataTable ltableEnglish = tdsLanguage.getTable("_LANGUAGE");

            foreach (int nRowIndex in m_languageTable.findRowIndexes("Name", "$$"))
            {
                string strLanguageID = m_languageTable.getItem("ID", nRowIndex);

                int nEnglishRowIndex = ltableEnglish.findRowIndex("ID", strLanguageID);

                if (nEnglishRowIndex >= 0)
                {
                    string replacementVal = ltableEnglish.getItem("Name", nEnglishRowIndex);
                    m_languageTable.setItem("Name", nRowIndex, replacementVal);
                }
            }
        }



        /// <summary>
        /// Sets a selection of tree nodes to the value specified
        /// </summary>
        /// <param name="a_Node">The treenode selected</param>
        /// <param name="a_ParameterValue">default...minValue or maxValue</param>
        private void setTreeNodesToSpecialValueInternal(IBaseTreeNode a_Node, TSpecialParameterValue a_ParameterValue)
        {
            // A parameter is set directly. A directory applies the value to each parameter node
            // returned by getAllTreeNodesInDirectory(true) and skips its directory nodes.
            // Parameter table items are ignored, and any other type throws.
            switch (a_Node.treeItemType)
            {
                case TTreeItemTypes.parameter:
                    setParameterTreeNodeToSpecialValue(a_Node, a_ParameterValue);
                    break;

                case TTreeItemTypes.directory:
                    IBaseTreeNode[] aAllTreeNodes = ((CTV4DirectoryTreeNode)a_Node).getAllTreeNodesInDirectory(true);

                    //Update all treenodes
                    foreach (IBaseTreeNode tmpNode in aAllTreeNodes)
                    {
                        if (tmpNode.treeItemType == TTreeItemTypes.parameter)
                        {
                            setParameterTreeNodeToSpecialValue(tmpNode, a_ParameterValue);
                        }
                    }
                    break;

                default:
                    throw new Exception("Unknown nodetype");
                case TTreeItemTypes.parameterTableItem:
                    break;
            }

        }

        /// <summary>
        /// Sets a Parameter treenode to the value specified
        /// </summary>
        /// <param name="a_Node">The treenode selected</param>
        /// <param name="a_ParameterValue">default...minValue or maxValue</param>
        private void setParameterTreeNodeToSpecialValue(IBaseTreeNode a_Node, TSpecialParameterValue a_ParameterValue)
        {
            // Locked nodes and nodes whose parameter has actionFlag set are left unchanged.
            if (a_Node.isItemLocked == false && a_Node.treeItemParameter.actionFlag == false)
            {
                // Kept so the change can be undone when postEdit rejects it.
                string strCurrentValue = a_Node.treeItemParameter.Value;

                // preEdit can veto the change; because it runs through the delay invoker, it may
                // show message boxes first.
                if (delayMethodInvoker.invokeActionMethod(a_Node.treeItemParameter.preEdit) == true)
                {
                    ((ITV4Parameter)a_Node.treeItemParameter).parameterSource = TParameterDataSource.vis_user;
                    switch (a_ParameterValue)
                    {
                        case TSpecialParameterValue.defaultValue:
                            a_Node.treeItemParameter.Value = a_Node.treeItemParameter.defaultValue;
                            break;

                        case TSpecialParameterValue.minValue:
                            // Min and max are turned into text and passed through
                            // getProcessedFromRaw before setProcessed stores them, whereas the
                            // default is assigned to Value directly.
                            a_Node.treeItemParameter.setProcessed(a_Node.treeItemParameter.getProcessedFromRaw(a_Node.treeItemParameter.minValue.ToString()));
                            break;

                        case TSpecialParameterValue.maxValue:
                            a_Node.treeItemParameter.setProcessed(a_Node.treeItemParameter.getProcessedFromRaw(a_Node.treeItemParameter.maxValue.ToString()));
                            break;

                        default:
                            {
                                throw new Exception("Unknown TSpecialParameterValue");
                            }
                    }

                    // The rollback only restores Value; parameterSource stays vis_user.
                    if (delayMethodInvoker.invokeActionMethod(a_Node.treeItemParameter.postEdit) == false)
                    {
                        //Set Editflags to old CN-Value
                        a_Node.treeItemParameter.Value = strCurrentValue;
                    }

                    // Once preEdit has accepted, this is cleared whether postEdit accepted the
                    // change or rolled it back.
                    a_Node.treeItemParameter.errorMessage = null;

                }
            }
        }

        /// <summary>
        /// Sets all tree nodes of the specified List to the specified value
        /// </summary>
        /// <param name="a_NodeList">List of selectable Nodes</param>
        /// <param name="a_ParameterValue">Default, min or max</param>
        public void setTreeNodesToSpecialValue(ICollection<IBaseTreeNode> a_NodeList, TSpecialParameterValue a_ParameterValue)
        {
            // A null list does nothing: no action is pushed and no validation runs.
            if (a_NodeList == null)
            {
                return;
            }

            // The enter action is current while values are set, so handlers reading tv4Action see
            // it. It is popped again before globalValidate runs.
            this.pushTV4Action(TTV4Action.enter);

            foreach (IBaseTreeNode tmpNode in a_NodeList)
            {
                setTreeNodesToSpecialValueInternal(tmpNode, a_ParameterValue);
            }

            this.popTV4Action();

            // Validation runs once for the whole selection rather than once per node.
            currentMainTable.globalValidate();
        }

        /// <summary>
        /// Checks whether the supplied language is available
        /// </summary>
        /// <param name="a_strLanguage">Name of language to be checked</param>
        /// <returns></returns>
        public bool isLanguageAvailable(string a_strLanguage)
        {
            //check whether language file exists
            return System.IO.File.Exists(System.IO.Path.Combine(m_strLanguageFilePath, moduleName + "_" + a_strLanguage + ".xml"));
        }

        ///<summary>
        ///Extend tree-node-selection by child-nodes if it contains a directory
        ///</summary>
        ///<param name="a_treeNodeList">TreeNodes-List to extend</param>
        public void extendTreeNodeListToSubParameter(IList<IBaseTreeNode> a_treeNodeList)
        {
            extendSelectionToSubParameterInternal(a_treeNodeList);
        }

        ///<summary>
        ///Extend tree-node-selection by child-nodes if it contains a directory
        ///</summary>
        ///<param name="a_List">List to extend</param>
        private void extendSelectionToSubParameterInternal(IList<IBaseTreeNode> a_List)
        {
            //tree-nodes to be added
            List<IBaseTreeNode> tmpList = new List<IBaseTreeNode>();

            // Each pass adds the direct children of every directory in the list that are not yet
            // in it, then recurses so newly added subdirectories are expanded too. Example: [A],
            // where A holds p1 and directory B, and B holds p2, becomes [A, p1, B] and then [A,
            // p1, B, p2]. The pass that adds nothing ends the recursion.
            foreach (IBaseTreeNode treeNode in a_List)
            {
                if (treeNode.treeItemType == TTreeItemTypes.directory)
                {
                    foreach (IBaseTreeNode subParameter in treeNode.childNodes)
                    {
                        //if not already in list...
                        if (a_List.Contains(subParameter) == false)
                        {
                            tmpList.Add(subParameter);
                        }
                    }        
                }
            }
            //if items to be added are available
            if (tmpList.Count>0)
            {
                foreach(IBaseTreeNode tmpNode in tmpList)
                {
                    a_List.Add(tmpNode);
                }
                extendSelectionToSubParameterInternal(a_List);
            }
        }

        /// <summary>
        /// Reads the TV4 settings database from "module name"_TV4Settings.xml and stores stores it in member m_settingsDb
        /// </summary>
        public void loadTV4SettingsDatabase()
        {
            // moduleDirectory defaults to an empty string, which makes the path relative to the
            // working directory. When the file is missing, m_settingsDb keeps whatever it held
            // before.
            string settingsDbFilename = Path.Combine(moduleDirectory, moduleName + "_TV4Settings.xml");

            if (File.Exists(settingsDbFilename))
            {
                m_settingsDb = new CTV4SettingsDatabase(settingsDbFilename, this);
            }
        }

        ///<summary>
        ///Sets XML-File-Name
        ///</summary>
        ///<param name="a_strXMLFileName">Filename of the XML file</param>
        public void setXMLFileName(string a_strXMLFileName)
        {
            //Dispose Watcher, if its not needed any more 
            if (this.m_fileSystemWatcher != null)
            {
                // Only one file is watched at a time, so the old watcher is disposed before the
                // new one is made.
                m_fileSystemWatcher.Dispose();
                m_fileSystemWatcher = null;
            }

            if (m_xmlFileChangedTimer == null)
            {
                // The debounce timer is created once and shared across calls. It ticks every 500
                // ms from now on, whether or not a change is pending.
                m_xmlFileChangedTimer = new Timer(new TimerCallback(xmlFileChangedTimerHandler), null, 0, 500);
            }
           
            this.m_fileSystemWatcher = new FileSystemWatcher(Path.GetDirectoryName(a_strXMLFileName),Path.GetFileName(a_strXMLFileName));
            
            // Only the Changed event is handled, and only for last-write changes.
            this.m_fileSystemWatcher.NotifyFilter = NotifyFilters.LastWrite;
            this.m_fileSystemWatcher.Changed += new FileSystemEventHandler(m_fileSystemWatcher_Changed);            
            this.m_fileSystemWatcher.EnableRaisingEvents = true;
        }

        public string languageFilePath
        {
            get
            {
                return m_strLanguageFilePath;
            }
            set
            {
                // Setting the path reloads the table when a language has already been requested,
                // which covers a language set before the path.
                m_strLanguageFilePath = value;
                loadLanguageTable();
            }
        }

        private Timer m_xmlFileChangedTimer;

        /// <summary>
        /// Time of the latest write not yet reported; DateTime.MinValue means nothing is pending.
        /// </summary>
        private DateTime m_xmlFileLastChange = DateTime.MinValue;

        /// <summary>
        /// Runs on a thread-pool thread every 500 ms and raises xmlFileChangedEvent once the last
        /// write is more than 500 ms old, so a burst of writes gives one event. Example: with
        /// writes at 0 ms and 300 ms, a tick at 600 ms sees 300 ms and waits. A tick at 1100 ms
        /// sees 800 ms, resets the marker and raises the event once.
        /// </summary>
        private void xmlFileChangedTimerHandler(object o)
        {
            bool sendFileChangedEvent = false;

            // The lock pairs with the watcher handler, which writes the timestamp from another
            // thread.
            lock (this)
            {
                if (m_xmlFileLastChange != DateTime.MinValue)
                {
                    if ((DateTime.Now - m_xmlFileLastChange).TotalMilliseconds > 500)
                    {
                        sendFileChangedEvent = true;
                        m_xmlFileLastChange = DateTime.MinValue;
                    }
                }
            }
            if (sendFileChangedEvent)
            {
                // Raised outside the lock and on the timer thread, so handlers run there and not
                // on the UI thread.
                xmlFileChangedEvent.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler xmlFileChangedEvent;

        /// <summary>
        /// Only records the time, and the timer sends the notification. Writes are ignored while
        /// nobody subscribes to xmlFileChangedEvent.
        /// </summary>
        private void m_fileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (xmlFileChangedEvent != null)
            {
                lock (this)
                {
                    m_xmlFileLastChange = DateTime.Now;
                }
            }
        }
        public enum TSpecialParameterValue
        {
            defaultValue,
            minValue,
            maxValue
        }

        #region IOperatingModeImplementation
        public TTV4Action tv4Action
        {
            get
            {
                if (m_tv4ActionStack.Count == 0)
                {
                    return TTV4Action.none;
                }

                return m_tv4ActionStack.Peek();
            }
        }

        ///<summary>
        ///Sets new TV4-Action
        ///</summary>
        ///<param name="a_action">New TV4-Action</param>
        public void pushTV4Action(TTV4Action a_action)
        {
            lock (this)
            {
                // The first push fixes the owning thread for the rest of this object's lifetime.
                if (m_mainThread == null)
                {
                    m_mainThread = Thread.CurrentThread;
                }

                if (m_mainThread != Thread.CurrentThread)
                {
                    throw new InvalidOperationException("Cross threading error while setting TV4Action!");
                }

                TTV4Action oldAction = tv4Action;

                m_tv4ActionStack.Push(a_action);

                // The event fires only when the current action changes: pushing enter onto [enter]
                // keeps the top the same and raises nothing.
                if (oldAction != a_action)
                {
                    tv4ActionChangedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        ///<summary>
        ///Removes TV4-Action
        ///</summary>
        ///<remarks>
        ///<para>Must be called at the end of a TV4Action</para>
        ///</remarks>
        public void popTV4Action()
        {
            lock (this)
            {
                // The owning thread is recorded only by a push, so a pop before any push fails
                // with this cross-threading error rather than the empty-stack one.
                if (m_mainThread != Thread.CurrentThread)
                {
                    throw new InvalidOperationException("Cross threading error while setting TV4Action!");
                }

                if (m_tv4ActionStack.Count == 0)
                {
                    throw new InvalidOperationException("TV4Action Stack corrupt. Pop without any elements on stack!");
                }

                TTV4Action oldAction = tv4Action;

                m_tv4ActionStack.Pop();

                // Popping the top of [enter, enter] leaves enter current and raises nothing, while
                // popping the last entry changes the action to none and raises the event.
                if (oldAction != tv4Action)
                {
                    tv4ActionChangedEvent?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        ///<summary>
        ///Returns TV4-User-Level
        ///</summary>
        ///<returns>TV4-User-Level</returns>
        public int getUserLevel()
        {
            return userLevel;
        }

        ///<summary>
        ///Returns TV4-Action
        ///</summary>
        ///<returns>TV4-Action</returns>
        public TTV4Action getAction()
        {
            return tv4Action;
        }

        /// <summary>This host has no operating mode that forbids communication or online functions.</summary>
        public TAllowedOperatingModeActions getAllowedActions()
        {
            return TAllowedOperatingModeActions.NONE;
        }

        public string moduleKey
        {
            get
            {
                return m_strModuleKey;
            }
            set
            {
                m_strModuleKey = value;
            }
        }

        public string moduleFullKey
        {
            get;
            set;
        }

        public System.Windows.FrameworkElement wpfFrameworkElement
        {
            get;
            set;
        }

        internal CViewChangeManager viewChangeManager
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Runs action hooks that may need user interaction. A hook returns TResult.delayed with
    /// pending operations, and the invoker performs them and calls the hook again with the
    /// completed list.
    /// </summary>
    class CTV4DelayMethodInvoker : IDelayMethodInvoker
    {
        public CTV4BaseDatabase database
        {
            get;
            set;
        }

        /// <summary>
        /// Calls a_method with a_args plus the delayed-operation list as the last argument,
        /// repeating until the result is not delayed. Example: the first call gets an empty list
        /// and returns delayed with one showMessageBox entry. The box is shown and its result
        /// stored, and the second call receives that completed entry and can return ok.
        /// </summary>
        private IActionResult invokeDynamic(Delegate a_method, params object[] a_args)
        {
            IActionResult res;

            IList<IDelayedOperation> delayedOps = new List<IDelayedOperation>();

            while (true)
            {
                object[] invokeArgs = new object[a_args.Length + 1];

                a_args.CopyTo(invokeArgs, 0);
                invokeArgs[a_args.Length] = delayedOps;


                // DynamicInvoke wraps any exception thrown by the hook in a
                // TargetInvocationException.
                res = (IActionResult)a_method.DynamicInvoke(invokeArgs);

                if (res.result != TResult.delayed)
                {
                    return res;
                }

                // The next round passes back the list the hook returned, including the entries it
                // holds from earlier rounds.
                delayedOps = res.delayedPropertyStore;

                foreach (IDelayedOperation delayedOp in delayedOps)
                {

                    // Completed entries are skipped, so each message box is shown once even though
                    // the list is passed back on every round.
                    if (delayedOp.isCompleted == false)
                    {
                        switch (delayedOp.operationName)
                        {
                            case "showMessageBox":

                                ProviderMessageBoxResultEx messageBoxResult;

                                // Arguments are positional: three strings at indexes 0 to 2, then
                                // buttons, icon and default button. A value of the wrong type at
                                // any position throws InvalidCastException.
                                messageBoxResult = database.messageBoxProvider.Show((string)delayedOp.operationArguments[0],
                                                                                    (string)delayedOp.operationArguments[1],
                                                                                    (string)delayedOp.operationArguments[2],
                                                                                    (ProviderMessageBoxButtons)delayedOp.operationArguments[3],
                                                                                    (ProviderMessageBoxIcon)delayedOp.operationArguments[4],
                                                                                    (ProviderMessageBoxDefaultButton)delayedOp.operationArguments[5]);

                                delayedOp.isCompleted = true;
                                delayedOp.results = new object[] { messageBoxResult };

                                break;
                            default:
                                // Any other operation name ends the loop with
                                // NotImplementedException.
                                throw new NotImplementedException("Delayed operation:" + delayedOp.operationName);
                        }

                    }
                }

            }
        }

        /// <summary>
        /// Only TResult.ok counts as success, so any other non-delayed result gives false.
        /// </summary>
        public bool invokeActionMethod(Func<IList<IDelayedOperation>, IActionResult> a_method)
        {
            return invokeDynamic(a_method).result == TResult.ok;
        }

        public bool invokeActionMethod(Func<IList<IBaseParameter>, IList<IDelayedOperation>, IActionResult> a_method, IList<IBaseParameter> a_paramList)
        {
            return invokeDynamic(a_method, a_paramList).result == TResult.ok;
        }

        /// <summary>
        /// Returns the whole edit result instead of reducing it to a bool.
        /// </summary>
        public IEditActionResult invokeEditActionMethod(Func<IBaseTreeNode, IList<IDelayedOperation>, IEditActionResult> a_method, IBaseTreeNode a_ParameterTreeNode)
        {
            return (IEditActionResult)invokeDynamic(a_method, a_ParameterTreeNode);
        }

        public bool invokeVersionConversionMethod(Func<int, int, IList<IDelayedOperation>, IActionResult> a_method, int a_nFrom, int a_nTo)
        {
            return invokeDynamic(a_method, a_nFrom, a_nTo).result == TResult.ok;
        }

        public bool invokeActionMethod(Func<int, IList<IDelayedOperation>, IActionResult> a_method, int a_nIndex)
        {
            return invokeDynamic(a_method, a_nIndex).result == TResult.ok;
        }
    }
}
