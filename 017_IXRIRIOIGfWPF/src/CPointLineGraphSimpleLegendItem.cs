using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>A legend cell: a sample of the graph's line and point, and its name.</summary>
    public class CPointLineGraphSimpleLegendItem : StackPanel
    {
        private class CSample : FrameworkElement
        {
            private readonly CPointLineGraph m_graph;

            public CSample(CPointLineGraph a_graph)
            {
                m_graph = a_graph;
                Width = 24;
                Height = 12;
            }

            protected override void OnRender(DrawingContext a_dc)
            {
                a_dc.DrawLine(new Pen(m_graph.foreground, 1), new Point(0, 6), new Point(24, 6));
                CPointLineGraph.drawPoint(a_dc, new Point(12, 6), m_graph.drawPointStyle, m_graph.drawPointColor);
            }
        }

        public CPointLineGraphSimpleLegendItem(CPointLineGraph a_graph)
        {
            Orientation = Orientation.Horizontal;
            Children.Add(new CSample(a_graph) { Margin = new Thickness(0, 0, 4, 0) });
            TextBlock name = new TextBlock();
            name.SetBinding(TextBlock.TextProperty, new Binding("graphName") { Source = a_graph });
            Children.Add(name);
        }
    }
}
