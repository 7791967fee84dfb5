using System.Collections.Generic;

namespace IXRIRIO.BaseInterfacesAndTypes
{
	/// <summary>
	/// The device side of a client connection: connection, communication parameters and the
	/// group reads and writes. Results go into the CReadWriteParameter objects handed in.
	/// </summary>
	public interface IClientDeviceCommunication
	{
		string moduleName { get; }
		string scmTypeName { get; }
		string connection { get; set; }
		IList<string> getPossibleConnections();
		void setCommunicationParameters(SortedList<string, string> a_communicationParameters);
		string getCommunicationParameter(string a_strParameterName);
		IList<string> getCommunicationParameterNames();
		void connectToDevice();
		void disconnectFromDevice();
		bool isDeviceConnected { get; }

		void readGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters);
		void writeGroupAsync(string a_strGroupName, IList<CReadWriteParameter> a_Parameters);
		void readGroupCyclicRegister(string a_strGroupName, IList<CReadWriteParameter> a_Parameters);
		void abortAsyncGroupAction(string a_strGroupName);
		void getAsyncGroupState(string a_strGroupName, out RWParameterErrorEnum a_Error, out byte a_nProgress);
		IList<CReadWriteParameter> getGroupMembers(string a_strGroupName);
		void clearGroup(string a_strGroupName);
	}
}
