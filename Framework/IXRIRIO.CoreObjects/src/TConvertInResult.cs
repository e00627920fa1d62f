using System;
using System.Globalization;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Answer of a convert hook: the converted value as text and the icon to show with it
    /// (-1 for none). A value type: the hooks fill a default(TConvertInResult) member by member.
    /// </summary>
    public struct TConvertInResult
    {
        public TConvertInResult()
            : this(string.Empty)
        {
        }

        public TConvertInResult(string a_strValue)
        {
            Value = a_strValue;
            iconIndex = -1;
        }

        /// <summary>
        /// Copy of another result.
        /// </summary>
        public TConvertInResult(TConvertInResult a_other)
        {
            Value = a_other.Value;
            iconIndex = a_other.iconIndex;
            convertedValue = a_other.convertedValue;
            decimalPlaces = a_other.decimalPlaces;
        }

        /// <summary>
        /// The value formatted with an ANSI C format (see CAnsiCFormatProvider).
        /// </summary>
        public TConvertInResult(double a_dValue, string a_strFormat, int a_nIconIndex)
        {
            Value = String.Format(new CAnsiCFormatProvider(), "{0:" + a_strFormat + "}", a_dValue);
            convertedValue = a_dValue;
            iconIndex = a_nIconIndex;
        }

        /// <summary>
        /// The value with that many decimals.
        /// </summary>
        public TConvertInResult(double a_dValue, byte a_nDecimalPlaces, int a_nIconIndex)
        {
            Value = a_dValue.ToString("F" + a_nDecimalPlaces, CultureInfo.InvariantCulture);
            decimalPlaces = a_nDecimalPlaces;
            convertedValue = a_dValue;
            iconIndex = a_nIconIndex;
        }

        public string Value { get; set; }
        public int iconIndex { get; set; }

        /// <summary>The number behind Value; NaN when the result was made from a text.</summary>
        public double convertedValue { get; set; } = double.NaN;

        public byte decimalPlaces { get; set; }

        /// <summary>
        /// The text of the result.
        /// </summary>
        public static explicit operator string(TConvertInResult a_result)
        {
            return a_result.Value;
        }
    }
}
