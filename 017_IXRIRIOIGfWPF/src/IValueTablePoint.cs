namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Interface for points inside the graph.
    /// </summary>
    public interface IValueTablePoint
    {
        /// <summary>
        /// A point's x value on a time axis is in seconds, because CTimeAxeCore formats values as
        /// seconds.
        /// </summary>
        double x { get; }
        double y { get; }
        bool isVisible { get; }
        
    }
}
