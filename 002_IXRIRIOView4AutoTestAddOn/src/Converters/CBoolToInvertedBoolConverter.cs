/*
 * Negates a bool for one-way bindings. Any input that is not a bool, null included, gives false
 * rather than an exception, and ConvertBack always throws NotImplementedException.
 */
using System;
using System.Windows.Data;

namespace IXRIRIO.View4.AutoTestAddOn.Converters
{
  public class CBoolToInvertedBoolConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is Boolean)
      {
        return !((Boolean)value);
      }

      return false;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException("ConvertBack() of CBoolToInvertedBoolConverter is not implemented");
    }
  }
}
