/*
 * Labels axis positions with a fixed list of strings: a value v shows item (int)(v / stepWidth),
 * ignoring the format argument. For example, a step of 0.5 and a value of 1.2 give 2.4, which
 * selects item 2. NaN, infinite, negative and past-the-end values give an empty label.
 */
using System;

namespace IXRIRIO.IGfWPF
{
    public class CFixedAxeCore : CAxeCore
    {
        public CFixedAxeCore( string[] a_strItems, double a_fStepWidth )
        {
            m_strItems = a_strItems;
            m_fStepWidth = a_fStepWidth;
            // The check runs after the fields are set, but a step width of zero or less still
            // throws, so no instance is ever created with a zero divisor.
            if( m_fStepWidth <= 0 )
                throw new ArgumentOutOfRangeException();
        }

        public string[] items { get { return m_strItems; } }
        public double stepWidth { get { return m_fStepWidth; } }

        public override string getNumberStringWithFormat( double a_fValue, string a_strFormat )
        {
            if( double.IsNaN( a_fValue ) )
                return "";
            if( double.IsInfinity( a_fValue ) )
                return "";
            if( a_fValue < 0 )
                return "";
            if( (int)( a_fValue / m_fStepWidth ) >= m_strItems.Length )
                return "";

            return m_strItems[(int)( a_fValue / m_fStepWidth )];
        }

        private string[] m_strItems;
        private double m_fStepWidth;
    }
}
