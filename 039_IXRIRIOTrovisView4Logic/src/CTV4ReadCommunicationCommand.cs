/*
 * Reads parameters and directory values for a set of tree nodes from the device. execute connects
 * under a per-instance guid, optionally checks version and status, and reads auto-dependencies. It
 * then builds the parameter and communication string lists inside a database-processing section,
 * leaves that section for the device read, and re-enters it to assign results through the invoke
 * object. Directory SIF values and post actions follow. A locked database at any stage sets
 * requeue, and global validation and the disconnect run in nested finally blocks on every exit.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic {

  /// <summary>
  /// Kommunikationsbefehl zum Lesen von Daten vom Gerät.
  /// 
  /// Die Gui muss sich bei der Ausführung im Zustand CAppState.communication befinden.
  /// </summary>
  internal class CTV4ReadCommunicationCommand : CTV4BaseCommunicationCommand {
    #region properties

    public IList<IBaseTreeNode> nodeList {
      get { return m_NodeList; }
      // Copies the incoming list into a new list, so later changes to the caller's list do not
      // affect the command; a null value throws when its Count is read.
      private set {
        m_NodeList = new List<IBaseTreeNode>(value.Count);
        m_NodeList.AddRange(value);
      }
    }
    
    #endregion properties
    #region methods

    #region internal

    #region constructor / destructor

    internal CTV4ReadCommunicationCommand(
      asyncCommunicationDelegate a_callback,
      IList<IBaseTreeNode> a_NodeList,
      TCommunicationCommand a_command,
      object[] a_commandArgs,
      bool a_bIsFinalStep,
      object a_tag)
      : base (a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag) 
    {
      nodeList = a_NodeList;
      // This constructor keeps the field defaults: status check and recursive reading are on, and
      // communication exceptions are not ignored.
      m_guid = READ_COMMAND_GUID;
    }

    /// <summary>
    /// alle selektierten Verzeichnisse/Parameter werden gelesen.
    /// </summary>
    internal CTV4ReadCommunicationCommand(
      IList<IBaseTreeNode> a_NodeList, bool a_bCheckStatus, bool a_bRekursivOnSubdirectories, 
      bool a_bIgnoreCommExceptions,
      asyncCommunicationDelegate a_callback, bool a_bShowProgress,
      TCommunicationCommand a_command, object[] a_commandArgs, bool a_bIsFinalStep, object a_tag)
      : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag)
    {
      nodeList = a_NodeList;
      m_bCheckStatus = a_bCheckStatus;
      m_bRekursivOnSubdirectories = a_bRekursivOnSubdirectories;
      fireCommunicationCommandStartEvent = a_bShowProgress;
      m_bIgnoreCommExceptions = a_bIgnoreCommExceptions;
      m_guid = READ_COMMAND_GUID;
    }
    
    #endregion constructor / destructor

    #region other

    /// <returns>false, wenn Anwendungsstatus nicht gesperrt ändern soll</returns>
    internal override bool execute(
      out bool a_bVersionConverted,
      out bool a_bRequeue) {
      a_bVersionConverted = false;
      a_bRequeue = false;
      
      fireCommunicationCommandStart();
      // The connection result gates only the status check; the auto-dependency read and the rest
      // still run when it is false.
      bool result = connectToDevice(READ_COMMAND_GUID);

      try {
        #region check version and status params
        if (result && m_bCheckStatus) {
          CommunicationResultType paramCheckResult = checkVersionAndStatusParams();
          // DATABASE_LOCKED requeues the command. Any other non-OK result, including
          // VERSION_CONVERTED after its flag is set, ends execute early with true and no
          // exception.
          if (paramCheckResult == CommunicationResultType.DATABASE_LOCKED) {
            a_bRequeue = true;
            return true;
          }
          if (paramCheckResult == CommunicationResultType.VERSION_CONVERTED) {
            a_bVersionConverted = true;
          }
          if (paramCheckResult != CommunicationResultType.OK) {
            return true;
          }
        }
        #endregion check version and status params

        #region read autodependencies if necessar
        if (databaseFunctions.database.currentMainTable.autoTreeDep) {
          CommunicationResultType paramCheckResult = readAutoDependencies();
          if (paramCheckResult == CommunicationResultType.DATABASE_LOCKED) {
            a_bRequeue = true;
            return true;
          }
          if (paramCheckResult != CommunicationResultType.OK) {
            return true;
          }
        }       
        #endregion read autodependencies if necessar

        // Captured before the inner try, so executeGlobalValidate in the finally receives it,
        // including terminatedByUser bits added later.
        TTV4Action communicationTV4Action = databaseFunctions.getCommunicationTV4Action();
        /// Globales Validieren sollte auf jeden Fall ausgeführt werden, auch wenn 
        /// folgende Aktionen beendet werden (return oder Exceptionthrow)
        try {
          #region preactions

          // A false result requeues the command; the outer finally still calls
          // endDatabaseProcessing and disconnects.
          if(!communicationThread.beginDatabaseProcessing()) {
            a_bRequeue = true;
            return true;
          }
          communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeDirectoryPrePostDelegate(databaseFunctions.executeDirectoryPrePostFunctions),
            new object[] {m_NodeList, CTV4DatabaseFunctions.TPrePostFunction.preReadAction, communicationTV4Action});
          // Checked only after the pre-read directory functions, so those still run for an empty
          // selection; validation and disconnect follow through the finally blocks.
          if (m_NodeList.Count == 0) {
            return true;
          }

          #endregion preactions


          #region assemble node/parameter/sif lists
          ICollection<CTV4Directory> dirNodeList = null;
          // Recursive reading collects directories with their subdirectories. Otherwise only
          // selected nodes of type Directory are taken, so selected parameters add no directory.
          if (m_bRekursivOnSubdirectories) {            
            dirNodeList = CTV4DatabaseFunctions.getDirectoriesWithSubDirs(m_NodeList, CTV4DatabaseFunctions.TCommunicationType.read);
          }
          else {
            List<CTV4Directory> dirNodeListWoSubDirs = new List<CTV4Directory>();
            foreach (IBaseTreeNode node in m_NodeList) {
              if(node.treeItemType == TTreeItemTypes.Directory)            
                dirNodeListWoSubDirs.Add((CTV4Directory)node.treeItemDirectory);
            }
            dirNodeList = dirNodeListWoSubDirs;
          }

          communicationThread.threadCalculateSifsActionsCount(dirNodeList, false);
          
          // Maps each base parameter to its communication parameter; the recursion flag applies
          // the same subtree rule as for directories.
          COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> commParametersDict = CTV4DatabaseFunctions.generateCommParametersDict( 
            m_NodeList, CTV4DatabaseFunctions.TCommunicationType.read, m_bRekursivOnSubdirectories,
            databaseFunctions.getCommunicationDataSource(), false);

          //APs müssen extra eingetragen werden, weil APs nur mit einem Parameter referenziert sind
          CTV4DatabaseFunctions.addAllAPsToCommParametersDict(commParametersDict, 
            CTV4DatabaseFunctions.TCommunicationType.read, databaseFunctions.getCommunicationDataSource());

          communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeParameterPrePostFunctionsDelegate(databaseFunctions.executeParameterPrePostFunctions),
            new object[] {m_NodeList, commParametersDict, CTV4DatabaseFunctions.TPrePostFunction.preReadAction, false, m_bRekursivOnSubdirectories, communicationTV4Action});
          #endregion assemble node/parameter/sif lists

          communicationThread.communicationManager.invokeReadParametersEvent(commParametersDict);
          // Groups communication parameters by communication string. The keys become the ids of
          // the CReadWriteParameter list, one entry per distinct string, even when several
          // parameters share it.
          COrderdDictionary<string, List<CTV4CommunicationParameter>> dictCommunicationStringsToParameter = CTV4DatabaseFunctions.generateCommStringsDict(
            commParametersDict.Values, true);
          ICollection<string> communicationItems = dictCommunicationStringsToParameter.Keys;
          
          List<CReadWriteParameter> rwParameters = new List<CReadWriteParameter>(communicationItems.Count);
          foreach (string id in communicationItems) {
            rwParameters.Add(new CReadWriteParameter() { id = id });
          }

          // The database-processing section is left for the device read. A false from the second
          // beginDatabaseProcessing below requeues after the device has already been read.
          communicationThread.endDatabaseProcessing();
          #region read parameters from device
          communicationThread.threadRead(
            rwParameters, CTV4LanguageManager.languageManager.getString("text_ReadParameter"),
            out m_bTerminatedByUser,
            tag);
          if (m_bTerminatedByUser) {
            communicationTV4Action = communicationTV4Action | TTV4Action.terminatedByUser;
          }
          #endregion read parameters from device

          if(!communicationThread.beginDatabaseProcessing()) {
            a_bRequeue = true;
            return true;
          }
          #region assign results to BaseParameters
          bool  bErrorVisible = false;
          string strLastErrorMessage = "";
          int nErrorCount = 0;
          // Runs through the invoke object. All parameters sharing a read id get the same outcome:
          // a value when the result is OK with a nonzero timestamp, an abort when the timestamp is
          // zero and the user terminated, otherwise a counted transfer error. Example: one failed
          // string shared by three parameters gives nErrorCount 3.
          MethodInvoker assignErrorsMethodInvoker = new MethodInvoker(() => {
            DateTime dtNow = DateTime.Now;
            foreach (CReadWriteParameter rwParameter in rwParameters) {
              foreach (CTV4CommunicationParameter cmmParameter in dictCommunicationStringsToParameter[rwParameter.id]) {
                if (rwParameter.errorEnum == RWParameterErrorEnum.OK && rwParameter.timeStamp != 0) {
                  cmmParameter.assignReadedValue(rwParameter.data, communicationThread.getLastDeviceTime(rwParameter, dtNow));
                }
                else if (rwParameter.timeStamp == 0 && m_bTerminatedByUser == true) {
                  cmmParameter.transferAbort();
                }
                else {
                  nErrorCount++;
                  strLastErrorMessage = communicationThread.threadGetParameterError(rwParameter);
                  if (databaseFunctions.isParameterVisible(cmmParameter.parameter)) {
                    bErrorVisible = true;
                  }
                  cmmParameter.assignTransferError(strLastErrorMessage, communicationThread.getLastDeviceTime(rwParameter, dtNow));
                }
              }
            }
            // Parameters without a communication item were never sent to the device, so they are
            // marked assigned, or aborted if the user terminated.
            foreach (CTV4CommunicationParameter cmmParameter in commParametersDict.Values) {
              if (string.IsNullOrEmpty(cmmParameter.communicationItem)) {
                if (m_bTerminatedByUser == true) {
                  cmmParameter.transferAbort();
                }
                else {
                  cmmParameter.changeToAssigned(DateTime.Now);
                }
              }
            }
            CTV4DatabaseFunctions.setPmAErrorMessagesOnAPErrors(commParametersDict, DateTime.Now);
          });
          communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(assignErrorsMethodInvoker);
          #endregion assign results to BaseParameters


          #region read directory values from device

          // SIF directory values are read only if the parameter read was not terminated; the same
          // flag then records a termination during this step.
          if(!m_bTerminatedByUser) {
            communicationThread.threadReadWriteSifs(dirNodeList, false, out m_bTerminatedByUser, tag);
            if (m_bTerminatedByUser) {
              communicationTV4Action = communicationTV4Action | TTV4Action.terminatedByUser;
            }
          }
          #endregion read directory values from device

          #region postactions

          communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeParameterPrePostFunctionsDelegate(databaseFunctions.executeParameterPrePostFunctions) ,
            new object[] {m_NodeList, commParametersDict, CTV4DatabaseFunctions.TPrePostFunction.postReadAction, false, m_bRekursivOnSubdirectories, communicationTV4Action});

          communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeDirectoryPrePostDelegate(databaseFunctions.executeDirectoryPrePostFunctions),
            new object[] {m_NodeList, CTV4DatabaseFunctions.TPrePostFunction.postReadAction, communicationTV4Action });

          #region fülle CTV4ProjectData.consistentDataSet
          // The data set is marked consistent only when exactly the root node was read with no
          // errors and no termination.
          if (m_NodeList.Count == 1 && m_NodeList[0] == databaseFunctions.database.currentTreeTable.rootNode 
            && nErrorCount == 0 && m_bTerminatedByUser == false) {
            CTV4ApplicationControlManager.applicationControlManager.projectData.consistentDataSet = true;
          }
          #endregion fülle CTV4ProjectData.consistentDataSet

          // Exactly one error rethrows its own message. More errors throw a generic text chosen by
          // whether any failed parameter is visible. These are thrown after the post actions, so
          // those still run on errors.
          if (!m_bIgnoreCommExceptions)
          {
            if (nErrorCount == 1)
            {
              throw new Exception(strLastErrorMessage);
            }
            if (nErrorCount > 1)
            {
              if (bErrorVisible)
                throw new Exception(CTV4LanguageManager.languageManager.getString("error_ParameterReading"));
              else
                throw new Exception(CTV4LanguageManager.languageManager.getString("error_InvisibleParameterReading"));
            }
          }

          #endregion postactions
          return true;
        }
        finally {
          // Runs on every exit from the inner try, including requeue and empty-selection returns.
          communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeGlobalValidateDelegate(databaseFunctions.executeGlobalValidate),
            new object[] {communicationTV4Action});

        }
      }
      finally {
        // Runs on every exit path, including the early returns before any database processing
        // began, and closes the connection opened at the start.
        communicationThread.endDatabaseProcessing();
        disconnectFromDevice();
      }
    }

    /// <summary>
    /// Collects the missing auto-dependency parameters of every selected node into a set, so a node
    /// reached from several selections is read only once.
    /// </summary>
    private CommunicationResultType readAutoDependencies() {
      HashSet<IBaseTreeNode> missingAutodependencies = new HashSet<IBaseTreeNode>(); 
      foreach (IBaseTreeNode node in m_NodeList) {
        addAutoDepParametersForTreeNode(node, missingAutodependencies, false, m_bRekursivOnSubdirectories);
      }
      return readParametersInternal(missingAutodependencies, CTV4LanguageManager.languageManager.getString("text_AutoDep"), false, null);
    }

    #endregion other

    #endregion internal

    #endregion methods

    #region data members
    private List<IBaseTreeNode> m_NodeList;
    private bool m_bCheckStatus = true;
    private bool m_bRekursivOnSubdirectories = true;
    private bool m_bIgnoreCommExceptions;

    /// <summary>
    /// Created per instance, so each read command connects under its own guid.
    /// </summary>
    private readonly Guid     READ_COMMAND_GUID = Guid.NewGuid();
    #endregion data members
  }
}
