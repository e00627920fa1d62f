namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// How the characters of a string parameter are stored in the device.
    /// </summary>
    public enum StringType
    {
        ASCII,
        UTF8,
        UTF16
    }
}
