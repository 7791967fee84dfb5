namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// This enum contains the available point styles.
    /// </summary>
    public enum TDrawPointStyles
    {
        /// <summary>
        /// None is the default value and stands for drawing lines without point markers.
        /// </summary>
        None,
        FilledCircle,
        Cross,
        FilledSquare,
        FilledTriangle,
        Circle,
        Square,
        Triangle,
        DoubleTriangle,
        FilledDoubleTriangle,
        Diamond,
        FilledDiamond
    }
}
