namespace IXRIRIO.BaseInterfacesAndTypes
{
	/// <summary>
	/// A connection found on this machine; connection is the string a connection is opened with.
	/// </summary>
	public class CConnectionInfo
	{
		public string connection { get; set; }

		public override string ToString()
		{
			return connection;
		}
	}

	/// <summary>
	/// Kind of a device connection (TCP scan, master interface scan, ...).
	/// </summary>
	public interface IConnectionType
	{
	}

	/// <summary>
	/// Base of what a device scan returns.
	/// </summary>
	public class CDetectedDeviceInfo
	{
	}
}
