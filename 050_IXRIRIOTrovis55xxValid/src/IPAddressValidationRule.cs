/*
 * Accepts text whose dot-separated parts each parse as an integer from 0 to 255; any other text
 * gets a translated out-of-range message filled in with those two bounds.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace IXRIRIO.Trovis55xxValid
{
  public class IPAddressValidationRule : ValidationRule
  {
    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      System.Diagnostics.Trace.WriteLine("IpAddressvaidationRule :" + value.ToString());
      string strFormat = string.Empty;
      Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_OUTOFRANGE", ref strFormat);
      string strErrorMsg = string.Format(strFormat, 0, 255);
      string[] splitValues = value.ToString().Split('.');
      foreach(string aValue in splitValues)
      {
        int res = 0;
        // An empty part, as in "10..1", fails to parse here; "-1" parses but is then rejected by
        // the range check below.
        if (int.TryParse(aValue, out res)==false)
        {
          return new ValidationResult(false, strErrorMsg);
        }
        if (res<0 || res >255)
        {
          return new ValidationResult(false, strErrorMsg);
        }

      }
      return new ValidationResult(true, null);
      
    }
  }
}
