/*
 * Checks how graph data becomes exported files and value-table rows, and how axes pick ticks and
 * labels. A stub graph stands in for the WPF point-line graph. The graph helper fills it from flat
 * x,y pairs. The same graphs then go to CExporter, which writes CSV or XML, and to
 * CValueTableRows.merge, which joins their points into rows by X. The axis test calls each axis
 * core directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRIRIO.IGfWPF;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace IXRIRIO.Tests.TrendViewer
{
    public class GraphExportTests
    {
        /// <summary>The points and axes a point-line graph hands to the exporter (the graph itself is WPF).</summary>
        private class CGraphData : IValueTableGraph
        {
            /// <summary>
            /// getPoint and pointCount read this list live, so points added after the first merge
            /// show up in the next one.
            /// </summary>
            public List<TGraphPoint> points = new List<TGraphPoint>();
            public int pointCount { get { return points.Count; } }
            public IValueTablePoint getPoint(int a_nIndex) { return points[a_nIndex]; }
            /// <summary>
            /// The expected strings follow these formats: one decimal for X ("2.5") and two for Y
            /// ("20,50", "3.00").
            /// </summary>
            public string fixedXFormatString { get { return "0.0"; } }
            public string fixedYFormatString { get { return "0.00"; } }
            public bool IsVisible { get { return true; } }
            public CAxeCore xAxeCore { get; set; }
            public CAxeCore yAxeCore { get; set; }
            public string graphName { get; set; }
            public string graphShortName { get; set; }
        }

        /// <summary>
        /// a_xy holds x,y pairs in turn, so an odd length runs past the end. Each graph gets its
        /// own Y axis carrying the unit, and its name is used as both the long and the short name.
        /// </summary>
        private static CGraphData graph(CAxeCore a_xAxe, string a_strName, string a_strUnit, params double[] a_xy)
        {
            CGraphData g = new CGraphData { xAxeCore = a_xAxe, graphName = a_strName, graphShortName = a_strName,
                yAxeCore = new CAxeCore { axeUnit = a_strUnit } };
            for (int i = 0; i < a_xy.Length; i += 2)
                g.points.Add(new TGraphPoint { x = a_xy[i], y = a_xy[i + 1], isVisible = !double.IsNaN(a_xy[i + 1]) });
            return g;
        }

        [Fact]
        public void exportWritesCsvPerGraphColumnsAndOneTableXmlFromMergedRows()
        {
            CTimeAxeCore xAxe = new CTimeAxeCore { axeName = "t", axeUnit = "s" };
            List<IValueTableGraph> graphs = new List<IValueTableGraph> {
                graph(xAxe, "T", "°C", 0, 20.5, 90061.5, double.NaN), graph(xAxe, "T", "%", 1, 3) };
            string file = Path.GetTempFileName();
            try
            {
                // CSV with a comma as decimal mark moves to semicolons; the time is formatted.
                CExportOptions options = new CExportOptions { fileFormat = TExportFileFormat.CSV_COMMA, hasTimeXAxe = true,
                    timeAxeFormat = TExportTimeAxeFormat.FORMATTED, invisiblePoints = TExportInvisiblePoints.DASHES_Y_VALUE };
                options.decimalSeparator = TExportDecimalSeparator.COMMA;
                new CExporter().export(graphs, file, options, null, "run;1");
                // The title comes first, then an X and a Y column per graph. The second graph has
                // only one point, so its cells in the second data row stay empty.
                Assert.Equal(new[] { "run;1", "t_T[s];T[°C];_t_T[s];T[%]", "00:00:00,0;20,50;00:00:01,0;3,00", "1,01:01:01,5;---;;" },
                    File.ReadAllLines(file));

                // One XML table with one X column: NaN leaves a cell empty, a row without any Y is dropped.
                options = new CExportOptions { fileFormat = TExportFileFormat.XML_ONE_TABLE, XColumns = TExportXColumns.ONE_X_COLUMN, hasTimeXAxe = true };
                // In each row the second entry is X and the later ones are each graph's Y. As the
                // merge test shows, NaN means the graph has no point there and PositiveInfinity
                // means its point is invisible.
                List<CDoubleArray> rows = new List<CDoubleArray> {
                    new CDoubleArray { da = new[] { 0, 0, 20.5, double.NaN } },
                    new CDoubleArray { da = new[] { 0, 1, double.NaN, double.PositiveInfinity } },
                    new CDoubleArray { da = new[] { 0, 2.5, double.NaN, 3 } } };
                new CExporter().export(graphs, file, options, rows, "run");
                CTurboDataSet ds = new CTurboDataSet();
                ds.readXml(file);
                CTurboDataTable table = ds.getTable("run");
                Assert.Equal(new[] { "t[s]", "T[°C]", "T[%]" }, Enumerable.Range(0, table.columnCount).Select(table.getColumnName));
                // Of the three rows, the one at X 1 holds only NaN and Infinity, so no Y is left
                // and it is dropped; that leaves two rows.
                Assert.Equal(2, table.rowCount);
                Assert.Equal(new[] { "2.5", "", "3.00" }, table.getRow(1));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void valueTableRowsFollowThePointsAddedToTheGraphs()
        {
            CAxeCore xAxe = new CAxeCore();
            CGraphData a = graph(xAxe, "A", "", 0, 1, 1, 2);
            CGraphData b = graph(xAxe, "B", "", 1, 5);
            List<IValueTableGraph> graphs = new List<IValueTableGraph> { a, b };
            // a has points at X 0 and 1 and b at X 1, so the shared X 1 makes one row and there
            // are two rows, not three.
            Assert.Equal(2, CValueTableRows.merge(graphs).Count);

            // a trend records on: the rows are rebuilt from the same graphs
            a.points.Add(new TGraphPoint { x = 2, y = 3, isVisible = true });
            b.points.Add(new TGraphPoint { x = 2, y = 4, isVisible = false });
            IList<CDoubleArray> rows = CValueTableRows.merge(graphs);
            // At X 0 only a has a point, so b's cell is NaN.
            Assert.Equal(new[] { 0, 0, 1, double.NaN }, rows[0].da);
            Assert.Equal(new[] { 1, 1, 2, 5.0 }, rows[1].da);
            // b's point at X 2 was added invisible, so merge puts PositiveInfinity in its cell
            // rather than NaN.
            Assert.Equal(new[] { 2, 2, 3, double.PositiveInfinity }, rows[2].da);
        }

        [Fact]
        public void axesPickRecommendedTickStepsAndLabelTimeAndTextValues()
        {
            // An hour on a time axis: ticks every 6 minutes, not at a decimal 500 s.
            CTimeAxeCore time = new CTimeAxeCore { currentMin = 0, currentRange = 3600 };
            // For a 3600 s range with about 10 ticks, the step is 360 s, which gives 11 values
            // from 0 to 3600.
            Assert.Equal(Enumerable.Range(0, 11).Select(i => i * 360.0), time.getTickValues(10));
            Assert.Equal("00:06:00", time.getNumberStringWithFormat(360, "0"));
            CAxeCore plain = new CAxeCore { currentMin = -5, currentRange = 100 };
            // The view runs from -5 to 95. With a step of 25, only the multiples 0, 25, 50 and 75
            // fall inside it.
            Assert.Equal(new[] { 0.0, 25, 50, 75 }, plain.getTickValues(4));
            // The replace makes the assert hold under cultures that use a comma as decimal mark.
            Assert.Equal("12.3", plain.getFixedFormatNumber(12.34, null).Replace(',', '.'));
            CFixedAxeCore fixedAxe = new CFixedAxeCore(new[] { "off", "on" }, 0.5);
            // Values from 0.5 up to below 1 show "on", values below 0.5 show "off", and 1.0 has no
            // label and shows as empty.
            Assert.Equal(new[] { "off", "on", "" }, new[] { 0.4, 0.5, 1.0 }.Select(v => fixedAxe.getNumberStringWithFormat(v, null)));
        }
    }
}
