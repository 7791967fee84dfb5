/*
 * Wraps a callback and its state object as a queued command, so the callback runs in command order
 * with the other communication commands. execute hands it to the application control manager's
 * invoke object rather than calling it directly.
 */
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic {
  /// <summary>
  /// Signature of the work run by CTV4ExecuteDelegateCommand; its single argument is the state
  /// object given to the constructor.
  /// </summary>
  internal delegate void CTV4ExecuteDelegateCommandDelegate (object state);

  /// <summary>
  /// Dieses Kommando führt einfach nur einen Delegaten aus. 
  /// </summary>
  internal class CTV4ExecuteDelegateCommand : CTV4BaseCommunicationCommand {
    #region methods

    #region internal

    #region constructor / destructor

    /// <summary>
    /// The base receives a null callback and a null tag, so this command has no completion callback
    /// of its own.
    /// </summary>
    internal CTV4ExecuteDelegateCommand(
      CTV4ExecuteDelegateCommandDelegate a_delegate,
      object a_state,

      TCommunicationCommand a_command,
      object[] a_commandArgs,
      bool a_bIsFinalStep
      )
      : base((asyncCommunicationDelegate)null, a_command, a_commandArgs, a_bIsFinalStep, null) {
        m_delegate = a_delegate;
        m_state = a_state;
    }

    #endregion constructor / destructor

    #region other

    /// <returns>false, wenn Anwendungsstatus nicht gesperrt ändern soll</returns>
    internal override bool execute (out bool a_bVersionConverted, out bool a_bRequeue) {
      a_bVersionConverted = false;
      a_bRequeue = false;

      // The state is wrapped in a one-element argument array to match the delegate's single
      // parameter.
      communicationThread.communicationManager.applicationControlManager.invokeObject.invoke(m_delegate, new object[]{m_state});
      return false;
    }

    #endregion other

    #endregion internal

    #endregion methods

    #region data members

    private object m_state;
    private CTV4ExecuteDelegateCommandDelegate m_delegate;
    #endregion data members
  }
}
