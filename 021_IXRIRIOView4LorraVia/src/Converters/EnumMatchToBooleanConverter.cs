/*
 * Maps an enum value to true when its name matches the converter parameter, ignoring case. In the
 * other direction, true becomes the enum member named by the parameter, and false leaves the
 * source untouched through Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace IXRIRIO.View4.LorraVia.Converters
{
    public class EnumMatchToBooleanConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value == null || a_parameter == null)
            {
                return false;
            }

            string checkValue = a_value.ToString();
            string targetValue = a_parameter.ToString();

            // The comparison is done on the string forms: value Red with parameter "red" gives
            // true, but the parameter "1" does not match the name Red.
            return checkValue.Equals(targetValue, StringComparison.InvariantCultureIgnoreCase);
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value == null || a_parameter == null)
            {
                return null;
            }

            bool useValue = (bool)a_value;
            string targetValue = a_parameter.ToString();

            // Enum.Parse throws if the parameter names no member of the target enum type.
            return useValue ? Enum.Parse(a_targetType, targetValue) : Binding.DoNothing;
        }
    }
}
