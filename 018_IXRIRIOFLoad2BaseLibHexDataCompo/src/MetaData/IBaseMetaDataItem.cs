namespace IXRIRIO.FLoad2BaseLib.HexDataComponents.MetaData
{
    /// <summary>
    /// Abstract base interface for meta data items within IXRIRIO HEX files.
    /// </summary>
    public interface IBaseMetaDataItem
    {
        #region Public properties, methods and overrides

        /// <summary>
        /// Gets the key to access stored meta data values.
        /// </summary>
        string key { get; }

        /// <summary>
        /// Parses the text into the typed value. Depending on the item, a repeated call either
        /// replaces the value or adds to it.
        /// </summary>
        void setValue(string a_strValue);

        #endregion
    }
}
