using System.Diagnostics;

namespace IXRIRIO.Common.Diagnostics
{
	public static class CTracer
	{
		/// Writes the error to the trace listeners, prefixed with its source.
		public static void traceError( string a_strSource, string a_strMessage )
		{
			Trace.TraceError( a_strSource + ": " + a_strMessage );
		}
	}
}
