namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// A point-line graph for exports: its points come from a data core.
    /// </summary>
    public class CExportPointLineGraph : CExportGraph
    {
        public CExportPointLineGraph(IDataCore a_dataCore, IGraphMetaData a_graphMetaData, CAxeBound a_axeBound)
            : base(a_graphMetaData, a_axeBound)
        {
            dataCore = a_dataCore;
        }

        public IDataCore dataCore { get; private set; }

        public override int pointCount
        {
            get { return dataCore.graphPoints.Count; }
        }

        public override IValueTablePoint getPoint(int a_nIndex)
        {
            return dataCore.graphPoints[a_nIndex];
        }
    }
}
