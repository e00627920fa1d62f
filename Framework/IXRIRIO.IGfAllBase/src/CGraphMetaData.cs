namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// By default the texts and formats are empty and the graph is visible. An empty format makes
    /// the exporter use round-trip output.
    /// </summary>
    public class CGraphMetaData : IGraphMetaData
    {
        public string graphName { get; set; } = "";
        public string graphShortName { get; set; } = "";
        public string fixedXFormatString { get; set; } = "";
        public string fixedYFormatString { get; set; } = "";
        public string color { get; set; } = "";
        public bool isVisible { get; set; } = true;
    }
}
