using System;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// Runs delegates on the thread that owns the object.
	/// </summary>
	public interface IInvokeObject
	{
		bool isInvokeRequired { get; }
		object invoke(Delegate a_method, params object[] a_args);
		void beginInvoke(Delegate a_method, params object[] a_args);
		/// <summary>
		/// Runs the invokes queued for the owning thread.
		/// </summary>
		void pumpInvokes();
	}

	public delegate void MethodInvoker();
}
