using System;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// Invoke object without an owning thread: every delegate runs at once on the caller's thread.
	/// </summary>
	public class CDirectExecuteInvokeWrapper : IInvokeObject
	{
		public bool isInvokeRequired
		{
			get { return false; }
		}

		public object invoke(Delegate a_method, params object[] a_args)
		{
			return a_method.DynamicInvoke(a_args);
		}

		public void beginInvoke(Delegate a_method, params object[] a_args)
		{
			a_method.DynamicInvoke(a_args);
		}

		public void pumpInvokes()
		{
		}
	}
}
