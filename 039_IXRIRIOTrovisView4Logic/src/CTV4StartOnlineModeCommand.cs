/*
 * Starts online mode for the selected tree nodes. execute runs the pre-read directory functions,
 * then merges the status tree nodes, the selection and, with auto tree dependencies, the tree
 * nodes of auto-read online parameters into one poll list without duplicates. It builds the
 * parameter and communication string dictionaries for that list and passes them to the
 * communication thread. Finally each SIF under the root is switched to operating mode once.
 */
using System;
using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;


namespace IXRIRIO.TrovisView4Logic { 

  internal class CTV4StartOnlineModeCommand : CTV4BaseCommunicationCommand {
    #region methods

    #region internal

    #region constructor / destructor

    internal CTV4StartOnlineModeCommand(
      asyncCommunicationDelegate a_callback,
      IList<IBaseTreeNode> a_NodeList, 
      TCommunicationCommand a_command,
      object[] a_commandArgs,
      bool a_bIsFinalStep) : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, null) {
      // The selection is copied, so later changes to the caller's list do not affect the command.
      m_NodeList = new List<IBaseTreeNode>(a_NodeList.Count);
      m_NodeList.AddRange(a_NodeList);
    }

    #endregion constructor / destructor

    #region other

    /// <returns>false, wenn Anwendungsstatus nicht gesperrt ändern soll</returns>
    internal override bool execute(
      out bool a_bVersionConverted,
      out bool a_bRequeue) {

      a_bVersionConverted = false;
      a_bRequeue = false;

      // The action passed combines readOnlineMode with the current communication action.
      communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
        new executeDirectoryPrePostDelegate(databaseFunctions.executeDirectoryPrePostFunctions),
        new object[] {m_NodeList, CTV4DatabaseFunctions.TPrePostFunction.preReadAction, TTV4Action.readOnlineMode | databaseFunctions.getCommunicationTV4Action()});

      List<IBaseTreeNode> allTreeNodes = databaseFunctions.getStatusTreeNodes();
      // Capacity is the sum of both lists, the largest size before duplicates are dropped;
      // auto-dependency nodes may add more.
      CListDict<IBaseTreeNode> pollTreeNodes = new CListDict<IBaseTreeNode>(allTreeNodes.Count + m_NodeList.Count);
      addTreeNodesToList(allTreeNodes, pollTreeNodes);
      addTreeNodesToList(m_NodeList, pollTreeNodes);

      //handle automatisch lesende Online-Parameter
      if (databaseFunctions.database.currentMainTable.autoTreeDep) {      
        // Each registered parameter contributes all of its tree nodes; the matching unregister
        // call is in CTV4StopOnlineModeCommand.
        foreach (IBaseParameter parameter in communicationThread.communicationManager.registerAutoReadOnlineTreeParameters(m_NodeList)) {
          addTreeNodesToList(databaseFunctions.database.currentTreeTable.getParameterTreeNodes(parameter), pollTreeNodes);
        }
      }
     

            // Recursion is off, so only the nodes already in the poll list are used.
            COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> commParametersDict = CTV4DatabaseFunctions.generateCommParametersDict(
              pollTreeNodes, CTV4DatabaseFunctions.TCommunicationType.read, false,
              databaseFunctions.getCommunicationDataSource(), false);

            //alle APs eintragen, da APs nur mit einem Parameter referenziert sind
            CTV4DatabaseFunctions.addAllAPsToCommParametersDict(commParametersDict, CTV4DatabaseFunctions.TCommunicationType.read,
              databaseFunctions.getCommunicationDataSource());

            //das Aufrufen ist noch wichtig für das regelmäßige Aktualisieren von Prognose Err Count im Diagnoseregler und Vib Status Gruppe
        //so wird zunächst (statt beim Start des OnlineModus) nur einmalig der Wert ausgelesen
        communicationThread.communicationManager.invokeOnlineReadParametersEvent(commParametersDict);

            COrderdDictionary<string, List<CTV4CommunicationParameter>> commParamStringsDict = CTV4DatabaseFunctions.generateCommStringsDict(commParametersDict.Values, false);
            // For each communication parameter, the related PmA parameters from the same
            // dictionary are looked up once and handed to the thread.
            Dictionary<CTV4CommunicationParameter, IList<CTV4CommunicationParameter>> parameterBaseAlphaMappedValues = new Dictionary<CTV4CommunicationParameter, IList<CTV4CommunicationParameter>>(commParametersDict.Count);
            foreach (CTV4CommunicationParameter commParameter in commParametersDict.Values) {
              parameterBaseAlphaMappedValues.Add(commParameter, CTV4DatabaseFunctions.getPmAs(commParameter, commParametersDict.Values));
            }
            // Polling starts only if at least one communication string exists; the SIF operating
            // mode below is switched either way.
            if (commParamStringsDict.Count > 0) {
              communicationThread.threadStartOnlineMode(commParamStringsDict, commParametersDict, parameterBaseAlphaMappedValues, databaseFunctions, m_NodeList);
            }

      ICollection<CTV4Directory> directories = CTV4DatabaseFunctions.getDirectoriesWithSubDirs(
        new IBaseTreeNode[] { databaseFunctions.database.currentTreeTable.rootNode },
        CTV4DatabaseFunctions.TCommunicationType.dontCare);
      // Several directories can share one SIF; the set makes each SIF switch only once.
      HashSet<ISIFDataCoreWrapper> changedSIFs = new HashSet<ISIFDataCoreWrapper>();
      foreach (CTV4Directory element in directories) {
        if (!changedSIFs.Contains(element.sif)) {
          changedSIFs.Add(element.sif);
          element.sif.setOperatingMode(true);
        }
      }
      return true;
    }

    /// <summary>
    /// Appends each node not already contained, so order follows first appearance and duplicates
    /// are dropped.
    /// </summary>
    private static void addTreeNodesToList(IEnumerable<IBaseTreeNode> a_parameterTreeNodes, CListDict<IBaseTreeNode> a_NodeList) {
      foreach (IBaseTreeNode autoDependencyNode in a_parameterTreeNodes) {
        if (!a_NodeList.Contains(autoDependencyNode)) {
          a_NodeList.Add(autoDependencyNode);
        }
      }
    }

    #endregion other

    #endregion internal

    #endregion methods

    #region data members
    private List<IBaseTreeNode> m_NodeList;
    #endregion data members
  }
}
