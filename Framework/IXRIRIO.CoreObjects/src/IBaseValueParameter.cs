namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A numeric parameter.
    /// </summary>
    public interface IBaseValueParameter : IBaseParameter
    {
        /// <summary>The step by which the value is changed.</summary>
        double stepWidth { get; }
    }
}
