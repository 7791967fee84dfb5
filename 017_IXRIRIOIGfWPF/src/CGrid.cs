using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>Grid lines at the tick values of its X and Y axes.</summary>
    public class CGrid : CAxeBoundGraphPanelContent
    {
        private Brush m_foreground = Brushes.LightGray;
        private bool m_bShowXGrid = true;
        private bool m_bShowYGrid = true;

        /// <summary>
        /// Each setter redraws at once.
        /// </summary>
        public Brush foreground
        {
            get { return m_foreground; }
            set { m_foreground = value; InvalidateVisual(); }
        }

        public bool showXGrid
        {
            get { return m_bShowXGrid; }
            set { m_bShowXGrid = value; InvalidateVisual(); }
        }

        public bool showYGrid
        {
            get { return m_bShowYGrid; }
            set { m_bShowYGrid = value; InvalidateVisual(); }
        }

        protected override void OnRender(DrawingContext a_dc)
        {
            if (!hasAxes)
                return;
            Pen pen = new Pen(m_foreground, 1);
            if (m_bShowXGrid)
            {
                // These use the same pixels per tick as CAxe.OnRender (80 for X, 30 for Y), so
                // where the axis and the panel share a length the lines meet the ticks.
                foreach (double x in xAxeCore.getTickValues(CAxe.maxTickCount(ActualWidth, 80)))
                {
                    // Only the X pixel is used; 0 is just a filler for the other coordinate.
                    double px = toPixel(x, 0).X;
                    a_dc.DrawLine(pen, new Point(px, 0), new Point(px, ActualHeight));
                }
            }
            if (m_bShowYGrid)
            {
                foreach (double y in yAxeCore.getTickValues(CAxe.maxTickCount(ActualHeight, 30)))
                {
                    double py = toPixel(0, y).Y;
                    a_dc.DrawLine(pen, new Point(0, py), new Point(ActualWidth, py));
                }
            }
        }
    }
}
