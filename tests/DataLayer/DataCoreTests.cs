using System.Linq;
using System.Windows;
using IXRIRIO.IGfWPF;
using Xunit;

namespace IXRIRIO.Tests.DataLayer
{
    public class DataCoreTests
    {
        private static TGraphPoint point(double a_x, double a_y, bool a_visible = true)
        {
            return new TGraphPoint { x = a_x, y = a_y, isVisible = a_visible };
        }

        [Fact]
        public void optimizingCoreDropsInnerPointsOfFlatRunsButNotInvisibleOnes()
        {
            // precision 0.01 is the tolerance within which points count as flat.
            COptimizingLoggingDataCore core = new COptimizingLoggingDataCore { isOptimizationEnabled = true, precision = 0.01 };
            double[] ys = { 1, 1, 1, 1, 2 };
            for (int x = 0; x < ys.Length; x++)
                core.graphPoints.Add(point(x, ys[x]));
            // In the run y = 1 at x 0..3, only its ends 0 and 3 stay; 1 and 2 are dropped.
            Assert.Equal(new double[] { 0, 3, 4 }, core.graphPoints.Select(p => p.x));

            core.graphPoints.Add(point(5, 2, false));
            core.graphPoints.Add(point(6, 2));
            core.graphPoints.Add(point(7, 2));
            // The invisible point at x 5 is kept and breaks the flat run, so 5, 6 and 7 all stay
            // although y is 2 throughout.
            Assert.Equal(new double[] { 0, 3, 4, 5, 6, 7 }, core.graphPoints.Select(p => p.x));
        }

        /// <summary>A step back of 1 probes the newest point and drops it when it is flat with the one before it.</summary>
        [Fact]
        public void optimizingStepBackOfOneDropsTheNewestPointOfAFlatRun()
        {
            COptimizingLoggingDataCore core = new COptimizingLoggingDataCore { isOptimizationEnabled = true };
            ((COptimizingLoggingList)core.graphPoints).optimizingStepBack = 1;
            core.graphPoints.Add(point(0, 5));
            core.graphPoints.Add(point(1, 5));
            core.graphPoints.Add(point(2, 7));
            Assert.Equal(new double[] { 0, 2 }, core.graphPoints.Select(p => p.x));
        }

        [Fact]
        public void simpleCoreInterpolatesEverySegmentAtX()
        {
            CSimpleDataCore core = new CSimpleDataCore();
            core.graphPoints = new[] { point(0, 0), point(2, 4), point(4, 0), point(6, 8, false), point(8, 0) }.ToList();
            // At x 1 only the segment 0..2 applies (y 2); at x 2 two segments meet and each gives
            // 4; segments touching the invisible point at x 6 give nothing, so x 7 is empty.
            Assert.Equal(new[] { 2.0 }, core.getYs(1));
            Assert.Equal(new[] { 4.0, 4.0 }, core.getYs(2));
            Assert.Empty(core.getYs(7));
        }

        [Fact]
        public void loggingCoreThinsDenseRunsToEndsAndExtremesAndInterpolates()
        {
            CLoggingDataCore core = new CLoggingDataCore();
            double[] ys = { 0, 5, -3, 1, 2, 7, 0, 0, 0, 9 };
            core.graphPoints = ys.Select((y, x) => point(x, y)).ToList();
            // 100 units over 50 pixels: runs closer than 4 units in X are thinned.
            var shown = core.getPointsForRegion(new Rect(0, 0, 100, 10), new Size(50, 10), false);
            // x 3 lies between the extremes -3 and 2, and x 7 lies inside the zero run 6..8; both
            // are dropped.
            Assert.Equal(new double[] { 0, 1, 2, 4, 5, 6, 8, 9 }, shown.Select(p => p.x));
            // x 4.5 is midway between (4, 2) and (5, 7): 2 + 0.5 × 5 = 4.5.
            Assert.Equal(new[] { 4.5 }, core.getYs(4.5));
        }
    }
}
