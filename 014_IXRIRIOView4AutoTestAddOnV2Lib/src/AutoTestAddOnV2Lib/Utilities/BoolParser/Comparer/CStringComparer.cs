/*
 * Supplies the overloads used when the left operand is a single string. Equality is ordinal string
 * equality, either with one string or with every element of a string list, and In tests substring
 * or element membership. Greater and Lesser throw a TypeException for any right operand, and In
 * throws for an untyped, number or boolean right operand; other unsupported pairs give false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types;
using System.Collections;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer
{
    public class CStringComparer : CBaseComparer<string>
    {
        public bool Equal<X, Y>(string x, List<object> y)
        { return false; }

        public bool Equal<X, Y>(string x, CNullType y)
        { return false; }

        public bool Equal<X, Y>(string x, List<CNullType> y)
        { return false; }

        public bool Equal<X, Y>(string x, string y)
        { return x == y; }

        /// <summary>
        /// All is true for an empty list, so any string equals []; otherwise each element must be
        /// identical, e.g. "a" equals ["a", "a"] but not ["a", "b"].
        /// </summary>
        public bool Equal<X, Y>(string x, List<string> y)
        { return y.All(yValue => x == yValue); }

        public bool Equal<X, Y>(string x, double y)
        { return false; }

        public bool Equal<X, Y>(string x, List<double> y)
        { return false; }

        public bool Equal<X, Y>(string x, CRange y)
        { return false; }

        public bool Equal<X, Y>(string x, bool y)
        { return false; }

        public bool Equal<X, Y>(string x, List<bool> y)
        { return false; }

        public bool Greater<X, Y>(string x, Y y)
        { throw new TypeException(CBaseComparer<string>.NotSupportedOperationError(">", "String", y?.GetType().Name)); }

        public bool Lesser<X, Y>(string x, Y y)
        { throw new TypeException(CBaseComparer<string>.NotSupportedOperationError("<", "String", y?.GetType().Name)); }

        public bool In<X, Y>(string x, object y)
        { throw new TypeException(CBaseComparer<string>.NotSupportedOperationError("in", "String", "NoneType")); }

        /// <summary>
        /// Matches an element only when it is a string of equal value, since a string's Equals
        /// compares content.
        /// </summary>
        public bool In<X, Y>(string x, List<object> y)
        { return y.Contains(x); }

        /// <summary>
        /// String.Contains is an ordinal substring test, so "ab" in "cabd" is true and an empty x
        /// is in every string.
        /// </summary>
        public bool In<X, Y>(string x, string y)
        { return y.Contains(x); }

        public bool In<X, Y>(string x, List<string> y)
        { return y.Contains(x); }

        public bool In<X, Y>(string x, double y)
        { throw new TypeException(CBaseComparer<string>.NotSupportedOperationError("in", "String", "Number")); }

        public bool In<X, Y>(string x, List<double> y)
        { return false; }

        public bool In<X, Y>(string x, CRange y)
        { return false; }

        public bool In<X, Y>(string x, bool y)
        { throw new TypeException(CBaseComparer<string>.NotSupportedOperationError("in", "String", "Boolean")); }

        public bool In<X, Y>(string x, List<bool> y)
        { return false; }
    }
}
