/*
 * Decides equality, greater-than, less-than and membership when the left operand is a list of
 * booleans, with one overload per kind of right operand. Overload resolution on the right
 * operand's static type picks the rule. Numeric comparisons first map each boolean through the
 * base comparer's BoolToDouble. Some unsupported pairings throw TypeException with a message from
 * NotSupportedOperationError, while others just return false.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer
{
    public class CBoolArrayComparer : CBaseComparer<List<bool>>
    {

        public bool Equal<X, U>(List<bool> x, List<object> y)
        {
            // Lists of mixed objects are handed to the base comparer's ArrayEqual rather than
            // compared element by element here.
            return ArrayEqual(x, y);
        }

        public bool Equal<X, U>(List<bool> x, CNullType y)
        {
            return false;
        }

        public bool Equal<X, U>(List<bool> x, List<CNullType> y)
        {
            return false;
        }

        public bool Equal<X, U>(List<bool> x, string y)
        {
            return false;
        }

        public bool Equal<X, U>(List<bool> x, List<string> y)
        {
            return false;

        }

        public bool Equal<X, U>(List<bool> x, double y)
        {
            return false;
        }

        public bool Equal<X, U>(List<bool> x, List<double> y)
        {
            // The count check returns false for lists of different lengths before any conversion.
            // For equal lengths, SequenceEqual compares each converted boolean with the double at
            // the same position using exact double equality.
            if (y.Count == x.Count)
            {
                return x.Select(a => BoolToDouble(a)).SequenceEqual(y);
            }
            return false;
        }

        public bool Equal<X, U>(List<bool> x, CRange y)
        {
            // Equality against a range means every converted element lies within the inclusive
            // bounds MinRangeEvaluated to MaxRangeEvaluated. An empty list yields true, because
            // All over no elements is true.
            return x.Select(a => BoolToDouble(a)).All(c => c >= y.MinRangeEvaluated && c <= y.MaxRangeEvaluated);
        }

        public bool Equal<X, U>(List<bool> x, bool y)
        {
            return false;
        }

        public bool Equal<X, U>(List<bool> x, List<bool> y)
        {
            // Order matters: lists holding the same values in a different order, or of different
            // lengths, are unequal.
            return x.SequenceEqual(y);
        }




        public bool Greater<X, U>(List<bool> x, object y)
        {
            // The message names the runtime type of y, or passes null when y is null.
            throw new TypeException(NotSupportedOperationError(">", "BooleanArray", y?.GetType().Name));
        }

        public bool Greater<X, U>(List<bool> x, List<object> y)
        {
            throw new TypeException(NotSupportedOperationError(">", "BooleanArray", y?.GetType().Name));
        }

        public bool Greater<X, U>(List<bool> x, string y)
        {
            throw new TypeException(NotSupportedOperationError(">", "BooleanArray", "String"));
        }

        public bool Greater<X, U>(List<bool> x, List<string> y)
        {
            throw new TypeException(NotSupportedOperationError(">", "BooleanArray", "StringArray"));
        }

        public bool Greater<X, U>(List<bool> x, double y)
        {
            throw new TypeException(NotSupportedOperationError(">", "BooleanArray", "Number"));
        }

        public bool Greater<X, U>(List<bool> x, List<double> y)
        {
            // Zip pairs elements only up to the shorter list, so extra elements on either side are
            // ignored. For example, three booleans against two doubles compare just two pairs, and
            // an empty list on either side yields true.
            return x.Select(a => BoolToDouble(a)).Zip(y).All(xy => xy.Item1 > xy.Item2);
        }

        public bool Greater<X, U>(List<bool> x, CRange y)
        {
            // Every converted element must exceed MaxRangeEvaluated, so an element equal to the
            // upper bound fails.
            return x.Select(a => BoolToDouble(a)).All(c => c > y.MaxRangeEvaluated);
        }

        public bool Greater<X, U>(List<bool> x, bool y)
        {
            throw new TypeException(NotSupportedOperationError(">", "BooleanArray", "Boolean"));
        }

        public bool Greater<X, U>(List<bool> x, List<bool> y)
        {
            // A pair counts only when the left value is true and the right is false. So [true,
            // true] > [false, false] is true, but [true, false] > [false, false] is false.
            return x.Zip(y).All(xy => xy.Item1 && !xy.Item2);
        }




        public bool Lesser<X, U>(List<bool> x, object y)
        {
            throw new TypeException(NotSupportedOperationError("<", "BooleanArray", y?.GetType().Name));
        }

        public bool Lesser<X, U>(List<bool> x, List<object> y)
        {
            throw new TypeException(NotSupportedOperationError("<", "BooleanArray", y?.GetType().Name));
        }

        public bool Lesser<X, U>(List<bool> x, string y)
        {
            throw new TypeException(NotSupportedOperationError("<", "BooleanArray", "String"));
        }

        public bool Lesser<X, U>(List<bool> x, List<string> y)
        {
            throw new TypeException(NotSupportedOperationError("<", "BooleanArray", "StringArray"));
        }

        public bool Lesser<X, U>(List<bool> x, double y)
        {
            throw new TypeException(NotSupportedOperationError("<", "BooleanArray", "Number"));
        }

        public bool Lesser<X, U>(List<bool> x, List<double> y)
        {
            return x.Select(a => BoolToDouble(a)).Zip(y).All(xy => xy.Item1 < xy.Item2);
        }

        public bool Lesser<X, U>(List<bool> x, CRange y)
        {
            return x.Select(a => BoolToDouble(a)).All(c => c < y.MinRangeEvaluated);
        }

        public bool Lesser<X, U>(List<bool> x, bool y)
        {
            throw new TypeException(NotSupportedOperationError("<", "BooleanArray", "Boolean"));
        }

        public bool Lesser<X, U>(List<bool> x, List<bool> y)
        {
            // Each pair needs false on the left and true on the right, so any equal pair makes the
            // result false.
            return x.Zip(y).All(xy => !xy.Item1 && xy.Item2);
        }




        public bool In<X, U>(List<bool> x, object y)
        {
            // The message names NoneType as the right operand whatever the runtime type of y is.
            throw new TypeException(NotSupportedOperationError("in", "BooleanArray", "NoneType"));
        }

        public bool In<X, U>(List<bool> x, List<object> y)
        {
            // Arguments are swapped so the right-hand list y is searched for x through the base
            // comparer's SequenceContainsAnother; the other list overloads below do the same.
            return SequenceContainsAnother(y, x);
        }

        public bool In<X, U>(List<bool> x, string y)
        {
            return false;
        }

        public bool In<X, U>(List<bool> x, List<string> y)
        {
            return SequenceContainsAnother(y, x);
        }

        public bool In<X, U>(List<bool> x, double y)
        {
            throw new TypeException(NotSupportedOperationError("in", "BooleanArray", "Number"));
        }

        public bool In<X, U>(List<bool> x, List<double> y)
        {
            return SequenceContainsAnother(y, x);
        }

        public bool In<X, U>(List<bool> x, CRange y)
        {
            // Same inclusive range test as Equal against a range.
            return x.Select(x_ => BoolToDouble(x_)).All(x_ => x_ >= y.MinRangeEvaluated && x_ <= y.MaxRangeEvaluated);
        }

        public bool In<X, U>(List<bool> x, bool y)
        {
            throw new TypeException(NotSupportedOperationError("in", "BooleanArray", "Boolean"));
        }

        public bool In<X, U>(List<bool> x, List<bool> y)
        {
            return SequenceContainsAnother(y, x);
        }
    }
}
