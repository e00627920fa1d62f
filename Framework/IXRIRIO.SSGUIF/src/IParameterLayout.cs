namespace IXRIRIO.SSGUIF
{
    /// <summary>
    /// How graphs show a parameter at first: its colour and value range.
    /// </summary>
    public interface IParameterLayout
    {
        /// <summary>Colour as 32-bit ARGB value.</summary>
        int defaultColor { get; }

        double defaultRangeMin { get; }

        double defaultRangeMax { get; }
    }
}
