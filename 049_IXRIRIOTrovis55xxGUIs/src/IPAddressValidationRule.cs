/*
 * Accepts every value, so a binding that uses this rule never reports an error.
 */
using System.Globalization;
using System.Windows.Controls;

namespace IXRIRIO.Trovis55xxGUIs
{
    public class IPAddressValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value,
            System.Globalization.CultureInfo cultureInfo)
        {
            return new ValidationResult(true, null);
        }
    }
}
