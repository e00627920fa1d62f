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
    }
}
