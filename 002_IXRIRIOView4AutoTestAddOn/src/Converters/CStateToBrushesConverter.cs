/*
 * Maps a test status to a brush: NoState gives Azure, Success gives GreenYellow and Fail gives
 * Crimson, and any other status value gives null. The input is cast straight to
 * CFunctionTestXML.MyTestStatus, so the binding must supply that enum. The conversion only works
 * one way, and ConvertBack throws NotSupportedException.
 */
using IXRIRIO.View4.AutoTestAddOn.Funktionstest;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace IXRIRIO.View4.AutoTestAddOn.Converters
{
  internal class CStateToBrushesConverter : IValueConverter
  {
    public object Convert(object a_value, Type a_targetType, object a_param, System.Globalization.CultureInfo a_culture)
    {

      switch ((CFunctionTestXML.MyTestStatus)a_value)
      {
        case CFunctionTestXML.MyTestStatus.NoState:
          return Brushes.Azure;

        case CFunctionTestXML.MyTestStatus.Success:
          return Brushes.GreenYellow;

        case CFunctionTestXML.MyTestStatus.Fail:
          return Brushes.Crimson;

        default:
          return null;
      }
    }

    public object ConvertBack(object a_value, Type a_targetType, object a_param, System.Globalization.CultureInfo a_culture)
    {
      throw new NotSupportedException();
    }
  }
}
