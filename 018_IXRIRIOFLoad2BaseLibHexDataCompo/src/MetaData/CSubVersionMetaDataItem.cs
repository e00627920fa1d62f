using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for a firmware version. For some devices, the fw version is not enough to identify a certain set of features.
    /// In this case, an extended version for further identification can be assigned.
    /// This value is only used in NAMUR V3 (NAMUR E1.20).
    /// </summary>
    public class CSubVersionMetaDataItem : CBaseMetaDataItem<UInt16>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "FW_SUB_VER";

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
                // Accepts 0 to 65535. CVersionFormatter appends it after the version, as in
                // "2.00.3".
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
