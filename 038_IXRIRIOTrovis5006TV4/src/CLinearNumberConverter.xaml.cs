/*
 * A WPF converter that formats a filling value with fewer decimals as the shared volumeMediumRef
 * of CFillLevelTableWindow grows. Text input is parsed first, with a comma taken as the decimal
 * point. The thresholds are 1000, 100 and 10, giving 0, 1, 2 or otherwise 3 decimals. For example,
 * a reference of 250 turns 12.3456 into "12.3".
 */
using System;
using System.Windows.Data;

namespace IXRIRIO.Trovis5006_TV4 {
    internal class CFormatFillingLevelNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            if (value is string)
                value = double.Parse(value.ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

            if (CFillLevelTableWindow.volumeMediumRef >= 1000)
                return ((double)value).ToString("0.", System.Globalization.CultureInfo.InvariantCulture);
            if (CFillLevelTableWindow.volumeMediumRef >= 100)
                return ((double)value).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture);
            if (CFillLevelTableWindow.volumeMediumRef >= 10)
                return ((double)value).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
            else
                return ((double)value).ToString("0.000", System.Globalization.CultureInfo.InvariantCulture);
        }

        // Convert back
        public object ConvertBack(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {

            // Gives back the text with commas replaced by dots, not a parsed number.
            return value.ToString().Replace(',', '.');
        }

    }

}
