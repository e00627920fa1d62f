using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for a target protocol type.
    /// </summary>
    public class CProtocolTypeMetaDataItem : CBaseMetaDataItem<CBootloaderProtocol.Variants>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "PROT_TYPE";

        public const String SEGGER_PROT_KEY = "segger";
        public const String SSP51_PROT_KEY = "ssp5.1";
        public const String SSP52_PROT_KEY = "ssp5.2";

        #region Constructors and destructor

        /// <summary>
        /// The value stays Unknown until setValue succeeds.
        /// </summary>
        public CProtocolTypeMetaDataItem()
        {
            value = CBootloaderProtocol.Variants.Unknown;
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
            // Matching ignores case. Any name other than the three keys throws with a localized
            // message.
            switch (a_strValue.ToLowerInvariant())
            {
                case SEGGER_PROT_KEY:
                    this.value = IXRIRIO.FLoad2BaseLib.CBootloaderProtocol.Variants.Segger;
                    break;
                case SSP51_PROT_KEY:
                    this.value = IXRIRIO.FLoad2BaseLib.CBootloaderProtocol.Variants.SSP_5_1;
                    break;
                case SSP52_PROT_KEY:
                    this.value = IXRIRIO.FLoad2BaseLib.CBootloaderProtocol.Variants.SSP_5_2;
                    break;
                default:
                    throw new ArgumentException(IXRIRIO.FLoad2BaseLib.CFLoad2BaseLibResources.LANGUAGE_MANAGER.getString("InvalidBootloaderProtocol").Replace("$BootloaderProtocolName$", a_strValue));
            }
        }

        /// <summary>
        /// Gets the string representation of the meta data item.
        /// E.g "PROT_TYPE=ssp5.1".
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Unknown and any other variant are written as "segger", so an Unknown item reads back
            // as Segger.
            String strProtType = SEGGER_PROT_KEY;
            switch (this.value)
            {
                case (IXRIRIO.FLoad2BaseLib.CBootloaderProtocol.Variants.SSP_5_1):
                    strProtType = SSP51_PROT_KEY; break;
                case (IXRIRIO.FLoad2BaseLib.CBootloaderProtocol.Variants.SSP_5_2):
                    strProtType = SSP52_PROT_KEY; break;
                default:
                    strProtType = SEGGER_PROT_KEY; break;
            }
            return key + "=" + strProtType;
        }
        #endregion
    }
}
