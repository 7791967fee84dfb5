namespace IXRIRIO.View4.LorraVia.Model
{
	#region Oracle Data Manager Credentials

	/// <summary>
	/// This class contains all the settings that are required to connect to the trovis.Live-database.
	/// </summary>
	public class OracleDataManagerCredentials
	{
		/// <summary>
		/// Each access returns a new instance. Only IPAddress is set, to loopback; the strings stay
		/// null and PortNumber stays 0.
		/// </summary>
		public static OracleDataManagerCredentials Empty => new OracleDataManagerCredentials() { IPAddress = "127.0.0.1" };

		public string IPAddress
		{
			get; set;
		}

		public string Password
		{
			get; set;
		}

		public int PortNumber
		{
			get; set;
		}

		public string ServiceName
		{
			get; set;
		}
		public string TableName
		{
			get; set;
		}

		public string UserName
		{
			get; set;
		}
	}


	#endregion
}
