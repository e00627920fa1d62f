namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// A bar graph for exports: a point for each bar (x and height).
    /// </summary>
    public class CExportBarGraph : CExportGraph
    {
        public CExportBarGraph(CBarGraphData a_barGraphData, IGraphMetaData a_graphMetaData, CAxeBound a_axeBound)
            : base(a_graphMetaData, a_axeBound)
        {
            barGraphData = a_barGraphData;
        }

        public CBarGraphData barGraphData { get; private set; }

        public override int pointCount
        {
            get { return barGraphData.values.Count; }
        }

        public override IValueTablePoint getPoint(int a_nIndex)
        {
            TBarGraphValue value = barGraphData.values[a_nIndex];
            return new TGraphPoint() { x = value.x, y = value.y, isVisible = true };
        }
    }
}
