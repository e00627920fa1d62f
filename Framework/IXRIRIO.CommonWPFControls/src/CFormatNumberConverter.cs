using System;
using System.Globalization;
using System.Windows.Data;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Shows a number with decimalPlaces decimals in the culture given; converts a text back to the
  /// number (null for a text that is none).
  /// </summary>
  public class CFormatNumberConverter : IValueConverter {
    public int decimalPlaces { get; set; }

    public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture) {
      return System.Convert.ToDouble(a_value, a_culture).ToString("F" + decimalPlaces.ToString(CultureInfo.InvariantCulture), a_culture);
    }

    public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture) {
      double dValue;
      return double.TryParse(a_value as string, NumberStyles.Float, a_culture, out dValue) ? (object)dValue : null;
    }
  }
}
