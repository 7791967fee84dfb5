/*
 * Reduces a long, x-sorted list of points to what can be seen at the current zoom. updateData
 * builds m_currentDistPointIndexes, an index list kept in ascending order. Any run of points
 * packed closer than a distance is cut down to its first, lowest, highest and last points; every
 * other point is kept. getPointsForRegion rebuilds that list when the zoom distance or the data
 * changes, and returnVisibleRegion binary-searches it by x to pick the points of the visible
 * range. getYs interpolates on the same reduced list.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// CLoggingDataCore is responsible for the optimization of logging graphs.
    /// </summary>
    public class CLoggingDataCore : CSimpleDataCore
    {
        /// <summary>
        /// Above this count, preview calls may reuse the current reduction instead of rebuilding
        /// it.
        /// </summary>
        private const int MAX_POINTS_WITHOUT_PREVIEW = 1000;

        /// <summary>
        /// The point count seen at the last call; a change in it means points were appended, which
        /// marks the data as updated.
        /// </summary>
        private int m_nCurrentPointCount;

        public override IEnumerable<TGraphPoint> getPointsForRegion( Rect a_rect, Size a_fRenderSize, bool a_bPreview )
        {
            if (m_nCurrentPointCount != graphPoints.Count)
                dataUpdated();
            m_nCurrentPointCount = graphPoints.Count;

            // The distance is two pixel widths in data units. For example, a view 100 units wide
            // drawn 500 pixels wide gives 100 / 500 * 2 = 0.4.
            double fDist = a_rect.Width / a_fRenderSize.Width * 2;
            if ( graphPoints.Count > MAX_POINTS_WITHOUT_PREVIEW )
            {
                // While zooming in on a large set during a preview, the coarser existing reduction
                // is shown rather than paying for a rebuild.
                if (a_bPreview && fDist < m_currentDist && !m_bDataUpdated)
                    return returnVisibleRegion(a_rect.Left, a_rect.Right);
            }

            // m_currentDist starts as NaN, and NaN never compares equal, so the first call always
            // builds the list.
            if (fDist != m_currentDist || m_bDataUpdated)
                updateData(fDist);
            return returnVisibleRegion(a_rect.Left, a_rect.Right);
        }

        private void updateData( double a_fDist )
        {
            m_bDataUpdated = false;
            m_currentDist = a_fDist;
            m_currentDistPointIndexes = new List<int>(graphPoints.Count);

            int minIndex = 0;
            int maxIndex = 0;
            // -1 means no dense run is open; otherwise this holds the index of the run's first
            // point.
            int currStart = -1;

            for (int index = 0; index < graphPoints.Count; index++)
            {
                if (currStart >= 0)
                {
                    // A run closes at the last point, at the first point farther than the distance
                    // from the run's start, or at a hidden point. The closing point itself is not
                    // in the run and is considered afresh below.
                    if (index == graphPoints.Count - 1 || graphPoints[index].x - graphPoints[currStart].x > a_fDist || !(graphPoints[index].isVisible))
                    {
                        int indexEnd = index - 1;

                        m_currentDistPointIndexes.Add(currStart);
                        // The two extremes are written in index order so that the list stays
                        // sorted by x for the binary search. After the swap, the names no longer
                        // say which one is the minimum.
                        if (minIndex > maxIndex)
                        {
                            int fTemp = minIndex;
                            minIndex = maxIndex;
                            maxIndex = fTemp;
                        }
                        // The extremes are skipped when they coincide with the run's ends, so that
                        // no index is listed twice.
                        if (minIndex != indexEnd && minIndex != currStart)
                            m_currentDistPointIndexes.Add(minIndex);
                        if (maxIndex != indexEnd && maxIndex != currStart && maxIndex != minIndex)
                            m_currentDistPointIndexes.Add(maxIndex);

                        m_currentDistPointIndexes.Add(indexEnd);

                        currStart = -1;
                    }
                    else if(graphPoints[index].isVisible)
                    {
                        if (graphPoints[index].y < graphPoints[minIndex].y)
                            minIndex = index;
                        if (graphPoints[index].y > graphPoints[maxIndex].y)
                            maxIndex = index;
                    }
                }
                if (currStart == -1)
                {
                    // A run starts only when the fourth point ahead already lies within the
                    // distance. The bound keeps index + 3 inside the list, and a hidden point
                    // never starts a run.
                    bool startOfSameness = index < graphPoints.Count - 4 && graphPoints[index + 3].x - graphPoints[index].x < a_fDist;
                    if (startOfSameness && !(graphPoints[index].isVisible))
                        startOfSameness = false;
                    if (startOfSameness)
                    {
                        currStart = index;
                        minIndex = index;
                        maxIndex = index;
                    }
                    else
                    {
                        // A hidden interior point is kept when a neighbour is visible, so the
                        // drawn line breaks at the gap. A hidden point with hidden points on both
                        // sides adds nothing.
                        if (index != 0 && index != graphPoints.Count - 1 && !(graphPoints[index].isVisible))
                        {
                            if (!(graphPoints[index - 1].isVisible) && !(graphPoints[index + 1].isVisible))
                                continue;
                            m_currentDistPointIndexes.Add(index);
                            continue;
                        }
                            
                        // Points outside runs are kept one-to-one. These include the first point
                        // and the last point whenever they do not start a run.
                        m_currentDistPointIndexes.Add(index);
                    }
                }
            }
        }

        /// <summary>
        /// Interpolates between the first two points that the range search returns for x, giving a
        /// single value. For example, (0,0) and (2,4) at x = 1 give slope 2 and y = 2. The value is
        /// NaN if either point is hidden, if their x values coincide, or if x lies outside their
        /// span.
        /// </summary>
        public override IList<double> getYs(double a_fX)
        {
            if (m_bDataUpdated)
                updateData(m_currentDist);
            double y = double.NaN;    

            var graphPointEnumerator = returnVisibleRegion(a_fX, a_fX).GetEnumerator();
            graphPointEnumerator.MoveNext();
            TGraphPoint point1 = graphPointEnumerator.Current;
            graphPointEnumerator.MoveNext();
            TGraphPoint point2 = graphPointEnumerator.Current;
            if (point1.isVisible && point2.isVisible)
            {
                double x1 = point1.x;
                double x2 = point2.x;
                double y1 = point1.y;
                double y2 = point2.y;
                if (x2 < x1)
                {
                    double fTemp = x1;
                    x1 = x2;
                    x2 = fTemp;
                    fTemp = y1;
                    y1 = y2;
                    y2 = fTemp;
                }
                if (!(Math.Abs(x1 - x2) < 0.00000000001) && x1 <= a_fX && x2 >= a_fX)
                {
                    double fM = (y2 - y1) / (x2 - x1);
                    double yVal = y1 + fM * (a_fX - x1);
                    y = yVal;
                }
            }
            return new double[] {  y };
        }

        private IEnumerable<TGraphPoint> returnRegion( int a_nStartIndex, int a_nEndIndex )
        {
            // The range is inclusive of both ends. An empty index list yields nothing, even for
            // range (0, 0).
            if (m_currentDistPointIndexes.Count != 0)
            {
                for (int i = a_nStartIndex; i <= a_nEndIndex; i++)
                {
                    yield return graphPoints[m_currentDistPointIndexes[i]];
                }
            }
        }

        private IEnumerable<TGraphPoint> returnVisibleRegion( double a_fMinX, double a_fMaxX )
        {
            if (m_currentDistPointIndexes.Count == 0)
                return returnRegion(0, 0);
            int minIndex = 0;
            int maxIndex = m_currentDistPointIndexes.Count - 1;

            // Narrows down to the last listed point whose x is at or below a_fMinX. This keeps one
            // point left of the view, so the segment entering the view is drawn.
            int bottom = 0;
            int top = m_currentDistPointIndexes.Count - 1;
            while (top - bottom > 1)
            {
                int mid = bottom + (top - bottom) / 2;
                TGraphPoint point = graphPoints[m_currentDistPointIndexes[mid]];
                double x = point.x;
                switch (x.CompareTo(a_fMinX))
                {
                    case 1: // point is greater than value/element
                        top = mid - 1;
                        break;
                    case 0: // point equals value/element
                        bottom = mid;
                        top = mid;
                        break;
                    case -1: // point is smaller than value/element 
                        bottom = mid;
                        break;
                }
            }
            minIndex = bottom;
            TGraphPoint tempGraphPoint = graphPoints[m_currentDistPointIndexes[top]];
            if (tempGraphPoint.x < a_fMinX)
                minIndex = top;
            if (minIndex < 0)
                minIndex = 0;

            //maxIndex
            bottom = 0;
            top = m_currentDistPointIndexes.Count - 1;
            while (top - bottom > 1)
            {
                int mid = bottom + (top - bottom) / 2;
                TGraphPoint point = graphPoints[m_currentDistPointIndexes[mid]];
                double x = point.x;
                switch (x.CompareTo(a_fMaxX))
                {
                    case 1: // point is greater than value/element
                        top = mid;
                        break;
                    case 0: // point equals value/element
                        bottom = mid;
                        top = mid;
                        break;
                    case -1: // point is smaller than value/element 
                        bottom = mid + 1;
                        break;
                }
            }
            maxIndex = top;
            TGraphPoint tempGraphPoint2 = graphPoints[m_currentDistPointIndexes[bottom]];
            if (tempGraphPoint2.x > a_fMaxX)
                maxIndex = bottom;
            if (maxIndex >= m_currentDistPointIndexes.Count)
                maxIndex = m_currentDistPointIndexes.Count - 1;

            return returnRegion(minIndex, maxIndex);
        }

        private List<int> m_currentDistPointIndexes = new List<int>();
        private double m_currentDist = double.NaN;

    }
}
