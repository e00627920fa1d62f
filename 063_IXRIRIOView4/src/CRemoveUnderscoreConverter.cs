/*
 * One-way converter that strips every underscore from a value's text. A null value leaves the
 * target unchanged through Binding.DoNothing, and converting back throws.
 */
using System;
using System.Windows.Data;

namespace IXRIRIO.View4
{
    class CRemoveUnderscoreConverter : IValueConverter
    {   // nur die Benutzer mit AccessKey wollen auch "Key-Accelerator" sehen (z.B. &File)
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Binding.DoNothing;
            return value.ToString().Replace("_", "");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
