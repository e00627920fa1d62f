namespace IXRIRIO.TrovisCommonSIF.SvdSIF;

/// <summary>
/// Entry in a Trovis5/SVD/SVD-File (except VAR's)
/// </summary>
internal interface ISvdEntry
{
    string fullName { get; }
    uint addr { get; }
    uint mask { get; }
    int shift { get; }
    /// <summary>
    /// Entry that this one belongs to in the description file.
    /// </summary>
    ISvdEntry parent { get; }
}
