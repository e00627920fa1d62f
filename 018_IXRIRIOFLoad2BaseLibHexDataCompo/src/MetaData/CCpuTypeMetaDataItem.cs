using System;

namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// A class to represent a meta data item for a target cpu type.
    /// </summary>
    public class CCpuTypeMetaDataItem : CBaseMetaDataItem<String>
    {
        /// <summary>
        /// The key to identify the meta data item.
        /// </summary>
        public const String ITEM_KEY = "CPU_TYPE";

        #region Constructors and destructor

        public CCpuTypeMetaDataItem(String a_strCpuType)
        {
            value = a_strCpuType;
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
            try
            {
                // Assigning a string cannot fail, so the catch is never reached.
                value = a_strValue;
            }
            catch (Exception exc)
            {
                throw new InvalidOperationException("The item could not be parsed from the string!", exc);
            }
        }

        #endregion
    }
}
