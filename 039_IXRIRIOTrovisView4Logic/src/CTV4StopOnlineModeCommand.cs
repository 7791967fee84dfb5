/*
 * Ends online mode by unregistering auto-read online parameters, stopping polling on the
 * communication thread and switching each SIF under the root out of operating mode once. If the
 * thread returned the polled tree nodes, their post-read directory functions then run.
 */
using System;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using System.Collections.Generic;

namespace IXRIRIO.TrovisView4Logic { 

  internal class CTV4StopOnlineModeCommand : CTV4BaseCommunicationCommand {
    #region methods

    #region internal

    #region constructor / destructor

    internal CTV4StopOnlineModeCommand(
      TCommunicationCommand a_command,
      object[] a_commandArgs,
      bool a_bIsFinalStep) : base ((asyncCommunicationDelegate)null, a_command, a_commandArgs, a_bIsFinalStep, null) {
    }
    #endregion constructor / destructor

    #region other

    /// <returns>false, wenn Anwendungsstatus nicht gesperrt ändern soll</returns>
    internal override bool execute(
      out bool a_bVersionConverted,
      out bool a_bRequeue) {

      a_bVersionConverted = false;
      a_bRequeue = false;

      communicationThread.communicationManager.unregsiterAutoReadOnlineTreeParameters();

      // A null result means no tree nodes came back; then no post-read functions run and execute
      // returns false.
      List<IBaseTreeNode> poolerTreeNodes = communicationThread.threadStopOnlineMode();

      ICollection<CTV4Directory> directories = CTV4DatabaseFunctions.getDirectoriesWithSubDirs(
        new IBaseTreeNode[] { databaseFunctions.database.currentTreeTable.rootNode },
        CTV4DatabaseFunctions.TCommunicationType.dontCare);
      // Directories can share a SIF, so the set switches each one only once.
      HashSet<ISIFDataCoreWrapper> changedSIFs = new HashSet<ISIFDataCoreWrapper>();
      foreach (CTV4Directory element in directories) {
        if (!changedSIFs.Contains(element.sif)) {
          changedSIFs.Add(element.sif);
          element.sif.setOperatingMode(false);
        }
      }

      if (poolerTreeNodes != null) {
        // Nach jeder Aktion außer Laden die postreadAktion in den eigenen Threads ausführen
        communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(
          new executeDirectoryPrePostDelegate(databaseFunctions.executeDirectoryPrePostFunctions),
          new object[] {poolerTreeNodes, CTV4DatabaseFunctions.TPrePostFunction.postReadAction, TTV4Action.readOnlineMode | databaseFunctions.getCommunicationTV4Action()});
        // True only on the branch where the post-read functions were invoked.
        return true;
      }
      return false;
    }

    #endregion other

    #endregion internal

    #endregion methods
  }
}
