using IXRIRIO.Common.Services;

namespace IXRIRIO.View4.LorraVia.Services
{
	/// <summary>
	/// Defines the protocol service which presents any protocol messages to the user.
	/// </summary>
	public interface IProtocolService : ILoggingService
	{
		/// <summary>
		/// Writes the current protocol to the file indicated by the given path.
		/// </summary>
		/// <param name="a_path">The path of the file to write the protocol to.</param>
		void WriteProtocolToFile(string a_path);
	}
}
