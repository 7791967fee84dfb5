/*
 * Logging data core whose point list is a COptimizingLoggingList, created in the constructor. The
 * precision and isOptimizationEnabled properties simply pass through to that list. Replacing
 * graphPoints with any other list type makes both properties throw InvalidCastException.
 */
namespace IXRIRIO.IGfWPF
{
    public class COptimizingLoggingDataCore : CLoggingDataCore
    {
        public COptimizingLoggingDataCore()
        {
            graphPoints = new COptimizingLoggingList();
        }

        public double precision
        {
            get
            {
                return ((COptimizingLoggingList)graphPoints).precision;
            }
            set
            {
                ((COptimizingLoggingList)graphPoints).precision = value;
            }
        }

        public bool isOptimizationEnabled
        {
            get
            {
                return ((COptimizingLoggingList)graphPoints).isOptimizationEnabled;
            }
            set
            {
                ((COptimizingLoggingList)graphPoints).isOptimizationEnabled = value;
            }
        }
    }
}
