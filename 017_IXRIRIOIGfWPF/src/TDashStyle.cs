namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The dashstyle, which is related to the rendering of lines. 
    /// </summary>
    public enum TDashStyle
    {
        /// <summary>
        /// Solid is the first member and therefore the default value.
        /// </summary>
        Solid,
        Dot,
        Dash,
        DashDot
    }
}
