/*
 * Two clamp helpers return current-culture text. One gives the smaller of entry 0 and entry 1
 * minus entry 2; the other gives the larger of entry 0 and entry 1 plus entry 2. Example: 5, 10
 * and 2 give "5" for the minimum and "12" for the maximum.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisE71Functions {

    public class CRange {

        public static string RangeMinDelta(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            string returnValue = "";

            double val1 = a_data[0].doubleValue;
            double val2 = a_data[1].doubleValue;
            double delta = a_data[2].doubleValue;
            // When the two values are equal, the first branch wins and val1 is returned.
            if (val1 <= (val2 - delta))
                returnValue = val1.ToString();
            else
                returnValue = (val2 - delta).ToString();

            return returnValue;
        }

        public static string RangeMaxDelta(IList<ITreeItem> a_data, IApplicationInfo a_info)
        {
            string returnValue = "";

            double val1 = a_data[0].doubleValue;
            double val2 = a_data[1].doubleValue;
            double delta = a_data[2].doubleValue;
            if (val1 >= (val2 + delta))
                returnValue = val1.ToString();
            else
                returnValue = (val2 + delta).ToString();

            return returnValue;
        }
    }
} // namespace IXRIRIO.TrovisE71Functions
