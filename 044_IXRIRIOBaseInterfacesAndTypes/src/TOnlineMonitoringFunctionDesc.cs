using System;

namespace IXRIRIO.BaseInterfacesAndTypes
{
	/// <summary>
	/// A watch rule the server evaluates on the parameters it names.
	/// </summary>
	public struct TOnlineMonitoringFunctionDesc
	{
		public Guid id;
		public string functionName;
		public string function;
		public string errorMessage;
		public string[] parameterIDs;
		public bool notifyOnBackToNormal;
		public bool notifyOnCommunicationBreak;
		public bool notifyOnNotifyChance;
		public int notifyDelay;
		public int stillAliveNotificationDelay;
		public byte[] metaData;
	}
}
