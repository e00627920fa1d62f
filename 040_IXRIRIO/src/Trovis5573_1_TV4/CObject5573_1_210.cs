namespace IXRIRIO.Trovis5573_1_TV4
{
    /// <summary>
    /// The configuration data of the 5573-1G for its older configuration versions: the
    /// configuration levels with their function blocks, the shown parameters of the parameter
    /// levels and the plant presets, kept and exchanged with the module tree as CObject5579_210
    /// does for the 55xx controllers of the same memory image.
    /// </summary>
    public class CObject5573_1_210 : CObject5579_210
    {
    }
}
