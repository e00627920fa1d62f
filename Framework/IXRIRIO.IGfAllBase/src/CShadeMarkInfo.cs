namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// A shaded area of a graph beyond a threshold: the area, the threshold line and its label,
    /// all against the same axes.
    /// </summary>
    public class CShadeMarkInfo
    {
        public CAxeBound axeBound { get; set; } = new CAxeBound();
        public CShadeBlockData shadeBlockData { get; set; } = new CShadeBlockData();
        public CShadeBlockData lineShadeBlockData { get; set; } = new CShadeBlockData();
        public CAxeBoundTextData textData { get; set; } = new CAxeBoundTextData();
    }
}
