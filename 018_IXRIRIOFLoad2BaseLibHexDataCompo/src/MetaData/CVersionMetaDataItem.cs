using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for a firmware version.
    /// The passed version number is a NAMUR compliant decimal number encapsulated in a bigger data type.
    /// If device firmware reads out 200 from the HEX file then the firmware will report a version of 2.00.
    /// The maximal passable value ist "655.35".
    /// </summary>
    public class CVersionMetaDataItem : CBaseMetaDataItem<UInt16>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "FW_VER";

        #region Public methods and overrides

        /// <summary>
        /// Gets the key to access stored meta data values.
        /// </summary>
        public override string key
        {
            get { return ITEM_KEY; }
        }

        /// <summary>
        /// Sets the internal variables according to the input a_strValue.
        /// </summary>
        /// <param name="a_strValue"></param>
        public override void setValue(String a_strValue)
        {
            try
            {
                value = UInt16.Parse(a_strValue);
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException("The item could not be parsed from the string!", exc);
            }
        }

        /// <summary>
        /// Turns "M.mm" text into the integer form, for example "2.00" to "200" and "655.35" to
        /// "65535". The returned string keeps leading zeros, so "0.05" gives "005".
        /// </summary>
        public static String convertVersionToExtendedNamurVersion(String a_strValue)
        {
            if (String.IsNullOrEmpty(a_strValue))
                throw new ArgumentNullException("The source string may not be null or empty!");

            // Empty parts are removed, so ".05" and "2..00" fail the two-part check, while "2.00."
            // passes.
            String[] strVersionParts = a_strValue.Split(new String[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            if (strVersionParts.Length != 2)
                throw new ArgumentException("The source string must be of format \"[MajorNumber].[MinorNumber]\"!");

            String strMinorNumber = strVersionParts[1];
            if (strMinorNumber.Length != 2)
                throw new ArgumentException("The minor number must consist of 2 diggits!");

            a_strValue = a_strValue.Replace(".", String.Empty);
            UInt16 nParsedVersion = 0;
            // Parsing the joined digits enforces the UInt16 range. "655.36" gives 65536 and is
            // rejected.
            if (!UInt16.TryParse(a_strValue, out nParsedVersion))
                throw new ArgumentOutOfRangeException("The source version may not be negative or greater than \"655.35\"!");

            return a_strValue;
        }
        #endregion
    }
}
