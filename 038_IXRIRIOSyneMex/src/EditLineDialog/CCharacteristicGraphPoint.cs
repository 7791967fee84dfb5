using System.ComponentModel;
using IXRIRIO.IGfWPF;

namespace IXRIRIO.SyneMex.EditLineDialog
{
    /// <summary>A point of a characteristic curve; its texts are in the graph's fixed formats.</summary>
    public class CCharacteristicGraphPoint : INotifyPropertyChanged
    {
        private readonly CPointLineGraph m_graph;
        private double m_fX;
        private double m_fY;

        public CCharacteristicGraphPoint(double a_fX, double a_fY, CPointLineGraph a_graph)
        {
            m_fX = a_fX;
            m_fY = a_fY;
            m_graph = a_graph;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>A locked X (first or last point) cannot be edited.</summary>
        public bool isXLocked { get; set; }

        public bool isXEditable { get { return !isXLocked; } }

        public double x
        {
            get { return m_fX; }
            // Both changes are raised because xText is derived from x; a box bound to the text
            // would otherwise keep showing the old number.
            set { m_fX = value; changed("x"); changed("xText"); }
        }

        public double y
        {
            get { return m_fY; }
            set { m_fY = value; changed("y"); changed("yText"); }
        }

        public string xText
        {
            get { return m_graph.xAxeCore.getFixedFormatNumber(m_fX, m_graph.fixedXFormatString); }
            // A text that does not parse leaves x as it was. Raising xText again makes the bound
            // box show the formatted old value instead of the rejected text.
            set { double f; if (double.TryParse(value, out f)) x = f; else changed("xText"); }
        }

        public string yText
        {
            get { return m_graph.yAxeCore.getFixedFormatNumber(m_fY, m_graph.fixedYFormatString); }
            set { double f; if (double.TryParse(value, out f)) y = f; else changed("yText"); }
        }

        private void changed(string a_strName)
        {
            // The handler is copied to a local so that one removed between the test and the call
            // cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(a_strName));
        }
    }
}
