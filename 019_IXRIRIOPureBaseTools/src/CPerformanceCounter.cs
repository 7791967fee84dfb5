using System.Diagnostics;

namespace IXRIRIO.PureBaseTools
{
	/// <summary>
	/// Monotonic time: getAbsoluteMS is UTC in milliseconds counted from DateTime ticks zero
	/// (as 039 reads device timestamps), taken at start and advanced by a monotonic clock, so it
	/// never goes back; start/endus measure microseconds.
	/// </summary>
	public class CPerformanceCounter
	{
		private static readonly long s_nStartMS = System.DateTime.UtcNow.Ticks / System.TimeSpan.TicksPerMillisecond;
		private static readonly Stopwatch s_clock = Stopwatch.StartNew();
		private long m_nStartTicks = 0;

		public static long getAbsoluteMS()
		{
			return s_nStartMS + s_clock.ElapsedMilliseconds;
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
