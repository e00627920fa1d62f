using System;
using System.Globalization;
using System.Windows.Controls;

namespace IXRIRIO.CommonWPFControls {
  /// <summary>
  /// Accepts hex text (with or without "0x") of at most places digits.
  /// </summary>
  public class CHexValidationRule : ValidationRule {
    public int places { get; set; }

    public override ValidationResult Validate(object a_value, CultureInfo a_cultureInfo) {
      uint nValue;
      return tryParse(a_value as string, places > 0 ? places : int.MaxValue, out nValue) ? ValidationResult.ValidResult : new ValidationResult(false, "Invalid hex value");
    }

    internal static bool tryParse(string a_strText, int a_nPlaces, out uint a_nValue) {
      a_nValue = 0;
      string strDigits = (a_strText ?? "").Trim();
      if (strDigits.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) {
        strDigits = strDigits.Substring(2);
      }
      return strDigits.Length > 0 && strDigits.Length <= a_nPlaces && uint.TryParse(strDigits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out a_nValue);
    }
  }
}
