/*
 * Describes a graph exposed as a table of points, read by count and index, with its axis cores,
 * format strings, visibility and display names.
 */
namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// a two axis graph with points
    /// </summary>
    public interface IValueTableGraph
    {
        int pointCount { get; }
        IValueTablePoint getPoint(int a_nIndex);
        string fixedXFormatString { get; }
        string fixedYFormatString { get; }
        bool IsVisible { get; }
        CAxeCore xAxeCore { get; }
        CAxeCore yAxeCore { get; }
        string graphName { get; }
        string graphShortName { get; }
    } 
}
