/*
 * Base for commands run through a communication thread: subclasses implement execute and use the
 * shared helpers here. A command is built with its command code, arguments, final-step flag, and
 * an optional callback and tag. It then needs init with the thread, which creates its
 * database-functions object. The helpers connect to the server and the device through the thread's
 * connection manager, and raise start and version-conversion events through the communication
 * manager. They also collect auto-dependent tree nodes and read parameters, running pre-read
 * functions, the thread read, value assignment and post-read functions in that order while
 * database processing is held.
 */
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace IXRIRIO.TrovisView4Logic
{
    internal abstract class CTV4BaseCommunicationCommand
    {
        /// <summary>
        /// Caller object passed unchanged into the thread's connect, read and disconnect calls.
        /// </summary>
        internal object tag { get; private set; }

        private CTV4DatabaseFunctions m_databaseFunctions = null;

        /// <summary>
        /// Filled by threadRead through its out argument; when true, readParametersInternal returns
        /// ERROR.
        /// </summary>
        protected Boolean m_bTerminatedByUser = false;
        internal Boolean isTerminatedByUser { get { return m_bTerminatedByUser; } }

        internal TCommunicationCommand command { get; private set; }
        internal Object[] commandArgs { get; private set; }
        internal Boolean isFinalStep { get; private set; }

        /// <summary>
        /// Ensures the start event is raised at most once per command object, however often
        /// fireCommunicationCommandStart is called.
        /// </summary>
        private Boolean m_bFiredCommunicationCommandStart = false;
        /// <summary>
        /// True after construction; a subclass may clear it to suppress the start event, which is
        /// still marked as fired.
        /// </summary>
        protected Boolean fireCommunicationCommandStartEvent { get; set; }
        protected Boolean m_bFireEvents = true;

        private asyncCommunicationDelegate m_callback = null;
        public asyncCommunicationDelegate callback { get { return m_callback; } }

        /// <summary>
        /// This command's key in the thread's connection manager. connectToDevice sets it and
        /// disconnectFromDevice uses it; it is Empty until then.
        /// </summary>
        protected Guid m_guid = Guid.Empty;
        public virtual Guid guid { get { return m_guid; } }

        internal CTV4DatabaseFunctions databaseFunctions { get { return m_databaseFunctions; } }

        internal Boolean fireEvents { get { return m_bFireEvents; } }

        protected CTV4CommunicationThread communicationThread { get; private set; }

        internal abstract Boolean execute(out Boolean a_bVersionConverted, out Boolean a_bRequeue);

        internal CTV4BaseCommunicationCommand(TCommunicationCommand a_command, Object[] a_commandArgs, Boolean a_bIsFinalStep)
        {
            initInternal(null, a_command, a_commandArgs, a_bIsFinalStep, null);
        }

        internal CTV4BaseCommunicationCommand(asyncCommunicationDelegate a_callback, TCommunicationCommand a_command, Object[] a_commandArgs, Boolean a_bIsFinalStep, Object a_tag)
        {
            initInternal(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag);
        }

        /// <summary>
        /// Must run before any helper, because they all go through communicationThread and
        /// databaseFunctions, which are null until then.
        /// </summary>
        public void init(CTV4CommunicationThread a_communicationThread)
        {
            communicationThread = a_communicationThread;

            // Each command gets its own functions object, bound to the database the application
            // control manager holds when init runs.
            m_databaseFunctions = new CTV4DatabaseFunctions
            {
                database = communicationThread.communicationManager.applicationControlManager.database
            };
        }

        private void initInternal(asyncCommunicationDelegate a_callback, TCommunicationCommand a_command, Object[] a_commandArgs, Boolean a_bIsFinalStep, Object a_tag)
        {
            m_callback = a_callback;
            fireCommunicationCommandStartEvent = true;
            command = a_command;
            commandArgs = a_commandArgs;
            isFinalStep = a_bIsFinalStep;
            tag = a_tag;
        }

        /// <summary>
        /// Raises the convert-version event through the communication manager, then reads
        /// converted, which stays false unless a handler sets it.
        /// </summary>
        protected Boolean onConvertVersion(Int32 a_nVersionIndexTo, Boolean a_bWasDataModified)
        {
            CConverVersionEventArgs eventArgs = new CConverVersionEventArgs(a_nVersionIndexTo, a_bWasDataModified);
            communicationThread.communicationManager.invokeConvertVersionEvent(this, eventArgs);
            return eventArgs.converted;
        }

        protected void connectToServer()
        {
            // When the server is already connected, only the communication parameters are
            // refreshed; otherwise a full server connect runs.
            if (communicationThread.threadIsServerConnected)
            {
                communicationThread.threadSetCommunicationParameters(m_databaseFunctions);
            }
            else
            {
                communicationThread.threadConnectToServer(m_databaseFunctions, tag);
            }
        }

        protected void fireCommunicationCommandStart()
        {
            if (!m_bFiredCommunicationCommandStart)
            {
                m_bFiredCommunicationCommandStart = true;
                if (fireCommunicationCommandStartEvent)
                {
                    // The handle is created unsignalled and reaches listeners through the event
                    // arguments.
                    AutoResetEvent handle = new AutoResetEvent(false);

                    communicationThread.communicationManager.invokeCommunicationCommandStartEvent(this, new CCommunicationCommandStartEventArgs(handle));
                }
            }
        }

		/// <summary>
		/// Returns true only when this call opened the device connection. It returns false when the
		/// server cannot be reached, or when a connection is already open, in which case the GUID
		/// is just added to the shared set.
		/// </summary>
		protected Boolean connectToDevice(Guid a_guid)
		{
			m_guid = a_guid;
			// A server connect is tried first and the state is checked again afterwards, since the
			// connect may still leave the server unconnected.
			if ( !communicationThread.threadIsServerConnected )
			{
				connectToServer();
			}
			if ( !communicationThread.threadIsServerConnected )
			{
				return false;
			}

			if (communicationThread.isDeviceConnectionOpen)
			{
				communicationThread.connectionManager.connected(a_guid, false);
				return false;
			}
			communicationThread.threadConnectToDevice(m_databaseFunctions, tag);
			// Passing true clears earlier GUIDs, so a newly opened connection starts with this
			// command as its only user.
			communicationThread.connectionManager.connected(a_guid, true);
			return true;
		}

        protected void disconnectFromDevice()
        {
            // The connection closes only when this was the last registered GUID, so commands
            // sharing it keep it open for each other. An unregistered GUID leaves it open.
            if (communicationThread.connectionManager.disconnect(m_guid) && communicationThread.isDeviceConnectionOpen)
            {
                communicationThread.threadDisconnectFromDevice(tag);
            }
        }

        protected CommunicationResultType checkVersionAndStatusParams()
        {
            // The dataset is flagged inconsistent before any check. Status is read only when the
            // version check returns NO_ERROR, so VERSION_CONVERTED and ERROR skip it.
            CTV4ApplicationControlManager.applicationControlManager.setInconsistentDeviceDataset();

            CommunicationResultType crtAnswer = checkVersionParameter();
            if (crtAnswer == CommunicationResultType.NO_ERROR)
            {
                return checkStatusParameter();
            }
            // Convert or ERROR
            return crtAnswer;
        }

        /// <summary>
        /// Adds to a_autoDepNodes every tree node of every parameter that the checked nodes depend
        /// on through READ or WRITE, VISIBLE and LOCKED, with auto dependencies resolved.
        /// </summary>
        protected void addAutoDepParametersForTreeNode(IBaseTreeNode a_nodeToCheck, HashSet<IBaseTreeNode> a_autoDepNodes, Boolean a_bWrite,Boolean a_bRekursivOnSubdirectories)
        {
			IEnumerable<IBaseTreeNode> treeNodesToCheck = null;

			// read all nodes in directory and in subdirectory (a_bRecursive = true)
			if ( a_nodeToCheck.treeItemType == TTreeItemTypes.directory )
			{
				// For a directory, the checked nodes are all nodes inside it (recursively if
				// requested), plus the directory itself and each of its ancestors.
				treeNodesToCheck = ((CTV4DirectoryTreeNode)a_nodeToCheck).getAllTreeNodesInDirectory(a_bRekursivOnSubdirectories);

				// include the actual directory
				List<IBaseTreeNode> l = new List<IBaseTreeNode>();
				// Walks parentDirectoryTreeNode until null; for example, node N in directory B
				// under root R gives N, B, R.
				do
				{
					l.Add(a_nodeToCheck);
					a_nodeToCheck = a_nodeToCheck.parentDirectoryTreeNode;
				}
				while ( a_nodeToCheck != null );
				treeNodesToCheck = l.Concat(treeNodesToCheck);
			}
			else if ( a_nodeToCheck.treeItemType == TTreeItemTypes.nodeParameter )
			{
				// For a single parameter, the checked nodes are its siblings in the parent
				// directory (not recursive), plus the parameter and its ancestors. The cast
				// assumes the parent is a CTV4DirectoryTreeNode.
				treeNodesToCheck = ((CTV4DirectoryTreeNode)a_nodeToCheck.parentDirectoryTreeNode).getAllTreeNodesInDirectory(false);
				List<IBaseTreeNode> l = new List<IBaseTreeNode>();
				do
				{
					l.Add(a_nodeToCheck);
					a_nodeToCheck = a_nodeToCheck.parentDirectoryTreeNode;
				}
				while ( a_nodeToCheck != null );
				treeNodesToCheck = l.Concat(treeNodesToCheck);
			}
			else
			{
				return;
			}


            foreach (IBaseTreeNode tn in treeNodesToCheck)
            {
                //  search for dependent parameters
                String strServiceMethodName = "READ";
                if (a_bWrite)
                { 
                    strServiceMethodName = "WRITE";
                }

                // Three lookups per node: the method chosen by a_bWrite, then VISIBLE and LOCKED.
                var methodParameters = databaseFunctions.database.currentTreeTable.getDependentParameters(strServiceMethodName, tn.id, TDependencyResolveFlags.resolveAutoDependencies);
                var visibleParameters = databaseFunctions.database.currentTreeTable.getDependentParameters("VISIBLE", tn.id, TDependencyResolveFlags.resolveAutoDependencies);
                var lockedParameters = databaseFunctions.database.currentTreeTable.getDependentParameters("LOCKED", tn.id, TDependencyResolveFlags.resolveAutoDependencies);

                // A parameter can map to several tree nodes, and each of them is added.
                foreach (var parameter in methodParameters.Concat(visibleParameters.Concat(lockedParameters)))
                {
                    foreach (var ntN in databaseFunctions.database.currentTreeTable.getParameterTreeNodes(parameter))
                    {
                        if ( !a_autoDepNodes.Contains(ntN))
                        {
                            a_autoDepNodes.Add(ntN);
                        }

                    }
                }
            }
        }


        /// <summary>
        /// Without a readable version parameter the check passes; otherwise only the version is
        /// read and mapped to a version index. It checks the device's firmware: a memory module
        /// holds none (a blank one reads 0), so its data source passes.
        /// </summary>
        private CommunicationResultType checkVersionParameter()
        {
            if (m_databaseFunctions.database.currentMainTable.versionParameter == null || m_databaseFunctions.getCommunicationDataSource() == TParameterDataSource.memoryModuleDataSource)
                return CommunicationResultType.NO_ERROR;

            if (!m_databaseFunctions.database.currentMainTable.versionParameter.readFlag)
                return CommunicationResultType.NO_ERROR;

            // Taken before the version read. Its negation is passed to isVersionCompatible, and
            // the value itself goes to the conversion event.
            Boolean bDataModified = CTV4ApplicationControlManager.applicationControlManager.isModified();
            // read the version only
            CommunicationResultType answerCRT = readParametersInternal(m_databaseFunctions.database.currentTreeTable.getParameterTreeNodes(m_databaseFunctions.database.currentMainTable.versionParameter), CTV4LanguageManager.languageManager.getString("text_CheckVersion"), true, null);

            if (answerCRT == CommunicationResultType.NO_ERROR)
            {
                Int32 nReadVersion = m_databaseFunctions.database.currentMainTable.versionParameter.intValue;

                // Order of attempts for a version outside the current range: first a fitting
                // index; then the compatibility range, which is accepted without conversion; then
                // a compatible index. With no index at all, an exception is thrown.
                if (!m_databaseFunctions.database.versionTable.isVersionInCurrentVersionRange(nReadVersion))
                {
                    // use the version as the last version with same family version
                    Int32 GetVersionIndex = m_databaseFunctions.database.versionTable.getFittingVersionIndex(nReadVersion);
                    if (GetVersionIndex < 0)
                    {
                        if (m_databaseFunctions.database.versionTable.isVersionInCurrentVersionCompatibilityRange(nReadVersion))
                        {
                            CTV4ApplicationControlManager.applicationControlManager.onCompatibilityRangeUsed();
                            return CommunicationResultType.NO_ERROR;
                        }

                        // last version with same major version number, otherwise the next highest major version number
                        GetVersionIndex = m_databaseFunctions.database.versionTable.getCompatibleVersionIndex(nReadVersion);
                    }

                    if (GetVersionIndex >= 0)
                    {
                        if (m_databaseFunctions.database.versionTable.isVersionCompatible(GetVersionIndex, !bDataModified))
                        {
                            // The queue is cleared and this command's device registration is
                            // dropped before the conversion event is raised.
                            communicationThread.threadClearQueue();
                            disconnectFromDevice();

                            if (onConvertVersion(GetVersionIndex, bDataModified))
                            {
                                return CommunicationResultType.VERSION_CONVERTED;
                            }
                            // A handler that leaves converted false turns the result into ERROR.
                            return CommunicationResultType.ERROR;
                        }
                        throw new Exception(CTV4LanguageManager.languageManager.getString("error_VersionNotConvertable"));
                    }
                    else
                    {
                        // The main table's own invalid-version text takes precedence over the
                        // generic message.
                        if (!String.IsNullOrEmpty(m_databaseFunctions.database.currentMainTable.invalidVersion))
                        {
                            throw new Exception(m_databaseFunctions.database.currentMainTable.invalidVersion);
                        }
                        throw new Exception(CTV4LanguageManager.languageManager.getString("error_NoFittingVersion"));
                    }
                }

            }
            return answerCRT;
        }

        /// <summary>
        /// Removes excluded nodes from the caller's collection in place and builds communication
        /// parameters, plus those from addAllAPsToCommParametersDict. It then runs pre-read
        /// functions, reads each distinct communication string through the thread, assigns values
        /// and runs post-read functions. A parameter in the wrong state after the pre or post step
        /// gives ERROR.
        /// </summary>
        protected CommunicationResultType readParametersInternal(ICollection<IBaseTreeNode> a_parameterTreeNodes, String a_strMessageText, Boolean a_bIncompatibleMessage, IEnumerable<IBaseParameter> a_parametersNotToRead)
        {

			// The count is checked before exclusions are removed, so a collection that
			// a_parametersNotToRead empties still goes through the full read.
			if ( a_parameterTreeNodes.Count == 0 )
			{ // nothing to read, return immediately
				return CommunicationResultType.NO_ERROR;
			}

			// Returns DATABASE_LOCKED when processing cannot begin. Once it has begun, the finally
			// block always ends it, including on early returns and exceptions.
			if (!communicationThread.beginDatabaseProcessing())
            {
                return CommunicationResultType.DATABASE_LOCKED;
            }

            try
            {
                if (a_parametersNotToRead != null)
                {
					// The nodes are collected into a list first, because removing items while
					// enumerating the same collection would invalidate the enumerator.
					List<IBaseTreeNode> lRemove = a_parameterTreeNodes.Where(tn => a_parametersNotToRead.Contains(tn.treeItemParameter)).ToList();
					foreach (IBaseTreeNode tn in lRemove)
					{
						a_parameterTreeNodes.Remove(tn);
					}
                }

                COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> commParametersDict = CTV4DatabaseFunctions.generateCommParametersDict(a_parameterTreeNodes, CTV4DatabaseFunctions.TCommunicationType.read, true, databaseFunctions.getCommunicationDataSource(), false);

				CTV4DatabaseFunctions.addAllAPsToCommParametersDict(commParametersDict, CTV4DatabaseFunctions.TCommunicationType.read, databaseFunctions.getCommunicationDataSource());

                // Excluded parameters are also dropped from the dictionary after the AP step, so
                // none of them is read.
                if (a_parametersNotToRead != null)
                {
                    foreach (IBaseParameter bP in a_parametersNotToRead)
                    {
                        if (commParametersDict.ContainsKey(bP))
                        {
                            commParametersDict.Remove(bP);
                        }
                    }
                }

				TTV4Action actionForReadAndWriteFunctions = databaseFunctions.getCommunicationTV4Action();
                
                // Pre-read functions run through the application's invoke object, with
                // abort-on-error and recursion into directories both turned on.
                communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new executeParameterPrePostFunctionsDelegate(databaseFunctions.executeParameterPrePostFunctions), a_parameterTreeNodes, commParametersDict, CTV4DatabaseFunctions.TPrePostFunction.preReadAction, true, true, actionForReadAndWriteFunctions);



                foreach (CTV4CommunicationParameter commParameter in commParametersDict.Values)
                {
                    // Every parameter must report PRE_FUNCTION_SUCCEEDED; a single failure returns
                    // before anything is read.
                    if (commParameter.state != CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED)
                    {
                        return CommunicationResultType.ERROR;
                    }
                }

                // Parameters that share a communication string are grouped so each string is read
                // once; for example, three parameters on two strings give two read requests.
                COrderdDictionary<String, List<CTV4CommunicationParameter>> dictCommunicationStringsToParameter = CTV4DatabaseFunctions.generateCommStringsDict(commParametersDict.Values, true);

                List<CReadWriteParameter> rwParameters = new List<CReadWriteParameter>(dictCommunicationStringsToParameter.Keys.Count);
                foreach (String key in dictCommunicationStringsToParameter.Keys)
                {
                    rwParameters.Add(new CReadWriteParameter() { id = key });
                }

                // A user abort returns ERROR here, before any value is assigned.
                communicationThread.threadRead(rwParameters, a_strMessageText, out m_bTerminatedByUser,tag);

                if (m_bTerminatedByUser)
                {
                    return CommunicationResultType.ERROR;
                }

                foreach (CReadWriteParameter rwp in rwParameters)
                {
                    if (rwp.errorEnum != RWParameterErrorEnum.Ok)
                    {
                        // Timeout and connection errors, and every error when the
                        // incompatible-device message is off, throw the plain parameter error.
                        // Other errors get the incompatible-device text in front.
                        if (!a_bIncompatibleMessage || rwp.errorEnum == RWParameterErrorEnum.timeOut ||rwp.errorEnum == RWParameterErrorEnum.connectError)
                        {
							throw new Exception(communicationThread.threadGetParameterError(rwp));
                        }
						throw new Exception(CTV4LanguageManager.languageManager.getString("error_IncompatibleDevice") + Environment.NewLine + communicationThread.threadGetParameterError(rwp));
                    }
                }
                // Each read result goes to every parameter sharing its string, and one timestamp
                // is taken for the whole batch.
                communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new MethodInvoker(delegate
                {
                    //get all assigned values from the rwParameters values and set it to all the corresponding commParameters values
                    DateTime now = System.DateTime.Now;
                    foreach (CReadWriteParameter rwp in rwParameters)
                    {
                        foreach (CTV4CommunicationParameter comPara in dictCommunicationStringsToParameter[rwp.id])
                        {
                            comPara.assignReadedValue(rwp.data,communicationThread.getLastDeviceTime(rwp,now));
                        }
                    }

                    foreach (CTV4CommunicationParameter commParameter in commParametersDict.Values)
                    {
                        if (String.IsNullOrEmpty(commParameter.communicationItem))
                        {//communicationItem is "" for each ap! managed in CTV4DatabaseFunctions.addAllAPsToCommParametersDict
                            if (this.m_bTerminatedByUser)
                            {
                                commParameter.transferAbort();
                            }
                            else
                            {
                                commParameter.changeToAssigned(System.DateTime.Now);
                            }
                        }
                    }

                }));
				// Post-read functions run with the same action and flags as the pre-read ones;
				// every parameter must then report POST_FUNCTION_SUCCEEDED.
				communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new executeParameterPrePostFunctionsDelegate(databaseFunctions.executeParameterPrePostFunctions), a_parameterTreeNodes, commParametersDict, CTV4DatabaseFunctions.TPrePostFunction.postReadAction, true, true, actionForReadAndWriteFunctions);

                foreach (CTV4CommunicationParameter commParameter in commParametersDict.Values)
                {
                    if (commParameter.state != CTV4CommunicationParameter.TStateCommunication.POST_FUNCTION_SUCCEEDED)
                    {
                        return CommunicationResultType.ERROR;
                    }
                }

            }
            finally
            {
                communicationThread.endDatabaseProcessing();
            }
            return CommunicationResultType.NO_ERROR;
        }


        private CommunicationResultType checkStatusParameter()
        {
            // The status nodes are read with the incompatible-device message off, so every read
            // error throws the plain parameter error.
            return readParametersInternal(databaseFunctions.getStatusTreeNodes(), CTV4LanguageManager.languageManager.getString("text_CheckStatus"), false, null);
        }

        /// <summary>
        /// Delegate types matching the database-function methods, so their calls can be passed to
        /// the invoke object, as is done with executeParameterPrePostFunctionsDelegate above.
        /// </summary>
        internal delegate void executeDirectoryPrePostDelegate(IList<IBaseTreeNode> a_NodeList, CTV4DatabaseFunctions.TPrePostFunction a_prePostFunction, TTV4Action a_tv4Action);
        internal delegate void executeParameterPrePostFunctionsDelegate(ICollection<IBaseTreeNode> a_NodeList, COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParameters, CTV4DatabaseFunctions.TPrePostFunction a_prePostFunction, Boolean a_bAbortOnError, Boolean a_bRekursivOnDirectories, TTV4Action a_tv4Action);
        internal delegate void executeGlobalValidateDelegate(TTV4Action a_tv4Action);
        internal delegate Boolean executeGlobalPreWriteDelegate(IList<CTV4CommunicationParameter> a_parameterList, TTV4Action a_tv4Action);
        internal delegate void executeGlobalPostWriteDelegate(IList<CTV4CommunicationParameter> a_parameterList, TTV4Action a_tv4Action);
    }
}
