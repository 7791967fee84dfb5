/*
 * Mutable value-type point with x, y and visibility; changing a copy read from a list leaves the
 * stored point unchanged.
 */
namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Struct providing IValueTablePoint values
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{x}:{y} isVisible={isVisible}")]
    public struct TGraphPoint: IValueTablePoint
    {
        public bool isVisible { get; set; }
        public double x { get; set; }
        public double y { get; set; }
    } 
}
