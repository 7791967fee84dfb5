/*
 * Opens a connection to the device identified by m_guid. When the check flag is set and the
 * connection succeeded, it also checks version and status parameters. An ERROR result from that
 * check closes the connection again and reaches the caller as an exception. A VERSION_CONVERTED
 * result is reported through a_bVersionConverted.
 */
using System;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic {

  internal class CTV4ConnectToDeviceCommunicationCommand : CTV4BaseCommunicationCommand {
    #region methods

    #region internal

    #region constructor / destructor

    internal CTV4ConnectToDeviceCommunicationCommand(
      bool a_bCheckVersionAndStatusParams,
      Guid a_guid,
      asyncCommunicationDelegate a_callback,
      TCommunicationCommand a_command,
      object[] a_commandArgs,
      bool a_bIsFinalStep,
      object a_tag) : base(a_callback, a_command, a_commandArgs, a_bIsFinalStep, a_tag) {
      // Read only in execute, and only after connectToDevice returned true; when the connection
      // fails, no parameter check runs.
      m_bCheckVersionAndStatusParams = a_bCheckVersionAndStatusParams;
      m_guid = a_guid;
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
      bool result = connectToDevice(m_guid);
      try {
        if (m_bCheckVersionAndStatusParams && result) {
          CommunicationResultType paramCheckResult = checkVersionAndStatusParams();
          // ERROR turns into an exception so that the catch below closes the connection before it
          // propagates.
          if (paramCheckResult == CommunicationResultType.ERROR) {
            throw new Exception("");
          }
          if (paramCheckResult == CommunicationResultType.VERSION_CONVERTED) {
            a_bVersionConverted = true;
          }
        }
      }
      catch (Exception) {
        // Any exception in the check, including the one raised for ERROR, disconnects before it is
        // rethrown, so a failed check does not leave the device connected.
        disconnectFromDevice();

        throw;
      }

      // Returns false whether or not the connection or the check succeeded; the outcome reaches
      // the caller only through exceptions and a_bVersionConverted.
      return false;
    }

    #endregion other

    #endregion internal

    #endregion methods

    #region data members

    private bool   m_bCheckVersionAndStatusParams;

    #endregion data members
  }
}
