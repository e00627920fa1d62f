/*
 * Accepts a string that parses as a double within the inclusive MinValue to MaxValue bounds set
 * through the properties, and otherwise returns a translated out-of-range message filled in with
 * those bounds.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace IXRIRIO.Trovis55xxValid
{
  public class MinMaxValidationRule : ValidationRule
  {
    private double minValue;
    private double maxValue;

    object theTarget;

    public object TheTarget
    {
      get { return theTarget; }
      set { theTarget = value; }
    }
    public double MinValue
    {
      get { return minValue; }
      set { minValue = value; }
    }
    public double MaxValue
    {
      get { return maxValue; }
      set { maxValue = value; }
    }

    public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
    {
      System.Diagnostics.Trace.WriteLine("MinMax Validate :" + value.ToString());
      double d;
      string strFormat = string.Empty;
      Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_OUTOFRANGE", ref strFormat);
      string strErrorMsg = string.Format(strFormat, minValue,maxValue);
        // This overload parses with the current thread culture rather than the cultureInfo
        // argument, so the decimal separator follows the thread's settings.
        if (!double.TryParse((string)value, out d))
      {
        return new ValidationResult(false, strErrorMsg);
      }
        // Both bounds are inclusive: with MinValue 0 and MaxValue 100, "100" passes and "100.5"
        // fails.
        if (d < minValue || d > maxValue)
      {
        return new ValidationResult(false, strErrorMsg);
      }
      System.Diagnostics.Trace.WriteLine("number is valid :" + value.ToString());
      return new ValidationResult(true, null);
    }


  }
}
