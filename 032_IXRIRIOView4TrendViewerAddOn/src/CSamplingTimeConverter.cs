using System;
using System.Windows.Data;
using System.Globalization;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>
    /// Sampling time converter class.
    /// </summary>
    public class CSamplingTimeConverter : IValueConverter
    {
        /// <summary>
        /// Converts sampling time to value, which can be used in ListBox.
        /// </summary>
        /// <param name="value">Sampling time value.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Value to use in ListBox.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed TTrendViewerSamplingTimes; null or another type throws
            // here instead of falling to the default branch.
            switch ((TTrendViewerSamplingTimes)value)
            {
                // The indices 0 to 5 must match ConvertBack and the order of the list entries, or
                // the selection maps to the wrong interval.
                case TTrendViewerSamplingTimes.MAX:
                    return 0.0;
                case TTrendViewerSamplingTimes.EVERY_5_SEC:
                    return 1.0;
                case TTrendViewerSamplingTimes.EVERY_10_SEC:
                    return 2.0;
                case TTrendViewerSamplingTimes.EVERY_30_SEC:
                    return 3.0;
                case TTrendViewerSamplingTimes.EVERY_1_MIN:
                    return 4.0;
                case TTrendViewerSamplingTimes.EVERY_5_MIN:
                    return 5.0;
                default:
                    return Binding.DoNothing;
            }
        }

        /// <summary>
        /// Converts value from ListBox to sampling time value.
        /// </summary>
        /// <param name="value">Value from ListBox.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Sampling time value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double. The cast truncates toward zero, so 2.7 gives 2
            // (EVERY_10_SEC) and -0.5 gives 0 (MAX).
            switch ((int)(double)value)
            {
                case 0:
                    return TTrendViewerSamplingTimes.MAX;
                case 1:
                    return TTrendViewerSamplingTimes.EVERY_5_SEC;
                case 2:
                    return TTrendViewerSamplingTimes.EVERY_10_SEC;
                case 3:
                    return TTrendViewerSamplingTimes.EVERY_30_SEC;
                case 4:
                    return TTrendViewerSamplingTimes.EVERY_1_MIN;
                case 5:
                    return TTrendViewerSamplingTimes.EVERY_5_MIN;
                // Indices outside 0 to 5 leave the source unchanged.
                default:
                    return Binding.DoNothing;
            }
        }
    }
}
