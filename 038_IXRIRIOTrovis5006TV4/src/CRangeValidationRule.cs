/*
 * Checks in a WPF binding that a text parses as a number between min and max, and returns a
 * translated error message for whichever check fails first.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace IXRIRIO.Trovis5006_TV4
{
    public class CRangeValidationRule : ValidationRule
    {
        public double min { get; set; }
        public double max { get; set; }
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Commas become dots before an invariant-culture parse, so "12,5" reads as 12.5; with
            // min 0 and max 100 it passes, while "150" fails with strErrorMax. Bounds left unset
            // stay at 0.
            if (!double.TryParse(value.ToString().Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double dVal))
            {
                return new ValidationResult(false, CStaticLanguage.rm.getString("strNotANumber"));
            }
            else if (dVal < min)
            {
                return new ValidationResult(false, CStaticLanguage.rm.getString("strErrorMin"));
            }
            else if (dVal > max)
            {
                return new ValidationResult(false, CStaticLanguage.rm.getString("strErrorMax"));
            }

            return new ValidationResult(true, null);
        }
    }
}
