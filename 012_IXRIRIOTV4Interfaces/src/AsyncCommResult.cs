using System;

namespace IXRIRIO.TV4Interfaces
{
	/// <summary>How an asynchronous communication of the host ended, as add-ons read it.</summary>
	public enum AsyncCommResult
	{
		SUCCESSFUL, Success = SUCCESSFUL, SUCCEEDED = SUCCESSFUL,
		/// the user aborted it
		CANCELLED, ABORT_BY_USER = CANCELLED, DISAPPROVED = CANCELLED,
		/// another command of the host aborted it
		CANCELLED_FROM_TOOL,
		BREAK,
		FAILED
	}

	/// <summary>Hands a callback of the form (result, versionConverted, tag) to the host as an asyncCommunicationDelegate.</summary>
	public static class CAsyncCommResult
	{
		public static asyncCommunicationDelegate wrap(Action<AsyncCommResult, bool, object> a_callback)
		{
			return (a_bOk, a_bVersionConverted, a_bAbortedByUser, a_bAbortedByOtherCommand, a_tag) =>
				a_callback(a_bOk ? AsyncCommResult.SUCCESSFUL
					: a_bAbortedByUser ? AsyncCommResult.CANCELLED
					: a_bAbortedByOtherCommand ? AsyncCommResult.CANCELLED_FROM_TOOL
					: AsyncCommResult.FAILED, a_bVersionConverted, a_tag);
		}
	}
}
