using System.Windows;
using System.Collections.Generic;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// this interface can be used for additional DataCore changes.
    /// </summary>
    public interface IDataCore
    {
        /// <summary>
        /// Returns the points needed to draw a_rect at the given render size; a_bPreview marks a
        /// preview rendering.
        /// </summary>
        IEnumerable<TGraphPoint> getPointsForRegion(Rect a_rect, Size a_fRenderSize, bool a_bPreview);

        /// <summary>
        /// Can return several y values for one x, one for each matching point.
        /// </summary>
        IList<double> getYs(double a_fX);

        void dataUpdated();

        IList<TGraphPoint> graphPoints { get; }
    }
}
