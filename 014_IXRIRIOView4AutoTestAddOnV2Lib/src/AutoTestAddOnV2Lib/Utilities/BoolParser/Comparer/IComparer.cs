namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer;

/// <summary>
/// Comparison primitives used by the boolean parser; the generic operands may be of different
/// types.
/// </summary>
public interface IComparer
{
    /// <summary>
    /// The smallest evaluation of an equateable statement
    /// </summary>
    public bool Equal<X, Y>(X x, Y y);


    /// <summary>
    /// The smallest evaluation of an greater statement.
    /// </summary>
    public bool Greater<X, Y>(X x, Y y);

    /// <summary>
    /// Strict less-than, the counterpart of Greater.
    /// </summary>
    public bool Lesser<X, Y>(X x, Y y);

    /// <summary>
    /// Boundary greater evalutor. Inclusive, &gt;=
    /// </summary>
    public bool GreaterEqual<X, Y>(X x, Y y);

    /// <summary>
    /// Boundary lesser evalutor. Inclusive, &lt;=
    /// </summary>
    public bool LesserEqual<X, Y>(X x, Y y);

    /// <summary>
    /// Counterpart of Equal.
    /// </summary>
    public bool NotEqual<X, Y>(X x, Y y);
}
