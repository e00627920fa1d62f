namespace IXRIRIO.IGfAllBase
{
    public class CPointLineGraphMetaData
    {
        /// <summary>Colour of the drawn points as text, as IGraphMetaData.color.</summary>
        public string drawPointColor { get; set; } = "";
        public TLineConnectStyle lineConnectStyle { get; set; }
        public TDrawPointStyles drawPointStyle { get; set; }
    }
}
