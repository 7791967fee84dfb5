namespace IXRIRIO.IGfWPF
{
    /// <summary>Where a Y axis stands and where its labels sit at their ticks.</summary>
    public enum TYAxePlacement
    {
        /// <summary>Left of the graphs, labels beside the ticks.</summary>
        left,
        /// <summary>Right of the graphs.</summary>
        right,
        /// <summary>Left of the graphs, labels just above their ticks (text items).</summary>
        top
    }
}
