namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// Base class for providing a template for meta data items.
    /// </summary>
    /// <typeparam name="TValueType">The value type of the current implementation.</typeparam>
    public abstract class CBaseMetaDataItem<TValueType> : IBaseMetaDataItem
    {
        #region Public properties, methods and overrides

        public abstract string key { get; }
        /// <summary>
        /// The setter is protected, so the value is only set by the constructors and setValue of
        /// the subclass.
        /// </summary>
        public TValueType value { get; protected set; }

        /// <summary>
        /// Gets the string representation of the meta data item.
        /// E.g "HEX_BLOCKS_COUNT=10".
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return key + "=" + value;
        }

        public abstract void setValue(string a_strValue);

        #endregion
    }
}
