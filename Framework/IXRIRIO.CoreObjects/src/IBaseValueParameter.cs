namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A numeric parameter.
    /// </summary>
    public interface IBaseValueParameter : IBaseParameter
    {
        /// <summary>The step by which the value is changed.</summary>
        double stepWidth { get; }

        /// <summary>The ANSI C format the value is shown with (e.g. "%.2f").</summary>
        string formatConversion { get; }

        int getDecimalPlaces();

        /// <summary>The raw values a graph of the parameter shows at first; NaN when not given.</summary>
        double defaultRangeMin { get; }
        double defaultRangeMax { get; }
    }
}
