using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for the number of hex blocks.
    /// </summary>
    public class CHexBlocksCountMetaDataItem : CBaseMetaDataItem<Int32>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "HEX_BLOCKS_COUNT";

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
                // Parsing uses the current culture. Bad input throws InvalidOperationException
                // with the cause attached.
                value = Int32.Parse(a_strValue);
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException("The item could not be parsed from the string!", exc);
            }
        }
        #endregion
    }
}
