using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for a firmware mandatory value.
    /// This flag, set to true, advises the update library to update with this firmware in any case.
    /// </summary>
    public class CMandatoryForUpdateProcessMetaDataItem : CBaseMetaDataItem<String>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const string ITEM_KEY = "FIRMWARE_MANDATORY";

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
            // The flag is kept as raw text and not parsed to a boolean.
            value = a_strValue;
        }
        #endregion
    }
}
