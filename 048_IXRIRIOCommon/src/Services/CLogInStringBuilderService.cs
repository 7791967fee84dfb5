using System.Text;

namespace IXRIRIO.Common.Services
{
	public interface ILoggingService
	{
		void log(string a_strText);
	}

	/// <summary>
	/// A logging service that collects its text in a string builder.
	/// </summary>
	public class CLogInStringBuilderService : ILoggingService
	{
		protected StringBuilder stringBuilder { get; } = new StringBuilder();

		/// <summary>Adds one line to the log.</summary>
		public void log(string a_strText)
		{
			stringBuilder.AppendLine(a_strText);
		}
	}
}
