/*
 * Extends a read-write parameter so each assignment of its time stamp, once stored in the base,
 * raises parameterProcessedEvent for any subscribers.
 */
namespace IXRIRIO.TrovisView4Logic
{
	using System;

	using IXRIRIO.BaseInterfacesAndTypes;

	internal class CNotifyReadWriteParameter : CReadWriteParameter
	{
		public override long timeStamp
		{
			get
			{
				return base.timeStamp;
			}

			set
			{
				base.timeStamp = value;

				if (parameterProcessedEvent != null)
				{
					parameterProcessedEvent(this, System.EventArgs.Empty);
				}
			}
		}

		public event EventHandler parameterProcessedEvent;
	}
}
