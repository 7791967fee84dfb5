using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXRIRIO.Common
{
	/// A step of a longer job that reports its start, its end and an error.
	public interface IActivity
	{
		event EventHandler Executing;
		event EventHandler Executed;
		string name { get; }
		/// True when the step was skipped because an earlier step of its group failed.
		bool isCancelled { get; }
		string errorMessage { get; }
		void setError( string a_strErrorMessage );
	}

	public interface IProgressProvider
	{
	}

	public interface IProgressInfo
	{
	}

	/// <summary>
	/// An activity does its work in doWork; an exception thrown there becomes its error message.
	/// </summary>
	public abstract class CActivity : IActivity, IProgressProvider, IProgressInfo
	{
		protected CActivity( string a_strName )
		{
			name = a_strName;
		}

		public event EventHandler Executing;
		public event EventHandler Executed;

		public string name { get; }
		public bool isCancelled { get; private set; }
		public string errorMessage { get; private set; }

		/// Several errors of one run are kept one per line.
		public void setError( string a_strErrorMessage )
		{
			errorMessage = string.IsNullOrEmpty( errorMessage ) ? a_strErrorMessage : errorMessage + Environment.NewLine + a_strErrorMessage;
		}

		protected abstract void doWork();

		/// Runs the activity; returns false when it ended with an error.
		public bool execute()
		{
			errorMessage = null;
			isCancelled = false;
			Executing?.Invoke( this, EventArgs.Empty );
			try
			{
				doWork();
			}
			catch( Exception e )
			{
				setError( e.Message );
			}
			Executed?.Invoke( this, EventArgs.Empty );
			return string.IsNullOrEmpty( errorMessage );
		}

		/// Marks the activity as skipped in this run.
		public void cancel()
		{
			errorMessage = null;
			isCancelled = true;
			Executed?.Invoke( this, EventArgs.Empty );
		}
	}

	/// <summary>
	/// Runs its activities one after the other on a worker thread. Once one ends with an error, the
	/// rest of the run is cancelled.
	/// </summary>
	public class CActivityGroup
	{
		private readonly List<CActivity> m_activities = new List<CActivity>();

		public CActivityGroup( string a_strName )
		{
			name = a_strName;
		}

		public string name { get; }

		public event EventHandler Executing;
		public event EventHandler Executed;

		public IEnumerable<IActivity> activities
		{
			get { return m_activities; }
		}

		public void addActivity( IActivity a_activity )
		{
			m_activities.Add( (CActivity)a_activity );
		}

		public Task doAsync()
		{
			return Task.Run( () =>
			{
				Executing?.Invoke( this, EventArgs.Empty );
				try
				{
					bool bFailed = false;
					foreach( CActivity activity in m_activities )
					{
						if( bFailed )
						{
							activity.cancel();
						}
						else
						{
							bFailed = !activity.execute();
						}
					}
				}
				finally
				{
					Executed?.Invoke( this, EventArgs.Empty );
				}
			} );
		}
	}
}
