using System;
using System.Collections.Generic;

namespace IXRIRIO.BaseInterfacesAndTypes
{
	/// <summary>
	/// A client's session on a communication server: its device communication plus the
	/// server's groups, language, notifications and monitoring functions.
	/// </summary>
	public interface IClientConnection : IClientDeviceCommunication
	{
		void clearAllGroups();
		void setScmTypeName(string a_strTypeName);
		string language { get; set; }
		TServerProperties getServerProperties();

		int requestAdditionalService(string a_strName, string[] a_strLocalParams, string[] a_strRemoteParams);
		void releaseAdditonalService(int a_nHandle);

		string[] getNotificationMethod();
		void setNotificationMethod(string[] a_strParams);
		void testNotification();

		IList<TOnlineMonitoringFunctionDesc> getMonitorFunctions();
		void registerMonitorFunction(ref TOnlineMonitoringFunctionDesc a_monitorFunctionDesc);
		void unregisterMonitorFunction(Guid a_functionDescGuid);
	}
}
