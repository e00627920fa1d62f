/*
 * Accepts a value only when its string parses as an unsigned 16-bit number.
 */
using System;
using System.Windows.Controls;

namespace IXRIRIO.Trovis55xxValid
{
     /// <summary>
     /// Input Check:
     /// IP port numbers are 16 bit unsigned between 0 and 65535
     /// </summary>
    public class ValidPort : ValidationRule
    {
        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            ushort usTest;
            string strOutOfRange = string.Empty;
            IXRIRIO.Trovis55xx.Globals.g_DBase.XMLGetTranslatedString("STR_OUTOFRANGE", ref strOutOfRange);
            // The translated text is a format string whose {0} and {1} receive 0 and 65535.
            string strError = string.Format(strOutOfRange, 0, ushort.MaxValue);
            // Input such as "70000" or "-1" fails to parse and returns that range message.
            if (!ushort.TryParse((String)value, out usTest))
                return new ValidationResult(false, strError);

            return new ValidationResult(true, null);
        }//Validate()
    }//ValidPort
}
