/*
 * Lets a bool-typed binding follow one enum value named in the converter parameter. Convert
 * compares names, and ConvertBack turns the parameter back into the enum only when the bool is
 * true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace IXRIRIO.View4.TrovisERPExporterAddOn.Converters
{
    public class EnumMatchToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Both sides go through ToString and an invariant, case-insensitive comparison, so a
        /// parameter "dockright" matches a value named DockRight. A null value or parameter gives
        /// false.
        /// </summary>
        public object Convert(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value is null || a_parameter is null)
            {
                return false;
            }

            string a_checkValue = a_value.ToString()!;
            string targetValue = a_parameter.ToString()!;

            return a_checkValue.Equals(targetValue, StringComparison.InvariantCultureIgnoreCase);
        }

        public object? ConvertBack(object a_value, Type a_targetType, object a_parameter, CultureInfo a_culture)
        {
            if (a_value is null || a_parameter is null)
            {
                return null;
            }

            bool a_useValue = (bool)a_value;
            string targetValue = a_parameter.ToString()!;

            // On false, Binding.DoNothing leaves the source unchanged, so a false input never
            // writes to it. Enum.Parse throws if the parameter is not a name of the target enum
            // type.
            return a_useValue ? Enum.Parse(a_targetType, targetValue) : Binding.DoNothing;
        }
    }
}
