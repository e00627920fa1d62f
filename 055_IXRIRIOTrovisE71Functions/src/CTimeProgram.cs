using System.Collections.Generic;
using System.Globalization;

namespace IXRIRIO.TrovisE71Functions
{
    /// <summary>
    /// A time programme day: 96 quarter hours that are on or off, kept by the device as a hex
    /// string (see CTimeProgramControl, which shows it), and its switch points.
    /// </summary>
    public static class CTimeProgram
    {
        internal static string createTimePeriodString(int a_nPeriodStart, int a_nPeriodEnd)
        {
            return string.Format("{0} - {1}",
                (object)CTimeProgram.createTimeString(a_nPeriodStart),
                (object)CTimeProgram.createTimeString(a_nPeriodEnd));
        }

        /// <summary>
        /// a_nTime counts quarter hours from midnight: 38 gives "09:30", and 96 gives "24:00" for a
        /// period ending at midnight.
        /// </summary>
        public static string createTimeString(int a_nTime)
        {
            return string.Format("{0:00}:{1:00}", (object)(a_nTime * 15 / 60), (object)(a_nTime * 15 % 60));
        }

        /// <summary>
        /// Each pair of hex digits is one byte, and bits are read most significant first: "C0" gives
        /// true, true, then six false. With an odd length the last digit is ignored. Non-hex text
        /// throws FormatException.
        /// </summary>
        public static IList<bool?> convertHexStringToBoolList(string a_strHexString)
        {
            if (string.IsNullOrEmpty(a_strHexString))
                return null;
            byte[] bytes = new byte[a_strHexString.Length / 2];
            for (int index = 0; index < bytes.Length; ++index)
                bytes[index] = byte.Parse(a_strHexString.Substring(index * 2, 2), NumberStyles.HexNumber);
            List<bool?> boolList = new List<bool?>(bytes.Length * 8);
            int bitMask = 0;
            for (int index1 = 0; index1 < bytes.Length; ++index1)
            {
                for (int index2 = 0; index2 < 8; ++index2)
                {
                    // Masks 128, 64, ..., 1 in turn, so bit order matches convertBoolListToHexString.
                    bitMask = 128 >> index2;
                    boolList.Add(new bool?(((int)bytes[index1] & bitMask) > 0));
                }
            }

            return boolList;
        }

        public static IList<string> convertBoolListToDisplayStringList(IList<bool?> a_boolList)
        {
            if (a_boolList == null || a_boolList.Count == 0)
                return null;
            SortedList<int, int> switchPointsList = CTimeProgram.convertBoolListToOnOffSwitchPoints(a_boolList);
            List<string> displayStringList = new List<string>();
            foreach (KeyValuePair<int, int> keyValuePair in switchPointsList)
                displayStringList.Add(CTimeProgram.createTimePeriodString(keyValuePair.Key, keyValuePair.Value));
            return displayStringList;
        }

        /// <summary>
        /// Inverse of convertHexStringToBoolList, always in upper-case hex. A count that is not a
        /// multiple of 8 drops the trailing states, and a null state counts as false.
        /// </summary>
        public static string convertBoolListToHexString(IList<bool?> a_boolList)
        {
            if (a_boolList == null || a_boolList.Count == 0)
                return null;
            byte[] bytes = new byte[a_boolList.Count / 8];
            int bitMask = 0;
            for (int index1 = 0; index1 < bytes.Length; ++index1)
            {
                for (int index2 = 0; index2 < 8; ++index2)
                {
                    bitMask = 128 >> index2;
                    if (a_boolList[index2 + index1 * 8].GetValueOrDefault())
                        bytes[index1] |= (byte)bitMask;
                }
            }

            string hexString = string.Empty;
            foreach (byte byteValue in bytes)
                hexString += string.Format("{0:x2}", (object)byteValue);
            return hexString.ToUpper();
        }

        /// <summary>
        /// Expands sorted start-to-end pairs, with the end exclusive, into exactly 96 quarter-hour
        /// states. Null or empty input gives all false. For example, {8:12} sets indexes 8 through 11.
        /// </summary>
        public static IList<bool?> convertOnOffSwitchPointsToBoolList(
            SortedList<int, int> a_onOffSwitchPointsList)
        {
            List<bool?> boolList = new List<bool?>();
            if (a_onOffSwitchPointsList == null || a_onOffSwitchPointsList.Count == 0)
            {
                for (int index = 0; index < 96 /*0x60*/; ++index)
                    boolList.Add(new bool?(false));
            }
            else
            {
                int key = a_onOffSwitchPointsList.Keys[0];
                int switchOffIndex = a_onOffSwitchPointsList[key];
                int nextPairIndex = 1;
                for (int index = 0; index < 96 /*0x60*/; ++index)
                {
                    if (index >= key && index < switchOffIndex)
                    {
                        boolList.Add(new bool?(true));
                    }
                    else
                    {
                        // Moves to the next pair only once the current end is passed. Pairs are
                        // expected to be ascending and not overlapping, because only one pair is
                        // consumed per index.
                        if (index >= switchOffIndex && nextPairIndex < a_onOffSwitchPointsList.Count)
                        {
                            key = a_onOffSwitchPointsList.Keys[nextPairIndex];
                            switchOffIndex = a_onOffSwitchPointsList[key];
                            ++nextPairIndex;
                            if (index >= key && index < switchOffIndex)
                            {
                                boolList.Add(new bool?(true));
                                continue;
                            }
                        }

                        boolList.Add(new bool?(false));
                    }
                }
            }

            return boolList;
        }

        /// <summary>
        /// Collapses runs of true into start-to-end pairs with the end exclusive: true at 2 and 3 gives
        /// {2:4}. A run reaching the end closes at Count. Null states count as false, and a null list
        /// throws.
        /// </summary>
        public static SortedList<int, int> convertBoolListToOnOffSwitchPoints(IList<bool?> a_boolList)
        {
            SortedList<int, int> onOffSwitchPoints = new SortedList<int, int>();
            int runLength = 0;
            for (int index = 0; index < a_boolList.Count; ++index)
            {
                if (a_boolList[index].GetValueOrDefault())
                {
                    ++runLength;
                }
                else if (runLength != 0)
                {
                    onOffSwitchPoints.Add(index - runLength, index);
                    runLength = 0;
                }
            }

            if (runLength != 0)
                onOffSwitchPoints.Add(a_boolList.Count - runLength, a_boolList.Count);
            return onOffSwitchPoints;
        }
    }
}
