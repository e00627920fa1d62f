using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents
{
    /// <summary>
    /// Static class with formatting functions for version numbers.
    /// </summary>
    public static class CVersionFormatter
    {
        /// <summary>
        /// Gets the version number formatted to an NAMUR version string.
        /// </summary>
        /// <param name="a_nVersion"></param>
        /// <returns></returns>
        public static String getVersionText(UInt16 a_nVersion)
        {
            // The format is padded to at least three digits so two digits are always left after
            // the dot. For example, 5 gives "0.05", 200 gives "2.00" and 65535 gives "655.35".
            String strVersion = a_nVersion.ToString("000");
            strVersion = strVersion.Insert(strVersion.Length - 2, ".");
            return strVersion;
        }

        /// <summary>
        /// Gets the version and subversion formatted to an extended NAMUR version string.
        /// </summary>
        /// <param name="a_nVersion"></param>
        /// <param name="a_nSubVersion"></param>
        /// <returns></returns>
        public static String getVersionText(UInt16 a_nVersion, UInt16 a_nSubVersion)
        {
            String strVersion = getVersionText(a_nVersion);
            // The subversion is appended without padding, so 200 with subversion 3 gives "2.00.3".
            strVersion += "." + a_nSubVersion.ToString();
            return strVersion;
        }
    }
}
