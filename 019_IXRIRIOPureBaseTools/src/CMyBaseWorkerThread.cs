using System.Threading;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// Runs workerMain on its own thread. stopThread sets m_bTerminate and returns at once;
	/// waitForTerminate joins. Both do nothing on a thread that was never started.
	/// </summary>
	public abstract class CMyBaseWorkerThread
	{
		protected volatile bool m_bTerminate = false;
		private Thread m_thread = null;
		private ApartmentState m_apartment = ApartmentState.MTA;

		protected abstract int workerMain();

		/// <summary>
		/// Set before startThread; STA for threads that show windows.
		/// </summary>
		public ApartmentState apartment
		{
			get { return m_apartment; }
			set { m_apartment = value; }
		}

		public bool isRunning
		{
			get
			{
				Thread thread = m_thread;
				return thread != null && thread.IsAlive;
			}
		}

		public virtual string getThreadName()
		{
			return GetType().Name;
		}

		public void startThread()
		{
			m_bTerminate = false;
			m_thread = new Thread(() => workerMain());
			m_thread.Name = getThreadName();
			m_thread.IsBackground = true;
			m_thread.SetApartmentState(m_apartment);
			m_thread.Start();
		}

		public virtual void stopThread()
		{
			m_bTerminate = true;
		}

		public void waitForTerminate()
		{
			Thread thread = m_thread;
			if (thread != null && thread != Thread.CurrentThread)
			{
				thread.Join();
			}
		}
	}
}
