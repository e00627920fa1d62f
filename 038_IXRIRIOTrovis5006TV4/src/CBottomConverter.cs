/*
 * Converts between an integer code 0 to 4 and localized text for WPF bindings, fetching the text
 * from the resource manager under the keys strBottom0 to strBottom4. Convert maps any other number
 * to the strBottom? entry, and ConvertBack finds the code by comparing the string with each of the
 * five entries.
 */
namespace IXRIRIO.Trovis5006_TV4 {
    using System;
    using System.Windows.Data;

    using IXRIRIO.BaseResourceManager;

    public class CBottomConverter : IValueConverter {
        // from int to string
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value == null)
                return Binding.DoNothing;

            // Unboxing throws InvalidCastException if the bound value is not an int, for example a
            // long or a string.
            int val = (int)value;

            // strBottom0 = 0
            // strBottom1 = 1
            // strBottom2 = 2
            // strBottom3 = 3
            // strBottom4 = 4

            switch (val) {
                case 0: {
                        return CStaticLanguage.rm.getString("strBottom0");
                    }
                case 1: {
                        return CStaticLanguage.rm.getString("strBottom1");
                    }
                case 2: {
                        return CStaticLanguage.rm.getString("strBottom2");
                    }
                case 3: {
                        return CStaticLanguage.rm.getString("strBottom3");
                    }
                case 4: {
                        return CStaticLanguage.rm.getString("strBottom4");
                    }
                default: {
                        // Reached for out-of-range codes such as 5 or -1.
                        return CStaticLanguage.rm.getString("strBottom?");
                    }
            }
        }

        // from string to int
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value == null)
                return Binding.DoNothing;

            string str = (string)value;

            // Defaults to 0, so text matching none of the five entries, such as the strBottom?
            // text, converts back to 0 just as strBottom0 does. If two keys translate to the same
            // text, the later check wins.
            int val = 0;

            if (str == CStaticLanguage.rm.getString("strBottom0")) {
                val = 0;
            }

            if (str == CStaticLanguage.rm.getString("strBottom1")) {
                val = 1;
            }

            if (str == CStaticLanguage.rm.getString("strBottom2")) {
                val = 2;
            }

            if (str == CStaticLanguage.rm.getString("strBottom3")) {
                val = 3;
            }

            if (str == CStaticLanguage.rm.getString("strBottom4")) {
                val = 4;
            }

            return val;
        }
    }
}
