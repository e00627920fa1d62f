/*
 * A WPF converter that shows a fraction near 1 as the shortfall times 100000.
 */
using System;
using System.Windows.Data;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.Trovis5006_TV4 {
    public class CLinearNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Binding.DoNothing;
            }

            double tmp = (double)value;
            // For example, 0.99985 becomes (1 - 0.99985) * 100000 = 15, shown with no decimals.
            // The cast needs a boxed double.
            tmp = (1 - tmp) * 100000;

            return tmp.ToString("0");
        }

        // Convert back
        public object ConvertBack(object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {

            if (value == null)
            {
                return Binding.DoNothing;
            }

            // Commas are turned into dots and the text is parsed with the invariant culture, so
            // "15" and "15,0" both give 1 - 15/100000 = 0.99985.
            double tmp = double.Parse(value.ToString().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
            tmp = 1- tmp / 100000;
            return tmp;
        }




    }
}
