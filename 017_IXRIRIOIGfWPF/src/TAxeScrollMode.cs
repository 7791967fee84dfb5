namespace IXRIRIO.IGfWPF
{
    /// <summary>How far an axis may be scrolled and zoomed out.</summary>
    public enum TAxeScrollMode
    {
        /// <summary>Only within the absolute range.</summary>
        onlyInAbsoluteRange,
        /// <summary>Beyond the absolute range in both directions (the data may still grow).</summary>
        alwaysPlusMinus
    }
}
