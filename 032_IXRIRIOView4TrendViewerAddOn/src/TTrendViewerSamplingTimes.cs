namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>The sampling times of the individual online mode; each value is its number of seconds.</summary>
    public enum TTrendViewerSamplingTimes
    {
        INVALID = -1,
        /// <summary>As fast as the device answers.</summary>
        MAX = 0,
        EVERY_5_SEC = 5,
        EVERY_10_SEC = 10,
        EVERY_30_SEC = 30,
        EVERY_1_MIN = 60,
        EVERY_5_MIN = 300
    }
}
