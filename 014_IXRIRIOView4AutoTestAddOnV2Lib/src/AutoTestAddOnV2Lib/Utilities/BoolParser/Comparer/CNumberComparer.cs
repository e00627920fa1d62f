/*
 * Supplies the overloads used when the left operand is a single number. Equality holds only
 * against another number or a boolean mapped through BoolToDouble; every list, string, range and
 * none right operand gives false. Greater and Lesser order against numbers, booleans and the
 * matching range bound, and throw a TypeException for strings, lists and untyped objects. In
 * searches number, boolean and object lists and inclusive ranges, gives false for strings and
 * string lists, and throws for an untyped object, number or boolean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types;
using System.Collections;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer
{
    public class CNumberComparer : CBaseComparer<double>
    {

        public bool Equal<X, Y>(double x, List<object> y)
        { return false; }

        public bool Equal<X, Y>(double x, CNullType y)
        { return false; }

        public bool Equal<X, Y>(double x, List<CNullType> y)
        { return false; }

        public bool Equal<X, Y>(double x, string y)
        { return false; }

        public bool Equal<X, Y>(double x, List<string> y)
        { return false; }

        public bool Equal<X, Y>(double x, List<double> y)
        { return false; }

        /// <summary>
        /// A number never equals a range, even one it lies inside; range membership is asked with
        /// In.
        /// </summary>
        public bool Equal<X, Y>(double x, CRange y) where Y : CRange
        { return false; }

        public bool Equal<X, Y>(double x, List<bool> y)
        { return false; }

        /// <summary>
        /// Exact double comparison with no tolerance, so 0.1 + 0.2 == 0.3 is false, and NaN equals
        /// nothing, itself included.
        /// </summary>
        public bool Equal<X, Y>(double x, double y)
        { return x == y; }

        /// <summary>
        /// The boolean is turned into a number by BoolToDouble and then compared exactly.
        /// </summary>
        public bool Equal<X, Y>(double x, bool y)
        { return x == BoolToDouble(y); }

        public bool Greater<X, Y>(double x, object y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError(">", "Number", y?.GetType().Name)); }

        public bool Greater<X, Y>(double x, List<object> y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError(">", "Number", y?.GetType().Name)); }

        public bool Greater<X, Y>(double x, string y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError(">", "Number", "String")); }

        public bool Greater<X, Y>(double x, List<string> y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError(">", "Number", "StringArray")); }

        public bool Greater<X, Y>(double x, double y)
        { return x > y; }

        public bool Greater<X, Y>(double x, List<double> y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError(">", "Number", "NumberArray")); }

        /// <summary>
        /// Ordering against a range uses only the bound on its side, e.g. 6 &gt; 1..5 and 0 &lt; 1..5
        /// are true, but 3 &lt; 1..5 is not.
        /// </summary>
        public bool Greater<X, Y>(double x, CRange y)
        { return x > y.MaxRangeEvaluated; }

        /// <summary>
        /// The boolean is mapped through BoolToDouble and ordered like a number.
        /// </summary>
        public bool Greater<X, Y>(double x, bool y)
        { return x > BoolToDouble(y); }

        public bool Greater<X, Y>(double x, List<bool> y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError(">", "Number", "BooleanArray")); }

        public bool Lesser<X, Y>(double x, object y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError("<", "Number", y?.GetType().Name)); }

        public bool Lesser<X, Y>(double x, List<object> y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError("<", "Number", y?.GetType().Name)); }

        public bool Lesser<X, Y>(double x, string y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError("<", "Number", "String")); }

        public bool Lesser<X, Y>(double x, List<string> y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError("<", "Number", "StringArray")); }

        public bool Lesser<X, Y>(double x, double y)
        { return x < y; }

        public bool Lesser<X, Y>(double x, List<double> y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError("<", "Number", "NumberArray")); }

        public bool Lesser<X, Y>(double x, CRange y)
        { return x < y.MinRangeEvaluated; }

        public bool Lesser<X, Y>(double x, bool y)
        { return x < BoolToDouble(y); }

        public bool Lesser<X, Y>(double x, List<bool> y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError("<", "Number", "BooleanArray")); }

        public bool In<X, Y>(double x, object y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError("in", "Number", "NoneType")); }

        /// <summary>
        /// x is boxed as a double, so List.Contains matches only boxed doubles of equal value; an
        /// element holding the integer 3 does not match 3.0.
        /// </summary>
        public bool In<X, Y>(double x, List<object> y)
        { return y.Contains(x); }

        public bool In<X, Y>(double x, string y)
        { return false; }

        public bool In<X, Y>(double x, List<string> y)
        { return false; }

        /// <summary>
        /// A single number is not a container, so in between two numbers throws instead of testing
        /// equality.
        /// </summary>
        public bool In<X, Y>(double x, double y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError("in", "Number", "Number")); }

        /// <summary>
        /// List.Contains uses double.Equals, so an element must equal x exactly, and unlike == a
        /// NaN x is found in a list that holds NaN.
        /// </summary>
        public bool In<X, Y>(double x, List<double> y)
        { return y.Contains(x); }

        /// <summary>
        /// Both bounds are inclusive: with 1..5, 1 and 5 are in, 0.5 and 5.5 are not.
        /// </summary>
        public bool In<X, Y>(double x, CRange y)
        { return ((x >= y.MinRangeEvaluated) && (x <= y.MaxRangeEvaluated)); }

        public bool In<X, Y>(double x, bool y)
        { throw new TypeException(CBaseComparer<double>.NotSupportedOperationError("in", "Number", "Boolean")); }

        /// <summary>
        /// Booleans are mapped through BoolToDouble before the search, so the result depends on
        /// which numbers that mapping yields.
        /// </summary>
        public bool In<X, Y>(double x, List<bool> y)
        { return y.Select(y_ => BoolToDouble(y_)).Contains(x); }
    }
}
