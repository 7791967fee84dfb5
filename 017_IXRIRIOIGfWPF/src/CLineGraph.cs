using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>A curve drawn as a line in one of the dash styles.</summary>
    public abstract class CLineGraph : CGraph
    {
        private TDashStyle m_dashStyle = TDashStyle.Solid;

        public TDashStyle dashStyle
        {
            get { return m_dashStyle; }
            set { m_dashStyle = value; InvalidateVisual(); }
        }

        protected Pen createLinePen()
        {
            Pen pen = new Pen(foreground, 1);
            switch (m_dashStyle)
            {
                case TDashStyle.Dot:
                    pen.DashStyle = DashStyles.Dot;
                    break;
                case TDashStyle.Dash:
                    pen.DashStyle = DashStyles.Dash;
                    break;
                case TDashStyle.DashDot:
                    pen.DashStyle = DashStyles.DashDot;
                    break;
            }
            return pen;
        }
    }
}
