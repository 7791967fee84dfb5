namespace IXRIRIO.SyneMex
{
    /// <summary>A duration in whole seconds, split into days, hours, minutes and seconds.</summary>
    public class CTimeSpan
    {
        public CTimeSpan(long a_lSeconds)
        {
            totalSeconds = a_lSeconds;
        }

        public long totalSeconds { get; private set; }

        public long days { get { return totalSeconds / 86400; } }
        public long hours { get { return totalSeconds / 3600 % 24; } }
        public long minutes { get { return totalSeconds / 60 % 60; } }
        public long seconds { get { return totalSeconds % 60; } }
    }
}
