/*
 * Supplies the overloads used when the left operand is the none value, with the right operand's
 * type picking the overload. Every Equal overload returns false, so none never equals any value
 * here, lists and ranges included. Greater and Lesser never compare: each throws a TypeException
 * whose message carries the operator and the operand type names. In gives a real answer only for a
 * list of objects, returns false for other list, string and range operands, and throws for a
 * single number, boolean or untyped object. The type parameters X and Y are not used in any body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer
{
    public class CNoneComparer : CBaseComparer<object>
    {
        /// <summary>
        /// Returns false even if the list holds a null or CNullType element; membership of none in
        /// a list is answered by In instead.
        /// </summary>
        public bool Equal<X, Y>(CNullType x, List<object> y)
        { return false; }

        public bool Equal<X, Y>(object x, List<CNullType> y)
        { return false; }

        public bool Equal<X, Y>(object x, string y)
        { return false; }

        public bool Equal<X, Y>(object x, List<string> y)
        { return false; }

        public bool Equal<X, Y>(object x, List<double> y)
        { return false; }

        public bool Equal<X, Y>(object x, CRange y)
        { return false; }

        public bool Equal<X, Y>(object x, List<bool> y)
        { return false; }

        public bool Equal<X, Y>(object x, double y)
        { return false; }

        public bool Equal<X, Y>(object x, bool y)
        { return false; }

        /// <summary>
        /// Uses the null-conditional on both operands, so a null operand passes a null type name to
        /// NotSupportedOperationError instead of failing before the TypeException is built.
        /// </summary>
        public bool Greater<X, Y>(object x, object y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError(">", x?.GetType().Name, y?.GetType().Name)); }

        public bool Greater<X, Y>(object x, List<object> y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError(">", x?.GetType().Name, y.GetType().Name)); }

        public bool Greater<X, Y>(object x, string y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError(">", x?.GetType().Name, y.GetType().Name)); }

        public bool Greater<X, Y>(object x, List<string> y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError(">", x?.GetType().Name, y.GetType().Name)); }

        public bool Greater<X, Y>(object x, double y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError(">", x?.GetType().Name, y.GetType().Name)); }

        public bool Greater<X, Y>(object x, List<double> y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError(">", x?.GetType().Name, y.GetType().Name)); }

        public bool Greater<X, Y>(object x, CRange y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError(">", x?.GetType().Name, y.GetType().Name)); }

        public bool Greater<X, Y>(object x, bool y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError(">", x?.GetType().Name, y.GetType().Name)); }

        public bool Greater<X, Y>(object x, List<bool> y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError(">", x?.GetType().Name, y.GetType().Name)); }

        /// <summary>
        /// Mirrors the Greater overloads with the "&lt;" operator; every right operand type throws.
        /// </summary>
        public bool Lesser<X, Y>(object x, object y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError("<", x?.GetType().Name, y?.GetType().Name)); }

        public bool Lesser<X, Y>(object x, List<object> y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError("<", x?.GetType().Name, y.GetType().Name)); }

        public bool Lesser<X, Y>(object x, string y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError("<", x?.GetType().Name, y.GetType().Name)); }

        public bool Lesser<X, Y>(object x, List<string> y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError("<", x?.GetType().Name, y.GetType().Name)); }

        public bool Lesser<X, Y>(object x, double y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError("<", x?.GetType().Name, y.GetType().Name)); }

        public bool Lesser<X, Y>(object x, List<double> y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError("<", x?.GetType().Name, y.GetType().Name)); }

        public bool Lesser<X, Y>(object x, CRange y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError("<", x?.GetType().Name, y.GetType().Name)); }

        public bool Lesser<X, Y>(object x, bool y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError("<", x?.GetType().Name, y.GetType().Name)); }

        public bool Lesser<X, Y>(object x, List<bool> y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError("<", x?.GetType().Name, y.GetType().Name)); }

        /// <summary>
        /// Two untyped operands are rejected, and the message names both sides as NoneType whatever
        /// their runtime types are.
        /// </summary>
        public bool In<X, Y>(object x, object y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError("in", "NoneType", "NoneType")); }

        /// <summary>
        /// List.Contains uses default equality, so a null x matches a null element and otherwise x
        /// must equal an element by its Equals, e.g. a null x in [null, 1] is true.
        /// </summary>
        public bool In<X, Y>(object x, List<object> y)
        { return y.Contains(x); }

        /// <summary>
        /// String, list and range right operands give false rather than an error, unlike the single
        /// number and boolean cases below, which throw.
        /// </summary>
        public bool In<X, Y>(object x, string y)
        { return false; }

        public bool In<X, Y>(object x, List<string> y)
        { return false; }

        public bool In<X, Y>(object x, double y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError("in", "NoneType", "Number")); }

        public bool In<X, Y>(object x, List<double> y)
        { return false; }

        public bool In<X, Y>(object x, CRange y)
        { return false; }

        public bool In<X, Y>(object x, bool y)
        { throw new TypeException(CBaseComparer<object>.NotSupportedOperationError("in", "NoneType", "Boolean")); }

        public bool In<X, Y>(object x, List<bool> y)
        { return false; }
    }
}
