/*
 * Switches the language as a queued command, first in the language manager and then on the
 * communication thread, so both use the same string. It takes no callback, command or tag and is
 * always a final step.
 */
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic {
  internal class CTV4SetLanguageCommunicationCommand : CTV4BaseCommunicationCommand {
    #region methods

    #region internal

    #region constructor / destructor

    public CTV4SetLanguageCommunicationCommand(
      string a_strLanguage) : base ((asyncCommunicationDelegate)null, TCommunicationCommand.none, null, true, null) {
      m_strLanguage = a_strLanguage;
    }

    #endregion constructor / destructor

    #region other

		/// <returns>false, wenn Anwendungsstatus nicht gesperrt ändern soll</returns>
		internal override bool execute(
      out bool a_bVersionConverted,
      out bool a_bRequeue) {

			a_bVersionConverted = false;
			a_bRequeue = false;

      CTV4LanguageManager.languageManager.setLanguage(m_strLanguage);
      // Runs after the language manager call, so if this throws, the language manager has already
      // switched.
      communicationThread.threadSetLanguage(m_strLanguage);
      return false;
    }

    #endregion other

    #endregion internal

    #endregion methods

    #region data members
    private string m_strLanguage;
    #endregion data members
  }
}
