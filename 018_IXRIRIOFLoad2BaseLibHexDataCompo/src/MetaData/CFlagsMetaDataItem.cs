using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for a firmware flags value.
    /// </summary>
    public class CFlagsMetaDataItem : CBaseMetaDataItem<String>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "FLAGS";

        public const String NO_CHIP_ERASE_FLAG = "nochiperase";

        #region Public properties, methods and overrides

        /// <summary>
        /// Gets a value indicating whether the chip erase is activated.
        /// </summary>
        public Boolean isChipEraseEnabled { get; private set; }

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
            // The match is a substring test on the lowered text. Any text containing
            // "nochiperase", such as "NoChipErase,x", disables chip erase.
            value = a_strValue.ToLowerInvariant();
            isChipEraseEnabled = !value.Contains(NO_CHIP_ERASE_FLAG);
        }
        #endregion
    }
}
