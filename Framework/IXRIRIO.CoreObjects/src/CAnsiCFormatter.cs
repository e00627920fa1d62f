using System.Text.RegularExpressions;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Writes a value with an ANSI C printf format (see CAnsiCFormatProvider).
    /// </summary>
    public static class CAnsiCFormatter
    {
        private static readonly CAnsiCFormatProvider s_provider = new CAnsiCFormatProvider();

        /// <summary>
        /// The value written with the format's spec ("%.1f %%" gives "12.5 %"); a text without a
        /// spec stays as it is.
        /// </summary>
        public static string formatString(string a_strFormat, double a_dValue)
        {
            return CAnsiCFormatProvider.hasSpec(a_strFormat) ? s_provider.Format(a_strFormat, a_dValue, null) : a_strFormat;
        }

        /// <summary>
        /// The .NET number format of the format's first spec, for the number alone: "%.3lf" gives
        /// "0.000", "%d" and "%.0f" give "0", "%f" (C's default precision) "0.000000", "%.2e"
        /// "0.00E+000", "%g" "G"; "" for a text without a spec.
        /// </summary>
        public static string getNETFormatString(string a_strFormat)
        {
            Match spec = a_strFormat == null ? Match.Empty : CAnsiCFormatProvider.s_spec.Match(a_strFormat);
            while (spec.Success && spec.Groups[1].Value == "%")
            {
                spec = spec.NextMatch();
            }
            if (!spec.Success)
            {
                return "";
            }
            int nPrecision = spec.Groups[4].Success ? (spec.Groups[4].Value.Length > 0 ? int.Parse(spec.Groups[4].Value) : 0) : 6;
            string strDecimals = nPrecision > 0 ? "." + new string('0', nPrecision) : "";
            switch (char.ToLowerInvariant(spec.Groups[5].Value[0]))
            {
                case 'f':
                    return "0" + strDecimals;
                case 'e':
                    return "0" + strDecimals + "E+000";
                case 'g':
                    return spec.Groups[4].Success ? "G" + nPrecision : "G";
                default:
                    return "0";
            }
        }
    }
}
