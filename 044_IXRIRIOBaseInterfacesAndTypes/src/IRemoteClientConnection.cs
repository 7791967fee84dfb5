using System;

namespace IXRIRIO.BaseInterfacesAndTypes
{
	/// <summary>
	/// A client connection reached through a server link, local or remote.
	/// </summary>
	public interface IRemoteClientConnection : IClientConnection
	{
		event RequestPasswordDelegate requestPasswordEvent;
		void connectToServer(object[] a_args);
		void disconnectFromServer();
		bool isServerConnected { get; }
		bool isLocalConnection { get; }
		TimeSpan pingTime { get; }
		int bytesPerSecondToServer { get; }
		int bytesPerSecondFromServer { get; }
	}
}
