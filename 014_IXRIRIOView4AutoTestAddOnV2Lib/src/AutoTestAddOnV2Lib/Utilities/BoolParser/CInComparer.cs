/*
 * Generic helper whose In check returns false for every pair of arguments.
 */
namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser
{
    public class CInComparer<T, U>
    {
        public static bool In(T x, U y)
        {
            return false;
        }
    }
}
