/*
 * Stores a graph's points in a plain list and serves them without reduction: every region request
 * returns the whole list. getYs interpolates linearly on every segment whose two endpoints are
 * visible and whose x span contains x, so a curve that crosses x several times gives several
 * values. dataUpdated only sets m_bDataUpdated, which subclasses read to rebuild their derived
 * data.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace IXRIRIO.IGfWPF
{
    public class CSimpleDataCore : IDataCore
    {
        public CSimpleDataCore()
        {
            graphPoints = new List<TGraphPoint>();
        }

        public virtual IEnumerable<TGraphPoint> getPointsForRegion( Rect a_rect, Size a_fRenderSize, bool a_bPreview )
        {
            return graphPoints;
        }

        public virtual IList<double> getYs( double a_fX )
        {
            List<double> ys = new List<double>();
            for( int iIndex = 0; iIndex < graphPoints.Count - 1; iIndex++ )
            {
                if( !graphPoints[iIndex].isVisible )
                    continue;
                if( !graphPoints[iIndex + 1].isVisible )
                    continue;
                double x1 = graphPoints[iIndex].x;
                double x2 = graphPoints[iIndex + 1].x;
                double y1 = graphPoints[iIndex].y;
                double y2 = graphPoints[iIndex + 1].y;
                if( x2 < x1 )
                {
                    double fTemp = x1;
                    x1 = x2;
                    x2 = fTemp;
                    fTemp = y1;
                    y1 = y2;
                    y2 = fTemp;
                }
                // Vertical segments are skipped, which avoids dividing by a near-zero x
                // difference.
                if( Math.Abs( x1 - x2 ) < 0.00000000001 )
                    continue;
                // Both ends are inclusive, so an x that falls exactly on a point shared by two
                // segments is reported once from each. For example, (0,0) to (2,4) at x = 1 gives
                // 2.
                if( x1 > a_fX || x2 < a_fX )
                    continue;

                double fM = ( y2 - y1 ) / ( x2 - x1 );
                double fY = y1 + fM * ( a_fX - x1 );
                ys.Add( fY );
            }
            return ys;
        }

        public void dataUpdated()
        {
            m_bDataUpdated = true;
        }

        /// <summary>
        /// Subclasses may replace this list with their own list type.
        /// </summary>
        public IList<TGraphPoint> graphPoints { get; set; }

        protected bool m_bDataUpdated;
    }
}
