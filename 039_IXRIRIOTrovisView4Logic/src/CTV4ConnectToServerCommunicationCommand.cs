/*
 * Opens the server connection as a queued command step through the inherited connectToServer,
 * reporting no version conversion and no requeue.
 */
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic {
  internal class CTV4ConnectToServerCommunicationCommand : CTV4BaseCommunicationCommand {
    #region methods

    #region internal

    #region constructor / destructor

    public CTV4ConnectToServerCommunicationCommand(
      TCommunicationCommand a_command,
      asyncCommunicationDelegate a_callback,
      object[] a_commandArgs,
      bool a_bIsFinalStep,
      object a_tag) : base (a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag) {
    }

    #endregion constructor / destructor

    #region other

    /// <returns>false, wenn Anwendungsstatus nicht gesperrt ändern soll</returns>
    internal override bool execute(
      out bool a_bVersionConverted,
      out bool a_bRequeue) {

      a_bVersionConverted = false;
      a_bRequeue = false;

      // Unlike the device commands, no start notification is fired first; any exception from
      // connectToServer propagates unchanged.
      connectToServer();

      return false;
    }

    #endregion other

    #endregion internal

    #endregion methods
  }
}
