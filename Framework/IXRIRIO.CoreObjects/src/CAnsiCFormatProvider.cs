using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Formats values with ANSI C printf specs in String.Format:
    /// <c>String.Format(new CAnsiCFormatProvider(), "{0:%6.2f}", value)</c>. A spec is
    /// %[flags][width][.precision][length]conversion with the flags - + 0 space #, the conversions
    /// d i u f F e E g G x X o s c (a length h, hh, l, ll, L is ignored), and %% for a percent
    /// sign; text around the spec is kept. Numbers are written with the invariant culture. A format
    /// without a spec is a .NET format of the value.
    /// </summary>
    public class CAnsiCFormatProvider : IFormatProvider, ICustomFormatter
    {
        internal static readonly Regex s_spec = new Regex(@"%(%|([-+ 0#]*)(\d+)?(?:\.(\d*))?(?:hh|h|ll|l|L)?([diufFeEgGxXosc]))");

        /// <summary>
        /// True when the text holds a printf spec.
        /// </summary>
        internal static bool hasSpec(string a_strFormat)
        {
            return a_strFormat != null && s_spec.IsMatch(a_strFormat);
        }

        public object GetFormat(Type a_formatType)
        {
            return a_formatType == typeof(ICustomFormatter) ? this : null;
        }

        public string Format(string a_strFormat, object a_arg, IFormatProvider a_formatProvider)
        {
            if (!hasSpec(a_strFormat))
            {
                IFormattable formattable = a_arg as IFormattable;
                return formattable != null ? formattable.ToString(a_strFormat, CultureInfo.InvariantCulture) : Convert.ToString(a_arg, CultureInfo.InvariantCulture);
            }
            return s_spec.Replace(a_strFormat, m => m.Groups[1].Value == "%"
                ? "%"
                : formatSpec(m.Groups[2].Value, m.Groups[3].Success ? int.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture) : 0,
                    m.Groups[4].Success ? (m.Groups[4].Value.Length > 0 ? int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) : 0) : -1,
                    m.Groups[5].Value[0], a_arg));
        }

        /// <summary>
        /// One spec; precision -1 when the spec has none.
        /// </summary>
        private static string formatSpec(string a_strFlags, int a_nWidth, int a_nPrecision, char a_chConversion, object a_arg)
        {
            bool bLeft = a_strFlags.Contains("-");
            bool bAlternate = a_strFlags.Contains("#");
            string strSign = "";
            string strPrefix = "";
            string strBody;
            bool bNumeric = true;
            switch (a_chConversion)
            {
                case 'd':
                case 'i':
                case 'u':
                    {
                        long nValue = toLong(a_arg);
                        if (a_chConversion == 'u' && nValue < 0)
                        {
                            nValue = nValue >= int.MinValue ? unchecked((uint)nValue) : nValue;
                        }
                        strSign = nValue < 0 ? "-" : "";
                        strBody = Math.Abs((decimal)nValue).ToString(CultureInfo.InvariantCulture);
                        if (a_nPrecision >= 0)
                        {
                            strBody = a_nPrecision == 0 && nValue == 0 ? "" : strBody.PadLeft(a_nPrecision, '0');
                        }
                        break;
                    }
                case 'x':
                case 'X':
                case 'o':
                    {
                        long nValue = toLong(a_arg);
                        if (nValue < 0 && nValue >= int.MinValue)
                        {
                            nValue = unchecked((uint)nValue);
                        }
                        strBody = Convert.ToString(nValue, a_chConversion == 'o' ? 8 : 16);
                        if (a_chConversion == 'X')
                        {
                            strBody = strBody.ToUpperInvariant();
                        }
                        if (a_nPrecision >= 0)
                        {
                            strBody = a_nPrecision == 0 && nValue == 0 ? "" : strBody.PadLeft(a_nPrecision, '0');
                        }
                        if (bAlternate && nValue != 0)
                        {
                            strPrefix = a_chConversion == 'o' ? (strBody.StartsWith("0", StringComparison.Ordinal) ? "" : "0") : (a_chConversion == 'X' ? "0X" : "0x");
                        }
                        break;
                    }
                case 's':
                    strBody = Convert.ToString(a_arg, CultureInfo.InvariantCulture) ?? "";
                    if (a_nPrecision >= 0 && strBody.Length > a_nPrecision)
                    {
                        strBody = strBody.Substring(0, a_nPrecision);
                    }
                    bNumeric = false;
                    break;
                case 'c':
                    strBody = a_arg is string ? ((string)a_arg).Substring(0, Math.Min(1, ((string)a_arg).Length)) : ((char)toLong(a_arg)).ToString();
                    bNumeric = false;
                    break;
                default:
                    {
                        double dValue = Convert.ToDouble(a_arg, CultureInfo.InvariantCulture);
                        strSign = dValue < 0 || (dValue == 0 && double.IsNegative(dValue)) ? "-" : "";
                        strBody = formatDouble(Math.Abs(dValue), a_nPrecision < 0 ? 6 : a_nPrecision, a_chConversion, bAlternate);
                        break;
                    }
            }
            if (bNumeric && strSign.Length == 0)
            {
                strSign = a_strFlags.Contains("+") ? "+" : (a_strFlags.Contains(" ") ? " " : "");
            }
            int nPad = a_nWidth - strSign.Length - strPrefix.Length - strBody.Length;
            if (nPad <= 0)
            {
                return strSign + strPrefix + strBody;
            }
            if (bLeft)
            {
                return strSign + strPrefix + strBody + new string(' ', nPad);
            }
            bool bZeroPad = bNumeric && a_strFlags.Contains("0") && !(a_nPrecision >= 0 && "diuxXo".IndexOf(a_chConversion) >= 0)
                && !(strBody == "inf" || strBody == "INF" || strBody == "nan" || strBody == "NAN");
            return bZeroPad ? strSign + strPrefix + new string('0', nPad) + strBody : new string(' ', nPad) + strSign + strPrefix + strBody;
        }

        private static long toLong(object a_arg)
        {
            if (a_arg is double || a_arg is float || a_arg is decimal)
            {
                return (long)Math.Truncate(Convert.ToDouble(a_arg, CultureInfo.InvariantCulture));
            }
            return Convert.ToInt64(a_arg, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// f, e and g of a value that is not negative.
        /// </summary>
        private static string formatDouble(double a_dValue, int a_nPrecision, char a_chConversion, bool a_bAlternate)
        {
            bool bUpper = char.IsUpper(a_chConversion);
            if (double.IsNaN(a_dValue) || double.IsInfinity(a_dValue))
            {
                string strSpecial = double.IsNaN(a_dValue) ? "nan" : "inf";
                return bUpper ? strSpecial.ToUpperInvariant() : strSpecial;
            }
            switch (char.ToLowerInvariant(a_chConversion))
            {
                case 'f':
                    return fixedFormat(a_dValue, a_nPrecision, a_bAlternate);
                case 'e':
                    return exponentFormat(a_dValue, a_nPrecision, bUpper, a_bAlternate);
                default:
                    {
                        int nPrecision = a_nPrecision == 0 ? 1 : a_nPrecision;
                        string strExponent = exponentFormat(a_dValue, nPrecision - 1, false, false);
                        int nExponent = int.Parse(strExponent.Substring(strExponent.IndexOf('e') + 1), CultureInfo.InvariantCulture);
                        string strResult = nExponent < nPrecision && nExponent >= -4
                            ? fixedFormat(a_dValue, nPrecision - 1 - nExponent, a_bAlternate)
                            : exponentFormat(a_dValue, nPrecision - 1, bUpper, a_bAlternate);
                        return a_bAlternate ? strResult : removeTrailingZeros(strResult);
                    }
            }
        }

        private static string fixedFormat(double a_dValue, int a_nPrecision, bool a_bAlternate)
        {
            string strResult = a_dValue.ToString("F" + a_nPrecision, CultureInfo.InvariantCulture);
            return a_bAlternate && a_nPrecision == 0 ? strResult + "." : strResult;
        }

        private static string exponentFormat(double a_dValue, int a_nPrecision, bool a_bUpper, bool a_bAlternate)
        {
            string strMantissa = a_nPrecision > 0 ? "0." + new string('0', a_nPrecision) : (a_bAlternate ? "0." : "0");
            string strResult = a_dValue.ToString(strMantissa + "e+00", CultureInfo.InvariantCulture);
            return a_bUpper ? strResult.ToUpperInvariant() : strResult;
        }

        private static string removeTrailingZeros(string a_strValue)
        {
            int nExponent = a_strValue.IndexOfAny(new[] { 'e', 'E' });
            string strMantissa = nExponent < 0 ? a_strValue : a_strValue.Substring(0, nExponent);
            string strExponent = nExponent < 0 ? "" : a_strValue.Substring(nExponent);
            if (strMantissa.Contains("."))
            {
                strMantissa = strMantissa.TrimEnd('0').TrimEnd('.');
            }
            return new StringBuilder(strMantissa).Append(strExponent).ToString();
        }
    }
}
