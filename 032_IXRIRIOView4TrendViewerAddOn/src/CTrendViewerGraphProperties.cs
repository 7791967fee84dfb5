/*
 * Holds four style values of a CPointLineGraph apart from the graph, so a curve's look can be read
 * from one graph with createFromGraph and put on another with applyToGraph. Both methods move the
 * same four properties. foreground is a Brush reference, so the graph and this object share the
 * same brush object.
 */
using System.Windows.Media;
using IXRIRIO.IGfWPF;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>The style of one trend curve, kept per tree node apart from the curve itself.</summary>
    internal class CTrendViewerGraphProperties
    {
        public Brush foreground { get; set; }
        public Color drawPointColor { get; set; }
        public TDashStyle dashStyle { get; set; }
        public TDrawPointStyles drawPointStyle { get; set; }

        public static CTrendViewerGraphProperties createFromGraph(CPointLineGraph a_graph)
        {
            return new CTrendViewerGraphProperties
            {
                foreground = a_graph.foreground,
                drawPointColor = a_graph.drawPointColor,
                dashStyle = a_graph.dashStyle,
                drawPointStyle = a_graph.drawPointStyle
            };
        }

        public void applyToGraph(CPointLineGraph a_graph)
        {
            a_graph.foreground = foreground;
            a_graph.drawPointColor = drawPointColor;
            a_graph.dashStyle = dashStyle;
            a_graph.drawPointStyle = drawPointStyle;
        }
    }
}
