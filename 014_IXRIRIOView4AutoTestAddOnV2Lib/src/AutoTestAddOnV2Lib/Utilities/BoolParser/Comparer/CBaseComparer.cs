/*
 * Compares sequences element by element, choosing for each left-hand element a comparer from
 * CComparerFactory by that element's runtime type and calling it through dynamic dispatch.
 * GreaterEqual, LesserEqual and NotEqual are built from Equal, Greater and Lesser.
 * SequenceContainsAnother reuses ArrayEqual on sliding windows of the first sequence. Two static
 * helpers build a type-error message and turn a bool into a number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer
{
    public class CBaseComparer<T> : IComparer
    {
        public bool Equal<X, Y>(X x, Y y)
        {
            throw new NotImplementedException();
        }

        public bool Greater<X, Y>(X x, Y y)
        {
            throw new NotImplementedException();
        }

        public bool Lesser<X, Y>(X x, Y y)
        {
            throw new NotImplementedException();
        }

        public bool GreaterEqual<X, Y>(X x, Y y)
        {
            return Equal(x, y) || Greater(x, y);
        }

        public bool LesserEqual<X, Y>(X x, Y y)
        {
            return Equal(x, y) || Lesser(x, y);
        }

        public bool NotEqual<X, Y>(X x, Y y)
        {
            return !Equal(x, y);
        }

        public bool In<X, Y>(X x, Y y)
        {
            return false;
        }

        public bool ArrayEqual<X, Y>(IEnumerable<X> x, IEnumerable<Y> y)
        {
            // Empty or unequal-length inputs are settled by length alone: two empty sequences are
            // equal, while one empty side or a length mismatch gives false. This means the loop
            // below only runs on equal, non-empty lengths.
            if (x.Count() == 0 || y.Count() == 0 || x.Count() != y.Count())
            {
                return x.Count() == y.Count();
            }

            for (int i = 0; i < x.Count(); i++)
            {
                X elX = i < x.Count() ? x.ElementAt(i) : x.Last();
                Y elY = i < y.Count() ? y.ElementAt(i) : y.Last();
                // The comparer is chosen by the runtime type of the element from x; a null element
                // passes null to the factory instead of a type.
                if (!((dynamic)CComparerFactory.GetComparer(elX?.GetType()))
                    .Equal<object, object>((dynamic)elX, (dynamic)elY))
                {
                    return false;
                }
            }
            return true;
        }

        public bool ArrayGreater<X, Y>(IEnumerable<X> x, IEnumerable<Y> y)
        {
            // x may be shorter than y but not longer. E.g. x = [3, 4] against y = [1, 2, 9]
            // compares 3 with 1 and 4 with 2, leaves 9 unused, and yields true only if both are
            // greater.
            if (x.Count() > y.Count())
            {
                throw new TypeException("When comparing Arrays, the first has to be at least as long as the second");
            }
            int i = 0;
            foreach (var el in x)
            {
                Y elY = y.ElementAt(i);
                if (!((dynamic)CComparerFactory.GetComparer(el?.GetType())).Greater<object, object>(el, elY))
                {
                    return false;
                }
                // Advances the index into y but never past its last position.
                i = i < y.Count() - 1 ? ++i : i;
            }
            return true;
        }

        public bool ArrayLesser<X, Y>(IEnumerable<X> x, IEnumerable<Y> y)
        {
            // Same length rule and pairing as ArrayGreater, with Lesser as the per-element test;
            // an empty x returns true.
            if (x.Count() > y.Count())
            {
                throw new TypeException("When comparing Arrays, the first has to be at least as long as the second");
            }
            int i = 0;
            foreach (var el in x)
            {
                Y elY = y.ElementAt(i);
                if (!((dynamic)CComparerFactory.GetComparer(el?.GetType())).Lesser<object, object>(el, elY))
                {
                    return false;
                }
                i = i < y.Count() - 1 ? ++i : i;
            }
            return true;
        }

        public bool SequenceContainsAnother<X, Y>(IEnumerable<X> data, IEnumerable<Y> otherData)
        {
            int dataLength = data.Count();
            int otherDataLength = otherData.Count();
            if (dataLength < otherDataLength)
            {
                return false;
            }
            // Tries every start offset at which otherData still fits. E.g. data [1, 2, 3] and
            // otherData [2, 3] test offsets 0 and 1 and match at 1. An empty otherData matches at
            // offset 0.
            return Enumerable.Range(0, dataLength - otherDataLength + 1)
                .Any(skip => ArrayEqual(data.Skip(skip).Take(otherDataLength), otherData));
        }

        public static string NotSupportedOperationError(string operation, string firstInstance, string secondInstance)
        {
            return $"TypeError: '{operation}' not supported between instances of '{firstInstance}' and '{secondInstance}'";
        }

        /// <summary>
        /// Maps true to 1 and false to 0.
        /// </summary>
        public static double BoolToDouble(bool value) => value ? 1 : 0;

    }
}
