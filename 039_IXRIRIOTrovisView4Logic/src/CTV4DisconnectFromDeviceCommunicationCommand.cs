/*
 * Closes the device connection as a queued command step, firing the command start notification
 * first and returning false with both out flags cleared.
 */
using System;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
  internal class CTV4DisconnectFromDeviceCommunicationCommand : CTV4BaseCommunicationCommand
  {
    #region methods

    #region internal

    #region constructor / destructor

    internal CTV4DisconnectFromDeviceCommunicationCommand(
      Guid a_guid,
      asyncCommunicationDelegate a_callback,
      TCommunicationCommand a_command,
      object[] a_commandArgs,
      bool a_bIsFinalStep,
      object a_tag) : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag) {
      m_guid = a_guid;
    }

    #endregion constructor / destructor

    #region other

    /// <returns>false, wenn Anwendungsstatus nicht gesperrt ändern soll</returns>
    internal override bool execute(
      out bool a_bVersionConverted,
      out bool a_bRequeue) {

      // Fired before anything else, so the start notification goes out even if
      // disconnectFromDevice then throws.
      fireCommunicationCommandStart();

      a_bVersionConverted = false;
      a_bRequeue = false;
      // Any exception from disconnectFromDevice propagates after the start notification has
      // already been fired.
      disconnectFromDevice();
      return false;
    }

    #endregion other

    #endregion internal

    #endregion methods
  }
}
