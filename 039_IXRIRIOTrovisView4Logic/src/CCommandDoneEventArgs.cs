/*
 * Holds the outcome of a finished command: result type, error text, a refresh-required flag and an
 * exception. The constructor fixes all four, since every setter is private, and ToString lists all
 * of them except the exception.
 */
using System;

namespace IXRIRIO.TrovisView4Logic {
	public class CCommandDoneEventArgs {
		private String m_strError;
		private Boolean m_bIsRefreshRequired;

		public CommunicationResultType resultType {
			get;
			private set;
		}

		public String error {
			get {
				return m_strError;
			}
		}

		public Boolean isRefreshRequired {
			get {
				return m_bIsRefreshRequired;
			}
		}

		public Exception exception {
			get;
			private set;
		}

		public CCommandDoneEventArgs(String a_strError, Boolean a_bIsRefreshRequired, CommunicationResultType a_resultType, Exception a_exception) {
			m_strError = a_strError;
			m_bIsRefreshRequired = a_bIsRefreshRequired;
			resultType = a_resultType;
			exception = a_exception;
		}

		public override string ToString() {
			return "resultType="+resultType +", isRefreshRequired=" + isRefreshRequired +", error='"+ m_strError +"'";
		}
	}
}
