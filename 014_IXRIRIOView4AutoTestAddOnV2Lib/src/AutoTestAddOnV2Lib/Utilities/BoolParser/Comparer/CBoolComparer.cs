/*
 * Decides equality, ordering and membership when the left operand is a single boolean, with one
 * overload per right operand type. Comparisons against numbers, ranges and other booleans convert
 * through the base comparer's BoolToDouble and compare as doubles. Equality is false against every
 * list, string, range and null value. Membership is false against lists other than doubles and
 * booleans. Several unsupported pairings throw TypeException built from
 * NotSupportedOperationError.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer
{
    public class CBoolComparer : CBaseComparer<bool>
    {

        public bool Equal<X, U>(bool x, List<object> y)
        {
            return false;
        }

        public bool Equal<X, U>(bool x, CNullType y)
        {
            return false;
        }

        public bool Equal<X, U>(bool x, List<CNullType> y)
        {
            return false;
        }

        public bool Equal<X, U>(bool x, string y)
        {
            return false;
        }

        public bool Equal<X, U>(bool x, List<string> y)
        {
            return false;
        }

        public bool Equal<X, U>(bool x, List<double> y)
        {
            return false;
        }

        public bool Equal<X, U>(bool x, CRange y)
        {
            return false;
        }

        public bool Equal<X, U>(bool x, List<bool> y)
        {
            return false;
        }

        public bool Equal<X, U>(bool x, double y)
        {
            // The converted boolean must equal y exactly as a double, so a y off by any fraction
            // never matches.
            return BoolToDouble(x) == y;
        }

        public bool Equal<X, U>(bool x, bool y)
        {
            return x == y;
        }




        public bool Greater<X, U>(bool x, object y)
        {
            throw new TypeException(NotSupportedOperationError(">", "Boolean", y?.GetType().Name));
        }

        public bool Greater<X, U>(bool x, List<object> y)
        {
            throw new TypeException(NotSupportedOperationError(">", "Boolean", y?.GetType().Name));
        }

        public bool Greater<X, U>(bool x, string y)
        {
            throw new TypeException(NotSupportedOperationError(">", "Boolean", "String"));
        }
        public bool Greater<X, U>(bool x, List<string> y)
        {
            throw new TypeException(NotSupportedOperationError(">", "Boolean", "StringArray"));
        }

        public bool Greater<X, U>(bool x, double y)
        {
            // Ordering against a number uses the converted value; under double rules, any
            // comparison with NaN is false.
            return BoolToDouble(x) > y;
        }

        public bool Greater<X, U>(bool x, List<double> y)
        {
            // Ordering a single boolean against a list of doubles returns false, whereas the
            // string and object cases above throw.
            return false;
        }

        public bool Greater<X, U>(bool x, CRange y)
        {
            // The converted value must exceed MaxRangeEvaluated; a value equal to the upper bound
            // gives false.
            return BoolToDouble(x) > y.MaxRangeEvaluated;
        }

        public bool Greater<X, U>(bool x, bool y)
        {
            // Both sides convert through BoolToDouble, so the result depends only on how that
            // mapping orders true and false.
            return BoolToDouble(x) > BoolToDouble(y);
        }

        public bool Greater<X, U>(bool x, List<bool> y)
        {
            return false;
        }


        public bool Lesser<X, U>(bool x, object y)
        {
            throw new TypeException(NotSupportedOperationError("<", "Boolean", y?.GetType().Name));
        }

        public bool Lesser<X, U>(bool x, List<object> y)
        {
            throw new TypeException(NotSupportedOperationError("<", "Boolean", y?.GetType().Name));
        }

        public bool Lesser<X, U>(bool x, string y)
        {
            throw new TypeException(NotSupportedOperationError("<", "Boolean", "String"));
        }

        public bool Lesser<X, U>(bool x, List<string> y)
        {
            throw new TypeException(NotSupportedOperationError("<", "Boolean", "StringArray"));
        }

        public bool Lesser<X, U>(bool x, double y)
        {
            return BoolToDouble(x) < y;
        }

        public bool Lesser<X, U>(bool x, List<double> y)
        {
            return false;
        }

        public bool Lesser<X, U>(bool x, CRange y)
        {
            // Strictly below MinRangeEvaluated; equal to the lower bound gives false.
            return BoolToDouble(x) < y.MinRangeEvaluated;
        }

        public bool Lesser<X, U>(bool x, bool y)
        {
            return BoolToDouble(x) < BoolToDouble(y);
        }

        public bool Lesser<X, U>(bool x, List<bool> y)
        {
            return false;
        }

        public bool In<X, U>(bool x, object y)
        {
            // The message names NoneType regardless of the runtime type of y.
            throw new TypeException(NotSupportedOperationError("in", "Boolean", "NoneType"));
        }

        public bool In<X, U>(bool x, List<object> y)
        {
            return false;
        }

        public bool In<X, U>(bool x, string y)
        {
            return false;
        }

        public bool In<X, U>(bool x, List<string> y)
        {
            return false;
        }

        public bool In<X, U>(bool x, double y)
        {
            throw new TypeException(NotSupportedOperationError("in", "Boolean", "Number"));
        }

        public bool In<X, U>(bool x, List<double> y)
        {
            // Converts x once and looks for an exactly equal double with List.Contains.
            return y.Contains(BoolToDouble(x));
        }

        public bool In<X, U>(bool x, CRange y)
        {
            // Both bounds are inclusive: a converted value equal to MinRangeEvaluated or
            // MaxRangeEvaluated counts as in range.
            return BoolToDouble(x) >= y.MinRangeEvaluated && BoolToDouble(x) <= y.MaxRangeEvaluated;
        }

        public bool In<X, U>(bool x, bool y)
        {
            throw new TypeException(NotSupportedOperationError("in", "Boolean", "Boolean"));
        }

        public bool In<X, U>(bool x, List<bool> y)
        {
            // Direct boolean membership without conversion; an empty list gives false.
            return y.Contains(x);
        }
    }
}
