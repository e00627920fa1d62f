/*
 * Treats input as valid when its ToString text parses as a double under the current culture, and
 * returns no error content otherwise.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace IXRIRIO.TrovisE71Functions
{
    class CNumericSliderValueValidation : ValidationRule
    {
        public override ValidationResult Validate(object a_value, CultureInfo a_cultureInfo)
        {
            double result;

            bool isValueParsableToDouble = Double.TryParse(a_value.ToString(), out result);

            return new ValidationResult(isValueParsableToDouble, null);
        }
    }
}
