/*
 * Writes the values of the given tree nodes to the device in one execute call, on a connection
 * opened under this instance's own guid. The steps run in order: an optional version and status
 * check, a read of auto dependencies that leaves out the parameters being written, and host
 * prompts that can cancel the write. Then come the pre-write functions, one device write per
 * communication string, the per-parameter results, the SIF transfer, the post-write functions and
 * finally an exception that sums up any errors. A locked database sets a_bRequeue so the caller
 * runs the command again. The outer finally always ends database processing and disconnects, and
 * the inner one always runs the global validate with the collected action flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseInterfacesAndTypes;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic {

  /// <summary>
  /// Writes the given directories/parameters to the device: the write counterpart of
  /// CTV4ReadCommunicationCommand. Invalid writeable values and a complete write may first be
  /// confirmed by the host (invalidWriteParametersEvent, actionWriteDeviceConfirmedEvent).
  /// </summary>
  internal class CTV4WriteCommunicationCommand : CTV4BaseCommunicationCommand {

    /// <summary>
    /// Used by callers that can ask for confirmation of a whole-device write; the status check and
    /// recursion keep their field defaults of true, and comm exceptions are not ignored.
    /// </summary>
    internal CTV4WriteCommunicationCommand(
      asyncCommunicationDelegate a_callback, IList<IBaseTreeNode> a_NodeList, TCommunicationCommand a_command,
      object[] a_commandArgs, bool a_bIsFinalStep, bool a_bCheckInvalidValues, bool a_bAlwaysConfirm, object a_tag)
      : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag)
    {
      // The list is copied, so later changes to the caller's list do not change what this command
      // writes.
      m_NodeList = new List<IBaseTreeNode>(a_NodeList);
      m_bCheckInvalidValues = a_bCheckInvalidValues;
      m_bAlwaysConfirm = a_bAlwaysConfirm;
      // The same guid is passed to connectToDevice, tying the connection to this instance.
      m_guid = WRITE_COMMAND_GUID;
    }

    /// <summary>
    /// m_bAlwaysConfirm stays false here, so a command built this way never raises the writeDevice
    /// confirmation event.
    /// </summary>
    internal CTV4WriteCommunicationCommand(
      IList<IBaseTreeNode> a_NodeList, bool a_bCheckStatus, bool a_bRekursivOnSubdirectories,
      asyncCommunicationDelegate a_callback, bool a_bShowProgress, bool a_bIgnoreCommExceptions,
      TCommunicationCommand a_command, object[] a_commandArgs, bool a_bIsFinalStep, bool a_bCheckInvalidValues, object a_tag)
      : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag)
    {
      m_NodeList = new List<IBaseTreeNode>(a_NodeList);
      m_bCheckStatus = a_bCheckStatus;
      m_bRekursivOnSubdirectories = a_bRekursivOnSubdirectories;
      fireCommunicationCommandStartEvent = a_bShowProgress;
      m_bIgnoreCommExceptions = a_bIgnoreCommExceptions;
      m_bCheckInvalidValues = a_bCheckInvalidValues;
      m_guid = WRITE_COMMAND_GUID;
    }

    /// <summary>
    /// Every path shown returns true or throws; a_bRequeue = true asks the caller to run the
    /// command again, and a_bVersionConverted reports a version conversion found by the status
    /// check.
    /// </summary>
    internal override bool execute(out bool a_bVersionConverted, out bool a_bRequeue) {
      a_bVersionConverted = false;
      a_bRequeue = false;

      fireCommunicationCommandStart();
      bool result = connectToDevice(WRITE_COMMAND_GUID);
      try {
        if (result && m_bCheckStatus) {
          CommunicationResultType paramCheckResult = checkVersionAndStatusParams();
          if (paramCheckResult == CommunicationResultType.DATABASE_LOCKED) {
            a_bRequeue = true;
            return true;
          }
          // A converted version is flagged and then ends the write as well, because
          // VERSION_CONVERTED is not OK.
          if (paramCheckResult == CommunicationResultType.VERSION_CONVERTED) {
            a_bVersionConverted = true;
          }
          if (paramCheckResult != CommunicationResultType.OK) {
            return true;
          }
        }

        // As the read does, auto dependencies are read first; the parameters about to be written
        // are left out, so their edited values are not overwritten by the device's.
        if (databaseFunctions.database.currentMainTable.autoTreeDep) {
          // The set keeps each auto dependency once, even when several nodes share it.
          HashSet<IBaseTreeNode> autoDependencies = new HashSet<IBaseTreeNode>();
          foreach (IBaseTreeNode node in m_NodeList) {
            addAutoDepParametersForTreeNode(node, autoDependencies, true, m_bRekursivOnSubdirectories);
          }
          // The keys of the write dictionary are passed as exclusions, so none of the parameters
          // about to be written are read back.
          CommunicationResultType autoDepResult = readParametersInternal(autoDependencies, CTV4LanguageManager.languageManager.getString("text_AutoDep"), false,
            CTV4DatabaseFunctions.generateCommParametersDict(m_NodeList, CTV4DatabaseFunctions.TCommunicationType.write, m_bRekursivOnSubdirectories,
              databaseFunctions.getCommunicationDataSource(), !m_bCheckInvalidValues).Keys);
          if (autoDepResult == CommunicationResultType.DATABASE_LOCKED) {
            a_bRequeue = true;
            return true;
          }
          if (autoDepResult != CommunicationResultType.OK) {
            return true;
          }
        }

        // The host may stop a write of invalid values, and must confirm a write of the whole device.
        if (m_bCheckInvalidValues) {
          // Only the first node with invalid writeable parameters raises the event, and the break
          // stops the loop, so the host is asked at most once.
          foreach (IBaseTreeNode node in m_NodeList) {
            if (CTV4DatabaseFunctions.hasInvalidWriteableParameters(node)) {
              CancelEventArgs args = new CancelEventArgs();
              communicationThread.communicationManager.invokeInvalidWriteParametersEvent(this, args);
              if (args.Cancel) {
                return true;
              }
              break;
            }
          }
        }
        // The confirmation event fires only for TCommunicationCommand.writeDevice and only when
        // m_bAlwaysConfirm is set.
        if (m_bAlwaysConfirm && command == TCommunicationCommand.writeDevice) {
          CancelEventArgs args = new CancelEventArgs();
          communicationThread.communicationManager.invokeActionWriteDeviceConfirmedEvent(this, args);
          if (args.Cancel) {
            return true;
          }
        }

        // The action flags start from the write action and pick up terminatedByUser below; the
        // post-write functions and the global validate in the finally receive them.
        TTV4Action communicationTV4Action = databaseFunctions.getCommunicationWriteTV4Action();
        try {
          // When processing cannot begin, the write is requeued before anything is sent; both
          // finally blocks still run.
          if (!beginDatabaseProcessing()) {
            a_bRequeue = true;
            return true;
          }
          communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeDirectoryPrePostDelegate(databaseFunctions.executeDirectoryPrePostFunctions),
            new object[] { m_NodeList, CTV4DatabaseFunctions.TPrePostFunction.preWriteAction, communicationTV4Action });
          // The list is checked after the pre-write directory functions, which receive m_NodeList
          // itself; an empty list returns before any post-write function runs.
          if (m_NodeList.Count == 0) {
            return true;
          }

          ICollection<CTV4Directory> dirNodeList;
          if (m_bRekursivOnSubdirectories) {
            dirNodeList = CTV4DatabaseFunctions.getDirectoriesWithSubDirs(m_NodeList, CTV4DatabaseFunctions.TCommunicationType.write);
          }
          else {
            // Without recursion only nodes that are directories themselves contribute, and
            // parameter nodes add no directory.
            List<CTV4Directory> dirs = new List<CTV4Directory>();
            foreach (IBaseTreeNode node in m_NodeList) {
              if (node.treeItemType == TTreeItemTypes.directory)
                dirs.Add((CTV4Directory)node.treeItemDirectory);
            }
            dirNodeList = dirs;
          }
          communicationThread.threadCalculateSifsActionsCount(dirNodeList, true);

          COrderdDictionary<IBaseParameter, CTV4CommunicationParameter> commParametersDict = CTV4DatabaseFunctions.generateCommParametersDict(
            m_NodeList, CTV4DatabaseFunctions.TCommunicationType.write, m_bRekursivOnSubdirectories,
            databaseFunctions.getCommunicationDataSource(), !m_bCheckInvalidValues);
          // The same dictionary is extended in place, so the pre-write parameter functions and the
          // device write also see the added entries.
          CTV4DatabaseFunctions.addAllAPsToCommParametersDict(commParametersDict,
            CTV4DatabaseFunctions.TCommunicationType.write, databaseFunctions.getCommunicationDataSource());

          communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeParameterPrePostFunctionsDelegate(databaseFunctions.executeParameterPrePostFunctions),
            new object[] { m_NodeList, commParametersDict, CTV4DatabaseFunctions.TPrePostFunction.preWriteAction, false, m_bRekursivOnSubdirectories, communicationTV4Action });

          communicationThread.communicationManager.invokeWriteParametersEvent(commParametersDict);
          // Communication parameters are grouped by communication string, and each key becomes one
          // CReadWriteParameter. Example: two parameters on the same string give one entry
          // carrying the first parameter's value, and both receive its result below.
          COrderdDictionary<string, List<CTV4CommunicationParameter>> dictCommunicationStringsToParameter = CTV4DatabaseFunctions.generateCommStringsDict(
            commParametersDict.Values, true);
          List<CReadWriteParameter> rwParameters = new List<CReadWriteParameter>(dictCommunicationStringsToParameter.Keys.Count);
          foreach (string id in dictCommunicationStringsToParameter.Keys) {
            // Parameters that share a communication item share its value; the first one's is sent.
            rwParameters.Add(new CReadWriteParameter() { id = id, data = dictCommunicationStringsToParameter[id][0].parameter.Value });
          }

          // Database processing is ended for the device transfer and begun again afterwards.
          communicationThread.endDatabaseProcessing();
          communicationThread.threadWrite(rwParameters, CTV4LanguageManager.languageManager.getString("text_WriteParameter"), out m_bTerminatedByUser, tag);
          if (m_bTerminatedByUser) {
            communicationTV4Action = communicationTV4Action | TTV4Action.terminatedByUser;
          }
          // At this point the device write has already run; a failed begin still requeues the
          // command.
          if (!beginDatabaseProcessing()) {
            a_bRequeue = true;
            return true;
          }

          bool bErrorVisible = false;
          string strLastErrorMessage = "";
          int nErrorCount = 0;
          // All results are applied in one call through the invoke object. An id with error OK and
          // a nonzero timestamp marks its parameters written. A zero timestamp after a user stop
          // aborts them. Anything else counts one error per communication parameter, not per id,
          // so a failed id shared by two parameters gives nErrorCount 2 and the generic message.
          communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(new MethodInvoker(() => {
            DateTime dtNow = DateTime.Now;
            foreach (CReadWriteParameter rwParameter in rwParameters) {
              foreach (CTV4CommunicationParameter cmmParameter in dictCommunicationStringsToParameter[rwParameter.id]) {
                if (rwParameter.errorEnum == RWParameterErrorEnum.OK && rwParameter.timeStamp != 0) {
                  cmmParameter.valueSuccessfullyWritten();
                }
                else if (rwParameter.timeStamp == 0 && m_bTerminatedByUser) {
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
            // Parameters with no communication item were never sent; they count as written unless
            // the user stopped the transfer.
            foreach (CTV4CommunicationParameter cmmParameter in commParametersDict.Values) {
              if (string.IsNullOrEmpty(cmmParameter.communicationItem)) {
                if (m_bTerminatedByUser) {
                  cmmParameter.transferAbort();
                }
                else {
                  cmmParameter.valueSuccessfullyWritten();
                }
              }
            }
            CTV4DatabaseFunctions.setPmAErrorMessagesOnAPErrors(commParametersDict, DateTime.Now);
          }));

          // SIF data is transferred only when the user did not stop the parameter write.
          if (!m_bTerminatedByUser) {
            communicationThread.threadReadWriteSifs(dirNodeList, true, out m_bTerminatedByUser, tag);
            if (m_bTerminatedByUser) {
              communicationTV4Action = communicationTV4Action | TTV4Action.terminatedByUser;
            }
          }

          communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeParameterPrePostFunctionsDelegate(databaseFunctions.executeParameterPrePostFunctions),
            new object[] { m_NodeList, commParametersDict, CTV4DatabaseFunctions.TPrePostFunction.postWriteAction, false, m_bRekursivOnSubdirectories, communicationTV4Action });
          communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeDirectoryPrePostDelegate(databaseFunctions.executeDirectoryPrePostFunctions),
            new object[] { m_NodeList, CTV4DatabaseFunctions.TPrePostFunction.postWriteAction, communicationTV4Action });

          // Exactly one error throws its own message. Two or more throw a generic text, which is
          // the visible-parameter variant if any failing parameter is visible. The throw comes
          // after the post-write functions, and both finally blocks still run.
          if (!m_bIgnoreCommExceptions) {
            if (nErrorCount == 1) {
              throw new Exception(strLastErrorMessage);
            }
            if (nErrorCount > 1) {
              throw new Exception(CTV4LanguageManager.languageManager.getString(bErrorVisible ? "error_ParameterWriting" : "error_InvisibleParameterWriting"));
            }
          }
          return true;
        }
        finally {
          communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
            new executeGlobalValidateDelegate(databaseFunctions.executeGlobalValidate),
            new object[] { communicationTV4Action });
        }
      }
      finally {
        communicationThread.endDatabaseProcessing();
        disconnectFromDevice();
      }
    }

    /// <summary>
    /// The online write runs under the pause its caller holds: the edit pauses database
    /// processing so no online cycle overwrites the value, and onlineWrite resumes it once written.
    /// </summary>
    private bool beginDatabaseProcessing() {
      // The thread's begin is always called first; for onlineWrite its false result is treated as
      // success, while endDatabaseProcessing is still called on the usual paths.
      return communicationThread.beginDatabaseProcessing() || command == TCommunicationCommand.onlineWrite;
    }

    private readonly List<IBaseTreeNode> m_NodeList;
    /// <summary>
    /// The defaults of true take effect for the first constructor, which does not set these two
    /// fields.
    /// </summary>
    private readonly bool m_bCheckStatus = true;
    private readonly bool m_bRekursivOnSubdirectories = true;
    private readonly bool m_bIgnoreCommExceptions;
    private readonly bool m_bCheckInvalidValues;
    private readonly bool m_bAlwaysConfirm;
    /// <summary>
    /// Each instance gets a fresh guid, which is used both for m_guid and for the device
    /// connection.
    /// </summary>
    private readonly Guid WRITE_COMMAND_GUID = Guid.NewGuid();
  }
}
