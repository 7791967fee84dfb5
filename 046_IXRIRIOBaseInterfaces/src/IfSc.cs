namespace IXRIRIO.BaseInterfaces
{
	/// <summary>
	/// The byte link under a framer (a socket or a serial line).
	/// </summary>
	public interface IfSc
	{
		bool isConnected { get; }
		bool isServer { get; }
		void close();
	}
}
