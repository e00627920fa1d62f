/*
 * Decides equality, ordering and membership when the left operand is a list of nulls or mixed
 * objects. The Equal overloads take the left side as a list of CNullType, while Greater, Lesser
 * and In take a List<object>. So which overload applies depends on the left operand's static type
 * as well as the right's. Equality with a mixed list goes through ArrayEqual, membership in a list
 * of objects goes through SequenceContainsAnother, and ordering against a list of objects uses
 * counts and null checks. All other pairings return false or throw TypeException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types;


namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer
{
    public class CNoneArrayComparer : CBaseComparer<List<object>>
    {

        public bool Equal<X, Y>(List<CNullType> x, List<object> y)
        {
            // A mixed list on the right is handed to the base comparer's ArrayEqual.
            return ArrayEqual(x, y);
        }

        public bool Equal<X, Y>(List<CNullType> x, CNullType y)
        {
            // A list of nulls never equals a single null value.
            return false;
        }

        public bool Equal<X, Y>(List<CNullType> x, List<CNullType> y)
        {
            // Only lengths are compared, not elements. Two three-element lists are equal, lists of
            // two and three elements are not, and two empty lists are equal.
            return x.Count == y.Count;
        }

        public bool Equal<X, Y>(List<CNullType> x, string y)
        {
            return false;
        }

        public bool Equal<X, Y>(List<CNullType> x, List<string> y)
        {
            return false;
        }


        public bool Equal<X, Y>(List<CNullType> x, double y)
        {
            return false;
        }

        public bool Equal<X, Y>(List<CNullType> x, List<double> y)
        {
            return false;
        }

        public bool Equal<X, Y>(List<CNullType> x, CRange y)
        {
            return false;
        }

        public bool Equal<X, Y>(List<CNullType> x, bool y)
        {
            return false;
        }

        public bool Equal<X, Y>(List<CNullType> x, List<bool> y)
        {
            return false;
        }






        public bool Greater<X, Y>(List<object> x, object y)
        {
            // The message names the runtime type of y, or null when y is null.
            throw new TypeException(NotSupportedOperationError(">", "NoneTypeArray", y?.GetType().Name));
        }

        public bool Greater<X, Y>(List<object> x, List<object> y)
        {
            // x is greater only when it is longer and every element of y is null; x's own elements
            // are not checked. An x of three items against [null, null] gives true, and against
            // [null, 5] gives false. Any non-empty x against an empty y gives true, because All
            // over no elements is true.
            if (x.Count > y.Count)
            {
                return y.All(val => val is null);
            }
            return false;
        }

        public bool Greater<X, Y>(List<object> x, string y)
        {
            throw new TypeException(NotSupportedOperationError(">", "NoneTypeArray", "String"));
        }

        public bool Greater<X, Y>(List<object> x, List<string> y)
        {
            throw new TypeException(NotSupportedOperationError(">", "NoneTypeArray", "StringArray"));
        }

        public bool Greater<X, Y>(List<object> x, double y)
        {
            throw new TypeException(NotSupportedOperationError(">", "NoneTypeArray", "Number"));
        }

        public bool Greater<X, Y>(List<object> x, List<double> y)
        {
            throw new TypeException(NotSupportedOperationError(">", "NoneTypeArray", "NumberArray"));
        }

        public bool Greater<X, Y>(List<object> x, CRange y)
        {
            throw new TypeException(NotSupportedOperationError(">", "NoneTypeArray", "NumberRange"));
        }

        public bool Greater<X, Y>(List<object> x, bool y)
        {
            throw new TypeException(NotSupportedOperationError(">", "NoneTypeArray", "Boolean"));
        }

        public bool Greater<X, Y>(List<object> x, List<bool> y)
        {
            throw new TypeException(NotSupportedOperationError(">", "NoneTypeArray", "BooleanArray"));
        }






        public bool Lesser<X, Y>(List<object> x, object y)
        {
            throw new TypeException(NotSupportedOperationError("<", "NoneTypeArray", y?.GetType().Name));
        }

        public bool Lesser<X, Y>(List<object> x, List<object> y)
        {
            // x must be shorter, and again it is y whose elements must all be null. An x of one
            // item against [null, null] gives true, and equal lengths always give false.
            if (x.Count < y.Count)
            {
                return y.All(val => val is null);
            }
            return false;
        }

        public bool Lesser<X, Y>(List<object> x, string y)
        {
            throw new TypeException(NotSupportedOperationError("<", "NoneTypeArray", "String"));
        }

        public bool Lesser<X, Y>(List<object> x, List<string> y)
        {
            throw new TypeException(NotSupportedOperationError("<", "NoneTypeArray", "StringArray"));
        }

        public bool Lesser<X, Y>(List<object> x, double y)
        {
            throw new TypeException(NotSupportedOperationError("<", "NoneTypeArray", "Number"));
        }

        public bool Lesser<X, Y>(List<object> x, List<double> y)
        {
            throw new TypeException(NotSupportedOperationError("<", "NoneTypeArray", "NumberArray"));
        }

        public bool Lesser<X, Y>(List<object> x, CRange y)
        {
            throw new TypeException(NotSupportedOperationError("<", "NoneTypeArray", "NumberRange"));
        }

        public bool Lesser<X, Y>(List<object> x, bool y)
        {
            throw new TypeException(NotSupportedOperationError("<", "NoneTypeArray", "Boolean"));
        }

        public bool Lesser<X, Y>(List<object> x, List<bool> y)
        {
            throw new TypeException(NotSupportedOperationError("<", "NoneTypeArray", "BooleanArray"));
        }






        public bool In<X, Y>(List<object> x, object y)
        {
            // Membership messages in this class name NoneType as the left operand rather than
            // NoneTypeArray.
            throw new TypeException(NotSupportedOperationError("in", "NoneType", "NoneType"));
        }

        public bool In<X, Y>(List<object> x, List<object> y)
        {
            // Arguments are swapped so that y is searched for x through the base comparer's
            // SequenceContainsAnother.
            return SequenceContainsAnother(y, x);
        }

        public bool In<X, Y>(List<object> x, string y)
        {
            // Membership in a string, a typed list or a range returns false, while single numbers
            // and booleans throw instead.
            return false;
        }

        public bool In<X, Y>(List<object> x, List<string> y)
        {
            return false;
        }

        public bool In<X, Y>(List<object> x, double y)
        {
            throw new TypeException(NotSupportedOperationError("in", "NoneType", "Number"));
        }

        public bool In<X, Y>(List<object> x, List<double> y)
        {
            return false;
        }

        public bool In<X, Y>(List<object> x, CRange y)
        {
            return false;
        }

        public bool In<X, Y>(List<object> x, bool y)
        {
            throw new TypeException(NotSupportedOperationError("in", "NoneType", "Boolean"));
        }

        public bool In<X, Y>(List<object> x, List<bool> y)
        {
            return false;
        }
    }
}
