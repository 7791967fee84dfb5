using System;
using System.Collections.Generic;
using System.Globalization;

namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The model of one axis: its name and unit, the absolute range that can be scrolled, the
    /// current (zoomed) range that is shown, and how its values are turned into label text. Tick
    /// steps are a fraction (see getFractions) times a power of ten.
    /// </summary>
    public class CAxeCore
    {
        private static readonly double[] DECIMAL_FRACTIONS = new[] { 0.1, 0.2, 0.25, 0.5, 1.0 };

        private string m_strAxeName = "";
        private string m_strAxeUnit = "";
        private double m_fCurrentMin = 0;
        private double m_fCurrentRange = 1;
        private double m_fAbsoluteMin = 0;
        private double m_fAbsoluteRange = 1;
        private double m_fMinimumRange = 0;

        /// <summary>Raised whenever a name, unit or range changes, for the views of this axis.</summary>
        public event EventHandler axeChangedEvent;

        public CAxeCore()
        {
        }

        public CAxeCore(CAxeCore a_AxeCoreToClone)
        {
            m_strAxeName = a_AxeCoreToClone.m_strAxeName;
            m_strAxeUnit = a_AxeCoreToClone.m_strAxeUnit;
            m_fCurrentMin = a_AxeCoreToClone.m_fCurrentMin;
            m_fCurrentRange = a_AxeCoreToClone.m_fCurrentRange;
            m_fAbsoluteMin = a_AxeCoreToClone.m_fAbsoluteMin;
            m_fAbsoluteRange = a_AxeCoreToClone.m_fAbsoluteRange;
            m_fMinimumRange = a_AxeCoreToClone.m_fMinimumRange;
        }

        public string axeName
        {
            get { return m_strAxeName; }
            set { m_strAxeName = value; onChanged(); }
        }

        public string axeUnit
        {
            get { return m_strAxeUnit; }
            set { m_strAxeUnit = value; onChanged(); }
        }

        public double currentMin
        {
            get { return m_fCurrentMin; }
            set { m_fCurrentMin = value; onChanged(); }
        }

        /// <summary>The shown range; it is never smaller than minimumRange.</summary>
        public double currentRange
        {
            get { return m_fCurrentRange; }
            set { m_fCurrentRange = Math.Max(value, m_fMinimumRange); onChanged(); }
        }

        public double currentMax
        {
            get { return m_fCurrentMin + m_fCurrentRange; }
        }

        public double absoluteMin
        {
            get { return m_fAbsoluteMin; }
            set { m_fAbsoluteMin = value; onChanged(); }
        }

        public double absoluteRange
        {
            get { return m_fAbsoluteRange; }
            set { m_fAbsoluteRange = value; onChanged(); }
        }

        public double absoluteMax
        {
            get { return m_fAbsoluteMin + m_fAbsoluteRange; }
        }

        /// <summary>The smallest range the axis may be zoomed to.</summary>
        public double minimumRange
        {
            get { return m_fMinimumRange; }
            set
            {
                m_fMinimumRange = value;
                if (m_fCurrentRange < value)
                    m_fCurrentRange = value;
                onChanged();
            }
        }

        /// <summary>
        /// The resolution of the labels in the current range: a power of ten, a thousandth of the
        /// range or finer (range 100 gives 0.1).
        /// </summary>
        public double currentPrecition
        {
            get
            {
                if (!(m_fCurrentRange > 0) || double.IsInfinity(m_fCurrentRange))
                    return 1;
                return Math.Pow(10, Math.Floor(Math.Log10(m_fCurrentRange)) - 3);
            }
        }

        /// <summary>The fractions of a power of ten that tick steps may take.</summary>
        protected virtual IList<double> getFractions()
        {
            return DECIMAL_FRACTIONS;
        }

        /// <summary>Whether the fraction with this index is a good step at this power of ten.</summary>
        protected virtual bool isFractionRecommended(double a_fScale, int a_nFractionNr)
        {
            return true;
        }

        /// <summary>
        /// The tick values in the current range: the smallest recommended step (fraction times a
        /// power of ten) that gives at most a_nMaxTickCount steps across the range.
        /// </summary>
        public IList<double> getTickValues(int a_nMaxTickCount)
        {
            List<double> ticks = new List<double>();
            if (a_nMaxTickCount < 1 || !(m_fCurrentRange > 0) || double.IsInfinity(m_fCurrentRange))
                return ticks;
            double fStep = getTickStep(m_fCurrentRange / a_nMaxTickCount);
            for (double f = Math.Ceiling(m_fCurrentMin / fStep) * fStep; f <= currentMax; f += fStep)
                ticks.Add(f);
            return ticks;
        }

        private double getTickStep(double a_fMinStep)
        {
            IList<double> fractions = getFractions();
            double fBest = double.MaxValue;
            // The fractions need not be sorted: every recommended one is tried at the powers of
            // ten around the wanted step, and the smallest step that is large enough wins.
            double fScale = Math.Pow(10, Math.Floor(Math.Log10(a_fMinStep)));
            for (int nScale = 0; nScale < 8; nScale++, fScale *= 10)
            {
                for (int i = 0; i < fractions.Count; i++)
                {
                    double fStep = fractions[i] * fScale;
                    if (fStep >= a_fMinStep && fStep < fBest && isFractionRecommended(fScale, i))
                        fBest = fStep;
                }
            }
            return fBest == double.MaxValue ? a_fMinStep : fBest;
        }

        /// <summary>The label of a value in a .NET number format, e.g. "0.00".</summary>
        public virtual string getNumberStringWithFormat(double a_fValue, string a_strFormat)
        {
            return a_fValue.ToString(a_strFormat, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The label of a value in the fixed format, or, without one, with as many decimals as
        /// currentPrecition shows.
        /// </summary>
        public string getFixedFormatNumber(double a_fValue, string a_strFixedFormat)
        {
            if (string.IsNullOrEmpty(a_strFixedFormat))
            {
                int nDecimals = Math.Max(0, -(int)Math.Floor(Math.Log10(currentPrecition)));
                a_strFixedFormat = nDecimals == 0 ? "0" : "0." + new string('0', nDecimals);
            }
            return getNumberStringWithFormat(a_fValue, a_strFixedFormat);
        }

        private void onChanged()
        {
            EventHandler handler = axeChangedEvent;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
