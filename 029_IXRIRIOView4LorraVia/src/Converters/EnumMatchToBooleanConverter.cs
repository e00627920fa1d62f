/*
 * Converts between an enum-valued source and a boolean target. Convert reports whether the value
 * matches the converter parameter, and ConvertBack turns true into the enum member that the
 * parameter names.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace IXRIRIO.View4.LorraVia.Converters
{
    public class EnumMatchToBooleanConverter : IValueConverter
    {
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value == null || a_parameter == null)
            {
                return false;
            }

            string z_checkValue = a_value.ToString();
            string z_targetValue = a_parameter.ToString();

            // Both sides are compared as strings and case is ignored, so an enum value Auto with
            // the parameter "auto" gives true.
            return z_checkValue.Equals(z_targetValue, StringComparison.InvariantCultureIgnoreCase);
        }

        public object ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value == null || a_parameter == null)
            {
                return null;
            }

            bool z_useValue = (bool)a_value;
            if (!z_useValue)
            {
                // Binding.DoNothing leaves the source unchanged when the target becomes false.
                return Binding.DoNothing;
            }
            string z_targetValue = a_parameter.ToString();

            return Enum.Parse(a_targetType, z_targetValue);
        }
    }
}
