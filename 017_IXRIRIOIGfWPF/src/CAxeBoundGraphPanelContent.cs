using System;
using System.Windows;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Content of a graph panel that is drawn in the coordinates of an X and a Y axis. It redraws
    /// whenever one of its axes changes.
    /// </summary>
    public abstract class CAxeBoundGraphPanelContent : FrameworkElement
    {
        private CAxeCore m_xAxeCore;
        private CAxeCore m_yAxeCore;

        public CAxeCore xAxeCore
        {
            get { return m_xAxeCore; }
            set { rebind(ref m_xAxeCore, value); }
        }

        public CAxeCore yAxeCore
        {
            get { return m_yAxeCore; }
            set { rebind(ref m_yAxeCore, value); }
        }

        private void rebind(ref CAxeCore a_field, CAxeCore a_value)
        {
            if (a_field != null)
                a_field.axeChangedEvent -= axe_changed;
            a_field = a_value;
            if (a_field != null)
                a_field.axeChangedEvent += axe_changed;
            InvalidateVisual();
        }

        private void axe_changed(object sender, EventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>Whether both axes are set and have a range to draw in.</summary>
        protected bool hasAxes
        {
            get { return m_xAxeCore != null && m_yAxeCore != null && m_xAxeCore.currentRange > 0 && m_yAxeCore.currentRange > 0; }
        }

        /// <summary>The region of axis values that is shown.</summary>
        protected Rect visibleRegion
        {
            get { return new Rect(m_xAxeCore.currentMin, m_yAxeCore.currentMin, m_xAxeCore.currentRange, m_yAxeCore.currentRange); }
        }

        /// <summary>The pixel position of an axis value pair (Y grows upwards).</summary>
        protected Point toPixel(double a_fX, double a_fY)
        {
            return new Point((a_fX - m_xAxeCore.currentMin) / m_xAxeCore.currentRange * ActualWidth,
                ActualHeight - (a_fY - m_yAxeCore.currentMin) / m_yAxeCore.currentRange * ActualHeight);
        }
    }
}
