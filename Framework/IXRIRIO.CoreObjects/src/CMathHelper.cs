using System.Globalization;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// Parsing of numbers as the module database writes them (invariant culture). A decimal comma
    /// is taken like a decimal point, so a value typed with either parses.
    /// </summary>
    public static class CMathHelper
    {
        /// <summary>
        /// Parses a number; on failure the result is 0 and false is returned.
        /// </summary>
        public static bool tryParseDouble(string a_strValue, out double a_dValue)
        {
            a_dValue = 0;
            if (a_strValue == null)
            {
                return false;
            }
            return double.TryParse(a_strValue.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out a_dValue);
        }

        /// <summary>
        /// Parses an integer; on failure the result is 0 and false is returned.
        /// </summary>
        public static bool tryParseInt(string a_strValue, out int a_nValue)
        {
            a_nValue = 0;
            if (a_strValue == null)
            {
                return false;
            }
            return int.TryParse(a_strValue.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out a_nValue);
        }
    }
}
