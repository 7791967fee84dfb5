using System.Text;

namespace IXRIRIO.Common.Services
{
	public interface ILoggingService
	{
	}

	/// <summary>
	/// A logging service that collects its text in a string builder.
	/// </summary>
	public class CLogInStringBuilderService : ILoggingService
	{
		protected StringBuilder stringBuilder { get; } = new StringBuilder();
	}
}
