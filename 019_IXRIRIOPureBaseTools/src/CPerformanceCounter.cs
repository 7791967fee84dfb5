using System.Diagnostics;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// Monotonic time: getAbsoluteMS never goes back and is never 0; start/endus measure
	/// microseconds.
	/// </summary>
	public class CPerformanceCounter
	{
		private static readonly Stopwatch s_clock = Stopwatch.StartNew();
		private long m_nStartTicks = 0;

		public static long getAbsoluteMS()
		{
			return s_clock.ElapsedMilliseconds + 1;
		}

		public void start()
		{
			m_nStartTicks = s_clock.ElapsedTicks;
		}

		public long endus()
		{
			return (s_clock.ElapsedTicks - m_nStartTicks) * 1000000 / Stopwatch.Frequency;
		}
	}
}
