/*
 * Shows one of the communication dialogs from the command queue. The first constructor takes a
 * server, connection or addressing type. otherDialog is reachable only through the second
 * constructor with a numeric id. execute sets the communication parameters on the thread before
 * the dialog and again after it. The server dialog refuses to open while a device connection
 * exists.
 */
using System;
using System.Diagnostics;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic {

  internal class CTV4ShowDialogCommunicationCommand : CTV4BaseCommunicationCommand {
    #region enums

    /// <summary>
    /// otherDialog marks a dialog selected by the number in m_nOtherDialogID rather than by type.
    /// </summary>
    public enum TComunicationDialogType {
      serverDialog,
      connectionDialog,
      addressingDialog,
      otherDialog 
    }
    #endregion enums

    #region methods

    #region public

    #region constructor / destructor

    public CTV4ShowDialogCommunicationCommand(
      TComunicationDialogType a_CommunicationType,
      asyncCommunicationDelegate a_callback,
      object[] a_commandArgs,
      bool a_bIsFinalStep,
      object a_tag) : base (a_callback, TCommunicationCommand.none, a_commandArgs, a_bIsFinalStep, a_tag) {
        // otherDialog needs an id, which this constructor cannot supply, so it is rejected here.
        if(a_CommunicationType == TComunicationDialogType.otherDialog) {
          throw new ArgumentException();
        }
      m_CommunicationType = a_CommunicationType;
    }
    
    public CTV4ShowDialogCommunicationCommand(
      int a_nOtherDialogID,
      asyncCommunicationDelegate a_callback,
      object[] a_commandArgs,
      bool a_bIsFinalStep,
      object a_tag) : base (a_callback, TCommunicationCommand.none, a_commandArgs, a_bIsFinalStep, a_tag) {
        Trace.WriteLine("CTV4ShowDialogCommunicationCommand::CTV4ShowDialogCommunicationCommand()");
        m_nOtherDialogID = a_nOtherDialogID;
        // m_nOtherDialogID is read only for otherDialog; for the other types it stays 0.
        m_CommunicationType = TComunicationDialogType.otherDialog;
    }
    #endregion constructor / destructor

    #endregion public

    #region internal

    #region other

    /// <returns>false, wenn Anwendungsstatus nicht gesperrt ändern soll</returns>
    internal override bool execute(
      out bool a_bVersionConverted,
      out bool a_bRequeue) {

      a_bVersionConverted = false;
      a_bRequeue = false;

      communicationThread.threadSetCommunicationParameters(databaseFunctions);
      switch(m_CommunicationType) {
        case TComunicationDialogType.serverDialog:
          // Throws before showing anything; the communication parameters have already been set
          // once by then.
          if(communicationThread.isDeviceConnectionOpen) {
            throw new InvalidOperationException("Dieser Dialog darf nicht bei bestehender Geräteverbindung aufgerufen werden.");
          }
          communicationThread.threadShowServerDialog(databaseFunctions, true);
          break;
        case TComunicationDialogType.connectionDialog:
          communicationThread.threadShowConnectionDialog();
          break;
        case TComunicationDialogType.addressingDialog:
          communicationThread.threadShowAddressingDialog();
          break;
        case TComunicationDialogType.otherDialog:
          communicationThread.threadShowOtherDialog(m_nOtherDialogID);
          break;
      }
      // Repeated after the dialog returns, so the thread gets the parameters again once the dialog
      // has closed.
      communicationThread.threadSetCommunicationParameters(databaseFunctions);
      return false;
    }

    #endregion other

    #endregion internal

    #endregion methods

    #region data members
    private TComunicationDialogType m_CommunicationType;
    private int m_nOtherDialogID;
    #endregion data members
  }
}
