/*
 * Binding converter that shows an IPAddress as text and parses text back into an IPAddress.
 */
using System;
using System.Globalization;
using System.Net;
using System.Windows.Data;

namespace IXRIRIO.TrovisCommonTools3
{
    public class CIPAdressValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value is an IPAdress
            if(value == null)
            {
                // Null or any non-IPAddress value leaves the target unchanged through
                // Binding.DoNothing.
                return Binding.DoNothing;
            }
            if(value as IPAddress == null)
            {
                return Binding.DoNothing;
            }
            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // value is a string
            if(value == null)
            {
                return Binding.DoNothing;
            }
            if (targetType != typeof(IPAddress))
            {
                return Binding.DoNothing;
            }
            return IPAddress.Parse(value.ToString());
        }
    }
}
