namespace IXRIRIO.View4.LorraVia.ViewModels
{
	/// <summary>
	/// Represents the mode in which the data manager operates.
	/// </summary>
	public enum DataManagerMode
	{
		/// <summary>
		/// The data manager is in disrupted state, meaning it has started, but the backend service has not been assigned.
		/// </summary>
		Disrupted,

		/// <summary>
		/// The data manager uses a backend service which communicates with an Oracle SAP database.
		/// </summary>
		Oracle,

		/// <summary>
		/// The data manager uses a backend service which uses a mock database (XML files).
		/// </summary>
		Mock
	}
}
