namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// How a file or device of another version than the loaded one is taken over.
    /// </summary>
    public enum VersionConversionMode
    {
        /// <summary>
        /// Convert and tell the user when a compatible range was used.
        /// </summary>
        inform,

        /// <summary>
        /// Convert without telling the user.
        /// </summary>
        ignore
    }
}
