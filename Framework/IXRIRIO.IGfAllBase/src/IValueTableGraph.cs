namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// A graph whose points a value table lists, one column of y values for each graph.
    /// </summary>
    public interface IValueTableGraph : IAxeBound
    {
        string graphName { get; }
        string fixedXFormatString { get; }
        string fixedYFormatString { get; }
        int pointCount { get; }
        IValueTablePoint getPoint(int a_nIndex);
    }
}
