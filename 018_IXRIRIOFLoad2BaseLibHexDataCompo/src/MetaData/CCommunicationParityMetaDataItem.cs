using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for device communication with serial port.
    /// This property defines the mode of parity mechanism used for communication.
    /// </summary>
    public class CCommunicationParityMetaDataItem : CBaseMetaDataItem<Parity>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "COMM_PARITY";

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
            // The match ignores case, so "even" and "EVEN" both give Parity.Even. A numeric string
            // is also accepted by Enum.Parse, even a number outside the defined values.
            value = (Parity)Enum.Parse(typeof(Parity), a_strValue, true);
        }
        #endregion
    }
}
