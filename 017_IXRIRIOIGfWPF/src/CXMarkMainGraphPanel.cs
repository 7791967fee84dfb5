/*
 * Draws a thin gray vertical line at the mouse's X position while the pointer is over the panel.
 * Mouse moves store that X and ask for a repaint, leaving the panel resets it, and rendering draws
 * the line only while a position is stored.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>A graph panel that marks the mouse's X position with a vertical line.</summary>
    public class CXMarkMainGraphPanel : Grid
    {
        /// <summary>
        /// NaN means no mark is drawn; any number is an X in the panel's own coordinates.
        /// </summary>
        private double m_fMarkX = double.NaN;

        public CXMarkMainGraphPanel()
        {
            // Without a background brush, WPF would not report mouse events over the panel's empty
            // areas, so the mark would only follow the pointer over children.
            Background = Brushes.Transparent;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            m_fMarkX = e.GetPosition(this).X;
            InvalidateVisual();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            m_fMarkX = double.NaN;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext a_dc)
        {
            base.OnRender(a_dc);
            if (!double.IsNaN(m_fMarkX))
                a_dc.DrawLine(new Pen(Brushes.Gray, 1), new Point(m_fMarkX, 0), new Point(m_fMarkX, ActualHeight));
        }
    }
}
