/*
 * Wraps the AutoResetEvent that a starting command hands to its start-event listeners; it is set
 * once, in the constructor.
 */
using System;
using System.Threading;

namespace IXRIRIO.TrovisView4Logic
{
public class CCommunicationCommandStartEventArgs : EventArgs
{

	public AutoResetEvent signalReady 
	{ 
		get; 
		private set; 
	}

	public CCommunicationCommandStartEventArgs(AutoResetEvent a_handle)
	{
		signalReady = a_handle;
	}

}
}
