using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for a data checksum value.
    /// The checksum is calculaded upon the bootloader binary.
    /// </summary>
    public class CChecksumMetaDataItem : CBaseMetaDataItem<UInt16>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "CHECKSUM";

        #region Constructors and destructor

        public CChecksumMetaDataItem(UInt16 a_nChecksum)
        {
            value = a_nChecksum;
        }

        #endregion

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
                // Accepts 0 to 65535. Other text throws InvalidOperationException.
                value = UInt16.Parse(a_strValue);
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException("The item could not be parsed from the string!", exc);
            }
        }

        #endregion
    }
}
