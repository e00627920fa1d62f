using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.TestCreation.Controls
{
    /// <summary>
    /// converts a value to half of its size
    /// </summary>
    public class PercentageConverter : MarkupExtension, IValueConverter
    {
        private static PercentageConverter _instance;

        /// <summary>
        /// returns the half of the given value
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Halves the bound value, for example 120 becomes 60. A null value gives 0. Strings
            // are parsed with the current culture, not the culture argument.
            return System.Convert.ToDouble(value) / 2d;
        }

        /// <summary>
        /// converting back is not supported
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are possible.
            throw new NotSupportedException();
        }

        /// <summary>
        /// returns the shared instance of the converter
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Every XAML use shares this one instance.
            return _instance ?? (_instance = new PercentageConverter());
        }
    }
}
