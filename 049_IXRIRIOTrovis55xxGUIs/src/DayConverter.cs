/*
 * Joins two bound values into one display string, with ConvertParameter choosing the layout. If
 * either value is unset, the converter returns UnsetValue so the binding falls back.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;

namespace IXRIRIO.Trovis55xxGUIs
{
    public class DayConverter : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            string convertValue = String.Empty;

            if(values[0] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            if (values[1] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            // A null or unknown parameter falls to the default case and shows only the first
            // value.
            switch ((String)parameter)
            {
                case "FormatLastFirst":
                    {
                        // Swaps the order, so values "Mon" and "12" become "12, Mon".
                        convertValue = (values[1] + ", " + values[0]);
                        break;
                    }
                case "FormatNormal":
                default:
                    convertValue = values[0].ToString();
                    break;
            }

            return convertValue;
        } 

         public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture) 
         { 
             // Splits on single spaces only, so "12, Mon" gives "12," and "Mon", with the comma
             // kept on the first piece.
             return ((String)value).Split(new Char[] { ' ' }); 
         }
    }
}
