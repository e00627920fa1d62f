/*
 * Supplies the overloads used when the left operand is a list of numbers. Equality is element-wise
 * against number, boolean or object lists, and against a range means every element lies inside it.
 * Ordering delegates to the base ArrayGreater and ArrayLesser for number and boolean lists and
 * checks every element against one bound of a range, but throws a TypeException against a number,
 * boolean, string, string list, object list or untyped object. In asks SequenceContainsAnother
 * whether the right list contains the left one, or checks every element against a range, and
 * throws for an untyped object, number or boolean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types;
using System.Collections;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer
{
    public class CNumberArrayComparer : CBaseComparer<List<double>>
    {



        public bool Equal<X, U>(List<double> x, List<object> y)
        { return ArrayEqual(x, y); }

        public bool Equal<X, Y>(List<double> x, CNullType y)
        { return false; }

        public bool Equal<X, Y>(List<double> x, List<CNullType> y)
        { return false; }

        public bool Equal<X, Y>(List<double> x, string y)
        { return false; }

        public bool Equal<X, Y>(List<double> x, List<string> y)
        { return false; }

        public bool Equal<X, Y>(List<double> x, double y)
        { return false; }

        /// <summary>
        /// SequenceEqual compares in order with double equality, so [1, 2] equals [1, 2] but not
        /// [2, 1]; the Count check only rejects lists of different length before walking them.
        /// </summary>
        public bool Equal<X, Y>(List<double> x, List<double> y)
        { return (y.Count == x.Count) && x.SequenceEqual(y); }

        /// <summary>
        /// Both bounds are inclusive and All is true for an empty list, so [] equals any range and
        /// [1, 5] equals 1..5.
        /// </summary>
        public bool Equal<X, Y>(List<double> x, CRange y)
        { return x.All(a => (a >= y.MinRangeEvaluated) && (a <= y.MaxRangeEvaluated)); }

        public bool Equal<X, Y>(List<double> x, bool y)
        { return false; }

        /// <summary>
        /// Each boolean is turned into a number by BoolToDouble before the ordered comparison, so
        /// the lists must also have the same length.
        /// </summary>
        public bool Equal<X, Y>(List<double> x, List<bool> y)
        { return x.SequenceEqual(y.Select(yBool => BoolToDouble(yBool))); }

        public bool Greater<X, Y>(List<double> x, object y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError(">", "NumberArray", y?.GetType().Name)); }

        public bool Greater<X, Y>(List<double> x, List<object> y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError(">", "NumberArray", y?.GetType().Name)); }

        public bool Greater<X, Y>(List<double> x, string y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError(">", "NumberArray", "String")); }

        public bool Greater<X, Y>(List<double> x, List<string> y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError(">", "NumberArray", "StringArray")); }

        public bool Greater<X, Y>(List<double> x, double y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError(">", "NumberArray", "Number")); }

        public bool Greater<X, Y>(List<double> x, List<double> y)
        { return ArrayGreater(x, y); }

        /// <summary>
        /// Only the upper bound matters: [6, 7] &gt; 1..5 is true, [4, 7] &gt; 1..5 is not, and an
        /// empty list is always greater.
        /// </summary>
        public bool Greater<X, Y>(List<double> x, CRange y)
        { return x.All(a => (a > y.MaxRangeEvaluated)); }

        public bool Greater<X, Y>(List<double> x, bool y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError(">", "NumberArray", "Boolean")); }

        public bool Greater<X, Y>(List<double> x, List<bool> y)
        { return ArrayGreater(x, y); }

        public bool Lesser<X, Y>(List<double> x, object y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError("<", "NumberArray", y?.GetType().Name)); }

        public bool Lesser<X, Y>(List<double> x, List<object> y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError("<", "NumberArray", y?.GetType().Name)); }

        public bool Lesser<X, Y>(List<double> x, string y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError("<", "NumberArray", "String")); }

        public bool Lesser<X, Y>(List<double> x, List<string> y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError("<", "NumberArray", "StringArray")); }

        public bool Lesser<X, Y>(List<double> x, double y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError("<", "NumberArray", "Number")); }

        public bool Lesser<X, Y>(List<double> x, List<double> y)
        { return ArrayLesser(x, y); }

        /// <summary>
        /// Lesser compares every element against the lower bound only, e.g. [0] &lt; 1..5 is
        /// true.
        /// </summary>
        public bool Lesser<X, Y>(List<double> x, CRange y)
        { return x.All(a => (a < y.MinRangeEvaluated)); }

        public bool Lesser<X, Y>(List<double> x, bool y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError("<", "NumberArray", "Boolean")); }

        public bool Lesser<X, Y>(List<double> x, List<bool> y)
        { return ArrayLesser(x, y); }

        public bool In<X, Y>(List<double> x, object y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError("in", "NumberArray", "NoneType")); }

        /// <summary>
        /// The right operand is passed first to SequenceContainsAnother, so it acts as the
        /// container and x as the part looked for.
        /// </summary>
        public bool In<X, Y>(List<double> x, List<object> y)
        { return SequenceContainsAnother(y, x); }

        /// <summary>
        /// A string right operand gives false instead of an error, while a single number or boolean
        /// right operand throws.
        /// </summary>
        public bool In<X, Y>(List<double> x, string y)
        { return false; }

        public bool In<X, Y>(List<double> x, List<string> y)
        { return false; }

        public bool In<X, Y>(List<double> x, double y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError("in", "NumberArray", "Number")); }

        public bool In<X, Y>(List<double> x, List<double> y)
        { return SequenceContainsAnother(y, x); }

        /// <summary>
        /// Same inclusive check as Equal against a range, so in and == give the same answer here,
        /// e.g. [2, 3] in 1..5 is true.
        /// </summary>
        public bool In<X, Y>(List<double> x, CRange y)
        { return x.All(x_ => ((x_ >= y.MinRangeEvaluated) && (x_ <= y.MaxRangeEvaluated))); }

        public bool In<X, Y>(List<double> x, bool y)
        { throw new TypeException(CBaseComparer<List<double>>.NotSupportedOperationError("in", "NumberArray", "Boolean")); }

        public bool In<X, Y>(List<double> x, List<bool> y)
        { return SequenceContainsAnother(y, x); }
    }
}
