namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// Both grid directions are drawn unless switched off.
    /// </summary>
    public class CGridMetaData
    {
        /// <summary>Colour as text, as IGraphMetaData.color.</summary>
        public string color { get; set; } = "";
        public bool showXGrid { get; set; } = true;
        public bool showYGrid { get; set; } = true;
    }
}
