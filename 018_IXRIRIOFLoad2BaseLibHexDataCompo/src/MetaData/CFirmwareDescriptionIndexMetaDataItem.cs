using System;
using System.Globalization;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for an index that tells the F-Load software which "FWDescription" to take from the bootload image header.
    /// After the introduction of "Bootload Images" and the use of multi mcu capability, there are multiple "Firmware Descriptions" in the bootload image header.
    /// The F-Load software has to find out, which description to use. If the index is not declared in the bootload image header, description index 0 gets used.
    /// This flag only makes sense in "Bootload Images".
    /// </summary>
    public class CFirmwareDescriptionIndexMetaDataItem : CBaseMetaDataItem<Int32>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "FW_DESC_INDEX";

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
                // The value is lowered and trimmed first, so "0X1F" and " 31 " both give 31.
                a_strValue = a_strValue.ToLowerInvariant().Trim();
                if (a_strValue.StartsWith("0x"))
                {
                    // The "0x" prefix is stripped because NumberStyles.HexNumber does not accept
                    // it.
                    a_strValue = a_strValue.Remove(0, 2);
                    value = Int32.Parse(a_strValue, NumberStyles.HexNumber);
                }
                else
                {
                    value = Int32.Parse(a_strValue);
                }
            }
            catch (Exception exc)
            {
                // The message quotes the lowered and trimmed text, not the original input. A null
                // value also lands here, because ToLowerInvariant throws.
                throw new ArgumentException(String.Format("Could not parse firmware description index from value \"{0}\"! Exception message: {1}", a_strValue, exc.Message));
            }
        }
        #endregion
    }
}
