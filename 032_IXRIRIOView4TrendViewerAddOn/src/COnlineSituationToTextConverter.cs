using System.Windows.Data;
using System;
using System.Globalization;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.View4.TrendViewerAddOn
{
    /// <summary>
    /// Converter for getting strings for information about online situation of trend viewer.
    /// </summary>
    public class COnlineSituationToTextConverter : IMultiValueConverter
    {   /// <summary>
        /// Converts values to string.
        /// </summary>
        /// <param name="values">Values to convert.</param>
        /// <param name="targetType">Binding target property type.</param>
        /// <param name="parameter">Converter parameter.</param>
        /// <param name="culture">Culture, which should be used.</param>
        /// <returns>String for online situation of trend viewer.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {   if (values.Length != 3)
                return Binding.DoNothing;

            // Before their sources resolve, the bound values can be DependencyProperty.UnsetValue
            // or of another type, so each type is checked and Binding.DoNothing leaves the target
            // text unchanged.
            if (!(values[0] is TTrendViewOnlineModeType))
                return Binding.DoNothing;

            if (!(values[1] is TTrendViewerSamplingTimes))
                return Binding.DoNothing;

            if (!(values[2] is CWPFLanguageResourceManager))
                return Binding.DoNothing;

            // The binding must supply the values in this order: online mode, sampling time,
            // resource manager.
            TTrendViewOnlineModeType onlineType = (TTrendViewOnlineModeType)values[0];
            TTrendViewerSamplingTimes readSamplingTimesType = (TTrendViewerSamplingTimes)values[1];
            CWPFLanguageResourceManager rm = (CWPFLanguageResourceManager)values[2];
            string strText = "";

            // When online with the main application the sampling time is ignored; otherwise the
            // text reads as individual online, then sampling time, then the interval string.
            if (onlineType == TTrendViewOnlineModeType.ONLINE_WITH_MAINAPP)
                strText = rm.getString("strOnlineWithMainApp");
            else
            {   strText = rm.getString("strIndividualOnline") + ", " + rm.getString("strSamplingTime") + ": ";
                switch (readSamplingTimesType)
                {   case TTrendViewerSamplingTimes.MAX:
                        strText += rm.getString("strMax");
                        break;
                    case TTrendViewerSamplingTimes.EVERY_5_SEC:
                        strText += rm.getString("str5Sec");
                        break;
                    case TTrendViewerSamplingTimes.EVERY_10_SEC:
                        strText += rm.getString("str10Sec");
                        break;
                    case TTrendViewerSamplingTimes.EVERY_30_SEC:
                        strText += rm.getString("str30Sec");
                        break;
                    case TTrendViewerSamplingTimes.EVERY_1_MIN:
                        strText += rm.getString("str1Min");
                        break;
                    case TTrendViewerSamplingTimes.EVERY_5_MIN:
                        strText += rm.getString("str5Min");
                        break;
                    // A sampling value not listed here returns Binding.DoNothing instead of text
                    // ending in "Sampling time: ", so the previous text stays.
                    default:
                        return Binding.DoNothing;
                }
            }

            return strText;
        }

        /// <summary>
        /// Converts values back. Not supported.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="targetTypes">Binding target property types.</param>
        /// <param name="parameter">Converter parameter.</param>
        /// <param name="culture">Culture, which should be used.</param>
        /// <returns>Bound values in source.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {   throw new System.NotSupportedException();
        }
    }
}
