using System;

namespace IXRIRIO.Common.TypeExtensions
{
    public static class CEnumExtensions
    {
        /// <summary>
        /// The enum member of that name (trimmed); an unknown name throws ArgumentException.
        /// </summary>
        public static T ParseToEnum<T>(this string a_strText, bool a_bIgnoreCase) where T : struct, Enum
        {
            return Enum.Parse<T>(a_strText.Trim(), a_bIgnoreCase);
        }
    }
}
