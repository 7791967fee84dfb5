/*
 * Prepares and drives parameter communication for the TV4 database. It builds a COrderdDictionary
 * of CTV4CommunicationParameter entries from selected tree nodes, widens it with the parameters
 * each entry depends on through getAPs, and runs pre and post hooks over those dependency chains.
 * It also groups entries by communication item string and passes transfer failures on to dependent
 * parameters. The static helpers and the hook runners share that dictionary, and each
 * CTV4CommunicationParameter state they read and update is kept there. Instance methods reach the
 * current main, protocol, parameter and tree tables through the database property, so it must be
 * set before any of them is called.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// CTV4DatabaseFunctions
    /// Helper functions of the TV4 database for the communication
    /// and the pre/post functions of parameters and directories.
    /// </summary>
    internal class CTV4DatabaseFunctions
    {
        #region Enumerations

        /// <summary>
        /// Selects which hook runs. executeParameterPrePostFunctionInternal sends both pre values
        /// down one branch and both post values down the other. executeDirectoryPrePostFunctions
        /// maps each value to its own directory method.
        /// </summary>
        internal enum TPrePostFunction
        {
            // Never change the order!!!
            preReadAction,
            postReadAction,

            preWriteAction,
            postWriteAction
        }

        /// <summary>
        /// read and write act as filters: nodes are checked against isItemReadable or
        /// isItemWriteable, and dependent parameters against readFlag or writeFlag. dontCare skips
        /// both checks in addAllAPsToCommParametersDict, and getDirectoriesWithSubDirs lets every
        /// directory through for it.
        /// </summary>
        internal enum TCommunicationType  // Even they are used as index
        {
            // Never change the order!!!
            read,
            write,
            dontCare
        }

        #endregion //Enumerations

        #region Variables
        /// <summary>
        /// Every instance method dereferences this without a null check, so the database property
        /// must be assigned first.
        /// </summary>
        private CTV4BaseDatabase m_Database;

        #endregion //Variables

        #region Properties
        internal CTV4BaseDatabase database
        {
            get
            {
                return m_Database;
            }
            set
            {
                m_Database = value;
            }
        }
        #endregion //Properties

        #region Static functions
        /// <summary>
        /// Runs one hook for the parameter of a tree node and reports whether that parameter
        /// reached the matching SUCCEEDED state. A parameter that is missing from the dictionary
        /// counts as success, because there is nothing to run. a_bAbortOnError only affects the
        /// post branch. The pre branch always stops at the first failed dependency.
        /// </summary>
        static bool executeParameterPrePostFunctionInternal(IBaseTreeNode a_Node,
                                                    COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParameters,
                                                    TPrePostFunction a_prePostFunction,
                                                    bool a_bAbortOnError)
        {
            if (!a_commParameters.ContainsKey(a_Node.treeItemParameter))
                return true; // Parameter found in Tree, but not in commParameters dictionary 

            CTV4CommunicationParameter commParameter = (CTV4CommunicationParameter)a_commParameters[a_Node.treeItemParameter];

            if (a_prePostFunction == TPrePostFunction.preReadAction || a_prePostFunction == TPrePostFunction.preWriteAction)
            {

                executeParameterPreFunctionInternal(commParameter, a_commParameters, a_prePostFunction);

                if (commParameter.state != CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED)
                    return false;
            }
            else // Post function
            {

                // A new visited set is made for each node, so it only stops repeats inside the
                // dependency graph of this one node. A parameter reachable from two selected nodes
                // can have its post hook run once per node.
                System.Collections.Generic.Dictionary<CTV4CommunicationParameter, CTV4CommunicationParameter> visitedDict = new System.Collections.Generic.Dictionary<CTV4CommunicationParameter, CTV4CommunicationParameter>();

                executeParameterPostFunctionInternal(commParameter, a_commParameters, a_prePostFunction, a_bAbortOnError, visitedDict);
                if (commParameter.state != CTV4CommunicationParameter.TStateCommunication.POST_FUNCTION_SUCCEEDED)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the pre hook top-down: first the parameter itself, then, only if it succeeded, each
        /// dependency found in the dictionary. An entry already in PRE_FUNCTION_SUCCEEDED returns
        /// at once. This state check is what stops a chain from being run twice and ends recursion
        /// through cycles of succeeded entries.
        /// </summary>
        static void executeParameterPreFunctionInternal(CTV4CommunicationParameter a_commParameter,
                                            COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParameters,
                                            TPrePostFunction a_prePostFunction)
        {
            if (a_commParameter.state == CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED)
                return;

            a_commParameter.executePrePost(a_prePostFunction);

            if (a_commParameter.state == CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED)
            {
                IEnumerable<IBaseParameter> APs = a_commParameter.getAPs();
                if (APs != null)
                {
                    foreach (IBaseParameter rowParameter in APs)
                    {
                        if (a_commParameters.ContainsKey(rowParameter))
                        {
                            CTV4CommunicationParameter AP = a_commParameters[rowParameter];

                            executeParameterPreFunctionInternal(AP, a_commParameters, a_prePostFunction);
                            // The first failed dependency marks the parent through
                            // preFunctionOfAPFailed and stops the loop. Dependencies after it are
                            // not visited.
                            if (AP.state == CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_FAILED)
                            {
                                a_commParameter.preFunctionOfAPFailed();
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the post hook bottom-up: all dependencies first, recursively, then the parameter
        /// itself. For example, with A depending on B and B on C, the hooks run in the order C, B,
        /// A. The visited set ends recursion on cycles.
        /// </summary>
        static void executeParameterPostFunctionInternal(CTV4CommunicationParameter a_commParameter,
                                                            COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParameters,
                                                            TPrePostFunction a_prePostFunction,
                                                            bool a_bAbortOnError,
                                                            System.Collections.Generic.Dictionary<CTV4CommunicationParameter, CTV4CommunicationParameter> a_visitedDict)
        {

            if (a_visitedDict.ContainsKey(a_commParameter))
                return;

            a_visitedDict.Add(a_commParameter, a_commParameter);

            IEnumerable<IBaseParameter> APs = a_commParameter.getAPs();
            if (APs != null)
            {
                foreach (IBaseParameter AP in APs)
                {
                    if (a_commParameters.ContainsKey(AP))
                    {
                        CTV4CommunicationParameter commParameterAP = a_commParameters[AP];

                        executeParameterPostFunctionInternal(commParameterAP, a_commParameters, a_prePostFunction, a_bAbortOnError, a_visitedDict);

                        // With abort on error, a failed dependency makes the method return before
                        // the parameter's own hook runs. The parameter then keeps its earlier
                        // state, and the caller treats that as failure because it is not
                        // POST_FUNCTION_SUCCEEDED.
                        if (a_bAbortOnError)
                            if (commParameterAP.state == CTV4CommunicationParameter.TStateCommunication.POST_FUNCTION_FAILED)
                            {
                                return;
                            }
                    }
                }
            }

            a_commParameter.executePrePost(a_prePostFunction);
        }

        /// <summary>
        /// Depth-first collection that adds the directory before its subdirectories. A directory
        /// that fails the read or write check is skipped together with its whole subtree, even if
        /// some subdirectories would pass on their own.
        /// </summary>
        static void addDirectoryWithSubDirsInternal(IBaseTreeNode a_Node, System.Collections.Generic.List<CTV4Directory> a_dirs, TCommunicationType a_commType)
        {
            if (a_commType == TCommunicationType.read && !a_Node.isItemReadable)
                return;

            if (a_commType == TCommunicationType.write && !a_Node.isItemWriteable)
                return;

            a_dirs.Add((CTV4Directory)a_Node.treeItemDirectory);
            foreach (IBaseTreeNode node in a_Node.childNodes)
            {
                if (node.treeItemType == TTreeItemTypes.directoryNode)
                    addDirectoryWithSubDirsInternal(node, a_dirs, a_commType);
            }
        }
        #endregion //Static functions

        #region Static public functions
        /// <summary>
        /// Liefert eine Liste mit den Kommunikationsparametern zurück,
        /// die salve- bzw. master-parameter sind.
        /// </summary>
        internal static System.Collections.Generic.IList<CTV4CommunicationParameter> getPmAs(CTV4CommunicationParameter a_Parameter, System.Collections.Generic.ICollection<CTV4CommunicationParameter> a_ParameterList)
        {
            // Stays null until the first match, so no list is allocated when nothing matches.
            System.Collections.Generic.List<CTV4CommunicationParameter> commParameterList = null;
            // no linq because of IEnumerable<>

            foreach (CTV4CommunicationParameter commParameter in a_ParameterList)
            {
                IEnumerable<IBaseParameter> PMs = commParameter.getAPs();
                if (PMs != null)
                {
                    // Finds the reverse of getAPs: every entry that lists a_Parameter's parameter
                    // as a dependency. The comparison uses reference equality on the interface. An
                    // entry that lists the same parameter twice is added twice.
                    foreach (IBaseParameter rowParameter in PMs)
                    {
                        if (rowParameter == a_Parameter.parameter)
                        {
                            if (commParameterList == null)
                                commParameterList = new System.Collections.Generic.List<CTV4CommunicationParameter>();
                            commParameterList.Add(commParameter);
                        }
                    }
                }
            }

            // With no match, the result is a zero-length array, which is fixed-size and cannot be
            // added to, unlike the List returned otherwise.
            if (commParameterList == null)
                return new CTV4CommunicationParameter[0];  // empty list

            return commParameterList;
        }

        /// <summary>
        /// True when the node, or any parameter node anywhere below a directory, is both invalid
        /// and writeable. Directories are always searched recursively, status nodes never count,
        /// and any other item type throws.
        /// </summary>
        internal static bool hasInvalidWriteableParameters(IBaseTreeNode a_Node)
        {
            switch (a_Node.treeItemType)
            {
                case TTreeItemTypes.directoryNode:
                    System.Collections.Generic.IEnumerable<IBaseTreeNode> allTreeNodesInDirectory = ((CTV4DirectoryTreeNode)a_Node).getAllTreeNodesInDirectory(true);
                    foreach (IBaseTreeNode node in allTreeNodesInDirectory)
                    {
                        if (node.treeItemType == TTreeItemTypes.parameterNode && node.isInvalid && node.isItemWriteable)
                            return true;
                    }
                    return false;

                case TTreeItemTypes.parameterNode:
                    return a_Node.isInvalid && a_Node.isItemWriteable;

                case TTreeItemTypes.statusNode:
                    return false;
                default:
                    throw new Exception("Unknown TTreeItemType");
            }
        }
        #endregion //Static public functions

        #region Public functions
        /// <summary>
        /// Returns each communication parameter of the current protocol table with its value.
        /// SortedList keys them by name with the default string comparer, so a repeated name would
        /// make Add throw.
        /// </summary>
        internal System.Collections.Generic.SortedList<string, string> getCommunicationParameters()
        {
            string[] paramterNames = m_Database.currentMainTable.currentSdcProtocolTable.getCommunicationParameterNames();

            System.Collections.Generic.SortedList<string, string> result = new System.Collections.Generic.SortedList<string, string>(paramterNames.Length);

            foreach (string name in paramterNames)
                result.Add(name, m_Database.currentMainTable.currentSdcProtocolTable.getCommunicationParameterValue(name));

            return result;
        }

        /// <summary>
        /// Collects the tree nodes of every status parameter in the current parameter table. Nodes
        /// are kept in the order they are first found. The Contains check makes each step linear in
        /// the list size.
        /// </summary>
        internal System.Collections.Generic.List<IBaseTreeNode> getStatusTreeNodes()
        {
            System.Collections.Generic.List<IBaseTreeNode> statusNodeList = new System.Collections.Generic.List<IBaseTreeNode>();

            foreach (IBaseParameter parameter in m_Database.currentParameterTable.statusParameters)
            {
                IList<IBaseTreeNode> treeNodeList = m_Database.currentTreeTable.getParameterTreeNodes(parameter);
                if (treeNodeList != null)
                {
                    foreach (IBaseTreeNode node in treeNodeList)
                    {
                        if (!statusNodeList.Contains(node)) // Sometimes a status item is in more than one directory
                            statusNodeList.Add(node);
                    }
                }
            }

            return statusNodeList;
        }

        /// <summary>
        /// Every push must be matched by popTV4Action. The methods below pair them in try/finally
        /// so that an exception cannot leave an action on the database.
        /// </summary>
        internal void pushTV4Action(TTV4Action a_tv4Action)
        {
            m_Database.pushTV4Action(a_tv4Action);
        }

        internal void popTV4Action()
        {
            m_Database.popTV4Action();
        }

        internal string getSdcLibrary()
        {
            return m_Database.currentMainTable.currentSdcProtocolTable.library;
        }
        
        /// <summary>
        /// The test is an exact, case-sensitive string match. Any other value, including null,
        /// selects the device source. The two methods below use the same test, so source, read
        /// action and write action always agree.
        /// </summary>
        internal TParameterDataSource getCommunicationDataSource()
        {
            if (m_Database.currentMainTable.currentSdcProtocolTable.dataSource == "MEMORYMODULE")
                return TParameterDataSource.memoryModuleDataSource;
            else
                return TParameterDataSource.deviceDataSource;
        }

        internal TTV4Action getCommunicationTV4Action()
        {
            if (m_Database.currentMainTable.currentSdcProtocolTable.dataSource == "MEMORYMODULE")
                return TTV4Action.readMemoryModuleAction;
            else
                return TTV4Action.readFromDeviceAction;
        }

        internal TTV4Action getCommunicationWriteTV4Action()
        {
            if (m_Database.currentMainTable.currentSdcProtocolTable.dataSource == "MEMORYMODULE")
                return TTV4Action.writeMemoryModuleAction;
            else
                return TTV4Action.writeToDeviceAction;
        }

        /// <summary>
        /// Both conditions must hold: the parameter's own visibleFlag, and at least one of its tree
        /// nodes with visibleFlag set. A parameter with no tree nodes in the list is treated as
        /// invisible.
        /// </summary>
        internal bool isParameterVisible(IBaseParameter a_Parameter)
        {
            IList<IBaseTreeNode> treeNodeList = m_Database.currentTreeTable.getParameterTreeNodes(a_Parameter);
            if (!a_Parameter.visibleFlag)
                return false;

            foreach (IBaseTreeNode node in treeNodeList)
            {
                if (node.visibleFlag == true)
                    return true;
            }
            return false; // All Nodes invisible or no Node at all
        }

        #endregion

        #region Public static functions

        /// <summary>
        /// Expands the dictionary with the dependencies from getAPs, filtered by communication
        /// entries and by the read or write flag that a_commType requires. Count is read again on
        /// every pass and new entries go in right after their parent, so they are visited next and
        /// their own dependencies are pulled in too. Example: an entry A at index 0 with
        /// dependencies X and Y leaves the order A, Y, X. Y is inserted at index 1 after X, so it
        /// pushes X down, and Y's dependencies are then processed before X's.
        /// </summary>
        internal static void addAllAPsToCommParametersDict(COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict,
            TCommunicationType a_commType, TParameterDataSource a_dataSource)
        {
            // inserts all APs to the commParametersDict
            for (int j = 0; j < a_commParametersDict.Count; j++)
            {
                IEnumerable<IBaseParameter> AP = a_commParametersDict.GetValueAt(j).getAPs();
                if (AP != null)
                {
                    foreach (IBaseParameter parameter in AP)
                    {
                        if (parameter.hasCommunicationEntries)
                        {
                            if (parameter.readFlag || a_commType != TCommunicationType.read)
                            {
                                if (parameter.writeFlag || a_commType != TCommunicationType.write)
                                {
                                    if (!a_commParametersDict.ContainsKey(parameter))
                                    {
                                        CTV4CommunicationParameter newCommParameter = new CTV4CommunicationParameter(parameter, a_dataSource);
                                        a_commParametersDict.Insert(j + 1, parameter, newCommParameter);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the chosen parameter hook for each selected node. Directories are expanded into
        /// their parameter nodes, recursively when a_bRekursivOnDirectories is set, and status
        /// nodes are skipped. The TV4 action stays pushed for the whole run and is popped in
        /// finally, also on an early return or an exception. With abort on error, the first failing
        /// parameter ends the whole run, and the nodes after it are not processed.
        /// </summary>
        internal void executeParameterPrePostFunctions(System.Collections.Generic.ICollection<IBaseTreeNode> a_NodeList,
                                                        COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParameters,
                                                        TPrePostFunction a_prePostFunction,
                                                        bool a_bAbortOnError,
                                                        bool a_bRekursivOnDirectories,
                                                        TTV4Action a_tv4Action)
        {
            // if a_bAbortOnError == true : aborts if a function failed. A_commParameters are not usable
            // if a_bAbortOnError == false: always executes function. A_commParameters could be not perfect usable

            if (a_NodeList.Count == 0)
                return; // must be necessary test

            // Pushed only after the empty check, so an empty list causes neither a push nor a pop.
            m_Database.pushTV4Action(a_tv4Action);

            try
            {
                // set function group depandant action

                foreach (IBaseTreeNode node in a_NodeList)
                {
                    switch (node.treeItemType)
                    {
                        case TTreeItemTypes.parameterNode:

                            // Execute prepost functions

                            // If multiple parameters are selected, for executable parameters
                            // only DoExecute is called with status dialog box. All other 
                            // functions shoudl not be called 
                            if ((((a_prePostFunction == TPrePostFunction.preWriteAction) ||
                                (a_prePostFunction == TPrePostFunction.postWriteAction)) &&
                                (a_NodeList.Count > 1) && node.treeItemParameter.executeFlag))
                                // Do not execute executable parameters
                                break;

                            bool bResult = executeParameterPrePostFunctionInternal(node, a_commParameters, a_prePostFunction, a_bAbortOnError);
                            // Without abort on error, a failure is ignored and the loop moves on
                            // to the next node.
                            if (a_bAbortOnError && !bResult)
                                return;
                            break;
                        case TTreeItemTypes.directoryNode:
                            IEnumerable<IBaseTreeNode> treeNodes = ((CTV4DirectoryTreeNode)node).getAllTreeNodesInDirectory(a_bRekursivOnDirectories);
                            foreach (IBaseTreeNode treeNode in treeNodes)
                            {
                                if (treeNode.treeItemType == TTreeItemTypes.parameterNode)
                                {
                                    if (((a_prePostFunction == TPrePostFunction.preWriteAction) ||
                                        (a_prePostFunction == TPrePostFunction.postWriteAction)) &&
                                        treeNode.treeItemParameter.executeFlag)
                                        // Do not execute executable parameters
                                        continue;

                                    bool bTreeNodeResult = executeParameterPrePostFunctionInternal(treeNode, a_commParameters, a_prePostFunction, a_bAbortOnError);
                                    if (a_bAbortOnError && !bTreeNodeResult)
                                        return;
                                }
                            }
                            break;
                        case TTreeItemTypes.statusNode:
                            break;
                        default:
                            throw new System.Exception("Unknown treeItemType");
                    } // End switch
                } // End foreach

            }
            finally
            {
                m_Database.popTV4Action();  // Even on function-exit from the middle of function
            }
        }

        /// <summary>
        /// Groups entries by their communicationItem string. For example, entries p1, p2 and p3
        /// with items "A", "B" and "A" give "A" mapped to [p1, p3] and "B" mapped to [p2]. Entries
        /// with a null or empty item are left out. When a_bCheckPreFunction is set, only entries in
        /// PRE_FUNCTION_SUCCEEDED are grouped.
        /// </summary>
        internal static COrderdDictionary<string, System.Collections.Generic.List<CTV4CommunicationParameter>>
            generateCommStringsDict(System.Collections.Generic.ICollection<CTV4CommunicationParameter> a_commParameters, bool a_bCheckPreFunction)
        {
            // Check pre-function state if applications wants (CD checks)
            COrderdDictionary<string, System.Collections.Generic.List<CTV4CommunicationParameter>> commStringsDict = new COrderdDictionary<string, System.Collections.Generic.List<CTV4CommunicationParameter>>(a_commParameters.Count);

            foreach (CTV4CommunicationParameter commParameter in a_commParameters)
            {
                if (!String.IsNullOrEmpty(commParameter.communicationItem))
                {
                    // The else belongs to the inner ContainsKey test, so the state filter guards
                    // both the append and the new group.
                    if (!a_bCheckPreFunction || commParameter.state == CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED)
                        if (commStringsDict.ContainsKey(commParameter.communicationItem))
                            commStringsDict[commParameter.communicationItem].Add(commParameter);
                        else
                            commStringsDict.Add(commParameter.communicationItem, new System.Collections.Generic.List<CTV4CommunicationParameter>() { commParameter });
                }
            }

            return commStringsDict;
        }

        /// <summary>
        /// Builds the starting dictionary, one entry per distinct parameter, from the selected
        /// nodes. Each selected node must first pass the read or write check. Directories are
        /// expanded, recursively if asked, and each parameter inside is checked again. For writes,
        /// invalid parameters are dropped unless a_bWriteInvalidValues is set. The ContainsKey
        /// checks collapse a parameter that is reached through several nodes or directories into
        /// one entry.
        /// </summary>
        internal static COrderdDictionary<IBaseParameter, CTV4CommunicationParameter>
            generateCommParametersDict(System.Collections.Generic.ICollection<IBaseTreeNode> a_Nodes, TCommunicationType a_commType, bool a_bRekursivOnDirectories, TParameterDataSource a_dataSource, bool a_bWriteInvalidValues)
        {
            COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> commParametersDict = new COrderdDictionary<IBaseParameter, CTV4CommunicationParameter>();

            foreach (IBaseTreeNode node in a_Nodes)
            {
                // Skip items which are not readable or writeable
                if (a_commType == TCommunicationType.read && !node.isItemReadable)
                    continue;

                if (a_commType == TCommunicationType.write && !node.isItemWriteable)
                    continue;

                switch (node.treeItemType)
                {
                    case TTreeItemTypes.statusNode:
                        break; // ignore. Are handled by again request functions: executeStatusParameters

                    case TTreeItemTypes.directoryNode:
                        {
                            System.Collections.Generic.IEnumerable<IBaseTreeNode> allTreeNodesInDirectory = ((CTV4DirectoryTreeNode)node).getAllTreeNodesInDirectory(a_bRekursivOnDirectories);
                            foreach (IBaseTreeNode treeNode in allTreeNodesInDirectory)
                            {
                                if (a_commType == TCommunicationType.read && !treeNode.isItemReadable)
                                    continue; // could be merged
                                if (a_commType == TCommunicationType.write && !treeNode.isItemWriteable)
                                    continue;

                                if (treeNode.treeItemType == TTreeItemTypes.parameterNode)
                                {
                                    if (a_commType == TCommunicationType.write && treeNode.treeItemParameter.executeFlag) // Not on executable parameters. Execute "echt" on them
                                        continue;
                                    if (!a_bWriteInvalidValues && a_commType == TCommunicationType.write && treeNode.isInvalid) // Not on invalid parameters
                                        continue;

                                    if (!commParametersDict.ContainsKey(treeNode.treeItemParameter))
                                        commParametersDict.Add(treeNode.treeItemParameter, new CTV4CommunicationParameter(treeNode.treeItemParameter, a_dataSource));
                                }
                            }

                            break;
                        }
                    case TTreeItemTypes.parameterNode:
                        {
                            // An executable parameter is kept for writing only when it is the only
                            // selected node. Inside a switch, continue moves on to the next node
                            // of the foreach.
                            if (a_commType == TCommunicationType.write && node.treeItemParameter.executeFlag && a_Nodes.Count > 1) // Not on executable parametes. Execute "echt" on them
                                continue;
                            if (!a_bWriteInvalidValues && a_commType == TCommunicationType.write && node.isInvalid) // Not on invalid parameters
                                continue;

                            if (!commParametersDict.ContainsKey(node.treeItemParameter))
                                commParametersDict.Add(node.treeItemParameter, new CTV4CommunicationParameter(node.treeItemParameter, a_dataSource));
                            break;
                        }
                    default:
                        throw new System.Exception("Unknown TreeItemType!");
                }
            }

            return commParametersDict;
        }

        /// <summary>
        /// Passes a transfer failure on to parameters whose direct dependency failed. Each entry
        /// that finished transfer, or reached a post hook, and has a dependency in TRANSFER_FAILED
        /// gets the localized error and the device time, and this changes its state. Passes repeat
        /// until one pass finds nothing. For example, with C depending on B and B on A, and only A
        /// failed: if C is checked before B in the first pass, C is marked only in the second pass,
        /// and a third pass ends the loop.
        /// </summary>
        internal static void setPmAErrorMessagesOnAPErrors(COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> a_commParametersDict, DateTime a_lastDeviceTime)
        {
            bool bAgain = false;
            do
            {
                bAgain = false;

                foreach (IBaseParameter rowParameter in a_commParametersDict.Keys)
                {
                    CTV4CommunicationParameter commParameter = a_commParametersDict[rowParameter];
                    if (commParameter.state == CTV4CommunicationParameter.TStateCommunication.TRANSFER_SUCCEEDED ||
                        commParameter.state == CTV4CommunicationParameter.TStateCommunication.POST_FUNCTION_SUCCEEDED ||
                        commParameter.state == CTV4CommunicationParameter.TStateCommunication.POST_FUNCTION_FAILED)
                    {
                        IEnumerable<IBaseParameter> PMs = rowParameter.getDirectCommunicationDependetParameters();
                        if (PMs != null)
                        {
                            foreach (IBaseParameter PM in PMs)
                            {
                                if (a_commParametersDict.ContainsKey(PM) &&
                                        a_commParametersDict[PM].state == CTV4CommunicationParameter.TStateCommunication.TRANSFER_FAILED)
                                {
                                    commParameter.assignTransferError(CTV4LanguageManager.languageManager.getString("error_PmAErrorBecauseOfAP"), a_lastDeviceTime);
                                    // Transfer state of commParameter ist overwritten by TRANSFER_FAILED but may have been TRANSFER_SUCCEEDED

                                    bAgain = true; // We must start again
                                }
                            }
                        }
                    }
                }

            }
            while (bAgain);
        }

        /// <summary>
        /// Runs the main table's global validation while the given action is pushed. The pop goes
        /// through popTV4Action, which forwards to the same database.
        /// </summary>
        internal void executeGlobalValidate(TTV4Action a_tv4Action)
        {
            m_Database.pushTV4Action(a_tv4Action);
            try
            {
                m_Database.currentMainTable.globalValidate();
            }
            finally
            {
                popTV4Action();  // Even on function-exit from the middle of function
            }
        }


        /// <summary>
        /// Returns the parameters of the entries whose state is one of the four listed, in input
        /// order. Entries in any other state, such as a failed pre hook or either post state, are
        /// left out.
        /// </summary>
        private static System.Collections.Generic.List<IBaseParameter> makeIBaseParameterListFromCommParameterList(System.Collections.Generic.IList<CTV4CommunicationParameter> a_parameterList)
        {
            // parameterList contains also status node parameters which are not visible and therefore should not called again.
            System.Collections.Generic.List<IBaseParameter> parameterList = new System.Collections.Generic.List<IBaseParameter>(a_parameterList.Count);
            foreach (CTV4CommunicationParameter commParameter in a_parameterList)
            {
                if (commParameter.state == CTV4CommunicationParameter.TStateCommunication.PRE_FUNCTION_SUCCEEDED ||
                   commParameter.state == CTV4CommunicationParameter.TStateCommunication.TRANSFER_SUCCEEDED ||
                   commParameter.state == CTV4CommunicationParameter.TStateCommunication.TRANSFER_FAILED ||
                   commParameter.state == CTV4CommunicationParameter.TStateCommunication.TRANSFER_ABORTED
                   )   // Process IBaseParameter which makes sense
                    parameterList.Add(commParameter.parameter);
            }
            return parameterList;
        }

        /// <summary>
        /// Runs the directory hook for each directory node and changes the caller's list in place.
        /// For pre hooks, a directory is removed when the hook returns false or when the directory
        /// is not readable or writeable as required. Post hooks never remove anything, because
        /// execute stays true. Non-directory nodes are left alone.
        /// </summary>
        internal void executeDirectoryPrePostFunctions(System.Collections.Generic.IList<IBaseTreeNode> a_NodeList, TPrePostFunction a_PrePostFunction, TTV4Action a_tv4Action)
        {
            m_Database.pushTV4Action(a_tv4Action);
            try
            {
                for (int i = 0; i < a_NodeList.Count; i++)
                {
                    IBaseTreeNode node = a_NodeList[i];

                    if (node.treeItemType == TTreeItemTypes.directoryNode) // execute directories
                    {
                        IBaseDirectory baseDirectory = node.treeItemDirectory;

                        bool execute = true;
                        switch (a_PrePostFunction)
                        {
                            case TPrePostFunction.preReadAction:
                                if (node.isItemReadable)
                                    execute = m_Database.delayMethodInvoker.invokeActionMethod(baseDirectory.preRead);
                                else
                                    execute = false;
                                break;
                            case TPrePostFunction.preWriteAction:
                                if (node.isItemWriteable)
                                    execute = m_Database.delayMethodInvoker.invokeActionMethod(baseDirectory.preWrite);
                                else
                                    execute = false;
                                break;
                            case TPrePostFunction.postReadAction:
                                if (node.isItemReadable)
                                    m_Database.delayMethodInvoker.invokeActionMethod(baseDirectory.postRead);
                                break;
                            case TPrePostFunction.postWriteAction:
                                if (node.isItemWriteable)
                                    m_Database.delayMethodInvoker.invokeActionMethod(baseDirectory.postWrite);
                                break;
                            default: throw new Exception("Unknown PrePost function type");
                        }

                        if (!execute)  // Directory should not be selected for executeCommand or executeCommStrings
                        {
                            a_NodeList.RemoveAt(i);
                            // Removal shifts the next element down into index i. Example: for the
                            // list [D1, D2, P], removing D1 sets i to -1, and the loop increment
                            // brings it back to 0, so D2 is checked next.
                            i--; // The item was removed
                        }
                    }
                }
            }
            finally
            {
                m_Database.popTV4Action();  // Even on function-exit from the middle of function
            }
        }

        /// <summary>
        /// Collects each selected directory and its subdirectories, filtered by a_commType. No
        /// duplicate check is made, so selecting both a directory and one of its subdirectories
        /// lists that subdirectory twice.
        /// </summary>
        internal static System.Collections.Generic.ICollection<CTV4Directory> getDirectoriesWithSubDirs(System.Collections.Generic.ICollection<IBaseTreeNode> a_NodeList, TCommunicationType a_commType)
        {
            System.Collections.Generic.List<CTV4Directory> dirs = new System.Collections.Generic.List<CTV4Directory>();

            foreach (IBaseTreeNode node in a_NodeList)
            {
                if (node.treeItemType == TTreeItemTypes.directoryNode)
                    addDirectoryWithSubDirsInternal(node, dirs, a_commType);
            }

            return dirs;
        }
        #endregion
    }
}
