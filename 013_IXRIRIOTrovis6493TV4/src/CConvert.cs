/*
 * Turns device values into display text. ConvertForDisplayToProcessed shortens the decimal count
 * of a printf-style mask so a number fits a budget of significant digits.
 * ConvertNominalInputToProcessed picks a localized nominal-input label from two lock values. The
 * two Raw methods return the first item's text unchanged.
 */
using System;
using IXRIRIO.CoreObjects;
using System.Collections.Generic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.Trovis6493_TV4
{
    public class CConvert
    {
        /// <summary>
        /// a_data holds the value at 0, whose text is also the fallback result, the mask at 1 and
        /// the significant-digit count at 2.
        /// </summary>
        public static string ConvertForDisplayToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            string format = a_data[0].Value;
            string mask = a_data[1].Value;
            int significantDigits = a_data[2].intValue;

            double value = a_data[0].doubleValue;
            bool positive = value > 0;
            // Zero and negative values give up one digit to the sign and are measured by their
            // magnitude; the sign is put back before formatting.
            if (!positive)
            {
                --significantDigits;
                value *= -1;
            }

            // Without a dot the mask has no decimal count to adjust, so the unformatted text is
            // returned.
            int index = mask.IndexOf(".");
            if (index < 0)
            {
                return format;
            }

            string intPart = mask.Substring(0, index);
            // Only the single character after the dot is read as the decimal count; int.Parse
            // throws if that character is not a digit.
            int decPart = int.Parse(mask.Substring(index + 1, 1));
            // This is the number of decimals left after the integer digits, and the (int) cast
            // truncates toward zero. Example: 4 digits and 123.456 give Log10 2.09, truncated to
            // 2, so 4 - 2 - 1 = 1.
            int maxDecPart = significantDigits - (int)Math.Log10(value) - 1;
            // A negative value means the integer part alone needs more digits than the budget
            // allows, so the raw text is shown.
            if (maxDecPart < 0)
            {
                return format;
            }

            if (decPart > maxDecPart)
            {
                // Example: the mask %6.3f with maxDecPart 1 becomes %6.1f. Anything after the
                // original decimal digit is replaced by f.
                mask = intPart + "." + maxDecPart.ToString() + "f";
            }

            if (!positive)
            {
                value *= -1;
            }

            return string.Format(new CAnsiCFormatProvider(), "{0:" + mask + "}", value);
        }


        public static string ConvertForDisplayToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            return a_data[0].Value;
        }



        /// <summary>
        /// a_data holds the current text at 0 and the W2 and WE lock values at 1 and 2; any nonzero
        /// value counts as set.
        /// </summary>
        public static string ConvertNominalInputToProcessed(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            ((CBaseLanguageResourceManager)CStaticLanguage.rm).setLanguage(a_applicationInfo.language);
            string format = a_data[0].Value;
            bool command_W2_LOCK = (a_data[1].intValue != 0);
            bool command_WE_LOCK = (a_data[2].intValue != 0);

            // A zero W2 lock selects the WE label whatever the WE lock holds. Only when W2 is set
            // does a zero WE lock give W, and both set give W2.
            if (command_W2_LOCK == false)
            {
                format = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strNominalInputWE");
            }
            else if (command_WE_LOCK == false)
            {
                format = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strNominalInputW");
            }
            else
            {
                format = ((CBaseLanguageResourceManager)CStaticLanguage.rm).getString("strNominalInputW2");
            }
            return format;
        }


        public static string ConvertNominalInputToRaw(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            return a_data[0].Value;
        }
    }
}
