using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for a firmware alias file name.
    /// This file name is used to find alias files in a firmware library.
    /// </summary>
    public class CAliasFileNameMetaDataItem : CBaseMetaDataItem<String>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "ALIAS_FILE_NAME";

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
            // Null or empty input is kept as given.
            value = a_strValue;
        }
        #endregion
    }
}
