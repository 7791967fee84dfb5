/*
 * Combines multi-binding inputs with a logical AND: the result is true only when every value
 * converts to true through Convert.ToBoolean. The first false value ends the loop, an empty array
 * gives true and a null array gives false.
 */
using System;
using System.Windows.Data;

namespace IXRIRIO.View4.AutoTestAddOn.Converters
{
  internal class CMultiBoolToBoolConverter
    : IMultiValueConverter
  {
    #region Methods
    public object Convert(object[] a_values, Type a_targetType, object a_parameter, System.Globalization.CultureInfo a_culture)
    {
      if (a_values != null)
      {
        for (int i = 0; i < a_values.Length; i++)
        {
          if (!System.Convert.ToBoolean(a_values[i]))
          {
            return false;
          }
        }
        return true;
      }

      return false;
    }

    public object[] ConvertBack(object a_value, Type[] a_targetTypes, object a_parameter, System.Globalization.CultureInfo a_culture)
    {
      throw new NotSupportedException();
    }
    #endregion
  }
}
