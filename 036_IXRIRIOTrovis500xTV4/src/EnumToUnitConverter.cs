/*
 * One-way WPF binding converter that turns an EMediumUnit into its unit label by casting it to int
 * and indexing UNITS; other values pass through unchanged. ConvertBack throws
 * NotSupportedException, so it suits only one-way bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using IXRIRIO.Trovis5007_TV4.Enumerations;

namespace IXRIRIO.Trovis500x_TV4
{
  public class EnumToUnitConverter : System.Windows.Data.IValueConverter
  {
    public object Convert(object a_value, Type a_targetType, object a_parameter,
             System.Globalization.CultureInfo a_culture)
    {
      if (a_value is EMediumUnit)
      {
        EMediumUnit unit = (EMediumUnit)a_value;
        // An enum value whose integer falls outside the six entries of UNITS throws
        // IndexOutOfRangeException.
        return CTrovis500xConstants.UNITS[(int)unit];
      }
      return a_value;
    }

    //-------------------------------------------------------------------------

    public object ConvertBack(object a_value, Type a_targetType, object a_parameter, 
                              System.Globalization.CultureInfo a_culture)
    {
      throw new NotSupportedException();
    }
  }
}
