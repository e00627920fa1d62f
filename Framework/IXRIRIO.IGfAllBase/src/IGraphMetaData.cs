namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// Names, number formats and colour of a graph, kept apart from how it is drawn.
    /// </summary>
    public interface IGraphMetaData
    {
        string graphName { get; set; }
        string graphShortName { get; set; }
        string fixedXFormatString { get; set; }
        string fixedYFormatString { get; set; }

        /// <summary>Colour as text ("#AARRGGBB", "#RRGGBB" or a colour name).</summary>
        string color { get; set; }

        /// <summary>False for a graph that is not drawn.</summary>
        bool isVisible { get; set; }
    }
}
