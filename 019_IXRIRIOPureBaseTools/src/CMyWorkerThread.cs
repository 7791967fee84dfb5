using System.Threading;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// Worker thread that hands work to another thread through m_IInvokeObject. While waiting
	/// for the end with a_bDoEvents, it pumps that object's queued invokes, so a worker that
	/// invokes onto the waiting thread can still finish.
	/// </summary>
	public abstract class CMyWorkerThread : CMyBaseWorkerThread
	{
		protected IInvokeObject m_IInvokeObject = null;

		public virtual void waitForTerminate(bool a_bDoEvents)
		{
			while (isRunning)
			{
				if (a_bDoEvents && m_IInvokeObject != null)
				{
					m_IInvokeObject.pumpInvokes();
				}
				Thread.Sleep(10);
			}
			waitForTerminate();
		}
	}
}
