namespace IXRIRIO.IGfWPF
{
    /// <summary>
    /// The foreground panel of a graph control, which holds its graphs.
    /// </summary>
    public partial class CXMarkMainGraphPanel : CMainGraphPanel
    {
    }
}
