using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for a busy wait value in ms.
    /// </summary>
    public class CBusyWaitMetaDataItem : CBaseMetaDataItem<Int32>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "BUSY_WAIT";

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
            // Not wrapped, so a bad value throws the FormatException or OverflowException from
            // Int32.Parse directly.
            value = Int32.Parse(a_strValue);
        }

        #endregion
    }
}
