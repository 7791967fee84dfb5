using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// A curve of points joined by lines, its points marked in one of the point styles. Invisible
    /// points break the line. The points come from the data core, thinned to the pixels shown.
    /// </summary>
    public class CPointLineGraph : CLineGraph, IValueTableGraph
    {
        private IDataCore m_dataCore = new CSimpleDataCore() { graphPoints = new List<TGraphPoint>() };
        private TDrawPointStyles m_drawPointStyle = TDrawPointStyles.None;
        private Color m_drawPointColor = Colors.Black;

        public IDataCore dataCore
        {
            get { return m_dataCore; }
            set { m_dataCore = value; InvalidateVisual(); }
        }

        public TDrawPointStyles drawPointStyle
        {
            get { return m_drawPointStyle; }
            set { m_drawPointStyle = value; InvalidateVisual(); }
        }

        public Color drawPointColor
        {
            get { return m_drawPointColor; }
            set { m_drawPointColor = value; InvalidateVisual(); }
        }

        public override void dataUpdated()
        {
            m_dataCore.dataUpdated();
            base.dataUpdated();
        }

        #region IValueTableGraph
        public int pointCount
        {
            get { return m_dataCore.graphPoints.Count; }
        }

        public IValueTablePoint getPoint(int a_nIndex)
        {
            return m_dataCore.graphPoints[a_nIndex];
        }
        #endregion

        protected override void OnRender(DrawingContext a_dc)
        {
            if (!hasAxes || m_dataCore.graphPoints == null)
                return;
            a_dc.PushClip(new RectangleGeometry(new Rect(RenderSize)));
            List<TGraphPoint> points = m_dataCore.getPointsForRegion(visibleRegion, RenderSize, false).ToList();
            Pen linePen = createLinePen();
            StreamGeometry lines = new StreamGeometry();
            using (StreamGeometryContext ctx = lines.Open())
            {
                bool bFigureOpen = false;
                foreach (TGraphPoint point in points)
                {
                    if (!point.isVisible)
                    {
                        bFigureOpen = false;
                        continue;
                    }
                    Point pixel = toPixel(point.x, point.y);
                    if (bFigureOpen)
                        ctx.LineTo(pixel, true, false);
                    else
                        ctx.BeginFigure(pixel, false, false);
                    bFigureOpen = true;
                }
            }
            a_dc.DrawGeometry(null, linePen, lines);
            if (m_drawPointStyle != TDrawPointStyles.None)
            {
                foreach (TGraphPoint point in points.Where(p => p.isVisible))
                    drawPoint(a_dc, toPixel(point.x, point.y), m_drawPointStyle, m_drawPointColor);
            }
            a_dc.Pop();
        }

        /// <summary>Draws one point mark of 7 pixels around the position.</summary>
        public static void drawPoint(DrawingContext a_dc, Point a_pos, TDrawPointStyles a_style, Color a_color)
        {
            const double R = 3.5;
            Brush fill = new SolidColorBrush(a_color);
            Pen pen = new Pen(fill, 1);
            bool bFilled = a_style == TDrawPointStyles.FilledCircle || a_style == TDrawPointStyles.FilledSquare
                || a_style == TDrawPointStyles.FilledTriangle || a_style == TDrawPointStyles.FilledDoubleTriangle
                || a_style == TDrawPointStyles.FilledDiamond;
            Brush brush = bFilled ? fill : null;
            double x = a_pos.X, y = a_pos.Y;
            switch (a_style)
            {
                case TDrawPointStyles.Circle:
                case TDrawPointStyles.FilledCircle:
                    a_dc.DrawEllipse(brush, pen, a_pos, R, R);
                    break;
                case TDrawPointStyles.Square:
                case TDrawPointStyles.FilledSquare:
                    a_dc.DrawRectangle(brush, pen, new Rect(x - R, y - R, 2 * R, 2 * R));
                    break;
                case TDrawPointStyles.Cross:
                    a_dc.DrawLine(pen, new Point(x - R, y - R), new Point(x + R, y + R));
                    a_dc.DrawLine(pen, new Point(x - R, y + R), new Point(x + R, y - R));
                    break;
                case TDrawPointStyles.Triangle:
                case TDrawPointStyles.FilledTriangle:
                    a_dc.DrawGeometry(brush, pen, polygon(new Point(x, y - R), new Point(x + R, y + R), new Point(x - R, y + R)));
                    break;
                case TDrawPointStyles.DoubleTriangle:
                case TDrawPointStyles.FilledDoubleTriangle:
                    a_dc.DrawGeometry(brush, pen, polygon(new Point(x - R, y - R), new Point(x + R, y - R), new Point(x - R, y + R), new Point(x + R, y + R)));
                    break;
                case TDrawPointStyles.Diamond:
                case TDrawPointStyles.FilledDiamond:
                    a_dc.DrawGeometry(brush, pen, polygon(new Point(x, y - R), new Point(x + R, y), new Point(x, y + R), new Point(x - R, y)));
                    break;
            }
        }

        private static Geometry polygon(params Point[] a_points)
        {
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext ctx = geometry.Open())
            {
                ctx.BeginFigure(a_points[0], true, true);
                ctx.PolyLineTo(a_points.Skip(1).ToList(), true, false);
            }
            return geometry;
        }
    }
}
