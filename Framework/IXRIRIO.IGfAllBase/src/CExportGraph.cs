namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// A graph without a view, for exports: its names and formats come from its meta data.
    /// </summary>
    public abstract class CExportGraph : IValueTableGraph
    {
        protected CExportGraph(IGraphMetaData a_graphMetaData, CAxeBound a_axeBound)
        {
            graphMetaData = a_graphMetaData;
            axeBound = a_axeBound;
        }

        public IGraphMetaData graphMetaData { get; private set; }

        public CAxeBound axeBound { get; private set; }

        public string graphName
        {
            // Names and formats are read from the meta data on each access.
            get { return graphMetaData.graphName; }
        }

        public string fixedXFormatString
        {
            get { return graphMetaData.fixedXFormatString; }
        }

        public string fixedYFormatString
        {
            get { return graphMetaData.fixedYFormatString; }
        }

        IAxeCore IAxeBound.xAxeCore
        {
            get { return axeBound.xAxeCore; }
            // Setting an axis core that is not a CPureAxeCore throws an InvalidCastException.
            set { axeBound.xAxeCore = (CPureAxeCore)value; }
        }

        IAxeCore IAxeBound.yAxeCore
        {
            get { return axeBound.yAxeCore; }
            set { axeBound.yAxeCore = (CPureAxeCore)value; }
        }

        public abstract int pointCount { get; }

        public abstract IValueTablePoint getPoint(int a_nIndex);
    }
}
