/*
 * Accepts any string that parses as an unsigned 16-bit port number and otherwise returns the
 * translated out-of-range message for 0 to 65535.
 */
using System.Globalization;
using System.Windows.Controls;

namespace IXRIRIO.Trovis55xxValid
{
  public class ValidPort : ValidationRule
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      ushort d;
      string strFormat = string.Empty;
      Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_OUTOFRANGE", ref strFormat);
      string strErrorMsg = string.Format(strFormat, 0, 65535);
      // The ushort parse itself enforces the range, so "65536" and "-1" both fail here.
      if (!ushort.TryParse((string)value, out d))
      {
        return new ValidationResult(false, strErrorMsg);
      }

      return new ValidationResult(true, null);
    }
  }
}
