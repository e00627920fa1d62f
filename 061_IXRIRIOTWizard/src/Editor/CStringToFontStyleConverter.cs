/*
 * Converts between a stored font style string and a WPF FontStyle for two-way binding in the
 * FontStyle editor.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IXRIRIO.TWizard.Editor
{
    public class CStringToFontStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // A null or empty string returns Binding.DoNothing, leaving the target unchanged. Any
            // other text except "Italic", such as "Oblique", becomes Normal.
            if (string.IsNullOrEmpty((string)value))
                return Binding.DoNothing;

            if ((string)value == "Italic")
                return FontStyles.Italic;
            return FontStyles.Normal;
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Only Italic maps back to "Italic", so Oblique is saved as "Normal".
            if ((FontStyle)value == FontStyles.Italic)
                return "Italic";
            return "Normal";
        }
    }
}
