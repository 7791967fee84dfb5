/*
 * Bundles a chart graph with the parameter IDs, comm ID strings, conversion factors and
 * data-format settings that describe its X and Y values. The constructor copies any non-null ID
 * sequences into its own lists. It also records the graph's foreground colour and, for point-line
 * graphs, its dash and point style. applyDefaults later writes these saved values back and makes
 * the graph visible. The graph, lineGraph and barGraph properties all read and write the one
 * stored graph.
 */
using System.Collections.Generic;
using IXRIRIO.IGfWPF;
using System.Windows.Media;

namespace IXRIRIO.TrovisCommonSIF
{
    /// <summary>
    /// Class to store information of a graph.
    /// </summary>
    public class CGraphInfo
    {
        #region Public enumerations

        public enum DataType
        {
            BYTE = 0,
            INT16 = 1,
            INT32 = 2,
            WORD = 3,
            DWORD = 4,
            FLOAT32 = 5
        }

        public enum ByteOrder
        {
            Intel = 0,
            Motorola = 1
        }

        public enum XValuesType
        {
            COMM = 0,
            CONST = 1
        }
        #endregion

        public CGraphInfo(CGraph a_graph,
                        IEnumerable<int> a_nXParameterIDs, IEnumerable<int> a_nYParameterIDs,
                        double a_fConvertFactorX, double a_fConvertFactorY,
                        IEnumerable<string> a_strXCommIDs, IEnumerable<string> a_strYCommIDs)
        {
            m_graph = a_graph;
            if (a_nXParameterIDs != null) m_nXParameterIDs.AddRange(a_nXParameterIDs);
            if (a_nYParameterIDs != null) m_nYParameterIDs.AddRange(a_nYParameterIDs);
            m_fConvertFactorX = a_fConvertFactorX;
            m_fConvertFactorY = a_fConvertFactorY;
            if (a_strXCommIDs != null) m_nXCommIDs.AddRange(a_strXCommIDs);
            if (a_strYCommIDs != null) m_nYCommIDs.AddRange(a_strYCommIDs);
            // Throws InvalidCastException unless the graph's foreground is a SolidColorBrush, and
            // a null a_graph throws before this line.
            m_defaultColor = ((SolidColorBrush)m_graph.foreground).Color;
            if (m_graph is CPointLineGraph)
            {
                // The dash style is reached through a CLineGraph cast of the lineGraph view, while
                // the point style is read from the lineGraph view directly.
                m_DefaultDashStyle = ((CLineGraph)lineGraph).dashStyle;
                m_DefaultDrawPointStyle = lineGraph.drawPointStyle;
            }
        }

        private CGraph m_graph = null;

        Color m_defaultColor;
        TDashStyle m_DefaultDashStyle;
        TDrawPointStyles m_DefaultDrawPointStyle;

        public void applyDefaults()
        {
            m_graph.foreground = new SolidColorBrush(m_defaultColor);
            if (m_graph is CPointLineGraph)
            {
                ((CLineGraph)lineGraph).dashStyle = m_DefaultDashStyle;
                lineGraph.drawPointStyle = m_DefaultDrawPointStyle;
                // No separate point colour is saved, so the points are reset to the foreground
                // default colour.
                lineGraph.drawPointColor = m_defaultColor;
            }
            m_graph.Visibility = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// The 1.0 initial value is always replaced by the constructor argument.
        /// </summary>
        private double m_fConvertFactorX = 1.0;
        public double convertFactorX 
        {
            get { return m_fConvertFactorX; }
            set { m_fConvertFactorX = value; }
        }

        private double m_fConvertFactorY = 1.0;
        public double convertFactorY 
        {
            get { return m_fConvertFactorY; }
            set { m_fConvertFactorY = value; }
        }

        public CPointLineGraph lineGraph
        {
            get { return m_graph as CPointLineGraph; }
            // Assigning here replaces the shared graph, so barGraph then returns null. The saved
            // default colour and styles are not re-read, so applyDefaults pushes the old graph's
            // values onto the new one.
            set { m_graph = value; }
        }

        public CBarGraph barGraph
        {
            get { return m_graph as CBarGraph; }
            set { m_graph = value; }
        }

        public CGraph graph
        {
            get { return m_graph; }
            set { m_graph = value; }
        }

        /// <summary>
        /// The lists are handed out by reference, so callers can change the stored IDs in place.
        /// </summary>
        private List<int> m_nXParameterIDs = new List<int>();
        public IList<int> XParameterIDs { get { return m_nXParameterIDs; } }

        private List<int> m_nYParameterIDs = new List<int>();
        public IList<int> YParameterIDs { get { return m_nYParameterIDs; } }

        private List<string> m_nXCommIDs = new List<string>();
        public IList<string> XCommIDs { get { return m_nXCommIDs; } }

        private List<string> m_nYCommIDs = new List<string>();
        public IList<string> YCommIDs { get { return m_nYCommIDs; } }

        /// <summary>
        /// Until set, these auto-properties keep their enums' zero members (BYTE, Intel, COMM) and
        /// the numeric ones keep 0.
        /// </summary>
        public DataType dataTypeX { get; set; }

        public DataType dataTypeY { get; set; }

        public ByteOrder byteOrderX { get; set; }

        public ByteOrder byteOrderY { get; set; }

        public XValuesType xvaluesType { get; set; }

        public double xValuesOffset { get; set; }

        public double xValuesInc { get; set; }

        public int maxParametersPerReadX { get; set; }

        public int maxParametersPerReadY { get; set; }

        public int parameterCount { get; set; }
    }
}
