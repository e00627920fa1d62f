using System.Collections.ObjectModel;

namespace IXRIRIO.IGfAllBase
{
    /// <summary>
    /// The bars of a bar graph (histogram) and the colour of their border.
    /// </summary>
    public class CBarGraphData
    {
        public ObservableCollection<TBarGraphValue> values { get; set; } = new ObservableCollection<TBarGraphValue>();

        /// <summary>Colour as text, as IGraphMetaData.color.</summary>
        public string borderColor { get; set; } = "";
    }
}
