namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// Data structure, which consists of a negativScroll and positive scroll value
    /// </summary>
    internal struct TScrollExtend
    {

        private double m_fNegativScroll;
        private double m_fPositivScroll;

        public double negativScroll { get { return m_fNegativScroll; } set { m_fNegativScroll = value; } }

        public double positivScroll { get { return m_fPositivScroll; } set { m_fPositivScroll = value; } }

        public bool isScrollable
        {
            get 
            {
                // Scrolling is possible when either extent is at least 1e-11; smaller values,
                // including negative ones, count as zero.
                return !(m_fNegativScroll < 0.00000000001) || !(m_fPositivScroll < 0.00000000001);
            }
        }
    }
}
