/*
 * Looks up an option by range: a_data holds the range, a pair count, that many key/value pairs,
 * then a default returned when no key matches.
 */
using System.Collections.Generic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.StandardTrovisCommonPositioner
{
    public class CRange
    {
        public static string getRangeOption(IList<ITreeItem> a_data, IApplicationInfo a_applicationInfo)
        {
            int index = 0;
            int range = a_data[index].intValue;
            index++;
            int length = a_data[index].intValue;
            index++;
            for (int i = 0; i < length; i++)
            {
                if (range == a_data[index].intValue)
                {
                    return a_data[index+1].Value;
                }
                index += 2;
            }
            // Example: range 5, count 2, pairs (1,a),(2,b) leaves index at 6, the default.
            return a_data[index].Value;
        }
    }
}
