/*
 * Looks up SPP table entries and builds and fills jagged arrays. CreateJaggedArray creates every
 * level through the recursive InitializeJaggedArray, and the FillArray methods then set every cell
 * to one value by walking a single flat index.
 */
using System;
using System.Collections.Generic;
using IXRIRIO.SdcMemoryModuleKT;

namespace IXRIRIO.Trovis5578_2_TV4
{
    public static partial class Utility
    {
        /// <summary>
        /// The entry of the SPP table for a communication item; a missing one throws
        /// KeyNotFoundException.
        /// </summary>
        public static DB_ENTRY GetXMLData(int nIndex, Dictionary<int, DB_ENTRY> dbSPPTabelle)
        {
            return dbSPPTabelle[nIndex];
        }

        /// <summary>
        /// The entry of an SPP table keyed by the SPP id text.
        /// </summary>
        public static DB_ENTRY GetXMLData(int nIndex, Dictionary<string, DB_ENTRY> dbSPPTabelle)
        {
            // The key is the decimal text of nIndex; a missing key throws KeyNotFoundException, as
            // in the int overload.
            return dbSPPTabelle[nIndex.ToString()];
        }

        /// <summary>
        /// T must be an array type whose depth matches lengths: CreateJaggedArray&lt;int[][]&gt;(2,
        /// 3) returns an int[2][] holding two separate int[3] arrays.
        /// </summary>
        public static T CreateJaggedArray<T>(params int[] lengths)
        {
            return (T)InitializeJaggedArray(typeof(T).GetElementType(), 0, lengths);
        }

        public static object InitializeJaggedArray(Type type, int index, int[] lengths)
        {
            Array array = Array.CreateInstance(type, lengths[index]);
            Type elementType = type.GetElementType();

            // Recursion stops once the element type is no longer an array; fewer lengths than
            // levels throws IndexOutOfRangeException, and extra lengths are ignored.
            if (elementType != null)
            {
                for (int i = 0; i < lengths[index]; i++)
                {
                    array.SetValue(InitializeJaggedArray(elementType, index + 1, lengths), i);
                }
            }

            return array;
        }

        /// <summary>
        /// For a reference type T, every cell ends up holding the same object.
        /// </summary>
        public static void FillArray1<T>(T[] theArray, T value)
        {
            for (int i = 0; i < theArray.Length; i++)
            {
                theArray[i] = value; ;
            }
        }

        public static void FillArray2<T>(T[][] theArray, T value, params int[] lengths)
        {
            int maxIndex = lengths[0] * lengths[1];

            for (int i = 0; i < maxIndex; i++)
            {
                // Flat index i maps to row i / lengths[1] and column i % lengths[1]; with lengths
                // 2 and 3, i = 4 gives cell [1][1].
                theArray[(i / lengths[1]) % lengths[0]][i % lengths[1]] = value;
            }
        }

        public static void FillArray3<T>(T[][][] theArray, T value, params int[] lengths)
        {
            int maxIndex = lengths[0] * lengths[1] * lengths[2];

            for (int i = 0; i < maxIndex; i++)
            {
                // With lengths 2, 3 and 4, i = 17 gives 17 / 12 = 1, (17 / 4) % 3 = 1 and 17 % 4 =
                // 1, so the cell is [1][1][1].
                theArray[(i / (lengths[1] * lengths[2])) % lengths[0]][(i / lengths[2]) % lengths[1]][i % lengths[2]] = value;
            }
        }
    }
}
