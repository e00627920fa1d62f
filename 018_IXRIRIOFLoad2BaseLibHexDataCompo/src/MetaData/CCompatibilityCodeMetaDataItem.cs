using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for a compatibility code.
    /// This code is used for compatibility verification. When its obligatory to build a firmware with the compatibility
    /// verification active, the firmware must override the empty weak symbol named "C11Y_SoftwareCompatibilityCode".
    /// </summary>
    public class CCompatibilityCodeMetaDataItem : CBaseMetaDataItem<UInt16>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "C11Y_CODE";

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
                // Valid codes are 0 to 65535. When this code is present, the builder also requires
                // at least one C11Y_MSG.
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
