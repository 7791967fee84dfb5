namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>How the trend viewer gets its samples.</summary>
    public enum TTrendViewOnlineModeType
    {
        NONE,
        /// <summary>The main application's online cycle reads the trend parameters.</summary>
        ONLINE_WITH_MAINAPP,
        /// <summary>The trend viewer reads them over its own connection every samplingTime.</summary>
        INDIVIDUAL_ONLINE_MODE
    }
}
