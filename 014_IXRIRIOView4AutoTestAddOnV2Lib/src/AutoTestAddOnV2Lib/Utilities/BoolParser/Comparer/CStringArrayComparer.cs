/*
 * Supplies the overloads used when the left operand is a list of strings. Equality against a
 * single string treats each list element as a regular expression, list-to-list equality goes to
 * the base ArrayEqual, and In asks SequenceContainsAnother whether the right list contains the
 * left one. Greater and Lesser are single generic methods that throw a TypeException for any right
 * operand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types;
using System.Collections;
using System.Text.RegularExpressions;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer
{
    public class CStringArrayComparer : CBaseComparer<List<string>>
    {



        public bool Equal<X, U>(List<string> x, List<object> y)
        { return ArrayEqual(x, y); }

        public bool Equal<X, Y>(List<string> x, CNullType y)
        { return false; }

        public bool Equal<X, Y>(List<string> x, List<CNullType> y)
        { return false; }

        /// <summary>
        /// Every element must match somewhere in y, since the patterns are unanchored: ["ab", "^x"]
        /// equals "xab". An empty list equals any string, and an element that is not a valid
        /// pattern makes Regex throw.
        /// </summary>
        public bool Equal<X, Y>(List<string> x, string y)
        { return x.All(xValue => Regex.IsMatch(y, xValue)); }

        public bool Equal<X, Y>(List<string> x, List<string> y)
        { return ArrayEqual(x, y); }

        public bool Equal<X, Y>(List<string> x, double y)
        { return false; }

        public bool Equal<X, Y>(List<string> x, List<double> y)
        { return false; }

        public bool Equal<X, Y>(List<string> x, CRange y)
        { return false; }

        public bool Equal<X, Y>(List<string> x, bool y)
        { return false; }

        public bool Equal<X, Y>(List<string> x, List<bool> y)
        { return false; }

        /// <summary>
        /// Being generic in Y, this one method covers every right operand type; y?.GetType() gives
        /// the runtime type name, or null when y is null.
        /// </summary>
        public bool Greater<X, Y>(List<string> x, Y y)
        { throw new TypeException(CBaseComparer<List<string>>.NotSupportedOperationError(">", "StringArray", y?.GetType().Name)); }

        public bool Lesser<X, Y>(List<string> x, Y y)
        { throw new TypeException(CBaseComparer<List<string>>.NotSupportedOperationError("<", "StringArray", y?.GetType().Name)); }

        public bool In<X, Y>(List<string> x, object y)
        { throw new TypeException(CBaseComparer<List<string>>.NotSupportedOperationError("in", "StringArray", "NoneType")); }

        public bool In<X, Y>(List<string> x, List<object> y)
        { return SequenceContainsAnother(y, x); }

        /// <summary>
        /// A single string right operand gives false rather than an error.
        /// </summary>
        public bool In<X, Y>(List<string> x, string y)
        { return false; }

        public bool In<X, Y>(List<string> x, List<string> y)
        { return SequenceContainsAnother(y, x); }

        public bool In<X, Y>(List<string> x, double y)
        { throw new TypeException(CBaseComparer<List<string>>.NotSupportedOperationError("in", "StringArray", "Number")); }

        public bool In<X, Y>(List<string> x, List<double> y)
        { return false; }

        public bool In<X, Y>(List<string> x, CRange y)
        { return false; }

        public bool In<X, Y>(List<string> x, bool y)
        { throw new TypeException(CBaseComparer<List<string>>.NotSupportedOperationError("in", "StringArray", "Boolean")); }

        public bool In<X, Y>(List<string> x, List<bool> y)
        { return false; }
    }
}
