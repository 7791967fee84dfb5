using System.Windows;
using System.Windows.Media;

namespace IXRIRIO.IGfWPF
{
    /// <summary>A curve drawn as bars from zero to each visible point, in the foreground colour.</summary>
    public class CBarGraph : CGraph
    {
        public IDataCore dataCore { get; set; }

        protected override void OnRender(DrawingContext a_dc)
        {
            if (!hasAxes || dataCore == null || dataCore.graphPoints == null)
                return;
            // The clip keeps bars beyond the visible region from painting outside; Pop ends it.
            a_dc.PushClip(new RectangleGeometry(new Rect(RenderSize)));
            foreach (TGraphPoint point in dataCore.getPointsForRegion(visibleRegion, RenderSize, false))
            {
                if (point.isVisible)
                    a_dc.DrawRectangle(foreground, null, new Rect(toPixel(point.x, 0) - new Vector(2, 0), toPixel(point.x, point.y) + new Vector(2, 0)));
            }
            a_dc.Pop();
        }
    }
}
