/*
 * Maps the runtime type of an operand to the comparer that handles it as the left side of a
 * comparison. A null type falls back to the entry stored under the open Nullable<> type.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types;
using System;
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer
{
    public class CComparerFactory
    {
        /// <summary>
        /// One static dictionary is shared by every caller. int, double and CRange map to number
        /// comparers, and List&lt;object&gt; maps to the none-array comparer.
        /// </summary>
        public static Dictionary<Type, IComparer> Comparer = new Dictionary<Type, IComparer>()
        {
            {typeof(Nullable<>), new CNoneComparer() },
            {typeof(bool), new CBoolComparer() },
            {typeof(int), new CNumberComparer() },
            {typeof(double), new CNumberComparer() },
            {typeof(string), new CStringComparer() },
            {typeof(CRange), new CNumberComparer() },
            {typeof(List<bool>), new CBoolArrayComparer() },
            {typeof(List<int>), new CNumberArrayComparer() },
            {typeof(List<double>), new CNumberArrayComparer() },
            {typeof(List<string>), new CStringArrayComparer() },
            {typeof(List<object>), new CNoneArrayComparer() },
        };

        public static object GetComparer(Type type)
        {

            if (type is null)
            {
                return Comparer[typeof(Nullable<>)];
            }
            // A type with no entry makes the dictionary indexer throw KeyNotFoundException.
            return Comparer[type];
        }
    }
}
