using System.Collections.Generic;
using System.Linq;
using System;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// time axe core provides special time label strings like days.hours:minutes:seconds.milliseconds 
    /// </summary>
    public class CTimeAxeCore : CAxeCore
    {
        /// <summary>
        /// Tick values are in seconds scaled by the fraction, so for example 0.36 becomes 6 minutes
        /// when the scale is 1000.
        /// </summary>
        private static readonly double[] TIME_FRACTIONS = new[] {
            0.1,
            0.108,//1.8 min - only possible in seconds display
            0.15,//2.5min - only possible in seconds display
            0.18,//3 min - only possible in seconds display
            0.2,
            0.216,//3.6 min - only possible in seconds display
            0.3,
            0.36,//6min
            0.432,
            0.5,
            0.6,
            0.864,
            0.72,
            1.0
            };
        
        /// <summary>
        /// These index arrays point into TIME_FRACTIONS, so reordering or inserting a fraction
        /// changes which ticks are recommended.
        /// </summary>
        private static readonly int[] DAYS_INDEXES = new[] { 5, 8, 11 };
        private static readonly int[] HOURES_INDEXES = new[] { 3, 7, 12 };
        private static readonly int[] MINUTES_INDEXES = new[] { 2, 6, 10 };
        private static readonly int[] SECONDS_INDEXES = new[] { 0, 4, 9, 13 };
        public     CTimeAxeCore()
            : base()
        {
        }

        public CTimeAxeCore(CAxeCore a_AxeCoreToClone)
            :base(a_AxeCoreToClone)
        {
        }
        /// <summary>
        ///exports all available fractions
        /// </summary>
        /// <returns></returns>
        protected override IList<double> getFractions()
        {
            return TIME_FRACTIONS;
        }

        /// <summary>
        /// Returns true if an exact measure block is available for a_fScale scale.
        /// </summary>
        /// <param name="a_fScale"></param>
        /// <param name="a_nFractioNr"></param>
        /// <returns></returns>
        protected override bool isFractionRecommended(double a_fScale, int a_nFractioNr)
        {
            //when changing fractions, do not forget to change the indexes of SECONDS, MINUTES, HOURES and DAYS
            int[] RECOMMENDED_INDEX_NUMBERS = SECONDS_INDEXES;
            // The checks run from the smallest threshold upward, so the last threshold exceeded
            // wins; for example a scale of 700 selects the hour indexes.
            if (a_fScale > 10.0)
            {
                RECOMMENDED_INDEX_NUMBERS = MINUTES_INDEXES;
            }
            if (a_fScale > 600)
            {//more then 10 minutes
                RECOMMENDED_INDEX_NUMBERS = HOURES_INDEXES;
            }
            if (a_fScale > 8640)
            {
                RECOMMENDED_INDEX_NUMBERS = DAYS_INDEXES;
            }
            return RECOMMENDED_INDEX_NUMBERS.Contains(a_nFractioNr);
        }

        public override string getNumberStringWithFormat(double a_fValue, string a_strFormat)
        {
            // TimeSpan ticks are 100 ns, so seconds are multiplied by 10^7; 90061.5 becomes
            // "1.01:01:01" plus the fractional digits.
            long lValue = (long)(a_fValue*10000000);
            TimeSpan span = new TimeSpan(lValue);
            string s = "";
            // The day part is shown only when at least one whole day is reached; negative values
            // never show a day part.
            if ((int)(span.Days) > 0)
            s = span.Days + ".";
            s = s + (span.Hours).ToString("00") + ":" + (span.Minutes).ToString("00") + ":" + (span.Seconds).ToString("00");
            // Digits after the first '.' in the format set the precision; a format such as "0.000"
            // gives three millisecond digits, and a '.' at index 0 adds none.
            if (a_strFormat.IndexOf('.') > 0)
            {
                int nMilliCount = a_strFormat.Length - a_strFormat.IndexOf('.') - 1;
                if (nMilliCount == 1)
                    s = s + "." + (span.Milliseconds / 100).ToString("0");
                else if (nMilliCount == 2)
                    s = s + "." + (span.Milliseconds / 10).ToString("00");
                else
                    s = s + "." + span.Milliseconds.ToString("000");
            }
            return s;
        }
    }
}
