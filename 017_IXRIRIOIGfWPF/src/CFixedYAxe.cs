using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>A Y axis of text items (for example the texts of a combo parameter), one per step.</summary>
    public class CFixedYAxe : CYAxe
    {
        private bool m_bIsArrowVisible;

        public CFixedYAxe(string[] a_strItems, double a_fStepWidth)
            : base(new CFixedAxeCore(a_strItems, a_fStepWidth))
        {
        }

        /// <summary>An arrow at the top end of the axis line.</summary>
        public bool isArrowVisible
        {
            get { return m_bIsArrowVisible; }
            set { m_bIsArrowVisible = value; InvalidateVisual(); }
        }

        protected override void OnRender(DrawingContext a_dc)
        {
            base.OnRender(a_dc);
            if (m_bIsArrowVisible)
            {
                Pen pen = new Pen(Brushes.Black, 1);
                a_dc.DrawLine(pen, new Point(ActualWidth - 1, 0), new Point(ActualWidth - 5, 6));
                a_dc.DrawLine(pen, new Point(ActualWidth - 1, 0), new Point(ActualWidth + 3, 6));
            }
        }
    }
}
