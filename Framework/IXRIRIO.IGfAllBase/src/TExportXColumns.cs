namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// The x columns of an export: one for all graphs (the x values of all graphs merged), one
    /// before each graph's y column, or one with the row numbers.
    /// </summary>
    public enum TExportXColumns
    {
        ONE_X_COLUMN,
        EACH_GRAPH_HAS_SEPERATE_XCOLUMN,
        SEQUENCE
    }
}
