/*
 * Checks that bound input text parses as a 32-bit whole number under the invariant culture, so
 * whether input is accepted does not depend on regional settings.
 */
namespace IXRIRIO.TWizard.Editor
{
    using System.Globalization;
    using System.Windows.Controls;

    public class CIntValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int t_parsedValue;
            // A null value fails to parse and is rejected; " -12 " passes, "1,000" does not.
            if (!int.TryParse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture, out t_parsedValue))
            {
                return new ValidationResult(false, "Bitte eine ganze Zahl eingeben.");
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
