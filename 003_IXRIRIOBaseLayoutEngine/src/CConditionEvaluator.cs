using System;
using System.Globalization;

namespace IXRIRIO.BaseLayoutEngine
{
    /// <summary>
    /// A layout entry's condition: an evaluator term over the link resolver's variables. An empty
    /// condition is true; a result is true when it is true, a number other than 0, or the text
    /// "true".
    /// </summary>
    public class CConditionEvaluator
    {
        private CValueEvaluator m_evaluator;

        public bool currentValue { get; private set; }

        public CConditionEvaluator(string a_strCondition, ILinkResolver a_linkResolver)
        {
            if (!string.IsNullOrWhiteSpace(a_strCondition))
                m_evaluator = new CValueEvaluator(a_strCondition, a_linkResolver, null);
            currentValue = true;
        }

        public void updateResult()
        {
            if (m_evaluator == null)
                return;
            m_evaluator.updateResult();
            currentValue = toBool(m_evaluator.currentValue);
        }

        /// <summary>Sets the result without evaluating (for a caller that overrides all conditions).</summary>
        public void setCurrentValue(bool a_bValue)
        {
            currentValue = a_bValue;
        }

        private static bool toBool(object a_value)
        {
            if (a_value is bool)
                return (bool)a_value;
            if (a_value is string)
                return string.Equals(((string)a_value).Trim(), "true", StringComparison.OrdinalIgnoreCase);
            if (a_value == null)
                return false;
            return Convert.ToDouble(a_value, CultureInfo.InvariantCulture) != 0.0;
        }
    }
}
