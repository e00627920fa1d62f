namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.ExecutionTests.Logging;

/// <summary>
/// Two execution parameters are the same when they stand for the same parameter row of the test
/// (its id), so a step finds its place again after the list was reordered.
/// </summary>
public class CExecutionParameterEqualityComparerByIndex<T> : IEqualityComparer<T> where T : CExecutionParameterBase
{
    public bool Equals(T a_X, T a_Y)
    {
        if (ReferenceEquals(a_X, a_Y))
        {
            return true;
        }
        return a_X != null && a_Y != null && a_X.ParameterItem?.id == a_Y.ParameterItem?.id;
    }

    public int GetHashCode(T a_Parameter)
    {
        return a_Parameter.ParameterItem?.id ?? 0;
    }
}
