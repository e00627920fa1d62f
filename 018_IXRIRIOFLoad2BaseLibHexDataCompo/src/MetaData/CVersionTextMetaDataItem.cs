using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for a firmware version text.
    /// The device firmware reports the version text. 
    /// The update software use this string to display the version. 
    /// In addition, this string is required to determine whether the calculated version (see FW_VER) is extended by another minor number or not.
    /// When using NAMUR V1.2 and one of the 48xx, 48xx-air devices, the extended version must be set. 
    /// Otherwise the update software will display the version wrong.
    /// </summary>
    public class CVersionTextMetaDataItem : CBaseMetaDataItem<String>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "FW_TXT";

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
        public override void setValue(string a_strValue)
        {
            // Stored as given. This value and FW_VER are not checked against each other here.
            value = a_strValue;
        }
        #endregion
    }
}
