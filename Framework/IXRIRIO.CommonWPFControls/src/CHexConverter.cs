using System;
using System.Globalization;
using System.Windows.Data;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Shows an unsigned number as hex text of at least places digits; converts hex text (with or
  /// without "0x") back to the number, leaving the source unchanged for a text that is none.
  /// </summary>
  public class CHexConverter : IValueConverter {
    public int places { get; set; }

    public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture) {
      return System.Convert.ToUInt32(a_value, CultureInfo.InvariantCulture).ToString("X" + Math.Max(places, 1).ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
    }

    public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture) {
      uint nValue;
      return CHexValidationRule.tryParse(a_value as string, int.MaxValue, out nValue) ? (object)nValue : Binding.DoNothing;
    }
  }
}
